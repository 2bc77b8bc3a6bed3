/*
 * Removes model components from data sets as an undoable transaction, and puts them back when it
 * is undone. Execute runs Remove, which first works out which data sets are affected and groups
 * the records by set. For each set it snapshots the current table and deletes the rows through
 * that set's own SQL transaction. It then either deletes sets that are now empty and marked as
 * imports, cleaning up their categories, or strips imported attributes from sets that remain.
 * UnExecute runs Add, which reads the table snapshots and removed ids that Remove left in the
 * shared event args and re-inserts the rows.
 */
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
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using static IxlaRia.IxlaRia;
namespace IxlaRia.Kernel.Transactions

{
    #region Class DataSetRemoveFrom

    /// <summary>
    /// Transaction that takes components out of data sets; Remove and Add are static so the same
    /// logic can be driven without an instance.
    /// </summary>
    internal class DataSetRemoveFrom : AbstractAFTransaction
    {
        #region Constructors

        /// <summary>
        /// All state is held by the base class; the constructor adds nothing.
        /// </summary>
        internal DataSetRemoveFrom(AFDataSetMap AFDataSetMap, AFTransactionEventArgs TransArgs, RhinoDoc doc) : base(AFDataSetMap, TransArgs, doc)
        {
        }

        #endregion


        /// <summary>
        /// Remove replaces TransArgs.OldData with the table snapshots and fills DictIds, and
        /// UnExecute depends on both.
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // TransArgs is passed by ref, so lists Remove creates on it stay visible to the
                // base transaction.
                Remove(DataSetMap, ref TransArgs);
                
              
                
                return TransArgs;
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Needs the args left by a prior Execute; otherwise OldData is not a table dictionary and
        /// Add throws.
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                // Add re-inserts rows only for components listed in DictIds, which Remove built.
                Add(ref TransArgs);
              
                return TransArgs;
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the rows of the records in transArgs.RecordPairs from the affected data sets and
        /// leaves rollback data behind. AFException passes through unchanged, and any other
        /// exception is wrapped in one.
        /// </summary>
        internal static void Remove(AFDataSetMap dataSetMap, ref AFTransactionEventArgs transArgs)
        {
            try
            {
                // Reset on every call, so DictIds lists only the ids removed by this run.
                transArgs.DictIds = new Dictionary<AFDataSet, List<Guid>>();

                // Maps each affected data set to the subset of records that belong to it; only
                // sets with at least one matching record get an entry.
                Dictionary<AFDataSet, Dictionary<ModelComponent, AFRecord>> recordsByDataSet = new Dictionary<AFDataSet, Dictionary<ModelComponent, AFRecord>>();
                List<Guid> dataSetsToRemove = new List<Guid>();
                
                
                // get Remove ids
                switch (transArgs.EventType)
                {
                    // These three event types all aim at one named set when it exists, and
                    // otherwise fall back to every set the records belong to.
                    case AFDataEventType.TransactionDataSetAddTo: // if remove items from one dataset remove info from all others
                    case AFDataEventType.TransactionDataSetCopyTo:
                    case AFDataEventType.TransactionDataSetRemoveFrom:
                        // A named set found in the map limits removal to that set alone. If the
                        // name is unknown, the ids come from the records instead; for example,
                        // records in {A,B} and {B} give [A,B].
                        if (transArgs.DataSetName != null && !String.IsNullOrEmpty(transArgs.DataSetName) && dataSetMap.Contains(transArgs.DataSetName))
                            dataSetsToRemove.Add(dataSetMap.GetDataSet(transArgs.DataSetName).Id);
                        else if (!dataSetMap.Contains(transArgs.DataSetName) && transArgs.RecordPairs != null)
                            dataSetsToRemove = transArgs.RecordPairs.Values.SelectMany(x => x.ListDataSetIDs()).Distinct().ToList();
                        break;
                    // Any other event type removes the records from every set they are assigned
                    // to.
                    default: // remove items from all datasets that it has been assigned to
                        if (transArgs.RecordPairs != null)
                            dataSetsToRemove = transArgs.RecordPairs.Values.SelectMany(x => x.ListDataSetIDs()).Distinct().ToList();
                        break;
                }

                
               
                // build the dict to find datasets
                foreach (Guid dataSetId in dataSetsToRemove)
                {
                    // Records whose DataSets include this set are collected, and each one's save
                    // dictionary is generated first so later attribute changes can be saved.
                    AFDataSet dataSet =  dataSetMap.GetDataSet(dataSetId);
                    Dictionary<ModelComponent, AFRecord> objs = new Dictionary<ModelComponent, AFRecord>();
                    foreach (KeyValuePair<ModelComponent, AFRecord> xRef in transArgs.RecordPairs)
                    {
                        if (xRef.Value.DataSets.Any(d => d.Key.Id == dataSet.Id))
                        {
                            xRef.Value.GenSaveDict(); // need to load dict to save attribute changes
                            objs.Add(xRef.Key, xRef.Value);
                        }
                    }
                    if (objs.Count > 0)
                    {
                        recordsByDataSet.Add(dataSet, objs);
                    }


                    // Only sets listed in DataSetsToUpdate have their attributes pruned, based on
                    // the serialized data stored under the set's id.
                    if (transArgs.DataSetsToUpdate != null && transArgs.DataSetsToUpdate.Select(d => d.Id).Contains(dataSetId))
                        {
                            // find attributes to delete
                            List<AFAttribute> attrs = new List<AFAttribute>();
                            foreach (KeyValuePair<ModelComponent, AFRecord> aRef in objs)
                            {
                                if (aRef.Value.DataSets.Select(d => d.Key.Id).Contains(dataSetId))
                                {   
                                    if (aRef.Value.SerializedRecordData != null)
                                    {
                                        ArchivableDictionary dict; 
                                        // The per-set dictionary is keyed by the data set id as a
                                        // string, and its keys are attribute names.
                                        if (aRef.Value.SerializedRecordData.TryGetDictionary(dataSetId.ToString(), out dict))
                                        {
                                            for (int i = 0; i < dict.Values.Length; i++)
                                            {
                                                string atrName = dict.Keys[i];
                                                // The ID key is compared by its translated name,
                                                // ignoring case, and is never treated as an
                                                // attribute to remove.
                                                if (!atrName.Equals(GetTranslationString(AF_Lang_Constant.ID), StringComparison.CurrentCultureIgnoreCase))
                                                    attrs.Add(dataSet.GetAttribute(atrName));
                                            }
                                        }
                                    }
                                }
                            }
                            // At this point OldData still holds what the caller supplied, so
                            // pruning must run before it is overwritten with the new snapshots
                            // further down.
                            if (transArgs.OldData is Dictionary<Guid,DataTable> dataTables)
                            {
                                // A null table removes every collected attribute, each distinct
                                // attribute id once.
                                if(dataTables[dataSetId] == null) // import
                                {
                                    foreach (var atterId in attrs.Select(a => a.Id).Distinct())
                                        dataSet.AttributeRemove(attrs.FirstOrDefault(a => a.Id == atterId).Name);
                                }
                                else
                                {
                                    // With a table present, only attributes that have no matching
                                    // column name in it are removed.
                                    var columns = dataTables[dataSetId].Columns;
                                    foreach(var atterId in attrs.Select(a => a.Id).Distinct())
                                    {
                                        
                                        var attributeName = attrs.FirstOrDefault(a => a.Id == atterId).Name;
                                        if (!columns.Contains(attributeName))
                                            dataSet.AttributeRemove(attributeName);
                                    }
                                }
                                
                            }

                        }

                }
               
            
                // SQL statements per set, run later through that set's own Transaction.
                Dictionary<AFDataSet, List<string>> dirtySQLs = new Dictionary<AFDataSet, List<string>>();
                 
                // Components removed per set id, used to fill DictIds so Add knows where each
                // component belongs.
                Dictionary<Guid, List<ModelComponent>> removeObjs  = new Dictionary<Guid, List<ModelComponent>>(); 

                // update datastores
                Dictionary<Guid, DataTable> tables = new Dictionary<Guid, DataTable>();
            
                foreach (var dataSetEntry in recordsByDataSet)
                {                   
                    
                    
                    // build sql list
                    AFDataSet dataSet = dataSetEntry.Key;

                    List<string> sql = new List<string>();


                    List<ModelComponent> removes = new List<ModelComponent>();

                    // The snapshot is taken before any row is deleted, so it still holds the rows
                    // Add re-inserts.
                    tables.Add(dataSet.Id, dataSet.GetDataTable());

                    foreach (var recordPair in dataSetEntry.Value)
                    {
                        // The record state decides whether the record is flagged or has this set
                        // detached from it.
                        switch (recordPair.Value.State)
                        {

                            // A loaded record is flagged for this set. If it belongs to no other
                            // set, its component is also dropped from the document's model
                            // components.
                            case RecordState.Loaded:
                                recordPair.Value.FlagItem(dataSet);
                                if (!recordPair.Value.DataSets.Any(d => d.Key.Id != dataSet.Id))
                                {
                                    IxlaRiaDoc.ModelComponents.RemoveComponent(recordPair.Key);
                                }
                                break;
                            // Deleted records are only flagged and keep their document entry.
                            case RecordState.Deleted:
                                recordPair.Value.FlagItem(dataSet);
                                break;
                            // Records in any other state have this set detached from them.
                            default:
                                recordPair.Value.TryRemoveDataSet(dataSet);
                                break;
                        }

                        // The in-memory object is removed for every state, whatever branch was
                        // taken above.
                        dataSet.RemoveIxlaRiaObject(recordPair.Key.Id);

    

                        // Any ']' in the set name is doubled, so a name a]b becomes [a]]b]. The id
                        // is a Guid.
                        sql.Add("DELETE FROM [" + dataSet.Name?.Replace("]", "]]") + "] WHERE ID='" + recordPair.Key.Id + "';");

                        removes.Add(recordPair.Key);
                    }


                    dirtySQLs.Add(dataSet, sql);
                    removeObjs.Add(dataSet.Id, removes);

                }

                //Save for rollback
                transArgs.OldData = tables;
                

                // OldData now holds the table snapshots. The lists below are created if missing so
                // later Add calls cannot hit null.
                if (transArgs.DataSets == null)
                {
                    transArgs.DataSets = new List<AFDataSet>();
                  
                }

                if(transArgs.DataSetsToUpdate == null)
                {
                    transArgs.DataSetsToUpdate = new List<AFDataSet>();
                }

                // Each affected set commits its deletes separately.
                foreach (var dirty in dirtySQLs)
                {                   
                    dirty.Key.Transaction(dirty.Value);
                    // Records exactly which component ids left this set, and Add rebuilds rows
                    // from this.
                    transArgs.DictIds.Add(dirty.Key, removeObjs[dirty.Key.Id].Select(r => r.Id).ToList());

                    // A set marked as an import with no records left is deleted outright and added
                    // to transArgs.DataSets. Its Category-type attributes are collected before the
                    // delete so their categories can still be cleaned.
                    if (dirty.Key.IsImport  && dirty.Key.Records.Count == 0)
                    {
                        // if IS-IMPORT and has no records we remove the DataSet
                        // we have removed all records, and has the import flag
                        
                        // get key attributes to cleanout category
                        List<AFAttribute> atts = dirty.Key.AttributeData.AttributeStore.Values.Where(a => a.AttributeType == AFAttributeType.Category).ToList();
                        // The set is removed from the map before Delete is called on it.
                        dataSetMap.RemoveDataSet(dirty.Key);
                        dirty.Key.Delete();
                        transArgs.DataSets.Add(dirty.Key);


                        // CleanOutCategory
                        foreach(AFAttribute attr in atts)
                        {
                            // The list was already filtered to Category attributes, so this check
                            // always holds here.
                            if(attr.AttributeType == AFAttributeType.Category)
                            {
                                AFCategory cat = IxlaRiaDoc.GetCategory(attr.CategoryId);
                                CleanOutCategory(cat, dirty.Key.Id);
                            }
                        }
                    }
                    else
                    {
                        
                        // When a data set survives, its imported attributes are removed. Only the
                        // first attribute of a given name is kept in RollBackAttributes, so a
                        // later removal never overwrites an earlier one.
                        if (dirty.Key.AttributeData.AttributeStore.Any(a => a.Value.IsImport))
                        {
                            // remove imported attributes and keep them for rollback
                            foreach (AFAttribute attribute in dirty.Key.AttributeData.AttributeStore.Values.Where(a => a.IsImport).ToList())
                            {
                                // In a surviving set every attribute marked IsImport is removed.
                                // The store is copied with ToList first, so removing entries does
                                // not disturb the loop.
                                dirty.Key.AttributeRemove(attribute.Name);

                                // The first saved attribute of a name wins: if "Area" is already
                                // in RollBackAttributes, a second removal of "Area" leaves the
                                // original there.
                                if (!dirty.Key.RollBackAttributes.ContainsKey(attribute.Name))
                                {
                                    dirty.Key.RollBackAttributes.Add(attribute.Name, attribute);
                                }
                            }
                        }
                        
                        // Surviving sets are queued for update, and this is what keeps them out of
                        // the deletion check below.
                        transArgs.DataSetsToUpdate.Add(dirty.Key);
                    }

                    // Covers sets that are in DataSets, now have no records and were not queued
                    // for update. Sets already deleted in the import branch fail the map check and
                    // are not deleted twice.
                    if (transArgs.DataSets != null && transArgs.DataSets.Any(d => d.Id == dirty.Key.Id) && dirty.Key.Records.Count == 0)
                    {
                        if (transArgs.DataSetsToUpdate != null && !transArgs.DataSetsToUpdate.Any(d => d.Id == dirty.Key.Id))
                        {
                            if (dataSetMap.Contains(dirty.Key.Id))
                            {
                                dataSetMap.RemoveDataSet(dirty.Key);
                                dirty.Key.Delete();
                            }
                        }
                    }              
                    
                }
                
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Non-AF exceptions are wrapped, so callers only see AFException.
                throw new AFException(ex);
            }

        }


        /// <summary>
        /// Reverses Remove: re-attaches records, rebuilds objects and re-inserts rows from the
        /// snapshots. It throws if OldData is not a Guid-to-DataTable dictionary. Here exceptions
        /// other than AFException are not wrapped.
        /// </summary>
        internal static void Add(ref AFTransactionEventArgs transArgs)
        {
            // Starts as a fresh record and is reassigned for each component; the finally block
            // disposes whichever record it refers to last.
            AFRecord saveRec = new AFRecord();
            try
            {
                // reverses the transaction
                if (transArgs.OldData is Dictionary<Guid, DataTable> dataTables)
                {
                    // Collects INSERT statements for all sets, which then run in a single
                    // DoNonQueryTransaction at the end.
                    List<string> sql = new List<string>();
                    // Imported attributes that Remove took out of a surviving set come back
                    // first, so the saved rows' columns find their attributes again.
                    foreach (AFDataSet dataSet in transArgs.DictIds.Keys)
                    {
                        // An attribute is restored only if the set lacks it and the snapshot table
                        // has a column of that name, so columns can be matched by name below.
                        foreach (AFAttribute rollBackAttribute in dataSet.RollBackAttributes.Values.Where(a => !dataSet.ContainsAttribute(a.Name) && dataTables[dataSet.Id].Columns.Contains(a.Name)).ToList())
                        {
                            dataSet.AttributeAdd(rollBackAttribute);
                        }
                    }
                    // Each component is re-attached to a record before its rows are rebuilt.
                    foreach (KeyValuePair<ModelComponent, AFRecord> refData in transArgs.RecordPairs)
                    {
                        AFRecord rec;
                        // State is forced to Current while rebuilding and put back once every set
                        // for this component is done.
                        RecordState oldState; // we need to restore the record state later, we switch to current so we don't get errors on flagItem etc...
                        // Only Rhino objects and groups can carry the record; any other component
                        // type throws ArgumentException.
                        if (refData.Key is RhinoObject rhObj)
                        {
                            // A record still attached to the object is reused, which keeps its
                            // DataSets list; otherwise a new record is attached.
                            if (rhObj.Attributes.UserData.Find(typeof(AFRecord)) is AFRecord foundRec)
                            {
                                // there is an old record, we need to get it and use that!
                                saveRec = foundRec;
                                rec = saveRec;
                                // Only a reused record has its state switched to Current.
                                oldState = rec.State;
                                rec.State = RecordState.Current;
                            }
                            else
                            {
                                // create new record and save old state for rhObj
                                saveRec = new AFRecord() { ComponentId = refData.Key.Id };
                                rec = saveRec;
                                // A newly created record keeps its initial state, so oldState
                                // equals that state.
                                oldState = rec.State;           
                               
                                    
                                // add record to rhino object
                                if (!rhObj.Attributes.UserData.Add(rec))
                                {
                                    // we could not add the record to the rhino object, throw error
                                    throw new AFException(AFExceptionCode.Failed, GetTranslationString(AF_Lang_Exception.IxlaRiaRecordCouldNotBeAddedToRhinoObject,
                                        refData.Key.Id.ToString()));
                                }
                            }
                        }
                        else if (refData.Key is Group g)
                        {
                            // Groups follow the same rule: reuse an attached record, or attach a
                            // new one and throw if the attach fails.
                            if (g.UserData.Find(typeof(AFRecord)) is AFRecord foundGroupRec)
                            {
                                // there is an old record, we need to get it and use that!
                                saveRec = foundGroupRec;
                                rec = saveRec;
                                oldState = rec.State;
                                rec.State = RecordState.Current;
                                
                            }
                            else
                            {
                                // create new record and save old state for group
                                saveRec = new AFRecord() { ComponentId = refData.Key.Id };
                                rec = saveRec;
                                oldState = rec.State;
                               
                                // add record to group
                                if (!g.UserData.Add(rec))
                                {
                                    // we could not add the record to the group, throw error
                                    throw new AFException(AFExceptionCode.Failed, GetTranslationString(AF_Lang_Exception.IxlaRiaRecordCouldNotBeAddedToRhinoObject,
                                        refData.Key.Id.ToString()));
                                }
                            }

                        }
                        else
                        {
                            throw new ArgumentException(nameof(refData.Key), GetTranslationString(AF_Lang_Exception.ArgumentNullException));
                        }


                        // rebuild AFObjects in the data sets Remove took this component out of
                        foreach (AFDataSet dataSet in transArgs.DictIds.Where(d => d.Value.Contains(refData.Key.Id)).Select(d => d.Key))
                        {
                            // A new object is registered in the document only when the set
                            // actually accepted it.
                            if (dataSet.AFObjectTryAdd(refData.Key, rec, out AFObject obj))
                                IxlaRiaDoc.ModelComponents.ObjectTryAdd(obj);

                            // build sql
                            List<AFAttribute> attributes = dataSet.AttributeData.AttributeStore.Values.ToList();
                            // we need attributes to make a sql
                            string names = "[ID]";
                            // The row always starts with the component id as a quoted value under
                            // [ID]. A set with no attributes gets an INSERT with the ID alone.
                            string vals = $"'{refData.Key.Id.ToString()}'";

                            // put together rest of sql
                            if (attributes.Count > 0)
                            {
                                // The first column is made the primary key so Rows.Find can look
                                // up the snapshot row by component id string.
                                dataTables[dataSet.Id].PrimaryKey = new DataColumn[] { dataTables[dataSet.Id].Columns[0] };                               
                                // Looks up the snapshot row by the record's ComponentId.
                                DataRow row = dataTables[dataSet.Id].Rows.Find(new object[] { refData.Value.ComponentId.ToString() });

                                

                                // Columns after ID are matched to attributes by name, since the
                                // store's order can differ from the table's column order.
                                for (int j = 1; j < row.ItemArray.Length; j++)
                                {
                                    // Column j is resolved to the attribute with the same name,
                                    // which is why the rollback attributes had to be restored
                                    // first.
                                    AFAttribute attr = dataSet.GetAttribute(dataTables[dataSet.Id].Columns[j].ColumnName);

                                    names += $",[{attr.Name?.Replace("]", "]]")}]";
                                    // SQL.GetValue turns the snapshot cell into the SQL literal
                                    // for that attribute and component.
                                    vals += $",{SQL.GetValue(row.ItemArray[j], attr, refData.Key)}";
                                }
                            }
                            // The set name is escaped the same way as in Remove's DELETE.
                            sql.Add($"INSERT INTO [{dataSet.Name?.Replace("]", "]]")}] ({names}) VALUES ({vals})");
                        }
                        // Restored only after every set for this component has been handled,
                        // because AFObjectTryAdd runs while the state is Current.
                        rec.State = oldState;
                    }

                                       
                    // run sql
                    AFDataConnection.Instance.DoNonQueryTransaction(sql);
                }
                else
                {
                    // The message includes the actual runtime type of OldData.
                    throw new AFException(AFExceptionCode.Failed, GetTranslationString(AF_Lang_Exception.TransactionDataCastError, transArgs.OldData.GetType().ToString()));
                }

            }
            catch (AFException)
            {
                throw;
            }
            finally
            {
                saveRec.Dispose();
            }
        }

        /// <summary>
        /// Cleans out all orphaned elements and deletes category if possible
        /// </summary>
        /// <param name="category"></param>
        /// <param name="dataSetId"></param>
        private static void CleanOutCategory(AFCategory category, Guid dataSetId)
        {
            // A category created by this set loses that link. It is deleted only when no creating
            // set and no data set mapping remain; for example, creators [X,Y] minus X leave [Y],
            // and the category stays.
            if (category.CreatedByDataSet != null && category.CreatedByDataSet.Contains(dataSetId))
            {
                category.CreatedByDataSet.Remove(dataSetId);
                // Only once the category itself is deleted are its property types deleted as well.
                if(category.CreatedByDataSet.Count == 0 && category.DataSetMapper.Count == 0)
                {
                    IxlaRiaDoc.DeleteCategory(category.Id);
                    CleanPropertyTypes(category);
                }
            }
            else
            {
                // A category that this set did not create is kept. It is saved for rollback, then
                // its elements and property types are cleaned.
                IxlaRiaDoc.SaveCategoryForRollBack(category);
                CleanElements(category);
                CleanPropertyTypes(category);
            }            
        }

        /// <summary>
        /// Deletes each active property type created by this category or by its MergeId, saving it
        /// for rollback first.
        /// </summary>
        private static void CleanPropertyTypes(AFCategory category)
        {
            // get propertytypes created by a categoryId
            // returns all active propeties the has this categoryId as createdByCategoryId or MergedCategoryId
            foreach (AFPropertyType propertyType in IxlaRiaDoc.ListAllActivePropertyTypes())
            {
                // Either id matching is enough; both branches save the type and then delete it.
                if (propertyType.CreatedByCategoryId == category.Id)
                {
                    IxlaRiaDoc.SavePropertyTypeForRollBack(propertyType);
                    IxlaRiaDoc.DeletePropertyType(propertyType.Id);
                }
                else if (propertyType.CreatedByCategoryId == category.MergeId)
                {
                    IxlaRiaDoc.SavePropertyTypeForRollBack(propertyType);
                    IxlaRiaDoc.DeletePropertyType(propertyType.Id);
                }
            }
        }


        private static void CleanElements(AFCategory category)
        {
            // Elements and properties are copied with ToList, so removing them inside the loops is
            // allowed.
            foreach (AFElement element in category.Elements.Values.ToList())
            {
               
                //searches for propertys that matches elements id or if it is a merge, the mergeid of the element
                foreach (AFProperty property in element.Properties.Values.ToList())
                {
                    // Properties created by the element itself or by its merge id are removed.
                    if (property.CreatedByElementId == element.Id || property.CreatedByElementId == element.MergeId)
                    {
                        element.ProperyRemove(property.Id);
                    }
                }

                // The element goes only if this category or its merge created it; others remain
                // after losing their own properties.
                if(element.CreatedByCategoryId == category.Id || element.CreatedByCategoryId == category.MergeId)
                {
                    category.ElementRemove(element.Id);
                }
            }
        }

    }


    #endregion
}
