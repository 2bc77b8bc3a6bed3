// Stand-in for the host SDK's document (Rhino.RhinoDoc) and its event arguments
// (Rhino.DocumentEventArgs, DocumentOpenEventArgs, DocumentSaveEventArgs): the object, layer,
// group and view tables, the static document events, and the undo/redo records that the host's
// Undo and Redo commands replay (including plug-in records from AddCustomUndoEvent).
using System;
using System.Collections.Generic;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public class DocumentEventArgs : EventArgs
    {
        internal DocumentEventArgs(RhinoDoc doc) { Document = doc; }
        public RhinoDoc Document { get; }
    }

    public class DocumentOpenEventArgs : DocumentEventArgs
    {
        internal DocumentOpenEventArgs(RhinoDoc doc, string fileName, bool merge, bool reference)
            : base(doc) { FileName = fileName; Merge = merge; Reference = reference; }
        /// <summary>
        /// Internal here; FileName is public in RhinoCommon.
        /// </summary>
        internal string FileName { get; }
        public bool Merge { get; }
        /// <summary>
        /// Internal here; Reference is public in RhinoCommon.
        /// </summary>
        internal bool Reference { get; }
    }

    public class DocumentSaveEventArgs : DocumentEventArgs
    {
        internal DocumentSaveEventArgs(RhinoDoc doc, string fileName, bool exportSelected)
            : base(doc) { FileName = fileName; ExportSelected = exportSelected; }
        /// <summary>
        /// Internal here; FileName is public in RhinoCommon.
        /// </summary>
        internal string FileName { get; }
        /// <summary>
        /// Internal here; ExportSelected is public in RhinoCommon.
        /// </summary>
        internal bool ExportSelected { get; }
    }

    public class RhinoDoc
    {
        private sealed class UndoRecord
        {
            public string Description;
            public readonly List<Action> Inverses = new List<Action>();
        }

        private readonly Stack<UndoRecord> undoStack = new Stack<UndoRecord>();
        private readonly Stack<UndoRecord> redoStack = new Stack<UndoRecord>();
        private UndoRecord recording;
        private static uint nextSerial = 1;

        internal RhinoDoc()
        {
            RuntimeSerialNumber = nextSerial++;
            Objects = new ObjectTable(this);
            Layers = new LayerTable(this);
            Groups = new GroupTable();
            Views = new ViewTable();
            Layers.AddInitial("Default");
        }

        public static RhinoDoc ActiveDoc { get; internal set; }

        /// <summary>
        /// Internal here; RuntimeSerialNumber is public in RhinoCommon.
        /// </summary>
        internal uint RuntimeSerialNumber { get; }
        public ObjectTable Objects { get; }
        public LayerTable Layers { get; }
        public GroupTable Groups { get; }
        public ViewTable Views { get; }

        public double ModelAbsoluteTolerance { get; set; } = 0.001;
        public bool Modified { get; set; }
        public bool IsAvailable { get; internal set; }
        public bool IsCreating { get; internal set; }
        public bool IsOpening { get; internal set; }
        public bool IsClosing { get; internal set; }
        public bool UndoActive { get; private set; }
        public bool RedoActive { get; private set; }

        // ---- undo / redo --------------------------------------------------------------------

        /// <summary>Adds a plug-in undo step to the record being made (false when none is).</summary>
        public bool AddCustomUndoEvent(string description, EventHandler<CustomUndoEventArgs> handler)
        {
            if (handler == null || recording == null) return false;
            bool madeByRedo = RedoActive;
            RecordUndo(() => handler(this, new CustomUndoEventArgs(this, description, madeByRedo)));
            if (string.IsNullOrEmpty(recording.Description)) recording.Description = description;
            return true;
        }

        /// <summary>Records the inverse of a change in the record being made, if any.</summary>
        internal void RecordUndo(Action inverse)
        {
            recording?.Inverses.Add(inverse);
        }

        internal bool IsRecording => recording != null;

        /// <summary>Starts the undo record of a command; false when one is already being made (a
        /// nested command adds to its caller's record).</summary>
        internal bool BeginUndoRecord(string description)
        {
            if (recording != null) return false;
            recording = new UndoRecord { Description = description };
            return true;
        }

        internal void EndUndoRecord()
        {
            var rec = recording;
            recording = null;
            if (rec != null && rec.Inverses.Count > 0)
            {
                undoStack.Push(rec);
                redoStack.Clear();
            }
        }

        internal string UndoDescription => undoStack.Count > 0 ? undoStack.Peek().Description : null;
        internal string RedoDescription => redoStack.Count > 0 ? redoStack.Peek().Description : null;

        internal bool Undo() => Replay(undoStack, redoStack, true);
        internal bool Redo() => Replay(redoStack, undoStack, false);

        private bool Replay(Stack<UndoRecord> from, Stack<UndoRecord> to, bool undo)
        {
            if (from.Count == 0 || recording != null) return false;
            var rec = from.Pop();
            var counter = new UndoRecord { Description = rec.Description };
            recording = counter;
            if (undo) UndoActive = true; else RedoActive = true;
            try
            {
                for (int i = rec.Inverses.Count - 1; i >= 0; i--) rec.Inverses[i]();
            }
            finally
            {
                UndoActive = false;
                RedoActive = false;
                recording = null;
            }
            if (counter.Inverses.Count > 0) to.Push(counter);
            Modified = true;
            return true;
        }

        // ---- events -------------------------------------------------------------------------

        public static event EventHandler<DocumentEventArgs> NewDocument;
        public static event EventHandler<DocumentEventArgs> CloseDocument;
        public static event EventHandler<DocumentOpenEventArgs> BeginOpenDocument;
        public static event EventHandler<DocumentOpenEventArgs> EndOpenDocument;
        public static event EventHandler<DocumentSaveEventArgs> BeginSaveDocument;
        /// <summary>
        /// Internal here; EndSaveDocument is a public event in RhinoCommon.
        /// </summary>
        internal static event EventHandler<DocumentSaveEventArgs> EndSaveDocument;

        public static event EventHandler<RhinoObjectEventArgs> AddRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> UndeleteRhinoObject;
        public static event EventHandler<RhinoObjectEventArgs> PurgeRhinoObject;
        public static event EventHandler<RhinoReplaceObjectEventArgs> ReplaceRhinoObject;
        public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;
        public static event EventHandler<RhinoObjectSelectionEventArgs> DeselectObjects;
        public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;
        public static event EventHandler<RhinoModifyObjectAttributesEventArgs> ModifyObjectAttributes;
        public static event EventHandler<LayerTableEventArgs> LayerTableEvent;

        internal static void RaiseNewDocument(RhinoDoc doc) => NewDocument?.Invoke(doc, new DocumentEventArgs(doc));
        internal static void RaiseCloseDocument(RhinoDoc doc) => CloseDocument?.Invoke(doc, new DocumentEventArgs(doc));
        internal static void RaiseBeginOpen(RhinoDoc doc, string file, bool merge) => BeginOpenDocument?.Invoke(doc, new DocumentOpenEventArgs(doc, file, merge, false));
        internal static void RaiseEndOpen(RhinoDoc doc, string file, bool merge) => EndOpenDocument?.Invoke(doc, new DocumentOpenEventArgs(doc, file, merge, false));
        internal static void RaiseBeginSave(RhinoDoc doc, string file) => BeginSaveDocument?.Invoke(doc, new DocumentSaveEventArgs(doc, file, false));
        internal static void RaiseEndSave(RhinoDoc doc, string file) => EndSaveDocument?.Invoke(doc, new DocumentSaveEventArgs(doc, file, false));

        internal static void RaiseAddRhinoObject(RhinoObject o) => AddRhinoObject?.Invoke(o.Document, new RhinoObjectEventArgs(o));
        internal static void RaiseDeleteRhinoObject(RhinoObject o) => DeleteRhinoObject?.Invoke(o.Document, new RhinoObjectEventArgs(o));
        internal static void RaiseUndeleteRhinoObject(RhinoObject o) => UndeleteRhinoObject?.Invoke(o.Document, new RhinoObjectEventArgs(o));
        internal static void RaisePurgeRhinoObject(RhinoObject o) => PurgeRhinoObject?.Invoke(o.Document, new RhinoObjectEventArgs(o));
        internal static void RaiseReplaceRhinoObject(RhinoDoc doc, RhinoObject oldObj, RhinoObject newObj) =>
            ReplaceRhinoObject?.Invoke(doc, new RhinoReplaceObjectEventArgs(doc, oldObj, newObj));
        internal static void RaiseSelection(RhinoDoc doc, RhinoObject[] objs, bool on)
        {
            var e = new RhinoObjectSelectionEventArgs(doc, objs, on);
            if (on) SelectObjects?.Invoke(doc, e); else DeselectObjects?.Invoke(doc, e);
        }
        internal static void RaiseDeselectAll(RhinoDoc doc, int count) =>
            DeselectAllObjects?.Invoke(doc, new RhinoDeselectAllObjectsEventArgs(doc, count));
        internal static void RaiseModifyObjectAttributes(RhinoDoc doc, RhinoObject o, ObjectAttributes oldA, ObjectAttributes newA) =>
            ModifyObjectAttributes?.Invoke(doc, new RhinoModifyObjectAttributesEventArgs(doc, o, oldA, newA));
        internal static void RaiseLayerTableEvent(LayerTableEventArgs e) => LayerTableEvent?.Invoke(e.Document, e);
    }
}
