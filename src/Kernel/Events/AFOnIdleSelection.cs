/*
 * Turns component selection changes into plugin selection events raised through
 * RhinoAppState.Context.IxlaRiaObjectSelectedEvent. Select finds the AFRecord behind each selected
 * component, using the records of the groups an object belongs to rather than the object's own
 * record. It then builds a map from each data set id to the ids of the selected components in it.
 * DeSelect forwards the raw component list without looking up records.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino.DocObjects;

namespace IxlaRia.Kernel.Events
{
    public static class AFOnIdleSelection
    {
        /// <summary>
        /// A null list throws, while an empty list raises no event.
        /// </summary>
        public static void Select(object sender, List<ModelComponent> components)
        {
            try
            {

                if (components == null)
                {
                    throw (new ArgumentNullException(nameof(components), IxlaRia.GetTranslationString(AF_Lang_Exception.ArgumentNullException)));
                }

                if (components.Count > 0)
                {
                    // A concurrent dictionary because the parallel loop writes from several
                    // threads. TryAdd ignores repeats, so a group reached through two selected
                    // members is stored once.
                    var recordPair = new ConcurrentDictionary<ModelComponent, AFRecord>();

                    //Parallel loop
                    Parallel.For(0, components.Count, i =>
                    {
                        //Handle clickable child parts to the parent
                        if (components[i] is RhinoObject robject)
                        {
                            // When an object belongs to groups, only the records of those groups
                            // are used and the object's own record is ignored, so clicking a
                            // member selects the whole group.
                            if (robject.Attributes.GetGroupList() is int[] groups && groups.Length > 0)
                            {
                                for (int g = 0; g < groups.Length; g++)
                                {
                                    var group = IxlaRia.IxlaRiaDoc.RhinoDocument.Groups.FindIndex(groups[g]);
                                    if (group.UserData.Find(typeof(AFRecord)) is AFRecord groupRecord)
                                    {
                                        // ComponentId is written onto the shared record before
                                        // storing it; the grouping loop below reports this id as
                                        // the selected component.
                                        groupRecord.ComponentId = group.Id;
                                        recordPair.TryAdd(group, groupRecord);
                                    }
                                }
                            }
                            else
                            {
                                if (robject.Attributes.UserData.Find(typeof(AFRecord)) is AFRecord record)
                                {
                                    record.ComponentId = robject.Id;
                                    recordPair.TryAdd(robject, record);
                                }
                            }
                        }
                        else if (components[i] is Group grp)
                        {
                            if (grp.UserData.Find(typeof(AFRecord)) is AFRecord groupRecord)
                            {
                                groupRecord.ComponentId = grp.Id;
                                recordPair.TryAdd(grp, groupRecord);
                            }
                        }
                    });

                    if (recordPair.Count > 0)
                    {
                        var selArgs = new AFSelectionEventArgs
                        {
                            Type = AFSelectionEventType.Select,
                            SelectionDict = new ConcurrentDictionary<Guid, ConcurrentHashSet<Guid>>()
                        };


                        IEnumerable<Guid> dataids;
                        if (recordPair.Values.Any())
                        {
                            // Every data set id named by any collected record, each listed once.
                            dataids = recordPair.Values.SelectMany(x => x.ListDataSetIDs().Distinct()).Distinct();
                        }
                        else
                        {
                            return;
                        }

                        // Inverts the mapping. For example, group G in data sets A and B and
                        // object O in A give A → {G, O} and B → {G}.
                        Parallel.ForEach(dataids, id =>
                        {
                            var rIds = new ConcurrentHashSet<Guid>();

                            Parallel.ForEach(recordPair, pair =>
                            {
                                if (pair.Value.ListDataSetIDs().Contains(id))
                                {
                                    rIds.Add(pair.Value.ComponentId);
                                }
                            });

                            selArgs.SelectionDict.TryAdd(id, rIds);
                        });

                        // When the collected records name no data sets, the dictionary stays empty
                        // and no event is raised.
                        if (!selArgs.SelectionDict.IsEmpty)
                        {
                            IxlaRia.IxlaRiaDoc.RhinoAppState.Context.IxlaRiaObjectSelectedEvent(sender, selArgs);
                        }
                    }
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
        /// Raises a deselect event carrying the components as given in RhinoObjects; SelectionDict
        /// is not set.
        /// </summary>
        public static void DeSelect(object sender, List<ModelComponent> components)
        {
            try
            {
                if (components == null)
                {
                    throw (new ArgumentNullException(nameof(components), IxlaRia.GetTranslationString(AF_Lang_Exception.ArgumentNullException)));
                }

                if (components.Count > 0)
                {
                    var selArgs = new AFSelectionEventArgs
                    {
                        Type = AFSelectionEventType.DeSelect,
                        RhinoObjects = components
                    };

                    IxlaRia.IxlaRiaDoc.RhinoAppState.Context.IxlaRiaObjectSelectedEvent(sender, selArgs);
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
    }
}
