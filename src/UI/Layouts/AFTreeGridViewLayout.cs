using Eto.Drawing;
using Eto.Forms;
using Rhino.ApplicationSettings;
using IxlaRia.UI.Controls;
using Eto.Wpf.Forms;
using ScrollViewer = System.Windows.Controls.ScrollViewer;
using ScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility;

namespace IxlaRia.UI.Layouts
{
    /// <summary>
    /// Vertical panel for one data-set tab: a fixed-height filter strip on top, the tree grid
    /// filling the remaining height, and a fixed-height eval strip below, each separated by 1-pixel
    /// border lines.
    /// </summary>
    public class AFTreeGridViewLayout : StackLayout
    {
        internal ViewModels.AFTabPageContentViewModel ViewModel { get; private set; } // must be private - one instance only
        internal AFTreeGridView TreeGridView { get; private set; }
        internal StackLayout FilterStackLayout { get; private set; }
        internal Scrollable ScrollableFilterStackLayout { get; private set; }
        internal StackLayout EvalStackLayout { get; private set; }
        internal Scrollable ScrollableEvalStackLayout { get; private set; }
        public AFTreeGridViewLayout(ViewModels.AFTabPageContentViewModel viewModel)
        {
            ViewModel = viewModel;
            Orientation = Orientation.Vertical;
            BackgroundColor = Eto.Drawing.Colors.Transparent;
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            Spacing = 0;
            Padding = new Eto.Drawing.Padding(0);

            // The border colour is read once from Rhino's paint settings at construction, so a
            // later theme change does not recolour these lines until the layout is rebuilt.
            System.Drawing.Color borderColour = Rhino.ApplicationSettings.AppearanceSettings.GetPaintColor(Rhino.ApplicationSettings.PaintColor.NormalBorder);
            Eto.Drawing.Color etoBorderColour = Eto.Drawing.Color.FromArgb(borderColour.ToArgb());

            // Create FilterStackLayout and its ScrollableFilterStackLayout
            FilterStackLayout = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                BackgroundColor = Eto.Drawing.Colors.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                Height = 24,
                Spacing = 2,
                Padding = new Padding(0)
            };

            // The filter strip scrolls horizontally when its items overflow the 24-pixel-high row;
            // -1 sizes leave width and height to the layout.
            ScrollableFilterStackLayout = new Scrollable
            {
                Content = FilterStackLayout,
                Visible = true,
                Size = new Eto.Drawing.Size(-1, -1),
                ScrollSize = new Eto.Drawing.Size(-1, -1),
                Border = BorderType.None,
                ExpandContentHeight = true,
                ExpandContentWidth = true
            };

            // On the WPF platform the Scrollable is backed by an EtoBorder wrapping a WPF
            // ScrollViewer. The cast is a soft check, so on any other backing control the scroll
            // bars simply stay at their default visibility.
            var etoBorderFilter = ScrollableFilterStackLayout.ControlObject as EtoBorder;
            if (etoBorderFilter != null && etoBorderFilter.Child is ScrollViewer wpfScrollViewerFilter)
            {
                // Hide the scroll bars
                wpfScrollViewerFilter.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                // Hidden rather than Disabled keeps the content scrollable while reclaiming the
                // bar's space, so a bar never eats into the 24-pixel strip.
                wpfScrollViewerFilter.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }

            // Wrap ScrollableFilterStackLayout with borders
            StackLayout borderedFilterStackLayout = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                BackgroundColor = ViewModel.PanelBackgroundColor,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                Spacing = 1,
                Items = {
                    new Panel { Width = 1, BackgroundColor = etoBorderColour }, // Left border
                    new StackLayoutItem(ScrollableFilterStackLayout, true),
                    new Panel { Width = 1, BackgroundColor = etoBorderColour }  // Right border
                }
            };

            // Add top border to borderedFilterStackLayout
            borderedFilterStackLayout = new StackLayout
            {
                Orientation = Orientation.Vertical,
                BackgroundColor = ViewModel.PanelBackgroundColor,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                Spacing = 1,
                Items = {
                    new Panel { Height = 1, BackgroundColor = etoBorderColour }, // Top border
                    new StackLayoutItem(borderedFilterStackLayout, true)
                }
            };

            // Set up TreeGridView
            TreeGridView = new AFTreeGridView(ViewModel);

            // Create EvalStackLayout and its ScrollableEvalStackLayout
            EvalStackLayout = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                BackgroundColor = Eto.Drawing.Colors.Transparent,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                Height = 24,
                Spacing = 2,
                Padding = new Padding(0)
            };

            // Same construction as the filter strip; keep both in step if one changes.
            ScrollableEvalStackLayout = new Scrollable
            {
                Content = EvalStackLayout,
                Visible = true,
                Size = new Eto.Drawing.Size(-1, -1),
                ScrollSize = new Eto.Drawing.Size(-1, -1),
                Border = BorderType.None,
                ExpandContentHeight = true,
                ExpandContentWidth = true
            };

            // Same WPF-only scroll bar hiding as the filter strip; silently skipped when the
            // backing control differs.
            var etoBorderEval = ScrollableEvalStackLayout.ControlObject as EtoBorder;
            if (etoBorderEval != null && etoBorderEval.Child is ScrollViewer wpfScrollViewerEval)
            {
                // Hide the scroll bars
                wpfScrollViewerEval.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                wpfScrollViewerEval.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }

            // Wrap ScrollableEvalStackLayout with borders
            StackLayout borderedEvalStackLayout = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                BackgroundColor = ViewModel.PanelBackgroundColor,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                Spacing = 1,
                Items = {
                    new Panel { Width = 1, BackgroundColor = etoBorderColour }, // Left border
                    new StackLayoutItem(ScrollableEvalStackLayout, true),
                    new Panel { Width = 1, BackgroundColor = etoBorderColour }  // Right border
                }
            };

            // Add top border to borderedEvalStackLayout
            borderedEvalStackLayout = new StackLayout
            {
                Orientation = Orientation.Vertical,
                BackgroundColor = ViewModel.PanelBackgroundColor,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                Spacing = 1,
                Items = {
                    new Panel { Height = 1, BackgroundColor = etoBorderColour }, // Top border
                    new StackLayoutItem(borderedEvalStackLayout, true)
                }
            };

            // Add items to the outer StackLayout
            Items.Add(new StackLayoutItem(borderedFilterStackLayout, false)); // Fixed height filter layout
            // The lines between strips are separate 1-pixel panels, so the bordered strips
            // themselves draw only left, right and top edges.
            Items.Add(new Panel { Height = 1, BackgroundColor = etoBorderColour }); // Horizontal line
            // Only the tree grid is expanded, so all extra vertical space goes to it and the two
            // strips keep their fixed height.
            Items.Add(new StackLayoutItem(TreeGridView, true)); // Flexible size tree grid
            Items.Add(new Panel { Height = 1, BackgroundColor = etoBorderColour }); // Horizontal line
            Items.Add(new StackLayoutItem(borderedEvalStackLayout, false)); // Fixed height eval layout
            // Items are stacked in this order top to bottom; reordering changes which strip sits
            // next to which border line.
            Items.Add(new Panel { Height = 2, BackgroundColor = ViewModel.PanelBackgroundColor }); // Bottom padding
        }
    }
}
