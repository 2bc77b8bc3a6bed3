/*
 * Builds SQLite statements from attribute data: GetValue renders one value as literal SQL text,
 * while the other builders produce an INSERT OR REPLACE statement with @paramN placeholders plus
 * the matching SQLiteParameter array. FromRecord takes a record's serialized dictionary for one
 * data set and hands it to FromArchivableDictionary, which fills an ID slot, then one slot per
 * attribute, remapping category references through the document's merge mappings. Two FromDataRow
 * overloads do the same from a DataRow's columns, using GetParameter to pick the DbType from each
 * column's CLR type. GetInsertValues builds the statement from an API record, converting values
 * with Grasshopper's GH_Convert and formatting dates with DateTimeToString. The builders that take
 * ref maxIncrement share that counter with their caller, so auto-increment values keep rising
 * across calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using IxlaRia.API;
using IxlaRia.API.Types;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Lang.Enum;
using Grasshopper.Kernel;
using Rhino.Collections;
using Rhino.DocObjects;
using IxlaRia.Kernel.Types.Categories;
using static IxlaRia.IxlaRia;

namespace IxlaRia.Kernel.Utilities
{
    /// <summary>
    /// Stateless helper: every member is static, and its only shared state is the auto-increment
    /// counter that callers pass in by reference.
    /// </summary>
    internal class SQL
    {
        /// <summary>
        /// Returns the value as a piece of SQL text rather than a parameter, so the caller splices
        /// it directly into a statement. For example, the string O'Brien becomes 'O''Brien', true
        /// becomes 1, and 3.5 stays 3.5 under any culture.
        /// </summary>
        internal static string GetValue(object? value, AFAttribute attribute, ModelComponent? rhObj)
        {
            try
            {
                //Is the value, that should be inserted, empty or null? Then only numeric datatype accepts a null value in sql. All other datatypes use an empty string.

                if (string.IsNullOrEmpty(value?.ToString()))
                {
                    // Every branch of this switch returns NULL, so for an empty or null value the
                    // attribute type does not change the result.
                    switch (attribute.AttributeType)
                    {
                        case AFAttributeType.Integer:
                        case AFAttributeType.Double:
                        case AFAttributeType.Float:
                            return "NULL";
                        case AFAttributeType.ObjectProperty:
                            switch (attribute.ObjectProperty.ObjectPropertyType)
                            {
                                case AFObjectPropertyType.Volume:
                                case AFObjectPropertyType.Area:
                                case AFObjectPropertyType.Length:
                                case AFObjectPropertyType.ControlPointCount:
                                case AFObjectPropertyType.FaceCount:
                                case AFObjectPropertyType.VertexCount:
                                    return "NULL";
                            }

                            return "NULL";
                    }

                    return "NULL";
                }


                // Reached only for values whose ToString is non-empty.
                switch (attribute.AttributeType)
                {
                    case AFAttributeType.Boolean:

                        // Try to cast to bool
                        if (value is bool boolValue) return boolValue ? "1" : "0";

                        // Convert to bool
                        bool result;
                        // For strings, Convert.ToBoolean accepts only "True" or "False", ignoring
                        // case and surrounding whitespace, and throws FormatException for anything
                        // else. For numbers, any nonzero value counts as true. That
                        // FormatException is not caught here.
                        result = Convert.ToBoolean(value);
                        return result ? "1" : "0";

                    case AFAttributeType.Integer:
                    case AFAttributeType.Double:
                    case AFAttributeType.Float:
                        // Formatted with the invariant culture so the decimal separator is always
                        // a point, whatever the current culture.
                        return Convert.ToString(value, CultureInfo.InvariantCulture)!;


                    case AFAttributeType.ObjectProperty:
                        switch (attribute.ObjectProperty.ObjectPropertyType)
                        {
                            case AFObjectPropertyType.Volume:
                            case AFObjectPropertyType.Area:
                            case AFObjectPropertyType.Length:
                            case AFObjectPropertyType.ControlPointCount:
                            case AFObjectPropertyType.FaceCount:
                            case AFObjectPropertyType.VertexCount:
                                // The passed value is not used here. The property is recomputed
                                // from rhObj with the document's absolute tolerance, and a null
                                // result becomes SQL NULL.
                                var val = attribute.ObjectProperty.Update(rhObj, IxlaRiaDoc.RhinoDocument.ModelAbsoluteTolerance);
                                if (val == null) return "NULL";
                                return val.Value.ToString(CultureInfo.InvariantCulture);
                            default:
                                return "NULL";
                        }


                    default:
                        // Strings and every other type are wrapped in single quotes, with each
                        // embedded quote doubled, which is how SQL escapes a quote inside a
                        // literal.
                        return "'" + value.ToString()!.Replace("'", "''") + "'";
                }
            }
            catch (AFException exception)
            {
                throw;
            }
        }

        //#########################################################################################################################

        internal static Tuple<string, SQLiteParameter[]> FromRecord(AFDataSet dataSet, AFRecord record, ref long maxIncrement)
        {
            try
            {
                // Precondition: the record must carry serialized data keyed by this data set's
                // name. Otherwise an AFException with a translated message is thrown, naming the
                // record id and the data set.
                if (record.SerializedRecordData == null || !record.SerializedRecordData.ContainsKey(dataSet.Name))
                    throw new AFException(AFExceptionCode.Failed,
                        IxlaRia.GetTranslationString(
                            AF_Lang_Exception.RecordSerializedDataNotFound, record.Id.ToString(), dataSet.Name));

                var data = record.SerializedRecordData.GetDictionary(dataSet.Name);
                // The record's ComponentId is passed on as the ID to use when the dictionary has
                // no ID entry of its own.
                return FromArchivableDictionary(dataSet, data, record.ComponentId, ref maxIncrement);
            }
            catch (ArgumentNullException exception)
            {
                // A null argument surfacing from the dictionary access is rewrapped so callers
                // only need to handle AFException.
                throw new AFException(exception);
            }
            catch (AFException exception)
            {
                throw;
            }
        }

        //#########################################################################################################################

        internal static Tuple<string, SQLiteParameter[]> FromArchivableDictionary(AFDataSet dataSet,
            ArchivableDictionary data, Guid rhinoId, ref long maxIncrement)
        {
            try
            {
                int i = 0;

                // One slot for the ID plus one per attribute, so with three attributes the array
                // has four entries, @param0 to @param3, and no slot is ever left empty.
                SQLiteParameter[] parameters = new SQLiteParameter[dataSet.AttributeData.AttributeStore.Count + 1];

                //csharp SQLiteParameter: https://learn.microsoft.com/en-us/dotnet/api/system.data.sqlite.sqliteparameter?redirectedfrom=MSDN&view=net-7.0
                string attributes = "";
                string parameterNames = "";

                // Slot 0 and placeholder @param0 are always the ID column, so attribute
                // placeholders start at @param1.
                string idParameterName = "@param" + i;
                attributes += "[ID],";
                parameterNames += idParameterName + ",";

                // When the dictionary holds its own ID, that stored value is reused. Otherwise the
                // component's Guid is bound with DbType.String.
                if (data.ContainsKey(IxlaRia.GetTranslationString(AF_Lang_Constant.ID)))
                {
                    parameters[i] = new SQLiteParameter { Value = data["ID"], ParameterName = idParameterName };
                }
                else
                {
                    parameters[i] = new SQLiteParameter
                        { DbType = DbType.String, Value = rhinoId, ParameterName = idParameterName };
                }

                // Column names and placeholders are appended in the same iteration, so the nth
                // column always pairs with the nth placeholder, whatever order
                // AttributeStore.Values yields.
                foreach (var attribute in dataSet.AttributeData.AttributeStore.Values)
                {
                    i++;
                    string parameterName = "@param" + i;

                    //brackets because of sql table names with spaces #test
                    attributes += "[" + attribute.Name + "],";
                    parameterNames += parameterName + ",";


                    // Attribute types not matched in the switch below keep this untyped parameter.
                    SQLiteParameter parameter = new SQLiteParameter();

                    //create parameter and set datatype
                    switch (attribute.AttributeType)
                    {
                        case AFAttributeType.Boolean:
                            parameter = new SQLiteParameter(DbType.Boolean);
                            break;
                        case AFAttributeType.Float:
                            parameter = new SQLiteParameter(DbType.Single);
                            break;
                        case AFAttributeType.Double:
                        case AFAttributeType.ObjectProperty:
                            parameter = new SQLiteParameter(DbType.Double);
                            break;
                        case AFAttributeType.Integer:
                            parameter = new SQLiteParameter(DbType.Int32);
                            break;
                        case AFAttributeType.DateTime:
                            parameter = new SQLiteParameter(DbType.DateTime);
                            break;
                        case AFAttributeType.String:
                        case AFAttributeType.Category:
                            parameter = new SQLiteParameter(DbType.String);
                            break;
                    }

                    //Try to get value from archive
                    if (data.TryGetValue(attribute.Name, out var temp))
                    {
                        string? value;

                        //get value (string, GUID to be precise) and check correctness
                        if (attribute.AttributeType == AFAttributeType.Category
                            && (value = temp as string) is not null
                            && !string.IsNullOrEmpty(value))
                        {
                            //Split and check vor three parts, the first two need to be parsable to GUID
                            var parts = value.Split(new[] { '_' }, 3);
                            // A category value has the form <categoryId>_<elementId>_<name>. The
                            // split is capped at three parts so underscores in the name survive:
                            // "<c>_<e>_Room_1" yields the parts <c>, <e> and Room_1. Strings
                            // without three parts or a parsable first GUID take the fallback
                            // branch further down.
                            if (parts.Length == 3 && Guid.TryParse(parts[0], out var oldCategoryId))
                            {
                                //Check if last part (idName) is empty => without name
                                if (string.IsNullOrEmpty(parts[2]))
                                {
                                    // A reference with an empty name part is stored as NULL rather
                                    // than as ids alone.
                                    parameter.Value = DBNull.Value;
                                }
                                else
                                {
                                    //Check for merge mapping

                                    if (IxlaRiaDoc.TryGetCategoryIdByMergeId(oldCategoryId, out var categoryId)) //Is there a mapping?
                                    {
                                        //Mapping category from mergeId to categoryId
                                        var category = IxlaRiaDoc.GetCategory(categoryId);
                                        // Guid.Parse throws FormatException if the middle part is
                                        // not a GUID. Only AFException is caught in this method,
                                        // so that exception reaches the caller unchanged.
                                        var oldElementId = Guid.Parse(parts[1]);

                                        //Is there a mapping for the nested element?
                                        if (category.TryGetElementIdByMergeId(oldElementId, out var elementId))
                                        {
                                            //sqlite value
                                            parameter.Value =
                                                category.Id + "_" + elementId + "_" + parts[2];
                                        }
                                        else //No mapping for the element => adding without mapping
                                        {
                                            //sqlite value
                                            parameter.Value =
                                                category.Id + "_" + oldElementId + "_" + parts[2];
                                        }
                                    }
                                    else //No mapping for the category
                                    {
                                        // Without a category mapping, the old category id is used
                                        // directly, but the element id may still be remapped
                                        // inside that category.
                                        var category = IxlaRiaDoc.GetCategory(oldCategoryId);
                                        var oldElementId = Guid.Parse(parts[1]);

                                        //Is there a mapping for the nested element?
                                        if (category.TryGetElementIdByMergeId(oldElementId, out var elementId))
                                        {
                                            //sqlite value
                                            parameter.Value =
                                                category.Id + "_" + elementId + "_" + parts[2];
                                        }
                                        else //No mapping for the element => adding without mapping
                                        {
                                            //sqlite value
                                            parameter.Value =
                                                category.Id + "_" + oldElementId + "_" + parts[2];
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //fallback => add to database with duplicate risk

                                if (attribute.IsAutoIncrement)
                                {
                                    // The counter is incremented before use, so it always holds
                                    // the last value handed out. If the caller passes 41, this row
                                    // gets 42 and the caller sees 42 afterwards.
                                    maxIncrement++;
                                    parameter.Value = maxIncrement;
                                }
                                else
                                {
                                    parameter.Value = temp;
                                }
                            }
                        }
                        // All other values cant have mapping
                        else
                        {
                            string? dateTime;
                            if (attribute.AttributeType == AFAttributeType.DateTime
                                && (dateTime = temp as string) is not null
                                && !string.IsNullOrEmpty(dateTime))
                            {
                                // A non-empty date string is bound as-is, without parsing or
                                // reformatting.
                                parameter.Value = dateTime;
                            }
                            //fallback => add to database with duplicate risk
                            else
                            {
                                // Used for every non-category, non-date value, and for dates that
                                // are not non-empty strings. An auto-increment attribute gets a
                                // fresh counter value instead of its stored one.
                                if (attribute.IsAutoIncrement)
                                {
                                    maxIncrement++;
                                    parameter.Value = maxIncrement;
                                }
                                else
                                {
                                    parameter.Value = temp;
                                }
                            }
                        }
                    }
                    else
                    {
                        //Get value was not successful, value = null
                        parameter.Value = DBNull.Value;
                    }

                    //set parameter name and insert to array at index i
                    parameter.ParameterName = parameterName;

                    parameters[i] = parameter;
                }

                // Each column and placeholder was appended with a trailing comma, and only the
                // last one is removed here.
                attributes = attributes.TrimEnd(',');
                parameterNames = parameterNames.TrimEnd(',');

                // With INSERT OR REPLACE, a row whose key already exists is replaced instead of
                // making the insert fail. Column and table names are bracketed so that names
                // containing spaces stay valid.
                var sql = "INSERT OR REPLACE INTO [" + dataSet.Name + "] (" + attributes +
                          ") VALUES (" + parameterNames + ");";

                return new Tuple<string, SQLiteParameter[]>(sql, parameters);
            }
            catch (AFException exception)
            {
                throw;
            }
        }

        //#########################################################################################################################

        private static SQLiteParameter GetParameter(Type type, object? value)
        {
            // Maps a column's CLR type to a DbType: bool to Boolean, DateTime to DateTime, double
            // to Double, float to Single, int to Int32, long to Int64 and string to String. It
            // then sets the value as given.
            SQLiteParameter? parameter = null;
            if (type == typeof(bool))
            {
                parameter = new SQLiteParameter(DbType.Boolean);
            }
            else if (type == typeof(DateTime))
            {
                parameter = new SQLiteParameter(DbType.DateTime);
            }
            else if (type == typeof(double))
            {
                parameter = new SQLiteParameter(DbType.Double);
            }
            else if (type == typeof(float))
            {
                parameter = new SQLiteParameter(DbType.Single);
            }
            else if (type == typeof(int))
            {
                parameter = new SQLiteParameter(DbType.Int32);
            }
            else if (type == typeof(long))
            {
                parameter = new SQLiteParameter(DbType.Int64);
            }
            else if (type == typeof(string))
            {
                parameter = new SQLiteParameter(DbType.String);
            }

            parameter.Value = value;
            return parameter;
        }

        //#########################################################################################################################

        internal static Tuple<string, SQLiteParameter[]> FromDataRow(DataRow dataRow)
        {
            try
            {
                // One parameter per column of the row's table, named @param0 upward in column
                // order.
                SQLiteParameter[] parameters = new SQLiteParameter[dataRow.ItemArray.Length];

                string attributes = "";
                string parameterNames = "";

                string tableName = dataRow.Table.TableName;

                //csharp SQLiteParameter: https://learn.microsoft.com/en-us/dotnet/api/system.data.sqlite.sqliteparameter?redirectedfrom=MSDN&view=net-7.0

                var columns = dataRow.Table.Columns;

                // Every column, including ID, is copied unchanged from the row.
                for (int i = 0; i < columns.Count; i++)
                {
                    string attributeName = columns[i].ColumnName;
                    // For an empty cell, the DataRow indexer returns DBNull.Value, which is bound
                    // as SQL NULL.
                    object? value = dataRow[attributeName];

                    //brackets because of sql table names with spaces #test
                    attributes += "[" + columns[i].ColumnName + "],";


                    // The DbType comes from the column's declared DataType, not from the runtime
                    // type of the cell value.
                    SQLiteParameter parameter = GetParameter(columns[i].DataType, value);


                    //set parameter name and insert to array
                    parameter.ParameterName = "@param" + i;
                    parameters[i] = parameter;

                    //append parameter
                    parameterNames += parameter.ParameterName + ",";
                }

                attributes = attributes.TrimEnd(',');
                parameterNames = parameterNames.TrimEnd(',');

                // The target table is the DataTable's own TableName, so the DataTable must be
                // named after the SQLite table.
                var sql = "INSERT OR REPLACE INTO [" + tableName + "] (" + attributes + ") VALUES (" +
                          parameterNames + ");";

                return new Tuple<string, SQLiteParameter[]>(sql, parameters);
            }
            catch (ArgumentException exception)
            {
                // Argument and duplicate-name errors from column access are wrapped in
                // AFException, unlike the overload below, which rethrows them unchanged.
                throw new AFException(exception);
            }
            catch (DuplicateNameException exception)
            {
                throw new AFException(exception);
            }
        }


        //#########################################################################################################################

        internal static Tuple<string, SQLiteParameter[]> FromDataRow(Guid id, DataRow dataRow,
            List<AFAttribute> attributes, ref long maxIncrement)
        {
            // Differs from the single-argument overload in two ways: the ID column gets the
            // supplied id, and auto-increment columns get fresh counter values instead of the
            // row's values.
            try
            {
                SQLiteParameter[] parameters = new SQLiteParameter[dataRow.ItemArray.Length];

                string attributesSql = "";
                string parameterNames = "";

                string tableName = dataRow.Table.TableName;

                var columns = dataRow.Table.Columns;

                for (int i = 0; i < columns.Count; i++)
                {
                    string columnName = columns[i].ColumnName;
                    object? value;

                    //Fix Id
                    if (columnName == "ID")
                    {
                        // The supplied id replaces whatever the row holds in its ID column,
                        // matched by the exact column name "ID".
                        value = id;
                    }
                    else
                    {
                        // The attribute is matched to the column by exact name equality.
                        var attribute = attributes.FirstOrDefault(a => a.Name == columnName);

                        if (attribute.IsAutoIncrement)
                        {
                            // As in FromArchivableDictionary, the counter is incremented first. A
                            // counter at 10 gives this column 11 and leaves 11 for the caller.
                            maxIncrement++;
                            value = maxIncrement;
                        }
                        else
                        {
                            value = dataRow[columnName];
                        }
                    }


                    attributesSql += "[" + columns[i].ColumnName + "],";


                    // The DbType still follows the column's DataType. An auto-increment value,
                    // which is a long, is bound under whatever type that column declares.
                    SQLiteParameter parameter = GetParameter(columns[i].DataType, value);


                    //set parameter name and insert to array
                    parameter.ParameterName = "@param" + i;
                    parameters[i] = parameter;

                    //append parameter
                    parameterNames += parameter.ParameterName + ",";
                }

                attributesSql = attributesSql.TrimEnd(',');
                parameterNames = parameterNames.TrimEnd(',');

                var sql = "INSERT OR REPLACE INTO [" + tableName + "] (" + attributesSql + ") VALUES (" +
                          parameterNames +
                          ");";

                return new Tuple<string, SQLiteParameter[]>(sql, parameters);
            }
            catch (ArgumentException)
            {
                // Both exception types pass through untouched, so callers must handle them
                // directly rather than as AFException.
                throw;
            }
            catch (DuplicateNameException)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the column list in headline and the value list in values side by side. Each
        /// attribute with a non-null value adds a column, then either a placeholder with a bound
        /// parameter or a literal NULL when conversion fails.
        /// </summary>
        internal static Tuple<string, SQLiteParameter[]> GetInsertValues(string name,
            List<APIAttribute> attributes, APIRecord record)
        {
            try
            {
                // Sized by the number of attributes so parameters[i + 1] always fits; slots for
                // skipped attributes stay null and are removed before returning.
                SQLiteParameter[] parameters = new SQLiteParameter[attributes.Count + 1];


                // The ID is the record's ComponentId, bound as its string form.
                parameters[0] = new SQLiteParameter("param0", record.ComponentId.ToString());
                string headline = "[ID]";


                string values = "@param0";


                // Placeholder numbers follow the attribute's position, not the number of columns
                // written. If the first attribute is skipped, the second one still uses @param2.
                for (int i = 0; i < attributes.Count; i++)
                {
                    var attribute = attributes[i];

                    // Attributes absent from the record, or present with a null value, are left
                    // out of the column list entirely, so SQLite fills those columns with their
                    // column defaults in the replacing row.
                    if (record.Values.ContainsKey(attribute))
                    {
                        var value = record.Values[attribute];

                        if (value is not null)
                        {
                            headline += ",[" + attribute.Name + "]";
                            string paramName = "@param" + (i + 1);

                            switch (attribute.AttributeType)
                            {
                                case APIAttributeType.Boolean:

                                    // GH_Conversion.Both allows primary and secondary Grasshopper
                                    // conversions. When conversion fails, a literal NULL keeps the
                                    // column and value counts equal, and the parameter slot stays
                                    // null.
                                    if (GH_Convert.ToBoolean(value, out var boolResult, GH_Conversion.Both))
                                    {
                                        values += "," + paramName;
                                        SQLiteParameter paramBool = new SQLiteParameter(DbType.Boolean)
                                            { Value = boolResult, ParameterName = paramName };
                                        parameters[i + 1] = paramBool;
                                    }
                                    else
                                        values += ",NULL";

                                    break;

                                case APIAttributeType.Integer:

                                    // A value that cannot be converted to Int32 is written as a
                                    // literal null. SQL keywords are case-insensitive, so this has
                                    // the same effect as NULL.
                                    if (GH_Convert.ToInt32(value, out var intResult, GH_Conversion.Both))
                                    {
                                        values += "," + paramName;
                                        SQLiteParameter paramInt = new SQLiteParameter(DbType.Int32)
                                            { Value = intResult, ParameterName = paramName };
                                        parameters[i + 1] = paramInt;
                                    }
                                    else
                                        values += ",null";

                                    break;

                                case APIAttributeType.Double:
                                case APIAttributeType.Float:
                                    // Double and Float attributes are both bound as DbType.Double.
                                    if (GH_Convert.ToDouble(value, out var doubResult, GH_Conversion.Both))
                                    {
                                        values += "," + paramName;
                                        SQLiteParameter paramDouble = new SQLiteParameter(DbType.Double)
                                            { Value = doubResult, ParameterName = paramName };
                                        parameters[i + 1] = paramDouble;
                                    }
                                    else
                                        values += ",NULL";

                                    break;

                                case APIAttributeType.Category:

                                    // Only APIElement instances are accepted, and any other value
                                    // type becomes NULL.
                                    APIElement? element = value as APIElement;

                                    if (element is not null)
                                    {
                                        values += "," + paramName;

                                        // Produces the same <categoryId>_<elementId>_<name> string
                                        // that FromArchivableDictionary splits and remaps.
                                        var categoryAndElementIdAndElementName =
                                            attribute.Category.Category.Id + "_" + element.Element.Id + "_" +
                                            element.Name;

                                        SQLiteParameter paramString = new SQLiteParameter(DbType.String)
                                        {
                                            Value = categoryAndElementIdAndElementName, ParameterName = paramName
                                        };
                                        parameters[i + 1] = paramString;
                                    }
                                    else
                                        values += ",NULL";

                                    break;

                                case APIAttributeType.String:

                                    if (GH_Convert.ToString(value, out var stringResult, GH_Conversion.Both))
                                    {
                                        values += "," + paramName;
                                        SQLiteParameter paramString = new SQLiteParameter(DbType.String)
                                            { Value = stringResult, ParameterName = paramName };
                                        parameters[i + 1] = paramString;
                                    }
                                    else
                                        values += ",NULL";

                                    break;

                                case APIAttributeType.Geometric:

                                    // Each geometric property listed here is stored as a double.
                                    switch (attribute.GeometricAttribute)
                                    {
                                        case APIGeometricAttributeType.Area:
                                        case APIGeometricAttributeType.Length:
                                        case APIGeometricAttributeType.ControlPointCount:
                                        case APIGeometricAttributeType.FaceCount:
                                        case APIGeometricAttributeType.VertexCount:
                                        case APIGeometricAttributeType.Volume:

                                            if (GH_Convert.ToDouble(value, out var result, GH_Conversion.Both))
                                            {
                                                values += "," + paramName;
                                                SQLiteParameter paramDouble = new SQLiteParameter(DbType.Double)
                                                    { Value = result, ParameterName = paramName };

                                                parameters[i + 1] = paramDouble;
                                            }
                                            else
                                                values += ",NULL";

                                            break;
                                    }

                                    break;

                                case APIAttributeType.DateTime:

                                    DateTime dateTime = new DateTime();

                                    // The converted date is stored as text through
                                    // DateTimeToString, not bound with DbType.DateTime.
                                    if (GH_Convert.ToDate(value, ref dateTime, GH_Conversion.Both))
                                    {
                                        values += "," + paramName;

                                        SQLiteParameter paramDouble = new SQLiteParameter(DbType.String)
                                        {
                                            Value = DateTimeToString(dateTime),
                                            ParameterName = paramName
                                        };

                                        parameters[i + 1] = paramDouble;
                                    }
                                    else
                                        values += ",NULL";

                                    break;
                            }
                        }
                    }
                }

                //brackets because of sql table names with spaces #test
                string sql = "INSERT OR REPLACE INTO [" + name + "] (" + headline + ") VALUES (" +
                             values + ");";

                // Removes the null slots left by skipped or failed attributes. Parameters bind by
                // name, not by position, so compacting the array keeps each placeholder matched to
                // its value.
                parameters = parameters.Where(p => p != null).ToArray();

                return new Tuple<string, SQLiteParameter[]>(sql, parameters);
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentOutOfRangeException)
            {
                throw;
            }
            catch (FormatException)
            {
                throw;
            }
        }


        //#########################################################################################################################

        internal static string DateTimeToString(DateTime dateTime)
        {
            // Produces year-month-day hour:minute:second.millisecond with fixed widths, for
            // example hour 9 as 09 and millisecond 7 as 007. The hour uses the 24-hour clock.
            return dateTime.Year.ToString("d4", CultureInfo.CurrentCulture) + "-" +
                   dateTime.Month.ToString("d2", CultureInfo.CurrentCulture) + "-" +
                   dateTime.Day.ToString("d2", CultureInfo.CurrentCulture) + " " +
                   dateTime.Hour.ToString("d2", CultureInfo.CurrentCulture) + ":" +
                   dateTime.Minute.ToString("d2", CultureInfo.CurrentCulture) + ":" +
                   dateTime.Second.ToString("d2", CultureInfo.CurrentCulture) + "." +
                   dateTime.Millisecond.ToString("d3", CultureInfo.CurrentCulture);
        }
    }
}
