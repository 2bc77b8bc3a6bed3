using IxlaRia.API.Types;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using System;

namespace IxlaRia.API
{
  /// <summary>
  /// The APIAttribute is a representation of the underlying attribute which 
  /// contains values for individual rows of data held within the underlying
  /// db or records. 
  /// </summary>
  [Serializable]
  public class APIAttribute 
  {
    #region Public Fields

    /// <summary>
    /// The id of the IxlaRia APIAttribute.
    /// </summary>
    public Guid Id { get; private set; }


    public string Name { get; private set; }

    /// <summary>
    /// Id of the Plugin/3rd party System.  This will be 00000000-0000-0000-0000-000000000000 for IxlaRia.
    /// </summary>
    internal Guid ClientId { get; private set; }
    internal ContextDataState DataState { get; set; }

    /// <summary>
    /// Defines the Data Type of the APIAttribute.  <see cref="APIAttributeType"/>
    /// </summary>
    public APIAttributeType AttributeType { get; private set; }
    /// <summary>
    /// The underlying kernel attribute; set by none of the constructors shown.
    /// </summary>
    internal AFAttribute Attribute;
    internal SQLiteType SQLiteType { get; private set; }

    /// <summary>
    /// Name of the APIAttribute before checkout was called.
    /// </summary>
    internal string OldName { get; private set; }

    /// <summary>
    /// Returns the System.Type matching the APIAttributeType. ex. typeof(int) for APIAttributeType.Integer
    /// This should be used for comparing types dynamically.
    /// </summary>
    public Type SystemType { get; private set; }

    /// <summary>
    /// If the APIAttributeType is Integer, and this is true IxlaRia will automatically increment the value.
    /// </summary>
    public bool IsAutoIncrement { get; private set; } = false;

    /// <summary>
    /// Display preference for boolean values
    /// </summary>
    public bool? DefaultForBoolean { get; private set; }

    /// <summary>
    /// Association for Rhino object geometric value.  This value will replace the associated record's value on update.
    /// </summary>
    public APIGeometricAttributeType GeometricAttribute { get; internal set; }

    /// <summary>
    /// An associated APICategory.
    /// </summary>
    public APICategory Category { get; private set; }

    #endregion Public Fields

    #region Internal Constructors

    /// <summary>
    /// Wraps an existing kernel attribute as read-only (DataState Read); type data is copied from
    /// it instead of derived.
    /// </summary>
    internal APIAttribute(Guid clientId, AFAttribute attribute)
    {
      try
      {
        ClientId = clientId;
        Name = attribute.Name;
        Id = attribute.Id;
        AttributeType = attribute.AttributeType.ToAPIAttributeType();
        GeometricAttribute = attribute.ObjectProperty.ObjectPropertyType.ToAPIGeometricAttributeType();
        IsAutoIncrement = attribute.IsAutoIncrement;
        DefaultForBoolean = attribute.DefaultForBoolean;
        if (attribute.AttributeType == AFAttributeType.Category)
          Category = APIGlobals.GetCategory(clientId, attribute.CategoryId, false);
        else
          Category = null;
        SQLiteType = attribute.SQLiteType;  
        DataState = ContextDataState.Read;
        SystemType = attribute.SystemType;

      }
      catch (APIException) { throw; }
    }

    internal APIAttribute(Guid clientId, string name, APIAttributeType type, bool isAutoIncrement = false)
    {
      try
      {
        ClientId = clientId;
        Name = name;
        // Each new attribute gets a fresh id, so two attributes with the same name are still
        // distinct.
        Id = GuidQueue.Get();
        AttributeType=type;
        GeometricAttribute = APIGeometricAttributeType.None;
        // DBType and SysType read AttributeType and GeometricAttribute, so both must be set before
        // these calls.
        DBType();
        SysType();
        DataState = ContextDataState.Create;
        // Auto-increment is kept only for Integer attributes; for any other type the flag is
        // ignored and stays false.
        if(AttributeType == APIAttributeType.Integer)
        IsAutoIncrement = isAutoIncrement;
      }
      catch(AFException exception)
      {
        throw new APIException(exception);
      }
    }

    internal APIAttribute(Guid clientId, string name, APIGeometricAttributeType type)
    {
      try
      {
        ClientId = clientId;
        Name = name;
        Id = GuidQueue.Get();
        AttributeType = APIAttributeType.Geometric;
        // Set before DBType because the geometric kind decides the SQLite column type.
        GeometricAttribute = type;
        DBType();
        SysType();
        DataState = ContextDataState.Create;
      }
      catch (AFException exception)
      {
        throw new APIException(exception);
      }

    }
    internal APIAttribute(Guid clientId, string name, APICategory category)
    {
      try
      {
        ClientId = clientId;
        Name = name;
        Id = GuidQueue.Get();
        AttributeType = APIAttributeType.Category;
        GeometricAttribute = APIGeometricAttributeType.None;
        Category = category;
        DBType();
        SysType();
        DataState = ContextDataState.Create;
      }
      catch (AFException exception)
      {
        throw new APIException(exception);
      }
    }

    #endregion Internal Constructors

    #region Private Methods

    /// <summary>
    /// Set the SQLite Type.
    /// </summary>
    /// <exception cref="AFException"></exception>
    private void DBType() {
      // Maps the attribute type to its SQLite storage class; booleans are stored as INTEGER and
      // dates and categories as TEXT.
      switch (AttributeType)
        {
          case APIAttributeType.Integer:
          case APIAttributeType.Boolean:
            SQLiteType = SQLiteType.INTEGER;
            break;
          case APIAttributeType.Double:
          case APIAttributeType.Float:
            SQLiteType = SQLiteType.REAL;
            break;
          case APIAttributeType.Geometric:
            switch (GeometricAttribute)
            {
              // These geometric kinds leave SQLiteType at its default value.
              case APIGeometricAttributeType.None:
              case APIGeometricAttributeType.Geometry:
              case APIGeometricAttributeType.BoundingBoxArea:
              case APIGeometricAttributeType.BoundingBoxVolume:
              case APIGeometricAttributeType.DisplayColour:
              case APIGeometricAttributeType.Triangles:
                break;

              case APIGeometricAttributeType.CentroidX:
              case APIGeometricAttributeType.CentroidY:
              case APIGeometricAttributeType.CentroidZ:
              case APIGeometricAttributeType.Area:
              case APIGeometricAttributeType.Length:
              case APIGeometricAttributeType.Volume:
                SQLiteType = SQLiteType.REAL;
                break;
            }
            break;
          case APIAttributeType.String:
          case APIAttributeType.DateTime:
          case APIAttributeType.Category:
            SQLiteType = SQLiteType.TEXT;
            break;
        }
    }
    /// <summary>
    /// Set the system type.
    /// </summary>
    /// <exception cref="AFException"></exception>
    private void SysType()
    {
      // Sets the .NET type returned by SystemType; Geometric maps to AFObjectProperty and Category
      // to AFCategory, not to the stored SQLite type.
      switch (AttributeType)
      {
        case APIAttributeType.Boolean:
          SystemType = typeof(bool);
          break;
        case APIAttributeType.DateTime:
          SystemType = typeof(System.DateTime);
          break;
        case APIAttributeType.Double:
          SystemType = typeof(double);
          break;
        case APIAttributeType.Float:
          SystemType = typeof(float);
          break;
        case APIAttributeType.Geometric:
          SystemType = typeof(AFObjectProperty);
          break;
        case APIAttributeType.Integer:
          SystemType = typeof(int);
          break;
        case APIAttributeType.Category:
          SystemType = typeof(Kernel.Types.Categories.AFCategory);
          break;
        case APIAttributeType.String:
          SystemType = typeof(string);
          break;
      }
    }
    #endregion Private Methods
  }
}
