// Stand-in for the host SDK's object-type flags (Rhino.DocObjects.ObjectType) and text
// justification (Rhino.DocObjects.TextJustification): the members the plug-in and the
// stand-in's own geometry use. Values are our own bit flags.
using System;

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType : uint
    {
        None = 0,
        Point = 1,
        Curve = 1 << 2,
        Surface = 1 << 3,
        Brep = 1 << 4,
        Mesh = 1 << 5,
        Annotation = 1 << 9,
        InstanceReference = 1 << 12,
        Hatch = 1 << 16,
        SubD = 1 << 18,
        Extrusion = 1 << 30,
    }

    public enum TextJustification
    {
        None = 0,
        Left = 1,
        Center = 2,
        Right = 4,
    }
}
