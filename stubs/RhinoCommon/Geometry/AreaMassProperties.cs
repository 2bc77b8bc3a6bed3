// Stand-in for the host SDK's Rhino.Geometry.AreaMassProperties: area and area centroid of closed planar
// curves, surfaces, Breps and meshes. Compute returns null when the shape has no area of its own (an open
// or non-planar curve) and throws ArgumentNullException for a null shape.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public sealed class AreaMassProperties
    {
        private const double DefaultPlanarTolerance = 1e-6;

        private AreaMassProperties(double area, Point3d centroid)
        {
            Area = area;
            Centroid = centroid;
        }

        public double Area { get; }
        public Point3d Centroid { get; }

        public static AreaMassProperties Compute(Curve closedPlanarCurve)
        {
            return Compute(closedPlanarCurve, DefaultPlanarTolerance);
        }

        /// <summary>The region enclosed by a closed curve lying in a plane (within planarTolerance).</summary>
        public static AreaMassProperties Compute(Curve closedPlanarCurve, double planarTolerance)
        {
            if (closedPlanarCurve == null) throw new ArgumentNullException(nameof(closedPlanarCurve));
            if (!closedPlanarCurve.IsClosed) return null;
            var loop = Measure.OpenLoop(closedPlanarCurve.Vertices);
            if (!Measure.IsPlanar(loop, planarTolerance)) return null;
            Measure.PolygonAreaCentroid(loop, out double area, out Point3d centroid);
            return new AreaMassProperties(area, centroid);
        }

        public static AreaMassProperties Compute(Brep brep)
        {
            return Compute(brep, true, true, true, true);
        }

        /// <summary>The summed area of the Brep's faces; the flags only say which results the caller will read.</summary>
        public static AreaMassProperties Compute(Brep brep, bool area, bool firstMoments, bool secondMoments, bool productMoments)
        {
            if (brep == null) throw new ArgumentNullException(nameof(brep));
            return FromFaces(brep.Faces);
        }

        public static AreaMassProperties Compute(Surface surface)
        {
            if (surface == null) throw new ArgumentNullException(nameof(surface));
            var brep = surface.ToBrep();
            return brep == null ? null : FromFaces(brep.Faces);
        }

        public static AreaMassProperties Compute(Mesh mesh)
        {
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
            return FromFaces(mesh.FacePolygons);
        }

        private static AreaMassProperties FromFaces(IEnumerable<Point3d[]> faces)
        {
            Measure.FacesAreaCentroid(faces, out double area, out Point3d centroid);
            return new AreaMassProperties(area, centroid);
        }
    }
}
