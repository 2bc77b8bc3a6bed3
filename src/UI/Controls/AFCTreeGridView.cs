/*
 * Builds a single-selection tree grid with horizontal lines and three columns: a read-only name
 * column drawn by AFCStringCell, then narrow colour and locked-state columns. Those two cells get
 * the category view model passed to the constructor. The name column sizes itself between 120 and
 * 500 pixels, and the other two keep fixed widths.
 */
using Eto.Drawing;
using Eto.Forms;

using IxlaRia.UI.ViewModels;

namespace IxlaRia.UI.Controls
{
    public class AFCTreeGridView : TreeGridView
    {
        public AFCTreeGridView(AFCategoryViewModel viewModel)
        {
            GridLines = GridLines.Horizontal;
            AllowMultipleSelection = false;
            RowHeight = 24;

            // Columns appear in the order added, and the string cell creates its own view model
            // instead of using the one passed in.
            Columns.Add(
                new GridColumn
                {
                    HeaderText = "DataSetName",
                    ID = "DataSetName",
                    DataCell = new AFCStringCell(),
                    Resizable = true,
                    Editable = false,
                    Width = 250,
                    MinWidth = 120,
                    MaxWidth = 500,
                    AutoSize = true,
                }
            );

            Columns.Add(
                new GridColumn
                {
                    HeaderText = "",
                    ID = "Colour",
                    DataCell = new AFCColourCell(viewModel),
                    Resizable = false,
                    Width = 22,
                    Editable = false,
                }
            );

            Columns.Add(
                new GridColumn
                {
                    HeaderText = "",
                    ID = "Locked",
                    DataCell = new AFCLockedCell(viewModel),
                    Resizable = false,
                    Width = 24,
                    Editable = false,
                }
            );
        }
    }
}
