// Stand-in for the host SDK's Rhino.Geometry.Point: a point object.
using System;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    [Serializable]
    public class Point : GeometryBase
    {
        public Point(Point3d location)
        {
            Location = location;
        }

        public Point3d Location { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Point; } }

        internal override void ApplyTransform(Transform xform)
        {
            Location = xform.Apply(Location);
        }
    }
}
