// Stand-in for the host SDK's Rhino.Geometry.Vector3d: a direction and length in 3D space.
using System;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Vector3d
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        // The stand-in's own computations read the components; src/ only constructs vectors.
        internal double X { get; }
        internal double Y { get; }
        internal double Z { get; }

        internal double Length { get { return Math.Sqrt(X * X + Y * Y + Z * Z); } }

        internal Vector3d Plus(Vector3d b) { return new Vector3d(X + b.X, Y + b.Y, Z + b.Z); }
        internal Vector3d Times(double s) { return new Vector3d(X * s, Y * s, Z * s); }
        internal static double Dot(Vector3d a, Vector3d b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }

        internal static Vector3d Cross(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }
    }
}
