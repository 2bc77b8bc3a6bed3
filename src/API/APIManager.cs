using IxlaRia.API.Events;
using IxlaRia.API.Types;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types;
using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Clients;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using IxlaRia.RhinoCommands;
using IxlaRia.UI.Panels;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Remoting.Channels;

namespace IxlaRia.API
{
    /// <summary>
    /// Manages data transactions between tools
    /// </summary>
    internal class APIManager
    {
        /// <summary>
        /// A collection of clients registered on an INTERNAL_API are registered as clients
        /// </summary>
        internal Dictionary<Guid, AFClient> RegisteredClients;

        /// <summary>
        /// Shared context that forwards data requests and raises client events; one instance serves
        /// every registered client.
        /// </summary>
        internal APIContext API_Context;

        internal APIManager()
        {
            // Keyed by the Guid handed back from TryRegister, so every later call identifies its
            // client by that key.
            RegisteredClients = new Dictionary<Guid, AFClient>();
            API_Context = new APIContext();
        }

        /// <summary>
        /// Register an external plugin/c# client on an INTERNAL_API
        /// </summary>
        /// <param name="name">The name of the client</param>
        /// <returns>When a client registers on an INTERNAL_API, upon success a unique ID is provided</returns>
        internal Guid TryRegister(string name, APIColour colour)
        {
            try
            {
                // Registration is idempotent by name: a second TryRegister with the same name
                // returns the existing Id and the new colour is ignored. FirstOrDefault on a
                // dictionary yields a default pair whose Value is null, which is what the null
                // check relies on.
                AFClient client = RegisteredClients.Where(c => c.Value.Name == name).FirstOrDefault().Value;
                if (client != null)
                {
                    return client.Id;
                }     

                // A fresh Guid per new name keeps ids unique even when two clients differ only in
                // colour.
                Guid id = Guid.NewGuid();
                RegisteredClients.Add(id, new AFClient(id, name, colour.ToAFColour()));
                // Only the first client subscribes the shared context, so every event reaches the
                // API once while any client is registered; the last one to leave unsubscribes it.
                if (RegisteredClients.Count == 1)
                {
                    API_Context.RegisterEvents();
                }
                return id;
            }
            catch(ArgumentNullException ex)
            {
                throw;
            }
            catch (ArgumentException ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Un-register an external client. 
        /// </summary>
        /// <param name="clientId">The client's ID</param>
        /// <returns>States whether un-registration was successful</returns>
        internal bool TryUnRegister(Guid clientId)
        {
            try
            {
                if (RegisteredClients.ContainsKey(clientId))
                {
                    bool ret = RegisteredClients.Remove(clientId);
                    // Events are only torn down when the last client leaves; unregistering one of
                    // several clients keeps them live for the rest.
                    if (RegisteredClients.Count == 0)
                    {
                        API_Context.UnRegisterEvents();
                    } 

                    return ret;
                }

                // An unknown id throws rather than returning false, so a false return only comes
                // from Remove itself.
                throw new APIException(APIExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ClientNotRegistered));
            }
            catch (ArgumentNullException ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Updates the stored colour and then notifies the context so panels can repaint this
        /// client's items.
        /// </summary>
        internal bool TryChangeClientColour(Guid clientId, APIColour colour)
        {
            try
            {
                if(RegisteredClients.ContainsKey(clientId))
                {
                    RegisteredClients[clientId].Colour = new AFColour(colour);
                    // Raised after the dictionary update so listeners that read the client back
                    // see the new colour.
                    API_Context.ClientColourChanged(clientId, colour);
                    return true;
                }
                // Unknown ids throw with code Failed here, whereas IsRegistered uses Warning for
                // the same case.
                throw new APIException(APIExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ClientNotRegistered));
            }
            catch(ArgumentNullException)
            {
                throw;
            }
            catch(KeyNotFoundException)
            {
                throw;
            }
        }

        /// <summary>
        /// Let's us know whether the client is registered or not
        /// </summary>
        /// <param name="clientId">The identifier of the client</param>
        private void IsRegistered(Guid clientId)
        {
            // Guard used at the top of every public operation; it returns normally when registered
            // and throws otherwise, so it never reports a bool.
            try
            {
                if (!RegisteredClients.ContainsKey(clientId))
                {
                    throw new APIException(APIExceptionCode.Warning, message: IxlaRia.GetTranslationString(AF_Lang_Exception.ClientNotRegistered));
                }
            }
            catch (APIException ex)
            {
                throw;
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(exception: ex);
            }
        }

        /// <summary>
        /// Gets a collection of registered client ids
        /// </summary>
        /// <returns>List of client identifiers</returns>
        internal List<Guid> GetRegisteredClientIds()
        {
            try
            {
                return RegisteredClients.Keys.ToList();
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(exception: ex);
            }
        }

        /// <summary>
        /// Returns the live AFClient, not a copy, so changes to it affect the registry.
        /// </summary>
        internal AFClient GetIxlaRiaClient(Guid id)
        {
            try
            {
                List<Guid> registeredClients = GetRegisteredClientIds();

                if (registeredClients.Contains(id))
                {
                    return RegisteredClients[id];
                }
                throw new APIException(APIExceptionCode.Warning, message: IxlaRia.GetTranslationString(AF_Lang_Exception.ClientNotRegistered));
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(exception: ex);
            }
            catch (KeyNotFoundException ex)
            {
                throw new APIException(exception: ex);
            }
            catch (APIException ex)
            {
                // Even the not-registered APIException thrown above is wrapped in a new
                // APIException, so callers see it nested one level.
                throw new APIException(exception: ex);
            }
        }

        /// <summary>
        /// includeVirtual is passed through to the context, which decides whether uncommitted
        /// client-created sets are listed.
        /// </summary>
        internal List<string> DataSetListNames(Guid clientId, bool includeVirtual)
        {
            try
            {
                IsRegistered(clientId);
                return API_Context.DataSetListNames(clientId, includeVirtual);
            }
            catch(APIException)
            {
                throw;
            }
            catch(ArgumentNullException ex)
            {
                throw new APIException(exception: ex);
            }
        }

        /// <summary>
        /// Retrieves a APIDataSet (Copy of the Dataset)
        /// </summary>
        /// <param name="dataSetName">The name of the World Dataset</param>
        /// <param name="isWrite">States whether the reteieval is for read / write operation</param>
        /// <returns>The open active APIDataSet</returns>
        internal APIDataSet DataSetGetExisting(Guid clientId, string dataSetName, bool isWrite)
        {
            try
            {
                IsRegistered(clientId);
                return API_Context.DataSetGetActive(clientId, dataSetName, isWrite);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a new IxlaRia DataSet
        /// </summary>
        /// <param name="name">The unique name.</param>
        /// <param name="settings">The settings : OBSOLETE</param>
        /// <returns>A copy of a WorlDataSet in API format with DataState.Create</returns>
        internal APIDataSet APIDataSetNew(Guid clientId, string name, APIDataSetSettings settings)
        {
            try
            {
                IsRegistered(clientId);
                return API_Context.DataSetCreate(clientId, name, settings);
            }
            catch (APIException) 
            {
                throw;
            }
        }

        /// <summary>
        /// Checks out an APIDataset (Will create a copy with API State 'Write')
        /// </summary>
        internal void DataSetCheckOut(APIDataSet dataSet)
        {
            try
            {
                IsRegistered(dataSet.ClientId);
                API_Context.DataSetCheckOut(dataSet);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks in an APIDataset (Will create a copy with API State 'Read')
        /// </summary>
        internal void DataSetCheckIn(APIDataSet dataSet)
        {
            try
            {
                IsRegistered(dataSet.ClientId);
                API_Context.DataSetCheckIn(dataSet);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Marks a category as checked out for editing and/or creation
        /// </summary>
        internal void CategoryCheckOut(APICategory category)
        {
            try
            {
                IsRegistered(category.ClientId);
                API_Context.CategoryCheckOut(category);
            }
            catch(APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Marks a category as checked in for editing and/or creation
        /// </summary>
        internal void CategoryCheckIn(APICategory category)
        {
            try
            {
                IsRegistered(category.ClientId);
                API_Context.CategoryCheckIn(category);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Commits a category
        /// </summary>
        internal void CategoryCommit(APICategory category, bool invokeHistory)
        {
            try
            {
                IsRegistered(category.ClientId);
                // Checked in before the command runs so the category's locks are released even
                // though the commit itself may still fail.
                category.CheckIn();
                Dictionary<Guid, AFElement> AFElements = new Dictionary<Guid, AFElement>();

                // Elements marked Delete by UpdateElements are left out, so the document keeps
                // exactly the client's elements.
                foreach (APIElement element in category.Elements.Values.Where(e => e.DataState != ContextDataState.Delete))
                {
                    // Duplicate element ids would make Add throw ArgumentException, which is not
                    // caught here and escapes unwrapped.
                    AFElements.Add(element.Id, new AFElement(element));
                }

                AFCommandArguments args = new AFCommandArguments()
                {
                    InvokeHistory = invokeHistory,
                    String1 = category.Name,
                    Colour = category.Colour.ToAFColour(),
                    Elements = AFElements.Values.ToList(),
                };

                // A virtual category exists only on the client side, so it is created under its
                // own Id; an existing one is updated through the Id of the category it wraps.
                if(category.IsVirtual)
                {
                    args.CategoryId = category.Id;
                    args.EventType = AFCommandTypes.CategoryNew;
                }
                else
                {
                    args.CategoryId = category.Category.Id;
                    args.EventType = AFCommandTypes.CategoryUpdate;
                }

                IxlaRia.IxlaRiaDoc.ExecuteCommand(args);
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(exception: ex);
            }
            catch (AFException ex)
            {
                throw new APIException(ex);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets a copy of an existing IxlaRia category
        /// </summary>
        internal APICategory CategoryGetExisting(Guid clientId, string categoryName, bool isWrite)
        {
            try
            {
                IsRegistered(clientId);
                return API_Context.CategoryGetActive(clientId, categoryName, isWrite);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets a list of names of Categories that are currently in context
        /// </summary>
        internal List<string> CategoryListNames(Guid clientId, bool includeVirtual)
        {
            try
            {
                IsRegistered(clientId);
                return API_Context.CategoryListNames(clientId, includeVirtual);
            }
            catch (AFException ex)
            {
                throw new APIException(ex);
            }
            catch(Exception ex)
            {
                throw new APIException(ex);
            }
        }

        /// <summary>
        /// Makes a new category 
        /// </summary>
        internal APICategory CategoryNew(Guid clientId, string name, APIColour colour)
        {
            try
            {
                IsRegistered(clientId);
                return API_Context.CategoryCreate(clientId, name, colour);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Marks a propertyType as checked out for editing and/or creation
        /// </summary>
        internal void PropertyTypeCheckOut(APIPropertyType propertyType)
        {
            try
            {
                IsRegistered(propertyType.ClientId);
                API_Context.PropertyTypeCheckOut(propertyType);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Marks a propertyType as checked in for editing and/or creation
        /// </summary>
        internal void PropertyTypeCheckIn(APIPropertyType propertyType)
        {
            try
            {
                IsRegistered(propertyType.ClientId);
                API_Context.PropertyTypeCheckIn(propertyType);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Commits a propertyType
        /// </summary>
        internal void PropertyTypeCommit(APIPropertyType propertyType, bool invokeHistory)
        {
            try
            {
                IsRegistered(propertyType.ClientId);
                propertyType.CheckIn();

                AFCommandArguments args = new AFCommandArguments()
                {
                    InvokeHistory = invokeHistory,
                    Guid1 = propertyType.Id,
                    String1 = propertyType.Name,
                    BasePropertyType = propertyType.BaseType.ToAFPropertyBaseType()
                };

                // Virtual property types were created by a client and not yet committed, so they
                // are sent as new; otherwise as an update of the same Id.
                if(propertyType.IsVirtual)
                {
                    args.EventType = AFCommandTypes.PropertyTypeNew;
                }
                else
                {
                    args.EventType = AFCommandTypes.PropertyTypeUpdate;
                }
                
                IxlaRia.IxlaRiaDoc.ExecuteCommand(args);
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(exception: ex);
            }
            catch (AFException ex)
            {
                throw new APIException(ex);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets a list of names of PropertyTypes that are currently in context
        /// </summary>
        internal List<string> PropertyTypeListNames(Guid clientId, bool includeVirtual)
        {
            try
            {
                IsRegistered(clientId);
                return API_Context.PropertyTypeListNames(clientId, includeVirtual);
            }
            catch (AFException ex)
            {
                throw new APIException(ex);
            }
            catch (ArgumentNullException ex)
            {
                throw new APIException(exception: ex);
            }
        }

        /// <summary>
        /// Gets a copy of an existing IxlaRia propertyType
        /// </summary>
        internal APIPropertyType PropertyTypeGetExisting(Guid clientId, string name, bool isWrite)
        {
            try
            {
                IsRegistered(clientId);
                return API_Context.PropertyTypeGetActive(clientId, name, isWrite);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Makes a new propertyType 
        /// </summary>
        internal APIPropertyType PropertyTypeNew(Guid clientId, string name, APIPropertyBaseType baseType)
        {
            try
            {
                IsRegistered(clientId);
                return API_Context.PropertyTypeCreate(clientId, name, baseType);
            }
            catch (APIException)
            {
                throw;
            }
        }

        /// <summary>
        /// Try selects the tab based on the dataset name
        /// </summary>
        internal bool DataSetTrySelectTab(Guid clientId, string name)
        {
            try
            {
                IsRegistered(clientId);
                // The panel is looked up for the current Rhino document on each call; selection
                // succeeds only if a tab with that exact name is found.
                AFPanel panel = Panels.GetPanel<AFPanel>(IxlaRia.IxlaRiaDoc.RhinoDocument);

                return panel.DataSetTrySelectTabByName(name);
            }
            catch (AFException ex)
            {
                throw new APIException(ex);
            }
        }

        /// <summary>
        /// Try selects the tree view item based on the category name
        /// </summary>
        internal bool CategoryTrySelect(Guid clientId, string name)
        {
            try
            {
                IsRegistered(clientId);
                // The open panel of the document, as for the data set tabs.
                AFCPanel panel = Panels.GetPanel<AFCPanel>(IxlaRia.IxlaRiaDoc.RhinoDocument);

                return panel.TrySelectTreeviewItem(name);

            }
            catch (AFException ex)
            {
                throw new APIException(ex);
            }
        }

        /// <summary>
        /// The schema is only built in memory; nothing reaches IxlaRia until APISchema.Commit is
        /// called.
        /// </summary>
        internal APISchema SchemaNew(Guid clientId, bool isMerge)
        {
            try
            {
                IsRegistered(clientId);

                return new APISchema(clientId, isMerge);
            }
            catch (APIException)
            {
                throw;
            }
        }  

        /// <summary>
        /// The query text is passed straight to the data connection, so any statement the
        /// connection accepts is run.
        /// </summary>
        internal DataTable QueryExecute(Guid clientId, string query)
        {
            try
            {
                IsRegistered(clientId);

                return AFDataConnection.Instance.DataTableFromQuery(query);
            }
            catch (AFException ex)
            {
                throw new APIException(ex);
            }
        }

        /// <summary>
        /// Creates a new backend name with the client id encoded as part of it
        /// </summary>
        internal static string NewName(Guid clientId, string name)
        {
            // Example: name "Walls" with client id 1b2c…-… gives "Walls_1b2c…-…", so two clients
            // can use the same name without their backend tables colliding.
            return name + @"_" + clientId;
        }
    }
}
