// Stand-in for the host SDK's Rhino.Geometry.TextEntity: a text annotation placed on a plane. The text
// is kept as typed (a formula such as %<area("id")>% is stored, not evaluated). It can be serialized
// (src/ derives the [Serializable] AFTextEntity from it and calls the serialization constructor).
using System;
using System.Runtime.Serialization;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    [Serializable]
    public class TextEntity : GeometryBase, ISerializable
    {
        public TextEntity()
        {
            TextFormula = string.Empty;
            TextHeight = 1.0;
        }

        protected TextEntity(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            Plane = new Plane
            {
                Origin = new Point3d(info.GetDouble("OriginX"), info.GetDouble("OriginY"), info.GetDouble("OriginZ"))
            };
            Justification = (TextJustification)info.GetValue("Justification", typeof(TextJustification));
            TextFormula = info.GetString("TextFormula");
            TextHeight = info.GetDouble("TextHeight");
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException(nameof(info));
            info.AddValue("OriginX", Plane.Origin.X);
            info.AddValue("OriginY", Plane.Origin.Y);
            info.AddValue("OriginZ", Plane.Origin.Z);
            info.AddValue("Justification", Justification, typeof(TextJustification));
            info.AddValue("TextFormula", TextFormula);
            info.AddValue("TextHeight", TextHeight);
        }

        public Plane Plane { get; set; }
        public TextJustification Justification { get; set; }
        public string TextFormula { get; set; }
        public double TextHeight { get; set; }

        public override ObjectType ObjectType { get { return ObjectType.Annotation; } }

        internal override void ApplyTransform(Transform xform)
        {
            Plane = new Plane { Origin = xform.Apply(Plane.Origin) };
        }
    }
}
