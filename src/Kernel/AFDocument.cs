using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Eto.Drawing;
using Rhino;

using IxlaRia.Kernel;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.IO;
using Rhino.UI;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.DocObjects;

using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Events;
using Rhino.Collections;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.IxlaRiaDocument;
using IxlaRia.Kernel.IxlaRiaDocument.IxlaRiaObjects;
using IxlaRia.API;
using IxlaRia.API.Types;
using IxlaRia.Lang.Enum;
using IxlaRia.Kernel.Types.Preferences;
using IxlaRia.Kernel.Transactions;

namespace IxlaRia.Kernel
{
    internal sealed class AFDocument : IDisposable
    {
        private static volatile AFDocument instance;
        private static readonly object snycRoot = new object();
        private AFDataSetMap DataSetMap;
        internal APIManager APIManager;        
        internal IxlaRiaModelComponentMappings ModelComponents;
        private AFDocumentGlobalObjects GlobalObjects;
        internal AFStateContext RhinoAppState;

        //Undo/Redo
        private readonly Stack<AFAbstractOpperation> UndoStack = new Stack<AFAbstractOpperation>();
        private readonly Stack<AFAbstractOpperation> RedoStack = new Stack<AFAbstractOpperation>();

        //some command options
        internal bool DeselectAll { get; set; } = false;

        //This is needed for handeling SubDs as they are not fully supported in Rhino yet
        internal bool UndoActive { get; set; } = false;
        internal bool RedoActive { get; set; } = false;

        //some properties
        internal int NumberOfDataSets => DataSetMap.GetList().Count;
        internal int NumberOfCategories => GlobalObjects.AFDocCategories.ListActiveNames().Count; 
        internal int NumberOfPropertyTypes => GlobalObjects.AFDocPropertyTypes.ListActiveNames().Count;
        internal Guid CurrentCommandId { get; set; }
        internal Rhino.RhinoDoc RhinoDocument { get; set; }

        private AFDocument()
        {
            this.Init();
        }

        /// <summary>
        /// Clears the in-memory document first and then flushes the shared data connection. If
        /// Clear throws, the connection is not flushed.
        /// </summary>
        internal void Flush()
        {
            //Clear all Doc objects
            try
            {
                this.Clear();
                AFDataConnection.Instance.Flush();                
            }
            catch (AFException) { throw; }            
        }

        private void Init()
        {
            this.DataSetMap = new AFDataSetMap();
            this.ModelComponents = new IxlaRiaModelComponentMappings();            
            this.RhinoAppState = new AFStateContext();
            this.APIManager = new APIManager();
            this.GlobalObjects = new AFDocumentGlobalObjects();
        }

        /// <summary>
        /// Clears history and the component and data-set maps, then replaces them with new
        /// instances. APIManager and RhinoAppState are kept, so registered clients and event state
        /// survive a Clear.
        /// </summary>
        internal void Clear()
        {
            try
            {
                //Clear Component Mappings
                this.ModelComponents.Clear();

                //Clear DataSetMap
                this.DataSetMap.Clear();

                //clear history
                this.ClearRedo();
                this.ClearUndo();

                //reset document
                this.DataSetMap = new AFDataSetMap();
                this.ModelComponents = new IxlaRiaModelComponentMappings();
                this.GlobalObjects = new AFDocumentGlobalObjects();

                //commands options
                this.DeselectAll = false;

                //undo/redo options
                this.UndoActive = false;
                this.RedoActive = false;
            }
            catch (AFException) { throw; }            
        }

        internal void BackupDatabase(string filename)
        {                                  
            AFDataConnection.Instance.BackupDatabase(filename);                       
        }

        internal AFPersistantDocument SerializePersistantData()
        {
            try
            {                
                return this.GlobalObjects.SerializePersistantData();                
            }
            catch (AFException) { throw; }            
        }

        internal void LoadPersistantData(AFPersistantDocument persistantDocument)
        {
            try
            {                
                this.GlobalObjects.LoadPersistantData(persistantDocument);                
            }
            catch (AFException) { throw; }
        }

        internal bool IsTracking()
        {
            try
            {
                return this.DataSetMap.IsTracking();
            }
            catch (AFException) { throw; }            
        }

        internal void ExecuteCommand(IAFCommandArguments cmdArgs)
        {
            try
            {
                //get the command or return if there is no command
                IxlaRiaAbstractCommand cmd = AFCommandBuilder.Build(this.DataSetMap, cmdArgs, IxlaRia.IxlaRiaDoc.RhinoDocument);
                // A null command is a silent no-op, with no state change, history entry or event.
                if (cmd == null)
                    return;

                //Add data changed event handelers
                this.RhinoAppState.SetState(AFEventState.SUSPEND);
                AFTransactionEventArgs DE = cmd.Execute();

                if (cmdArgs.InvokeHistory)
                {
                    // This branch assumes UndoStack holds at least one item. An empty stack makes
                    // Pop throw InvalidOperationException, which is rethrown as AFException after
                    // the command has already executed.
                    if (this.UndoActive)
                    {
                        UndoStack.Pop();
                        RedoStack.Push(cmd);
                    }
                    else if (this.RedoActive)
                    {
                        UndoStack.Push(cmd);
                        RedoStack.Pop();
                    }
                    else
                    {
                        UndoStack.Push(cmd);
                    }
                }
                //Win off to the UI
                this.RhinoAppState.SetState(AFEventState.LISTEN);
                // The single DataEvent is raised after LISTEN is restored, so listeners see the
                // finished result rather than each intermediate change.
                this.RhinoAppState.Context.DataEvent(this, DE);                
                IxlaRia.IxlaRiaDoc.RhinoDocument.Modified = true;

                //Reset Undo/Redo Flags
                this.UndoActive = false;
                this.RedoActive = false;                
            }
            catch (AFException) { throw; }            
            catch (InvalidOperationException InvOpEx)
            {
                throw new AFException(InvOpEx);
            }
            finally { this.RhinoAppState.SetState(AFEventState.LISTEN); }
        }

        //This looks fishy and is a result of the latest API change to remove all references to RhinoCommon from the API
        //this method is only used when the UpdateGeometricAttrbutes is applied - hence the name of which abstract class
        //is used. 
        internal void ExecuteUpdateGeometricAttribute(AFTransactionEventArgs DE)
        {                
            this.RhinoAppState.Context.DataEvent(this, DE);            
        }

        internal void ExecuteTransaction(AFTransactionEventArgs transArgs)
        {
            try
            {
                //get the command or return if there is no command
                AbstractAFTransaction tx = AFTransactionBuilder.Build(
                    DataSetMap,
                    transArgs,
                    IxlaRia.IxlaRiaDoc.RhinoDocument);

                // A null transaction is a silent no-op, like a null command.
                if (null == tx)
                    { return; }

                //Add data changed event handelers
                this.RhinoAppState.SetState(AFEventState.SUSPEND);
                // Same history and event sequence as ExecuteCommand, except any non-AFException
                // here is wrapped, not only InvalidOperationException.
                AFTransactionEventArgs DE = tx.Execute();

                //Invoke history
                if (transArgs.InvokeHistory)
                {
                    if (this.UndoActive)
                    {
                        UndoStack.Pop();

                        RedoStack.Push(tx);
                    }
                    else if (this.RedoActive)
                    {
                        UndoStack.Push(tx);

                        RedoStack.Pop();
                    }
                    else
                    {
                        UndoStack.Push(tx);
                    }
                }
                //Win off to the UI
                this.RhinoAppState.SetState(AFEventState.LISTEN);
                this.RhinoAppState.Context.DataEvent(this, DE);
                IxlaRia.IxlaRiaDoc.RhinoDocument.Modified = true;

                //Reset Undo/Redo Flags
                this.UndoActive = false;
                this.RedoActive = false;
            }
            catch (AFException) { throw; }   
            catch (Exception e)
            {
                throw new AFException(e);
            }
            finally { this.RhinoAppState.SetState(AFEventState.LISTEN); }
        }
        #region I/O
        //Load File
        public bool LoadFile(List<WriteDataSet> onLoad)
        {
            try
            {                
                // An empty list returns false before the event state is touched. A null list
                // throws NullReferenceException, which the AFException-only catch does not wrap.
                if (onLoad.Count <= 0) { return false; }
                //Add data changed event handelers
                this.RhinoAppState.SetState(AFEventState.SUSPEND);
                //execute the transaction                    
                AFTransactionEventArgs DE = IxlaRiaOnEndOpen.Execute(onLoad);
                this.RhinoAppState.SetState(AFEventState.LISTEN);
                //Win off to the UI                    
                this.RhinoAppState.Context.DataEvent(this, DE);

                // True only when the load produced a SchemaLoad event, and false for a null result
                // or any other event type.
                if (null != DE && DE.EventType == AFDataEventType.SchemaLoad) { return true; }
                return false;
            }
            catch (AFException) { throw; }                        
        }      

        /// <summary>
        /// Returns true for a copy or a schema load, and false for an empty list or any other event
        /// type.
        /// </summary>
        public bool PasteFile(List<WriteDataSet> onCopyPaste)
        {
            try
            {
                if (onCopyPaste.Count <= 0) { return false; }

                //prepair arguments not execute yet
                AFTransactionEventArgs DE = IxlaRiaOnEndPaste.PrepairArguments(onCopyPaste, this.DataSetMap);

                //execute the transaction
                IxlaRia.IxlaRiaDoc.ExecuteTransaction(DE);

                //Win off to the UI                    
                switch (DE.EventType)
                {
                    // No extra event is raised because ExecuteTransaction has already raised one
                    // for this case.
                    case AFDataEventType.TransactionDataSetCopyTo:                       
                        return true;

                    case AFDataEventType.SchemaLoad:                        
                        // SchemaLoad raises a second DataEvent with the same arguments after the
                        // one raised inside ExecuteTransaction.
                        this.RhinoAppState.Context.DataEvent(this, DE);
                        return true;

                    default: return false;
                }                
            }
            catch (AFException) { throw; }            
        }
        #endregion

        #region Undo/Redo

        /// <summary>
        /// Pops from undo, runs UnExecute with UndoActive set, then pushes the same operation onto
        /// redo. If UnExecute throws, the operation is dropped, as the host's undo step is,
        /// UndoActive is cleared and the event state is restored to LISTEN.
        /// </summary>
        internal void Undo()   
        {
            try
            {                
                //if there is anything to undo
                if (this.UndoStack.Count > 0)
                {
                    //get the command off the top of the stack
                    AFAbstractOpperation commandToUndo = UndoStack.Pop();

                    //execute the un-command
                    this.RhinoAppState.SetState(AFEventState.SUSPEND);
                    // UndoActive has to be set before UnExecute so that any history-invoking
                    // execute it triggers is routed through the undo branch.
                    this.UndoActive = true;
                    AFTransactionEventArgs DE;
                    try
                    {
                        DE = commandToUndo.UnExecute();
                    }
                    catch
                    {
                        this.UndoActive = false;
                        this.RhinoAppState.SetState(AFEventState.LISTEN);
                        throw;
                    }
                    this.RhinoAppState.SetState(AFEventState.LISTEN);
                    DE.IsUIUpdate = false; //Stops the Treeview being updated after we have finished undo/redo instead it just highlights or dims objects
                    this.RhinoAppState.Context.DataEvent(this, DE);

                    //Push the same command to the redo stack (even if it did not execute properly only if no exception is termed)
                    this.RedoStack.Push(commandToUndo);


                    this.UndoActive = false;
                }
                else
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(AF_Lang_Information.NothingToUndo));
                }
            }
            catch (AFException) { throw; }          
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        /// <summary>
        /// Mirrors Undo, but only InvalidOperationException is wrapped here. Other exceptions from
        /// Execute propagate unwrapped, after RedoActive is cleared and the event state is restored.
        /// </summary>
        internal void Redo()
        {
            try
            {
                //if there is anything to redo
                if (this.RedoStack.Count > 0)
                {
                    //get the top command from the redo stack
                    AFAbstractOpperation commandToRedo = RedoStack.Pop();

                    //execute it
                    this.RhinoAppState.SetState(AFEventState.SUSPEND);
                    // RedoActive has to be set before Execute for the same routing reason as
                    // UndoActive in Undo.
                    this.RedoActive = true;
                    AFTransactionEventArgs DE;
                    try
                    {
                        DE = commandToRedo.Execute();
                    }
                    catch
                    {
                        this.RedoActive = false;
                        this.RhinoAppState.SetState(AFEventState.LISTEN);
                        throw;
                    }
                    this.RhinoAppState.SetState(AFEventState.LISTEN);
                    DE.IsUIUpdate = false; //Stops the Treeview being updated after we have finished undo/redo instead it just highlights or dims objects
                    this.RhinoAppState.Context.DataEvent(this, DE);

                    //And put it back on the undo stack
                    this.UndoStack.Push(commandToRedo);

                   
                    this.RedoActive = false;
                }
                else
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(AF_Lang_Information.NothingToRedo));
                }
            }
            catch (AFException) { throw; }            
            catch (InvalidOperationException InvOpEx)
            {
                throw new AFException(InvOpEx);
            }
        }

        /// <summary>
        /// Pops items one by one and discards them. The result matches RedoStack.Clear.
        /// </summary>
        internal void ClearRedo()
        {
            try
            {
                while(this.RedoStack.Count > 0)
                {
                    AFAbstractOpperation cmd = RedoStack.Pop();
                }                
            }
            catch (InvalidOperationException InvOpEx)
            {
                throw new AFException(InvOpEx);
            }
        }

        internal void ClearUndo()
        {
            this.UndoStack.Clear();
        }

        #endregion

        #region DataSet Access
        internal bool ContainsDataSet(string name)
        {
            try
            {
                return this.DataSetMap.Contains(name);
            }
            catch (AFException) { throw; }            
        }

        internal bool ContainsDataSet(Guid id)
        {
            try                
            {
                return this.DataSetMap.Contains(id);
            }
            catch (AFException) { throw; }
        }

        internal void AddDataSetToMap(AFDataSet dataSet)
        {
            try
            {
                this.DataSetMap.AddDataSet(dataSet);
            }
            catch (AFException) { throw; }     
        }

        /// <summary>
        /// Locked data sets are left out. NumberOfDataSets counts all of them, so the two can
        /// differ.
        /// </summary>
        internal List<AFDataSet> ListDataSets()
        {            
            try
            {
               return this.DataSetMap.GetList().Where(x => !x.IsLocked).ToList();                
            }            
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }
       
        internal List<string> ListActiveDataSetNames()
        {
            try
            {
                return this.DataSetMap.ListActiveNames();
            }
            catch (AFException) { throw;}            
        }
        
        internal AFDataSet GetDataSet(Guid id)
        {
            try
            {
                return this.DataSetMap.GetDataSet(id);
            }
            catch (AFException) { throw; }                     
        }

        internal AFDataSet GetDataSet(string name)
        {
            try
            {
                return this.DataSetMap.GetDataSet(name);                
            }
            catch (AFException) { throw; }            
        }
        #endregion

        #region SnapShot Control
        internal void TakeSnapShot()
        {
            try
            {
                // Taking a snapshot also resets RecordWriteFirst to false.
                this.RhinoAppState.DatabaseSnapshot = AFDataConnection.Instance.GetSnapShot();
                this.RhinoAppState.RecordWriteFirst = false;
            }
            catch (AFException) { throw; }            
        }
        #endregion

        #region GetAttributes
        /// <summary>
        /// The data set is found by id, and the archive is read by the set's name and the row id. A
        /// missing set causes a failure when Name is read.
        /// </summary>
        internal ArchivableDictionary GetSaveDictionary(Guid id, Guid rowId)
        {
            try
            {
                //get the dataset                
                AFDataSet set = this.GetDataSet(id);

                //read the dictionary at that row
                return AFDataConnection.Instance.ReturnArchive(set.Name, rowId);
            }
            catch (AFException) { throw;}            
        }
        #endregion

        #region Category Operations

        internal AFCategory NewCategory(string name, AFColour colour)
        {
            try
            {
                return this.GlobalObjects.AFDocCategories.New(name, colour);
            }
            catch (AFException) { throw; }
        }

        internal AFCategory NewCategory(string name, Guid id, AFColour colour)
        {
            try                
            {
                return this.GlobalObjects.AFDocCategories.New(name, id, colour);
            }
            catch (AFException) { throw; }
        }

        internal bool ContainsCategory(Guid id)
        {
            try
            {
                return this.GlobalObjects.AFDocCategories.Contains(id);
            }
            catch (AFException) { throw; }
        }

        internal bool ContainsCategory(string name)
        {            
            try
            {   
                return this.GlobalObjects.AFDocCategories.Contains(name);
            }
            catch (AFException) { throw; }
        }

        internal AFCategory GetCategory(Guid id)
        {
            try                
            {
                return this.GlobalObjects.AFDocCategories.Get(id);
            }
            catch (AFException) { throw; }
        }

        internal AFCategory GetCategory(string name)
        {
            try                
            {
                return this.GlobalObjects.AFDocCategories.Get(name);
            }
            catch (AFException) { throw; }
        }

        internal bool DeleteCategory(Guid id)
        {
            try
            {
                return this.GlobalObjects.AFDocCategories.Delete(id);
            }
            catch (AFException) { throw; }
        }

        internal void CategoryAddDataSetKey(Guid id, AFDataSet dataSet)
        {
            try
            {
                this.GlobalObjects.AFDocCategories.AddDataSetKey(id, dataSet);
            }
            catch (AFException) { throw; }
        }

        internal void CategoryRemoveDataSetKey(Guid id, AFDataSet dataSet)
        {
            try
            {
                this.GlobalObjects.AFDocCategories.RemoveDataSetKey(id, dataSet);
            }
            catch (AFException) { throw; }
        }

        internal List<AFCategory> ListAllActiveCategories()
        {
            try                
            {
                return this.GlobalObjects.AFDocCategories.ListAllActive();
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// Starts from the document's active categories and adds each registered client's active
        /// API categories. Ids already present are skipped, so a loaded library entry takes
        /// precedence over the API copy.
        /// </summary>
        internal List<AFCategory> ListAllCategories()
        {            
            try
            {
                //Get all registered Client Guids
                List<Guid> clientIds = this.APIManager.GetRegisteredClientIds();

                //Create container for all categories that we will scan and add to.
                List<AFCategory> AFCategories = this.ListAllActiveCategories();

                //Iterate through all client Ids
                foreach (Guid clientId in clientIds)
                {
                    //Check that this Client Id has any categories
                    if (this.APIManager.API_Context.ActiveAPICategories.ContainsKey(clientId))
                    {
                        //Get the Client colour for use in global categories Categories that record other peoples data but not their own.
                        AFColour clientColour = this.APIManager.GetIxlaRiaClient(clientId).Colour;

                        //Now iterate all of the active categories for that client - as we corrected this above
                        foreach (KeyValuePair<Guid, global::IxlaRia.API.APICategory> entry in this.APIManager.API_Context.ActiveAPICategories[clientId])
                        {
                            //Lets create an active Category but first make sure it is not already in the list
                            //this can happen if a library of categories is loaded.
                            if (AFCategories.Any(c => c.Id == entry.Value.Id))
                            {
                                continue;
                            }

                            //See if this a link category and build if applicable
                            //Global Categories allow people who do not own this file to record
                            //geometry against a property within the file - only one global category
                            //can exist in a file. A Global Category came be locked if Non-API enabled users 
                            //open a file with one inside. If the client is enabled and writes more 
                            //attribtues to the category it will auto unlock once someone has added 
                            //a property. When this happens objects with properties that have not changed
                            //are also updated, resolving the link.
                            if (entry.Value.Category == null)
                            {                                
                                // For a category with no backing Category, every property's colour
                                // is replaced with the owning client's colour, not taken from the
                                // API property.
                                AFCategory globalCategory = new AFCategory(entry.Value.Name, entry.Value.Id, entry.Value.Colour.ToAFColour())
                                {
                                    IsVirtual = entry.Value.IsVirtual,
                                    IsLocked = entry.Value.IsLocked,
                                    DisplayBackgroundColour = entry.Value.DisplayBackgroundColour.ToAFColour()
                                };
                                //Add the elements
                                foreach (KeyValuePair<Guid,global::IxlaRia.API.APIElement> element in entry.Value.Elements)
                                {
                                    AFElement afElement = new AFElement(element.Value.Name, element.Value.Id, element.Value.Colour.ToAFColour());

                                    //Add properties to created element
                                    foreach (KeyValuePair<Guid, global::IxlaRia.API.APIProperty> prop in element.Value.Properties)
                                    {
                                        //Create the type of property but need to check if this may also be a sparce property first
                                        AFPropertyBaseType baseType = prop.Value.PropertyType.BaseType.ToAFPropertyBaseType();
                                        // A new AFPropertyType instance is built for each
                                        // property, even when the same type id occurs in several
                                        // properties.
                                        AFPropertyType propertyType = new AFPropertyType(prop.Value.PropertyType.Name, prop.Value.PropertyType.Id, baseType);

                                        //Create the property - we need to replace with the clients colour.
                                        AFProperty afProp = new AFProperty(prop.Value.Name, prop.Value.Id, propertyType, prop.Value.Value, clientColour);

                                        //Add to the newly created element previously an empty element
                                        afElement.Properties.Add(prop.Key, afProp);
                                    }

                                    //Add the element to the Global Category
                                    globalCategory.Elements.Add(element.Key, afElement);
                                }

                                //Add the newly created category to the list
                                AFCategories.Add(globalCategory);
                            }
                            
                            else
                            {
                                //Create an active category based on this API category and add it to our container list.
                                AFCategories.Add(new AFCategory(entry.Value));
                            }
                        }                        
                    }
                }

                return AFCategories;
            }
            catch (ArgumentNullException argNull)
            {
                throw new AFException(argNull);
            }
            catch (ArgumentException argEx)
            {
                throw new AFException(argEx);
            }
            catch (AFException) { throw; }
            catch (APIException ApiException)
            {
                throw new AFException(ApiException);
            }
        }

        internal List<string> ListActiveCategoryNames()
        {
            try
            {
                return this.GlobalObjects.AFDocCategories.ListActiveNames();
            }
            catch (AFException) { throw; }
        }

        internal bool TryGetCategoryIdByMergeId(Guid mergeId, out Guid id)
        {
            try
            {
                return this.GlobalObjects.AFDocCategories.TryGetCategoryIdByMergeId(mergeId, out id);
            }
            catch (AFException) { throw; }
        }

        internal AFCategory RollbackCategory(Guid id)
        {
            try
            {
                return this.GlobalObjects.AFDocCategories.Rollback(id);
            }
            catch (AFException) { throw; }
        }

        internal void SaveCategoryForRollBack(AFCategory category)
        {
            try
            {
                this.GlobalObjects.AFDocCategories.SaveToRollBack(category);
            }
            catch (AFException) { throw; }
        }
        #endregion

        #region PropertyType Operations           
        internal AFPropertyType NewPropertyType(AFPropertyType propertyType)
        {
            try
            {
                return this.GlobalObjects.AFDocPropertyTypes.New(propertyType);
            }
            catch (AFException) { throw; }            
        }

        internal AFPropertyType NewPropertyType(string name, AFPropertyBaseType baseType)
        {
            try
            {
                return this.GlobalObjects.AFDocPropertyTypes.New(name, baseType);
            }
            catch (AFException) { throw; }            
        }

        internal AFPropertyType NewPropertyType(string name, Guid id, AFPropertyBaseType baseType)
        {
            try
            {
                return this.GlobalObjects.AFDocPropertyTypes.New(name, id, baseType);
            }
            catch (AFException) { throw; }           
        }

        internal bool IsPropertyTypeInUse(Guid id)
        {
            try
            {
                return this.GlobalObjects.AFDocCategories.IsPropertyTypeInUse(id);
            }
            catch (AFException) { throw; }
        }

        internal bool ContainsPropertyType(Guid id)
        {
            try
            {
                return this.GlobalObjects.AFDocPropertyTypes.Contains(id);
            }
            catch (AFException) { throw; }
        }

        internal bool ContainsPropertyType(string name)
        {
            try
            {
                return this.GlobalObjects.AFDocPropertyTypes.Contains(name);
            }
            catch (AFException) { throw; }
        }

        internal void DeletePropertyType(Guid id)
        {
            try
            {
                this.GlobalObjects.AFDocPropertyTypes.Delete(id);
            }
            catch (AFException) { throw; }
        }        

        internal AFPropertyType GetPropertyType(Guid id)
        {
            try
            {
                return this.GlobalObjects.AFDocPropertyTypes.Get(id);
            }
            catch (AFException) { throw; }            
        }

        internal AFPropertyType GetPropertyType(string name)
        {
            try
            {
                return this.GlobalObjects.AFDocPropertyTypes.Get(name);
            }
            catch (AFException) { throw; }          
        }

        internal void RollBackPropertyType(AFCategory category)
        {
            try
            {
                this.GlobalObjects.AFDocPropertyTypes.RollBack(category);
            }
            catch (AFException) { throw; }
        }

        internal List<AFPropertyType> ListAllActivePropertyTypes()
        {
            try
            {
                return this.GlobalObjects.AFDocPropertyTypes.ListAllActive();
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// Like ListAllCategories, this merges API property types into the document's active list
        /// and skips ids already present. Unlike it, an AFException thrown inside propagates
        /// unwrapped.
        /// </summary>
        internal List<AFPropertyType> ListAllPropertyTypes()
        {
            //Create Container
            List<AFPropertyType> PropertyTypes = new List<AFPropertyType>();

            try
            {
                //Get all registered Client Guids
                List<Guid> clientIds = this.APIManager.GetRegisteredClientIds();

                //Create container for all categories that we will scan and add to.
                List<AFPropertyType> AFPropertyTypes = this.ListAllActivePropertyTypes();

                //Iterate through all client Ids
                foreach (Guid clientId in clientIds)
                {
                    //Check that this Client Id has any propertyTypes
                    if (this.APIManager.API_Context.ActiveAPIPropertyTypes.ContainsKey(clientId))
                    {
                        //Now iterate all of the active propertyTypes
                        foreach (KeyValuePair<Guid, global::IxlaRia.API.APIPropertyType> entry in this.APIManager.API_Context.ActiveAPIPropertyTypes[clientId])
                        {
                            //Lets create an active PropertyType but first make sure it is not already in the list
                            //this can happen if a library of categories is loaded.
                            if (AFPropertyTypes.Any(p => p.Id == entry.Value.Id))
                            {
                                continue;
                            }

                            //First check if this PropertyType contains a Null - it may be a ghost input
                            //Global property type usage is recorded against the clientid. Sometimes
                            //recorded properties are never given definition causing this link
                            //to remain broken. The idea is e.g. Client A records an actual date 
                            //this is stored in a global facility of AF named Client B.The actual date 
                            //is recored this way to remain independent on categories and elements that
                            //Client B owns.
                            if (entry.Value.PropertyType == null)
                            {
                                //take the properties of this entry
                                AFPropertyType afPropertyType = new AFPropertyType(
                                    entry.Value.Name,
                                    entry.Value.Id,
                                    entry.Value.BaseType.ToAFPropertyBaseType())
                                {
                                    IsLocked = entry.Value.IsLocked,
                                    IsVirtual = entry.Value.IsVirtual,
                                    DisplayBackgroundColour = entry.Value.DisplayBackgroundColour.ToAFColour()
                                };
                                //Add the property type to the list
                                AFPropertyTypes.Add(afPropertyType);
                            }

                            else
                            {
                                //Create an active PropertyType based on this API PropertyType and add it to our container list.
                                AFPropertyTypes.Add(new AFPropertyType(entry.Value));
                            }
                        }                        
                    }
                }

                // The list returned here is the one from ListAllActivePropertyTypes with API types
                // appended. The list created at the top of the method is discarded.
                PropertyTypes = AFPropertyTypes;
            }
            catch (ArgumentNullException argNull)
            {
                throw new AFException(argNull);
            }
            catch (KeyNotFoundException keyEx)
            {
                throw new AFException(keyEx);
            }                        
            catch (APIException ApiException)
            {
                throw new AFException(ApiException);                
            }

            return PropertyTypes;
        }

        internal List<string> ListActivePropertyTypeNames()
        {
            try
            {
                return this.GlobalObjects.AFDocPropertyTypes.ListActiveNames();
            }
            catch (AFException) { throw; }            
        }       

        internal void SavePropertyTypeForRollBack(AFPropertyType propertyType)
        {
            try
            {
                this.GlobalObjects.AFDocPropertyTypes.SaveToRollBack(propertyType);
            }
            catch (AFException) { throw; }
        }
        #endregion

        #region Preferences
        internal bool TryGetPreferenceValue(AFPreferenceKey setting, out object value)
        {
            try
            {
                return this.GlobalObjects.AFDocPreferences.TryGetValue(setting, out value);
            }
            catch (AFException) { throw; }
        }

        internal void SetDefaultPreferences()
        {
            try
            {
                this.GlobalObjects.AFDocPreferences.SetDefault();
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// This returns the full key-to-preference dictionary, while GetPreferences returns the
        /// values as a list.
        /// </summary>
        internal Dictionary<AFPreferenceKey, AFPreference> GetPrefences()
        {
            try
            {
                return this.GlobalObjects.AFDocPreferences.Get();
            }
            catch (AFException) { throw; }
        }       

        internal List<AFPreference> GetPreferences()
        {
            try
            {
                return this.GlobalObjects.AFDocPreferences.GetPreferences();
            }
            catch (AFException) { throw; }
        }

        internal object GetDefaultPreference(AFPreferenceKey setting)
        {
            try
            {
                return this.GlobalObjects.AFDocPreferences.GetDefault(setting);
            }
            catch (AFException) { throw; }               
        }

        internal void ResetPreferences(Dictionary<AFPreferenceKey, AFPreference> preferences)
        {
            try
            {
                this.GlobalObjects.AFDocPreferences.Reset(preferences);
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// Unlike the other accessors, any exception here passes through unwrapped.
        /// </summary>
        internal void SetPreferenceValue(AFPreferenceKey key, object value)
        {
            this.GlobalObjects.AFDocPreferences.SetPreference(key, value);
        }
        #endregion

        /// <summary>
        /// Double-checked lazy singleton. Because instance is volatile, a thread that sees a
        /// non-null value also sees a fully constructed document, and the lock means only one
        /// instance is ever created.
        /// </summary>
        public static AFDocument Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (snycRoot)
                    {
                        if (instance == null)
                            instance = new AFDocument();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Only RhinoAppState is disposed. The singleton field is not reset, so Instance returns
        /// the disposed document afterwards.
        /// </summary>
        public void Dispose()
        {            
            this.RhinoAppState.Dispose();
        }
    }
}
