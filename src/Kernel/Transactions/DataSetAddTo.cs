/*
 * Adds model objects and groups to one dataset as an undoable transaction. Execute looks up the
 * dataset by name and passes the shared event args to MakeAdd. MakeAdd gives each component a
 * record in its user data, registers it with the dataset and runs the INSERT statements together
 * in one dataset transaction. UnExecute hands the same args to DataSetRemoveFrom.Remove. MakeAdd
 * is static and is also called by the copy-to transaction. It rewrites RecordPairs and Ids on the
 * args, so undo and listeners see only the components this add actually accepted.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.IxlaRiaObjects;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;

namespace IxlaRia.Kernel.Transactions
{
    internal class DataSetAddTo : AbstractAFTransaction
    {
        internal DataSetAddTo(AFDataSetMap dataSetMap, AFTransactionEventArgs transArgs, RhinoDoc doc) : base(dataSetMap, transArgs, doc) { }

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // MakeAdd reads the set's settings, attributes and name throughout, so the dataset
                // must be on the args before it is called.
                TransArgs.DataSet = DataSetMap.GetDataSet(TransArgs.DataSetName);
                MakeAdd(ref TransArgs);
                return TransArgs;
            }
            catch(AFException) { throw; }
        }

        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                // Undo removes whatever RecordPairs holds, and MakeAdd has already narrowed that
                // to the components this add accepted.
                DataSetRemoveFrom.Remove(DataSetMap, ref TransArgs);
                return TransArgs;
            }
            catch(AFException) { throw; }
        }

        /// <summary>
        /// The args are passed by ref because RecordPairs and Ids are replaced on them, and the
        /// caller and undo read them afterwards.
        /// </summary>
        internal static void MakeAdd(ref AFTransactionEventArgs transArgs)
        {
            string id_cn = IxlaRia.GetTranslationString(AF_Lang_Constant.ID);
            string parent_cn = IxlaRia.GetTranslationString(AF_Lang_Constant.PARENT);
            AFRecord recordToAdd = new AFRecord();
            try
            {
                List<string> cSQLCommands = new List<string>();
                Dictionary<ModelComponent, AFRecord> correctedRecordPairs = new Dictionary<ModelComponent, AFRecord>();
                foreach(KeyValuePair<ModelComponent, AFRecord> keyValPair in transArgs.RecordPairs)
                {
                    if(keyValPair.Key is RhinoObject rhinoObject)
                    {
                        if(rhinoObject.Attributes.UserData.Find(typeof(AFRecord)) is AFRecord tempRecordInfo)
                        {//Sharing a record could cause less attributes to get dataset.Name than expected... Fix by checking userdata first and setting recordToAdd to the old one
                            recordToAdd = tempRecordInfo;
                            recordToAdd.State = RecordState.Current;
                        }
                        else
                        {
                            recordToAdd = new AFRecord
                            {
                                ComponentId = keyValPair.Key.Id
                            };
                            if(!rhinoObject.Attributes.UserData.Add(recordToAdd))
                            { throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.IxlaRiaRecordCouldNotBeAddedToRhinoObject, keyValPair.Key.Id.ToString())); }
                        }
                        // When the set keeps user strings, each of its attributes gets a key built
                        // from the set name and that attribute, written with the text "<null>".
                        if(transArgs.DataSet.Settings.HasUserStrings)
                        {
                            foreach(string attributeName in transArgs.DataSet.GetAttributeNames())
                            { rhinoObject.Attributes.SetUserString(transArgs.DataSet.Name.GetUserStringKey(attributeName), "<null>"); }
                        }
                    }
                    else if(keyValPair.Key is Group rhinoGroup)
                    {
                        // Groups follow the same rule as Rhino objects: a record already in the
                        // group's user data is reused and marked Current, so every set it belongs
                        // to shares it.
                        if(rhinoGroup.UserData.Find(typeof(AFRecord)) is AFRecord tempRecordInfo)
                        {
                            recordToAdd = tempRecordInfo;
                            recordToAdd.State = RecordState.Current;
                        }
                        else
                        {
                            recordToAdd = new AFRecord
                            {
                                ComponentId = keyValPair.Key.Id
                            };
                            if(!rhinoGroup.UserData.Add(recordToAdd))
                            { throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.IxlaRiaRecordCouldNotBeAddedToRhinoObject, keyValPair.Key.Id.ToString())); }
                        }
                        if(transArgs.DataSet.Settings.HasUserStrings)
                        {
                            foreach(string attributeName in transArgs.DataSet.GetAttributeNames())
                            { rhinoGroup.SetUserString(transArgs.DataSet.Name.GetUserStringKey(attributeName), "<null>"); }
                        }
                    }
                    // Only newly accepted objects are kept and get an INSERT; an object the
                    // dataset already holds is neither counted nor taken out again by undo.
                    if(transArgs.DataSet.AFObjectTryAdd(keyValPair.Key, recordToAdd, out AFObject vertices))
                    {
                        correctedRecordPairs.Add(keyValPair.Key, recordToAdd);
                        IxlaRia.IxlaRiaDoc.ModelComponents.ObjectTryAdd(vertices);
                        // The row receives only the id column. The id is written into the
                        // statement as quoted text, and the other columns keep their defaults
                        // apart from the sequential update that follows.
                        string tempSqlCommand = $"INSERT INTO [{transArgs.DataSet.Name}] ([{id_cn}]) VALUES ('{keyValPair.Key.Id}')";
                        cSQLCommands.Add(tempSqlCommand);
                        // A sequential attribute numbers the new row on from the set's highest number.
                        foreach(AFAttribute sequential in transArgs.DataSet.AttributeData.AttributeStore.Values.Where(a => a.IsAutoIncrement))
                        { cSQLCommands.Add($"UPDATE [{transArgs.DataSet.Name}] SET [{sequential.Name}] = (SELECT IFNULL(MAX([{sequential.Name}]), 0) + 1 FROM [{transArgs.DataSet.Name}]) WHERE rowid = last_insert_rowid()"); }
                    } 
                }//END FOREACH
                // Replacing RecordPairs drops the components the set already held. For example,
                // three pairs with one already present leave two pairs, two INSERTs plus their
                // sequential updates, and two Ids.
                transArgs.RecordPairs = correctedRecordPairs;
                // All statements run in a single Transaction call after the loop, so the in-memory
                // adds above are done before any SQL reaches the table.
                transArgs.DataSet.Transaction(cSQLCommands);
                
                // Geometric attributes are refreshed only for the newly accepted components, and
                // only after their rows exist.
                if(transArgs.DataSet.ContainsAttributeType(AFAttributeType.ObjectProperty))
                { transArgs.DataSet.UpdateGeometricAttributes(correctedRecordPairs.Keys.ToList()); }
                // Ids come from the records' own Id values, not from the component ids.
                transArgs.Ids = correctedRecordPairs.Select(t => t.Value.Id).ToList();
            }
            catch(AFException) { throw; }
            catch(Exception e) { throw new AFException(e); }
            finally
            { 
                recordToAdd.Dispose();
            }
        }//END MakeAdd
    }
}
