// Stand-in for the host SDK's object table (Rhino.DocObjects.Tables.ObjectTable): adds, finds,
// deletes, undeletes, replaces, transforms and selects document objects, raising the RhinoDoc
// events and recording each change's inverse in the document's undo record.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    /// <summary>
    /// Unlike Rhino's ObjectTable, this stub cannot be enumerated; the internal Live and Selected
    /// sequences take that place.
    /// </summary>
    public class ObjectTable
    {
        private readonly RhinoDoc doc;
        private readonly List<RhinoObject> all = new List<RhinoObject>();
        private int nextIndex;

        internal ObjectTable(RhinoDoc doc) { this.doc = doc; }

        /// <summary>Live (not deleted) objects in the order they were added.</summary>
        internal IEnumerable<RhinoObject> Live => all.Where(o => !o.IsDeleted);
        internal IEnumerable<RhinoObject> Selected => Live.Where(o => o.IsSelected);
        internal RhinoObject LastAdded => Live.LastOrDefault();

        // ---- adding -------------------------------------------------------------------------

        /// <summary>Adds geometry with the given attributes (the current layer when null).</summary>
        internal RhinoObject Add(GeometryBase geometry, ObjectAttributes attributes)
        {
            // This Add is internal and returns the object, while Rhino's public Add(GeometryBase,
            // ObjectAttributes) returns the new object's id.
            if (attributes == null) attributes = new ObjectAttributes { LayerIndex = doc.Layers.CurrentLayerIndex };
            var obj = new RhinoObject(doc, geometry, attributes);
            AddObject(obj);
            return obj;
        }

        internal void AddObject(RhinoObject obj)
        {
            obj.Index = nextIndex++;
            all.Add(obj);
            doc.Modified = true;
            doc.RecordUndo(() => Delete(obj, true));
            RhinoDoc.RaiseAddRhinoObject(obj);
        }

        public Guid AddText(TextEntity text)
        {
            if (text == null) return Guid.Empty;
            return Add(text, null).Id;
        }

        // ---- finding ------------------------------------------------------------------------

        public RhinoObject FindId(Guid id) => Live.FirstOrDefault(o => o.Id == id);
        public RhinoObject Find(Guid id) => FindId(id);

        public RhinoObject[] FindByGroup(int groupIndex) =>
            Live.Where(o => o.Attributes.Groups.Contains(groupIndex)).ToArray();

        // ---- deleting -----------------------------------------------------------------------

        internal bool Delete(RhinoObject obj, bool quiet)
        {
            // The quiet argument is ignored here; in Rhino, when it is false, a message box
            // appears if the object cannot be deleted. Rhino's Delete(RhinoObject, bool) is
            // public, this one internal.
            if (obj == null || obj.IsDeleted || obj.Document != doc) return false;
            obj.IsSelected = false;
            obj.IsDeleted = true;
            doc.Modified = true;
            doc.RecordUndo(() => Undelete(obj));
            RhinoDoc.RaiseDeleteRhinoObject(obj);
            return true;
        }

        public bool Delete(Guid objectId, bool quiet) => Delete(FindId(objectId), quiet);

        public int Delete(IEnumerable<Guid> objectIds, bool quiet)
        {
            if (objectIds == null) return 0;
            int n = 0;
            foreach (var id in objectIds.ToList()) if (Delete(id, quiet)) n++;
            return n;
        }

        public bool Undelete(RhinoObject rhinoObject)
        {
            if (rhinoObject == null || !rhinoObject.IsDeleted || rhinoObject.Document != doc) return false;
            // An id can be live only once.
            if (FindId(rhinoObject.Id) != null) return false;
            rhinoObject.IsDeleted = false;
            doc.Modified = true;
            doc.RecordUndo(() => Delete(rhinoObject, true));
            RhinoDoc.RaiseUndeleteRhinoObject(rhinoObject);
            return true;
        }

        // ---- replacing and transforming -------------------------------------------------------

        /// <summary>Replaces oldObj by newObj (same id): raises ReplaceRhinoObject, then the delete of
        /// the old object and the add of the new one.</summary>
        internal void Replace(RhinoObject oldObj, RhinoObject newObj)
        {
            newObj.Id = oldObj.Id;
            newObj.Index = oldObj.Index;
            newObj.IsDeleted = true;
            all.Add(newObj);
            Swap(oldObj, newObj);
        }

        private void Swap(RhinoObject current, RhinoObject replacement)
        {
            // An id can be live only once: another live object with it stays.
            if (FindId(replacement.Id) is RhinoObject live && live != current) return;
            RhinoDoc.RaiseReplaceRhinoObject(doc, current, replacement);
            current.IsSelected = false;
            current.IsDeleted = true;
            RhinoDoc.RaiseDeleteRhinoObject(current);
            replacement.IsDeleted = false;
            RhinoDoc.RaiseAddRhinoObject(replacement);
            doc.Modified = true;
            doc.RecordUndo(() => Swap(replacement, current));
        }

        public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
        {
            var obj = FindId(objectId);
            if (obj == null || obj.Geometry == null) return Guid.Empty;
            var geometry = obj.Geometry.Duplicate();
            if (!geometry.Transform(xform)) return Guid.Empty;
            if (deleteOriginal)
            {
                var replacement = new RhinoObject(doc, geometry, obj.Attributes.Snapshot());
                replacement.Attributes = obj.Attributes; // the same object keeps its attributes
                Replace(obj, replacement);
                return replacement.Id;
            }
            return Add(geometry, obj.Attributes.Duplicate()).Id;
        }

        /// <summary>Copies an object as the host's Copy command does: duplicated geometry and
        /// attributes, user data copied through OnDuplicate.</summary>
        internal RhinoObject Duplicate(RhinoObject obj)
        {
            var geometry = obj.Geometry?.Duplicate();
            return Add(geometry, obj.Attributes.Duplicate());
        }

        // ---- attributes ---------------------------------------------------------------------

        internal void ModifyAttributes(RhinoObject obj, ObjectAttributes oldAttributes, ObjectAttributes newAttributes)
        {
            // Internal in this stub; Rhino's public ModifyAttributes takes the object (or its id
            // or reference), the new attributes and a quiet flag instead of old and new snapshots.
            obj.CommittedAttributes = newAttributes;
            doc.Modified = true;
            doc.RecordUndo(() =>
            {
                var before = obj.Attributes.Snapshot();
                obj.Attributes.RestoreFields(oldAttributes);
                ModifyAttributes(obj, before, obj.Attributes.Snapshot());
            });
            RhinoDoc.RaiseModifyObjectAttributes(doc, obj, oldAttributes, newAttributes);
        }

        // ---- selection ----------------------------------------------------------------------

        internal bool SetSelected(RhinoObject obj, bool on)
        {
            if (obj == null || obj.IsDeleted || obj.IsSelected == on) return false;
            obj.IsSelected = on;
            RhinoDoc.RaiseSelection(doc, new[] { obj }, on);
            return true;
        }

        private int SelectMany(IEnumerable<RhinoObject> objects, bool on)
        {
            var changed = new List<RhinoObject>();
            int count = 0;
            foreach (var o in objects)
            {
                if (o == null || o.IsDeleted) continue;
                count++;
                if (o.IsSelected != on) { o.IsSelected = on; changed.Add(o); }
            }
            if (changed.Count > 0) RhinoDoc.RaiseSelection(doc, changed.ToArray(), on);
            return count;
        }

        public int Select(IEnumerable<ObjRef> objRefs) =>
            objRefs == null ? 0 : SelectMany(objRefs.Where(r => r != null).Select(r => r.Object()), true);

        public int Select(IEnumerable<Guid> objectIds) => Select(objectIds, true);

        public int Select(IEnumerable<Guid> objectIds, bool select) =>
            objectIds == null ? 0 : SelectMany(objectIds.Select(FindId).ToList(), select);

        internal int SelectAll() => SelectMany(Live.ToList(), true);

        public int UnselectAll()
        {
            var selected = Selected.ToList();
            foreach (var o in selected) o.IsSelected = false;
            RhinoDoc.RaiseDeselectAll(doc, selected.Count);
            return selected.Count;
        }
    }
}
