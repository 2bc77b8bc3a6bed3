/*
 * Connects the plugin to the host application's document and idle events, and keeps the state
 * those handlers share. The constructor attaches handlers that route new, open, save and close
 * events to IxlaRia.IxlaRiaDoc; data staged through SetOnLoad or SetCopyPaste is used when an open
 * or merge ends. Object events gathered in the Context lists are processed in one pass on each
 * idle. After that the lists are cleared and a snapshot may be taken. Closing a document flushes
 * the data connection and resets this state, and SetState switches the listener between active and
 * inactive.
 */
using Rhino;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxlaRia.Kernel.IO;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Preferences;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Utilities;
using Rhino.Commands;
using IxlaRia.Kernel.Types.IxlaRiaData;
using System.Data.SqlClient;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace IxlaRia.Kernel.Events
{
    public class AFStateContext : IDisposable
    {
        private readonly EventHandler<DocumentEventArgs> NewDocumentEventHandler = null;
        private readonly EventHandler<DocumentEventArgs> CloseDocumentEventHandler = null;
        private readonly EventHandler<DocumentOpenEventArgs> EndOpenDocumentEventHandler = null;
        private readonly EventHandler<DocumentOpenEventArgs> BeginOpenDocumentEventHandler = null;
        private readonly EventHandler<DocumentSaveEventArgs> BeginSaveDocumentEventHandler = null;
        private readonly EventHandler OnEscapeKeyPressedEventHandler = null;
        private readonly EventHandler IdleHandler = null;

        /// <summary>
        /// Rows grouped under two levels of Guid keys. The map is created empty in the constructor
        /// and emptied again on close.
        /// </summary>
        internal Dictionary<Guid, Dictionary<Guid, DataRow>> DatabaseSnapshot = null;
        internal AFContext Context;

        //EVENTS

        private AFEventState CurrentState = AFEventState.SUSPEND;
        /// <summary>
        /// Left inactive by the constructor, which matches CurrentState starting as SUSPEND;
        /// SetState changes both together.
        /// </summary>
        private readonly AFListenState IxlaRiaState;

        internal bool IsMerge = false;
        internal bool IsCopy = false;

        /// <summary>
        /// Staged data for the next open. SetOnLoad replaces it as a whole, and OnEndOpenDocument
        /// uses it.
        /// </summary>
        internal OnLoadObject OnLoad;

        /// <summary>
        /// Works like OnLoad, but is used only when the open is a merge.
        /// </summary>
        internal OnLoadObject OnCopyPaste;

        /// <summary>
        /// Reset to true on close. OnIdle takes a snapshot while the flag, read through
        /// IxlaRia.IxlaRiaDoc.RhinoAppState, is true.
        /// </summary>
        internal bool RecordWriteFirst = true;

        private bool isDisposed = false;
        private nint nativeResource = System.Runtime.InteropServices.Marshal.AllocHGlobal(100);

        public AFStateContext()
        {
            // Context is created first because the listener below is built on it.
            this.Context = new AFContext();

            // IxlaRiaState is readonly with no initializer, so it is always null here and this
            // block always runs.
            if(this.IxlaRiaState == null)
            {
                this.IxlaRiaState = new AFListenState(this.Context);
                this.IxlaRiaState.Inactive();
            }

            this.NewDocumentEventHandler = new EventHandler<DocumentEventArgs>(OnNewDocument);
            this.CloseDocumentEventHandler = new EventHandler<DocumentEventArgs>(OnCloseDocument);
            this.EndOpenDocumentEventHandler = new EventHandler<DocumentOpenEventArgs>(OnEndOpenDocument);
            this.BeginOpenDocumentEventHandler = new EventHandler<DocumentOpenEventArgs>(OnBeginOpenDocument);
            this.BeginSaveDocumentEventHandler = new EventHandler<DocumentSaveEventArgs>(OnBeginSaveDocument);
            this.OnEscapeKeyPressedEventHandler = new EventHandler(OnEscapeKeyPressed);
            this.IdleHandler = new EventHandler(OnIdle);

            RhinoDoc.NewDocument += this.NewDocumentEventHandler;
            RhinoDoc.EndOpenDocument += this.EndOpenDocumentEventHandler;
            RhinoDoc.BeginOpenDocument += this.BeginOpenDocumentEventHandler;
            RhinoDoc.BeginSaveDocument += this.BeginSaveDocumentEventHandler;
            RhinoDoc.CloseDocument += this.CloseDocumentEventHandler;
            RhinoApp.EscapeKeyPressed += OnEscapeKeyPressed;
            RhinoApp.Idle += this.IdleHandler;

            this.DatabaseSnapshot = new Dictionary<Guid, Dictionary<Guid, DataRow>>();
            this.OnLoad = new OnLoadObject();
            this.OnCopyPaste = new OnLoadObject();
        }

        private void OnEscapeKeyPressed(object sender, EventArgs e)
        {
            // Forwards to the context of the global state object, reached through
            // IxlaRia.IxlaRiaDoc, rather than to this.Context directly.
            IxlaRia.IxlaRiaDoc.RhinoAppState.Context.EscapeKeyEvent(sender, e);
        }

        private void OnNewDocument(object sender, DocumentEventArgs e)
        {
            // Only a document that is still being created is adopted as the current one.
            if (e.Document.IsCreating)
            {
                IxlaRia.IxlaRiaDoc.RhinoDocument = e.Document;
            }
        }

        private void OnCloseDocument(object sender, DocumentEventArgs e)
        {
            // FileClose is raised before CleanUpStateContext runs, so its handlers still see the
            // document's data. An AFException from either step is shown to the user instead of
            // propagating.
            if(e.Document.IsClosing)
            {
                try
                {
                    AFHostEventArgs eventArgs = new AFHostEventArgs();

                    eventArgs.EventType = AFHostEventType.FileClose;

                    IxlaRia.IxlaRiaDoc.RhinoAppState.Context.HostEvent(sender, eventArgs);

                    this.CleanUpStateContext();
                }
                catch (AFException iex)
                {
                    IxlaRiaUtilities.DisplayAFException(iex);
                }
            }
        }

        internal void SetState(AFEventState state)
        {

            // The state is stored even for values that have no case; those leave the listener as
            // it was.
            this.CurrentState = state;

            switch (state)
            {
                case AFEventState.SUSPEND:
                    this.IxlaRiaState.Inactive();
                    break;
                case AFEventState.LISTEN:
                    this.IxlaRiaState.Active();
                    break;
                default:
                    break;
            }
        }

        internal AFEventState GetState()
        {
            return this.CurrentState;
        }

        internal void SetOnLoad(AFPersistantDocument docGlobals, List<WriteDataSet> dataSets)
        {
            // Replaces any earlier staged data rather than adding to it.
            this.OnLoad = new OnLoadObject(docGlobals, dataSets);
        }

        internal void SetCopyPaste(AFPersistantDocument docGlobals, List<WriteDataSet> dataSets)
        {
            this.OnCopyPaste = new OnLoadObject(docGlobals, dataSets);
        }

        /// <summary>
        /// Handles three cases. A document being opened and a non-merge open of an available
        /// document both load from OnLoad, while a merge into an available document pastes from
        /// OnCopyPaste. Persistent data is loaded first, and only when its CategoriesList is
        /// non-null and non-empty. The staged object is cleared only when LoadFile or PasteFile
        /// returns true, so after a failed load it is kept.
        /// </summary>
        private void OnEndOpenDocument(object sender, DocumentOpenEventArgs e)
        {
            try
            {
                if (e.Document.IsOpening)
                {
                    if (this.OnLoad.PersistantData.CategoriesList != null && this.OnLoad.PersistantData.CategoriesList.Length != 0)
                    {
                        IxlaRia.IxlaRiaDoc.LoadPersistantData(this.OnLoad.PersistantData);
                    }

                    if (IxlaRia.IxlaRiaDoc.LoadFile(this.OnLoad.DataSets))
                    {
                        this.OnLoad.Clear();
                    }
                }
                else if (e.Document.IsAvailable)
                {
                    if (e.Merge)
                    {
                        if (this.OnCopyPaste.PersistantData.CategoriesList != null && this.OnCopyPaste.PersistantData.CategoriesList.Length != 0)
                        {
                            IxlaRia.IxlaRiaDoc.LoadPersistantData(this.OnCopyPaste.PersistantData);
                        }

                        if (IxlaRia.IxlaRiaDoc.PasteFile(this.OnCopyPaste.DataSets))
                        {
                            this.OnCopyPaste.Clear();
                        }
                    }
                    else
                    {
                        if (this.OnLoad.PersistantData.CategoriesList != null && this.OnLoad.PersistantData.CategoriesList.Length != 0)
                        {
                            IxlaRia.IxlaRiaDoc.LoadPersistantData(this.OnLoad.PersistantData);
                        }

                        if (IxlaRia.IxlaRiaDoc.LoadFile(this.OnLoad.DataSets))
                        {
                            this.OnLoad.Clear();
                        }
                    }
                }

                // FileOpen is raised in every case, even when the document was neither opening nor
                // available.
                AFHostEventArgs eventArgs = new AFHostEventArgs();
                eventArgs.EventType = AFHostEventType.FileOpen;

                IxlaRia.IxlaRiaDoc.RhinoAppState.Context.HostEvent(sender, eventArgs);
            }
            catch (AFException iex)
            {
                IxlaRiaUtilities.DisplayAFException(iex);
            }
        }

        private void OnBeginOpenDocument(object sender, DocumentOpenEventArgs e)
        {
            // Both branches do the same thing. A document that is neither being created nor opened
            // leaves the current one unchanged.
            if (e.Document.IsCreating)
            {
                IxlaRia.IxlaRiaDoc.RhinoDocument = e.Document;
            }
            else if (e.Document.IsOpening)
            {
                IxlaRia.IxlaRiaDoc.RhinoDocument = e.Document;
            }
        }

        private void OnBeginSaveDocument(object sender, DocumentSaveEventArgs e)
        {
            try
            {
                // The records are written from the snapshot, so it is taken anew for every save.
                IxlaRia.IxlaRiaDoc.TakeSnapShot();
            }
            catch (AFException iex)
            {
                IxlaRiaUtilities.DisplayAFException(iex);
            }
        }

        private void OnIdle(object sender, EventArgs e)
        {
            try
            {
                // Replace events are handled first, and all four lists are passed by ref, so the
                // calls below see the lists in the state ModelComponentEvents leaves them.
                if (this.Context.ReplaceRhinoObjectEventList.Count > 0)
                {
                    AFOnIdle.ModelComponentEvents(ref this.Context.ReplaceRhinoObjectEventList, ref this.Context.DeleteRhinoObjectEventList, ref this.Context.UnDeleteRhinoObjectEventList, ref this.Context.DuplicateRhinoObjectEventList);
                }

                if (this.Context.DuplicateRhinoObjectEventList.Count > 0)
                {
                    AFOnIdle.ComponentDuplicate(this.Context.DuplicateRhinoObjectEventList);
                }

                if (this.Context.DeleteRhinoObjectEventList.Count > 0)
                {
                    AFOnIdle.ComponentDelete(this.Context.DeleteRhinoObjectEventList);
                }

                if (this.Context.UnDeleteRhinoObjectEventList.Count > 0)
                {
                    AFOnIdle.ComponentUnDelete(this.Context.UnDeleteRhinoObjectEventList);
                }

                if (this.Context.TrackingRhinoObjectEventList.Count > 0)
                {
                    AFOnIdle.ComponentTracking(this.Context.TrackingRhinoObjectEventList);
                }

                if (this.Context.AttributeChangeRhinoObjectEventList.Count > 0)
                {
                    AFOnIdle.ComponentAttributeChanged(this.Context.AttributeChangeRhinoObjectEventList);
                }

                if (this.Context.SelectRhinoEventList.Count > 0)
                {
                    AFOnIdleSelection.Select(sender, this.Context.SelectRhinoEventList);
                }

                if (this.Context.DeSelectRhinoEventList.Count > 0)
                {
                    AFOnIdleSelection.DeSelect(sender, this.Context.DeSelectRhinoEventList);
                }

                // MAINTENANCE

                GuidQueue.Generate();
                // The lists are cleared only after every handler above has run. An AFException
                // thrown earlier skips this step, so the same lists are processed again on the
                // next idle.
                this.Context.ClearRhinoObjEvents();

                if (IxlaRia.IxlaRiaDoc.RhinoAppState.RecordWriteFirst)
                {
                    IxlaRia.IxlaRiaDoc.TakeSnapShot();
                }
            }
            catch (AFException iex)
            {
                IxlaRiaUtilities.DisplayAFException(iex);
            }
            // The host's undo or redo has ended here; the next command is a new step.
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            // Both flags are reset after the try block, so they are cleared even when an
            // AFException was caught and shown.
            IxlaRia.IxlaRiaDoc.RedoActive = false;
        }

        private void CleanUpStateContext()
        {
            try
            {
                // The connection is flushed before IxlaRiaDoc.Clear, while the document's data is
                // still in place.
                AFDataConnection.Instance.Flush();

                IxlaRia.IxlaRiaDoc.Clear();

                this.OnLoad.Clear();
                this.OnCopyPaste.Clear();
                this.DatabaseSnapshot.Clear();
                
                // Set back to true, its starting value, for the next document.
                this.RecordWriteFirst = true;

                this.Context.CleanContext();
            }
            catch (AFException)
            {
                // Rethrown to OnCloseDocument, which displays it.
                throw;
            }
        }

        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Frees the native block at most once, because isDisposed and the zero check both prevent
        /// a second free. The Dispose path and the finalizer path do the same work, since disposing
        /// is not examined.
        /// </summary>
        protected virtual void Dispose(bool disposing) 
        {
            if (isDisposed)
                return;

            if(this.nativeResource != IntPtr.Zero)
            {
                // Free your own state (unmanaged objects).
                System.Runtime.InteropServices.Marshal.FreeHGlobal(this.nativeResource); // pointed memory
                this.nativeResource = IntPtr.Zero;          // free space
            }

            isDisposed = true;
        }

        // Use C# destructor syntax for finalization code.
        ~AFStateContext()
        {
            // Simply call Dispose(false).
            Dispose (false);
        }

    }
}
