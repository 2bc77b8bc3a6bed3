/*
 * Turns batches of model-component changes, collected at idle time, into data-set transactions on
 * IxlaRia.IxlaRiaDoc. ModelComponentEvents handles replaced components. It removes their matching
 * delete, undelete and duplicate entries from the caller's dictionaries, groups the replacements
 * by the data sets their records name, and then runs one geometric-attribute update. The other
 * handlers (duplicate, delete, undelete, tracking, attribute change) each build an
 * AFTransactionEventArgs and pass it to ExecuteTransaction. The duplicate, delete, undelete and
 * attribute handlers first check whether the host is undoing or redoing, and if so step the
 * plugin's own history and return without a transaction. Every handler rethrows AFException as is
 * and wraps other exceptions in AFException, except ComponentAttributeChanged, which catches
 * AFException only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Lang.Enum;
using IxlaRia.RhinoCommands;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace IxlaRia.Kernel.Events
{
    /// <summary>
    /// Static handlers run from idle-time batches; each turns collected model-component changes
    /// into data-set transactions or selection events on IxlaRia.IxlaRiaDoc.
    /// </summary>
    public static class AFOnIdle
    {

        /// <summary>
        /// Processes replaced components, where each key is the old component and each value is the
        /// new one. The ref dictionaries are never reassigned; deletes, undeletes and duplicates
        /// are edited in place, so the caller sees the handled ids removed. Any null argument
        /// throws before the application state is touched.
        /// </summary>
        public static void ModelComponentEvents(ref Dictionary<ModelComponent, ModelComponent> replaces, ref Dictionary<Guid, ModelComponent> deletes, ref Dictionary<ModelComponent, AFRecord> undeletes, ref Dictionary<ModelComponent, AFRecord> duplicates)
        {
            // Records whether this call set SUSPEND, so the finally block restores LISTEN only in
            // that case; an argument check that fails leaves the state as it was.
            var suspended = false;
            try
            {
                if (replaces == null)
                {
                    throw (new ArgumentNullException(nameof(replaces), IxlaRia.GetTranslationString(AF_Lang_Exception.ArgumentNullException)));
                }

                if (deletes == null)
                {
                    throw (new ArgumentNullException(nameof(deletes), IxlaRia.GetTranslationString(AF_Lang_Exception.ArgumentNullException)));
                }

                if (undeletes == null)
                {
                    throw (new ArgumentNullException(nameof(undeletes), IxlaRia.GetTranslationString(AF_Lang_Exception.ArgumentNullException)));
                }

                if (duplicates == null)
                {
                    throw (new ArgumentNullException(nameof(duplicates), IxlaRia.GetTranslationString(AF_Lang_Exception.ArgumentNullException)));
                }

                // The host's undo or redo of one of the plugin's own commands has already stepped
                // the plugin's history in its undo handler; replaced objects are only followed here.
                //Setting Application State
                IxlaRia.IxlaRiaDoc.RhinoAppState.SetState(AFEventState.SUSPEND);
                // Set straight after SUSPEND so that an exception in any later step still reaches
                // the LISTEN restore in finally.
                suspended = true;

                //Storage for dependend DataSets
                var dependendDataSets = new Dictionary<AFDataSet, List<ModelComponent>>();

                //Object Replacements
                foreach (var entry in replaces)
                {
                    // Replacements of components the plugin does not know are skipped.
                    if (IxlaRia.IxlaRiaDoc.ModelComponents.ContainsComponent(entry.Key))
                    {
                        // A replacement is handled only if the same component also shows up as a
                        // delete or undelete; otherwise nothing happens for it.
                        if (deletes.ContainsKey(entry.Key.Id) ||
                            undeletes.ContainsKey(entry.Key))
                        {
                            if (deletes.ContainsKey(entry.Key.Id))
                            {
                                deletes.Remove(entry.Key.Id);
                            }

                            // Matched by Id rather than by key equality, so an entry is found even
                            // when the undelete holds a different ModelComponent instance with the
                            // same Id.
                            var undelete = undeletes.Keys.FirstOrDefault(o => o.Id == entry.Key.Id);

                            if (undelete != null)
                            {
                                undeletes.Remove(undelete);
                            }

                            // When nothing matches, FirstOrDefault returns a default KeyValuePair
                            // whose Key is null, so duplicate is null and nothing is removed.
                            var duplicate = duplicates.FirstOrDefault(obj => obj.Key.Id == entry.Key.Id).Key;

                            if (duplicate != null)
                            {
                                duplicates.Remove(duplicate);
                            }

                            var afObject = IxlaRia.IxlaRiaDoc.ModelComponents.TryGetIIxlaRiaObject(entry.Key);

                            // The plugin object is moved from the old component to its
                            // replacement.
                            afObject.UpdateComponent(entry.Key, entry.Value);

                            // Only replacements that are Rhino objects carrying an AFRecord in
                            // their attribute user data feed the data-set update; groups and
                            // objects without a record stop here.
                            if (entry.Value is RhinoObject && ((RhinoObject)entry.Value).Attributes.UserData.Find(typeof(AFRecord)) is AFRecord record)
                            {
                                foreach (var dsId in record.ListDataSetIDs())
                                {
                                    var ds = IxlaRia.IxlaRiaDoc.GetDataSet(dsId);

                                    // If the data set already contains the new component's id, the
                                    // record's AfterDuplicate is called with that id.
                                    if (ds.TestForExists(entry.Value.Id))
                                    {
                                        record.AfterDuplicate(entry.Value.Id);
                                    }
                                    
                                    // Groups replacements by data set. For example, a record that
                                    // lists data sets A and B adds the new component to both A's
                                    // list and B's list, so each data set is updated once with all
                                    // of its components.
                                    if (!dependendDataSets.TryGetValue(ds, out var value))
                                    {
                                        var list = new List<ModelComponent>
                                        {
                                            entry.Value
                                        };

                                        dependendDataSets.Add(ds, list);
                                    }
                                    else
                                    {
                                        value.Add(entry.Value);
                                    }
                                }
                            }
                        }
                    }
                }

                //Update Dependend Objects as an aggregated performance thinking
                foreach (var entry in dependendDataSets)
                {
                    // Only data sets that have an ObjectProperty attribute get their geometric
                    // attributes recomputed. The others are still included in args.DataSets below.
                    if (entry.Key.AttributeData.ContainsAFType(Types.Attributes.AFAttributeType.ObjectProperty))
                    {
                        entry.Key.UpdateGeometricAttributes(entry.Value);
                    }
                }

                //transaction
                var args = new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.AttributeUpdateValue,
                    DataSets = dependendDataSets.Keys.ToList(),
                    InvokeHistory = true
                };

                // Listening is turned back on before the update runs, so state is LISTEN again
                // when ExecuteUpdateGeometricAttribute fires; an exception before this line has
                // the state set back to LISTEN in the finally block.
                IxlaRia.IxlaRiaDoc.RhinoAppState.SetState(AFEventState.LISTEN);
                // Cleared so that finally does not send LISTEN a second time after the state has
                // already been restored.
                suspended = false;
                //Updating dependend Data Sets
                IxlaRia.IxlaRiaDoc.ExecuteUpdateGeometricAttribute(args);

            }
            catch (AFException afe)
            {
                // Rethrown unchanged; this catch comes before the general one so an AFException is
                // not wrapped a second time.
                throw;
            }
            catch (Exception e)
            {
                // Any other failure is wrapped so callers only need to handle AFException.
                throw new AFException(e);
            }
            finally
            {
                if (suspended)
                {
                    IxlaRia.IxlaRiaDoc.RhinoAppState.SetState(AFEventState.LISTEN);
                }
            }
        }

        /// <summary>
        /// Sends duplicated components and their records to the data sets as one copy transaction.
        /// </summary>
        internal static void ComponentDuplicate(Dictionary<ModelComponent, AFRecord> duplicates)
        {
            try
            {
                // During an undo of one of the plugin's own commands (its id is in AFCommandIds),
                // the plugin history is stepped back instead and no copy transaction is built.
                if (IxlaRia.IxlaRiaDoc.UndoActive && AFCommandIds.Get().Contains(IxlaRia.IxlaRiaDoc.CurrentCommandId))
                {
                    IxlaRia.IxlaRiaDoc.Undo();
                    return;
                }

                if (IxlaRia.IxlaRiaDoc.RedoActive && AFCommandIds.Get().Contains(IxlaRia.IxlaRiaDoc.CurrentCommandId))
                {
                    IxlaRia.IxlaRiaDoc.Redo();
                    return;
                }

                // RecordPairs is a new dictionary filled from duplicates, so later edits to the
                // caller's dictionary do not change the transaction. Ids holds each data set once.
                // For example, two records that are both in data set D give Ids = [D.Id].
                var args = new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.TransactionDataSetCopyTo,
                    RecordPairs = new Dictionary<ModelComponent, AFRecord>(duplicates),
                    InvokeHistory = true,
                    Ids = duplicates.Values.SelectMany(r => r.DataSets.Keys)
                        .Select(d => d.Id).Distinct().ToList()
                };

                // Runs even when Ids is empty, unlike ComponentUnDelete.
                IxlaRia.IxlaRiaDoc.ExecuteTransaction(args);
            }
            catch (AFException afe)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Removes deleted components from the data sets that hold their records.
        /// </summary>
        internal static void ComponentDelete(Dictionary<Guid, ModelComponent> deletes)
        {
            try
            {
                //Let DataSets handle deletion events in delete and undelete commands.
                if (IxlaRia.IxlaRiaDoc.UndoActive && AFCommandIds.Get().Contains(IxlaRia.IxlaRiaDoc.CurrentCommandId))
                {
                    IxlaRia.IxlaRiaDoc.Undo();
                    return;
                }

                if (IxlaRia.IxlaRiaDoc.RedoActive && AFCommandIds.Get().Contains(IxlaRia.IxlaRiaDoc.CurrentCommandId))
                {
                    IxlaRia.IxlaRiaDoc.Redo();
                    return;
                }

                // Collects only deleted components that carry an AFRecord, either in a Rhino
                // object's attribute user data or in a group's user data. Other components are
                // ignored.
                var callBackStorage = new Dictionary<ModelComponent, AFRecord>();
                foreach (var component in deletes)
                {
                    if (component.Value is RhinoObject && ((RhinoObject)component.Value).Attributes.UserData.Find(typeof(AFRecord)) is AFRecord record)
                    {
                        callBackStorage.Add((RhinoObject)component.Value, record);
                    }
                    else if (component.Value is Group && ((Group)component.Value).UserData.Find(typeof(AFRecord)) is AFRecord groupRecord)
                    {
                        callBackStorage.Add((Group)component.Value, groupRecord);
                    }
                }

                // When no deleted component carries a record, no transaction runs.
                if (callBackStorage.Count > 0)
                {
                    
                    var args = new AFTransactionEventArgs
                    {
                        RecordPairs = callBackStorage,
                        EventType = AFDataEventType.TransactionDataSetRemoveFrom,
                        InvokeHistory = true
                    };

                    IxlaRia.IxlaRiaDoc.ExecuteTransaction(args);
                }
            }
            catch (AFException afe)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }

        }

        /// <summary>
        /// Copies undeleted components and their records back into their data sets.
        /// </summary>
        internal static void ComponentUnDelete(Dictionary<ModelComponent, AFRecord> undeletes)
        {
            try
            {
                if (IxlaRia.IxlaRiaDoc.UndoActive && AFCommandIds.Get().Contains(IxlaRia.IxlaRiaDoc.CurrentCommandId))
                {
                    IxlaRia.IxlaRiaDoc.Undo();
                    return;
                }

                if (IxlaRia.IxlaRiaDoc.RedoActive && AFCommandIds.Get().Contains(IxlaRia.IxlaRiaDoc.CurrentCommandId))
                {
                    IxlaRia.IxlaRiaDoc.Redo();
                    return;
                }

                // IsRedo and IsUndo are copied from the document. They can be true here only when
                // the host is undoing or redoing a command that is not in AFCommandIds, because
                // the plugin-command case returned above.
                var args = new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.TransactionDataSetCopyTo,
                    RecordPairs = new Dictionary<ModelComponent, AFRecord>(undeletes),
                    InvokeHistory = true,
                    IsRedo = IxlaRia.IxlaRiaDoc.RedoActive,
                    IsUndo = IxlaRia.IxlaRiaDoc.UndoActive,
                    Ids = undeletes.Values.SelectMany(r => r.DataSets.Keys)
                        .Select(d => d.Id).Distinct().ToList()
                };

                // Skipped when no record names any data set. For example, an empty undeletes
                // dictionary gives an empty Ids list, and nothing runs.
                if (args.Ids.Count > 0)
                {
                    IxlaRia.IxlaRiaDoc.ExecuteTransaction(args);
                }
            }
            catch (AFException afe)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Adds newly tracked components to every data set that has IsTracking set. Each data set
        /// gets its own add transaction.
        /// </summary>
        internal static void ComponentTracking(List<ModelComponent> tracking)
        {
            try
            {
                // A new storage dictionary is built for each data set, so each component is added
                // only to the data sets whose filters it passes.
                var sets = IxlaRia.IxlaRiaDoc.ListDataSets();

                foreach (var ds in sets)
                {
                    var storage = new Dictionary<ModelComponent, AFRecord>();
                    if (ds.IsTracking)
                    {
                        // With no object-type filter and LayerIndex > -1, only Rhino objects on
                        // that layer are taken. With LayerIndex -1, every component is taken,
                        // including ones that are not Rhino objects.
                        if (ds.Settings.ObjectFilter == ObjectType.None)
                        {
                            if (ds.LayerIndex > -1)
                            {
                                foreach (var component in tracking)
                                {
                                    if (component is RhinoObject obj)
                                    {
                                        if (obj.Attributes.LayerIndex == ds.LayerIndex)
                                        {
                                            // Values are null because these components do not have
                                            // records yet.
                                            storage.Add(obj, null);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                foreach (var component in tracking)
                                {
                                    storage.Add(component, null);
                                }
                            }
                        }
                        else
                        {
                            foreach (var component in tracking)
                            {
                                if (component is RhinoObject obj)
                                {
                                    // The object type is compared to the filter with ==, not as a
                                    // flag test, so the filter must equal the object's type
                                    // exactly.
                                    if (obj.ObjectType == ds.Settings.ObjectFilter)
                                    {
                                        if (ds.LayerIndex > -1)
                                        {
                                            if (obj.Attributes.LayerIndex == ds.LayerIndex)
                                            {
                                                storage.Add(component, null);
                                            }
                                        }
                                        else
                                        {
                                            storage.Add(component, null);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The transaction names its target data set by DataSetName, and a data set
                    // whose filters matched nothing gets no transaction.
                    if (storage.Count > 0)
                    {                        
                        var args = new AFTransactionEventArgs
                        {
                            DataSetName = ds.Name,
                            RecordPairs = storage,
                            EventType = AFDataEventType.TransactionDataSetAddTo,
                            InvokeHistory = true
                        };
                        
                        IxlaRia.IxlaRiaDoc.ExecuteTransaction(args);
                    }
                }
            }
            catch (AFException afe)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Passes attribute changes of components that carry records to the data sets.
        /// </summary>
        internal static void ComponentAttributeChanged(Dictionary<ModelComponent, AFRecord> dict)
        {
            try
            {
                // Unlike the other handlers, this one steps the plugin history on any undo or
                // redo, not only for commands in AFCommandIds.
                if (IxlaRia.IxlaRiaDoc.UndoActive)
                {
                    IxlaRia.IxlaRiaDoc.Undo();
                    return;
                }

                if (IxlaRia.IxlaRiaDoc.RedoActive)
                {
                    IxlaRia.IxlaRiaDoc.Redo();
                    return;
                }

                var args = new AFTransactionEventArgs
                {
                    RecordPairs = dict,
                    EventType = AFDataEventType.RhinoObjectAttributeChanged,
                    InvokeHistory = true
                };

                IxlaRia.IxlaRiaDoc.ExecuteTransaction(args);
            }
            catch (AFException afe)
            {
                // Only AFException is caught here, so other exceptions reach the caller without
                // being wrapped.
                throw;
            }
        }

    }
}
