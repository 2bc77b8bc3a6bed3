// Stand-in for the host SDK's Rhino.Geometry.Curve, with its two kinds that the host's commands make:
// LineCurve (Line) and PolylineCurve (Rectangle, polylines). Every curve here is made of straight segments.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    [Serializable]
    public abstract class Curve : GeometryBase
    {
        internal Curve()
        {
        }

        public override ObjectType ObjectType { get { return ObjectType.Curve; } }

        /// <summary>The curve's corner points in order; a closed curve repeats its first point last.</summary>
        internal abstract Point3d[] Vertices { get; }

        /// <summary>True when the curve ends where it starts and encloses something (at least three segments).</summary>
        public bool IsClosed
        {
            get
            {
                var v = Vertices;
                return v.Length >= 4 && v[0].EpsilonEquals(v[v.Length - 1], Measure.ZeroTolerance);
            }
        }

        public double GetLength()
        {
            return Measure.PolylineLength(Vertices);
        }

        /// <summary>
        /// Joins curves whose ends meet (either direction) into polylines. Curves that meet nothing are
        /// returned as they are (duplicated).
        /// </summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves)
        {
            if (inputCurves == null) throw new ArgumentNullException(nameof(inputCurves));
            var pieces = inputCurves.Where(c => c != null).ToList();
            var chains = pieces.Select(c => new List<Point3d>(c.Vertices)).Where(c => c.Count >= 2).ToList();
            var result = new List<Curve>();
            while (chains.Count > 0)
            {
                var chain = chains[0];
                chains.RemoveAt(0);
                bool grown = true;
                while (grown && !IsClosedChain(chain))
                {
                    grown = false;
                    for (int i = 0; i < chains.Count; i++)
                    {
                        var other = chains[i];
                        Point3d start = chain[0], end = chain[chain.Count - 1];
                        Point3d oStart = other[0], oEnd = other[other.Count - 1];
                        double tol = Measure.JoinTolerance;
                        if (end.EpsilonEquals(oStart, tol)) chain.AddRange(other.Skip(1));
                        else if (end.EpsilonEquals(oEnd, tol)) chain.AddRange(Enumerable.Reverse(other).Skip(1));
                        else if (start.EpsilonEquals(oEnd, tol)) chain.InsertRange(0, other.Take(other.Count - 1));
                        else if (start.EpsilonEquals(oStart, tol)) chain.InsertRange(0, Enumerable.Reverse(other).Take(other.Count - 1));
                        else continue;
                        chains.RemoveAt(i);
                        grown = true;
                        break;
                    }
                }
                result.Add(chain.Count == 2 ? (Curve)new LineCurve(chain[0], chain[1]) : new PolylineCurve(chain));
            }
            return result.ToArray();
        }

        private static bool IsClosedChain(List<Point3d> chain)
        {
            return chain.Count >= 4 && chain[0].EpsilonEquals(chain[chain.Count - 1], Measure.JoinTolerance);
        }
    }

    /// <summary>A straight segment between two points.</summary>
    [Serializable]
    public class LineCurve : Curve
    {
        private Point3d from, to;

        public LineCurve(Point3d from, Point3d to)
        {
            this.from = from;
            this.to = to;
        }

        internal override Point3d[] Vertices { get { return new[] { from, to }; } }

        internal override void ApplyTransform(Transform xform)
        {
            from = xform.Apply(from);
            to = xform.Apply(to);
        }
    }

    /// <summary>Straight segments through a list of points; closed when the first point equals the last.</summary>
    [Serializable]
    public class PolylineCurve : Curve
    {
        private Point3d[] points;

        public PolylineCurve(IEnumerable<Point3d> points)
        {
            if (points == null) throw new ArgumentNullException(nameof(points));
            this.points = points.ToArray();
        }

        internal override Point3d[] Vertices { get { return (Point3d[])points.Clone(); } }

        internal override void ApplyTransform(Transform xform)
        {
            points = xform.Apply(points);
        }
    }
}
