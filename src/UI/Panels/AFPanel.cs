/*
 * A Rhino-hosted Eto panel that stacks a menu, a tab control and a status bar, all sharing one
 * AFPanelViewModel that also serves as the panel's DataContext. The constructor registers named
 * Eto styles for WPF handler types before it builds the content. Rhino's IPanel callbacks attach
 * the tab control's AF events when the panel is shown and detach them when it closes.
 * DataSetTrySelectTabByName switches to a tab page by its ID.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.RhinoCommands;
using IxlaRia.UI.Layouts;
using IxlaRia.UI.Types;
using IxlaRia.UI.ViewModels;
using IxlaRia.UI.Views;
using Eto;
using Eto.Drawing;
using Eto.Forms;
using Eto.Wpf.Forms.Controls;
using Rhino.ApplicationSettings;
using Rhino.UI;
using Rhino.UI.Controls;
using Brush = System.Windows.Media.Brush;
using Colors = Eto.Drawing.Colors;
using GridView = Eto.Forms.GridView;
using HorizontalAlignment = Eto.Forms.HorizontalAlignment;
using Orientation = Eto.Forms.Orientation;
using Panel = Eto.Forms.Panel;
using VerticalAlignment = Eto.Forms.VerticalAlignment;

namespace IxlaRia.UI.Panels
{
    /// <summary>
    /// PanelId reads this value through typeof(AFPanel).GUID, so changing it changes the identity
    /// under which the panel is known.
    /// </summary>
    [System.Runtime.InteropServices.Guid("8447E6F8-6F37-4CE7-ADF2-5A244C6F947C")]
    public class AFPanel : Panel, IPanel
    {
        #region Constructors
        /// <summary>
        /// Colour styling is disabled before anything else. The view model becomes the DataContext
        /// before the children are built. The styles are registered before any child control is
        /// created.
        /// </summary>
        public AFPanel(uint documentSerialNumber)
        {
            RhinoLayout.DisablePanelColorStyling(this);

            ViewModel = new AFPanelViewModel();
            DataContext = ViewModel;

            LoadGlobalStyles();

            // From top to bottom: a 2-pixel spacer, the menu, another spacer, the tab control
            // (which takes the spare height), a 4-pixel spacer and the status bar. Each child
            // receives the same view model.
            Content = new StackLayout
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                BackgroundColor = Colors.Transparent,
                Orientation = Orientation.Vertical,
                Padding = new Padding(0),
                Items =
                {
                    new StackLayoutItem(new Divider
                    {
                        Color = Colors.Transparent, BackgroundColor = Colors.Transparent,
                        Height = 2
                    }, VerticalAlignment.Top),
                    new StackLayoutItem(new AFMenuLayout(ViewModel), VerticalAlignment.Top),
                    new StackLayoutItem(new Divider { Color = Colors.Transparent, Height = 2 }, VerticalAlignment.Top),
                    new StackLayoutItem(TabControl = new AFTabControl(ViewModel), VerticalAlignment.Stretch, true),
                    new StackLayoutItem(new Divider { Color = Colors.Transparent, Height = 4 }), new StackLayoutItem(new AFGlobalStatusBar(ViewModel), VerticalAlignment.Bottom)
                }
            };
        }
        #endregion

        #region HelperMethods
        #endregion

        #region Properties
        // This identifies your panel. RhinoCommon contains a function to 
        // get this Guid based on the type for your panel.
        ///<summary>The AFPanel Guid identifier</summary>
        public static Guid PanelId => typeof(AFPanel).GUID;

        internal AFPanelViewModel ViewModel { get; private set; }
        /// <summary>
        /// Held so the panel callbacks can attach and detach its events and select pages on it.
        /// </summary>
        internal AFTabControl TabControl { get; private set; }

        #endregion

        #region Methods
        /// <summary>
        /// Runs on each show, and pairs with DetachAFEvents in PanelClosing. An AFException is
        /// shown to the user rather than thrown back to Rhino.
        /// </summary>
        public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
        {
            try
            {
                TabControl.AttachAFEvents();
            }
            catch (AFException e)
            {
                IxlaRiaUtilities.DisplayAFException(e);
            }
        }

        public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
        {
            try
            {
            }
            catch (AFException e)
            {
                IxlaRiaUtilities.DisplayAFException(e);
            }
        }

        /// <summary>
        /// Detaches what PanelShown attached, so the tab control stops reacting to AF events once
        /// the panel closes.
        /// </summary>
        public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
        {
            try
            {
                TabControl.DetachAFEvents();
            }
            catch (AFException e)
            {
                IxlaRiaUtilities.DisplayAFException(e);
            }
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Returns true only when a page matched the name and was selected. Page IDs are compared
        /// with an exact, case-sensitive match, and a page is selected only when it is an AFUIDataSet.
        /// </summary>
        internal bool DataSetTrySelectTabByName(string name)
        {
            // Stays false when no page ID matches, or when the first match is not an AFUIDataSet.
            bool ret = false;
            try
            {
                // Any and FirstOrDefault use the same predicate, so t is the first matching page.
                if (TabControl.Pages.Any(p => p.ID.Equals(name)))
                {
                    object t = TabControl.Pages.FirstOrDefault(p => p.ID.Equals(name));
                    if (t is AFUIDataSet page)
                    {
                        TabControl.SelectedPage = page;
                        ret = true;
                    }
                }
            }
            catch (ArgumentNullException e)
            {
                // Rethrown as AFException, the type that this code's handlers catch and display.
                throw new AFException(e);
            }

            return ret;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Registers Eto styles by name against WPF handler types. Each lambda runs for a control
        /// created with that style name and sets the underlying WPF properties directly. The
        /// brushes are created once here and shared by every control that uses the styles.
        /// </summary>
        private void LoadGlobalStyles()
        {
            Brush borderBrush = new SolidColorBrush(System.Windows.Media.Colors.Black);
            Eto.Style.Add<PanelHandler>("StackLayoutButtonStyle", h =>
            {
                h.Control.BorderBrush = borderBrush;
                h.Control.BorderThickness = new Thickness(1);
            });

            // Tree grid border
            System.Drawing.Color borderColor = AppearanceSettings.GetPaintColor(PaintColor.NormalBorder);
            // The border colour is read once from Rhino's NormalBorder paint colour and copied
            // channel by channel from System.Drawing into a WPF colour.
            Brush TreeGridViewBorderBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(borderColor.A, borderColor.R, borderColor.G, borderColor.B));

            Brush alternatingBrush;
            System.Windows.Media.Color alternatingRowColor;
            // A stored preference is used only when it is an AFColour. For example, A=255, R=240,
            // G=240, B=240 becomes Color.FromArgb(255, 240, 240, 240). Otherwise the default
            // preference value is used.
            if (IxlaRia.IxlaRiaDoc.TryGetPreferenceValue(Kernel.Types.Preferences.AFPreferenceKey.DataGridAlternatingRowColor, out object obj) && obj is Kernel.Types.Colour.AFColour c)
            {
                alternatingRowColor = System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
                alternatingBrush = new SolidColorBrush(alternatingRowColor);
            }
            else
            {
                Kernel.Types.Colour.AFColour alternatingSwatch = (Kernel.Types.Colour.AFColour)IxlaRia.IxlaRiaDoc.GetDefaultPreference(Kernel.Types.Preferences.AFPreferenceKey.DataGridAlternatingRowColor);
                alternatingRowColor = System.Windows.Media.Color.FromArgb(alternatingSwatch.A, alternatingSwatch.R, alternatingSwatch.G, alternatingSwatch.B);
                alternatingBrush = new SolidColorBrush(alternatingRowColor);
            }

            // Tree grids get a left and right border only (top and bottom thickness 0), black text
            // and silver grid lines.
            Eto.Style.Add<TreeGridViewHandler>("AFTreeGridViewStyle", h =>
            {
                h.Control.AlternatingRowBackground = alternatingBrush;
                h.Control.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
                h.Control.BorderBrush = TreeGridViewBorderBrush;
                h.Control.BorderThickness = new Thickness(1.0, 0, 1.0, 0);
                h.Control.VerticalGridLinesBrush = new SolidColorBrush(System.Windows.Media.Colors.Silver);
                h.Control.HorizontalGridLinesBrush = new SolidColorBrush(System.Windows.Media.Colors.Silver);
            });

            // Preference grids get a full 1-pixel border and a 10-pixel margin, sharing the
            // alternating brush and border brush with the tree grids.
            Eto.Style.Add<GridViewHandler>("AFPreferencesGridViewStyle", h =>
            {
                h.Control.AlternatingRowBackground = alternatingBrush;
                h.Control.Foreground = new SolidColorBrush(System.Windows.Media.Colors.Black);
                h.Control.BorderBrush = TreeGridViewBorderBrush;
                h.Control.BorderThickness = new Thickness(1.0);
                h.Control.Margin = new Thickness(10);
                h.Control.VerticalGridLinesBrush = new SolidColorBrush(System.Windows.Media.Colors.Silver);
                h.Control.HorizontalGridLinesBrush = new SolidColorBrush(System.Windows.Media.Colors.Silver);
            });

            Eto.Style.Add<ScrollableHandler>("AFScrollableFilterStyle", h =>
            {
            });

        }
        #endregion
    }
}
