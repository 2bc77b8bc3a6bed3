/*
 * Lists the property types held by a category view model in a single-selection tree grid with
 * name, base type and lock columns. The grid's DataContext is the view model, and its DataStore is
 * bound one way to PropertyTreeGridItems. Updates to that collection therefore reach the grid, but
 * nothing in the grid writes back to it. The same view model is also handed to the lock cell.
 */
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.UI.ViewModels;
using Eto.Forms;

namespace IxlaRia.UI.Controls
{
    public class AFPropertyTypeTreeGridView : TreeGridView
    {
        public AFCategoryViewModel ViewModel { get; private set; }

        public AFPropertyTypeTreeGridView(AFCategoryViewModel viewModel)
        {
            ViewModel = viewModel;
            DataContext = ViewModel;
            GridLines = GridLines.Horizontal;
            AllowMultipleSelection = false;
            RowHeight = 24;
            // The one-way binding reads PropertyTreeGridItems from the DataContext set above, so
            // rows come only from the view model.
            this.BindDataContext(c => c.DataStore, (AFCategoryViewModel vm) => vm.PropertyTreeGridItems, DualBindingMode.OneWay);
            Columns.Add(new GridColumn
            {
                HeaderText = "DataSetName",
                ID = "DataSetName",
                DataCell = new AFCStringCell(),
                Resizable = true,
                MinWidth = 120,
                MaxWidth = 500,
                Editable = false,
                AutoSize = true
            });

            // The base type column has a fixed layout and cannot be resized, although it
            // auto-sizes between 100 and 500 pixels.
            Columns.Add(new GridColumn
            {
                HeaderText = "BaseType",
                ID = "BaseType",
                DataCell = new AFBaseTypeCell(),
                Resizable = false,
                MinWidth = 100,
                MaxWidth = 500,
                AutoSize = true
            });

            // The width matches the 24-pixel row height, giving a fixed square lock column.
            Columns.Add(new GridColumn
            {
                HeaderText = string.Empty,
                ID = "Locked",
                DataCell = new AFCLockedCell(ViewModel),
                Resizable = false,
                Width = 24,
                Editable = false
            });
        }
    }
}
