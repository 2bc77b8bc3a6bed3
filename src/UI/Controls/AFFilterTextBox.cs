/*
 * Filter box for one tree-grid column whose text is bound to the view model's CurrentFilterText,
 * with typing debounced by a one-shot timer. Each text change restarts a 300 ms countdown. When it
 * runs out, FilterData moves to the UI thread, copies the text into the grid view model's
 * FilterText and the column attribute's Filter, then refilters the grid.
 */
using IxlaRia.UI.ViewModels;
using System;
using System.Windows.Controls;

namespace IxlaRia.UI.Controls
{
    internal class AFFilterTextBox : Eto.Forms.TextBox
    {
        private System.Threading.Timer DelayTimer;

        internal AFColumnFilterViewModel ViewModel { get; private set; }

        internal AFFilterTextBox(AFColumnFilterViewModel viewModel)
        {
            ViewModel = viewModel;

            PlaceholderText = "Filter...";

            ShowBorder = false;
            Height = 18;

            AutoSelectMode = Eto.Forms.AutoSelectMode.Never;
            TextAlignment = Eto.Forms.TextAlignment.Left;

            TextChanged += OnTextBoxTextChanged;

            TextBinding.Bind(ViewModel, vm => vm.CurrentFilterText);

            // Created disarmed: a due time and period of -1 mean the callback never fires until a
            // text change arms it.
            DelayTimer = new System.Threading.Timer((object c) => FilterData(), null, -1, -1);

            if (ControlObject is TextBox textBox)
            {
                textBox.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                textBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            }
        }

        private void OnTextBoxTextChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (sender is AFFilterTextBox tb)
                {
                    // Restarts the one-shot 300 ms delay, so a burst of keystrokes yields one
                    // filter pass 300 ms after the last keystroke.
                    DelayTimer.Change(300, -1);
                }
            }
            catch (ObjectDisposedException ex)
            {
                Kernel.Utilities.IxlaRiaUtilities.DisplaySystemException(ex);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Kernel.Utilities.IxlaRiaUtilities.DisplaySystemException(ex);
            }
        }

        private void FilterData()
        {
            // The timer callback runs on a thread-pool thread, so grid and view model updates are
            // marshalled to the UI thread through a blocking Invoke.
            Eto.Forms.Application.Instance.Invoke(() =>
            {
                ViewModel.TreeGridView.ViewModel.FilterText = ViewModel.CurrentFilterText;

                Kernel.Types.Attributes.AFAttribute afAttribute = ViewModel.TreeGridView.ViewModel.DataSet.GetAttribute(ViewModel.Attribute.Id);
                afAttribute.Filter = ViewModel.CurrentFilterText;
                ViewModel.TreeGridView.Filter(true);
            });

            // Disarms the timer after the pass; the next text change arms it again.
            DelayTimer.Change(-1, -1);
        }
    }
}
