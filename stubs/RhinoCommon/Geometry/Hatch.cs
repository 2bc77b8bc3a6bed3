// Stand-in for the host SDK's Rhino.Geometry.Hatch: a filled region bounded by outer and inner (hole) curves.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    [Serializable]
    public class Hatch : GeometryBase
    {
        private Curve[] outer;
        private Curve[] inner;

        internal Hatch(IEnumerable<Curve> outer, IEnumerable<Curve> inner)
        {
            this.outer = outer.Select(c => (Curve)c.Duplicate()).ToArray();
            this.inner = (inner ?? Enumerable.Empty<Curve>()).Select(c => (Curve)c.Duplicate()).ToArray();
        }

        public override ObjectType ObjectType { get { return ObjectType.Hatch; } }

        /// <summary>Copies of the outer boundary curves (true) or of the hole curves (false).</summary>
        public Curve[] Get3dCurves(bool outer)
        {
            return (outer ? this.outer : inner).Select(c => (Curve)c.Duplicate()).ToArray();
        }

        internal override void ApplyTransform(Transform xform)
        {
            outer = Moved(outer, xform);
            inner = Moved(inner, xform);
        }

        private static Curve[] Moved(Curve[] curves, Transform xform)
        {
            return curves.Select(c =>
            {
                var copy = (Curve)c.Duplicate();
                copy.Transform(xform);
                return copy;
            }).ToArray();
        }
    }
}
