// Stand-in for the host SDK's view and viewport (Rhino.Display.RhinoView, RhinoViewport): one view
// whose viewport's construction plane has its origin at the world origin. Nothing is drawn.
using Rhino.Geometry;

namespace Rhino.Display
{
    public class RhinoView
    {
        internal RhinoView() { }
        public RhinoViewport ActiveViewport { get; } = new RhinoViewport();
    }

    public class RhinoViewport
    {
        internal RhinoViewport() { }
        public Plane ConstructionPlane() => new Plane { Origin = new Point3d(0, 0, 0) };
    }
}
