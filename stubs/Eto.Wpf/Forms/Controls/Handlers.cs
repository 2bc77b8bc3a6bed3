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

    /// <summary>Eto's handler contract, so Eto.Style.Add&lt;handler&gt; accepts each handler type; the
    /// handler exposes only its WPF Control.</summary>
    public abstract class CompileOnlyHandler<TControl> : Widget.IHandler
    {
        public TControl Control { get; set; }

        string Widget.IHandler.ID { get; set; }
        Widget Widget.IHandler.Widget { get; set; }
        IntPtr Widget.IHandler.NativeHandle { get { return IntPtr.Zero; } }
        void Widget.IHandler.Initialize() { }
        void Widget.IHandler.HandleEvent(string id, bool defaultEvent) { }
        void Widget.IHandler.UnhandleEvent(string id) { }
    }

    public class ButtonHandler : CompileOnlyHandler<Button> { }
    public class GroupBoxHandler : CompileOnlyHandler<GroupBox> { }
    public class PanelHandler : CompileOnlyHandler<Border> { }
    public class ScrollableHandler : CompileOnlyHandler<EtoBorder> { }
    public class GridViewHandler : CompileOnlyHandler<EtoDataGrid> { }
    public class TreeGridViewHandler : CompileOnlyHandler<EtoDataGrid> { }
}
