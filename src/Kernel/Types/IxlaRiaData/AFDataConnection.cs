/*
 * Keeps one process-wide in-memory SQLite database behind a lazily created singleton, and turns
 * table, column and row requests into SQL text that runs on its single connection. Most SQLite and
 * native-loader failures are rethrown as AFException, so callers usually see that one type.
 * SQLite's ALTER TABLE cannot add an auto-increment column, insert a column at a position, or drop
 * a key column, so those changes rebuild the table inside one serializable transaction: create a
 * copy, copy the rows, drop the original, rename the copy. Row changes reported by SQLite's update
 * hook set the document's RecordWriteFirst flag. Flush discards the whole database and opens an
 * empty one, and BackupDatabase writes it out to a file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino.Collections;
using static IxlaRia.IxlaRia;

namespace IxlaRia.Kernel.Types.IxlaRiaData
{
    /// <summary>
    /// The constructor is private, so Instance is the only way to obtain the object.
    /// </summary>
    internal sealed class AFDataConnection : IDisposable
    {
        /// <summary>
        /// Volatile, so a thread that sees a non-null value on the unlocked check in Instance also
        /// sees a fully constructed object.
        /// </summary>
        static volatile AFDataConnection instance;
        /// <summary>
        /// Lock object used only by Instance, to guard the first construction.
        /// </summary>
        static readonly object syncRoot = new object();

        /// <summary>
        /// Every command is built on this connection. Init replaces it, so after Flush the earlier
        /// connection object is closed.
        /// </summary>
        SQLiteConnection Connection;

        /// <summary>
        /// If Init throws, the AFException leaves the constructor, the assignment in Instance never
        /// happens, and the next call to Instance tries again.
        /// </summary>
        AFDataConnection()
        {
            try
            {
                Init();
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the object exists, and the
        /// inner test stops two threads that both saw null from opening two databases.
        /// </summary>
        internal static AFDataConnection Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null) instance = new AFDataConnection();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// An in-memory database lives only as long as its connection, so closing and calling Init
        /// drops every table and row. The handler is detached first so the closed connection no
        /// longer holds a reference to it.
        /// </summary>
        internal void Flush()
        {
            try
            {
                Connection.Update -= Connection_Update;
                Connection.Close();
                Init();
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs once for each row insert, update or delete that SQLite reports on this connection.
        /// </summary>
        void Connection_Update(object sender, UpdateEventArgs e)
        {
            IxlaRia.IxlaRiaDoc.RhinoAppState.RecordWriteFirst = true;
        }

        /// <summary>
        /// "Data Source=:memory:" gives this connection its own private database. A missing native
        /// SQLite library or entry point is also wrapped in AFException.
        /// </summary>
        void Init()
        {
            try
            {
                Connection = new SQLiteConnection("Data Source =:memory:; Version=3; New=True;");
                Connection.Open();
                // Hooked only after Open succeeds, so a failed open leaves no handler attached.
                Connection.Update += Connection_Update;
            }
            catch (SQLiteException sEx)
            {
                throw new AFException(sEx);
            }
            catch (EntryPointNotFoundException epEx)
            {
                throw new AFException(epEx);
            }
            catch (DllNotFoundException dllEx)
            {
                throw new AFException(dllEx);
            }
        }

        /// <summary>
        /// Uses SQLite's online backup to copy the in-memory "main" database into the file's "main"
        /// database. A page count of -1 copies all pages in one step, with no progress callback and
        /// a retry delay of 0.
        /// </summary>
        internal void BackupDatabase(string filename)
        {
            var fileConnection = new SQLiteConnection("Data Source=" + filename);
            fileConnection.Open();
            Connection.BackupDatabase(fileConnection, "main", "main", -1, null, 0);
            fileConnection.Close();
        }

        /// <summary>
        /// Creates a table whose only column is the ID column. Its name comes from the translation
        /// of AF_Lang_Constant.ID, and it is declared TEXT primary key. An existing table of that
        /// name makes SQLite fail, and the error is rethrown as AFException.
        /// </summary>
        internal void CreateTable(string tableName)
        {
            SQLiteCommand cmd = null;
            try
            {
                string defaultStatement = "[" + IxlaRia.GetTranslationString(AF_Lang_Constant.ID) + "] TEXT primary key";
                cmd = GetCommand("CREATE TABLE [" + tableName + "] (" + defaultStatement + ");");
                cmd.ExecuteNonQuery();
            }
            catch (SQLiteException sqlEx)
            {
                throw new AFException(sqlEx);
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// The ID column comes first, then one column per schema entry in the dictionary's
        /// enumeration order. An empty schema gives a table with only the ID column.
        /// </summary>
        internal void CreateTable(string tableName, Dictionary<string, SQLiteType> schema)
        {
            SQLiteCommand cmd = null;
            try
            {
                string cmdTxt = "CREATE TABLE [" + tableName + "] ([" + IxlaRia.GetTranslationString(AF_Lang_Constant.ID) + "] TEXT primary key";

                foreach (var item in schema)
                {
                    // A CATEGORY key is cut at its first underscore, e.g. "Color_1" becomes column
                    // [Color] TEXT. Two CATEGORY keys with the same prefix therefore produce
                    // duplicate column names, and CREATE TABLE fails.
                    if (item.Value == SQLiteType.CATEGORY)
                    {
                        cmdTxt += ",[" + item.Key.Split('_')[0] + "] TEXT";
                    }
                    else if (item.Value == SQLiteType.DATETIME)
                    {
                        // DATETIME values are stored in a TEXT column.
                        cmdTxt += ",[" + item.Key + "] TEXT";
                    }
                    else
                    {
                        // Other types are written by their enum name, e.g. INTEGER gives "[Count]
                        // INTEGER".
                        cmdTxt += ",[" + item.Key + "] " + item.Value;
                    }
                }
                cmdTxt += ");";
                cmd = GetCommand(cmdTxt);
                cmd.ExecuteNonQuery();
            }
            catch (SQLiteException sqlEx)
            {
                throw new AFException(sqlEx);
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Picks one of three ways to add the column by attribute type. All run in one serializable
        /// transaction, and a SQLiteException rolls it back, so the table is left as it was.
        /// </summary>
        internal void CreateColumn(string tableName, AFAttribute atter)
        {
            using (var transaction = Connection.BeginTransaction(IsolationLevel.Serializable))
            {
                SQLiteCommand sqlCmd = null;
                try
                {
                    // With DefaultForBoolean null the column has no DEFAULT and existing rows hold
                    // NULL. true gives DEFAULT 1 and false gives DEFAULT 0, which SQLite also
                    // writes into the existing rows.
                    if (atter.AttributeType == AFAttributeType.Boolean)
                    {
                        string cmdString = "ALTER TABLE [" + tableName + "] ADD COLUMN [" + atter.Name + "] " + atter.SQLiteType;
                        if (!atter.DefaultForBoolean.HasValue)
                        {
                            cmdString += ";";
                        }
                        else if (atter.DefaultForBoolean.Value)
                        {
                            cmdString += " DEFAULT 1;";
                        }
                        else
                        {
                            cmdString += " DEFAULT 0;";
                        }
                        sqlCmd = GetCommand(cmdString, transaction);
                        sqlCmd.ExecuteNonQuery();

                    }
                    else if (atter.AttributeType == AFAttributeType.Integer && atter.IsAutoIncrement)//AutoIncrement cannot be added via alter statement
                    {
                        // Rebuild pattern: make a copy table with the extra INTEGER column, copy
                        // the rows across, number them by the copy's rowid, drop the original,
                        // then rename the copy.
                        var currentColumns = GetColumnNames(tableName);
                        // The translated ID name is compared without regard to case to pick out
                        // the key column among the table_info rows.
                        string defaultId = IxlaRia.GetTranslationString(AF_Lang_Constant.ID);
                        // The Guid suffix gives the copy a name that will not collide with an
                        // existing table.
                        var copyTableName = tableName + "_" + Guid.NewGuid().ToString();
                        string columnNames = "";
                        string cmdString = "CREATE TABLE [" + copyTableName + "] (";
                        for (int i = 0; i < currentColumns.Rows.Count; i++)
                        {
                            // Only name and type are copied from table_info, so defaults and
                            // NOT NULL on the old columns are lost. The ID column, matched by its
                            // translated name, keeps its TEXT primary key.
                            string colName = currentColumns.Rows[i]["name"].ToString();
                            cmdString += "[" + colName + "] " + (colName.Equals(defaultId, StringComparison.CurrentCultureIgnoreCase) ? "TEXT primary key" : currentColumns.Rows[i]["type"].ToString()) + ",";
                            columnNames += "[" + colName + "],";
                        }
                        // columnNames lists only the old columns; the new column is added to the
                        // CREATE statement after the loop.
                        columnNames = columnNames.TrimEnd(',');
                        // The new column is declared INTEGER here whatever atter.SQLiteType holds.
                        cmdString += "[" + atter.Name + "] " + SQLiteType.INTEGER + ");";
                        sqlCmd = GetCommand(cmdString, transaction);
                        sqlCmd.ExecuteNonQuery();

                        // The new column is left out of the column list and then set to the
                        // copy's rowid, so the rows are numbered from 1 in the order copied.
                        cmdString = "INSERT INTO [" + copyTableName + "] (" + columnNames + ") SELECT " + columnNames + " FROM [" + tableName + "];"
                            + "UPDATE [" + copyTableName + "] SET [" + atter.Name + "] = rowid;";
                        sqlCmd = GetCommand(cmdString, transaction);
                        sqlCmd.ExecuteNonQuery();

                        // The drop and the rename run inside the same transaction as the copy. If
                        // either fails, the rollback restores the original table and removes the
                        // copy.
                        cmdString = "DROP TABLE [" + tableName + "];";
                        sqlCmd = GetCommand(cmdString, transaction);
                        sqlCmd.ExecuteNonQuery();

                        cmdString = "ALTER TABLE [" + copyTableName + "] RENAME TO [" + tableName + "];";
                        sqlCmd = GetCommand(cmdString, transaction);
                        sqlCmd.ExecuteNonQuery();
                    }
                    else
                    {
                        // Plain ADD COLUMN with no default, so every existing row holds NULL in
                        // the new column.
                        string cmdString = "ALTER TABLE [" + tableName + "] ADD COLUMN [" + atter.Name + "] " + atter.SQLiteType + ";";
                        sqlCmd = GetCommand(cmdString, transaction);
                        sqlCmd.ExecuteNonQuery();
                    }
                    // Commit is reached only after every statement of the chosen path has
                    // succeeded.
                    transaction.Commit();
                }
                catch (SQLiteException sqlEx)
                {
                    transaction.Rollback();
                    throw new AFException(sqlEx);
                }
                finally
                {
                    sqlCmd.Dispose();
                }
            }
        }

        /// <summary>
        /// Rebuilds the table with the new column placed before the existing column at position
        /// index, counted from 0 in table_info order. With columns [ID, A, B], index 1 gives [ID,
        /// new, A, B] and index 3 gives [ID, A, B, new]. With an index outside 0..count the new
        /// column is never written, and the table is only rebuilt.
        /// </summary>
        internal void CreateColumnAt(string tableName, int index, AFAttribute attribute)
        {
            using (var transaction = Connection.BeginTransaction(IsolationLevel.Serializable))
            {
                SQLiteCommand sqlCmd = null;
                try
                {
                    var currentColumns = GetColumnNames(tableName);
                    var copyTableName = tableName + "_" + Guid.NewGuid().ToString();
                    string columnNames = "";
                    string defaultId = IxlaRia.GetTranslationString(AF_Lang_Constant.ID);
                    string cmdString = "CREATE TABLE [" + copyTableName + "] (";
                    for (int i = 0; i < currentColumns.Rows.Count; i++)
                    {
                        // The new column is written before column i, which moves the old column
                        // one place to the right.
                        if (i == index)
                        {
                            cmdString += "[" + attribute.Name + "] " + attribute.SQLiteType + ",";
                        }
                        string colName = currentColumns.Rows[i]["name"].ToString();
                        string colType = currentColumns.Rows[i]["type"].ToString();
                        // The ID column is declared TEXT primary key again. Every other column
                        // keeps only the type text that table_info reports.
                        if (colName.Equals(defaultId, StringComparison.CurrentCultureIgnoreCase))
                        {
                            cmdString += "[" + colName + "] TEXT primary key,";
                            columnNames += "[" + colName + "],";
                            continue;
                        }
                        cmdString += "[" + colName + "] " + colType + ",";
                        columnNames += "[" + colName + "],";
                    }
                    // index equal to the column count appends the new column after the last one.
                    if (index == currentColumns.Rows.Count)
                    {
                        cmdString += "[" + attribute.Name + "] " + attribute.SQLiteType + ",";
                    }
                    columnNames = columnNames.TrimEnd(',');
                    // Every column definition ends with a comma, so the last one is trimmed before
                    // the closing parenthesis.
                    cmdString = cmdString.TrimEnd(',') + ");";

                    sqlCmd = GetCommand(cmdString, transaction);
                    sqlCmd.ExecuteNonQuery();

                    // The new column is not in columnNames, so every copied row holds NULL there.
                    cmdString = "INSERT INTO [" + copyTableName + "] (" + columnNames + ") SELECT " + columnNames + " FROM [" + tableName + "];";
                    sqlCmd = GetCommand(cmdString, transaction);
                    sqlCmd.ExecuteNonQuery();

                    cmdString = "DROP TABLE [" + tableName + "];";
                    sqlCmd = GetCommand(cmdString, transaction);
                    sqlCmd.ExecuteNonQuery();

                    cmdString = "ALTER TABLE [" + copyTableName + "] RENAME TO [" + tableName + "];";
                    sqlCmd = GetCommand(cmdString, transaction);
                    sqlCmd.ExecuteNonQuery();

                    transaction.Commit();
                }
                catch (SQLiteException sEx)
                {
                    transaction.Rollback();
                    throw new AFException(sEx);
                }
                finally
                {
                    sqlCmd.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads the table of each data set the document lists, looking the table up by the set's
        /// Name. The outer dictionary is keyed by set.Id, the inner one by the Guid in each row's
        /// ID column, and the values are the loaded DataRows.
        /// </summary>
        internal Dictionary<Guid, Dictionary<Guid, DataRow>> GetSnapShot()
        {
            var cmd = new SQLiteCommand();
            DataTable dt = new DataTable();
            DataTable result = new DataTable();
            try
            {
                // Rows are looked up by the translated ID column name, so every data set table is
                // expected to have that column.
                string defaultId = IxlaRia.GetTranslationString(AF_Lang_Constant.ID);
                var snap = new Dictionary<Guid, Dictionary<Guid, DataRow>>();
                foreach (var set in IxlaRiaDoc.ListDataSets())
                {
                    var tableSnap = new Dictionary<Guid, DataRow>();
                    cmd = GetCommand("SELECT * FROM [" + set.Name + "];");
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    dt = new DataTable();
                    dt.Load(reader);
                    reader.Close();
                    result = new DataTable();

                    // Builds a second table with the same columns, the first one typed as string.
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        DataColumn dc = new DataColumn();
                        if (j == 0)
                        {
                            dc.DataType = Type.GetType("System.String");
                            dc.ColumnName = dt.Columns[j].ColumnName;
                        }
                        else
                        {
                            dc.DataType = dt.Columns[j].DataType;
                        }
                        dc.ColumnName = dt.Columns[j].ColumnName;
                        result.Columns.Add(dc);
                    }

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        var row = dt.Rows[i];
                        // ID text that is not a Guid throws FormatException. That type is not
                        // caught here and leaves unwrapped.
                        Guid key = Guid.Parse(row.Field<string>(defaultId));
                        result.Rows.Add(row.ItemArray);
                        // Two rows with the same ID make Add throw ArgumentException, which also
                        // leaves unwrapped.
                        tableSnap.Add(key, row);
                    }
                    // Two data sets sharing an Id would likewise make this Add throw.
                    snap.Add(set.Id, tableSnap);
                }
                return snap;
            }
            catch (SQLiteException sEx)
            {
                throw new AFException(sEx);
            }
            catch (AFException)
            {
                throw;
            }
            finally
            {
                cmd.Dispose();
                dt.Dispose();
                result.Dispose();
            }


        }

        /// <summary>
        /// Loads the whole table and looks up the row whose primary key equals id. When no row
        /// matches, Find returns null and that null is passed to ConvertRowtoDict.
        /// </summary>
        internal ArchivableDictionary ReturnArchive(string tableName, Guid id)
        {
            var cmd = new SQLiteCommand();
            DataTable dt = new DataTable();
            try
            {
                cmd = GetCommand("SELECT * FROM [" + tableName + "];");
                SQLiteDataReader reader = cmd.ExecuteReader();
                dt = new DataTable();
                dt.Load(reader);
                reader.Close();
                // Marks all loaded rows Unchanged before the lookup.
                dt.AcceptChanges();
                var row = dt.Rows.Find(id);

                return IxlaRiaUtilities.ConvertRowtoDict(row);
            }
            catch (SQLiteException sEx)
            {
                throw new AFException(sEx);
            }
            catch (AFException)
            {
                throw;
            }
            finally
            {
                cmd.Dispose();
                dt.Dispose();
            }
        }

        /// <summary>
        /// Loads every row and column of the table. The result is named after the SQL table, and
        /// AcceptChanges marks the rows Unchanged, so change tracking reflects only edits made
        /// after loading. Unlike the other overload, a SQLiteException leaves this method
        /// unwrapped.
        /// </summary>
        internal DataTable GetDataTable(string name)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            try
            {
                cmd = GetCommand("SELECT * FROM [" + name + "];");
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader != null)
                {
                    DataTable result = new DataTable();
                    result.Load(reader);
                    reader.Close();
                    // Naming the result after the SQL table lets callers tell which table it came
                    // from.
                    result.TableName = name;
                    result.AcceptChanges();
                    return result;
                }
                string msg = "SQLiteReader of table with name '" + name + "' is NULL.";
                throw new AFException(AFExceptionCode.Warning, msg);

            }
            catch (AFException)
            {
                throw;
            }
            catch (SQLiteException)
            {
                throw;
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Only SQLiteException is caught here, so the AFException raised for a null reader passes
        /// through unchanged.
        /// </summary>
        internal DataTable GetDataTable(string tableName, string columnName)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            try
            {
                // This overload selects the translated ID column together with the requested
                // column.
                cmd = GetCommand("SELECT " + "[" + IxlaRia.GetTranslationString(AF_Lang_Constant.ID) + "]," + "[" + columnName + "] FROM [" + tableName + "];");
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader != null)
                {
                    DataTable result = new DataTable();
                    result.Load(reader);
                    reader.Close();
                    result.TableName = tableName;
                    result.AcceptChanges();
                    return result;
                }
                string msg = "SQLiteReader of table with name '" + tableName + "' is NULL.";
                throw new AFException(AFExceptionCode.Warning, msg);
            }
            catch (SQLiteException sEx)
            {
                throw new AFException(sEx);
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Creates newTableName with the same column names and declared types as oldTableName,
        /// copies all rows, then reloads the new table through GetDataTable. Only the ID column's
        /// primary key is carried over, not other constraints or defaults. If newTableName already
        /// exists, CREATE fails and the error is rethrown as AFException.
        /// </summary>
        internal DataTable CopyTable(string oldTableName, string newTableName)
        {
            var columns = GetColumnNames(oldTableName);
            var cmd = new SQLiteCommand();
            try
            {
                string cmdString = "CREATE TABLE [" + newTableName + "] (";
                string columnNames = "";
                for (int i = 0; i < columns.Rows.Count; i++)
                {
                    // Here the ID column is found by the translated name in any case, and its
                    // name is written without brackets.
                    if (columns.Rows[i]["name"].ToString().Equals(IxlaRia.GetTranslationString(AF_Lang_Constant.ID), StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmdString += columns.Rows[i]["name"].ToString() + " TEXT primary key,";
                        columnNames += "[" + columns.Rows[i]["name"].ToString() + "],";
                    }
                    else
                    {
                        cmdString += "[" + columns.Rows[i]["name"].ToString() + "] " + columns.Rows[i]["type"].ToString() + ",";
                        columnNames += "[" + columns.Rows[i]["name"].ToString() + "],";
                    }
                }
                cmdString = cmdString.TrimEnd(',');
                cmdString += ");";
                columnNames = columnNames.TrimEnd(',');
                cmd = GetCommand(cmdString);
                cmd.ExecuteNonQuery();

                // The same column list is used on both sides, so values land in the columns of the
                // same name.
                cmdString = "INSERT INTO [" + newTableName + "] (" + columnNames + ") SELECT " + columnNames + " FROM [" + oldTableName + "];";
                cmd = GetCommand(cmdString);
                cmd.ExecuteNonQuery();

                // The returned DataTable is loaded from the new table after the copy, so it holds
                // the copied rows.
                return GetDataTable(newTableName);
            }
            catch (SQLiteException sEx)
            {
                throw new AFException(sEx);
            }
            finally
            {
                columns.Dispose();
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Renames a table. When the two names differ only in letter case (or are equal), it
        /// renames twice through a temporary name, so the case change takes effect.
        /// </summary>
        internal void AlterTableName(string oldName, string newName)
        {
            //if new is different to previous
            if (!(oldName.Equals(newName, StringComparison.CurrentCultureIgnoreCase)))
            {
                var cmd = new SQLiteCommand();
                try
                {
                    cmd = GetCommand("ALTER TABLE [" + oldName + "] RENAME TO [" + newName + "];");
                    cmd.ExecuteNonQuery();
                }
                catch (SQLiteException sqlEx)
                {
                    throw new AFException(sqlEx);
                }
                finally
                {
                    cmd.Dispose();
                }
            }
            else if (oldName.Equals(newName, StringComparison.CurrentCultureIgnoreCase))
            {
                var cmd = new SQLiteCommand();
                try
                {
                    // For example "Sets" becomes "Sets" followed by a Guid string, and then the
                    // target name.
                    var tmpName = oldName + Guid.NewGuid().ToString();
                    cmd = GetCommand("ALTER TABLE [" + oldName + "] RENAME TO [" + tmpName + "];");
                    cmd.ExecuteNonQuery();
                    cmd = GetCommand("ALTER TABLE [" + tmpName + "] RENAME TO [" + newName + "];"); cmd.ExecuteNonQuery();
                }
                catch (SQLiteException sqlEx)
                {
                    throw new AFException(sqlEx);
                }
                finally
                {
                    cmd.Dispose();
                }
            }

        }

        /// <summary>
        /// Copies the values of columnName from fromTable into the same column of toTable, row by
        /// row on matching ID; rows of toTable without a match get NULL.
        /// </summary>
        internal void MoveColumn(string fromTable, string toTable, string columnName)
        {
            // liColumns is filled from fromTable and disposed in the finally block.
            DataTable liColumns = new DataTable();
            try
            {
                liColumns = GetColumnNames(fromTable);
                ExecuteSQLStatement("UPDATE [" + toTable + "] SET [" + columnName + "]=(SELECT [" + columnName + "] FROM [" + fromTable + "] WHERE [" + fromTable + "].ID=[" + toTable + "].ID);");
            }
            catch
            {
                // Any failure, SQLite or not, is replaced by an AFException built with no
                // arguments.
                throw new AFException();
            }
            finally
            {
                liColumns.Dispose();
            }
        }

        /// <summary>
        /// A single RENAME COLUMN statement run in its own serializable transaction. A SQLite build
        /// without RENAME COLUMN raises a SQLiteException, which is rolled back and rethrown as
        /// AFException.
        /// </summary>
        internal void RenameAttributeColumn(string tableName, string oldName, string newName)
        {
            using (var transaction = Connection.BeginTransaction(IsolationLevel.Serializable))
            {
                var cmd = new SQLiteCommand();
                try
                {
                    string cmdString = "ALTER TABLE [" + tableName + "] RENAME COLUMN [" + oldName + "] TO [" + newName + "];";
                    cmd = GetCommand(cmdString, transaction);
                    cmd.ExecuteNonQuery();
                    transaction.Commit();

                }
                catch (AFException)
                {
                    transaction.Rollback();
                    throw;
                }
                catch (SQLiteException sqlEx)
                {
                    transaction.Rollback();
                    throw new AFException(sqlEx);
                }
                finally
                {
                    cmd.Dispose();
                }
            }
        }

        internal DataTable GetColumnNames(string tableName)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            DataTable ds = new DataTable();
            SQLiteDataAdapter adapter = new SQLiteDataAdapter();
            try
            {
                cmd = GetCommand("PRAGMA table_info([" + tableName + "]);");
                adapter = new SQLiteDataAdapter(cmd);
                adapter.Fill(ds);
                return ds;
            }

            catch (SQLiteException sqlEx)
            {
                throw new AFException(sqlEx);
            }
            catch (InvalidOperationException iOpEx)
            {
                throw new AFException(iOpEx);
            }
            finally
            {
                cmd.Dispose();
                ds.Dispose();
                adapter.Dispose();
            }


        }

        /// <summary>
        /// Removes the table together with its rows. A missing table makes SQLite fail, and the
        /// error is rethrown as AFException.
        /// </summary>
        internal void DropTable(string tableName)
        {
            var cmd = new SQLiteCommand();
            try
            {
                cmd = GetCommand("DROP TABLE [" + tableName + "];");
                cmd.ExecuteNonQuery();
            }
            catch (SQLiteException sqlEx)
            {
                throw new AFException(sqlEx);
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Deletes every row but keeps the table and its columns.
        /// </summary>
        internal void DeleteTableContent(string tableName)
        {
            var cmd = new SQLiteCommand();
            try
            {
                cmd = GetCommand("DELETE FROM [" + tableName + "];");
                cmd.ExecuteNonQuery();
            }
            catch (SQLiteException sqlEx)
            {
                throw new AFException(sqlEx);
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Non-key columns are dropped with one DROP COLUMN statement; otherwise the whole rebuild
        /// runs as one multi-statement command in the transaction. A name that matches no column
        /// leaves isKey false, and SQLite rejects the DROP, which is rethrown as AFException.
        /// </summary>
        internal void DropColumn(string tableName, string columnName)
        {
            using (var transaction = Connection.BeginTransaction(IsolationLevel.Serializable))
            {
                SQLiteCommand cmd = null;
                try
                {
                    // DROP COLUMN needs SQLite support for it. It fails on a primary key or an
                    // indexed column, so a key column is dropped by rebuilding the table without
                    // it as CreateColumn does, the ID column keeping its key.
                    string cmdString = "ALTER TABLE [" + tableName + "] DROP COLUMN [" + columnName + "];";
                    var currentColumns = GetColumnNames(tableName);
                    string defaultId = IxlaRia.GetTranslationString(AF_Lang_Constant.ID);
                    string columns = "";
                    string columnNames = "";
                    bool isKey = false;
                    foreach (DataRow column in currentColumns.Rows)
                    {
                        string colName = column["name"].ToString();
                        // The dropped column is matched by exact, case-sensitive name and left out
                        // of both lists.
                        if (colName == columnName)
                        {
                            // pk is 0 for a column outside the primary key, and its 1-based
                            // position in the key otherwise.
                            isKey = Convert.ToInt64(column["pk"]) > 0;
                            continue;
                        }
                        columns += "[" + colName + "] " + (colName.Equals(defaultId, StringComparison.CurrentCultureIgnoreCase) ? "TEXT primary key" : column["type"].ToString()) + ",";
                        columnNames += "[" + colName + "],";
                    }
                    columnNames = columnNames.TrimEnd(',');
                    if (isKey)
                    {
                        var copyTableName = tableName + "_" + Guid.NewGuid().ToString();
                        cmdString = "CREATE TABLE [" + copyTableName + "] (" + columns.TrimEnd(',') + ");"
                            + "INSERT INTO [" + copyTableName + "] (" + columnNames + ") SELECT " + columnNames + " FROM [" + tableName + "];"
                            + "DROP TABLE [" + tableName + "];"
                            + "ALTER TABLE [" + copyTableName + "] RENAME TO [" + tableName + "];";
                    }
                    cmd = GetCommand(cmdString, transaction);
                    cmd.ExecuteNonQuery();
                    transaction.Commit();
                }
                catch (ArgumentException argEx)
                {
                    throw new AFException(argEx);
                }
                catch (FormatException formatEx)
                {
                    throw new AFException(formatEx);
                }
                catch (InvalidCastException ICEx)
                {
                    throw new AFException(ICEx);
                }
                catch (InvalidOperationException iOpEx)
                {
                    throw new AFException(iOpEx);
                }
                catch (SQLiteException sqlEx)
                {
                    transaction.Rollback();
                    throw new AFException(sqlEx);
                }
                finally
                {
                    cmd.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs each statement, with its parameters when Item2 is not null, in one serializable
        /// transaction. Commit comes only after the last statement. On a SQLiteException control
        /// leaves the using block before Commit, so none of the statements are committed.
        /// </summary>
        internal void Insert(List<Tuple<string, SQLiteParameter[]>> statements)
        {

            try
            {
                using (var transaction = Connection.BeginTransaction(IsolationLevel.Serializable))
                {


                    foreach (var item in statements)
                    {
                        // Each command is disposed right after it runs; the transaction stays open
                        // for the next statement.
                        using (var cmd = GetCommand(item.Item1, transaction))
                        {
                            if (item.Item2 != null)
                            {
                                cmd.Parameters.AddRange(item.Item2);
                            }
                            cmd.ExecuteNonQuery();
                        }

                    }
                    transaction.Commit();
                }
            }
            catch (SQLiteException sqlEx)
            {
                throw new AFException(sqlEx);
            }
        }

        /// <summary>
        /// An empty list returns false without opening a transaction. Otherwise the result is true
        /// after all statements commit. On failure it rolls back and throws, and it never returns
        /// false in that case.
        /// </summary>
        internal bool DoNonQueryTransaction(List<string> sqlStatements)
        {

            if (sqlStatements.Count > 0)
            {
                using (var transaction = Connection.BeginTransaction(IsolationLevel.Serializable))
                {
                    try
                    {
                        foreach (var item in sqlStatements)
                        {
                            using (var cmd = GetCommand(item, transaction))
                            {
                                cmd.ExecuteNonQuery();
                            }
                        }
                        transaction.Commit();
                        return true;
                    }
                    catch (SQLiteException sqlEx)
                    {
                        transaction.Rollback();
                        throw new AFException(sqlEx);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the affected-row count reported by ExecuteNonQuery for the statement.
        /// </summary>
        internal int ExecuteSQLStatement(string sql)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            try
            {
                cmd = GetCommand(sql);
                return cmd.ExecuteNonQuery();
            }
            catch (SQLiteException sqlEx)
            {
                throw new AFException(sqlEx);
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Runs any query and loads the result. Column names and types come from the reader's
        /// schema, and the reader is closed by the using block before the command is disposed.
        /// </summary>
        internal DataTable DataTableFromQuery(string sql)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            try
            {
                cmd = GetCommand(sql);
                using (SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.Default))
                {
                    DataTable dt = new DataTable();
                    dt.Load(reader);
                    return dt;
                }
            }
            catch (SQLiteException sqlEx)
            {
                throw new AFException(sqlEx);
            }
            finally
            {
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Commands bind to whatever Connection holds when they are built, so commands made after
        /// Flush use the new database.
        /// </summary>
        SQLiteCommand GetCommand(string statement)
        {
            return new SQLiteCommand(statement, Connection);
        }

        /// <summary>
        /// Commands run inside an open transaction must be given that transaction, which is why
        /// every transactional method builds its commands through this overload.
        /// </summary>
        SQLiteCommand GetCommand(string statement, SQLiteTransaction transaction)
        {
            return new SQLiteCommand(statement, Connection, transaction);
        }

        /// <summary>
        /// Closes the connection but does not reset the static instance, so Instance keeps
        /// returning this object.
        /// </summary>
        public void Dispose()
        {
            Connection.Close();
        }
    }
}
