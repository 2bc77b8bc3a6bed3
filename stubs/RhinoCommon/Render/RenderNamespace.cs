// Stand-in for the host SDK's rendering namespace (Rhino.Render): the plug-in only imports it, so
// it holds nothing but this marker type.
namespace Rhino.Render
{
    internal static class RenderNamespace
    {
    }
}
