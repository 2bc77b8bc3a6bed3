// Stand-in for the host SDK's Rhino.Geometry.VolumeMassProperties: enclosed volume and volume centroid of
// closed Breps and meshes. Compute returns null for a shape that encloses nothing (not solid / not closed)
// and throws ArgumentNullException for a null shape.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public sealed class VolumeMassProperties
    {
        private VolumeMassProperties(double volume, Point3d centroid)
        {
            Volume = volume;
            Centroid = centroid;
        }

        public double Volume { get; }
        public Point3d Centroid { get; }

        public static VolumeMassProperties Compute(Brep brep)
        {
            return Compute(brep, true, true, true, true);
        }

        /// <summary>The flags only say which results the caller will read; both are always computed.</summary>
        public static VolumeMassProperties Compute(Brep brep, bool volume, bool firstMoments, bool secondMoments, bool productMoments)
        {
            if (brep == null) throw new ArgumentNullException(nameof(brep));
            if (!brep.IsSolid) return null;
            return FromFaces(brep.Faces);
        }

        public static VolumeMassProperties Compute(Mesh mesh)
        {
            if (mesh == null) throw new ArgumentNullException(nameof(mesh));
            if (!mesh.IsClosed) return null;
            return FromFaces(mesh.FacePolygons);
        }

        private static VolumeMassProperties FromFaces(IList<Point3d[]> faces)
        {
            Measure.FacesVolumeCentroid(faces, out double volume, out Point3d centroid);
            return new VolumeMassProperties(volume, centroid);
        }
    }
}
