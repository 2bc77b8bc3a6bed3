/*
 * A vertical stack container that holds a category view model and lays its children edge to edge:
 * stretched both ways, on a transparent background, with no padding and no spacing between items.
 */
using Eto.Drawing;
using Eto.Forms;
using IxlaRia.UI.Controls;
using IxlaRia.UI.ViewModels;

namespace IxlaRia.UI.Layouts
{
    internal class AFPropertyLayout : StackLayout
    {
        internal AFCategoryViewModel ViewModel { get; private set; }

        public AFPropertyLayout(AFCategoryViewModel viewModel)
        {
            ViewModel = viewModel;
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Stretch;
            this.BackgroundColor = Colors.Transparent;
            this.Orientation = Orientation.Vertical;
            this.Padding = new Padding(0);
            this.Spacing = 0;
        }
    }
}
