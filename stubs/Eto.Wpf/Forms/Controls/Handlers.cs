// Compile-only stand-ins for Eto's WPF platform types in Eto.Wpf.Forms.Controls: the grid control and the
// handlers whose WPF Control src/ styles (border brush and thickness, grid colours) through Eto.Style.Add<T>
// (which takes a type implementing Eto's Widget.IHandler) or reaches through `control.Handler is ...` / `ControlObject is EtoDataGrid`. Each handler exposes only its
// WPF Control, of the WPF type that backs it. Nothing creates these here: no WPF platform runs on these
// machines, so those casts and styles never apply.
using System;
using System.Windows.Controls;
using Eto;

namespace Eto.Wpf.Forms.Controls
{
    /// <summary>The WPF DataGrid behind Eto's GridView and TreeGridView.</summary>
    public class EtoDataGrid : DataGrid
    {
    }

    public class ButtonHandler : Widget.IHandler
    {
        public Button Control { get; set; }

        // Eto's handler contract, so Eto.Style.Add<handler> accepts the type.
        string Widget.IHandler.ID { get; set; }
        Widget Widget.IHandler.Widget { get; set; }
        IntPtr Widget.IHandler.NativeHandle { get { return IntPtr.Zero; } }
        void Widget.IHandler.Initialize() { }
        void Widget.IHandler.HandleEvent(string id, bool defaultEvent) { }
        void Widget.IHandler.UnhandleEvent(string id) { }
    }

    public class GroupBoxHandler : Widget.IHandler
    {
        public GroupBox Control { get; set; }

        // Eto's handler contract, so Eto.Style.Add<handler> accepts the type.
        string Widget.IHandler.ID { get; set; }
        Widget Widget.IHandler.Widget { get; set; }
        IntPtr Widget.IHandler.NativeHandle { get { return IntPtr.Zero; } }
        void Widget.IHandler.Initialize() { }
        void Widget.IHandler.HandleEvent(string id, bool defaultEvent) { }
        void Widget.IHandler.UnhandleEvent(string id) { }
    }

    public class PanelHandler : Widget.IHandler
    {
        public Border Control { get; set; }

        // Eto's handler contract, so Eto.Style.Add<handler> accepts the type.
        string Widget.IHandler.ID { get; set; }
        Widget Widget.IHandler.Widget { get; set; }
        IntPtr Widget.IHandler.NativeHandle { get { return IntPtr.Zero; } }
        void Widget.IHandler.Initialize() { }
        void Widget.IHandler.HandleEvent(string id, bool defaultEvent) { }
        void Widget.IHandler.UnhandleEvent(string id) { }
    }

    public class ScrollableHandler : Widget.IHandler
    {
        public EtoBorder Control { get; set; }

        // Eto's handler contract, so Eto.Style.Add<handler> accepts the type.
        string Widget.IHandler.ID { get; set; }
        Widget Widget.IHandler.Widget { get; set; }
        IntPtr Widget.IHandler.NativeHandle { get { return IntPtr.Zero; } }
        void Widget.IHandler.Initialize() { }
        void Widget.IHandler.HandleEvent(string id, bool defaultEvent) { }
        void Widget.IHandler.UnhandleEvent(string id) { }
    }

    public class GridViewHandler : Widget.IHandler
    {
        public EtoDataGrid Control { get; set; }

        // Eto's handler contract, so Eto.Style.Add<handler> accepts the type.
        string Widget.IHandler.ID { get; set; }
        Widget Widget.IHandler.Widget { get; set; }
        IntPtr Widget.IHandler.NativeHandle { get { return IntPtr.Zero; } }
        void Widget.IHandler.Initialize() { }
        void Widget.IHandler.HandleEvent(string id, bool defaultEvent) { }
        void Widget.IHandler.UnhandleEvent(string id) { }
    }

    public class TreeGridViewHandler : Widget.IHandler
    {
        public EtoDataGrid Control { get; set; }

        // Eto's handler contract, so Eto.Style.Add<handler> accepts the type.
        string Widget.IHandler.ID { get; set; }
        Widget Widget.IHandler.Widget { get; set; }
        IntPtr Widget.IHandler.NativeHandle { get { return IntPtr.Zero; } }
        void Widget.IHandler.Initialize() { }
        void Widget.IHandler.HandleEvent(string id, bool defaultEvent) { }
        void Widget.IHandler.UnhandleEvent(string id) { }
    }
}
