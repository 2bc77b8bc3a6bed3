// Stand-in for the host SDK's Rhino.Geometry.SubD (subdivision surface) and SubDToBrepOptions.
// The stand-in's host makes no SubD objects and cannot evaluate a subdivision limit surface, so a SubD
// here is empty: not solid, with no Brep form, and ToBrep gives null.
using System;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    [Serializable]
    public class SubD : GeometryBase
    {
        internal SubD()
        {
        }

        public override ObjectType ObjectType { get { return ObjectType.SubD; } }

        public bool IsSolid { get { return false; } }

        public Brep ToBrep(SubDToBrepOptions options)
        {
            return null;
        }

        internal override void ApplyTransform(Transform xform)
        {
        }
    }

    public class SubDToBrepOptions
    {
        public enum ExtraordinaryVertexProcessOption
        {
            None = 0,
        }

        public SubDToBrepOptions(bool packFaces, ExtraordinaryVertexProcessOption vertexProcess)
        {
            PackFaces = packFaces;
            VertexProcess = vertexProcess;
        }

        internal bool PackFaces { get; }
        internal ExtraordinaryVertexProcessOption VertexProcess { get; }
    }
}
