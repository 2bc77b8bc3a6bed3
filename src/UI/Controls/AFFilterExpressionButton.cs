/*
 * Builds a small transparent button that runs the view model's ChangeFilterExpressionTypeCommand
 * when clicked. It shows CurrentFilterExpressionTypeDescription through a one-way binding, so the
 * caption follows the view model and never writes back to it.
 */
using Eto.Forms;
using Eto.Drawing;

using IxlaRia.UI.ViewModels;

namespace IxlaRia.UI.Controls
{
    internal class AFFilterExpressionButton : Button
    {

        #region internal members

        internal AFColumnFilterViewModel ViewModel { get; private set; }

        #endregion

        #region internal constructors

        internal AFFilterExpressionButton(AFColumnFilterViewModel viewModel)
        {
            ViewModel = viewModel;

            Height = 14;
            Width = 16;
            BackgroundColor = Colors.Transparent;
            Command = ViewModel.ChangeFilterExpressionTypeCommand;
            TextBinding.Bind(ViewModel, vm => vm.CurrentFilterExpressionTypeDescription, DualBindingMode.OneWay);
        }

        #endregion

    }
}
