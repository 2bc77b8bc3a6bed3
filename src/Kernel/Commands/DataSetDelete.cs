/*
 * Deletes a data set and, on undo, rebuilds it from the arguments. With OptionToggle off, only the
 * set goes: records on its components are unlinked from it and its table is saved. With
 * OptionToggle on, the components' geometry is deleted as well, their rows are removed from every
 * other set their records belong to, and those sets' tables are snapshotted so undo can undelete
 * the objects and reload every table. Execute fills DataSet, Components, RecordPairs, DataSets,
 * TmpTableDict and OldData on the arguments, and UnExecute reads them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Kernel.Commands
{
    internal class DataSetDelete : IxlaRiaAbstractCommand
    {
        internal DataSetDelete(AFDataSetMap dataSetMap, IAFCommandArguments cmdArgs, Rhino.RhinoDoc doc) : base(dataSetMap, cmdArgs, doc) { }

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // all in one transaction
                // get the information
                var dataSet = this.DataSetMap.GetDataSet(this.CmdArgs.DataSetName);
                var dataSetIdListToModify = new List<Guid>();
                // UnExecute reads this back, but both of its branches replace it with a new
                // AFDataSet built from the arguments.
                this.CmdArgs.DataSet = dataSet;

                
                this.CmdArgs.Components = dataSet.GetModelComponents();
                // Reset on each run; they stay empty in the option-off branch, so that undo
                // reports empty RecordPairs and DataSetsToUpdate.
                this.CmdArgs.RecordPairs = new Dictionary<Rhino.DocObjects.ModelComponent, AFRecord>();
                this.CmdArgs.DataSets = new List<AFDataSet>();
                


                if (this.CmdArgs.OptionToggle)
                {
                    var transaction = new List<string>();

                    // Each component is cast to RhinoObject; one without an AFRecord is left out
                    // of RecordPairs and unlinked from no set, though its geometry is still
                    // deleted further down.
                    foreach (Rhino.DocObjects.RhinoObject c in this.CmdArgs.Components)
                    {
                        var record = c.Attributes.UserData.Find(typeof(AFRecord)) as AFRecord;
                        if (record != null)
                        {
                            this.CmdArgs.RecordPairs.Add(c, record);
                            // Gathers the Ids of every set each record belongs to, including the
                            // set being deleted, so its own links and rows are removed in the same
                            // loop below.
                            dataSetIdListToModify.AddRange(record.DataSets.Keys.Select(d => d.Id));
                        }
                    }

                    dataSetIdListToModify = dataSetIdListToModify.Distinct().ToList();

                    var dataSetsToModify = new List<AFDataSet>();

                    if (this.CmdArgs.Components != null)
                    {
                        foreach (var id in dataSetIdListToModify)
                        {
                            dataSetsToModify.Add(this.DataSetMap.GetDataSet(id));
                        }

                        foreach (var keyValuePair in this.CmdArgs.RecordPairs)
                        {
                            foreach (var set in dataSetsToModify)
                            {
                                // Each record is tried against every collected set, including sets
                                // it does not belong to, and the component is removed from the
                                // document's component list once per set.
                                keyValuePair.Value.TryRemoveDataSet(set);
                                set.RemoveIxlaRiaObject(keyValuePair.Key.Id);
                                IxlaRia.IxlaRiaDoc.ModelComponents.RemoveComponent(keyValuePair.Key);
                                // Only other sets get a queued DELETE and are kept for undo and
                                // redraw; no statement is queued for the deleted set itself.
                                if (set.Id != dataSet.Id)
                                {
                                    // Closing brackets in the name are doubled so the bracketed
                                    // identifier stays intact, e.g. a set named a]b becomes
                                    // [a]]b]; the Id goes into a quoted literal.
                                    transaction.Add($"DELETE FROM [{set.Name.Replace("]", "]]")}] WHERE ID='{keyValuePair.Key.Id.ToString()}';");
                                    this.CmdArgs.DataSets.Add(set);
                                }
                            }
                        }

                        // All components are deleted quietly in one call after the loops, then the
                        // views are redrawn.
                        IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.Delete(this.CmdArgs.Components.Select(i => i.Id), true);
                        IxlaRia.IxlaRiaDoc.RhinoDocument.Views.Redraw();
                    }

                    // A set is added once per record in the loop above, so duplicates are removed
                    // before the tables are snapshotted.
                    this.CmdArgs.DataSets = this.CmdArgs.DataSets.Distinct().ToList();

                    this.CmdArgs.TmpTableDict = new Dictionary<Guid, DataTable>();
                    foreach (var set in this.CmdArgs.DataSets)
                    {
                        // Snapshots are taken before the queued statements run below; UnExecute
                        // uses them to decide which sets get an object back and to reload their
                        // content.
                        this.CmdArgs.TmpTableDict.Add(set.Id, set.GetDataTable());
                    }

                    // The statements run through the set being deleted although they target other
                    // sets' tables; with no other sets the list is empty.
                    dataSet.Transaction(transaction);

                    // Saved after the other sets are changed and before Delete, so undo can refill
                    // the recreated set's table.
                    this.CmdArgs.OldData = dataSet.GetDataTable();

                    foreach (var val in
                        dataSet.AttributeData.AttributeStore.Values.Where(a =>
                            a.AttributeType == AFAttributeType.Category))
                    {
                        // Each category attribute of the set is unlinked from its category before
                        // the set leaves the map; UnExecute adds these keys back.
                        IxlaRia.IxlaRiaDoc.CategoryRemoveDataSetKey(val.CategoryId, dataSet);
                    }

                    this.DataSetMap.RemoveDataSet(dataSet);
                    dataSet.Delete();

                }
                else
                {

                    // remove datasetId from records dataset list
                    foreach (Rhino.DocObjects.RhinoObject c in this.CmdArgs.Components)
                    {
                        var r = c.Attributes.UserData.Find(typeof(AFRecord)) as AFRecord;
                        if (r != null)
                        {
                            // Only the record's link to this set is dropped; the geometry and rows
                            // in other sets stay.
                            r.TryRemoveDataSet(dataSet);
                        }
                    }


                    // save old data
                    this.CmdArgs.OldData = dataSet.GetDataTable();
                    foreach (var val in
                        dataSet.AttributeData.AttributeStore.Values.Where(a =>
                            a.AttributeType == AFAttributeType.Category))
                    {
                        IxlaRia.IxlaRiaDoc.CategoryRemoveDataSetKey(val.CategoryId, dataSet);
                    }

                    this.DataSetMap.RemoveDataSet(dataSet);
                    dataSet.Delete();
                }
                var evt = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetDelete,
                    DataSet = dataSet,
                    //data for redraw
                    DataSetsToUpdate = this.CmdArgs.DataSets
                };

                return evt;
                
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Any other exception, including a failed RhinoObject cast, is wrapped in
                // AFException.
                throw new AFException(e);
            }
            }

        internal override AFTransactionEventArgs UnExecute()
        {
            // Assigned up front so the finally block has an object to dispose when no component is
            // restored.
            AFRecord rec = new AFRecord();

            try
            {
                // restore data
                var dataSet = this.CmdArgs.DataSet;


                if (this.CmdArgs.OptionToggle)
                {
                    dataSet = new AFDataSet(CmdArgs);

                    // get original dict
                    var newDict = new Dictionary<Guid, DataTable>();
                    foreach (var pair in this.CmdArgs.TmpTableDict)
                    {
                        var newDataSet = this.DataSetMap.GetDataSet(pair.Key);
                        var newTable = newDataSet.GetDataTable();
                        newDict.Add(pair.Key, newTable);
                    }



                    foreach (Rhino.DocObjects.RhinoObject com in this.CmdArgs.Components)
                    {
                        // A component whose undelete fails is skipped: no record handling and no
                        // re-adding to any set.
                        if (IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.Undelete(com))
                        {
                            // new record to handle this
                            var existingRecord = com.Attributes.UserData.Find(typeof(AFRecord)) as AFRecord;
                            RecordState state;
                            if (existingRecord != null)
                            {
                                // An existing record is reused; its state is forced to Current
                                // while it is re-added to sets and put back afterwards.
                                rec = existingRecord;
                                state = rec.State;
                                rec.State = RecordState.Current;

                            }
                            else
                            {
                                // A component without a record gets a fresh one tied to its Id;
                                // failing to attach it throws and stops the undo.
                                rec = new AFRecord()
                                {
                                    ComponentId = com.Id
                                };

                                state = rec.State;

                                if (!com.Attributes.UserData.Add(rec))
                                {
                                    throw new AFException(AFExceptionCode.Failed,
                                        IxlaRia.GetTranslationString(
                                            AF_Lang_Exception.IxlaRiaRecordCouldNotBeAddedToRhinoObject,
                                            com.ToString()));
                                }

                            }


                            foreach (var dict in
                                this.CmdArgs.TmpTableDict)
                            {
                                var set = this.DataSetMap.GetDataSet(dict.Key);

                                // Rows.Find looks the component Id up in the snapshot table, which
                                // needs a primary key there; the object goes back only into sets
                                // whose snapshot held its row.
                                var newDataRow = dict.Value.Rows.Find(com.Id);
                                if (newDataRow != null)
                                {
                                    set.AFObjectTryAdd(com, rec, out var obj);
                                }
                            }

                            // Only when the recreated set accepts the object is it registered in
                            // the document's component list again.
                            if (dataSet.AFObjectTryAdd(com, rec, out var afObject))
                            {
                                IxlaRia.IxlaRiaDoc.ModelComponents.ObjectTryAdd(afObject);
                            }

                            // go into restore state again
                            rec.State = state;
                        }
                    }

                    foreach (var set in this.CmdArgs.DataSets)
                    {
                        // Each other set's table is cleared and reloaded from the snapshot taken
                        // in Execute.
                        set.DeleteTableContent();
                        set.UpdateValues(this.CmdArgs.TmpTableDict[set.Id]);
                    }

                    dataSet.UpdateValues(this.CmdArgs.OldData as DataTable);


                    this.DataSetMap.AddDataSet(dataSet);

                    foreach (var val in
                        dataSet.AttributeData.AttributeStore.Values.Where(a =>
                            a.AttributeType == AFAttributeType.Category))
                    {
                        IxlaRia.IxlaRiaDoc.CategoryAddDataSetKey(val.CategoryId, dataSet);
                    }
                }

                else
                { 
                    // Option-off undo: rows come back from OldData and each record on the
                    // components is linked to the new set; no geometry is involved.
                    dataSet = new AFDataSet(CmdArgs);
                    dataSet.UpdateValues(this.CmdArgs.OldData as DataTable);


                    foreach (Rhino.DocObjects.RhinoObject com in this.CmdArgs.Components)
                    {
                        var r = com.Attributes.UserData.Find(typeof(AFRecord)) as AFRecord;
                        if (r != null)
                        {
                            r.AddDataSet(dataSet);
                        }
                    }

                    this.DataSetMap.AddDataSet(dataSet);

                    foreach (var val in
                        dataSet.AttributeData.AttributeStore.Values.Where(a =>
                            a.AttributeType == AFAttributeType.Category))
                    {
                        IxlaRia.IxlaRiaDoc.CategoryAddDataSetKey(val.CategoryId, dataSet);
                    }
                }


                // Undo reports a DataSetNew event with the restored set, the record pairs and the
                // other sets to redraw.
                var evt = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetNew,
                    DataSet = dataSet,
                    RecordPairs = this.CmdArgs.RecordPairs,
                    DataSetsToUpdate = this.CmdArgs.DataSets
                };

                return evt;
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
            finally
            {
                rec.Dispose();
            }
        }
    }
}
