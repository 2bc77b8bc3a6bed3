// Stand-in for the host SDK's docking panels (Rhino.UI.Panels, IPanel, ShowPanelReason) and the
// panel styling helper RhinoLayout: the host keeps the registered and opened panel ids; no panel is
// created here (the plug-in's panels style WPF controls, which do not run on this machine).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Rhino.UI
{
    public interface IPanel
    {
    }

    public enum ShowPanelReason
    {
        Show = 0,
        ShowOnDeactivate = 1,
        Hide = 2,
    }

    public static class Panels
    {
        private static readonly Dictionary<Guid, string> registered = new Dictionary<Guid, string>();
        private static readonly List<Guid> open = new List<Guid>();

        public static void RegisterPanel(Rhino.PlugIns.PlugIn plugin, Type panelType, string caption, System.Drawing.Icon icon)
        {
            if (panelType == null) throw new ArgumentNullException(nameof(panelType));
            registered[PanelIdOf(panelType)] = caption ?? panelType.Name;
        }

        public static void OpenPanel(Guid panelId) => OpenPanel(panelId, true);

        public static void OpenPanel(Guid panelId, bool makeSelectedPanel)
        {
            if (!registered.ContainsKey(panelId) || open.Contains(panelId)) return;
            open.Add(panelId);
        }

        public static void ClosePanel(Guid panelId) => open.Remove(panelId);

        public static Guid[] GetOpenPanelIds() => open.ToArray();

        /// <summary>The panel instance shown for a document; panels are never created here, so
        /// there is none.</summary>
        public static T GetPanel<T>(RhinoDoc doc) where T : class => null;

        internal static IEnumerable<Guid> RegisteredPanelIds => registered.Keys;
        internal static string Caption(Guid id) => registered.TryGetValue(id, out var c) ? c : null;

        private static Guid PanelIdOf(Type t)
        {
            var attr = (GuidAttribute)Attribute.GetCustomAttribute(t, typeof(GuidAttribute));
            if (attr != null) return new Guid(attr.Value);
            var p = t.GetProperty("PanelId", BindingFlags.Public | BindingFlags.Static);
            if (p != null && p.PropertyType == typeof(Guid)) return (Guid)p.GetValue(null);
            return t.GUID;
        }
    }

    public static class RhinoLayout
    {
        /// <summary>The host would stop styling the panel's colours; nothing is styled here.</summary>
        public static void DisablePanelColorStyling(Eto.Forms.Control control) { }
    }
}
