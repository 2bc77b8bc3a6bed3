/*
 * A resizable settings dialog whose layout currently holds one filter row: a translated label and
 * a text box seeded from the view model's FilterText. Edits in the text box are routed to
 * OnFilterTextBoxTextChanged. RCSettings creates this form, shows it modally, and then reads
 * ViewModel.Result. The static Instance creates one form on first access and keeps returning that
 * form.
 */
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using System;

namespace IxlaRia.UI.Views
    {
    internal class AFSettingForm : Dialog
        {
        /// <summary>
        /// Filled on the first Instance access and never cleared in this class, so later accesses
        /// return the same form even after it has closed.
        /// </summary>
        private static AFSettingForm instance;
        public static AFSettingForm Instance
            {
            get
                {
                if (instance == null)
                    {
                    instance = new AFSettingForm();
                    }
                return instance;
                }
            }

        /// <summary>
        /// Only the constructor assigns this. RCSettings reads Result from it after the dialog
        /// closes.
        /// </summary>
        internal AFSettingsViewModel ViewModel { get; private set; }

        public AFSettingForm()
            {
            ViewModel = new AFSettingsViewModel();
            DataContext = ViewModel;
            // Copied once, so a later Title change on the view model does not retitle the window.
            Title = ViewModel.Title;
            ShowInTaskbar = false;
            Resizable = true;

            //Ui additions
            StackLayout globalLayout = new StackLayout
                                        {
                                        HorizontalContentAlignment = HorizontalAlignment.Stretch,
                                        VerticalContentAlignment = VerticalAlignment.Stretch,
                                        BackgroundColor = Colors.Transparent,
                                        Orientation = Orientation.Vertical
                                        };

            //SubLayout with filter text box
            StackLayout fSubLayout = new StackLayout
                                            {
                                            HorizontalContentAlignment = HorizontalAlignment.Right,
                                            VerticalContentAlignment = VerticalAlignment.Stretch,
                                            BackgroundColor = Colors.Transparent,
                                            Orientation = Orientation.Horizontal,
                                            Padding = new Padding(4, 0, 0, 0)
                                            };
            fSubLayout.Items.Add(new StackLayoutItem(new Label {Text = ViewModel.FilterLabel}, HorizontalAlignment.Left));
            // The text is copied once and not bound, so it starts empty or null and does not
            // follow FilterText afterwards.
            TextBox filterTextBox = new TextBox { Text = ViewModel.FilterText };
            // TextChanged fires on every edit, so the handler runs once per change in the box.
            filterTextBox.TextChanged += OnFilterTextBoxTextChanged;
            fSubLayout.Items.Add(new StackLayoutItem(filterTextBox, HorizontalAlignment.Left));

            globalLayout.Items.Add(new StackLayoutItem(fSubLayout, VerticalAlignment.Top));

            // The filter row is the only content, placed at the top of the vertical layout.
            Content = globalLayout;
            }

        private void OnFilterTextBoxTextChanged(object sender, System.EventArgs e)
            {
            }
        }
    }
