// Stand-in for the host SDK's Rhino.Geometry.Point3d: a location in 3D space.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// X, Y and Z are read-only here, unlike RhinoCommon, where each coordinate can be set on
        /// the struct.
        /// </summary>
        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        /// <summary>Parses "x,y,z" (or "x,y", z = 0) written with the invariant culture.</summary>
        public static bool TryParse(string s, out Point3d p)
        {
            p = default(Point3d);
            if (string.IsNullOrWhiteSpace(s)) return false;
            string[] parts = s.Split(',');
            if (parts.Length != 2 && parts.Length != 3) return false;
            var values = new double[3];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                    return false;
                if (double.IsNaN(values[i]) || double.IsInfinity(values[i])) return false;
            }
            p = new Point3d(values[0], values[1], values[2]);
            return true;
        }

        public override string ToString()
        {
            return X.ToString(CultureInfo.InvariantCulture) + "," +
                   Y.ToString(CultureInfo.InvariantCulture) + "," +
                   Z.ToString(CultureInfo.InvariantCulture);
        }

        // Helpers for the stand-in's own computations.
        internal Vector3d Minus(Point3d b) { return new Vector3d(X - b.X, Y - b.Y, Z - b.Z); }
        internal Point3d Plus(Vector3d v) { return new Point3d(X + v.X, Y + v.Y, Z + v.Z); }
        internal double DistanceTo(Point3d other) { return Minus(other).Length; }
        /// <summary>
        /// This compares the straight-line distance between the points, while RhinoCommon's
        /// EpsilonEquals tests each coordinate on its own: points apart by the tolerance on both X
        /// and Y are about 1.41 tolerances apart, so they pass there but fail here.
        /// </summary>
        internal bool EpsilonEquals(Point3d other, double tolerance) { return DistanceTo(other) <= tolerance; }
    }
}
