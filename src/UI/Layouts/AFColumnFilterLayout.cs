/*
 * Builds the filter strip for one column. It creates a view model that links the attribute to the
 * tree grid view, then adds a filter expression button followed by a filter text box, both built
 * on that view model. For Category attributes the strip is left empty.
 */
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.UI.Controls;
using IxlaRia.UI.ViewModels;
using Eto.Forms;

namespace IxlaRia.UI.Layouts
{
    internal class AFColumnFilterLayout : StackLayout
    {
        #region Properties

        internal AFColumnFilterViewModel ViewModel { get; private set; }

        #endregion Properties

        internal AFColumnFilterLayout(AFAttribute attribute, AFTreeGridView treeGridView) : base()
        {
            ViewModel = new AFColumnFilterViewModel()
            {
                Attribute = attribute,
                TreeGridView = treeGridView
            };

            Orientation = Orientation.Horizontal;

            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            BackgroundColor = Eto.Drawing.Colors.Transparent;

            Padding = new Eto.Drawing.Padding(0);
            Spacing = 0;

            // The default label comes first, but a C# switch still matches the Category case
            // exactly, so only the other attribute types get the filter controls.
            switch (attribute.AttributeType)
            {
                default:

                    AFFilterExpressionButton filterExpressionButton = new AFFilterExpressionButton(ViewModel);
                    AFFilterTextBox filterTextBox = new AFFilterTextBox(ViewModel);

                    // The button keeps its own size, and the text box expands to take the
                    // remaining width.
                    Items.Add(new StackLayoutItem(filterExpressionButton, false));
                    Items.Add(new StackLayoutItem(filterTextBox, true));

                    break;

                case AFAttributeType.Category:
                    break;
            }
        }
    }
}
