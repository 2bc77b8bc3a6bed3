// Stand-in for the host SDK's Rhino.Geometry.Polyline: an ordered list of points joined by straight segments.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    [Serializable]
    public class Polyline
    {
        private readonly Point3d[] points;

        internal Polyline(IEnumerable<Point3d> points)
        {
            this.points = points.ToArray();
        }

        internal Point3d[] Points { get { return points; } }

        /// <summary>The sum of the segment lengths.</summary>
        public double Length { get { return Measure.PolylineLength(points); } }
    }
}
