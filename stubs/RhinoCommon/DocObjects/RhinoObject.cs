// Stand-in for the host SDK's document object (Rhino.DocObjects.RhinoObject), its instance
// reference object and definition (InstanceObject, InstanceDefinition) and object references
// (ObjRef). An object holds its geometry, live attributes and selection state; CommitChanges
// reports attribute edits through RhinoDoc.ModifyObjectAttributes.
using System;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public class RhinoObject : ModelComponent
    {
        private ObjectAttributes committed;

        internal RhinoObject(RhinoDoc doc, GeometryBase geometry, ObjectAttributes attributes)
        {
            Document = doc;
            Geometry = geometry;
            Attributes = attributes ?? new ObjectAttributes();
            committed = Attributes.Snapshot();
        }

        public RhinoDoc Document { get; }
        public GeometryBase Geometry { get; internal set; }
        public ObjectAttributes Attributes { get; set; }
        public ObjectType ObjectType => Geometry == null ? ObjectType.None : Geometry.ObjectType;
        public override ModelComponentType ComponentType => ModelComponentType.ModelGeometry;

        internal bool IsSelected { get; set; }

        public int GroupCount => Attributes.Groups.Count;
        public int[] GetGroupList() => Attributes.GetGroupList();

        /// <summary>Selects or deselects the object; returns 1 when selected, 0 otherwise.</summary>
        public int Select(bool on)
        {
            if (Document == null || IsDeleted) return 0;
            Document.Objects.SetSelected(this, on);
            return IsSelected ? 1 : 0;
        }

        /// <summary>Applies the edited Attributes to the document, raising ModifyObjectAttributes.</summary>
        public bool CommitChanges()
        {
            if (Document == null || IsDeleted) return false;
            // User strings and user data apply when set; the committed fields come from the last commit.
            var old = Attributes.Snapshot();
            old.RestoreFields(committed);
            var now = Attributes.Snapshot();
            Document.Objects.ModifyAttributes(this, old, now);
            return true;
        }

        internal ObjectAttributes CommittedAttributes { get => committed; set => committed = value; }

        public override string ToString() => $"{ObjectType} {Id}";
    }

    public class InstanceDefinition : ModelComponent
    {
        internal readonly System.Collections.Generic.List<RhinoObject> Objects = new System.Collections.Generic.List<RhinoObject>();
        public override ModelComponentType ComponentType => ModelComponentType.InstanceDefinition;
        public RhinoObject[] GetObjects() => Objects.ToArray();
    }

    public class InstanceObject : RhinoObject
    {
        internal InstanceObject(RhinoDoc doc, InstanceDefinition definition, Point3d insertionPoint, ObjectAttributes attributes)
            : base(doc, null, attributes)
        {
            InstanceDefinition = definition;
            InsertionPoint = insertionPoint;
        }

        public InstanceDefinition InstanceDefinition { get; }
        public Point3d InsertionPoint { get; }
    }

    public class ObjRef
    {
        private readonly RhinoObject obj;
        internal ObjRef(RhinoObject rhinoObject) { obj = rhinoObject; }

        public Guid ObjectId => obj?.Id ?? Guid.Empty;
        public RhinoObject Object() => obj;
        public GeometryBase Geometry() => obj?.Geometry;
        public Curve Curve() => obj?.Geometry as Curve;
    }
}
