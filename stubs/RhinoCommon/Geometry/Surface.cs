// Stand-in for the host SDK's Rhino.Geometry.Surface. The stand-in models a planar surface bounded by a
// polygon (e.g. a rectangle); Extrusion derives from it as in the SDK.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    [Serializable]
    public class Surface : GeometryBase
    {
        private Point3d[] boundary;

        internal Surface()
        {
            boundary = new Point3d[0];
        }

        /// <summary>A planar surface inside the given polygon (corners in order).</summary>
        internal Surface(IEnumerable<Point3d> boundary)
        {
            this.boundary = Measure.OpenLoop(boundary.ToList());
        }

        public override ObjectType ObjectType { get { return ObjectType.Surface; } }

        public override bool HasBrepForm { get { return true; } }

        /// <summary>A bounded planar surface is not closed in either direction.</summary>
        public virtual bool IsClosed(int direction)
        {
            return false;
        }

        public virtual Brep ToBrep()
        {
            return new Brep(new[] { boundary });
        }

        internal override void ApplyTransform(Transform xform)
        {
            boundary = xform.Apply(boundary);
        }
    }
}
