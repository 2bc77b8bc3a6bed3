// Stand-in for the host SDK's Rhino.Geometry.Plane: a placement in space; src/ reads and sets only its origin.
using System;

namespace Rhino.Geometry
{
    [Serializable]
    public struct Plane
    {
        public Point3d Origin { get; set; }
    }
}
