/*
 * Group box that shows the category's property types in a tree grid below a toolbar and keeps a
 * static selected property name in step with the grid. Update rebuilds the rows from
 * ViewModel.PropertyTypes into the view model's item collection and rebinds the grid. A selection
 * change by the user copies the first column of the selected row into
 * RCAbstract.SelectedPropertyName. UpdateSelection selects a row by name from code with that
 * handler detached, so selecting from code never writes the static name.
 */
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using IxlaRia.RhinoCommands;
using IxlaRia.UI.Controls;
using IxlaRia.UI.Types;
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Eto.Wpf.Forms.Controls;
using System;

namespace IxlaRia.UI.Layouts
{
    public class AFPropertyTypeGroupBox : GroupBox
    {
        public AFCategoryViewModel ViewModel { get; private set; }
        internal AFPropertyTypeTreeGridView PropertyTypeTreeGridView { get; private set; }

        public AFPropertyTypeGroupBox(AFCategoryViewModel viewModel)
        {
            ViewModel = viewModel;
            this.BackgroundColor = Colors.Transparent;
            this.Padding = new Padding(0);
            this.Text = IxlaRia.GetTranslationString(AF_Lang_Constant.PropertyTypes) + ": ";

            var layout = new StackLayout()
            {
                BackgroundColor = Colors.Transparent,
                Padding = new Padding(4),
                Spacing = 0,
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                VerticalContentAlignment = VerticalAlignment.Stretch
            };

            PropertyTypeTreeGridView = new AFPropertyTypeTreeGridView(ViewModel);

            layout.Items.Add(new StackLayoutItem(new AFPropertyTypeToolBar(ViewModel), VerticalAlignment.Top));
            // The grid is added with expand set, so it takes all the height left below the
            // top-aligned toolbar.
            layout.Items.Add(new StackLayoutItem(PropertyTypeTreeGridView, VerticalAlignment.Stretch, true));

            PropertyTypeTreeGridView.SelectedRowsChanged += OnSelectedRowsChanged;

            this.Style = "groupBoxStyle";
            this.Content = layout;
        }

        #region Eventhandler

        private void OnSelectedRowsChanged(object sender, EventArgs e)
        {
            try
            {
                UpdateSelectedRow();
            }
            catch (AFException ex)
            {
                IxlaRiaUtilities.DisplayAFException(ex);
            }
        }

        #endregion

        #region Methods

        private void UpdateSelectedRow()
        {
            TreeGridItem item;
            string selectedName;

            try
            {
                item = PropertyTypeTreeGridView.SelectedItem as TreeGridItem;
                // Column 0 holds the property type name, as built in Update; a missing selection
                // or a non-string first value leaves the previous selected name unchanged.
                if (item != null && (selectedName = item.Values[0] as string) != null)
                {
                    RCAbstract.SelectedPropertyName = selectedName;
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal void Update()
        {
            // The collection is cleared and rebuilt on every call, so rows for property types that
            // were removed do not remain.
            ViewModel.PropertyTreeGridItems.Clear();
            TreeGridItem item;
            foreach (AFUIPTItem pt in ViewModel.PropertyTypes)
            {
                // Each row has three values: name, base type, and one cell that pairs the
                // background colour with the lock flag; the Tag lists a label for each value in
                // the same order.
                item = new TreeGridItem
                {
                    Values = new object[]
                    {
                        pt.Name,
                        pt.BaseType,
                        new Tuple<AFColour, bool>
                        (
                            pt.DisplayBackgroundColour,
                            pt.IsLocked
                        )
                    },
                        Tag = new object[]{"DataSetName", "BaseType", "Locked"}
                };
                ViewModel.PropertyTreeGridItems.Add(item);
            }

            // Assigning DataStore again makes the grid read the rebuilt collection.
            PropertyTypeTreeGridView.DataStore = ViewModel.PropertyTreeGridItems;
            this.UpdateBindings();
        }

        internal void UpdateSelection(AFUIPTItem item)
        {
            if (item != null && PropertyTypeTreeGridView.ControlObject is EtoDataGrid gridObject)
            {
                int i = 0;

                foreach (TreeGridItem ele in gridObject.Items)
                {
                    // The name match ignores case under the current culture; i counts rows in the
                    // platform grid's item order and is the index passed to SelectRow.
                    if (ele.Values[0] is string propName && propName.Equals(item.Name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        PropertyTypeTreeGridView.SelectedRowsChanged -= OnSelectedRowsChanged;
                        PropertyTypeTreeGridView.SelectRow(i);
                        PropertyTypeTreeGridView.SelectedRowsChanged += OnSelectedRowsChanged;
                        // Only the first matching row is selected; a null item, a non-EtoDataGrid
                        // control or no match leaves the selection as it was.
                        break;
                    }
                    i++;
                }
            }
        }

        #endregion
    }
}
