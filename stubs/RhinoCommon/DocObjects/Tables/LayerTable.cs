// Stand-in for the host SDK's layer table (Rhino.DocObjects.Tables.LayerTable, LayerTableEventArgs,
// LayerTableEventType): layers by index and name, the current layer, and RhinoDoc.LayerTableEvent
// on each change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public enum LayerTableEventType
    {
        Added = 0,
        Deleted = 1,
        Undeleted = 2,
        Modified = 3,
        /// <summary>
        /// Rhino also defines Sorted as 4, between Modified and Current; this stub has no member
        /// for it.
        /// </summary>
        Current = 5,
    }

    public class LayerTableEventArgs : EventArgs
    {
        internal LayerTableEventArgs(RhinoDoc doc, LayerTableEventType type, int index, Layer oldState, Layer newState)
        {
            Document = doc; EventType = type; LayerIndex = index; OldState = oldState; NewState = newState;
        }
        public RhinoDoc Document { get; }
        public LayerTableEventType EventType { get; }
        public int LayerIndex { get; }
        internal Layer OldState { get; }
        public Layer NewState { get; }
    }

    public class LayerTable : IEnumerable<Layer>
    {
        private readonly RhinoDoc doc;
        private readonly List<Layer> layers = new List<Layer>();

        internal LayerTable(RhinoDoc doc) { this.doc = doc; }

        public int Count => layers.Count;

        /// <summary>
        /// Returns null for an index out of range, where Rhino's indexer throws
        /// IndexOutOfRangeException.
        /// </summary>
        public Layer this[int index] => index >= 0 && index < layers.Count ? layers[index] : null;

        public Layer FindIndex(int index) => this[index];

        public Layer FindName(string layerName) =>
            layerName == null ? null : layers.FirstOrDefault(l => !l.IsDeleted && string.Equals(l.Name, layerName, StringComparison.OrdinalIgnoreCase));

        internal int CurrentLayerIndex { get; private set; }

        /// <summary>Adds the first layer of a new document, without events.</summary>
        internal void AddInitial(string name)
        {
            layers.Add(new Layer { Name = name, Index = layers.Count });
        }

        /// <summary>
        /// Internal in this stub; Rhino's LayerTable.Add(string, Color) is public.
        /// </summary>
        internal int Add(string name, System.Drawing.Color color)
        {
            var layer = new Layer { Name = name, Color = color, Index = layers.Count };
            layers.Add(layer);
            doc.Modified = true;
            doc.RecordUndo(() => Delete(layer.Index));
            Raise(LayerTableEventType.Added, layer.Index, null, layer);
            return layer.Index;
        }

        /// <summary>
        /// Internal here, and without the quiet flag that Rhino's public Delete(int, bool) takes.
        /// </summary>
        internal bool Delete(int index)
        {
            var layer = this[index];
            if (layer == null || layer.IsDeleted || index == CurrentLayerIndex) return false;
            var old = layer.Copy();
            layer.IsDeleted = true;
            doc.Modified = true;
            doc.RecordUndo(() => Undelete(index));
            Raise(LayerTableEventType.Deleted, index, old, layer);
            return true;
        }

        internal bool Undelete(int index)
        {
            var layer = this[index];
            if (layer == null || !layer.IsDeleted) return false;
            var old = layer.Copy();
            layer.IsDeleted = false;
            doc.Modified = true;
            doc.RecordUndo(() => Delete(index));
            Raise(LayerTableEventType.Undeleted, index, old, layer);
            return true;
        }

        internal bool SetCurrent(int index)
        {
            var layer = this[index];
            if (layer == null || layer.IsDeleted) return false;
            if (index == CurrentLayerIndex) return true;
            int previous = CurrentLayerIndex;
            CurrentLayerIndex = index;
            doc.RecordUndo(() => SetCurrent(previous));
            Raise(LayerTableEventType.Current, index, null, layer);
            return true;
        }

        public IEnumerator<Layer> GetEnumerator() => layers.Where(l => !l.IsDeleted).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Raise(LayerTableEventType type, int index, Layer oldState, Layer newState) =>
            RhinoDoc.RaiseLayerTableEvent(new LayerTableEventArgs(doc, type, index, oldState, newState));
    }
}
