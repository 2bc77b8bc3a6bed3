/*
 * Selection event data: a select fills SelectionDict (data set id to component ids), while a
 * deselect fills RhinoObjects; only this assembly sets either one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using IxlaRia.Kernel.Utilities;
using Rhino.DocObjects;

namespace IxlaRia.Kernel.Events
{
    public class AFSelectionEventArgs : EventArgs
    {
        public AFSelectionEventType Type { get; set; }

        public List<ModelComponent> RhinoObjects { get; internal set; }

        public ConcurrentDictionary<Guid, ConcurrentHashSet<Guid>> SelectionDict { get; internal set; }
    }
}
