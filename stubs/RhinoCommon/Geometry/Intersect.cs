// Stand-in for the host SDK's Rhino.Geometry.Intersect namespace. src/ imports the namespace
// (Kernel/AFDocument.cs) but uses no type from it; this empty class only makes the namespace exist.
namespace Rhino.Geometry.Intersect
{
    public static class Intersection
    {
    }
}
