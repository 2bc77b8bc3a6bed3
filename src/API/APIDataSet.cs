/*
 * Wraps a data set for API clients: it mirrors the settings, attributes and records of an
 * AFDataSet and lets a client edit them under a lock. One built from an AFDataSet loads its state
 * in Init and keeps a rollback snapshot. A virtual one starts empty and already locked, and it has
 * no backing AFDataSet. CheckOut locks the backing set, builds data tables, retakes the snapshot
 * and raises a check-out event. UpdateAttributes and UpdateRecords change state only while locked,
 * tagging each item Create, Update, Delete or ToDate. CommitUIUpdate sends the result out as an
 * update event, and CheckIn or Rollback return to the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Rhino.DocObjects;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Utilities;
using IxlaRia.API.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;

namespace IxlaRia.API
{
    [Serializable]
    public class APIDataSet
    {
        internal System.Guid ClientId { get; private set; }
        public System.Guid Id { get; private set; }
        public string Name { get; private set; }
        public APIDataSetSettings Settings { get; private set; }
        /// <summary>
        /// Working attribute list; UpdateAttributes edits it in place and GetAttributes hands out
        /// this same list.
        /// </summary>
        internal List<APIAttribute> Attributes;
        /// <summary>
        /// Snapshot taken in Init and CheckOut, holding the same attribute objects that Attributes
        /// held at that moment.
        /// </summary>
        private List<APIAttribute> RollBackAttributes;
        /// <summary>
        /// Working records; UpdateRecords reads and writes entries by each record's ComponentId.
        /// </summary>
        internal Dictionary<Guid, APIRecord> Records;
        /// <summary>
        /// Snapshot of Records whose entries are separate copies made by Copy.
        /// </summary>
        private Dictionary<Guid, APIRecord> RollBackRecords;

        /// <summary>
        /// Set by CheckOut and by the virtual constructor, cleared by CheckIn; UpdateRecords,
        /// UpdateAttributes and CommitUIUpdate do nothing while it is false.
        /// </summary>
        internal bool IsLocked { get; private set; }
        internal bool IsVirtual { get; private set; } = false;
        /// <summary>
        /// Table built at check-out; CheckIn with rollback puts it back into DataSetDataTable.
        /// </summary>
        private DataTable RollbackDataSetDataTable;
        internal DataTable DataSetDataTable;

        /// <summary>
        /// Backing data set, null for a virtual data set; without it TryGetUpdate, Rollback and the
        /// locking and restoring steps of CheckOut and CheckIn are skipped.
        /// </summary>
        internal AFDataSet DataSet;
        /// <summary>
        /// True only while Rollback runs, so UpdateAttributes marks attributes present on both
        /// sides Create instead of comparing them.
        /// </summary>
        private bool DataSetRollback = false;

        /// <summary>
        /// Creates a virtual data set with a fresh id and empty collections, locked from the start
        /// so the update methods work on it without CheckOut.
        /// </summary>
        internal APIDataSet(System.Guid clientId, string dataSetName, APIDataSetSettings settings)
        {
            try
            {
                Id = System.Guid.NewGuid();
                ClientId = clientId;
                Name = dataSetName;
                Attributes = new List<APIAttribute>();
                Records = new Dictionary<Guid, APIRecord>();
                RollBackAttributes = new List<APIAttribute>();
                RollBackRecords = new Dictionary<Guid, APIRecord>();
                Settings = settings;
                IsLocked = true;
                IsVirtual = true;
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(ex);   
            }
            catch (ArgumentException ex)
            {
                throw new APIException(ex);
            }
        }
        /// <summary>
        /// Wraps an existing AFDataSet, taking its name and id; IsLocked stays false until
        /// CheckOut, and Init loads settings, attributes and records.
        /// </summary>
        internal APIDataSet(System.Guid clientId, AFDataSet dataSet)
        {
            ClientId = clientId;
            Name = dataSet.Name;
            DataSet = dataSet;
            Id = dataSet.Id;
            try
            {
                Init();
            }
            catch (APIException)
            {
                throw;
            }
        }
    
        private void Init()
        {
            try
            {
                if(DataSet!=null)
                {
                    Settings = new APIDataSetSettings(ClientId, DataSet);
                    Attributes = new List<APIAttribute>();
                
           
                    // One APIAttribute per value in the attribute store, in the store's
                    // enumeration order.
                    foreach (var attr in DataSet.AttributeData.AttributeStore.Values.ToList())
                    {
                        Attributes.Add(new APIAttribute(ClientId, attr));
                    }

                    Records = DataSet.GetAPIRecords(ClientId);
                
                    // The rollback list is a new container holding the same attribute objects;
                    // the records are copied, so later updates of their values leave the snapshot
                    // as it was.
                    RollBackAttributes = new List<APIAttribute>(Attributes);
                    RollBackRecords = Copy(Records);
                }
                
            }
            catch(APIException)
            {
                throw;
            }
            catch (System.ArgumentException ex)
            {
                throw new APIException(ex);
            }
        }

        /// <summary>
        /// Reloads settings, attributes and records from the backing set but leaves the rollback
        /// snapshot alone, so CheckIn or Rollback still return to the state of the last check-out
        /// or Init.
        /// </summary>
        internal void TryGetUpdate()
        {
            try
            {
                if (DataSet != null)
                {
                    Settings = new APIDataSetSettings(ClientId, DataSet);
                    Attributes = DataSet.AttributeData.AttributeStore.Select(a => new APIAttribute(ClientId, a.Value)).ToList();
                    Records = DataSet.GetAPIRecords(ClientId);
                }
            }
            catch (APIException)
            {
                throw;
            }
            catch (ArgumentException ex)
            {
                throw new APIException(ex);
            }
        }

        #region CheckOut/CheckIn

        internal void CheckOut()
        {
            try
            {
                // Locking and snapshotting happen only on the first check-out of a backed data
                // set; a second call while locked keeps the earlier snapshot.
                if (!IsLocked && DataSet!=null)
                {
                    IsLocked = true;
                    DataSet.Lock();
                    // Two separate GetDataTable calls build the working table and the one CheckIn
                    // restores, both from this object after the lock flag is set.
                    DataSetDataTable = IxlaRiaUtilities.GetDataTable(this);
                    RollbackDataSetDataTable = IxlaRiaUtilities.GetDataTable(this);
                    RollBackAttributes = new List<APIAttribute>(this.Attributes);
                    RollBackRecords = Copy(Records);
                }

                // Raised on every call, also when already locked or virtual, carrying the current
                // state.
                var args = new APIInternalEventArgs
                {
                    ClientId = ClientId,
                    Name = Name,
                    DataSetSettings = Settings,
                    DataSetDataTable = DataSetDataTable,
                    Attributes = Attributes,
                    IsLocked = this.IsLocked,
                    IsVirtual = this.IsVirtual,
                    EventType = APIEventType.DataSetCheckOut
                };
                IxlaRia.IxlaRiaDoc.APIManager.API_Context.APIDataEvent(this, args);
            }
            catch (AFException ex)
            {
                throw new APIException(ex);
            }
        }
        internal void CheckIn(bool rollback = true)
        {
            try
            {
                // Restoring and DataSet.UnLock run only when locked, backed and rollback is true;
                // with rollback false the edits are kept and only the flag below is cleared.
                if (IsLocked && DataSet != null && rollback)
                {
                    DataSetDataTable = RollbackDataSetDataTable;
                    Attributes = new List<APIAttribute>(RollBackAttributes);
                    // The dictionary is new but its records are the snapshot's own objects, so
                    // later edits to them also reach RollBackRecords.
                    Records = new Dictionary<Guid, APIRecord>(RollBackRecords);
                    DataSet.UnLock();
                }
                IsLocked = false;
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new APIException(ex);
            }
        }

        /// <summary>
        /// Copies each record with its own dictionary of values, so that updating the values of
        /// one set of records leaves the other as it was.
        /// </summary>
        private static Dictionary<Guid, APIRecord> Copy(Dictionary<Guid, APIRecord> records)
        {
            // DataState is carried over; the attribute keys and value objects are shared, only the
            // dictionaries are new.
            return records.ToDictionary(r => r.Key, r => new APIRecord(r.Value.ComponentId, new Dictionary<APIAttribute, object>(r.Value.Values)) { DataState = r.Value.DataState });
        }

        #endregion

        /// <summary>
        /// Replaces the settings object outright, with no lock check.
        /// </summary>
        public void ApplySettings(APIDataSetSettings settings)
        {
            Settings = settings;
        }
        /// <summary>
        /// Returns the live list, not a copy, so a caller's changes to it change this data set
        /// directly.
        /// </summary>
        public List<APIAttribute> GetAttributes()
        {
            try
            {
                return Attributes;
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(ex);
            }
        }
        /// <summary>
        /// Returns the live dictionary, not a copy.
        /// </summary>
        public Dictionary<Guid, APIRecord> GetRecords()
        {
            try
            {
                return Records;
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(ex);
            }
        }
        public void UpdateValues()
        {
            
        }

        /// <summary>
        /// Replays the snapshot through UpdateAttributes and UpdateRecords, which act only while
        /// locked.
        /// </summary>
        public void Rollback()
        {
            try
            {
                if (DataSet !=null)
                {

                    DataSetRollback = true;
                    UpdateAttributes(RollBackAttributes);
                    // A copy is passed because UpdateRecords marks and stores the records it is
                    // given, which would otherwise alter the snapshot itself.
                    UpdateRecords(Copy(RollBackRecords));
                    DataSetRollback = false;

                }
            }
            catch (APIException)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(ex);
            }
        }

        /// <summary>
        /// Merges the given records into Records, comparing them with APIRecord's default equality.
        /// Example: held A and B, incoming B and C gives A Delete, B Update, C Create; with merge
        /// false A is removed, leaving B and C.
        /// </summary>
        public void UpdateRecords(Dictionary<Guid, APIRecord> records, bool merge = false)
        {
            try
            {
                if (IsLocked)
                {
                    var heldRecords = Records.Select(r => r.Value).ToList();
                    var incomingRecords = records.Values.ToList();

                    foreach (var record in heldRecords.Except(incomingRecords))
                    {
                        Records[record.ComponentId].DataState = ContextDataState.Delete;
                    }

                    // Incoming records are themselves marked Create, so the caller's objects
                    // change too. Because this loop runs after the Delete loop, a held record
                    // whose ComponentId comes back in a record the comparer treats as different
                    // ends up Create with the incoming values, not deleted.
                    foreach (var record in incomingRecords.Except(heldRecords))
                    {
                        record.DataState = ContextDataState.Create;

                        if (Records.ContainsKey(record.ComponentId))
                        {
                            Records[record.ComponentId].Values = record.Values;
                            Records[record.ComponentId].DataState = ContextDataState.Create;
                        }
                        else
                        {
                            Records.Add(record.ComponentId, record);
                        }
                    }

                    foreach (var record in heldRecords.Intersect(incomingRecords))
                    {
                        Records[record.ComponentId].DataState = ContextDataState.Update;
                    }

                    

                    // Taken after all marking, so the removal and the Create pass below see the
                    // final states.
                    var finalRecords = Records.Values.ToList();

                    //Remove
                    if (!merge)
                    {
                        var recordsToDelete = finalRecords.FindAll(p => p.DataState == ContextDataState.Delete);
                        if (recordsToDelete.Count > 0)
                        {
                            foreach (var record in recordsToDelete)
                            {
                                if (!Records.Remove(record.ComponentId))
                                {
                                    //fail
                                }
                            }
                        }
                    }

                    //Add
                    var recordsToCreate = finalRecords.FindAll(p => p.DataState == ContextDataState.Create);

                    // Each Create record is written back under its ComponentId, replacing any
                    // entry with that key.
                    if (recordsToCreate.Count > 0)
                    {
                        foreach (var record in recordsToCreate)
                        {
                            //Updated records that need to be added
                            if (Records.ContainsKey(record.ComponentId))
                            {
                                Records[record.ComponentId] = record;
                            }
                            //New records to be added
                            else
                            {
                                Records.Add(record.ComponentId, record);
                            }
                        }
                    }
                }
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new APIException(ex);
            }
        }

        /// <summary>
        /// Merges the given attributes by Name. Missing names are marked Delete; new names are
        /// marked Create and appended; shared names are marked ToDate when both sides are the same
        /// object and otherwise swapped for the incoming one, marked Update. Example: held a, b, c
        /// and incoming b2, c, d (c the same object) ends as c, b2, d.
        /// </summary>
        public void UpdateAttributes(List<APIAttribute> attributes)
        {
            if (IsLocked)
            {
                try
                {
                    var attributesNames = Attributes.Select(a => a.Name).ToList();
                    var tempAttributeNames = attributes.Select(a => a.Name).ToList();

                    foreach (var name in attributesNames.Except(tempAttributeNames).ToList())
                    {
                        Attributes.FirstOrDefault(a => a.Name == name).DataState = ContextDataState.Delete;
                    }

                    // The incoming attribute object itself is marked and added, so in Rollback the
                    // snapshot's objects are changed and shared.
                    foreach (var name in tempAttributeNames.Except(attributesNames).ToList())
                    {
                        var apiAttribute = attributes.FirstOrDefault(p => p.Name == name);
                        apiAttribute.DataState = ContextDataState.Create;
                        Attributes.Add(apiAttribute);
                    }

                    foreach (var name in attributesNames.Intersect(tempAttributeNames).ToList())
                    {
                        // Reset all update to create 
                        if (DataSetRollback)
                        {
                            Attributes.FirstOrDefault(a => a.Name == name).DataState = ContextDataState.Create;

                        }else
                        {
                            var heldAttribute = Attributes.FirstOrDefault(a => a.Name == name);
                            var incomingAttribute = attributes.FirstOrDefault(a => a.Name == name);


                            // == uses APIAttribute's own operator if it defines one, otherwise
                            // reference identity.
                            if (heldAttribute == incomingAttribute)
                            {
                                Attributes.FirstOrDefault(a => a.Name == name).DataState = ContextDataState.ToDate;
                            }
                            else
                            {
                                incomingAttribute.DataState = ContextDataState.Update;
                                Attributes[Attributes.FindIndex(a => a.Name == name)] = incomingAttribute;
                            }
                        }

                    }



                    var finalAttributes = this.Attributes;
                    
                    var attributesToUpdateOrDelete= finalAttributes.FindAll(p => p.DataState == ContextDataState.Delete || p.DataState == ContextDataState.Update);
                    var attributesToAdd = finalAttributes.FindAll(p => p.DataState == ContextDataState.Create || p.DataState == ContextDataState.Update);
                    
                    // Removing and re-adding moves every Create and Update attribute to the end in
                    // list order, drops the Delete ones and leaves ToDate ones where they were.
                    if (attributesToUpdateOrDelete.Count >0 || attributesToAdd.Count>0 )
                    {
                        foreach (var attribute in attributesToUpdateOrDelete.Union(attributesToAdd))
                        {
                            if (!Attributes.Remove(attribute))
                            {
                                //fail
                            }
                        }
                    }
                    if (attributesToAdd.Count > 0)
                    {
                        foreach (var attribute in attributesToAdd)
                        {
                            Attributes.Add(attribute);
                        }
                    }
                }

                catch (ArgumentNullException ex)
                {
                    throw new APIException(ex);
                }
                catch (ArgumentException ex)
                {
                    throw new APIException(ex);
                }
            }
        }

        /// <summary>
        /// Hands removal to the shared API context; this object's own fields are not changed here.
        /// </summary>
        public void Delete()
        {
            try
            {
                IxlaRia.IxlaRiaDoc.APIManager.API_Context.DataSetDeleteFromContext(this);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Does nothing unless locked.
        /// </summary>
        public void CommitUIUpdate()
        {

            if (IsLocked)
            {
                try
                {
                    // Rebuilt from the current attributes and records so the event shows the edits
                    // made since check-out; the rollback table is left unchanged.
                    DataSetDataTable = IxlaRiaUtilities.GetDataTable(this);

                    var args = new APIInternalEventArgs()
                    {
                        ClientId = this.ClientId,
                        APIClientColour = IxlaRia.IxlaRiaDoc.APIManager.GetIxlaRiaClient(this.ClientId).Colour.ToAPIColour(),
                        Name = this.Name,
                        Id = this.Id,
                        DataSetDataTable = this.DataSetDataTable,
                        DataSetSettings = this.Settings,
                        Attributes = this.Attributes,
                        EventType = APIEventType.DataSetUpdate,
                        IsVirtual = this.IsVirtual,
                        IsLocked = this.IsLocked
                    };
                    IxlaRia.IxlaRiaDoc.APIManager.API_Context.APIDataEvent(this, args);
                }
                catch (AFException ex)
                {
                    throw new APIException(ex);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other exception is wrapped with Code Failed.
                    throw new APIException(ex);
                }
            }
        }
    }
}
