using IxlaRia.API.Events;
using IxlaRia.API.Types;
using IxlaRia.Kernel.IxlaRiaDocument;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Utilities;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;

namespace IxlaRia.API
{

  /// <summary>
  /// Static entry point for other plugins; every call goes through the current IxlaRia document's
  /// APIManager.
  /// </summary>
  public static class IxlaRiaAPI
  {
    /// <summary>
    /// The null-conditional skips the call when no handler is subscribed.
    /// </summary>
    internal static void InvokeDataEvent(object sender, APIEventArgs e)
    {
      DataEventHandler?.Invoke(sender, e);
    }

    public static event APIEvent.APIEventHandler DataEventHandler;

    /// <summary>
    /// Turn on IxlaRia Event Manager.
    /// </summary>
    public static void IxlaRiaEventsEnable()
    {
      // LISTEN and SUSPEND switch the whole document's event handling, affecting every registered
      // client, not just the caller.
      IxlaRia.IxlaRiaDoc.RhinoAppState.SetState(AFEventState.LISTEN);
    }

    /// <summary>
    /// Turn off IxlaRia Event Manager.
    /// </summary>
    public static void IxlaRiaEventsDisable()
    {
      IxlaRia.IxlaRiaDoc.RhinoAppState.SetState(AFEventState.SUSPEND);
    }

    /// <summary>
    /// Register a plugin to IxlaRia.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="colour"></param>
    /// <returns></returns>
    public static Guid PluginRegister(string name, APIColour colour = default)
    {
      try {
        // Returns the client id that must be passed to every other call in this class.
        return IxlaRia.IxlaRiaDoc.APIManager.TryRegister(name, colour);
      }
      catch (ArgumentNullException exception)
      {
        throw new APIException(exception);
      }
      catch (ArgumentException exception)
      {
        throw new APIException(exception);
      }
    }
    /// <summary>
    /// see TryUnRegister
    /// </summary>
    /// <returns></returns>
    public static bool PluginUnRegister(Guid clientId)
    {
      try {
        return IxlaRia.IxlaRiaDoc.APIManager.TryUnRegister(clientId);
      }
      catch (ArgumentNullException exception)
      {
        throw new APIException(exception);
      }
    }
    /// <summary>
    /// Changes colour of the Plugin Client in the DataSet Window in Rhino.
    /// </summary>
    /// <param name="clientId"></param>
    /// <param name="colour"></param>
    /// <returns></returns>
    public static bool ClientColourChange(Guid clientId, APIColour colour)
    {
      try {
        return IxlaRia.IxlaRiaDoc.APIManager.TryChangeClientColour(clientId, colour);
      }
      catch (ArgumentNullException exception)
      {
        throw new APIException(exception);
      }
      catch (KeyNotFoundException exception)
      {
        throw new APIException(exception);
      }
    }
    /// <summary>
    /// Get a list of the names of initialized DataSets for the IxlaRia Document.
    /// </summary>
    /// <param name="clientId">Id of the Plugin</param>
    /// <param name="includeVirtual">Include inactive or membersless DataSets.</param>
    /// <returns></returns>
    public static List<string> DataSetGetNames(Guid clientId, bool includeVirtual)
    {
      try
      {
        return IxlaRia.IxlaRiaDoc.APIManager.DataSetListNames(clientId, includeVirtual);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Create a new IxlaRia DataSet.
    /// </summary>
    /// <param name="clientId">Id of the plugin</param>
    /// <param name="name">Name of the DataSet</param>
    /// <returns>APIDataSet</returns>
    public static APIDataSet DataSetNew(Guid clientId, string name)
    {
      try
      {
        // Uses APIDataSetSettings.Default for this client; use the other overload to set filter,
        // closed state, colour or row height.
        return IxlaRia.IxlaRiaDoc.APIManager.APIDataSetNew(clientId, name, APIDataSetSettings.Default(clientId));
      }
      catch (APIException)
      {
        throw;
      }
    }
    /// <summary>
    /// Create a new IxlaRia DataSet.
    /// </summary>
    /// <param name="clientId"></param>
    /// <param name="name"></param>
    /// <param name="settings"></param>
    /// <returns></returns>
    /// <exception cref="APIException"></exception>
    public static APIDataSet DataSetNew(Guid clientId, string name, APIDataSetSettings settings)
    {
      try
      {
        return IxlaRia.IxlaRiaDoc.APIManager.APIDataSetNew(clientId, name, settings);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Get an initalized DataSet for a given IxlaRia Document.
    /// </summary>
    /// <param name="clientId">Id of the Plugin.</param>
    /// <param name="name">Name of the DataSet.</param>
    /// <param name="isWrite">Check out DataSet (not thread safe).</param>
    /// <returns>APIDataSet</returns>
    /// <exception cref="APIException"></exception>
    public static APIDataSet DataSetGet(Guid clientId, string name, bool isWrite)
    {
      try
      {
        // With isWrite true the dataset is returned checked out for editing, and the check-out is
        // not thread safe.
        return IxlaRia.IxlaRiaDoc.APIManager.DataSetGetExisting(clientId, name, isWrite);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Checkout a DataSet. 
    /// </summary>
    /// <param name="dataSet">IxlaRia DataSet</param>
    public static void DataSetCheckOut(APIDataSet dataSet)
    {
      try
      {
        // Pair each check-out with DataSetCheckIn on the same dataset.
        IxlaRia.IxlaRiaDoc.APIManager.DataSetCheckOut(dataSet);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Checkin a DataSet.
    /// </summary>
    /// <param name="dataSet">IxlaRia DataSet</param>
    public static void DataSetCheckIn(APIDataSet dataSet)
    {
      try
      {
        IxlaRia.IxlaRiaDoc.APIManager.DataSetCheckIn(dataSet);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Try Select a given DataSet by Name and populates the DataSet Editor with its information.
    /// </summary>
    /// <param name="clientId">Id of the Plugin.</param>
    /// <param name="name">Name of the DataSet.</param>
    /// <returns>bool</returns>
    /// <exception cref="APIException"></exception>
    public static bool DataSetTrySelectTabItem(Guid clientId, string name)
    {
      try
      {
        return IxlaRia.IxlaRiaDoc.APIManager.DataSetTrySelectTab( clientId, name);
      }
      catch(APIException)
      {
        throw;
      }
    }
   
    /// <summary>
    /// Create a new APIAttribute.
    /// </summary>
    /// <param name="clientId">Id of the Plugin</param>
    /// <param name="name">Name of the Attribute</param>
    /// <param name="category">API Category</param>
    /// <returns>APIAttribute</returns>
    public static APIAttribute AttributeNew(Guid clientId, string name, APICategory category)
    {
      try
      {
        // Only builds the attribute object; nothing is stored in the document by this call.
        return new APIAttribute(clientId, name, category);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Create a new APIAttribute.
    /// </summary>
    /// <param name="clientId">Id of the Plugin</param>
    /// <param name="name">Name of the Attribute</param>
    /// <param name="type">APIGeometricAttributeType</param>
    /// <returns>APIAttribute</returns>
    public static APIAttribute AttributeNew(Guid clientId, string name, APIGeometricAttributeType type)
    {
      try
      {
        // The attribute type is fixed to Geometric and its value comes from the Rhino object
        // property named by type.
        return new APIAttribute(clientId, name, type);
      }
      catch (APIException)
      {
        throw;
      }
    }
    /// <summary>
    /// Create a new APIAttribute.
    /// </summary>
    /// <param name="clientId">Id of the Plugin</param>
    /// <param name="name">Name of the Attribute</param>
    /// <param name="type">APIAttribute Type</param>
    /// <returns>APIAttribute</returns>
    public static APIAttribute AttributeNew(Guid clientId, string name, APIAttributeType type)
    {
      try
      {
        return new APIAttribute(clientId, name, type);
      }
      catch (APIException)
      {
        throw;
      }
    }
    /// <summary>
    /// Create a new APIAttribute.
    /// </summary>
    /// <param name="clientId">Id of the Plugin</param>
    /// <param name="name">Name of the APIAttribute</param>
    /// <param name="type">Type of </param>
    /// <returns></returns>
    /// <exception cref="APIException"></exception>
    public static APIAttribute AttributeNew(Guid clientId, string name, Type type)
    {
      try
      {
        // A null type throws NullReferenceException here, which this catch does not wrap.
        return new APIAttribute(clientId, name, type.FromSystemType());
      }
      catch (APIException)
      {
        throw;
      }
    }
    /// <summary>
    /// Create a new APIDataSetSettings Object.
    /// </summary>
    /// <param name="clientId">Id of the Plugin</param>
    /// <param name="filter">Rhino Geometry you to assgn to the APIDataSet</param>
    /// <param name="isClosed">Is this a closed? If so, only one row can be added.</param>
    /// <param name="colour">APIColor for the Plugin.</param>
    /// <param name="rowHeight">Height of the rows</param>
    /// <param name="hasUserStrings">Include the Rhino User strings.</param>
    /// <returns></returns>
    public static APIDataSetSettings DataSetSettingsNew(Guid clientId,
                                         ObjectType filter,
                                         bool isClosed, 
                                         APIColour colour,
                                         int rowHeight = 24,
                                         bool hasUserStrings = false)
    {
      // rowHeight defaults to 24; isClosed limits the dataset to a single row.
      return new APIDataSetSettings(clientId, filter, isClosed, colour, rowHeight, hasUserStrings);
    }
    /// <summary>
    /// Create a new colour.
    /// </summary>
    /// <param name="a">Alpha</param>
    /// <param name="r">Red</param>
    /// <param name="g">Green</param>
    /// <param name="b">Blue</param>
    /// <returns>APIColour</returns>
    public static APIColour New(byte a, byte r, byte g, byte b)
    {
      return new APIColour(a, r, g, b);
    }
    /// <summary>
    /// Initialize a new Colour.
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static APIColour New(System.Drawing.Color color)
    {
      return new APIColour(color);
    }
    public static APIColour New(Eto.Drawing.Color color)
    {
      return new APIColour(color);
    }

    /// <summary>
    /// Checkout a APICategory
    /// </summary>
    /// <param name="category"> A APICategory.</param>
    public static void CategoryCheckOut(APICategory category)
    {
      try
      {
        IxlaRia.IxlaRiaDoc.APIManager.CategoryCheckOut(category);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// ChecKin a APICategory
    /// </summary>
    /// <param name="category">ACategory</param>
    public static void CategoryCheckIn(APICategory category)
    {
      try
      {
        IxlaRia.IxlaRiaDoc.APIManager.CategoryCheckIn(category);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Commit a APICategory.
    /// </summary>
    /// <param name="category">APICategory</param>
    /// <param name="invokeHistory">Provide an undo/redo record in the Rhino Command History. (not yet implemented for this version)</param>
    public static void CategoryCommit(APICategory category, bool invokeHistory)
    {
      try
      {
        // invokeHistory is passed on but does not yet create an undo record.
        IxlaRia.IxlaRiaDoc.APIManager.CategoryCommit(category, invokeHistory);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Get a list of the names of initialized APICategories for the given IxlaRia Document.
    /// </summary>
    /// <param name="clientId">Id of the Plugin.</param>
    /// <param name="includeVirtual">Include inactive or membersless APICategories.</param>
    /// <returns>List of string.</returns>
    public static List<string> CategoryGetNames(Guid clientId, bool includeVirtual)
    {
      try
      {
        return IxlaRia.IxlaRiaDoc.APIManager.CategoryListNames(clientId, includeVirtual);
      }
      catch (APIException)
      {
        throw;
      }
    } 
    
    public static APICategory CategoryGet(Guid clientId, string name, bool isWrite)
    {
      try
      {
        // As with DataSetGet, isWrite returns a checked-out copy meant for editing.
        return IxlaRia.IxlaRiaDoc.APIManager.CategoryGetExisting(clientId, name, isWrite);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Create a new APICategory
    /// </summary>
    /// <param name="clientId">Client Id</param>
    /// <param name="name">Name of the Category</param>
    /// <param name="colour">Default display colour </param>
    /// <returns>APICategory</returns>
    /// <exception cref="APIException"></exception>
    public static APICategory CategoryNew(Guid clientId, string name, APIColour colour)
    {
      try
      {
        return IxlaRia.IxlaRiaDoc.APIManager.CategoryNew(clientId, name, colour);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Try selecting a APICategory by its name.
    /// </summary>
    /// <param name="clientId"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    /// <exception cref="APIException"></exception>
    public static bool CategoryTrySelect(Guid clientId, string name)
    {
      try
      {
        return IxlaRia.IxlaRiaDoc.APIManager.CategoryTrySelect(clientId, name);
      }
      catch(APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Create a new APIElement
    /// </summary>
    /// <param name="clientId">Id of the Plugin</param>
    /// <param name="name">Name of the Element</param>
    /// <param name="properties">List of APIProperties</param>
    /// <param name="colour">Default Display Colour</param>
    /// <returns>APIElement</returns>
    /// <exception cref="APIException"></exception>
    public static APIElement ElementNew(Guid clientId, string name, List<APIProperty> properties, APIColour colour)
    {
      try
      {
        // Builds the element in memory only, like AttributeNew.
        return new APIElement(clientId, name, properties, colour);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Create a new APIProperty
    /// </summary>
    /// <param name="clientId"></param>
    /// <param name="name"></param>
    /// <param name="type"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static APIProperty PropertyNew(Guid clientId, string name, APIPropertyType type, object value )
    {
      return new APIProperty(clientId, name, type, value);
    }

    /// <summary>
    /// Checkout a PropertyType
    /// </summary>
    /// <param name="propertyType">APIPropertyType</param>
    public static void PropertyTypeCheckOut(APIPropertyType propertyType)
    {
      try
      {
        IxlaRia.IxlaRiaDoc.APIManager.PropertyTypeCheckOut(propertyType);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Checkin a PropertyType
    /// </summary>
    /// <param name="propertyType">APIPropertyType</param>
    public static void PropertyTypeCheckIn(APIPropertyType propertyType)
    {
      try
      {
        IxlaRia.IxlaRiaDoc.APIManager.PropertyTypeCheckIn(propertyType);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Commit a PropertyType.
    /// </summary>
    /// <param name="propertyType">APIPropertyType</param>
    /// <param name="invokeHistory">Provide an undo/redo record in the Rhino Command History. (not yet implemented for this version)</param>
    public static void PropertyTypeCommit(APIPropertyType propertyType, bool invokeHistory)
    {
      try
      {
        IxlaRia.IxlaRiaDoc.APIManager.PropertyTypeCommit(propertyType, invokeHistory);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Returns the names of  PropertyTypes for the IxlaRia Document.
    /// </summary>
    /// <param name="clientId">Id of the Plugin</param>
    /// <param name="includeVirtual">Include inactive and 'virtual' Elements</param>
    /// <returns>List of PropertyType names</returns>
    public static List<string> PropertyTypeGetNames(Guid clientId, bool includeVirtual)
    {
      try
      {
        return IxlaRia.IxlaRiaDoc.APIManager.PropertyTypeListNames(clientId, includeVirtual);
      }
      catch (APIException)
      {
        throw;
      }
    } 

    /// <summary>
    /// Get an existing APIPropertyType.
    /// </summary>
    /// <param name="clientId">Id of the Plugin.</param>
    /// <param name="name">Name of the Property Type</param>
    /// <param name="isWrite">Is this a Write clone.</param>
    /// <returns></returns>
    /// <exception cref="APIException"></exception>
    public static APIPropertyType PropertyTypeGet(Guid clientId, string name, bool isWrite)
    {
      try
      {
        // isWrite returns a write clone; pair it with PropertyTypeCheckIn.
        return IxlaRia.IxlaRiaDoc.APIManager.PropertyTypeGetExisting(clientId, name, isWrite);
      }
      catch (APIException)
      {
        throw;
      }
    }
    /// <summary>
    /// Create a new APIPropertyType.
    /// </summary>
    /// <param name="clientId">ClientId</param>
    /// <param name="name">Name</param>
    /// <param name="baseType">BasicType</param>
    /// <returns>APIPropertyType</returns>
    /// <exception cref="APIException"></exception>
    public static APIPropertyType PropertyTypeNew(Guid clientId, string name, APIPropertyBaseType baseType)
    {
      try
      {
        return IxlaRia.IxlaRiaDoc.APIManager.PropertyTypeNew(clientId, name, baseType);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Create a new APIRecord.
    /// </summary>
    /// <param name="id">The Rhino Object Id.</param>
    /// <param name="values">Dictionary of APIAtrtibutes, object values.</param>
    /// <returns></returns>
    public static APIRecord RecordNew(Guid id, Dictionary<APIAttribute, object> values)
    {
      return new APIRecord(id,values);
    }

    /// <summary>
    /// Create a new APISchema for data comparison or to create a backup.
    /// </summary>
    /// <param name="clientId">Id of the Plugin</param>
    /// <param name="isMerge">For comparison false, for backup set as true</param>
    /// <returns>APISchema</returns>
    /// <exception cref="APIException"></exception>
    public static APISchema SchemaNew(Guid clientId, bool isMerge = false)
    {
      try
      {
        // isMerge false gives a schema for comparison; true gives one for backup.
        return IxlaRia.IxlaRiaDoc.APIManager.SchemaNew(clientId, isMerge);
      }
      catch(APIException)
      {
           throw;
      }
    }

    /// <summary>
    /// The SQLite query will execute against the IxlaRia document.  For querying DataSets, or DataSet specific data types, use SanitizedDatasetName.
    /// </summary>
    /// <param name="clientId">Id of the Plugin</param>
    /// <param name="query">A valid SQL Statement</param>
    /// <returns></returns>
    public static System.Data.DataTable QueryExecute(Guid clientId, string query)
    {
      try
      {
        // The SQL runs against the document database as given; dataset tables must be addressed by
        // their sanitized dataset name.
        return IxlaRia.IxlaRiaDoc.APIManager.QueryExecute(clientId, query);
      }
      catch (APIException)
      {
        throw;
      }
    }

    /// <summary>
    /// Try Get a Rhino Object by its Guid.
    /// </summary>
    /// <param name="id">Rhino Object Id</param>
    /// <param name="rhinoObject">referenced Rhino Object, null if false. <see cref="RhinoObject"/></param>
    /// <returns>true if the reference object has been mapped to an IxlaRia object; 
    /// otherwise false</returns>
    public static bool TryGetRhinoObject(Guid id, out RhinoObject rhinoObject)
    {
      // false leaves rhinoObject null.
      return IxlaRiaUtilities.TryGetRhinoObject(id, out rhinoObject);
    }
    /// <summary>
    /// Try Get a Rhino Group by its Guid.
    /// </summary>
    /// <param name="id">Guid of the Group</param>
    /// <param name="group">output parameter Rhino Group <see cref="Group"/></param>
    /// <returns></returns>
    public static bool TryGetGroup(Guid id, out Group group)
    {
      return IxlaRiaUtilities.TryGetGroup(id, out group);
    }
    /// <summary>
    /// Try Get a Rhino Group by its Name.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="group"></param>
    /// <returns></returns>
    public static bool TryGetGroup(string name, out Group group)
    {
      return IxlaRiaUtilities.TryGetGroup(name, out group);
    }
    /// <summary>
    /// Get an array of Rhino Objects associated with a Rhino Group.
    /// </summary>
    /// <param name="group"></param>
    /// <returns></returns>
    public static RhinoObject[] GetRhinoObjectsByGroup(Group group)
    {
      // Looks up by group index, so group must be a group of the current IxlaRia document's Rhino
      // document.
      return IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.FindByGroup(group.Index);
    }

  }
}
