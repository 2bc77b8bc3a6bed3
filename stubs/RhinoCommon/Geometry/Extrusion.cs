// Stand-in for the host SDK's Rhino.Geometry.Extrusion: a closed planar polygon profile swept along a
// straight path, with or without end caps.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    [Serializable]
    public class Extrusion : Surface
    {
        private Point3d[] profile;
        private Vector3d path;
        private readonly bool capped;

        internal Extrusion(IEnumerable<Point3d> profile, Vector3d path, bool capped)
        {
            this.profile = Measure.OpenLoop(profile.ToList());
            this.path = path;
            this.capped = capped;
        }

        public override ObjectType ObjectType { get { return ObjectType.Extrusion; } }

        /// <summary>Direction 0 runs around the profile, which is closed; direction 1 runs along the path.</summary>
        public override bool IsClosed(int direction)
        {
            return direction == 0 && profile.Length >= 3;
        }

        /// <summary>The side faces, plus both caps when capped; null for a degenerate profile or path.</summary>
        public override Brep ToBrep()
        {
            if (profile.Length < 3 || path.Length <= Measure.ZeroTolerance) return null;
            var loop = profile;
            // Order the profile counter-clockwise seen along the path, so every face points outwards.
            if (Vector3d.Dot(Measure.AreaVector2(loop), path) < 0) loop = loop.Reverse().ToArray();
            var faces = new List<Point3d[]>();
            for (int i = 0; i < loop.Length; i++)
            {
                Point3d a = loop[i], b = loop[(i + 1) % loop.Length];
                faces.Add(new[] { a, b, b.Plus(path), a.Plus(path) });
            }
            if (capped)
            {
                faces.Add(loop.Reverse().ToArray());
                faces.Add(loop.Select(p => p.Plus(path)).ToArray());
            }
            return new Brep(faces);
        }

        internal override void ApplyTransform(Transform xform)
        {
            profile = xform.Apply(profile);
            path = xform.Apply(path);
        }
    }
}
