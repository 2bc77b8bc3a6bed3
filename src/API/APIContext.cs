/*
 * Keeps a per-client registry of the API data sets, categories and property types that clients
 * have opened, and reports changes to them through an internal event. Each lookup first searches
 * the calling client's registry by name. On a miss it asks the document whether the name exists,
 * loads the item through the transaction layer and registers it, then checks it out when write
 * access is requested. The check-out, check-in, delete, create and colour methods change an item's
 * lock state or registry entry and then raise OnAPIInternalDataEvent with arguments describing the
 * change. Document transaction events are converted and forwarded to IxlaRiaAPI between
 * RegisterEvents and UnRegisterEvents, and most failures leave as APIException.
 */
using IxlaRia.API.Events;
using IxlaRia.API.Types;
using IxlaRia.Kernel;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using static IxlaRia.IxlaRia;

namespace IxlaRia.API
{
    /// <summary>
    /// Each instance starts with three empty registries and fills them only through the lookup and
    /// create methods below, so an item is known here only after a client has asked for it by name
    /// or created it.
    /// </summary>
    internal class APIContext 
    {
        /// <summary>
        /// The outer key is the client id and the inner key is the data set Id. An inner dictionary
        /// is created holding its first entry, and the remove helper drops it once it empties, so
        /// within this class a client key never maps to an empty dictionary.
        /// </summary>
        internal Dictionary<Guid, Dictionary<Guid, APIDataSet>> ActiveAPIDataSets;
        /// <summary>
        /// Same two-level client id to item Id shape as the data set registry, and kept the same
        /// way by CategoryActiveAdd and CategoryActiveRemove.
        /// </summary>
        internal Dictionary<Guid, Dictionary<Guid, APICategory>> ActiveAPICategories;
        /// <summary>
        /// Same two-level shape again for property types, maintained by PropertyTypeActiveAdd and
        /// PropertyTypeActiveRemove.
        /// </summary>
        internal Dictionary<Guid, Dictionary<Guid, APIPropertyType>> ActiveAPIPropertyTypes;
        /// <summary>
        /// Raised only through APIDataEvent. The check-out, check-in, delete-from-context, data set
        /// create and client colour methods fill the arguments with the client id, name, event type
        /// and any lock, virtual or colour state that applies.
        /// </summary>
        internal event APIEvent.APIInternalEventHandler OnAPIInternalDataEvent;


        /// <summary>
        /// All three registries start empty, so the first lookup for any client always goes through
        /// the document and transaction path.
        /// </summary>
        internal APIContext()
        {
            ActiveAPIDataSets = new Dictionary<Guid, Dictionary<Guid, APIDataSet>>();
            ActiveAPICategories = new Dictionary<Guid, Dictionary<Guid, APICategory>>();
            ActiveAPIPropertyTypes = new Dictionary<Guid, Dictionary<Guid, APIPropertyType>>();
        }

        /// <summary>
        /// Subscribes to the document context's transaction event, and a second call would add a
        /// second subscription so each event would be handled twice. Each call must be matched by
        /// UnRegisterEvents, which removes one subscription per call.
        /// </summary>
        internal void RegisterEvents()
        {
            AFDocument.Instance.RhinoAppState.Context.IxlaRiaDataEvent += OnIxlaRiaDataEvent;
        }

        internal void UnRegisterEvents()
        {
            AFDocument.Instance.RhinoAppState.Context.IxlaRiaDataEvent -= OnIxlaRiaDataEvent;
        }

        /// <summary>
        /// The null-conditional invoke makes raising with no subscribers a no-op, so the methods
        /// below can call this without checking for listeners.
        /// </summary>
        public void APIDataEvent(object sender, APIInternalEventArgs e) => OnAPIInternalDataEvent?.Invoke(sender, e);


        /// <summary>
        /// Converts each document transaction into APIEventArgs and forwards it only when the
        /// conversion yields a type other than None, so transactions with no API meaning are
        /// dropped. An APIException from the conversion or dispatch is wrapped as an AFException
        /// and displayed instead of being thrown back into the event source. Exceptions of other
        /// types are not caught here.
        /// </summary>
        internal void OnIxlaRiaDataEvent(object sender, AFTransactionEventArgs e)
        {
            try
            {
                APIEventArgs arg = new APIEventArgs(e);

                if (arg.EventType != APIEventType.None)
                {
                    IxlaRiaAPI.InvokeDataEvent(this, arg);
                }
            }
            catch (APIException ex)
            {
                IxlaRiaUtilities.DisplayAFException(new AFException(ex));
            }
        }

        /// <summary>
        /// Adding is idempotent by Id: when the client already holds an entry with the same Id, the
        /// existing instance stays and the new one is ignored. Every exception is rethrown wrapped
        /// in an APIException.
        /// </summary>
        private void DataSetActiveAdd(APIDataSet dataSet)
        {
            try
            {
                if (ActiveAPIDataSets.TryGetValue(dataSet.ClientId, out var activeDataSets))
                {
                    if (!activeDataSets.ContainsKey(dataSet.Id))
                    {
                        activeDataSets.Add(dataSet.Id, dataSet);
                    }
                }
                else
                {
                    // The first item registered for a client creates that client's inner
                    // dictionary already holding the item, which keeps the rule that inner
                    // dictionaries are never empty.
                    ActiveAPIDataSets[dataSet.ClientId] = new Dictionary<Guid, APIDataSet> { { dataSet.Id, dataSet } };
                }
            }
            catch (Exception e) 
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// A client or Id that is not registered is a silent no-op. Only ArgumentNullException and
        /// KeyNotFoundException are wrapped, an APIException passes through unchanged, and any
        /// other exception type propagates as it is.
        /// </summary>
        private void DataSetActiveRemove(APIDataSet dataSet)
        {
            try
            {
                if (ActiveAPIDataSets.TryGetValue(dataSet.ClientId, out var activeDataSets) && activeDataSets.ContainsKey(dataSet.Id))
                {
                    if (!activeDataSets.Remove(dataSet.Id))
                    {
                        string message = $"Failed to remove API DataSet '{dataSet.Name}' from active API data.";
                        throw new APIException(APIExceptionCode.Failed, message);
                    }

                    // Dropping the client's entry once its last data set is gone keeps the
                    // non-empty rule, so DataSetListNames and DataSetGetActive treat the client as
                    // having no registry at all.
                    if (activeDataSets.Count == 0)
                    {
                        ActiveAPIDataSets.Remove(dataSet.ClientId);
                    }
                }
            }
            catch (ArgumentNullException e)
            {
                throw new APIException(e);
            }
            catch (KeyNotFoundException e)
            {
                throw new APIException(e);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Merges the document's active data set names with this client's registered names, adding
        /// virtual ones only when includeVirtual is true. For example, document names ["A","B"]
        /// plus registered "B" (not virtual) and "C" (virtual) with includeVirtual false give
        /// ["A","B","B"], which Distinct reduces to ["A","B"]. The names come back in a new list.
        /// </summary>
        internal List<string> DataSetListNames(Guid cliendId, bool includeVirtual)
        {
            /*
             * Never return a null value!
             * It needs to be an empty table.
             */
            try
            {

                List<string> names = IxlaRiaDoc.ListActiveDataSetNames();

                // A client with no registry entry gets only the document's names, and the result
                // is still a list rather than null.
                if (ActiveAPIDataSets.TryGetValue(cliendId, out var activeDataSets))
                {
                    foreach (KeyValuePair<Guid, APIDataSet> kvp in activeDataSets)
                    {
                        if (includeVirtual)
                        {
                            names.Add(kvp.Value.Name);
                        }
                        else
                        {
                            if (!kvp.Value.IsVirtual)
                            {
                                names.Add(kvp.Value.Name);
                            }
                        }
                    }
                }

                return names.Distinct().ToList();
            }
            catch (ArgumentNullException)
            {
                throw;
            }
        }

        /// <summary>
        /// Looks up a data set by exact, case-sensitive name, searching the client's registry
        /// before the document. A registered item is refreshed with TryGetUpdate before it is
        /// returned. An item found only in the document is loaded through APITransactions and
        /// registered, so later lookups take the first branch. With toWrite set, either path checks
        /// the item out before returning it. A name found in neither place raises an APIException
        /// with the Warning code, and an AFException is rewrapped.
        /// </summary>
        internal APIDataSet DataSetGetActive(Guid clientId, string dataSetName, bool toWrite)
        {
            try
            {
                // The Any guard ensures that FirstOrDefault on the next line finds a match.
                // Otherwise it would return a default pair whose Value is null.
                if (ActiveAPIDataSets.TryGetValue(clientId, out var activeDataSets) && activeDataSets.Any(p => p.Value.Name == dataSetName))
                {
                    // When several registered data sets share a name, the first one the dictionary
                    // enumerates is returned.
                    APIDataSet dataSet = activeDataSets.FirstOrDefault(p => p.Value.Name == dataSetName).Value;

                    dataSet.TryGetUpdate(); // Stops the warning exception thrown by virtual items.

                    if (toWrite)
                    {
                        dataSet.CheckOut();
                    }

                    return dataSet;
                }
                else
                {
                    // On a registry miss, whether the document holds the name decides between
                    // loading the data set and raising the not-found warning.
                    if (IxlaRiaDoc.ContainsDataSet(dataSetName))
                    {
                        APIDataSet dataSet = APITransactions.DataSetGet(clientId, dataSetName);
                        DataSetActiveAdd(dataSet);

                        if (toWrite)
                        {
                            dataSet.CheckOut();
                        }

                        return dataSet;
                    }
                    else
                    {
                        string message = $"An IxlaRia DataSet with name '{dataSetName}' could not be found.";
                        throw new APIException(APIExceptionCode.Warning, message);
                    }
                }
            }
            catch (AFException e)
            {
                throw new APIException(e);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates the data set through APITransactions, registers it for the client, and then
        /// raises a DataSetNew event. Argument, duplicate-name, format, expression and SQLite
        /// failures are rewrapped as APIException, while an APIException from creation or
        /// registration passes through unchanged.
        /// </summary>
        internal APIDataSet DataSetCreate(Guid clientId, string name, APIDataSetSettings settings)
        {
            DataTable dataTable = new();

            try
            {
                APIDataSet apiDataSet = APITransactions.DataSetCreate(clientId, name, settings);
                DataSetActiveAdd(apiDataSet);

                foreach (DataColumn column in apiDataSet.DataSetDataTable.Columns)
                {
                    AFAttribute attribute = column.ColumnName switch
                    {
                        "ID" => new AFAttribute("ID", Guid.Empty, Guid.Empty, AFAttributeType.String, AFObjectPropertyType.None, false, false),
                        _ => new AFAttribute(column.ColumnName, Guid.Empty, Guid.Empty, AFAttributeType.String, AFObjectPropertyType.None, false, false),
                    };
                }

                // The event reports IsLocked and IsVirtual as true whatever the new data set's own
                // flags are, and it carries the data set's Id and settings.
                APIInternalEventArgs eventArgs = new APIInternalEventArgs()
                {
                    ClientId = clientId,
                    Name = apiDataSet.Name,
                    Id = apiDataSet.Id,
                    DataSetSettings = apiDataSet.Settings,
                    EventType = APIEventType.DataSetNew,
                    DataSetDataTable = dataTable,
                    IsLocked = true,
                    IsVirtual = true,
                };

                APIDataEvent(this, eventArgs);

                return apiDataSet;
            }
            catch (APIException)
            {
                throw;
            }
            catch (ArgumentNullException e)
            {
                throw new APIException(e);
            }
            catch (ArgumentException e)
            {
                throw new APIException(e);
            }
            catch (DuplicateNameException e)
            {
                throw new APIException(e);
            }
            catch (FormatException e)
            {
                throw new APIException(e);
            }
            catch (InvalidExpressionException e)
            {
                throw new APIException(e);
            }
            catch (SQLiteException e)
            {
                throw new APIException(e);
            }
            finally { dataTable.Dispose(); }
        }

        /// <summary>
        /// Indexing the registry directly throws KeyNotFoundException when the client has no entry,
        /// and only APIException is caught here, so that exception reaches the caller unchanged.
        /// Only a registered, unlocked data set with a non-null DataSet is checked out and
        /// announced. Any other case returns without doing anything.
        /// </summary>
        internal void DataSetCheckOut(APIDataSet dataSet)
        {
            try
            {
                if (ActiveAPIDataSets[dataSet.ClientId].ContainsKey(dataSet.Id))
                {
                    if (!dataSet.IsLocked && dataSet.DataSet != null)
                    {
                        dataSet.CheckOut();

                        APIInternalEventArgs eventArgs = new APIInternalEventArgs()
                        {
                            ClientId = dataSet.ClientId,
                            Name = dataSet.Name,
                            DataSetSettings = dataSet.Settings,
                            DataSetDataTable = dataSet.DataSetDataTable,
                            EventType = APIEventType.DataSetCheckOut,
                        };

                        APIDataEvent(this, eventArgs);
                    }
                }
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// A registered data set that is locked and has a DataSet gets its table refreshed, is
        /// checked in, and is announced with a DataSetCheckIn event. In every other registered case
        /// CheckIn(true) still runs but no event is raised. A client missing from the registry
        /// throws KeyNotFoundException from the indexer.
        /// </summary>
        internal void DataSetCheckIn(APIDataSet dataSet)
        {
            try
            {
                if (ActiveAPIDataSets[dataSet.ClientId].ContainsKey(dataSet.Id))
                {
                    if (dataSet.IsLocked && dataSet.DataSet != null)
                    {
                        // The table is rebuilt before CheckIn runs, so the event below carries the
                        // table as it stood while the data set was still locked.
                        dataSet.DataSetDataTable = IxlaRiaUtilities.GetDataTable(dataSet);
                        dataSet.CheckIn(true);

                        APIInternalEventArgs eventArgs = new APIInternalEventArgs()
                        {
                            ClientId = dataSet.ClientId,
                            Name = dataSet.Name,
                            Attributes = dataSet.Attributes,
                            DataSetDataTable = dataSet.DataSetDataTable,
                            EventType = APIEventType.DataSetCheckIn,
                        };

                        APIDataEvent(this, eventArgs);
                    }
                    else
                    {
                        dataSet.CheckIn(true);
                    }
                }
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes a data set from the client's registry. A locked, non-virtual data set first has
        /// its pending changes rolled back and is checked in, then an event is raised:
        /// DataSetDelete for a virtual data set and DataSetCheckIn otherwise. An unlocked data set
        /// is only unregistered and no event is raised. Any exception other than APIException is
        /// rewrapped.
        /// </summary>
        internal void DataSetDeleteFromContext(APIDataSet dataSet)
        {
            try
            {
                if (ActiveAPIDataSets.TryGetValue(dataSet.ClientId, out var activeDataSets) && activeDataSets.ContainsKey(dataSet.Id))
                {
                    if (dataSet.IsLocked)
                    {
                        if (!dataSet.IsVirtual)
                        {
                            dataSet.Rollback();
                            dataSet.CheckIn(true);
                        }

                        DataSetActiveRemove(dataSet);

                        // The arguments are read from the data set object after it has been
                        // unregistered, so the event still names it even though it is gone from
                        // the registry.
                        APIInternalEventArgs eventArgs = new APIInternalEventArgs()
                        {
                            ClientId = dataSet.ClientId,
                            Name = dataSet.Name,
                            Attributes = dataSet.Attributes,
                            IsVirtual = dataSet.IsVirtual,
                        };

                        if (dataSet.IsVirtual)
                        {
                            eventArgs.EventType = APIEventType.DataSetDelete;
                        }
                        else
                        {
                            eventArgs.EventType = APIEventType.DataSetCheckIn;
                        }

                        APIDataEvent(this, eventArgs);
                    }
                    else
                    {
                        DataSetActiveRemove(dataSet);
                    }
                }
            }
            catch (APIException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new APIException(e);
            }
        }

        /* Categories */

        internal void CategoryCheckOut(APICategory category)
        {
            // The registry indexer throws KeyNotFoundException for an unknown client, and only
            // AFException is rewrapped, so that case propagates unchanged. A registered, unlocked
            // category with a non-null Category is checked out, and a CategoryUpdate event reports
            // its colour, its lock state after check-out and its client's colour looked up from
            // APIManager.
            try
            {
                if (ActiveAPICategories[category.ClientId].ContainsKey(category.Id))
                {
                    if (!category.IsLocked && category.Category != null)
                    {
                        category.CheckOut();

                        APIInternalEventArgs eventArgs = new APIInternalEventArgs()
                        {
                            ClientId = category.ClientId,
                            Name = category.Category.Name,
                            Id = category.Id,
                            APIClientColour = IxlaRiaDoc.APIManager.GetIxlaRiaClient(category.ClientId).Colour.ToAPIColour(),
                            Colour = category.Colour,
                            IsLocked = category.IsLocked,
                            IsVirtual = category.IsVirtual,
                            EventType = APIEventType.CategoryUpdate,
                        };

                        APIDataEvent(this, eventArgs);
                    }
                }
            }
            catch (AFException e)
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// The registry indexer sits outside the try, so an unknown client throws
        /// KeyNotFoundException directly. Check-in raises the same CategoryUpdate event type as
        /// check-out, and listeners can tell the two apart by the IsLocked value read after
        /// CheckIn. An unlocked category or a null Category does nothing.
        /// </summary>
        internal void CategoryCheckIn(APICategory category)
        {
            if (ActiveAPICategories[category.ClientId].ContainsKey(category.Id))
            {
                if (category.IsLocked && category.Category != null)
                {
                    try
                    {
                        category.CheckIn(true);

                        APIInternalEventArgs eventArgs = new APIInternalEventArgs()
                        {
                            ClientId = category.ClientId,
                            Name = category.Category.Name,
                            Id = category.Id,
                            APIClientColour = IxlaRiaDoc.APIManager.GetIxlaRiaClient(category.ClientId).Colour.ToAPIColour(),
                            Colour = category.Colour,
                            IsLocked = category.IsLocked,
                            IsVirtual = category.IsVirtual,
                            EventType = APIEventType.CategoryUpdate,
                        };

                        APIDataEvent(this, eventArgs);
                    }
                    catch (AFException e)
                    {
                        throw new APIException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same lookup order as DataSetGetActive: an exact name match in the registry,
        /// then the document, then the not-found Warning. Only APIException is caught and rethrown,
        /// so an exception of any other type from the document or transaction calls reaches the
        /// caller unwrapped.
        /// </summary>
        internal APICategory CategoryGetActive(Guid clientId, string name, bool toWrite)
        {
            try
            {
                if (ActiveAPICategories.TryGetValue(clientId, out var activeCategories) && activeCategories.Any(p => p.Value.Name == name))
                {
                    APICategory active = activeCategories.FirstOrDefault(p => p.Value.Name == name).Value;

                    active.TryGetUpdate(); // Stops the warning exception thrown by virtual items.

                    if (toWrite)
                    {
                        active.CheckOut();
                    }

                    return active;
                }
                else
                {

                    if (IxlaRiaDoc.ContainsCategory(name))
                    {
                        APICategory category = APITransactions.CategoryGet(clientId, name);
                        CategoryActiveAdd(category);

                        if (toWrite)
                        {
                            category.CheckOut();
                        }

                        return category;
                    }
                    else
                    {
                        string message = $"A Category with name '{name}' could not be found.";
                        throw new APIException(APIExceptionCode.Warning, message);
                    }
                }
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Idempotent by Id, the same as the data set helper. Only ArgumentNullException and
        /// KeyNotFoundException are rewrapped as APIException.
        /// </summary>
        private void CategoryActiveAdd(APICategory category)
        {
            try
            {
                if (ActiveAPICategories.TryGetValue(category.ClientId, out var activeCategories))
                {
                    if (!activeCategories.ContainsKey(category.Id))
                    {
                        activeCategories.Add(category.Id, category);
                    }
                }
                else
                {
                    ActiveAPICategories[category.ClientId] = new Dictionary<Guid, APICategory> { { category.Id, category } };
                }
            }
            catch (ArgumentNullException e)
            {
                throw new APIException(e);
            }
            catch (KeyNotFoundException e)
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// Creates and registers the category but raises no event, unlike DataSetCreate. Listeners
        /// only learn of the category through later check-out, check-in or delete calls.
        /// </summary>
        internal APICategory CategoryCreate(Guid clientId, string name, APIColour colour)
        {
            try
            {
                APICategory category = APITransactions.CategoryCreate(clientId, name, colour);

                CategoryActiveAdd(category);

                return category;
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Performs the same merge and Distinct as DataSetListNames, but any exception here,
        /// including ArgumentNullException, is rewrapped as APIException instead of being rethrown
        /// as it is.
        /// </summary>
        internal List<string> CategoryListNames(Guid clientId, bool includeVirtual)
        {
            try
            {
                List<string> names = IxlaRiaDoc.ListActiveCategoryNames();

                if (ActiveAPICategories.TryGetValue(clientId, out var activeCategories))
                {
                    foreach (KeyValuePair<Guid, APICategory> kvp in activeCategories)
                    {
                        if (includeVirtual)
                        {
                            names.Add(kvp.Value.Name);
                        }
                        else
                        {
                            if (!kvp.Value.IsVirtual)
                            {
                                names.Add(kvp.Value.Name);
                            }
                        }
                    }
                }

                return names.Distinct().ToList();
            }
            catch (Exception e)
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// Follows the same pattern as DataSetDeleteFromContext. A locked, non-virtual category is
        /// rolled back and checked in, then unregistered, and the event type is CategoryDelete when
        /// virtual and CategoryUpdate otherwise. The event also carries the category colour and the
        /// client colour. An unlocked category is only unregistered.
        /// </summary>
        internal void CategoryDeleteFromContext(APICategory category)
        {
            try
            {
                if (ActiveAPICategories.TryGetValue(category.ClientId, out var activeCategories) && activeCategories.ContainsKey(category.Id))
                {
                    if (category.IsLocked)
                    {
                        if (!category.IsVirtual)
                        {
                            category.Rollback();
                            category.CheckIn(true);
                        }

                        CategoryActiveRemove(category);

                        APIInternalEventArgs eventArgs = new APIInternalEventArgs()
                        {
                            ClientId = category.ClientId,
                            Name = category.Name,
                            APIClientColour = IxlaRiaDoc.APIManager.GetIxlaRiaClient(category.ClientId).Colour.ToAPIColour(),
                            Colour = category.Colour,
                            IsLocked = category.IsLocked,
                            IsVirtual = category.IsVirtual,
                        };

                        if (category.IsVirtual)
                        {
                            eventArgs.EventType = APIEventType.CategoryDelete;
                        }
                        else
                        {
                            eventArgs.EventType = APIEventType.CategoryUpdate;
                        }

                        APIDataEvent(this, eventArgs);
                    }
                    else
                    {
                        CategoryActiveRemove(category);
                    }
                }
            }
            catch (APIException)
            {
                throw;
            }
            catch (ArgumentNullException e)
            {
                throw new APIException(e);
            }
            catch (KeyNotFoundException e)
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// There is no ContainsKey guard here, so for a registered client an Id that is not present
        /// makes Remove return false and raises an APIException with the Failed code. A client with
        /// no entry at all is a silent no-op.
        /// </summary>
        private void CategoryActiveRemove(APICategory category)
        {
            try
            {
                if (ActiveAPICategories.TryGetValue(category.ClientId, out var activeCategories))
                {
                    if (!activeCategories.Remove(category.Id))
                    {
                        string message = $"Failed to remove API Category '{category.Name}' from active API data.";
                        throw new APIException(APIExceptionCode.Failed, message);
                    }

                    if (activeCategories.Count == 0)
                    {
                        // Dropping the empty inner dictionary keeps the non-empty rule for the
                        // category registry.
                        ActiveAPICategories.Remove(category.ClientId);
                    }
                }
            }
            catch (APIException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new APIException(e);
            }
        }

        /* Property Types */

        internal void PropertyTypeCheckOut(APIPropertyType propertyType)
        {
            // The registry indexer sits outside the try, so an unknown client throws
            // KeyNotFoundException unwrapped. Unlike the data set and category versions, there is
            // no null check on the wrapped object, so any registered, unlocked property type is
            // checked out. A PropertyTypeUpdate event then reports its lock state and the client
            // colour.
            if (ActiveAPIPropertyTypes[propertyType.ClientId].ContainsKey(propertyType.Id))
            {
                if (!propertyType.IsLocked)
                {
                    try
                    {
                        propertyType.CheckOut();

                        APIInternalEventArgs eventArgs = new APIInternalEventArgs()
                        {
                            ClientId = propertyType.ClientId,
                            Name = propertyType.Name,
                            EventType = APIEventType.PropertyTypeUpdate,
                            APIClientColour = IxlaRiaDoc.APIManager.GetIxlaRiaClient(propertyType.ClientId).Colour.ToAPIColour(),
                            IsLocked = propertyType.IsLocked,
                            IsVirtual = propertyType.IsVirtual,
                        };

                        APIDataEvent(this, eventArgs);
                    }
                    catch (AFException e)
                    {
                        throw new APIException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only for a registered, locked property type. It checks the item in and raises a
        /// PropertyTypeUpdate event, taking the name from the wrapped PropertyType rather than from
        /// the API item.
        /// </summary>
        internal void PropertyTypeCheckIn(APIPropertyType propertyType)
        {
            if (ActiveAPIPropertyTypes[propertyType.ClientId].ContainsKey(propertyType.Id))
            {
                if (propertyType.IsLocked)
                {
                    try
                    {
                        propertyType.CheckIn(true);

                        APIInternalEventArgs eventArgs = new APIInternalEventArgs()
                        {
                            ClientId = propertyType.ClientId,
                            Name = propertyType.PropertyType.Name,
                            EventType = APIEventType.PropertyTypeUpdate,
                            APIClientColour = IxlaRiaDoc.APIManager.GetIxlaRiaClient(propertyType.ClientId).Colour.ToAPIColour(),
                            IsLocked = propertyType.IsLocked,
                            IsVirtual = propertyType.IsVirtual,
                        };

                        APIDataEvent(this, eventArgs);
                    }
                    catch (AFException e)
                    {
                        throw new APIException(e);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same lookup order as the data set and category versions, but every exception is
        /// caught and rethrown wrapped in a new APIException. This includes the not-found Warning
        /// thrown below, which therefore reaches callers only as an inner exception.
        /// </summary>
        internal APIPropertyType PropertyTypeGetActive(Guid clientId, string name, bool toWrite)
        {
            try
            {
                if (ActiveAPIPropertyTypes.TryGetValue(clientId, out var activePropertyTypes) && activePropertyTypes.Any(p => p.Value.Name == name))
                {
                    APIPropertyType active = activePropertyTypes.FirstOrDefault(p => p.Value.Name == name).Value;

                    active.TryGetUpdate(); // Stops the warning exception thrown by virtual items.

                    if (toWrite)
                    {
                        active.CheckOut();
                    }

                    return active;
                }
                else
                {

                    if (IxlaRiaDoc.ContainsPropertyType(name))
                    {
                        APIPropertyType propertyType = APITransactions.PropertyTypeGet(clientId, name);
                        PropertyTypeActiveAdd(propertyType);
                        if (toWrite)
                        {
                            propertyType.CheckOut();
                        }
                        return propertyType;
                    }
                    else
                    {
                        string message = $"A Property Type with name '{name}' could not be found.";
                        throw new APIException(APIExceptionCode.Warning, message);
                    }
                }
            }
            catch (Exception e)
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// Creates and registers the property type without raising an event, the same as
        /// CategoryCreate.
        /// </summary>
        internal APIPropertyType PropertyTypeCreate(Guid clientId, string name, APIPropertyBaseType baseType)
        {
            try
            {
                APIPropertyType propertyType = APITransactions.PropertyTypeCreate(clientId, name, baseType);
                PropertyTypeActiveAdd(propertyType);
                return propertyType;
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// A locked, non-virtual property type is rolled back and checked in before it is
        /// unregistered. The event carries only the client id, the name and the type:
        /// PropertyTypeDelete when virtual and PropertyTypeUpdate otherwise. An unlocked property
        /// type is unregistered silently.
        /// </summary>
        internal void PropertyTypeDeleteFromContext(APIPropertyType propertyType)
        {
            try
            {
                if (ActiveAPIPropertyTypes.TryGetValue(propertyType.ClientId, out var activePropertyTypes) && activePropertyTypes.ContainsKey(propertyType.Id))
                {
                    if (propertyType.IsLocked)
                    {
                        if (!propertyType.IsVirtual)
                        {
                            propertyType.Rollback();
                            propertyType.CheckIn(true);
                        }

                        PropertyTypeActiveRemove(propertyType);

                        APIInternalEventArgs eventArgs = new APIInternalEventArgs()
                        {
                            ClientId = propertyType.ClientId,
                            Name = propertyType.Name,
                        };

                        if (propertyType.IsVirtual)
                        {
                            eventArgs.EventType = APIEventType.PropertyTypeDelete;
                        }
                        else
                        {
                            eventArgs.EventType = APIEventType.PropertyTypeUpdate;
                        }

                        APIDataEvent(this, eventArgs);
                    }
                    else
                    {
                        PropertyTypeActiveRemove(propertyType);
                    }
                }
            }
            catch (APIException)
            {
                throw;
            }
            catch (ArgumentNullException e)
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// The ContainsKey guard makes an unknown client or Id a silent no-op, unlike
        /// CategoryActiveRemove. Any non-API exception is rewrapped.
        /// </summary>
        private void PropertyTypeActiveRemove(APIPropertyType propertyType)
        {
            try
            {
                if (ActiveAPIPropertyTypes.TryGetValue(propertyType.ClientId, out var activePropertyTypes) && activePropertyTypes.ContainsKey(propertyType.Id))
                {
                    if (!activePropertyTypes.Remove(propertyType.Id))
                    {
                        string message = $"Failed to remove API PropertyType '{propertyType.Name}' from active API data.";
                        throw new APIException(APIExceptionCode.Failed, message);
                    }

                    if (activePropertyTypes.Count == 0)
                    {
                        ActiveAPIPropertyTypes.Remove(propertyType.ClientId);
                    }
                }
            }
            catch (APIException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// Idempotent by Id, the same as the other add helpers, with every exception rewrapped as
        /// APIException.
        /// </summary>
        private void PropertyTypeActiveAdd(APIPropertyType propertyType)
        {
            try
            {
                if (ActiveAPIPropertyTypes.TryGetValue(propertyType.ClientId, out var activePropertyTypes))
                {
                    if (!activePropertyTypes.ContainsKey(propertyType.Id))
                    {
                        activePropertyTypes.Add(propertyType.Id, propertyType);
                    }
                }
                else
                {
                    ActiveAPIPropertyTypes[propertyType.ClientId] = new Dictionary<Guid, APIPropertyType> { { propertyType.Id, propertyType } };
                }
            }
            catch (Exception e)
            {
                throw new APIException(e);
            }
        }

        /// <summary>
        /// Performs the same document-plus-registry merge as DataSetListNames and returns a list,
        /// never null. With an empty registry and no document names, the result is an empty list.
        /// </summary>
        internal List<string> PropertyTypeListNames(Guid cliendId, bool includeVirtual)
        {
            /*
             * Never return a null value!
             * It needs to be an empty table.
             */
            try
            {

                List<string> names = IxlaRiaDoc.ListActivePropertyTypeNames();

                if (ActiveAPIPropertyTypes.TryGetValue(cliendId, out var activePropertyTypes))
                {
                    foreach (KeyValuePair<Guid, APIPropertyType> kvp in activePropertyTypes)
                    {
                        if (includeVirtual)
                        {
                            names.Add(kvp.Value.Name);
                        }
                        else
                        {
                            if (!kvp.Value.IsVirtual)
                            {
                                names.Add(kvp.Value.Name);
                            }
                        }
                    }
                }

                return names.Distinct().ToList();
            }
            catch (ArgumentNullException)
            {
                throw;
            }
        }

        /// <summary>
        /// Touches none of the registries and only announces the new client colour. Unlike the item
        /// events, the arguments carry no name, Id or lock state.
        /// </summary>
        internal void ClientColourChanged(Guid clientId, APIColour colour)
        {
            APIInternalEventArgs eventArgs = new APIInternalEventArgs()
            {
                ClientId = clientId,
                EventType = APIEventType.ClientColourChanged,
                APIClientColour = colour
            };

            APIDataEvent(this, eventArgs);
        }
    }
}
