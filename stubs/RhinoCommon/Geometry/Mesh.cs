// Stand-in for the host SDK's Rhino.Geometry.Mesh: vertices joined by triangle and quad faces.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    [Serializable]
    public class Mesh : GeometryBase
    {
        private Point3d[] vertices;
        private readonly int[][] faces;

        /// <summary>Faces are lists of 3 or 4 vertex indices, counter-clockwise seen from outside.</summary>
        internal Mesh(IEnumerable<Point3d> vertices, IEnumerable<int[]> faces)
        {
            this.vertices = vertices.ToArray();
            this.faces = faces.Select(f => (int[])f.Clone()).ToArray();
        }

        /// <summary>Each face as its corner points; quads are split into two triangles (they need not be planar).</summary>
        internal List<Point3d[]> FacePolygons
        {
            get
            {
                var result = new List<Point3d[]>();
                foreach (var f in faces)
                {
                    result.Add(new[] { vertices[f[0]], vertices[f[1]], vertices[f[2]] });
                    if (f.Length == 4) result.Add(new[] { vertices[f[0]], vertices[f[2]], vertices[f[3]] });
                }
                return result;
            }
        }

        private List<Point3d[]> Outlines
        {
            get { return faces.Select(f => f.Select(i => vertices[i]).ToArray()).ToList(); }
        }

        public override ObjectType ObjectType { get { return ObjectType.Mesh; } }

        /// <summary>True when every edge is shared by two faces.</summary>
        public bool IsClosed { get { return Measure.IsClosedShell(Outlines); } }

        /// <summary>The edges that only one face uses, joined into polylines.</summary>
        public Polyline[] GetNakedEdges()
        {
            var edges = Measure.NakedEdges(Outlines).Select(e => (Curve)new LineCurve(e[0], e[1]));
            return Curve.JoinCurves(edges).Select(c => new Polyline(c.Vertices)).ToArray();
        }

        internal override void ApplyTransform(Transform xform)
        {
            vertices = xform.Apply(vertices);
        }
    }
}
