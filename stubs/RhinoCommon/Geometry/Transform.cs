// Stand-in for the host SDK's Rhino.Geometry.Transform: a transformation of 3D space. The only
// transforms src/ and the stand-in make are translations, so that is all this one holds;
// default(Transform) is the zero transform, which flattens space and is refused by GeometryBase.Transform.
using System;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Transform
    {
        private readonly Vector3d motion;
        private readonly bool isTranslation;

        private Transform(Vector3d motion)
        {
            this.motion = motion;
            isTranslation = true;
        }

        public static Transform Translation(Vector3d motion)
        {
            return new Transform(motion);
        }

        internal bool IsValid { get { return isTranslation; } }

        internal Point3d Apply(Point3d p)
        {
            return isTranslation ? p.Plus(motion) : new Point3d(0, 0, 0);
        }

        /// <summary>A direction is not moved by a translation.</summary>
        internal Vector3d Apply(Vector3d v)
        {
            return isTranslation ? v : new Vector3d(0, 0, 0);
        }

        internal Point3d[] Apply(Point3d[] points)
        {
            var result = new Point3d[points.Length];
            for (int i = 0; i < points.Length; i++) result[i] = Apply(points[i]);
            return result;
        }
    }
}
