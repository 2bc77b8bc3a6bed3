/*
 * A dialog that lists data set names from its view model and writes the list's selection back to
 * the view model's SelectedDataSetName. The first button closes it with Ok and the second with
 * Cancel, both recorded in ViewModel.Result. The constructor builds the whole layout once. It
 * stacks a message, a list label, a list that takes the spare height, a question, and a
 * right-aligned row of two buttons. A lazily created static Instance is cleared in OnClosed, so
 * the next access builds a fresh dialog. Callers read ViewModel after the dialog closes.
 */
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;

namespace IxlaRia.UI.Views
    {
    public class AFMergeDataSetsForm : Dialog
        {
        /// <summary>
        /// The constructor does not set this, so a form made with new is a different object from
        /// the one Instance returns.
        /// </summary>
        private static AFMergeDataSetsForm instance;
        public static AFMergeDataSetsForm Instance
            {
            get
                {
                if (instance == null)
                    {
                    instance = new AFMergeDataSetsForm();
                    }
                return instance;
                }
            }

        /// <summary>
        /// Only the constructor assigns this, and the object stays reachable after closing so its
        /// Result and selection can be read.
        /// </summary>
        internal AFMergeDataSetsViewModel ViewModel { get; private set; }

        public AFMergeDataSetsForm()
            {
            ViewModel = new AFMergeDataSetsViewModel();
            // Bindings below resolve against this data context.
            DataContext = ViewModel;
            // The title and label texts are copied once, so later changes to those view model
            // properties do not reach the controls.
            Title = ViewModel.Title;
            ShowInTaskbar = false;
            Resizable = false;

            //Ui additions
            StackLayout globalLayout = new StackLayout
                                            {
                                            HorizontalContentAlignment = HorizontalAlignment.Stretch,
                                            VerticalContentAlignment = VerticalAlignment.Stretch,
                                            BackgroundColor = Colors.Transparent,
                                            Orientation = Orientation.Vertical
                                            };

            //Message Label
            globalLayout.Items.Add(new StackLayoutItem(new Label {Text = ViewModel.Message}, VerticalAlignment.Top));

            //ListBox
            globalLayout.Items.Add(new StackLayoutItem(new Label {Text = ViewModel.ListBoxLabel}, VerticalAlignment.Top));
            // DataStore takes the view model's collection directly, and the selection binding
            // writes the chosen value into SelectedDataSetName through the list's data context.
            ListBox listBox = new ListBox {DataContext = ViewModel, DataStore = ViewModel.DataSetNames};
            listBox.SelectedValueBinding.BindDataContext((AFMergeDataSetsViewModel vm) => vm.SelectedDataSetName);
            // The third argument expands this item so the list fills the remaining vertical space.
            globalLayout.Items.Add(new StackLayoutItem(listBox, VerticalAlignment.Stretch, true));

            //Question Label
            globalLayout.Items.Add(new StackLayoutItem(new Label {Text = ViewModel.Question}, VerticalAlignment.Center));

            //Buttons
            StackLayout hStackLayout = new StackLayout
                                        {
                                        HorizontalContentAlignment = HorizontalAlignment.Right,
                                        VerticalContentAlignment = VerticalAlignment.Stretch,
                                        BackgroundColor = Colors.Transparent,
                                        Orientation = Orientation.Horizontal,
                                        Padding = new Padding(4, 0, 0, 0)
                                        };

            Button button1 = new Button {Text = ViewModel.Button1Label, Size = new Size(100, 30)};
            // Each click handler sets the result and then closes the dialog.
            button1.Click += (s, e) => OnButton1Click(s, e);
            Button button2 = new Button {Text = ViewModel.Button2Label, Size = new Size(100, 30)};
            button2.Click += (s, e) => OnButton2Click(s, e);

            hStackLayout.Items.Add(new StackLayoutItem(button1, VerticalAlignment.Stretch));
            hStackLayout.Items.Add(new StackLayoutItem(button2, VerticalAlignment.Stretch));
            // The button row sits at the bottom, under the question label.
            globalLayout.Items.Add(new StackLayoutItem(hStackLayout, VerticalAlignment.Bottom));

            Content = globalLayout;
            }

        protected override void OnClosed(System.EventArgs e)
            {
            // Cleared before the base call so that Instance creates a new dialog after this one
            // has closed.
            instance = null;
            base.OnClosed(e);
            }

        private void OnButton1Click(object sender, System.EventArgs e)
            {
            // Set before Close so the value is in place once a modal ShowModal returns. Closing
            // through the window frame skips both handlers and leaves Result unchanged.
            ViewModel.Result = UI.Types.AFDialogResult.Ok;
            Close();
            }

        private void OnButton2Click(object sender, System.EventArgs e)
            {
            ViewModel.Result = UI.Types.AFDialogResult.Cancel;
            Close();
            }
        }
    }
