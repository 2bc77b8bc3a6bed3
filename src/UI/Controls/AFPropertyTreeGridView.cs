/*
 * Builds a four-column, single-selection tree grid showing each property's name, type, value and
 * lock state, with horizontal lines and 24-pixel rows. The shared category view model is passed to
 * the value and lock cells. This constructor binds no data store.
 */
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;

namespace IxlaRia.UI.Controls
{
    public class AFPropertyTreeGridView : TreeGridView
    {
        public AFPropertyTreeGridView(AFCategoryViewModel viewModel)
        {
            GridLines = GridLines.Horizontal;
            AllowMultipleSelection = false;
            RowHeight = 24;
            // Name column: resizable, auto-sized between 120 and 500 pixels, sortable and
            // read-only.
            Columns.Add(new GridColumn
            {
                HeaderText = "DataSetName",
                ID = "DataSetName",
                DataCell = new AFCStringCell(),
                Resizable = true,
                Editable = false,
                MinWidth = 120,
                MaxWidth = 500,
                AutoSize = true,
                Sortable = true
            });

            // Editable and Sortable keep their defaults here, unlike the name column, which sets
            // both.
            Columns.Add(new GridColumn
            {
                HeaderText = "PropertyType",
                ID = "PropertyType",
                DataCell = new AFPropertyTypeCell(),
                Resizable = true,
                MinWidth = 100,
                MaxWidth = 500,
                AutoSize = true
            });

            Columns.Add(new GridColumn
            {
                HeaderText = "Value",
                ID = "Value",
                DataCell = new AFPropertyValueCell(viewModel),
                Resizable = true,
                Editable = false,
                AutoSize = true,
                MinWidth = 100,
                MaxWidth = 500
            });

            // The width equals RowHeight, so the lock column stays a fixed square that cannot be
            // resized.
            Columns.Add(new GridColumn
			{
				HeaderText = string.Empty,
                ID = "Locked",
				DataCell = new AFCLockedCell(viewModel),
				Resizable = false,
				Width = 24,
				Editable = false
			});

            ColumnHeaderClick += OnColumnHeaderClick;
        }

        private void OnColumnHeaderClick(object sender, GridColumnEventArgs e)
        {
        }
    }
}
