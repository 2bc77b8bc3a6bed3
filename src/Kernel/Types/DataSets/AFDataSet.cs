/*
 * Models one named data set, with three parts that must stay in step. The first is an attribute
 * schema held in an AFTable. The second is a map from Rhino component ids to AFObject wrappers.
 * The third is an SQL table, named after the data set, with an ID column followed by one column
 * per attribute. Constructors build the instance from write, command, API or plain name and id
 * input, and register it with the document categories its category attributes point to; Delete and
 * AttributeRemove undo that registration. Schema and value changes update the in-memory store and,
 * through the shared AFDataConnection instance, the table, using SQL built from Name and attribute
 * names. Library exceptions are wrapped in AFException, while AFExceptions pass through unchanged.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using IxlaRia.API;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.IO;
using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.IxlaRiaObjects;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.DocObjects;
using Rhino.Runtime;

#endregion

namespace IxlaRia.Kernel.Types.DataSets
{
    [Serializable]
    public class AFDataSet
    {
        /// <summary>
        /// Attribute schema for this data set, keyed by attribute name. Marked NonSerialized, so a
        /// deserialized instance has it null until a constructor or Init assigns it again.
        /// </summary>
        [NonSerialized]
        internal AFTable AttributeData;
        /// <summary>
        /// Also NonSerialized, so it is null after deserialization. The constructors that call
        /// Init(bool) or take a WriteDataSet create it empty.
        /// </summary>
        [NonSerialized]
        internal Dictionary<string, AFAttribute> RollBackAttributes;
        internal string Query;

        /// <summary>
        /// Doubles as the SQL table name: every query in this class builds its statements as "[" +
        /// Name + "]".
        /// </summary>
        public string Name { get; private set; }

        public string VirtualName { get; internal set; }

        /// <summary>
        /// Key under which categories list this data set in their DataSetMapper, as checked by the
        /// constructor and by Delete.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Keyed by the Rhino component id, not by the AFObject id. TestForExists, AddCheck and
        /// RemoveIxlaRiaObject all depend on that.
        /// </summary>
        internal Dictionary<Guid, AFObject> Records { get; private set; }

        internal bool IsLocked { get; private set; }

        /// <summary>
        /// True as soon as the attribute store holds at least one entry.
        /// </summary>
        internal bool HasAttributes
        {
            get
            {
                if (AttributeData.AttributeStore.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True as soon as at least one component is mapped in Records.
        /// </summary>
        internal bool HasRecords
        {
            get
            {
                if (Records.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        internal AFDataSetSettings Settings { get; set; }

        internal AFColour ClientColour { get; set; }

        /// <summary>
        /// Not serialized, so it reads false after deserialization, whatever value it held before.
        /// </summary>
        [NonSerialized]
        internal bool IsVirtual = false;

        internal bool IsImport { get; set; } = false;

        internal bool IsTracking { get; private set; } = false;

        /// <summary>
        /// Set by the attribute-add methods when an auto-increment Integer attribute is added, and
        /// cleared by AttributeRemove when such an attribute is removed.
        /// </summary>
        internal bool HasSequentialAttribute { get; private set; } = false;

        internal bool IsUpdate = false;

        internal int LayerIndex { get; private set; } = -1;

        /// <summary>
        /// When true, Rename changes only Name and leaves the underlying table untouched.
        /// </summary>
        internal bool IsQuery = false;

        /// <summary>
        /// Rebuilds a data set from a WriteDataSet and re-links its category attributes to the
        /// document's categories. AttributeData must exist before the category loop, because
        /// ContainsAttributeType reads it. The record map always starts empty, so objects have to
        /// be added again through AFObjectTryAdd.
        /// </summary>
        internal AFDataSet(WriteDataSet writeDataSet)
        {
            try
            {
                Name = writeDataSet.Name;
                Id = writeDataSet.Id;
                LayerIndex = writeDataSet.LayerIndex;
                AttributeData = new AFTable(Name, false, writeDataSet.AttributeStore);
                RollBackAttributes = new Dictionary<string, AFAttribute>();

                // Each category attribute is resolved first by its stored id, then by the
                // document's merge-id lookup. This lets a category that was merged under another
                // id still be found.
                if (ContainsAttributeType(AFAttributeType.Category))
                {
                    foreach (var attribute in AttributeData.AttributeStore.Values.Where(a =>
                                 a.AttributeType == AFAttributeType.Category))
                    {
                        // catId gets a value only when one of the two lookups succeeds. Otherwise
                        // the ContainsCategory check below decides whether anything is registered.
                        var catId = Guid.Empty;

                        if (IxlaRia.IxlaRiaDoc.ContainsCategory(attribute.CategoryId))
                        {
                            catId = attribute.CategoryId;
                        }
                        else
                        {
                            if (IxlaRia.IxlaRiaDoc.TryGetCategoryIdByMergeId(attribute.CategoryId, out var mergeId))
                            {
                                catId = mergeId;
                            }
                        }
                        
                        if (IxlaRia.IxlaRiaDoc.ContainsCategory(catId))
                        {
                            var cat = IxlaRia.IxlaRiaDoc.GetCategory(catId);

                            // A first sighting registers the data set with the category. If the Id
                            // is already in the mapper, its entry is reset to 0 instead of being
                            // added twice.
                            if (!cat.DataSetMapper.ContainsKey(Id))
                            {
                                cat.AddDataSet(this);
                            }
                            else
                            {
                                cat.DataSetMapper[Id] = 0;
                            }
                        }
                    }
                }

                // Settings come straight from the write source, and the set always starts
                // unlocked.
                Records = new Dictionary<Guid, AFObject>();
                Settings = writeDataSet.Settings;
                IsLocked = false;
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Copies name, id, schema and settings from the command's data set.
        /// </summary>
        internal AFDataSet(IAFCommandArguments cmdArgs)
        {
            try
            {
                Name = cmdArgs.DataSet.Name;
                Id = cmdArgs.DataSet.Id;
                AttributeData = new AFTable(Name, cmdArgs.DataSet.AttributeData.AttributeStore,
                    false);
                // This assigns the same Dictionary reference, so the new instance and the source
                // data set share one record map: adding or removing objects through either one
                // shows in both.
                Records =
                    cmdArgs.DataSet
                        .Records; 
                Settings = cmdArgs.DataSet.Settings;
                IsLocked = false;
            }
            catch (AFException)
            {
                throw;
            }
        }


        /// <summary>
        /// Creates a data set with a fresh id from GuidQueue. Init builds empty records, an AFTable
        /// for Name (createTable is passed through) and default settings.
        /// </summary>
        internal AFDataSet(string name, bool createTable)
        {
            Name = name;
            IsLocked = false;
            Id = GuidQueue.Get();
            try
            {
                Init(createTable);
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal AFDataSet(string name, bool createTable, Dictionary<string, Type> schema)
        {
            Name = name;
            IsLocked = false;
            Id = GuidQueue.Get();
            try
            {
                Init(createTable, schema);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Same as the name-only constructor, but keeps a caller-supplied id and lock state, for
        /// example when the id must match an existing table or category mapping.
        /// </summary>
        internal AFDataSet(string name, Guid id, bool createTable, bool isLocked = false)
        {
            Name = name;
            IsLocked = isLocked;
            Id = id;
            try
            {
                Init(createTable);
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal AFDataSet(string name, Guid id, bool createTable, Dictionary<string, Type> schema)
        {
            Name = name;
            IsLocked = false;
            Id = id;
            try
            {
                Init(createTable, schema);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the schema from the given attribute list through Init(IEnumerable). Two
        /// attributes with the same name make ToDictionary throw, and that error surfaces as
        /// AFException.
        /// </summary>
        internal AFDataSet(string name, Guid id, List<AFAttribute> attributes)
        {
            Name = name;
            IsLocked = false;
            Id = id;
            try
            {
                Init(attributes);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Converts an API data set into a kernel one. Settings and IsVirtual are taken from the
        /// API object before Init runs, and each APIAttribute is wrapped in a new AFAttribute.
        /// </summary>
        internal AFDataSet(APIDataSet dataSet)
        {
            Id = dataSet.Id;
            Name = dataSet.Name;
            IsLocked = dataSet.IsLocked;
            Settings = new AFDataSetSettings(dataSet.Settings);
            IsVirtual = dataSet.IsVirtual;
            try
            {
                Init(dataSet.Attributes.Select(a=> new AFAttribute(a)));
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets the instance to an empty state: no records, an AFTable for Name (createTable is
        /// passed through), an empty rollback map and default settings.
        /// </summary>
        protected void Init(bool createTable)
        {
            try
            {
                Records = new Dictionary<Guid, AFObject>();
                AttributeData = new AFTable(Name, createTable);
                RollBackAttributes = new Dictionary<string, AFAttribute>();
                Settings = new AFDataSetSettings();
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal void Init(bool createTable, Dictionary<string, Type> schema)
        {
            try
            {
                Records = new Dictionary<Guid, AFObject>();
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal void Init(IEnumerable<AFAttribute> attributes)
        {
            try
            {
                Records = new Dictionary<Guid, AFObject>();
                // The store key is the attribute's Name. A repeated name throws ArgumentException,
                // which is rethrown as AFException below.
                var attrs = attributes.ToDictionary(a => a.Name, a => a);
                AttributeData = new AFTable(Name, attrs, false);
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
        }

        internal void Lock()
        {
            IsLocked = true;
        }

        internal void UnLock()
        {
            IsLocked = false;
        }

        /// <summary>
        /// Looks up by Rhino component id, since that is the Records key.
        /// </summary>
        internal bool TestForExists(Guid rhinoObjectId)
        {
            try
            {
                AFObject aFObj;
                return Records.TryGetValue(rhinoObjectId, out aFObj);
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Gatekeeper for AFObjectTryAdd. It reports a duplicate on the Rhino command line and
        /// returns false instead of throwing, so the caller simply declines the add.
        /// </summary>
        private bool AddCheck(ModelComponent component, AFObject afObj)
        {
            try
            {
                // Checks whether the component itself is already mapped.
                if (Records.TryGetValue(component.Id, out var foundAfObject))
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(
                        AF_Lang_Information.RhinoObjectAlreadyInDataSet, component.ToString(),
                        Name));
                    return false;
                }

                // The AFObject id is checked against the same component-id keys, so an AFObject
                // whose id equals any mapped component id is also refused.
                if (Records.TryGetValue(afObj.Id, out foundAfObject))
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(
                        AF_Lang_Information.IxlaRiaObjectAlreadyInDataSet, afObj.ToString(),
                        Name));
                    return false;
                }

                return true;
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Calls the static AFTable.UpdateValues; no field of this instance, not even Name, is
        /// passed along.
        /// </summary>
        internal void UpdateValues(DataTable dataTable)
        {
            try
            {
                AFTable.UpdateValues(dataTable);
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal bool ContainsAttributeType(AFAttributeType aFAttributeType)
        {
            try
            {
                return AttributeData.ContainsAFType(aFAttributeType);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Copies an existing attribute into this data set. The core fields go through the full
        /// overload, which checks names and registers categories. SQLite type, system type, ExType,
        /// filter and import flag are then copied onto the result, because that overload does not
        /// take them.
        /// </summary>
        internal AFAttribute AttributeAdd(AFAttribute attribute)
        {
            try
            {
                var newAttr = AttributeAdd(attribute.Name, attribute.Id, attribute.AttributeType, attribute.ObjectProperty.ObjectPropertyType,
                    attribute.CategoryId, attribute.DefaultForBoolean, attribute.IsAutoIncrement);

                newAttr.SQLiteType = attribute.SQLiteType;
                newAttr.SystemType = attribute.SystemType;
                newAttr.ExType = attribute.ExType;
                newAttr.Filter = attribute.Filter;
                newAttr.IsImport = attribute.IsImport;

                return newAttr;
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds an attribute to the schema and table, then applies its side effects: ObjectProperty
        /// attributes fill in values for existing records, Category attributes register this data
        /// set with the category, and auto-increment Integers set HasSequentialAttribute.
        /// </summary>
        internal AFAttribute AttributeAdd(string atterName, Guid id, AFAttributeType atterType,
            AFObjectPropertyType geoType, Guid categoryId, bool? defaultForBoolean, bool isSequential)
        {
            try
            {
                // The duplicate check ignores case, so adding "Area" when "area" exists throws a
                // Warning-coded AFException.
                if (ContainsAttribute(atterName))
                {
                    throw new AFException(AFExceptionCode.Warning,
                        IxlaRia.GetTranslationString(AF_Lang_Information.AttributeAlreadyInDataSet, Name,
                            atterName));
                }

                var newAttribute = AttributeData.AttributeAdd(atterName, id, atterType, categoryId, geoType, defaultForBoolean, isSequential);

                // UpdateGeometricAttributes recomputes every ObjectProperty attribute for all
                // current records, not only the new one. The call is skipped when there are no
                // records.
                if (atterType == AFAttributeType.ObjectProperty)
                {
                    if (Records.Count > 0)
                    {
                        UpdateGeometricAttributes(Records.Values.Select(o => o.Component).ToList());
                    }
                }

                // Registration happens only for a Category attribute whose category id is set,
                // through the document's CategoryAddDataSetKey.
                if (categoryId != Guid.Empty && newAttribute.AttributeType == AFAttributeType.Category)
                {
                    IxlaRia.IxlaRiaDoc.CategoryAddDataSetKey(categoryId, this);
                }

                if (newAttribute.AttributeType == AFAttributeType.Integer && newAttribute.IsAutoIncrement)
                {
                    HasSequentialAttribute = true;
                }

                return newAttribute;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Same rules and side effects as AttributeAdd, except that the column is inserted at the
        /// given index through AttributeData.AttributeAddAtIndex.
        /// </summary>
        internal AFAttribute AttributeAddAtIndex(string atterName, int index, Guid id, AFAttributeType type, AFObjectPropertyType geoType,
            Guid categoryId, bool? defaultForBoolean, bool isSequential)
        {
            try
            {
                if (ContainsAttribute(atterName))
                {
                    throw new AFException(AFExceptionCode.Warning,
                        IxlaRia.GetTranslationString(AF_Lang_Information.AttributeAlreadyInDataSet, Name,
                            atterName));
                }

                var newAttribute = AttributeData.AttributeAddAtIndex(atterName, index, id,type, categoryId, geoType, defaultForBoolean, isSequential);

                if (type == AFAttributeType.ObjectProperty)
                {
                    if (Records.Count > 0)
                    {
                        UpdateGeometricAttributes(Records.Values.Select(o => o.Component).ToList());
                    }
                }

                if (categoryId != Guid.Empty && newAttribute.AttributeType == AFAttributeType.Category)
                {
                    IxlaRia.IxlaRiaDoc.CategoryAddDataSetKey(categoryId, this);
                }

                if (newAttribute.AttributeType == AFAttributeType.Integer && newAttribute.IsAutoIncrement)
                {
                    HasSequentialAttribute = true;
                }

                return newAttribute;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (AFException)
            {
                throw;
            }
        }
        
     
        /// <summary>
        /// Case-insensitive under the current culture, matched by scanning every key. This can
        /// differ from GetAttribute(string), which uses the store's own key lookup.
        /// </summary>
        internal bool ContainsAttribute(string name)
        {
            try
            {
                return AttributeData.AttributeStore.Any(a =>
                    a.Key.Equals(name, StringComparison.CurrentCultureIgnoreCase));
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Returns the column minimum as a raw database value. In SQL an aggregate over an empty
        /// table or an all-NULL column still yields one row holding NULL, so callers get
        /// DBNull.Value in that case, not null. The same holds for MAX, SUM and AVG below.
        /// </summary>
        internal object GetAttributeMinValue(string attributeName)
        {
            var query = "SELECT MIN([" + attributeName + "]) FROM [" + Name + "];";

            var dataTable = AFDataConnection.Instance.DataTableFromQuery(query);

            // null is returned only when the query fails to give exactly one row with one column.
            if (dataTable != null && dataTable.Rows.Count == 1 && dataTable.Columns.Count == 1)
            {
                return dataTable.Rows[0][0];
            }

            return null;
        }

        internal object GetAttributeMaxValue(string attributeName)
        {
            var query = "SELECT MAX([" + attributeName + "]) FROM [" + Name + "];";

            var dataTable = AFDataConnection.Instance.DataTableFromQuery(query);

            if (dataTable != null && dataTable.Rows.Count == 1 && dataTable.Columns.Count == 1)
            {
                return dataTable.Rows[0][0];
            }

            return null;
        }

        internal object GetAttributeSumValue(string attributeName)
        {
            var query = "SELECT SUM([" + attributeName + "]) FROM [" + Name + "];";
            var dataTable = AFDataConnection.Instance.DataTableFromQuery(query);

            if (dataTable != null && dataTable.Rows.Count == 1 && dataTable.Columns.Count == 1)
            {
                return dataTable.Rows[0][0];
            }

            return null;
        }

        internal object GetAttributeAvgValue(string attributeName)
        {
            var query = "SELECT AVG([" + attributeName + "]) FROM [" + Name + "];";
            var dataTable = AFDataConnection.Instance.DataTableFromQuery(query);

            if (dataTable != null && dataTable.Rows.Count == 1 && dataTable.Columns.Count == 1)
            {
                return dataTable.Rows[0][0];
            }

            return null;
        }

        /// <summary>
        /// Computes the sample variance: the sum of squared deviations from the mean, divided by
        /// count minus one. Example: values 2, 4, 6 give mean 4, squared deviations 4, 0, 4, sum 8,
        /// divided by 3 - 1 = 2, so 4.
        /// </summary>
        internal object GetAttributeVarValue(string attributeName)
        {
            var innerQuery = "([" + attributeName + "] - (SELECT AVG([" + attributeName + "]) FROM[" +
                             Name + "]))";
            // COUNT on the column and the AVG subquery both skip NULL cells, so empty cells take
            // no part in the mean, the sum or the divisor.
            var query = "SELECT SUM(" + innerQuery + " * " + innerQuery + ") / (COUNT([" + attributeName +
                        "]) - 1) AS Variance FROM [" + Name + "];";

            var dataTable = AFDataConnection.Instance.DataTableFromQuery(query);

            if (dataTable != null && dataTable.Rows.Count == 1 && dataTable.Columns.Count == 1)
            {
                return dataTable.Rows[0][0];
            }

            return null;
        }

        /// <summary>
        /// Geometric mean of the column, computed in memory: the product of all values raised to 1
        /// / row count. Example: values 2 and 8 give product 16, and 16^(1/2) = 4.
        /// </summary>
        internal object GetAttributeGeoMeanValue(string attributeName)
        {
            var query = "SELECT [" + attributeName + "] FROM [" + Name + "];";
            var dataTable = AFDataConnection.Instance.DataTableFromQuery(query);
            var mul = 1.0;

            var rows = dataTable.AsEnumerable();

            // The geometric mean is only defined for positive values, so any zero or negative
            // value makes the result NaN before any multiplication.
            if (rows.Any(r => (double)r[0] <= 0))
            {
                return double.NaN;
            }

            // The exponent uses the full row count, while only cells that hold a double are
            // multiplied in.
            var rowCount = dataTable.Rows.Count;

            for (var i = 0; i < rowCount; i++)
            {
                if (dataTable.Rows[i][0] is double d)
                {
                    mul *= d;
                }
            }

            return Math.Pow(mul, 1.0f / rowCount);
        }

        /// <summary>
        /// Puts the saved column data for the attribute back into this data set's table, by Name.
        /// </summary>
        internal void RestoreData(DataTable dataTable, AFAttribute attribute)
        {
            try
            {
                AttributeData.RestoreData(Name, dataTable, attribute);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds the component to Records according to its record's state. The aFObject out value is
        /// created first, so it is set even when false is returned. States without a case, and
        /// failed duplicate checks, return false.
        /// </summary>
        internal bool AFObjectTryAdd(ModelComponent component, AFRecord record, out AFObject aFObject)
        {
            try
            {
                aFObject = new AFObject(component, record);
                var id = component.Id;
                switch (record.State)
                {
                    // A current record is mapped as is, and the record is told it now belongs to
                    // this data set.
                    case RecordState.Current:
                        if (AddCheck(component, aFObject))
                        {
                            Records.Add(id, aFObject);
                            record.AddDataSet(this);
                            return true;
                        }

                        break;
                    // Copied, loaded and pasted records also get AfterDuplicate with the new
                    // component id before being linked to this data set.
                    case RecordState.Copy:
                    case RecordState.Loaded:
                    case RecordState.Pasted:
                        if (AddCheck(component, aFObject))
                        {
                            Records.Add(id, aFObject);
                            record.AfterDuplicate(id);
                            record.AddDataSet(this);
                            return true;
                        }

                        break;
                    // An undeleted record must first accept UnDelete for this data set. UnDelete
                    // runs before the duplicate check, so it has already taken effect even if
                    // AddCheck then refuses the object.
                    case RecordState.UnDeleted:

                        if (record.UnDelete(this))
                        {
                            if (AddCheck(component, aFObject))
                            {
                                Records.Add(id, aFObject);
                                record.AfterDuplicate(id);
                                record.AddDataSet(this);

                                return true;
                            }
                        }

                        break;
                }


                return false;
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (OverflowException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Unlinks this data set from the AFRecord of every mapped component. Records itself is not
        /// changed, so the components stay mapped here.
        /// </summary>
        internal void RemoveActiveRecords()
        {
            try
            {
                foreach (var aFObject in Records)
                {
                    // an object's record is kept in its attributes' user data, a group's in its own
                    var component = aFObject.Value.Component;
                    if ((component is Rhino.DocObjects.RhinoObject rhinoObject ? rhinoObject.Attributes.UserData : component.UserData).Find(typeof(AFRecord)) is AFRecord record)
                    {
                        record.TryRemoveDataSet(this);
                    }
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Serializes the attribute store to bytes through IxlaRiaUtilities.ConverToByteArray.
        /// Serialization, security and argument errors are wrapped in AFException.
        /// </summary>
        internal byte[] GetSchema()
        {
            var memoryStream = new MemoryStream();

            try
            {
                return IxlaRiaUtilities.ConverToByteArray(AttributeData.AttributeStore);
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
            catch (SerializationException ex)
            {
                throw new AFException(ex);
            }
            catch (SecurityException ex)
            {
                throw new AFException(ex);
            }
            finally
            {
                memoryStream.Dispose();
            }
        }

        /// <summary>
        /// Reads the whole table and converts each row into an APIRecord whose values are keyed by
        /// APIAttribute. The records are collected in a dictionary keyed by component id. A cell
        /// that cannot be converted to its attribute type, or a category element that is not found,
        /// throws AFException and stops the whole read.
        /// </summary>
        internal Dictionary<Guid, APIRecord> GetAPIRecords(Guid clientId)
        {
            var dataTable = new DataTable();

            try
            {
                // The ID column is found by a translated name, so it must match the column name
                // the table was created with.
                var idName = IxlaRia.GetTranslationString(AF_Lang_Constant.ID);
                var attributes = AttributeData.AttributeStore.Values.ToArray();

                dataTable = GetDataTable();
                Dictionary<Guid, APIRecord> recordDict = new Dictionary<Guid, APIRecord>();
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    var valueDict = new Dictionary<APIAttribute, object>();

                    // Column 0 is the ID, so attribute i is read from column i + 1. This relies on
                    // the attribute store's order matching the table's column order after ID.
                    for (int i = 0; i < attributes.Length; i++)
                    {
                        // A NULL cell is passed on as DBNull.Value for every attribute type,
                        // without conversion.
                        if (dataRow.ItemArray[i + 1] == DBNull.Value)
                        {
                            valueDict.Add(new APIAttribute(clientId,attributes[i]), dataRow.ItemArray[i + 1]);
                            continue;
                        }

                        switch (attributes[i].AttributeType)
                        {
                            // Only a value that parses as the integer 1 becomes true. 0, any other
                            // number or non-numeric text all become false.
                            case AFAttributeType.Boolean:
                                var foundBool = false;
                                if (int.TryParse(dataRow.ItemArray[i + 1].ToString(),
                                        out var boolValue))
                                {
                                    if (boolValue == 1)
                                    {
                                        foundBool = true;
                                    }
                                }

                                valueDict.Add(new APIAttribute(clientId, attributes[i]),foundBool);
                                break;
                            // An empty category cell is treated as a cast error and is not turned
                            // into an empty value.
                            case AFAttributeType.Category:

                                if (!string.IsNullOrEmpty(dataRow.ItemArray[i + 1].ToString()))
                                {
                                    var category =
                                        IxlaRia.IxlaRiaDoc.GetCategory(attributes[i].CategoryId);

                                    var cellValue = dataRow.ItemArray[i + 1].ToString();
                                    // The element name is everything after the second underscore,
                                    // with later underscores kept. Example: "x_y_Oak_Red" splits
                                    // into x, y, Oak, Red, and the name is "Oak_Red".
                                    var parts = cellValue.Split('_');
                                    var elementName = "";

                                    for (int j = 2; j < parts.Length; j++)
                                    {
                                        elementName += (j > 2 ? "_" : "") + parts[j];
                                    }

                                    if (category.TryGetElement(elementName, out AFElement element))
                                    {
                                        var aPElement = new APIElement(clientId, element);
                                        valueDict.Add(new APIAttribute(clientId, attributes[i]),aPElement);
                                    }
                                    else
                                    {
                                        throw new AFException(AFExceptionCode.Failed,
                                            IxlaRia.GetTranslationString(
                                                AF_Lang_Exception.ElementWithNameNotInCategory,
                                                elementName, category.Name));
                                    }
                                }
                                else
                                {
                                    throw new AFException(AFExceptionCode.Failed,
                                        IxlaRia.GetTranslationString(
                                            AF_Lang_Exception.TransactionDataCastError,
                                            AFAttributeType.Category.ToString()));
                                }

                                break;

                            case AFAttributeType.DateTime:
                                if (DateTime.TryParse(dataRow.ItemArray[i + 1].ToString(),
                                        out var dateValue))
                                {
                                    valueDict.Add(new APIAttribute(clientId, attributes[i]), dateValue);
                                }
                                else
                                {
                                    throw new AFException(AFExceptionCode.Failed,
                                        IxlaRia.GetTranslationString(
                                            AF_Lang_Exception.TransactionDataCastError,
                                            AFAttributeType.DateTime.ToString()));
                                }

                                break;
                            case AFAttributeType.Double:
                                if (double.TryParse(dataRow.ItemArray[i + 1].ToString(),
                                        out var doubleValue))
                                {
                                    valueDict.Add(new APIAttribute(clientId, attributes[i]), doubleValue);
                                }
                                else
                                {
                                    throw new AFException(AFExceptionCode.Failed,
                                        IxlaRia.GetTranslationString(
                                            AF_Lang_Exception.TransactionDataCastError,
                                            AFAttributeType.Double.ToString()));
                                }

                                break;
                            case AFAttributeType.Float:

                                if (float.TryParse(dataRow.ItemArray[i + 1].ToString(),
                                        out var floatValue))
                                {
                                    valueDict.Add(new APIAttribute(clientId, attributes[i]), floatValue);
                                }
                                else
                                {
                                    throw new AFException(AFExceptionCode.Failed,
                                        IxlaRia.GetTranslationString(
                                            AF_Lang_Exception.TransactionDataCastError,
                                            AFAttributeType.Float.ToString()));
                                }

                                break;
                            // Only the numeric property kinds listed below are accepted, and the
                            // cell must already hold a double. Any other property kind throws.
                            case AFAttributeType.ObjectProperty:
                                var objectPropertyType = attributes[i].ObjectProperty.ObjectPropertyType;

                                switch (objectPropertyType)
                                {
                                    case AFObjectPropertyType.Area:
                                    case AFObjectPropertyType.Circumference:
                                    case AFObjectPropertyType.Length:
                                    case AFObjectPropertyType.Volume:
                                    case AFObjectPropertyType.XValue:
                                    case AFObjectPropertyType.YValue:
                                    case AFObjectPropertyType.ZValue:
                                        if (dataRow.ItemArray[i + 1] is double d)
                                        {
                                            valueDict.Add(new APIAttribute(clientId, attributes[i]), d);
                                        }
                                        else
                                        {
                                            throw new AFException(AFExceptionCode.Failed,
                                                IxlaRia.GetTranslationString(
                                                    AF_Lang_Exception.TransactionDataCastError,
                                                    AFAttributeType.ObjectProperty.ToString()));
                                        }

                                        break;
                                    default:
                                        throw new AFException(AFExceptionCode.Failed,
                                            IxlaRia.GetTranslationString(
                                                AF_Lang_Exception.TransactionDataCastError,
                                                AFAttributeType.ObjectProperty.ToString()));
                                }

                                break;
                            case AFAttributeType.Integer:
                                
                                // Database integers may arrive as long, which is cast to int
                                // without an overflow check. An int is taken as is.
                                if (dataRow.ItemArray[i + 1] is long l)
                                {
                                    valueDict.Add(new APIAttribute(clientId, attributes[i]),
                                        (int)l);
                                }
                                else if (dataRow.ItemArray[i + 1] is int ii)
                                {
                                    valueDict.Add(new APIAttribute(clientId, attributes[i]), ii);
                                }
                                else
                                {
                                    throw new AFException(AFExceptionCode.Failed,
                                        IxlaRia.GetTranslationString(
                                            AF_Lang_Exception.TransactionDataCastError,
                                            AFAttributeType.Integer.ToString()));
                                }

                                break;
                            case AFAttributeType.String:
                                valueDict.Add(new APIAttribute(clientId, attributes[i]),
                                    dataRow.ItemArray[i + 1].ToString());
                                break;
                        }
                    }

                    // Attribute types not handled in the switch add no entry, so such a record
                    // simply lacks that attribute.
                    var afId = new Guid(dataRow.Field<string>(idName));
                    var apiObj = new APIRecord(afId, valueDict);
                    // A second row for the same component id makes Add throw, and the catch-all
                    // wraps that as AFException.
                    recordDict.Add(apiObj.ComponentId, apiObj);
                }

                return recordDict;
            }
            catch (AFException)
            {
                throw;
            }
            catch (APIException ex)
            {
                throw new AFException(ex);
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }
            finally
            {
                dataTable.Dispose();
            }
        }

        internal List<string> GetAttributeNames()
        {
            try
            {
                return AttributeData.AttributeStore.Keys.ToList();
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        internal List<string> GetAttributeNames(AFAttributeType type)
        {
            try
            {
               return AttributeData.AttributeStore.Values.Where(a => a.AttributeType == type).Select(a => a.Name).ToList();
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Scans the store for the first attribute with a matching id, and throws a Failed-coded
        /// AFException when none matches.
        /// </summary>
        internal AFAttribute GetAttribute(Guid id)
        {
            try
            {
                if (AttributeData.AttributeStore.Any(a => a.Value.Id == id))
                {
                    return AttributeData.AttributeStore.First(a => a.Value.Id == id).Value;
                }

                throw new AFException(AFExceptionCode.Failed,
                    IxlaRia.GetTranslationString(AF_Lang_Exception.AttributeDoesNotExistInDataSet,
                        id.ToString(), Name));
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (InvalidOperationException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Uses the store's own key comparison, so whether case matters depends on how
        /// AttributeStore was built. A missing name throws a Failed-coded AFException.
        /// </summary>
        internal AFAttribute GetAttribute(string name)
        {
            try
            {
                if (AttributeData.AttributeStore.ContainsKey(name))
                {
                    return AttributeData.AttributeStore[name];
                }

                throw new AFException(AFExceptionCode.Failed,
                    IxlaRia.GetTranslationString(AF_Lang_Exception.AttributeDoesNotExistInDataSet,
                        name, Name));
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (KeyNotFoundException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Returns the position of the named column in the table's column list, or -1 when the name
        /// matches no entry or more than one.
        /// </summary>
        internal int GetAttributeIndex(string name)
        {
            try
            {
                var colNames = AFDataConnection.Instance.GetColumnNames(Name);

                // The name is embedded in a DataTable.Select filter, so single quotes are doubled,
                // and null is treated as an empty string, to keep the expression valid.
                var rows = colNames.Select("name = '" + (name ?? string.Empty).Replace("'", "''") + "'");
                if (rows.Length == 1)
                {
                    // The result is the row's position in the column-name table, which is taken as
                    // the column's position.
                    return colNames.Rows.IndexOf(rows[0]);
                }

                return -1;
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
            catch (DeletedRowInaccessibleException ex)
            {
                throw new AFException(ex);
            }
            catch (IndexOutOfRangeException ex)
            {
                throw new AFException(ex);
            }
            catch (InvalidCastException ex)
            {
                throw new AFException(ex);
            }
            catch (NoNullAllowedException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Reads every row and column of this data set's table. It returns null instead of querying
        /// when Name is null or empty.
        /// </summary>
        internal DataTable GetDataTable()
        {
            var dataTable = new DataTable();

            try
            {
                if (!string.IsNullOrEmpty(Name))
                {
                    return AFDataConnection.Instance.DataTableFromQuery("SELECT * FROM [" + Name + "];");
                }

                return null;
            }
            catch (AFException)
            {
                throw;
            }
            finally
            {
                dataTable.Dispose();
            }
        }

        /// <summary>
        /// Returns a new list of the mapped Rhino component ids; later changes to Records do not
        /// affect it.
        /// </summary>
        internal List<Guid> ListRhinoIds()
        {
            return Records.Keys.ToList();
        }

        /// <summary>
        /// Returns a new list with each mapped component, in the same order as ListRhinoIds.
        /// </summary>
        internal List<ModelComponent> GetModelComponents()
        {
            try
            {
                return Records.Values.Select(o => o.Component).ToList();
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Updates existing rows from a CSV file. Column 0 of each row is the ID used in the WHERE
        /// clause, and every other column must be an attribute of this data set. All UPDATE
        /// statements are built first and then run in one transaction, so a bad column name raises
        /// an error before anything is written.
        /// </summary>
        internal void ImportCSV(string path)
        {
            try
            {
                var dataTable = CsvHandler.Read(path);
                var parametersList = new List<string>();
                var columnNames = new string[dataTable.Columns.Count];

                for (var index = 0; index < dataTable.Columns.Count; index++)
                {
                    columnNames[index] = dataTable.Columns[index].ColumnName;
                }

                // Each CSV row becomes one UPDATE statement. The values are formatted according to
                // each attribute's type.
                foreach (DataRow row in dataTable.Rows)
                {
                    var updateStatement = "UPDATE [" + Name + "] SET ";
                    for (var i = 0; i < row.ItemArray.Length; i++)
                    {
                        var name = columnNames[i];
                        // Any column named ID, in any case, is skipped when building the SET list,
                        // because it is used only in the WHERE clause.
                        if (string.Equals(name, "ID", StringComparison.OrdinalIgnoreCase)) continue;
                        updateStatement += "[" + name + "]=";

                        // A column that is not an attribute makes GetAttribute throw, which ends
                        // the whole import.
                        var attribute = GetAttribute(name);

                        switch (attribute.AttributeType)
                        {
                            case AFAttributeType.String:
                            case AFAttributeType.Category:
                                // Text is quoted and embedded single quotes are doubled. Example:
                                // O'Neil becomes 'O''Neil'.
                                updateStatement += "'" + row.ItemArray[i].ToString().Replace("'", "''") + "',";
                                break;
                            case AFAttributeType.Boolean:
                                // Any non-zero integer is stored as 1 and zero as 0. An empty cell
                                // becomes NULL.
                                if (int.TryParse(row.ItemArray[i].ToString(), out var boolVal))
                                {
                                    updateStatement += (boolVal != 0 ? "1" : "0") + ",";
                                }
                                else if (string.IsNullOrEmpty(row.ItemArray[i].ToString()))
                                {
                                    updateStatement += "NULL,";
                                }

                                break;
                            case AFAttributeType.DateTime:
                                if (DateTime.TryParse(row.ItemArray[i].ToString(), out var dateTime))
                                {
                                    updateStatement += "'" + SQL.DateTimeToString(dateTime) + "',";
                                }
                                else if (string.IsNullOrEmpty(row.ItemArray[i].ToString()))
                                {
                                    updateStatement += "NULL,";
                                }

                                break;
                            // int is tried first, then long, so values beyond the int range are
                            // still written as whole numbers.
                            case AFAttributeType.Integer:
                                if (int.TryParse(row.ItemArray[i].ToString(), out var intVal))
                                {
                                    updateStatement += intVal + ",";
                                }
                                else if (long.TryParse(row.ItemArray[i].ToString(), out var longVal))
                                {
                                    updateStatement += longVal + ",";
                                }
                                else if (string.IsNullOrEmpty(row.ItemArray[i].ToString()))
                                {
                                    updateStatement += "NULL,";
                                }

                                break;
                            case AFAttributeType.Double:
                                // Parsing uses the current culture, but the value is written with
                                // the invariant culture. The SQL therefore always uses a dot as
                                // the decimal separator, whatever the user's locale.
                                if (double.TryParse(row.ItemArray[i].ToString(), out var doubleVal))
                                {
                                    updateStatement += doubleVal.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                                }
                                else if (string.IsNullOrEmpty(row.ItemArray[i].ToString()))
                                {
                                    updateStatement += "NULL,";
                                }

                                break;
                            case AFAttributeType.ObjectProperty:
                                var op = attribute.ObjectProperty.ObjectPropertyType;
                                switch (op)
                                {
                                    case AFObjectPropertyType.Area:
                                    case AFObjectPropertyType.Circumference:
                                    case AFObjectPropertyType.Length:
                                    case AFObjectPropertyType.Volume:
                                    case AFObjectPropertyType.XValue:
                                    case AFObjectPropertyType.YValue:
                                    case AFObjectPropertyType.ZValue:

                                        if (double.TryParse(row.ItemArray[i].ToString(),
                                                out var geoVal))
                                        {
                                            updateStatement += geoVal.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
                                        }
                                        else if (string.IsNullOrEmpty(row.ItemArray[i].ToString()))
                                        {
                                            updateStatement += "NULL,";
                                        }

                                        break;
                                    default:
                                        break;
                                }

                                break;
                        }
                    }

                    // Removes the trailing comma left by the last SET item.
                    updateStatement = updateStatement.TrimEnd(',');
                    updateStatement += " WHERE ID='" + row.ItemArray[0].ToString().Replace("'", "''") + "';";


                    parametersList.Add(updateStatement);
                }

                // Runs all row updates as one transaction through the shared connection.
                AFDataConnection.Instance.DoNonQueryTransaction(parametersList);
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }
        }

        internal void SetTracking(bool value)
        {
            IsTracking = value;
        }

        internal void SetLayer(int index)
        {
            LayerIndex = index;
        }

        /// <summary>
        /// Recomputes every ObjectProperty attribute for the given components and writes the
        /// results with one UPDATE per attribute and object, all in one transaction. Example: 2
        /// such attributes and 3 objects give 6 statements. Each component must be a RhinoObject;
        /// any other kind fails the cast in the loop, and that failure is raised as AFException.
        /// </summary>
        internal void UpdateGeometricAttributes(List<ModelComponent> rhObjsToUpdate)
        {
            var updateStatements = new List<string>();
            var dict = new Dictionary<string, AFAttribute>();

            try
            {
                // Collects only the geometric attributes, so other columns are never touched here.
                foreach (var attribute in AttributeData.AttributeStore)
                {
                    if (attribute.Value.AttributeType == AFAttributeType.ObjectProperty)
                    {
                        dict.Add(attribute.Key, attribute.Value);
                    }
                }

                // The document's absolute tolerance is passed to each property calculation.
                var tol = IxlaRia.IxlaRiaDoc.RhinoDocument.ModelAbsoluteTolerance;

                foreach (var geoAtter in dict)
                {
                    foreach (RhinoObject rhinoObject in rhObjsToUpdate)
                    {
                        var updateStatement = "";
                        var geoValue = geoAtter.Value.ObjectProperty.Update(rhinoObject, tol);

                        // A property that cannot be computed for the object is stored as NULL.
                        if (geoValue == null)
                        {
                            updateStatement += "UPDATE [" + Name + "] SET " + "[" + geoAtter.Key +
                                               "]=" + "NULL WHERE " + "ID='" + rhinoObject.Id + "'";
                        }
                        else
                        {
                            // The value is written with the invariant culture so that the SQL
                            // always has a dot as decimal separator.
                            updateStatement += "UPDATE [" + Name + "] SET " + "[" + geoAtter.Key +
                                               "]=" + geoValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + " WHERE " + "ID='" + rhinoObject.Id + "'";
                        }

                        updateStatements.Add(updateStatement);

                        // When the data set mirrors values into Rhino user strings, the string is
                        // set on the object right away, before the SQL transaction runs.
                        if (Settings.HasUserStrings)
                        {
                            var strKey = StringExtensions.GetUserStringKey(Name, geoAtter.Value.Name);
                            var valueStr =
                                StringExtensions.GetUserStringValue(geoAtter.Value, geoValue);
                            rhinoObject.Attributes.SetUserString(strKey, valueStr);
                        }
                    }
                }

                AFDataConnection.Instance.DoNonQueryTransaction(updateStatements);
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Writes per-object values for one attribute through the AFTable. The dictionary keys are
        /// object ids.
        /// </summary>
        internal void UpdateAttributeValues(Dictionary<Guid, object> dict, AFAttribute atter)
        {
            try
            {
                AttributeData.UpdateAttributeData(dict, atter);
            }
            catch (AFException)
            {
                throw;
            }
        }


        /// <summary>
        /// Name is changed before the table, so if ChangeName throws, Name already holds the new
        /// value. Query data sets change only Name.
        /// </summary>
        internal void Rename(string newName)
        {
            try
            {
                Name = newName;
                if (!IsQuery)
                {
                    AttributeData.ChangeName(newName);
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Re-keys the attribute under its new name, renames the attribute itself, then renames the
        /// table column. A missing old name throws KeyNotFoundException on the first lookup, which
        /// is wrapped as AFException.
        /// </summary>
        internal void AttributeRename(string oldName, string newName)
        {
            try
            {
                var attr = AttributeData.AttributeStore[oldName];
                
                // The attribute is removed and re-added so that the store key stays equal to the
                // attribute's own name.
                if (AttributeData.AttributeStore.Remove(oldName))
                {
                    attr.Rename(newName);
                    AttributeData.AttributeStore.Add(newName, attr);
                    AFDataConnection.Instance.RenameAttributeColumn(Name, oldName,
                        newName);
                    return;
                }

                throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.AttributeCouldNotBeRenamed,
                   oldName));
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Moves one attribute and its column data to another data set. Both data sets are checked
        /// first, so the attribute must exist here and be absent there. The target then gets a new
        /// attribute with a fresh id and the same type, property kind, category and auto-increment
        /// flag. The data is copied with MoveColumn, and only then are the attribute and its column
        /// removed here.
        /// </summary>
        internal void AttributeMove(AFDataSet dataSet, string attributeName)
        {
            try
            {
                if (!AttributeData.ContainsColumn(attributeName))
                {
                    throw new AFException(AFExceptionCode.Warning,
                        IxlaRia.GetTranslationString(AF_Lang_Information.AttributeDoesNotExistInDataSet,
                            attributeName, Name));
                }

                if (dataSet.AttributeData.ContainsColumn(attributeName))
                {
                    throw new AFException(AFExceptionCode.Warning,
                        IxlaRia.GetTranslationString(AF_Lang_Information.AttributeAlreadyInDataSet, dataSet.Name,
                            attributeName));
                }

                var atter = GetAttribute(attributeName);

                // The attribute must exist in the target before MoveColumn runs, because it copies
                // into the target's column.
                dataSet.AttributeAdd(attributeName, Guid.NewGuid(), atter.AttributeType, atter.ObjectProperty.ObjectPropertyType,atter.CategoryId, false,
                    atter.IsAutoIncrement);
                AFDataConnection.Instance.MoveColumn(Name, dataSet.Name, attributeName);

                // The source column is dropped only after its data has been moved.
                AttributeData.AttributeStore.Remove(attributeName);
                AFDataConnection.Instance.DropColumn(Name, attributeName);
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Removes by Rhino component id and returns false when that id was not mapped.
        /// </summary>
        internal bool RemoveIxlaRiaObject(Guid rhinoObjectId)
        {
            try
            {
                return Records.Remove(rhinoObjectId);
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Removes an attribute and its column and returns the column's data as read just before
        /// the drop. Category attributes are unregistered from their category, and removing an
        /// auto-increment Integer clears HasSequentialAttribute.
        /// </summary>
        internal DataTable AttributeRemove(string name)
        {
            var dataTable = new DataTable();

            try
            {
                if (!AttributeData.ContainsColumn(name))
                {
                    throw new AFException(AFExceptionCode.Warning,
                        IxlaRia.GetTranslationString(AF_Lang_Information.AttributeDoesNotExistInDataSet,
                            name, Name));
                }

                var atter = GetAttribute(name);
                // The column goes first, so a failure to drop it leaves the attribute in place.
                dataTable = AFDataConnection.Instance.GetDataTable(Name, name);
                AFDataConnection.Instance.DropColumn(Name, name);
                if (atter.AttributeType == AFAttributeType.Category)
                {
                    IxlaRia.IxlaRiaDoc.CategoryRemoveDataSetKey(atter.CategoryId, this);
                }

                // The sequential flag is cleared only when the store entry was actually removed.
                if (AttributeData.AttributeStore.Remove(name))
                {
                    if (atter.AttributeType == AFAttributeType.Integer && atter.IsAutoIncrement)
                    {
                        HasSequentialAttribute = false;
                    }
                }

                return dataTable;
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }
            finally
            {
                dataTable.Dispose();
            }
        }

        /// <summary>
        /// Returns the named column's data for this data set's table.
        /// </summary>
        internal DataTable GetAttributeData(string name)
        {
            try
            {
                return AFDataConnection.Instance.GetDataTable(Name, name);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Unregisters this data set from every category used by its category attributes, but only
        /// where the category's mapper still lists this Id. The table is then removed through
        /// AttributeData.Delete.
        /// </summary>
        internal void Delete()
        {
            try
            {
                if (ContainsAttributeType(AFAttributeType.Category))
                {
                    foreach (var atter in AttributeData.AttributeStore.Values.Where(a =>
                                 a.AttributeType == AFAttributeType.Category))
                    {
                        var cat = IxlaRia.IxlaRiaDoc.GetCategory(atter.CategoryId);

                        if (cat.DataSetMapper.ContainsKey(Id))
                        {
                            cat.RemoveDataSet(this);
                        }
                    }
                }

                AttributeData.Delete(Name);
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (SQLiteException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// MemberwiseClone copies only references, so the copy shares the Records dictionary, the
        /// AttributeData table, Settings and the other reference fields with this instance.
        /// </summary>
        internal AFDataSet ShallowCopy()
        {
            return (AFDataSet)MemberwiseClone();
        }

        /// <summary>
        /// Removes the rows of this data set's table through the shared connection.
        /// </summary>
        internal void DeleteTableContent()
        {
            try
            {
                AFDataConnection.Instance.DeleteTableContent(Name);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs caller-built SQL statements as one transaction through the shared connection.
        /// </summary>
        internal void Transaction(List<string> statements)
        {
            try
            {
                AFDataConnection.Instance.DoNonQueryTransaction(statements);
            }
            catch (AFException)
            {
                throw;
            }
        }
    }
}
