/*
 * Copies or moves objects between datasets as an undoable transaction, and can also rebuild
 * datasets and rows from the records that objects carry. When the args name a target set, Execute
 * adds the objects there through DataSetAddTo.MakeAdd. For a move it first removes them from their
 * current sets and keeps that removal in the move field. Without a target name, the static CopyTo
 * restores each set listed in DataSets or Ids, registering any set the map lacks, and then inserts
 * one row per qualifying component. UnExecute removes what was added and, after a move, puts the
 * removed records back. CopyTo saves each set's prior table in OldData and lists the sets that
 * already existed in DataSetsToUpdate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.IxlaRiaObjects;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;

namespace IxlaRia.Kernel.Transactions
{
    internal class DataSetCopyTo : AbstractAFTransaction
    {
        internal DataSetCopyTo(AFDataSetMap dataSetMap, AFTransactionEventArgs transArgs, RhinoDoc doc) : base(dataSetMap, transArgs, doc) { }

        /// <summary>The removal a move made from the objects' sets, which undo puts back.</summary>
        private AFTransactionEventArgs move;

        internal override AFTransactionEventArgs Execute()
        { 
            try
            {
                // AF_DataSetCopyTo names its target set and leaves the records to the objects: they
                // are added to that set, and a move (IsCopy false) first takes them out of their sets.
                if(TransArgs.DataSetName != null)
                {
                    if(!TransArgs.IsCopy)
                    {
                        // Only Rhino objects that already carry a record in their attributes' user
                        // data are taken into the removal. Groups and objects without a record
                        // stay in their sets. The removal args are kept so that UnExecute can add
                        // them back.
                        move = new AFTransactionEventArgs { EventType = AFDataEventType.TransactionDataSetRemoveFrom, RecordPairs = TransArgs.RecordPairs.Keys.OfType<RhinoObject>().Where(o => o.Attributes.UserData.Find(typeof(AFRecord)) != null).ToDictionary(o => (ModelComponent)o, o => (AFRecord)o.Attributes.UserData.Find(typeof(AFRecord))) };
                        DataSetRemoveFrom.Remove(DataSetMap, ref move);
                    }
                    TransArgs.DataSet = DataSetMap.GetDataSet(TransArgs.DataSetName);
                    DataSetAddTo.MakeAdd(ref TransArgs);
                    return TransArgs;
                }
                // Without a target name, the sets to fill come from DataSets and Ids on the args,
                // and the records in RecordPairs decide which components go into each set.
                CopyTo(DataSetMap, ref TransArgs);
                return TransArgs;
            }
            catch(AFException) { throw; }
        }

        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                // The added memberships are removed first; the original ones from a move are
                // restored only afterwards.
                DataSetRemoveFrom.Remove(DataSetMap, ref TransArgs);
                if(move != null)
                { DataSetRemoveFrom.Add(ref move); }
                return TransArgs;
            }
            catch(AFException) { throw; }
        }

        /// <summary>
        /// Copies objects to destination dataset, records must all exist within same dataset
        /// </summary>
        internal static void CopyTo(AFDataSetMap map, ref AFTransactionEventArgs transArgs)
        {
            // The table is created before the try so the finally block can dispose whichever table
            // was loaded last, even when an exception comes first.
            DataTable dt = new DataTable();
            try
            {
                // The sets to fill are the ids of DataSets plus Ids. Duplicates are removed by the
                // Distinct in the loop below, so each set is handled once.
                List<Guid> setIdsToPopulate = new List<Guid>();
                Dictionary<AFDataSet, Dictionary<ModelComponent, AFRecord>> correctedRecordPairs = new Dictionary<AFDataSet, Dictionary<ModelComponent, AFRecord>>();
                if(transArgs.DataSets != null)
                { setIdsToPopulate = transArgs.DataSets.Select(d => d.Id).ToList(); }
                if(transArgs.Ids != null)
                { setIdsToPopulate.AddRange(transArgs.Ids); }
                
                transArgs.DataSetsToUpdate = new List<AFDataSet>();
                Dictionary<Guid, DataTable> oldData = new Dictionary<Guid, DataTable>();
                // reSets turns true only when a missing set is searched for while DataSets is
                // null. After that, later missing sets are also looked up through the records,
                // even once DataSets has been created below.
                bool reSets = false;
                foreach(Guid setId in setIdsToPopulate.Distinct().ToList())
                {
                    AFDataSet resultSet = null;
                    // A set the map lacks is rebuilt from a definition: taken from DataSets, or
                    // else from the first record whose DataSets keys hold the id. If neither
                    // yields one, an exception names the id.
                    if(!map.Contains(setId))
                    {
                        if(transArgs.DataSets != null && !reSets)
                        { resultSet = transArgs.DataSets.FirstOrDefault(d => d.Id == setId); }
                        else
                        {
                            reSets = true;
                            foreach(AFRecord rec in transArgs.RecordPairs.Values)
                            {
                                if(rec.DataSets.Keys.Any(d => d.Id == setId))
                                { resultSet = rec.DataSets.FirstOrDefault(d => d.Key.Id == setId).Key; break; }
                            }
                        }

                        if(resultSet != null)
                        {
                            // A newly added set stores null as its old data, since it had no table
                            // before.
                            oldData.Add(resultSet.Id, null);
                            // The set gets a fresh AFTable built from its name and existing
                            // attribute store, with IsRedo passed on.
                            resultSet.AttributeData = new AFTable(resultSet.Name, resultSet.AttributeData.AttributeStore, transArgs.IsRedo);
                            if(resultSet.ContainsAttributeType(AFAttributeType.Category))
                            {
                                foreach(AFAttribute a in resultSet.AttributeData.AttributeStore.Values.Where(a => a.AttributeType == AFAttributeType.Category))
                                {
                                    // A category attribute's id resolves to the same id if the
                                    // document has it, or else to the id of the master category it
                                    // was merged into. Otherwise it stays a new random Guid that
                                    // matches no category, so the set is not linked. For example,
                                    // a category id that is absent but was merged into M resolves
                                    // to M.
                                    Guid resultId = Guid.NewGuid();
                                    if(IxlaRia.IxlaRiaDoc.ContainsCategory(a.CategoryId))
                                    { resultId = a.CategoryId; }
                                    else if(IxlaRia.IxlaRiaDoc.TryGetCategoryIdByMergeId(a.CategoryId, out Guid masterCatId))
                                    { resultId = masterCatId; }

                                    if(IxlaRia.IxlaRiaDoc.ContainsCategory(resultId))
                                    {
                                        AFCategory mergedCategory = IxlaRia.IxlaRiaDoc.GetCategory(resultId);
                                        // The set is recorded as a creator only when the category
                                        // keeps a CreatedByDataSet list.
                                        if(mergedCategory.CreatedByDataSet != null && !mergedCategory.CreatedByDataSet.Contains(resultSet.Id))
                                        { mergedCategory.CreatedByDataSet.Add(resultSet.Id); }

                                        // If the category already maps this set, its mapper entry
                                        // is reset to 0 rather than added again.
                                        if(!mergedCategory.DataSetMapper.ContainsKey(resultSet.Id))
                                        { mergedCategory.AddDataSet(resultSet); }
                                        else
                                        { mergedCategory.DataSetMapper[resultSet.Id] = 0; }
                                    }
                                }
                            }

                            // The set is registered in the map and added to DataSets unless an
                            // entry with its id is already there.
                            map.AddDataSet(resultSet);
                            if(transArgs.DataSets == null)
                            { transArgs.DataSets = new List<AFDataSet> { resultSet }; }
                            else if(!transArgs.DataSets.Any(d => d.Id == setId))
                            { transArgs.DataSets.Add(resultSet); }
                        }
                        else
                        { throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.DataSetDoesNotExist, setId.ToString())); }
                    }
                    else
                    {
                        // For a set the map already has, its current table is snapshotted into
                        // oldData before anything changes, and the set is listed for update.
                        resultSet = map.GetDataSet(setId);
                        oldData.Add(resultSet.Id, resultSet.GetDataTable());
                        transArgs.DataSetsToUpdate.Add(resultSet);
                        if(transArgs.DataSets != null && transArgs.DataSets.Any(d => d.Id == setId))
                        {
                            AFDataSet ssetCompare = transArgs.DataSets.FirstOrDefault(d => d.Id == setId);
                            // When the passed definition differs, attributes it has that the map's
                            // set lacks are added. Existing attributes are neither removed nor
                            // changed. SequenceEqual compares in order, so the same attributes in
                            // another order also take this path but add nothing.
                            if(!resultSet.AttributeData.AttributeStore.SequenceEqual(ssetCompare.AttributeData.AttributeStore))
                            { 
                                List<AFAttribute> missingAttributes = ssetCompare.AttributeData.AttributeStore.Values.Except(resultSet.AttributeData.AttributeStore.Values).ToList();
                                foreach(AFAttribute attribute in missingAttributes)
                                { resultSet.AttributeAdd(attribute); }
                            }
                        }
                        else if(resultSet.RollBackAttributes != null)
                        {
                            string id_cn = IxlaRia.GetTranslationString(AF_Lang_Constant.ID);
                            foreach(AFRecord record in transArgs.RecordPairs.Values)
                            {
                                if(record.SerializedRecordData is ArchivableDictionary data && data.ContainsKey(resultSet.Name))
                                {
                                    foreach(ArchivableDictionary recordDict in (object[])data.Values)//this is rolling back the attribute columns
                                    {
                                        foreach(string columnName in recordDict.Keys)
                                        {
                                            if(!columnName.Equals(id_cn) && resultSet.RollBackAttributes.Any(a => a.Key == columnName))
                                            {
                                                if(!resultSet.ContainsAttribute(columnName))
                                                { resultSet.AttributeAdd(resultSet.RollBackAttributes[columnName]); }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // A component is copied into this set only when the set has no row for its id
                    // yet and its record lists the set's id. Sets left with no such components get
                    // no inserts.
                    Dictionary<ModelComponent, AFRecord> filteredMCPair = new Dictionary<ModelComponent, AFRecord>();
                    foreach(KeyValuePair<ModelComponent, AFRecord> keyValPair in transArgs.RecordPairs)
                    {
                        if(!resultSet.TestForExists(keyValPair.Key.Id) && keyValPair.Value.ListDataSetIDs().Contains(resultSet.Id))
                        { filteredMCPair.Add(keyValPair.Key, keyValPair.Value); }
                    }
                    if(filteredMCPair.Count > 0)
                    { correctedRecordPairs.Add(resultSet, filteredMCPair); }
                }


                transArgs.OldData = oldData;
                foreach(KeyValuePair<AFDataSet, Dictionary<ModelComponent, AFRecord>> keyValPair in correctedRecordPairs)
                {
                    List<AFAttribute> setOfAttributes = keyValPair.Key.AttributeData.AttributeStore.Values.ToList();
                    List<Guid> ids = new List<Guid>();
                    List<Tuple<string, SQLiteParameter[]>> cSQLCommands = new List<Tuple<string, SQLiteParameter[]>>();
                    dt = keyValPair.Key.GetDataTable();
                    // maxAutoValue holds the largest value of the first sequential column, with
                    // empty cells counted as 0. For example, the values 3, empty and 7 give 7. It
                    // is passed by ref to the SQL builders, which share it across all rows of this
                    // set.
                    long maxAutoValue = 0;
                    if(setOfAttributes.Any(a => a.IsAutoIncrement))
                    {//Get largest AutoValue so that any following models just add by 1
                        AFAttribute autoIncrementAttribute = setOfAttributes.FirstOrDefault(a => a.IsAutoIncrement);
                        foreach(DataRow row in dt.Rows)
                        {
                            object autoCell = row[autoIncrementAttribute.Name];
                            long autoVal = autoCell == DBNull.Value ? 0 : Convert.ToInt64(autoCell);//Convert works better than cast; empty cells count as numeric value 0
                            if(autoVal > maxAutoValue)
                            { maxAutoValue = autoVal; }
                        }
                    }
                    
                    for(int mcIndex = 0; mcIndex < keyValPair.Value.Count; mcIndex++)
                    {
                        ModelComponent component = keyValPair.Value.Keys.ElementAt(mcIndex);
                        AFRecord mappedRecord = keyValPair.Value[component];

                        // The record must be attached to the object's or group's user data; if
                        // attaching fails, an exception names the component id.
                        if(component is RhinoObject rObject && !rObject.Attributes.UserData.Add(mappedRecord))//this is gets lost when pasting models in some instances
                        { throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.IxlaRiaRecordCouldNotBeAddedToRhinoObject, component.Id.ToString())); }
                        
                        if(component is Group rGroup && !rGroup.UserData.Add(mappedRecord))//Added for Special Groups to Work
                        { throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.IxlaRiaRecordCouldNotBeAddedToRhinoObject, component.Id.ToString())); }

                        // Whatever state the record had is back on it before its SQL is built
                        // below.
                        RecordState mappedRecordState = mappedRecord.State;//added so vertices are not getting added to add list
                        mappedRecord.State = RecordState.Copy;

                        if(keyValPair.Key.AFObjectTryAdd(component, mappedRecord, out AFObject vertices))
                        { IxlaRia.IxlaRiaDoc.ModelComponents.ObjectTryAdd(vertices); }
                        
                        ids.Add(component.Id);

                        mappedRecord.State = mappedRecordState;//reset to proper state
                        // The first column is the primary key, so Find looks up the row by the
                        // record's OldObjectId. If that row still exists, the new row copies its
                        // values under the new component id; otherwise the row is built from the
                        // record.
                        dt.PrimaryKey = new[] { dt.Columns[0] };
                        DataRow oldRecRow = dt.Rows.Find(new object[] { mappedRecord.OldObjectId.ToString() });
                        if(oldRecRow != null)
                        { cSQLCommands.Add(SQL.FromDataRow(component.Id, oldRecRow, setOfAttributes, ref maxAutoValue)); }
                        else
                        { cSQLCommands.Add(SQL.FromRecord(keyValPair.Key, mappedRecord, ref maxAutoValue)); }
                    }//END ModelComponent/Record foreach loop
                    
                    // All inserts for one set go through a single Insert call. Geometric
                    // attributes are then refreshed for every component copied into that set.
                    AFDataConnection.Instance.Insert(cSQLCommands);
                    keyValPair.Key.UpdateGeometricAttributes(keyValPair.Value.Keys.ToList());
                }
            }
            catch(AFException) { throw; }
            catch(Exception e) { throw new AFException(e); }
            finally
            {
                // Only the table loaded last is disposed here.
                dt.Dispose();
            }
        }
    }
}
