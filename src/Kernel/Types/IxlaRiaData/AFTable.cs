using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Kernel.Types.IxlaRiaData
{
  /// <summary>
  /// This represents a table in the IxlaRia database
  /// </summary>
  /// 
  class AFTable
  {
    /// <summary>
    /// The name of the table
    /// </summary>
    internal string Name;

    /// <summary>
    /// The attribute store of the table. This
    /// contains all the attributes for this table
    /// </summary>
    internal Dictionary<string, AFAttribute> AttributeStore;

    internal bool _hasIxlaRiaGeoAtter = false;

    /// <summary>
    /// Initializes a new instance of the <see cref="AFTable"/> class with
    /// name and whether the AFD is supposed to create a new
    /// table in the database connection.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="createTable">if set to <c>true</c> [create table].</param>
    /// <exception cref="AFException"></exception>
    internal AFTable(string name, bool createTable)
    {
      try
      {
        // Initialize AFD
        this.Name = name;
        // Lookups on this table ignore case under the current culture, so "Area" and "area" are
        // the same key; the schema constructors below build a case-sensitive store instead.
        this.AttributeStore = new Dictionary<string, AFAttribute>(StringComparer.CurrentCultureIgnoreCase);

        if (createTable) // Create table in the database connection
        {
          // Only the table is created here; its attribute store starts empty and columns are added
          // later through AttributeAdd.
          AFDataConnection.Instance.CreateTable(name);
        }
      }
      catch (SQLiteException ex)
      {
        // Only SQLite failures are wrapped; any other exception from CreateTable passes through
        // unchanged.
        throw new AFException(ex);
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AFTable"/> class with
    /// name and a schema
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="createTable">if set to <c>true</c> [create table].</param>
    /// <param name="schema">The schema.</param>
    /// <exception cref="AFException"></exception>
    internal AFTable(string name, bool createTable, Dictionary<string, AFAttribute> schema)
    {
      try
      {
        // Initialize the AFD
        this.Name = name ?? throw new AFException(AFExceptionCode.Information, IxlaRia.GetTranslationString(AF_Lang_Exception.NameCanNotBeEmptyOrNull));

        if (createTable) // Create table in the database connection
        {
          // The table is created from every schema entry, including category attributes that the
          // loop below may leave out of the store.
          var sqlTypes = schema.ToDictionary(x => x.Key, x => x.Value.SQLiteType);
          AFDataConnection.Instance.CreateTable(name, sqlTypes);
        }

        this.AttributeStore = new Dictionary<string, AFAttribute>();

        // Add attributes to table
        foreach (var atter in schema)
        {
          if (atter.Value.AttributeType == AFAttributeType.Category)
          {
            // A category attribute is kept as is only while its category still exists in the
            // document.
            if (IxlaRia.IxlaRiaDoc.ContainsCategory(atter.Value.CategoryId))
            {
              this.AttributeStore.Add(atter.Key, atter.Value);
            }
            else
            {
              // A missing category may have been merged into another one, so the merge id is
              // looked up and the attribute is rebuilt against the surviving category id under the
              // same key and attribute id.
              if (IxlaRia.IxlaRiaDoc.TryGetCategoryIdByMergeId(atter.Value.CategoryId, out Guid catId))
              {
                AFAttribute atter_ = new AFAttribute(atter.Key, atter.Value.Id, catId, AFAttributeType.Category, AFObjectPropertyType.None, false, false);
                // If neither lookup succeeds the attribute is silently left out of the store, even
                // though its column already exists in the database.
                AttributeStore.Add(atter.Key, atter_);
              }
            }
          }
          else
          {
            // Adding a duplicate key throws ArgumentException, which the handler below turns into
            // an AFException.
            this.AttributeStore.Add(atter.Key, atter.Value);
          }
        }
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

    /// <summary>
    /// Initializes a new instance of the <see cref="AFTable"/> class with
    /// name and attributes, creating the table in the database
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="attributes">The schema.</param>
    /// <param name="isRedo">if set to <c>true</c> the categories of the attributes are rolled back.</param>
    /// <exception cref="AFException"></exception>
    internal AFTable(string name, Dictionary<string, AFAttribute> attributes, bool isRedo = false)
    {
      try
      {
        // Initialize the AFD
        this.Name = name ?? throw new AFException(AFExceptionCode.Information, IxlaRia.GetTranslationString(AF_Lang_Exception.NameCanNotBeEmptyOrNull));

        //Create the table in db from the attributes
        Dictionary<string, SQLiteType> sqlTypes = attributes.ToDictionary(a => a.Key, a => a.Value.SQLiteType);
        // The table is always created here, unlike the other constructors, so the name must not
        // already exist in the database.
        AFDataConnection.Instance.CreateTable(this.Name, sqlTypes);

        this.AttributeStore = new Dictionary<string, AFAttribute>();

        foreach (var atter in attributes.Values)
        {
          if (atter.AttributeType == AFAttributeType.Category)
          {
            if (isRedo)
            {
              // On redo, each category attribute's category is rolled back into the document, and
              // a null result aborts the constructor.
              var cat = IxlaRia.IxlaRiaDoc.RollbackCategory(atter.CategoryId);
              if (cat == null)
              {
                throw new ArgumentNullException("category", "Category cannot be null");
              }
            }
          }
          // The store is keyed by the attribute's own Name here, not by the dictionary key, so a
          // mismatched pair can raise a duplicate-key error.
          AttributeStore.Add(atter.Name, atter);
        }

        // The store is then replaced by a copy of the input dictionary, so the final keys are the
        // caller's keys and the loop above serves only for the rollback and duplicate checks.
        this.AttributeStore = new Dictionary<string, AFAttribute>(attributes);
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

    /// <summary>
    /// Updates the values.
    /// </summary>
    internal static void UpdateValues(DataTable dataTable)
    {
      try
      {
        List<Tuple<string, SQLiteParameter[]>> parsList = new List<Tuple<string, SQLiteParameter[]>>();
        for (int i = 0; i < dataTable.Rows.Count; i++)
        {
          DataRow dataRow = dataTable.Rows[i];
          // Each row becomes one SQL statement with its parameters, and all of them are passed to
          // Insert together in a single call.
          parsList.Add(SQL.FromDataRow(dataRow));
        }

        AFDataConnection.Instance.Insert(parsList);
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
    /// Changes the name of the AFD to the new name.
    /// </summary>
    /// <param name="newName"></param>
    internal void ChangeName(string newName)
    {
      try
      {
        if (string.IsNullOrEmpty(newName))
        {
          throw new AFException(AFExceptionCode.Warning, IxlaRia.GetTranslationString(AF_Lang_Exception.NameForAFDSIsEmptyOrNull));
        }

        // The database rename runs first, so if it throws, Name still matches the existing table.
        AFDataConnection.Instance.AlterTableName(this.Name, newName);

        this.Name = newName;
      }
      catch (AFException)
      {
        throw;
      }
    }

    /// <summary>
    /// Deletes the AFD from Database
    /// </summary>
    internal void Delete(string name)
    {
      try
      {
        // The table named by the argument is dropped, not necessarily this.Name, and the attribute
        // store is left unchanged.
        AFDataConnection.Instance.DropTable(name);
      }
      catch (SQLiteException)
      {
        throw;
      }
    }



    /// <summary>
    /// Check if it contains atter type.
    /// </summary>
    /// <param name="atterType">Type of the atter.</param>
    /// <returns>
    ///   <c>true</c> if [contains AF type] [the specified atter type]; otherwise, <c>false</c>.
    /// </returns>
    /// <exception cref="AFException"></exception>
    internal bool ContainsAFType(AFAttributeType atterType)
    {
      bool result;
      try
      {
        result = this.AttributeStore.Values.Any(v => v.AttributeType == atterType);
      }
      catch (ArgumentNullException ex)
      {
        throw new AFException(ex);
      }

      return result;
    }

    /// <summary>
    /// Adds the specified attribute to the AFD
    /// </summary>
    /// <param name="atterName">Name of the attribute.</param>
    /// <param name="id">The identifier.</param>
    /// <param name="atterType">Type of the attribute.</param>
    /// <param name="categoryId">The identifier of the table the attribute is added to.</param>
    /// <param name="geoType">Type of the geo.</param>
    /// <param name="defaultForBoolean">Default boolean.</param>
    /// <param name="isSequential"></param>
    /// <exception cref="AFException"></exception>
    /// <returns>
    /// The added <see cref="AFAttribute"/>
    /// </returns>
    internal AFAttribute AttributeAdd(string atterName, Guid id, AFAttributeType atterType, Guid categoryId, AFObjectPropertyType geoType,
      bool? defaultForBoolean, bool isSequential)
    {
      try
      {
        //Create the Destination attribute
        AFAttribute addedAttribute = new AFAttribute(atterName, id, categoryId, atterType, geoType, defaultForBoolean, isSequential);

        // Create a new column in the table
        AFDataConnection.Instance.CreateColumn(this.Name, addedAttribute);

        // An auto-increment integer has to come first in the store's enumeration order, so the
        // store is rebuilt with it at the front, followed by the previous attributes in their old
        // order.
        if (addedAttribute.AttributeType == AFAttributeType.Integer &&
            addedAttribute.IsAutoIncrement)
        {
          //We must insert the attribute at first
          //So create a copy of the AttributeSTore and clear it and add the new attribute
          //then add all other attributes afterwards. 
          var tmpDic = new Dictionary<string, AFAttribute>(this.AttributeStore);
          this.AttributeStore.Clear();
          this.AttributeStore.Add(addedAttribute.Name, addedAttribute);
          foreach (var atter in tmpDic)
          {
            this.AttributeStore.Add(atter.Key, atter.Value);
          }
        }
        else
        {
          // Add the attribute to the AFD attribute store
          this.AttributeStore.Add(addedAttribute.Name, addedAttribute);
        }

        return addedAttribute;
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
    /// Adds the attribute at index.
    /// </summary>
    /// <param name="atterName">atter name</param>
    /// <param name="index">The index that defines which node the new attribute should be added next to</param>
    /// <param name="id">The identifier.</param>
    /// <param name="type">Type of the attribute.</param>
    /// <param name="categoryId">The identifier.</param>/// 
    /// <param name="geoType">Type of the geo.</param>
    /// <param name="defaultForBoolean"></param>
    /// <param name="isSequential"></param>
    /// <returns>
    /// The added <see cref="AFAttribute" />
    /// </returns>
    /// <exception cref="AFException"></exception>
    internal AFAttribute AttributeAddAtIndex(string atterName, int index, Guid id, AFAttributeType type, Guid categoryId, AFObjectPropertyType geoType,
      bool? defaultForBoolean, bool isSequential)
    {
      try
      {
        //Create the Destination attribute
        AFAttribute addedAttribute = new AFAttribute(atterName, id, categoryId, type, geoType, defaultForBoolean, isSequential);


        // Create a new column at index in the table
        AFDataConnection.Instance.CreateColumnAt(this.Name, index, addedAttribute);

        // An index past the end appends. Otherwise the new attribute goes before the existing
        // attribute at position index - 1, so index 2 over A,B,C gives A,new,B,C, and index 0
        // places it nowhere in the loop.
        if (index > this.AttributeStore.Count)
        {
          // Add the attribute to the AFD attribute store
          this.AttributeStore.Add(addedAttribute.Name, addedAttribute);
        }
        else
        {
          // Add the attribute to the AFD attribute store
          var dupeStore = new Dictionary<string, AFAttribute>(this.AttributeStore);
          this.AttributeStore.Clear();
          for (int i = 0; i < dupeStore.Count; i++)
          {
            // Position is taken from the dictionary's enumeration order, which after only inserts
            // follows insertion order.
            var atter = dupeStore.ElementAt(i).Value;
            if (i == index - 1)
            {
              this.AttributeStore.Add(addedAttribute.Name, addedAttribute);
            }
            this.AttributeStore.Add(atter.Name, atter);
          }
        }

        return addedAttribute;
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
    ///  Restores a data table. Used for Redo/Undo functions.
    /// </summary>
    /// <param name="tableName">The table name to restore the data to.</param>
    /// <param name="dataTable">The data table.</param>
    /// <param name="attribute">The attribute whose values are restored.</param>
    /// <exception cref="AFException"></exception>
    internal void RestoreData(string tableName, DataTable dataTable, AFAttribute attribute)
    {
      try
      {
        List<string> sqls = new List<string>();
        foreach (DataRow row in dataTable.Rows)
        {
          // The ID is embedded as a quoted string literal, so embedded single quotes are doubled.
          string id = row["ID"].ToString().Replace("'", "''");
          // Types that set no value, such as an unlisted object property, leave this empty and
          // produce the statement "SET col= WHERE".
          string value = "";

          switch (attribute.AttributeType)
          {
            case AFAttributeType.Boolean:
              {
                if (row[attribute.Name] is bool tmpBool)
                {
                  if (tmpBool)
                  {
                    value = "1";
                  }
                  else
                  {
                    value = "0";
                  }
                }
                else
                {
                  // A Boolean column is stored as INTEGER, so its cells read back as numbers or NULL.
                  value = NumericLiteral(row[attribute.Name]);
                }

                break;
              }

            case AFAttributeType.String:
            case AFAttributeType.Category:
              {
                value = "'" + row[attribute.Name].ToString().Replace("'", "''") + "'";
                break;
              }

            case AFAttributeType.DateTime:
              {
                object cell = row[attribute.Name];
                value = cell == DBNull.Value || string.IsNullOrEmpty(cell.ToString()) ? "NULL" : "'" + SQL.DateTimeToString(Convert.ToDateTime(cell, IxlaRia.CI)) + "'";
                break;
              }

            case AFAttributeType.Integer:
            case AFAttributeType.Double:
            case AFAttributeType.Float:
            case AFAttributeType.ObjectProperty:
              {
                // A plain numeric attribute and the geometric object properties are both written
                // as bare numeric literals.
                if (attribute.ObjectProperty.ObjectPropertyType == AFObjectPropertyType.None)
                {
                  value = NumericLiteral(row[attribute.Name]);
                }
                else
                {
                  switch (attribute.ObjectProperty.ObjectPropertyType)
                  {
                    case AFObjectPropertyType.CentroidX:
                    case AFObjectPropertyType.CentroidY:
                    case AFObjectPropertyType.CentroidZ:
                    case AFObjectPropertyType.Area:
                    case AFObjectPropertyType.Length:
                    case AFObjectPropertyType.Volume:
                    case AFObjectPropertyType.XValue:
                    case AFObjectPropertyType.YValue:
                    case AFObjectPropertyType.ZValue:
                      {
                        value = NumericLiteral(row[attribute.Name]);
                        break;
                      }
                  }
                }

                break;
              }
          }

          sqls.Add("UPDATE " + QuoteIdentifier(tableName) + " SET " + QuoteIdentifier(attribute.Name) + "=" + value + " WHERE ID='" + id + "';");
        }

        // All updates run in one transaction, so a restore is applied completely or not at all.
        AFDataConnection.Instance.DoNonQueryTransaction(sqls);
      }
      catch (AFException)
      {
        throw;
      }
      catch (ArgumentNullException ex)
      {
        throw new AFException(ex);
      }
      catch (AggregateException ex)
      {
        throw new AFException(ex);
      }
    }

    /// <summary>
    /// Sets attribute values in the dictionary with specified GUID with the specified atter as value.
    /// </summary>
    /// <param name="dict">The dict.</param>
    /// <param name="atter">The atter.</param>
    internal void UpdateAttributeData(Dictionary<Guid, object> dict, AFAttribute atter)
    {
      try
      {
        List<string> sqls = new List<string>();
        foreach (KeyValuePair<Guid, object> kvp in dict)
        {
          string sql = "UPDATE " + QuoteIdentifier(this.Name) + " SET " + QuoteIdentifier(atter.Name) + "=";
          switch (atter.AttributeType)
          {
            case AFAttributeType.Boolean:
              {

                if (kvp.Value != null && kvp.Value != DBNull.Value)
                {
                  bool bo = Convert.ToBoolean(kvp.Value, IxlaRia.CI);
                  if (bo == true)
                  {
                    sql += "1";
                  }
                  else
                  {
                    sql += "0";
                  }

                  sql += " WHERE ID='" + kvp.Key.ToString() + "'";
                }
                else
                {
                  sql += "NULL WHERE ID='" + kvp.Key.ToString() + "';";
                }

                break;
              }

            case AFAttributeType.Category:
              {
                // A KeyValuePair is a struct, so the DBNull comparison is always true. Its string
                // form is "[guid, name]", which is split on the comma into the id and the name.
                if (kvp.Value is KeyValuePair<Guid, string> np && kvp.Value != DBNull.Value)
                {
                  string[] catElNames = Convert.ToString(np, IxlaRia.CI).TrimStart('[').TrimEnd(']').Split(',');

                  if (Guid.TryParse(catElNames[0], out Guid elId) && elId != Guid.Empty)
                  {
                    // The stored category value has the form "categoryId_elementId_elementName".
                    var storedValue = atter.CategoryId + "_" + elId + "_" + catElNames[1].Trim();
                    sql += "'" + storedValue.Replace("'", "''") + "' WHERE ID='" + kvp.Key.ToString() + "';";
                  }
                  else
                  {
                    sql += "NULL WHERE ID='" + kvp.Key.ToString() + "';";
                  }
                }
                else
                {
                  if (kvp.Value is string s)
                  {
                    if (string.IsNullOrEmpty(s))
                    {
                      // An empty string is stored as an empty literal, not as NULL.
                      sql += "'" + s + "' WHERE ID='" + kvp.Key.ToString() + "';";
                    }
                    else
                    {

                      if (IxlaRia.IxlaRiaDoc.ContainsCategory(atter.CategoryId))
                      {
                        var cat = IxlaRia.IxlaRiaDoc.GetCategory(atter.CategoryId);

                        // The input is either a bare element name or "cat_el_name". From the third
                        // part on, the pieces are joined again with their underscores.
                        var k = s.Split('_');
                        string name = "";

                        if (k.Length == 1)
                        {
                          name = k[0];
                        }
                        else
                        {
                          for (int i = 2; i < k.Length; i++)
                          {
                            name += (i > 2 ? "_" : "") + k[i];
                          }
                        }

                        if (cat.TryGetElement(name, out var el))
                        {
                          s = atter.CategoryId + "_" + el.Id + "_" + el.Name;
                        }
                        else
                        {
                          throw new AFException(AFExceptionCode.Failed,
                            IxlaRia.GetTranslationString(AF_Lang_Exception.ElementWithNameNotInCategory,
                                name, cat.Name));
                        }

                        if (atter.ColourObjects)
                        {
                          var rhObj = IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.Find(kvp.Key);
                          // Find returns null for an id with no Rhino object, and then this line
                          // throws.
                          rhObj.Attributes.ObjectColor = el.Colour;
                          rhObj.Attributes.ColorSource = Rhino.DocObjects.ObjectColorSource.ColorFromObject;
                          rhObj.CommitChanges();
                          IxlaRia.IxlaRiaDoc.RhinoDocument.Views.Redraw();
                        }
                      }
                      else
                      {
                        // When the category no longer exists in the document, the cell is cleared
                        // to an empty string.
                        s = "";
                      }

                      sql += "'" + s.Replace("'", "''") + "' WHERE ID='" + kvp.Key.ToString() + "';";
                    }
                  }
                  else if (kvp.Value == null || kvp.Value == DBNull.Value)
                  {
                    sql += "NULL WHERE ID='" + kvp.Key.ToString() + "';";
                  }
                }

                break;
              }

            case AFAttributeType.DateTime:
              {
                if (kvp.Value != null && kvp.Value != DBNull.Value && !string.IsNullOrEmpty(kvp.Value.ToString()))
                {
                  try
                  {
                    DateTime time = Convert.ToDateTime(kvp.Value, IxlaRia.CI);
                    // The date is stored as quoted text in the format that SQL.DateTimeToString
                    // produces.
                    sql += "'" + SQL.DateTimeToString(time) + "' WHERE ID='" + kvp.Key.ToString() + "'";
                  }
                  catch (InvalidCastException ex)
                  {
                    throw new AFException(ex);
                  }
                }
                else
                {
                  sql += "NULL WHERE ID='" + kvp.Key + "'";
                }

                break;
              }


            case AFAttributeType.Double:
            case AFAttributeType.Float:
              {
                if (kvp.Value != null && kvp.Value != DBNull.Value && kvp.Value is IConvertible d)
                {
                  // The number is formatted with IxlaRia.CI, so the decimal separator does not
                  // depend on the user's locale.
                  sql += d.ToDouble(IxlaRia.CI).ToString(IxlaRia.CI) + " WHERE ID='" + kvp.Key.ToString() + "';";
                }
                else
                {
                  sql += "NULL WHERE ID='" + kvp.Key + "'";
                }

                break;
              }

            case AFAttributeType.ObjectProperty:
              {
                // Only the geometric measures are handled; any other property type leaves the
                // statement without a value or WHERE clause.
                switch (atter.ObjectProperty.ObjectPropertyType)
                {
                  case AFObjectPropertyType.Area:
                  case AFObjectPropertyType.CentroidX:
                  case AFObjectPropertyType.CentroidY:
                  case AFObjectPropertyType.CentroidZ:
                  case AFObjectPropertyType.Volume:
                  case AFObjectPropertyType.Length:
                  case AFObjectPropertyType.XValue:
                  case AFObjectPropertyType.YValue:
                  case AFObjectPropertyType.ZValue:
                    {
                      if (kvp.Value != null && kvp.Value != DBNull.Value && kvp.Value is IConvertible d)
                      {
                        sql += d.ToDouble(IxlaRia.CI).ToString(IxlaRia.CI) + " WHERE ID='" + kvp.Key.ToString() + "';";
                      }
                      else
                      {
                        sql += "NULL WHERE ID='" + kvp.Key + "'";
                      }

                      break;
                    }
                }

                break;
              }

            case AFAttributeType.Integer:
              {
                if (kvp.Value != null && kvp.Value != DBNull.Value && kvp.Value is IConvertible ic)
                {
                  // ToInt64 rounds fractional input and throws OverflowException for values
                  // outside the long range.
                  sql += ic.ToInt64(IxlaRia.CI).ToString(IxlaRia.CI) +
                        " WHERE ID='" + kvp.Key.ToString() + "';";
                }
                else
                {
                  sql += "NULL WHERE ID='" + kvp.Key.ToString() + "';";
                }

                break;
              }

            default:
              {
                if (kvp.Value != null && kvp.Value != DBNull.Value)
                {
                  sql += "'" + kvp.Value.ToString().Replace("'", "''") + "' WHERE ID='" + kvp.Key.ToString() + "';";
                }
                else
                {
                  sql += "NULL WHERE ID='" + kvp.Key.ToString() + "';";
                }

                break;
              }
          }

          sqls.Add(sql);
        }

        AFDataConnection.Instance.DoNonQueryTransaction(sqls);
      }
      catch (AFException)
      {
        throw;
      }
    }

    /// <summary>
    /// Checks if the AntFardData contains the specified attrName
    /// </summary>
    /// <param name="columnName"></param>
    /// <returns></returns>
    internal bool ContainsColumn(string columnName)
    {
      try
      {
        return this.AttributeStore.ContainsKey(columnName);
      }
      catch (ArgumentNullException ex)
      {
        throw new AFException(ex);
      }
    }

    /// <summary>
    /// Quotes a table or column name for use in an SQLite statement.
    /// </summary>
    private static string QuoteIdentifier(string name)
    {
      // Embedded double quotes are doubled, so a name like a"b becomes "a""b".
      return "\"" + name.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// Formats a numeric cell value as an SQLite literal.
    /// </summary>
    private static string NumericLiteral(object value)
    {
      if (value == null || value == DBNull.Value)
      {
        return "NULL";
      }

      // ulong is not listed, so it goes through the double path below.
      if (value is long || value is int || value is short || value is byte || value is sbyte || value is ushort || value is uint)
      {
        return Convert.ToInt64(value, IxlaRia.CI).ToString(IxlaRia.CI);
      }

      // "R" round-trips the double, so restoring a value does not lose precision.
      return Convert.ToDouble(value, IxlaRia.CI).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
    }
  }
}
