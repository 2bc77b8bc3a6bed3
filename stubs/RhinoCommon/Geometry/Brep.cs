// Stand-in for the host SDK's Rhino.Geometry.Brep (boundary representation). Here a Brep is a set of
// planar polygon faces, each listed counter-clockwise seen from outside; that covers the host's Box
// command and planar surfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    [Serializable]
    public class Brep : GeometryBase
    {
        private Point3d[][] faces;

        internal Brep(IEnumerable<IEnumerable<Point3d>> faces)
        {
            this.faces = faces.Select(f => Measure.OpenLoop(f.ToList())).Where(f => f.Length >= 3).ToArray();
        }

        internal Point3d[][] Faces { get { return faces; } }

        public override ObjectType ObjectType { get { return ObjectType.Brep; } }

        public override bool HasBrepForm { get { return true; } }

        /// <summary>An axis-aligned box between two opposite corners; null when the box would be flat.</summary>
        public static Brep CreateFromBox(Point3d corner1, Point3d corner2)
        {
            double x0 = Math.Min(corner1.X, corner2.X), x1 = Math.Max(corner1.X, corner2.X);
            double y0 = Math.Min(corner1.Y, corner2.Y), y1 = Math.Max(corner1.Y, corner2.Y);
            double z0 = Math.Min(corner1.Z, corner2.Z), z1 = Math.Max(corner1.Z, corner2.Z);
            if (x1 - x0 <= Measure.ZeroTolerance || y1 - y0 <= Measure.ZeroTolerance || z1 - z0 <= Measure.ZeroTolerance)
                return null;
            Func<double, double, double, Point3d> p = (x, y, z) => new Point3d(x, y, z);
            return new Brep(new[]
            {
                new[] { p(x0, y0, z0), p(x0, y1, z0), p(x1, y1, z0), p(x1, y0, z0) }, // bottom, -Z
                new[] { p(x0, y0, z1), p(x1, y0, z1), p(x1, y1, z1), p(x0, y1, z1) }, // top, +Z
                new[] { p(x0, y0, z0), p(x1, y0, z0), p(x1, y0, z1), p(x0, y0, z1) }, // front, -Y
                new[] { p(x0, y1, z0), p(x0, y1, z1), p(x1, y1, z1), p(x1, y1, z0) }, // back, +Y
                new[] { p(x0, y0, z0), p(x0, y0, z1), p(x0, y1, z1), p(x0, y1, z0) }, // left, -X
                new[] { p(x1, y0, z0), p(x1, y1, z0), p(x1, y1, z1), p(x1, y0, z1) }, // right, +X
            });
        }

        /// <summary>True when the faces close up into a shell that bounds a volume.</summary>
        public bool IsSolid { get { return Measure.IsClosedShell(faces); } }

        /// <summary>True for a single face.</summary>
        public bool IsSurface { get { return faces.Length == 1; } }

        /// <summary>
        /// The edges that only one face uses, one line curve each. Faces here have no holes, so every naked
        /// edge is on an outer boundary and <paramref name="inner"/> adds nothing.
        /// </summary>
        public Curve[] DuplicateNakedEdgeCurves(bool outer, bool inner)
        {
            if (!outer) return new Curve[0];
            return Measure.NakedEdges(faces).Select(e => (Curve)new LineCurve(e[0], e[1])).ToArray();
        }

        internal override void ApplyTransform(Transform xform)
        {
            faces = faces.Select(f => xform.Apply(f)).ToArray();
        }
    }
}
