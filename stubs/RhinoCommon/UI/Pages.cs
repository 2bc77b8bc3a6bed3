// Stand-in for the host SDK's options / properties page types (Rhino.UI.OptionsDialogPage,
// ObjectPropertiesPageCollection) and the Eto main window (Rhino.UI.RhinoEtoApp). No window exists
// here, so MainWindow is null.
namespace Rhino.UI
{
    public abstract class OptionsDialogPage
    {
        protected OptionsDialogPage(string englishPageTitle) { EnglishPageTitle = englishPageTitle; }
        internal string EnglishPageTitle { get; }
    }

    public class ObjectPropertiesPageCollection
    {
        internal ObjectPropertiesPageCollection() { }
    }

    public static class RhinoEtoApp
    {
        public static Eto.Forms.Window MainWindow => null;
    }
}
