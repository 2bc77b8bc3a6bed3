// Stand-in for the host SDK's document object event arguments (Rhino.DocObjects.RhinoObjectEventArgs,
// RhinoObjectSelectionEventArgs, RhinoDeselectAllObjectsEventArgs, RhinoReplaceObjectEventArgs,
// RhinoModifyObjectAttributesEventArgs).
using System;

namespace Rhino.DocObjects
{
    public class RhinoObjectEventArgs : EventArgs
    {
        internal RhinoObjectEventArgs(RhinoObject obj) { TheObject = obj; }
        public RhinoObject TheObject { get; }
    }

    public class RhinoObjectSelectionEventArgs : EventArgs
    {
        internal RhinoObjectSelectionEventArgs(RhinoDoc doc, RhinoObject[] objects, bool selected)
        {
            Document = doc; RhinoObjects = objects; Selected = selected;
        }
        /// <summary>
        /// Internal in this stub, so plug-in code cannot read it; Rhino exposes Document publicly.
        /// </summary>
        internal RhinoDoc Document { get; }
        public RhinoObject[] RhinoObjects { get; }
        public bool Selected { get; }
    }

    public class RhinoDeselectAllObjectsEventArgs : EventArgs
    {
        internal RhinoDeselectAllObjectsEventArgs(RhinoDoc doc, int count) { Document = doc; ObjectCount = count; }
        /// <summary>
        /// Both Document and ObjectCount are internal here; Rhino makes them public.
        /// </summary>
        internal RhinoDoc Document { get; }
        internal int ObjectCount { get; }
    }

    public class RhinoReplaceObjectEventArgs : EventArgs
    {
        internal RhinoReplaceObjectEventArgs(RhinoDoc doc, RhinoObject oldObj, RhinoObject newObj)
        {
            Document = doc; OldRhinoObject = oldObj; NewRhinoObject = newObj;
        }
        public RhinoDoc Document { get; }
        public RhinoObject OldRhinoObject { get; }
        public RhinoObject NewRhinoObject { get; }
    }

    public class RhinoModifyObjectAttributesEventArgs : EventArgs
    {
        internal RhinoModifyObjectAttributesEventArgs(RhinoDoc doc, RhinoObject obj, ObjectAttributes oldAttr, ObjectAttributes newAttr)
        {
            Document = doc; RhinoObject = obj; OldAttributes = oldAttr; NewAttributes = newAttr;
        }
        /// <summary>
        /// Internal here, public in Rhino.
        /// </summary>
        internal RhinoDoc Document { get; }
        public RhinoObject RhinoObject { get; }
        public ObjectAttributes OldAttributes { get; }
        public ObjectAttributes NewAttributes { get; }
    }
}
