// Compile-only stand-in for Eto's WPF platform type Eto.Wpf.Forms.Cells.CustomCellHandler and its nested
// Column: the WPF DataGrid column behind an Eto CustomCell column (src/ reads and sets its SortDirection).
// Nothing creates these here: no WPF platform runs on these machines.
using System.Windows;
using System.Windows.Controls;

namespace Eto.Wpf.Forms.Cells
{
    public class CustomCellHandler
    {
        public class Column : DataGridColumn
        {
            protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
            {
                return new ContentPresenter { Content = dataItem };
            }

            protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
            {
                return GenerateElement(cell, dataItem);
            }
        }
    }
}
