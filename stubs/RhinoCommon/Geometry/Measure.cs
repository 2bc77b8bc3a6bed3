// Part of the stand-in for the host SDK's geometry (Rhino.Geometry): the measuring the host does for
// lengths, areas, volumes and centroids of straight-edged shapes (polylines, planar polygons, polyhedra).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    internal static class Measure
    {
        internal const double ZeroTolerance = 1e-9;
        internal const double JoinTolerance = 1e-6;

        internal static double PolylineLength(IList<Point3d> points)
        {
            double length = 0;
            for (int i = 1; i < points.Count; i++) length += points[i].DistanceTo(points[i - 1]);
            return length;
        }

        /// <summary>The polygon's corners without the repeated closing point.</summary>
        internal static Point3d[] OpenLoop(IList<Point3d> loop)
        {
            int n = loop.Count;
            if (n > 1 && loop[0].EpsilonEquals(loop[n - 1], ZeroTolerance)) n--;
            return loop.Take(n).ToArray();
        }

        /// <summary>Twice the area vector of a polygon (Newell's method): its length is twice the area, its direction the normal.</summary>
        internal static Vector3d AreaVector2(Point3d[] loop)
        {
            var sum = new Vector3d(0, 0, 0);
            if (loop.Length < 3) return sum;
            Point3d o = loop[0];
            for (int i = 1; i + 1 < loop.Length; i++)
                sum = sum.Plus(Vector3d.Cross(loop[i].Minus(o), loop[i + 1].Minus(o)));
            return sum;
        }

        /// <summary>Area and centroid of a planar polygon (corners without the repeated closing point).</summary>
        internal static void PolygonAreaCentroid(Point3d[] loop, out double area, out Point3d centroid)
        {
            Vector3d n2 = AreaVector2(loop);
            double len = n2.Length;
            area = len / 2;
            centroid = loop.Length > 0 ? loop[0] : new Point3d(0, 0, 0);
            if (len <= 0) return;
            Vector3d unit = n2.Times(1 / len);
            Point3d o = loop[0];
            double weight = 0, cx = 0, cy = 0, cz = 0;
            for (int i = 1; i + 1 < loop.Length; i++)
            {
                // Signed area of the fan triangle, so concave polygons come out right.
                double a = Vector3d.Dot(Vector3d.Cross(loop[i].Minus(o), loop[i + 1].Minus(o)), unit) / 2;
                weight += a;
                cx += a * (o.X + loop[i].X + loop[i + 1].X) / 3;
                cy += a * (o.Y + loop[i].Y + loop[i + 1].Y) / 3;
                cz += a * (o.Z + loop[i].Z + loop[i + 1].Z) / 3;
            }
            if (Math.Abs(weight) > 0) centroid = new Point3d(cx / weight, cy / weight, cz / weight);
        }

        /// <summary>True when every corner lies within tolerance of the polygon's best plane.</summary>
        internal static bool IsPlanar(Point3d[] loop, double tolerance)
        {
            Vector3d n2 = AreaVector2(loop);
            double len = n2.Length;
            if (len <= 0) return false;
            Vector3d unit = n2.Times(1 / len);
            PolygonAreaCentroid(loop, out _, out Point3d c);
            foreach (var p in loop)
                if (Math.Abs(Vector3d.Dot(p.Minus(c), unit)) > Math.Max(tolerance, ZeroTolerance)) return false;
            return true;
        }

        /// <summary>Total area and area centroid of a set of planar faces.</summary>
        internal static void FacesAreaCentroid(IEnumerable<Point3d[]> faces, out double area, out Point3d centroid)
        {
            area = 0;
            double cx = 0, cy = 0, cz = 0;
            foreach (var face in faces)
            {
                PolygonAreaCentroid(OpenLoop(face), out double a, out Point3d c);
                area += a;
                cx += a * c.X; cy += a * c.Y; cz += a * c.Z;
            }
            centroid = area > 0 ? new Point3d(cx / area, cy / area, cz / area) : new Point3d(0, 0, 0);
        }

        /// <summary>
        /// Volume and centroid enclosed by closed, consistently oriented planar faces (divergence theorem:
        /// signed tetrahedra from a reference point to each fan triangle).
        /// </summary>
        internal static void FacesVolumeCentroid(IList<Point3d[]> faces, out double volume, out Point3d centroid)
        {
            volume = 0;
            centroid = new Point3d(0, 0, 0);
            if (faces.Count == 0 || faces[0].Length == 0) return;
            Point3d r = faces[0][0];
            double cx = 0, cy = 0, cz = 0;
            foreach (var face in faces)
            {
                var loop = OpenLoop(face);
                for (int i = 1; i + 1 < loop.Length; i++)
                {
                    Point3d a = loop[0], b = loop[i], c = loop[i + 1];
                    double v = Vector3d.Dot(a.Minus(r), Vector3d.Cross(b.Minus(r), c.Minus(r))) / 6;
                    volume += v;
                    cx += v * (r.X + a.X + b.X + c.X) / 4;
                    cy += v * (r.Y + a.Y + b.Y + c.Y) / 4;
                    cz += v * (r.Z + a.Z + b.Z + c.Z) / 4;
                }
            }
            if (Math.Abs(volume) > 0) centroid = new Point3d(cx / volume, cy / volume, cz / volume);
            volume = Math.Abs(volume);
        }

        /// <summary>Each face edge with the number of faces that use it.</summary>
        private static List<KeyValuePair<Point3d[], int>> EdgeUse(IEnumerable<Point3d[]> faces)
        {
            var edges = new List<KeyValuePair<Point3d[], int>>();
            foreach (var face in faces)
            {
                var loop = OpenLoop(face);
                for (int i = 0; i < loop.Length; i++)
                {
                    Point3d a = loop[i], b = loop[(i + 1) % loop.Length];
                    int found = edges.FindIndex(e =>
                        (e.Key[0].EpsilonEquals(a, JoinTolerance) && e.Key[1].EpsilonEquals(b, JoinTolerance)) ||
                        (e.Key[0].EpsilonEquals(b, JoinTolerance) && e.Key[1].EpsilonEquals(a, JoinTolerance)));
                    if (found < 0) edges.Add(new KeyValuePair<Point3d[], int>(new[] { a, b }, 1));
                    else edges[found] = new KeyValuePair<Point3d[], int>(edges[found].Key, edges[found].Value + 1);
                }
            }
            return edges;
        }

        /// <summary>Edges used by one face only (the boundary of an open shape).</summary>
        internal static List<Point3d[]> NakedEdges(IEnumerable<Point3d[]> faces)
        {
            return EdgeUse(faces).Where(e => e.Value == 1).Select(e => e.Key).ToList();
        }

        /// <summary>True when every edge is shared by exactly two faces (a closed, manifold shell).</summary>
        internal static bool IsClosedShell(IEnumerable<Point3d[]> faces)
        {
            var edges = EdgeUse(faces);
            return edges.Count > 0 && edges.All(e => e.Value == 2);
        }
    }
}
