/*
 * Registers the datasets carried by a loaded file and writes their tables and rows to the SQLite
 * store. Execute wraps the result of Do in event arguments of type SchemaLoad. Do first decodes
 * each incoming set's schema, builds a CREATE TABLE statement and collects the document objects
 * that carry an AFRecord. It then creates and maps a dataset only for names the document lacks,
 * registers that dataset's objects and queues one insert per accepted record. All table statements
 * run before the queued inserts, and only the newly created datasets are returned.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Rhino;
using Rhino.DocObjects;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.IO;
using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.IxlaRiaObjects;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Utilities;
using System.Xml.Schema;
using IxlaRia.Lang.Enum;
using static IxlaRia.IxlaRia;

namespace IxlaRia.Kernel.Transactions
{
  internal class IxlaRiaOnEndOpen
  {
    /// <summary>
    /// Exceptions already of type AFException pass through unchanged; any other exception is
    /// wrapped in one.
    /// </summary>
    internal static AFTransactionEventArgs Execute(List<WriteDataSet> onLoad)
    {
      try
      {
        AFTransactionEventArgs args = new AFTransactionEventArgs()
        {
          EventType = AFDataEventType.SchemaLoad,
          DataSets = Do(onLoad)
        };
        return args;
      }
      catch (AFException) { throw; }
      catch (Exception e) { throw new AFException(e); }
    }

    internal static List<AFDataSet> Do(List<WriteDataSet> onLoad)
    {
      try
      {
        List<AFDataSet> newDataSets = new List<AFDataSet>();
        var dictAtrStore = new Dictionary<string, Dictionary<string, AFAttribute>>();
        var listSqliteCmds = new List<string>();
        var listInsertParams = new List<Tuple<string, SQLiteParameter[]>>();
        var dictWriteDataSets = new Dictionary<WriteDataSet, Dictionary<RhinoObject, AFRecord>>();

        #region Get data from the transaction object and separate the object's singlefile and RecordPairs
        foreach (var writeDataSet in onLoad)
        {
          //Set the datasets column names for Sqlite
          String sqliteCreateStatement = "CREATE TABLE [" + writeDataSet.Name.Replace("]", "]]") + "] " + "([ID] TEXT primary key," ;
          var tempAtrStore = new Dictionary<string, AFAttribute>();
          foreach (var atr in IxlaRiaUtilities.ConvertByteArrayToType<Dictionary<string, AFAttribute>>(writeDataSet.Schema))
          {
            // CATEGORY columns are stored as TEXT, and every other type uses its enum name as the
            // column type; a name such as A]B is written as [A]]B] so the bracket cannot end the
            // identifier.
            if (atr.Value.SQLiteType == SQLiteType.CATEGORY)
            {
              sqliteCreateStatement += "[" + atr.Key.Replace("]", "]]") + "] " + "TEXT" + ",";
            }
            else
              sqliteCreateStatement += "[" + atr.Key.Replace("]", "]]") + "] " + atr.Value.SQLiteType.ToString() + ",";
            tempAtrStore.Add(atr.Key, atr.Value);
          }
          // The trailing comma is dropped before the statement is closed; with an empty schema the
          // result is CREATE TABLE [X] ([ID] TEXT primary key);.
          sqliteCreateStatement = sqliteCreateStatement.TrimEnd(',') + ");";
          if (!IxlaRiaDoc.ContainsDataSet(writeDataSet.Name)) listSqliteCmds.Add(sqliteCreateStatement);
          // Two incoming sets with the same name make this Add throw an ArgumentException, which
          // Execute wraps in an AFException.
          dictAtrStore.Add(writeDataSet.Name, tempAtrStore);

          var tempDict = new Dictionary<RhinoObject, AFRecord>();
          foreach (var id in writeDataSet.ComponentIds)
          {
            // FindId returns null for an id no longer in the document; such ids are skipped.
            RhinoObject rhObj = IxlaRiaDoc.RhinoDocument.Objects.FindId(id);
            if (rhObj == null) continue;
            AFRecord record = rhObj.Attributes.UserData.Find(typeof(AFRecord)) as AFRecord;

            if (record != null)
            {
              // The record's component id is overwritten with the id of the object it was found
              // on.
              record.ComponentId = rhObj.Id;
              tempDict.Add(rhObj, record);
            }
          }
          dictWriteDataSets.Add(writeDataSet, tempDict);
        }
        #endregion

        #region Create datasets from transaction object and build sqlite commands
        foreach (var set in dictWriteDataSets)
        {
          AFDataSet aFDataSet;
          // A set whose name already exists in the document gets no table and no records, and it
          // is not returned.
          if (!IxlaRiaDoc.ContainsDataSet(set.Key.Name))
          {
            //If Id is defined add it
            if (set.Key.Id != Guid.Empty)
            {
              aFDataSet = new AFDataSet(set.Key.Name, set.Key.Id, false, false);
            }
            else
            {
              aFDataSet = new AFDataSet(set.Key.Name, false);
            }

            aFDataSet.IsImport = true;
            aFDataSet.Settings = set.Key.Settings;

            #region Add the schema of the dataset
            // The dataset is added to the map before its records, and its attribute store is taken
            // from the schema decoded in the first pass.
            IxlaRiaDoc.AddDataSetToMap(aFDataSet);
            newDataSets.Add(aFDataSet);
            aFDataSet.AttributeData.AttributeStore = dictAtrStore[aFDataSet.Name];
            #endregion

            #region Prepare sqlite commands
            // The row counter starts at zero for each dataset and is passed by reference, so
            // SQL.FromRecord sees the value left by the previous record.
            long rid = 0;
            foreach (var rec in set.Value)
            {

              aFDataSet.TestForExists(rec.Key.Id);
              AFObject aFObject;
              // Only records the dataset accepts are registered with the model components and
              // queued for insert.
              if (aFDataSet.AFObjectTryAdd(rec.Key, rec.Value, out aFObject))
              {
                IxlaRiaDoc.ModelComponents.ObjectTryAdd(aFObject);

                //Instead of individual inserts create a transaction with multiple inserts
                listInsertParams.Add(SQL.FromRecord(aFDataSet, rec.Value, ref rid));
              }
            }
            #endregion
          }
          else
          {
            aFDataSet = IxlaRiaDoc.GetDataSet(set.Key.Name);
          }
        }
        #endregion

        #region Create database transactions for a new file. I.E. the data is new as well as the datasets
        // Tables are created before the inserts run, since the queued rows target the tables
        // created here.
        AFDataConnection.Instance.DoNonQueryTransaction(listSqliteCmds);
        AFDataConnection.Instance.Insert(listInsertParams);
        #endregion

        return newDataSets;
      }
      catch (AFException) { throw; }
      catch (ArgumentNullException) { throw; }
      catch (FormatException) { throw; }
    }
  }
}
