// Stand-in for the host SDK's Rhino.Geometry.GeometryBase: the base of every geometry the document holds.
// Geometry here keeps its points in arrays that are replaced, never changed in place, so a member-wise
// copy is a full duplicate.
using System;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    [Serializable]
    public abstract class GeometryBase
    {
        internal GeometryBase()
        {
        }

        public abstract ObjectType ObjectType { get; }

        /// <summary>True when the geometry can be turned into a Brep (boundary representation).</summary>
        public virtual bool HasBrepForm { get { return false; } }

        /// <summary>Moves the geometry; false (and unchanged) for a transform that flattens space.</summary>
        public bool Transform(Transform xform)
        {
            if (!xform.IsValid) return false;
            ApplyTransform(xform);
            return true;
        }

        public GeometryBase Duplicate()
        {
            return (GeometryBase)MemberwiseClone();
        }

        internal abstract void ApplyTransform(Transform xform);
    }
}
