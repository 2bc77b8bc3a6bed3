/*
 * Vertical page layout that creates its own tab page view model from a data set and a data table,
 * stacks a tree grid view layout above a footer, and refreshes them together. Update reloads the
 * tree grid. It then tints the page background with the data set's client colour when the data set
 * is locked or virtual, and makes it transparent otherwise. UpdateCategoryColourToggle finds a
 * column header by attribute name and sets its toggle and the attribute's colour flag without
 * running the header's click handling.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.UI.Controls;
using IxlaRia.UI.Controls.Windows;
using IxlaRia.UI.ViewModels;
using Eto.Forms;
using Eto.Wpf.Forms.Controls;
using System.Data;

namespace IxlaRia.UI.Layouts
{
    public class AFTabPageLayout : StackLayout
    {
        public AFTabPageContentViewModel ViewModel { get; private set; }

        internal AFTreeGridViewLayout TreeGridViewLayout { get; private set; }

        internal AFTabPageLayoutFooter Footer { get; private set; }

        public AFTabPageLayout(AFDataSet dataSet, DataTable dataTable)
        {
            try
            {
                ViewModel = new AFTabPageContentViewModel();
                // DataSet and DataTable are assigned before the child layouts are built, so both
                // children receive a view model that already holds them.
                this.DataContext = ViewModel;
                ViewModel.DataSet = dataSet;
                ViewModel.DataTable = dataTable;
                this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                this.VerticalContentAlignment = VerticalAlignment.Stretch;
                this.Orientation = Orientation.Vertical;
                this.Padding = new Eto.Drawing.Padding(0);
                this.Spacing = 0;

                // Only the starting colour: the Update call at the end of the constructor replaces
                // it with either the tint or transparent.
                this.BackgroundColor = ViewModel.PanelBackgroundColor;

                TreeGridViewLayout = new AFTreeGridViewLayout(ViewModel);
                Footer = new AFTabPageLayoutFooter(ViewModel);

                // The grid layout expands to fill the height, and the footer stays at the bottom.
                this.Items.Add(new StackLayoutItem(TreeGridViewLayout, VerticalAlignment.Stretch, true));
                this.Items.Add(new StackLayoutItem(Footer, VerticalAlignment.Bottom));

                // Runs only after both children exist, because Update dereferences
                // TreeGridViewLayout.
                Update();
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal void Update()
        {
            try
            {
                TreeGridViewLayout.TreeGridView.Update();
                if (ViewModel.DataSet.IsLocked || ViewModel.DataSet.IsVirtual)
                {
                    // An alpha of 30 out of 255 (about 12% opacity) gives a faint wash of the
                    // client colour; for example, a client colour of 200,0,0 becomes a mostly
                    // transparent red.
                    this.BackgroundColor = Eto.Drawing.Color.FromArgb(
                        (int)ViewModel.DataSet.ClientColour.R, 
                        (int)ViewModel.DataSet.ClientColour.G, 
                        (int)ViewModel.DataSet.ClientColour.B, 
                        30
                    );
                }
                else
                {
                    this.BackgroundColor = Eto.Drawing.Colors.Transparent;
                }
                this.UpdateBindings();
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal void UpdateCategoryColourToggle(string name, bool toggle)
        {
            if (TreeGridViewLayout.ControlObject is EtoDataGrid gridObject)
            {
                foreach (var ele in gridObject.Columns)
                {
                    if (ele.Header is AFGridViewHeader gridViewHeader && gridViewHeader.ViewModel.Attribute.Name == name)
                    {
                        // Click handling is detached while the toggle and the colour flag are set,
                        // so this change from code does not run the header's category click; only
                        // the first header whose attribute name matches is changed.
                        gridViewHeader.DetachCategoryClick();
                        gridViewHeader.CategoryToggleButton.IsChecked = toggle;
                        gridViewHeader.ViewModel.Attribute.ColourObjects = toggle;
                        gridViewHeader.AttachCategoryClick();
                        break;
                    }
                }
            }
        }
    }
}
