/*
 * Static helpers that move plugin data between API data sets, ADO.NET tables, Rhino archivable
 * dictionaries and byte arrays, print exceptions to the Rhino command line, and look up objects
 * and groups in the active Rhino document. GetDataTable builds a typed DataTable from an
 * APIDataSet, while ConvertRowtoDict and ConvertAPIRecordtoDict flatten one row or record into an
 * ArchivableDictionary keyed by column or attribute name. GetBytes and GetString are inverses
 * built on a UTF-16 byte copy of a string plus Compress and Decompress, and ConverToByteArray and
 * ConvertByteArrayToType are a matching BinaryFormatter pair. Apart from ConvertAPIRecordtoDict,
 * the conversion methods rethrow the framework exceptions they catch as AFException, which
 * DisplayAFException can then print.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using IxlaRia.API;
using IxlaRia.API.Types;
using IxlaRia.Kernel.IO;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Properties;
using IxlaRia.UI.Types;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.DocObjects;

namespace IxlaRia.Kernel.Utilities
{
    /// <summary>
    /// Represents static methods for a variety of utilities.
    /// </summary>
    abstract class IxlaRiaUtilities
    {
        #region Fields

        internal static bool IsTesting;

        #region UI

        internal static AFDialogResult MessageBoxResult;

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Writes the exception's message and its Source, the name of the application or object
        /// that raised it, on one line to the Rhino command line; the inner exception and stack
        /// trace are not printed.
        /// </summary>
        internal static void DisplaySystemException(Exception ex) 
            => RhinoApp.WriteLine("Exception '" + ex.Message + "' | source '" + ex.Source + "'");

        /// <summary>
        /// Picks the output format by severity. Canceled, Success, Information and Exclamation
        /// print the message alone, and Warning adds a prefix. Failed, or any code not listed, also
        /// appends the Source.
        /// </summary>
        internal static void DisplayAPIException(APIException ex)
        {
            switch (ex.Code)
            {
                case APIExceptionCode.Canceled:
                case APIExceptionCode.Success:
                case APIExceptionCode.Information:
                case APIExceptionCode.Exclamation:
                    RhinoApp.WriteLine(ex.Message);
                    break;
                case APIExceptionCode.Warning:
                    RhinoApp.WriteLine("Warning: " + ex.Message);
                    break;
                case APIExceptionCode.Failed:
                    RhinoApp.WriteLine("Failed: " + ex.Message + " | source: " + ex.Source);
                    break;
                default:
                    RhinoApp.WriteLine("Exception: " + ex.Message + " | source: " + ex.Source);
                    break;
            }
        }

        /// <summary>
        /// Uses the same severity mapping as DisplayAPIException, applied to AFExceptionCode, so
        /// both exception families read alike on the command line.
        /// </summary>
        internal static void DisplayAFException(AFException ex)
        {
            switch (ex.Code)
            {
                case AFExceptionCode.Canceled:
                case AFExceptionCode.Success:
                case AFExceptionCode.Information:
                case AFExceptionCode.Exclamation:
                    RhinoApp.WriteLine(ex.Message);
                    break;
                case AFExceptionCode.Warning:
                    RhinoApp.WriteLine("Warning: " + ex.Message);
                    break;
                case AFExceptionCode.Failed:
                    RhinoApp.WriteLine("Failed: " + ex.Message + " | source: " + ex.Source);
                    break;
                default:
                    RhinoApp.WriteLine("Exception: " + ex.Message + " | source: " + ex.Source);
                    break;
            }
        }

        /// <summary>
        /// Builds a table named after the data set. Its first column is a read-only string ID,
        /// followed by one read-only column per attribute in attribute order, and it holds one row
        /// per record. For example, attributes Height (Double) and Kind (Category) give columns ID,
        /// Height and Kind of types string, double and string. Duplicate column names and values
        /// that a column cannot accept surface as AFException.
        /// </summary>
        internal static DataTable GetDataTable(APIDataSet dataSet)
        {
            DataColumn column = null;
            DataTable table = new DataTable(dataSet.Name);

            try
            {
                // Locale governs culture-sensitive parsing, sorting and column-name comparison
                // inside the table; the culture comes from IxlaRia.CI.
                table.Locale = IxlaRia.CI;

                Type type;

                AFObjectPropertyType geometricAttrPropType = AFObjectPropertyType.None;

                // ID is added before the attribute columns, so an attribute named ID raises
                // DuplicateNameException, which is rethrown as AFException.
                column = new DataColumn("ID", typeof(string)) { ReadOnly = true };
                table.Columns.Add(column);

                foreach (APIAttribute attribute in dataSet.Attributes)
                {
                    // Maps each attribute type to a CLR column type. Category cells hold the
                    // composite id string built below, and any type not listed falls back to
                    // string.
                    switch (attribute.AttributeType)
                    {
                        case APIAttributeType.String:
                            type = typeof(string);
                            break;
                        case APIAttributeType.DateTime:
                            type = typeof(DateTime);
                            break;
                        case APIAttributeType.Integer:
                            type = typeof(int);
                            break;
                        case APIAttributeType.Boolean:
                            type = typeof(bool);
                            break;
                        case APIAttributeType.Double:
                            type = typeof(double);
                            break;
                        case APIAttributeType.Float:
                            type = typeof(float);
                            break;
                        case APIAttributeType.Category:
                            type = typeof(string);
                            break;
                        case APIAttributeType.Geometric:
                            // Measurable geometry (length, area, volume, radius, diameter, angle)
                            // becomes a double column; any other geometric kind is kept as text.
                            switch (attribute.GeometricAttribute)
                            {
                                case APIGeometricAttributeType.Length:
                                case APIGeometricAttributeType.Area:
                                case APIGeometricAttributeType.Volume:
                                case APIGeometricAttributeType.Radius:
                                case APIGeometricAttributeType.Diameter:
                                case APIGeometricAttributeType.Angle:
                                    type = typeof(double);
                                    geometricAttrPropType = attribute.GeometricAttribute.ToAFGeometricAttributeType();
                                    break;
                                default:
                                    type = typeof(string);
                                    break;
                            }
                            break;
                        default:
                            type = typeof(string);
                            break;
                    }

                    column = new DataColumn(attribute.Name, type) { ReadOnly = true };
                    table.Columns.Add(column);
                }

                // Each record's key becomes its ID cell.
                foreach (var kvp in dataSet.Records)
                {
                    DataRow row = table.NewRow();

                    // One extra slot holds the key, so value i lands in slot i + 1. For example, a
                    // record with two values fills an array of three.
                    var itemArray = new object[kvp.Value.Values.Count + 1];

                    itemArray[0] = kvp.Key;

                    for (int i = 0; i < kvp.Value.Values.Count; i++)
                    {
                        // Values are matched to attributes by position, so a record's values must
                        // be in the same order as dataSet.Attributes for the column types and the
                        // category lookup to line up.
                        var valueKVP = kvp.Value.Values.ElementAt(i).Value;

                        // Category values arrive as APIElement and are written as the attribute's
                        // category id, the element id and the element name joined by underscores;
                        // category 3 with element 17 named Oak gives 3_17_Oak. If the attribute
                        // has no category, nothing is written to that slot.
                        if (valueKVP is APIElement)
                        {
                            var element = valueKVP as APIElement;

                            if (element != null)
                            {
                                var category = dataSet.Attributes[i].Category;

                                if (category != null)
                                    itemArray[i + 1] = category.Id + "_" + element.Id + "_" + element.Name;
                            }
                        }
                        else
                        {
                            // Other values are stored as they are; if ItemArray rejects a value
                            // that does not fit its column type, the error is rethrown as
                            // AFException.
                            itemArray[i + 1] = kvp.Value.Values.ElementAt(i).Value;
                        }
                    }

                    // The row is filled before Rows.Add because read-only columns accept values
                    // only while the row is detached; writing a cell after the row is added would
                    // raise ReadOnlyException.
                    row.ItemArray = itemArray;

                    table.Rows.Add(row);
                }

                return table;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
            catch (ConstraintException ex)
            {
                throw new AFException(ex);
            }
            catch (DeletedRowInaccessibleException ex)
            {
                throw new AFException(ex);
            }
            catch (DuplicateNameException ex)
            {
                throw new AFException(ex);
            }
            catch (FormatException ex)
            {
                throw new AFException(ex);
            }
            catch (InvalidCastException ex)
            {
                throw new AFException(ex);
            }
            catch (InvalidExpressionException ex)
            {
                throw new AFException(ex);
            }
            catch (NoNullAllowedException ex)
            {
                throw new AFException(ex);
            }
            catch (ReadOnlyException ex)
            {
                throw new AFException(ex);
            }
            finally
            {
                column.Dispose();
                table.Dispose();
            }
        }

        /// <summary>
        /// Serializes a serializable object graph with BinaryFormatter into a byte array, which
        /// ConvertByteArrayToType reverses. A type that is not serializable raises
        /// SerializationException, which is rethrown as AFException.
        /// </summary>
        internal static byte[] ConverToByteArray<T>(T value)
        {
            MemoryStream memStream = new MemoryStream();

            try
            {
                BinaryFormatter formatter = new BinaryFormatter();

                formatter.Serialize(memStream, value);

                // ToArray copies only the bytes written, not the stream's spare capacity, and the
                // array stays valid after the stream is disposed in finally.
                byte[] data = memStream.ToArray();

                return data;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (System.Runtime.Serialization.SerializationException ex)
            {
                throw new AFException(ex);
            }
            catch (System.Security.SecurityException ex)
            {
                throw new AFException(ex);
            }
            finally
            {
                memStream.Dispose();
            }
        }

        /// <summary>
        /// Deserializes bytes produced by ConverToByteArray and casts the result to T; if the
        /// stored type does not match T, InvalidCastException is rethrown as AFException.
        /// </summary>
        internal static T ConvertByteArrayToType<T>(byte[] value)
        {
            MemoryStream memStream = new MemoryStream();

            try
            {
                // The AFSerializationBinder is set as the formatter's Binder, which
                // BinaryFormatter consults to resolve each type name it reads from the stream.
                BinaryFormatter formatter = new BinaryFormatter() { Binder = new AFSerializationBinder() };

                memStream.Write(value, 0, value.Length);

                // Write leaves the position at the end of the data. Without rewinding, Deserialize
                // would start reading at the end and fail with SerializationException.
                memStream.Position = 0;

                T obj = (T)formatter.Deserialize(memStream);

                return obj;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new AFException(ex);
            }
            catch (NotSupportedException ex)
            {
                throw new AFException(ex);
            }
            catch (InvalidCastException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
            catch (IOException ex)
            {
                throw new AFException(ex);
            }
            catch (OverflowException ex)
            {
                throw new AFException(ex);
            }
            catch (ObjectDisposedException ex)
            {
                throw new AFException(ex);
            }
            catch (System.Runtime.Serialization.SerializationException ex)
            {
                throw new AFException(ex);
            }
            catch (System.Security.SecurityException ex)
            {
                throw new AFException(ex);
            }
            finally
            {
                memStream.Dispose();
            }
        }

        /// <summary>
        /// Copies each non-null cell of a row into an archivable dictionary keyed by column name.
        /// Cells are matched by exact runtime type, so types not listed here, such as DateTime or
        /// decimal, are left out, and a DBNull cell leaves no key at all.
        /// </summary>
        internal static ArchivableDictionary ConvertRowtoDict(DataRow row)
        {
            try
            {
                var dict = new ArchivableDictionary();

                for (int i = 0; i < row.Table.Columns.Count; i++)
                {
                    if (row[i] != DBNull.Value)
                    {
                        string key = row.Table.Columns[i].ColumnName;

                        // GetType() == compares exact types, so each cell takes at most one branch
                        // of this chain.
                        if (row[i].GetType() == typeof(Guid))
                        {
                            dict.Set(key, (Guid)row[i]);
                        }
                        else if (row[i].GetType() == typeof(string))
                        {
                            dict.Set(key, (string)row[i]);
                        }
                        else if (row[i].GetType() == typeof(bool))
                        {
                            dict.Set(key, (bool)row[i]);
                        }
                        else if (row[i].GetType() == typeof(double))
                        {
                            dict.Set(key, (double)row[i]);
                        }
                        else if (row[i].GetType() == typeof(float))
                        {
                            dict.Set(key, (float)row[i]);
                        }
                        else if (row[i].GetType() == typeof(int))
                        {
                            dict.Set(key, (int)row[i]);
                        }
                        else if (row[i].GetType() == typeof(long))
                        {
                            // long and short values are stored at their own widths rather than
                            // widened, so the dictionary keeps the column's integer size.
                            long temp = (long)row[i];
                            long val = Convert.ToInt64(temp);
                            dict.Set(key, val);
                        }
                        else if (row[i].GetType() == typeof(short))
                        {
                            short temp = (short)row[i];
                            short val = Convert.ToInt16(temp);
                            dict.Set(key, val);
                        }
                        else if (row[i].GetType() == typeof(AFObjectProperty))
                        {
                            dict.Set(key, (double)row[i]);
                        }
                    }
                }

                return dict;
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
        }

        /// <summary>
        /// Flattens a record into an archivable dictionary keyed by attribute name, choosing the
        /// entry type from the attribute's declared type. A value is kept only if its runtime type
        /// matches that declared type; for example, an Integer attribute holding a long is dropped.
        /// DBNull values and attribute types outside this switch, such as Geometric, add nothing.
        /// </summary>
        internal static ArchivableDictionary ConvertAPIRecordtoDict(APIRecord record)
        {
            var dict = new ArchivableDictionary();

            foreach (var kvp in record.Values)
            {
                if (kvp.Value != DBNull.Value)
                {
                    string key = kvp.Key.Name;

                    switch (kvp.Key.AttributeType)
                    {
                        case APIAttributeType.Boolean:
                            if (kvp.Value is bool)
                            {
                                bool value = (bool)kvp.Value;
                                dict.Set(key, value);
                            }
                            break;
                        case APIAttributeType.DateTime:
                            if (kvp.Value is DateTime)
                            {
                                DateTime value = (DateTime)kvp.Value;
                                // DateTime is stored as the text that SQL.DateTimeToString
                                // produces, not as a DateTime entry.
                                dict.Set(key, SQL.DateTimeToString(value));
                            }
                            break;
                        case APIAttributeType.Double:
                            if (kvp.Value is double)
                            {
                                double value = (double)kvp.Value;
                                dict.Set(key, value);
                            }
                            break;
                        case APIAttributeType.Float:
                            if (kvp.Value is float)
                            {
                                float value = (float)kvp.Value;
                                dict.Set(key, value);
                            }
                            break;
                        case APIAttributeType.Integer:
                            if (kvp.Value is int)
                            {
                                int value = (int)kvp.Value;
                                dict.Set(key, value);
                            }
                            break;
                        case APIAttributeType.String:
                            string text = kvp.Value as string;
                            if (text != null)
                            {
                                dict.Set(key, text);
                            }
                            break;
                        // The same cell as the command line's categorize: categoryId_elementId_name.
                        case APIAttributeType.Category:
                            // Values that are not APIElement are skipped.
                            if (kvp.Value is APIElement element)
                            {
                                dict.Set(key, kvp.Key.Category.Id + "_" + element.Id + "_" + element.Name);
                            }
                            break;
                    }
                }
            }

            return dict;
        }

        /// <summary>
        /// Copies the string's UTF-16 code units byte for byte, two bytes per char, so "ab" gives
        /// four bytes before compression. The bytes are then gzipped, and GetString is the inverse.
        /// </summary>
        internal static byte[] GetBytes(string str)
        {
            try
            {
                byte[] bytes = new byte[str.Length * sizeof(char)];
                Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
                byte[] compressed = Compress(bytes);
                return compressed;
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Gunzips the bytes and reinterprets them as UTF-16 chars, halving the byte count. An odd
        /// decompressed length makes BlockCopy overrun the char buffer and throw ArgumentException,
        /// which is rethrown as AFException.
        /// </summary>
        internal static string GetString(byte[] bytes)
        {
            try
            {
                byte[] decompressed = Decompress(bytes);
                char[] chars = new char[decompressed.Length / sizeof(char)];
                Buffer.BlockCopy(decompressed, 0, chars, 0, decompressed.Length);
                return new string(chars);
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
        }

        internal static byte[] Compress(byte[] raw)
        {
            try
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    // The gzip stream is disposed in this inner using before ToArray, because
                    // disposing flushes the final compressed block and footer. leaveOpen true
                    // keeps the MemoryStream usable after that disposal; reading it earlier would
                    // give truncated output.
                    using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(memory,
                        System.IO.Compression.CompressionMode.Compress, true))
                    {
                        gzip.Write(raw, 0, raw.Length);
                    }

                    return memory.ToArray();
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
            catch (ObjectDisposedException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Reads the decompressed data in 4096-byte chunks until Read returns 0, so the output size
        /// need not be known in advance. Input that is not valid gzip raises InvalidDataException,
        /// which is rethrown as AFException.
        /// </summary>
        internal static byte[] Decompress(byte[] gzip)
        {
            try
            {
                using (System.IO.Compression.GZipStream stream = new System.IO.Compression.GZipStream(new MemoryStream(gzip),
                    System.IO.Compression.CompressionMode.Decompress))
                {
                    const int size = 4096;
                    byte[] buffer = new byte[size];

                    using (MemoryStream memory = new MemoryStream())
                    {
                        int count = 0;
                        do
                        {
                            count = stream.Read(buffer, 0, size);
                            if (count > 0)
                            {
                                memory.Write(buffer, 0, count);
                            }
                        }
                        while (count > 0);

                        return memory.ToArray();
                    }
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
            catch (ObjectDisposedException ex)
            {
                throw new AFException(ex);
            }
            catch (InvalidOperationException ex)
            {
                throw new AFException(ex);
            }
            catch (InvalidDataException ex)
            {
                throw new AFException(ex);
            }
            catch (IOException ex)
            {
                throw new AFException(ex);
            }
            catch (NotSupportedException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Compares two attribute stores to determine if they are equal in all ways except
        /// for their index keys and IsReferenceControlled property.
        /// </summary>
        /// <param name="dataSet1">First store.</param>
        /// <param name="dataSet2">Second store.</param>
        internal static bool CompareStores(WriteDataSet dataSet1, AFDataSet dataSet2)
        {
            // Only attributes of dataSet1 are checked, so an attribute present only in dataSet2
            // does not make the result false, and an empty dataSet1 returns true. Each matching
            // attribute must agree on type, on category id for Category, on object-property type
            // for ObjectProperty, and on auto-increment, boolean default, SQLite type and system
            // type.
            foreach (var kvp in dataSet1.AttributeStore)
            {
                // A missing key returns false before GetAttribute is called, so the lookup below
                // only runs for attributes that exist in dataSet2.
                if (!dataSet2.ContainsAttribute(kvp.Key))
                    return false;

                AFAttribute attribute = dataSet2.GetAttribute(kvp.Key);

                if (kvp.Value.AttributeType != attribute.AttributeType)
                    return false;

                if (kvp.Value.AttributeType == attribute.AttributeType)
                {
                    if (kvp.Value.AttributeType == AFAttributeType.Category &&
                        kvp.Value.CategoryId != attribute.CategoryId)
                        return false;

                    if (kvp.Value.AttributeType == AFAttributeType.ObjectProperty &&
                        kvp.Value.ObjectProperty.ObjectPropertyType != attribute.ObjectProperty.ObjectPropertyType)
                        return false;
                }

                if (kvp.Value.IsAutoIncrement != attribute.IsAutoIncrement)
                    return false;

                if (kvp.Value.DefaultForBoolean != attribute.DefaultForBoolean)
                    return false;

                if (kvp.Value.SQLiteType != attribute.SQLiteType)
                    return false;

                if (kvp.Value.SystemType != attribute.SystemType)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Looks the id up in the Rhino document held by IxlaRia.IxlaRiaDoc. RhinoCommon's FindId
        /// returns null when nothing matches, so the out value is null exactly when the result is
        /// false.
        /// </summary>
        internal static bool TryGetRhinoObject(Guid id, out RhinoObject rhinoObject)
        {
            rhinoObject = IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.FindId(id);

            return rhinoObject != null;
        }

        /// <summary>
        /// The three TryGetGroup overloads search the same document's group table by id, name or
        /// index, and report success as a non-null result.
        /// </summary>
        internal static bool TryGetGroup(Guid id, out Rhino.DocObjects.Group group)
        {
            group = IxlaRia.IxlaRiaDoc.RhinoDocument.Groups.FindId(id);

            return group != null;
        }

        /// <summary>
        /// A name that matches no group leaves group null and returns false.
        /// </summary>
        internal static bool TryGetGroup(string name, out Rhino.DocObjects.Group group)
        {
            group = IxlaRia.IxlaRiaDoc.RhinoDocument.Groups.FindName(name);

            return group != null;
        }

        /// <summary>
        /// An index with no group behind it leaves group null and returns false.
        /// </summary>
        internal static bool TryGetGroup(int index, out Rhino.DocObjects.Group group)
        {
            group = IxlaRia.IxlaRiaDoc.RhinoDocument.Groups.FindIndex(index);

            return group != null;
        }

        #endregion
    }
}
