/*
 * Builds the evaluation strip for one column. It creates its own view model from the given data
 * set and attribute, then places a dropdown of AFExpressionType values bound two-way to the
 * selected expression type next to a read-only text box. The text box shows the view model's
 * ExpressionTypeValueString through a one-way binding.
 */
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.UI.ViewModels;
using Eto.Forms;

namespace IxlaRia.UI.Layouts
{
    internal class AFColumnEvalLayout : StackLayout
    {
        #region Properties

        internal AFColumnEvalViewModel ViewModel { get; private set; }

        #endregion Properties

        internal AFColumnEvalLayout(AFDataSet dataSet, AFAttribute attribute) : base()
        {
            ViewModel = new AFColumnEvalViewModel()
            {
                DataSet = dataSet,
                Attribute = attribute
            };

            Orientation = Orientation.Horizontal;

            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            BackgroundColor = Eto.Drawing.Colors.Transparent;

            Padding = new Eto.Drawing.Padding(0);
            Spacing = 0;

            // This is set before the dropdown is created and bound, so the dropdown opens on the
            // attribute's current expression type rather than the enum's default.
            ViewModel.SelectedExpressionType = attribute.ExType;

            // Turning off SortAlphabetically keeps the enum's declaration order in the list.
            EnumDropDown<AFExpressionType> evalExpressionsComboBox = new EnumDropDown<AFExpressionType>()
            {
                SortAlphabetically = false,
                Width = 20
            };
            evalExpressionsComboBox.SelectedValueBinding.Bind(ViewModel, vm => vm.SelectedExpressionType, DualBindingMode.TwoWay);

            TextBox evalResultTextBox = new TextBox()
            {
                TextAlignment = TextAlignment.Right,
                Width = 20,
                ReadOnly = true
            };
            evalResultTextBox.TextBinding.Bind(ViewModel, vm => vm.ExpressionTypeValueString, DualBindingMode.OneWay);
            // The native control is a WPF TextBox only on the WPF platform. On any other platform
            // the as-cast yields null and the vertical centring step is skipped.
            var nativeEvalResultTextBox = evalResultTextBox.ControlObject as System.Windows.Controls.TextBox;
            if (nativeEvalResultTextBox != null)
            {
                nativeEvalResultTextBox.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                nativeEvalResultTextBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            }

            // The dropdown keeps its own width, and the result box expands to fill the remaining
            // space.
            Items.Add(new StackLayoutItem(evalExpressionsComboBox, false));
            Items.Add(new StackLayoutItem(evalResultTextBox, true));
        }
    }
}
