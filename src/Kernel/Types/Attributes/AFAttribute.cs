/*
 * Describes one column of a dataset: its id, name and kind, its storage type in SQLite, its
 * runtime type, its filter operator and any geometric property it reads from model objects. The
 * main constructor builds an attribute from explicit arguments, and the kind decides the SQLite
 * type, runtime type and filter operator. The other constructor builds one from an APIAttribute,
 * taking the stored types as given and deriving only the filter operator. SystemType is not
 * serialized, so after deserialization its getter rebuilds a type from AttributeType and
 * SQLiteType. AFAttributeExtensions compares a dataset's attributes with an API dataset using
 * these same fields, and AFAttributeTypeExtensions maps kinds to the API enum.
 */
using System;
using System.Data;
using System.Linq;
using IxlaRia.API.Types;
using IxlaRia.Kernel.Types.Attributes.AFObjectPropertyExtensions;
using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using APIAttribute = IxlaRia.API.APIAttribute;

namespace IxlaRia.Kernel.Types.Attributes
{
    /// <summary>
    /// Every field except systemType is serialized with the object, and the nested AFObjectProperty
    /// is marked serializable too.
    /// </summary>
    [Serializable()]
    public class AFAttribute
    {
        /// <summary>
        /// Excluded from serialization; after deserialization it is null and SystemType falls back
        /// to a mapping from AttributeType and SQLiteType.
        /// </summary>
        [NonSerialized()] 
        private Type systemType;
        
        //auto properties
        public Guid Id { get; private set; } //id
        public string Name { get; private set; } //headername
        /// <summary>
        /// Holds the name in use before the latest Rename; it is set only there and when copied
        /// from an APIAttribute.
        /// </summary>
        internal string OldName { get; private set; } //headername
        public AFAttributeType AttributeType { get; private set; } //attribute type (bool,double,integer)	
        /// <summary>
        /// In the main constructor only the Boolean case sets this, so other kinds leave it null
        /// there.
        /// </summary>
        internal bool? DefaultForBoolean { get; private set; }
        /// <summary>
        /// The internal setter lets code in the assembly change the storage type after
        /// construction, which also changes what the SystemType fallback returns.
        /// </summary>
        internal SQLiteType SQLiteType { get; set; } //used for return type
        /// <summary>
        /// Returns the explicitly set type when there is one, otherwise a type derived from
        /// AttributeType and SQLiteType. Boolean, Float and Category keep their runtime type after
        /// deserialization, and an unmapped SQLiteType yields null.
        /// </summary>
        internal Type SystemType
        {
            get
            {
                // Null when the type was never set or after deserialization. Example: a
                // deserialized Integer attribute matches nothing in the first switch, its
                // SQLiteType is INTEGER, so int is returned; an Area object property stored as
                // REAL yields double.
                if (systemType == null)
                {
                    switch (AttributeType)
                    {
                        case AFAttributeType.Boolean:
                            return typeof(bool);
                        case AFAttributeType.Float:
                            return typeof(float);
                        case AFAttributeType.Category:
                            return typeof(AFCategory);
                    }
                    // Kinds that share a SQLite type are told apart only by the first switch.
                    // Float and Double both store REAL, so Float must be caught above or it would
                    // come back as double; likewise Boolean would come back as int and Category as
                    // string.
                    switch (SQLiteType)
                    {
                        case SQLiteType.TEXT:
                            return typeof (string);
                        case SQLiteType.CATEGORY:
                            return typeof(string);
                        case SQLiteType.DATETIME:
                            return typeof(DateTime);
                        case SQLiteType.INTEGER:
                            return typeof(int);
                        case SQLiteType.REAL:
                            return typeof(double);
                        case SQLiteType.BLOB:
                            return typeof(byte[]);
                    }

                }
                // Returns the explicitly assigned type, or null when SQLiteType matches no case.
                return systemType;
            }
            set { systemType = value; }
        }

        /// <summary>
        /// Created by both constructors that take arguments; the parameterless constructor leaves
        /// it null.
        /// </summary>
        internal AFObjectProperty ObjectProperty { get; private set; }
        /// <summary>
        /// Set only for Category attributes, so it is Guid.Empty for every other kind.
        /// </summary>
        internal Guid CategoryId { get; private set; }
        internal AFExpressionType ExType { get; set; }
        /// <summary>
        /// Both constructors choose this from the kind: LIKE for String, DateTime and Category, and
        /// EQUALS for the numeric kinds and the six measured object properties.
        /// </summary>
        internal AFFilterExpressionType FilterExpressionType { get; set; }

        //filtering properties
        internal string Filter { get; set; } = "";

        //visibility colouing
        public bool ColourObjects { get; set; } = false;

        internal bool IsImport { get; set; } = false;

        /// <summary>
        /// The main constructor keeps this flag only for Integer attributes.
        /// </summary>
        internal bool IsAutoIncrement { get; private set; } = false;

        //simple con
        internal AFAttribute()
        {
            // Only the id is set; name, kind and types stay at their defaults until something
            // assigns them.
            Id = GuidQueue.Get(); //auto set new guid
        }

        //actual con
        internal AFAttribute(string name, Guid id, Guid categoryId, AFAttributeType atterType, AFObjectPropertyType geoType, bool? defaultForBoolean, bool isAutoIncrement)
        {
            // ArgumentNullException and FormatException are rethrown unchanged, and the
            // AFException from the default case passes through as well.
            try
            {
                //basic arg check for empty
                if (id == Guid.Empty)
                {
                    Id = GuidQueue.Get(); //auto set new guid 
                }
                else
                {
                    Id = id;
                }

                Name = name;
                AttributeType = atterType;
                ObjectProperty = new AFObjectProperty(geoType);

                //crazy AFAttributeType cases switch - important dont mess
                switch (atterType)
                {
                    case AFAttributeType.String:
                        SystemType = typeof (string);
                        SQLiteType = SQLiteType.TEXT;
                        FilterExpressionType = AFFilterExpressionType.LIKE;
                        break;
                    // Booleans are stored as SQLite INTEGER, and only this case keeps
                    // defaultForBoolean.
                    case AFAttributeType.Boolean:
                        SystemType = typeof(bool);
                        SQLiteType = SQLiteType.INTEGER;
                        DefaultForBoolean = defaultForBoolean;
                        FilterExpressionType = AFFilterExpressionType.EQUALS;
                        break;
                    case AFAttributeType.DateTime:
                        SystemType = typeof(DateTime);
                        SQLiteType = SQLiteType.DATETIME;
                        FilterExpressionType = AFFilterExpressionType.LIKE;
                        break;
                    case AFAttributeType.Double:
                        SystemType = typeof(double);
                        SQLiteType = SQLiteType.REAL;
                        FilterExpressionType = AFFilterExpressionType.EQUALS;
                        break;
                    // Float shares REAL with Double, which is why the SystemType fallback checks
                    // Float before it looks at SQLiteType.
                    case AFAttributeType.Float:
                        SystemType = typeof(float);
                        SQLiteType = SQLiteType.REAL;
                        FilterExpressionType = AFFilterExpressionType.EQUALS;
                        break;
                    // isAutoIncrement is honoured only here; for every other kind the flag stays
                    // false.
                    case AFAttributeType.Integer:
                        SystemType = typeof(int);
                        SQLiteType = SQLiteType.INTEGER;
                        IsAutoIncrement = isAutoIncrement;
                        FilterExpressionType = AFFilterExpressionType.EQUALS;
                        break;
                    // The runtime type starts as AFObjectProperty, and the six measured properties
                    // replace it with double stored as REAL. Any other geoType, such as None,
                    // keeps AFObjectProperty and leaves SQLiteType and FilterExpressionType at
                    // their defaults.
                    case AFAttributeType.ObjectProperty:
                        SystemType = typeof(AFObjectProperty);
                        switch (geoType)
                        {
                            case AFObjectPropertyType.Area:
                            case AFObjectPropertyType.Length:
                            case AFObjectPropertyType.Volume:
                            case AFObjectPropertyType.XValue:
                            case AFObjectPropertyType.YValue:
                            case AFObjectPropertyType.ZValue:
                                SystemType = typeof(double);
                                SQLiteType = SQLiteType.REAL;
                                FilterExpressionType = AFFilterExpressionType.EQUALS;
                                break;
                        }
                        break;
                    // The category id is kept only in this case; category values are stored as
                    // TEXT and filtered with LIKE.
                    case AFAttributeType.Category:
                        SystemType = typeof(AFCategory);
                        CategoryId = categoryId; //gross as the type differs throughout so no individual set again
                        SQLiteType = SQLiteType.TEXT;
                        FilterExpressionType = AFFilterExpressionType.LIKE;
                        break;
                    // Any kind not listed above fails construction with a translated message that
                    // names the attribute.
                    default:
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.AttributeCouldNotBeAdded, name));
                }
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (FormatException)
            {
                throw;
            }
        }

        /// <summary>
        /// Takes Id, types and names from the API attribute as given instead of deriving them from
        /// the kind, so an empty Id is kept rather than replaced.
        /// </summary>
        internal AFAttribute(APIAttribute attribute)
        {
            //inflate attribute from xml stuff
            ObjectProperty = new AFObjectProperty(attribute.GeometricAttribute.ToAFGeometricAttributeType());
            AttributeType = attribute.AttributeType.ToAFAttributeType();

            if (AttributeType == AFAttributeType.Category)
            {
                CategoryId = attribute.Category.Id;
            }
            // Unlike the main constructor, DefaultForBoolean and IsAutoIncrement are copied here
            // for every kind.
            DefaultForBoolean = attribute.DefaultForBoolean;

            // The expression type and filter text are reset rather than copied.
            ExType = AFExpressionType.None;
            Filter = "";

            Id = attribute.Id;
            IsAutoIncrement = attribute.IsAutoIncrement;
            Name = attribute.Name;

            OldName = attribute.OldName;
            SQLiteType = attribute.SQLiteType;
            // If the API attribute carries no system type, the getter falls back to the mapping
            // from AttributeType and SQLiteType.
            SystemType = attribute.SystemType;

            // Follows the main constructor's filter choice; ObjectProperty kinds other than the
            // six measured ones keep the default operator.
            switch (AttributeType)
            {
                case AFAttributeType.Integer:
                case AFAttributeType.Double:
                case AFAttributeType.Boolean:
                case AFAttributeType.Float:
                    FilterExpressionType = AFFilterExpressionType.EQUALS;
                    break;
                case AFAttributeType.String:
                case AFAttributeType.DateTime:
                case AFAttributeType.Category:
                    FilterExpressionType = AFFilterExpressionType.LIKE;
                    break;
                case AFAttributeType.ObjectProperty:
                    switch (ObjectProperty.ObjectPropertyType)
                    {
                        case AFObjectPropertyType.Area:
                        case AFObjectPropertyType.Length:
                        case AFObjectPropertyType.Volume:
                        case AFObjectPropertyType.XValue:
                        case AFObjectPropertyType.YValue:
                        case AFObjectPropertyType.ZValue:
                            FilterExpressionType = AFFilterExpressionType.EQUALS;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns false at the first row of the named table whose value in this attribute's column
        /// equals value, and true otherwise, so an empty table gives true. Example: rows holding 1,
        /// 4 and 7 with value 4 give false.
        /// </summary>
        internal bool CheckForUnique(int value, string tableName)
        {
            DataTable table = null;
            try
            {
                table = AFDataConnection.Instance.GetDataTable(tableName);

                foreach (DataRow row in table.Rows)
                {
                    // Each cell is converted to int using IxlaRia.CI, so cells that are not
                    // integers are converted before the comparison.
                    int rVal = Convert.ToInt32(row.Field<object>(Name), IxlaRia.CI);

                    if (rVal == value)
                    {
                        return false; //if match found 
                    }
                }
                return true;
            }
            catch (AFException)
            {
                throw;
            }
            finally
            {
                // This runs on the early return too, so the table is disposed however the loop
                // ends.
                if (table != null) table.Dispose();
            }
        }

        /// <summary>
        /// Only one previous name is kept: renaming A to B and then to C leaves OldName as B.
        /// </summary>
        internal void Rename(string newName)
        {
            OldName = Name;
            Name = newName;
        }
    }

    /// <summary>
    /// Compares kernel attributes with their API counterparts field by field.
    /// </summary>
    internal class AFAttributeExtensions
    {
        /// <summary>
        /// Each API attribute must match a kernel attribute, looked up first by Id and then by
        /// name; a missing attribute or any mismatch returns false. Kernel attributes with no API
        /// counterpart are not checked, and an API dataset with no attributes returns true.
        /// </summary>
        internal static bool Compare(AFDataSet dataSet1, API.APIDataSet dataSet2)
        {
            foreach (var attribute2 in dataSet2.Attributes)
            {
                AFAttribute attribute1;
                // The store is scanned for the Id first, so GetAttribute is called by id only when
                // that id exists.
                if (dataSet1.AttributeData.AttributeStore.Any(a => a.Value.Id == attribute2.Id))
                {
                    attribute1 = dataSet1.GetAttribute(attribute2.Id);
                    if (!Compare(attribute1, attribute2))
                    {
                        return false;
                    }
                }
                else if (dataSet1.ContainsAttribute(attribute2.Name))
                {
                    // Reached when no stored attribute has this Id but one has the same name.
                    var attr = dataSet1.GetAttribute(attribute2.Name);
                    if (!AFAttributeExtensions.Compare(attr, attribute2))
                    {
                        return false;
                    }
                }
                else return false;

            }

            return true;
        }

        /// <summary>
        /// The kinds must agree first. A Category must then also have the same category id, an
        /// ObjectProperty the same property type, and every kind must have equal SQLiteType and
        /// SystemType.
        /// </summary>
        static bool Compare(AFAttribute attribute1, API.APIAttribute attribute2)
        {
            if (attribute1.AttributeType != attribute2.AttributeType.ToAFAttributeType())
                return false;

            switch (attribute1.AttributeType)
            {
                case AFAttributeType.Category:
                    if (attribute1.CategoryId != attribute2.Category.Id)
                    {
                        return false;
                    }
                    break;
                case AFAttributeType.ObjectProperty:
                    if (attribute1.ObjectProperty.ObjectPropertyType != attribute2.GeometricAttribute.ToAFGeometricAttributeType())
                    {
                        return false;
                    }
                    break;
                default:
                    break;
            }

            if (attribute1.SQLiteType != attribute2.SQLiteType)
                return false;

            // Goes through the getter, so an attribute restored by deserialization is compared
            // using its fallback type.
            if (attribute1.SystemType != attribute2.SystemType)
                return false;


            return true;
        }
    }

    /// <summary>
    /// Maps kernel kinds to API kinds; ObjectProperty becomes Geometric, and any value outside the
    /// listed cases becomes String.
    /// </summary>
    static class AFAttributeTypeExtensions
    {
        internal static APIAttributeType ToAPIAttributeType(this AFAttributeType value)
        {
            switch (value)
            {
                case AFAttributeType.Boolean:
                    return APIAttributeType.Boolean;
                case AFAttributeType.Category:
                    return APIAttributeType.Category;
                case AFAttributeType.DateTime:
                    return APIAttributeType.DateTime;
                case AFAttributeType.Double:
                    return APIAttributeType.Double;
                case AFAttributeType.Float:
                    return APIAttributeType.Float;
                case AFAttributeType.ObjectProperty:
                    return APIAttributeType.Geometric;
                case AFAttributeType.Integer:
                    return APIAttributeType.Integer;
                case AFAttributeType.String:
                    return APIAttributeType.String;
                default:
                    return APIAttributeType.String;
            }
        }
    }
}
