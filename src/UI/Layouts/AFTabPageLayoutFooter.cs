/*
 * Builds the footer strip shown under a tab page and ties it to an AFTabPageContentViewModel. The
 * constructor makes one horizontal row of cells: a colour swatch, the data set name, a record
 * count and four more text cells. The cells are split by 1-pixel border panels, and the row is
 * framed above and below by 1-pixel lines. Cell text, tooltips, fonts and backgrounds are bound
 * one-way to view-model properties, and mouse handlers add a hover highlight and run view-model
 * commands on click. Every enter and mouse-up handler first checks that ViewModel.DataSet is
 * neither locked nor virtual, so for such data sets the footer shows its data but does not react.
 */
using IxlaRia.Lang.Enum;
using IxlaRia.UI.Controls;
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;


namespace IxlaRia.UI.Layouts
{
    #region Summary
    #endregion


    #region Class
    /// <summary>
    /// A vertical stack with exactly three items, added at the end of the constructor: a top border
    /// line, the row of cells and a bottom border line.
    /// </summary>
    internal class AFTabPageLayoutFooter : StackLayout
    {
        #region Fields
        #endregion


        #region Properties
        /// <summary>
        /// Assigned once in the constructor and never replaced. Every handler reads
        /// ViewModel.DataSet when the event fires, so DataSet must be non-null whenever the user
        /// can hover or click the footer.
        /// </summary>
        public AFTabPageContentViewModel ViewModel { get; private set; }
        #endregion


        #region Methods (Constructors)
        public AFTabPageLayoutFooter(AFTabPageContentViewModel viewModel)
        {
            // viewModel must not be null, because the lines below dereference it straight away.
            ViewModel = viewModel;

            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            Orientation = Orientation.Vertical;
            Padding = new Padding(0);
            Spacing = 0;
            // Read once here rather than bound, so a later change to PanelBackgroundColor does not
            // repaint the footer; the same holds for each NormalBorderColor read further down.
            BackgroundColor = ViewModel.PanelBackgroundColor;
            Height = 20;


            // A 14 by 14 swatch that acts as a button; its fill comes from the binding below, not
            // from a child control.
            StackLayout dataSetColourButtonLayout = new StackLayout()
            {
                ID = "DataSetColourButtonLayout",
                Height = 14,
                Width = 14,
                Style = "StackLayoutButtonStyle",
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_Information.DataSetColourButtonLayoutToolTip),
            };
            // The binding supplies the resting colour, but the hover handlers assign
            // BackgroundColor directly, so the swatch shows AliceBlue while the pointer is over
            // it.
            dataSetColourButtonLayout.Bind(c => c.BackgroundColor, Binding.Property(ViewModel, vm => vm.DataSetColour), DualBindingMode.OneWay);
            dataSetColourButtonLayout.MouseEnter += OnStackLayoutButtonBackgroundMouseEnter;
            dataSetColourButtonLayout.MouseLeave += OnStackLayoutButtonBackgroundMouseLeave;
            dataSetColourButtonLayout.MouseUp += OnStackLayoutButtonBackgroundMouseUp;


            Label dataSetName = new Label()
            {
                ID = "DataSetName",
                TextAlignment = TextAlignment.Left,
                Enabled = true,
                BackgroundColor = Colors.Transparent,
                Height = 18,
                Wrap = WrapMode.None,
            };
            dataSetName.TextBinding.Bind(ViewModel, vm => vm.DataSetName, DualBindingMode.OneWay);
            // The ID set here differs from the "DataSetName" label it holds; anything that looks
            // up these controls by ID must use "LayerPanel" for this cell.
            StackLayout dataSetNameLayout = new StackLayout()
            {
                ID = "LayerPanel",
                Enabled = true,
                MinimumSize = new Size(100, 18),
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                Items =
                {
                    new StackLayoutItem(dataSetName, HorizontalAlignment.Center, false),
                }
            };
            // Tooltip, label text and background of the name cell all follow the view model, so
            // renaming or recolouring through the view model updates the cell without touching
            // this class.
            dataSetNameLayout.Bind(c => c.ToolTip, Binding.Property(ViewModel, vm => vm.DataSetNameToolTip), DualBindingMode.OneWay);
            dataSetNameLayout.MouseEnter += OnDataSetNameLayoutMouseEnter;
            dataSetNameLayout.MouseLeave += OnDataSetNameLayoutMouseLeave;
            dataSetNameLayout.MouseUp += OnDataSetNameLayoutMouseUp;
            dataSetNameLayout.Bind(c => c.BackgroundColor, Binding.Property(ViewModel, vm => vm.DataSetClientColour), DualBindingMode.OneWay);


            // The record count is display only: neither the label nor its layout gets mouse
            // handlers.
            Label numRecords = new Label()
            {
                ID = "NumRecords",
                TextAlignment = TextAlignment.Center,
                BackgroundColor = Colors.Transparent,
            };
            numRecords.TextBinding.Bind(ViewModel, vm => vm.RecordProperty, DualBindingMode.OneWay);
            // Unlike its neighbours this cell stacks vertically, and the label is added with
            // expand set to true so that it fills the cell height and its centred text sits in the
            // middle.
            StackLayout numRecordsLayout = new StackLayout()
            {
                ID = "NumRecordsLayout",
                Enabled = true,
                MinimumSize = new Size(100, 18),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Orientation = Orientation.Vertical,
                Items =
                {
                    new StackLayoutItem(numRecords, VerticalAlignment.Center, true),
                }
            };


            // Despite its name this is the Label inside the tracking toggle cell; its text is
            // fixed and only its font changes with the toggle state.
            Label toggleObjectTrackingLayout = new Label()
            {
                ID = "ObjectTracking",
                TextAlignment = TextAlignment.Center,
                Enabled = true,
                BackgroundColor = Colors.Transparent,
                Height = 18,
            };
            toggleObjectTrackingLayout.Bind(c => c.Font, Binding.Property(ViewModel, vm => vm.ToggleObjectTrackingLayoutFont), DualBindingMode.OneWay);
            // Set once from the translation table and not bound, so the caption keeps the language
            // in use when the footer was built.
            toggleObjectTrackingLayout.Text = IxlaRia.GetTranslationString(AF_Lang_Constant.TrackObjects);

            StackLayout toggleObjectTrackingLayoutLayout = new StackLayout()
            {
                ID = "ObjectTrackingLayout",
                Enabled = true,
                MinimumSize = new Size(100, 18),
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                Items =
                {
                    new StackLayoutItem(toggleObjectTrackingLayout, HorizontalAlignment.Center, false),
                },
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_Information.DataSetTrackingLayoutToolTip)
            };
            // This background carries the toggle's on/off colour, which
            // OnObjectTrackingLayoutMouseUp sets and OnObjectTrackingLayoutMouseLeave restores
            // after a hover.
            toggleObjectTrackingLayoutLayout.Bind(c => c.BackgroundColor, Binding.Property(ViewModel, vm => vm.ToggleObjectTrackingLayoutBackgroundColor), DualBindingMode.OneWay);
            toggleObjectTrackingLayoutLayout.MouseEnter += OnObjectTrackingLayoutMouseEnter;
            toggleObjectTrackingLayoutLayout.MouseLeave += OnObjectTrackingLayoutMouseLeave;
            toggleObjectTrackingLayoutLayout.MouseUp += OnObjectTrackingLayoutMouseUp;


            // Filter cell: its text comes from the view model and its tooltip from the translation
            // table.
            Label dataSetFilter = new Label()
            {
                ID = "Filter",
                TextAlignment = TextAlignment.Center,
                Enabled = true,
                BackgroundColor = Colors.Transparent,
                Height = 18,
            };
            dataSetFilter.TextBinding.Bind(ViewModel, vm => vm.DataSetFilter, DualBindingMode.OneWay);
            StackLayout dataSetFilterLayout = new StackLayout()
            {
                ID = "FilterLayout",
                Enabled = true,
                MinimumSize = new Size(100, 18),
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                Items =
                {
                    new StackLayoutItem(dataSetFilter, HorizontalAlignment.Center, false),
                },
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_Information.DataSetFilterLayoutToolTip)
            };
            dataSetFilterLayout.MouseEnter += OnFilterLayoutMouseEnter;
            dataSetFilterLayout.MouseLeave += OnFilterLayoutMouseLeave;
            dataSetFilterLayout.MouseUp += OnFilterLayoutMouseUp;


            // Layer cell, built like the filter cell with its text bound to LayerName.
            Label dataSetLayer = new Label()
            {
                ID = "Layer",
                TextAlignment = TextAlignment.Center,
                Enabled = true,
                BackgroundColor = Colors.Transparent,
                Height = 18,
            };
            dataSetLayer.TextBinding.Bind(ViewModel, vm => vm.LayerName, DualBindingMode.OneWay);
            StackLayout dataSetLayerLayout = new StackLayout()
            {
                ID = "LayerLayout",
                Enabled = true,
                MinimumSize = new Size(100, 18),
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                Items =
                {
                    new StackLayoutItem(dataSetLayer, HorizontalAlignment.Center, false),
                },
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_Information.DataSetLayerLayoutToolTip)
            };
            dataSetLayerLayout.MouseEnter += OnLayerLayoutMouseEnter;
            dataSetLayerLayout.MouseLeave += OnLayerLayoutMouseLeave;
            dataSetLayerLayout.MouseUp += OnLayerLayoutMouseUp;


            // Label inside the user-strings toggle cell; it follows the same pattern as the
            // tracking toggle, with a fixed caption and a bound font.
            Label togglePopulateUserStringsLayout = new Label()
            {
                ID = "PopulateUserStrings",
                TextAlignment = TextAlignment.Center,
                Enabled = true,
                BackgroundColor = Colors.Transparent,
                Height = 18,
            };
            togglePopulateUserStringsLayout.Bind(c => c.Font, Binding.Property(ViewModel, vm => vm.TogglePopulateUserStringsLayoutFont), DualBindingMode.OneWay);
            togglePopulateUserStringsLayout.Text = IxlaRia.GetTranslationString(AF_Lang_Constant.PopulateUserStrings);

            StackLayout togglePopulateUserStringsLayoutLayout = new StackLayout()
            {
                ID = "PopulateUserStringsLayout",
                Enabled = true,
                MinimumSize = new Size(100, 18),
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                Items =
                {
                    new StackLayoutItem(togglePopulateUserStringsLayout, HorizontalAlignment.Center, false),
                },
                ToolTip = IxlaRia.GetTranslationString(AF_Lang_Information.DataSetPopulateUserStringsLayoutToolTip)
            };
            // Holds the on/off colour of the user-strings toggle, which the mouse-up handler sets
            // and the leave handler restores.
            togglePopulateUserStringsLayoutLayout.Bind(c => c.BackgroundColor, Binding.Property(ViewModel, vm => vm.TogglePopulateUserStringsLayoutBackgroundColor), DualBindingMode.OneWay);
            togglePopulateUserStringsLayoutLayout.MouseEnter += OnPopulateUserStringsLayoutMouseEnter;
            togglePopulateUserStringsLayoutLayout.MouseLeave += OnPopulateUserStringsLayoutMouseLeave;
            togglePopulateUserStringsLayoutLayout.MouseUp += OnPopulateUserStringsLayoutMouseUp;


            // Every cell is added with expand false, so it keeps its own width of at least 100;
            // the transparent panel added with expand true soaks up the spare width and pushes the
            // last separator to the right edge.
            StackLayout stackLayout = new StackLayout()
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Orientation = Orientation.Horizontal,
                Padding = new Padding(0),
                Spacing = 0,
                Height = 19,
                Items =
                {
                    new StackLayoutItem(new Panel(){ BackgroundColor = ViewModel.NormalBorderColor, Width = 1, Height = 19 }, false),
                    new StackLayoutItem(new Panel(){ BackgroundColor = Colors.Transparent, Width = 3}, false),
                    new StackLayoutItem(dataSetColourButtonLayout, false),
                    new StackLayoutItem(new Panel(){ BackgroundColor = Colors.Transparent, Width = 3}, false),
                    new StackLayoutItem(new Panel(){ BackgroundColor = ViewModel.NormalBorderColor, Width = 1, Height = 19 }, false),
                    new StackLayoutItem(dataSetNameLayout, false),
                    new StackLayoutItem(new Panel(){ BackgroundColor = ViewModel.NormalBorderColor, Width = 1, Height = 19 }, false),
                    new StackLayoutItem(numRecordsLayout, false),
                    new StackLayoutItem(new Panel(){ BackgroundColor = ViewModel.NormalBorderColor, Width = 1, Height = 19 }, false),
                    new StackLayoutItem(toggleObjectTrackingLayoutLayout, false),
                    new StackLayoutItem(new Panel(){ BackgroundColor = ViewModel.NormalBorderColor, Width = 1, Height = 19 }, false),
                    new StackLayoutItem(dataSetFilterLayout, false),
                    new StackLayoutItem(new Panel(){ BackgroundColor = ViewModel.NormalBorderColor, Width = 1, Height = 19 }, false),
                    new StackLayoutItem(dataSetLayerLayout, false),
                    new StackLayoutItem(new Panel(){ BackgroundColor = ViewModel.NormalBorderColor, Width = 1, Height = 19 }, false),
                    new StackLayoutItem(togglePopulateUserStringsLayoutLayout, false),
                    new StackLayoutItem(new Panel(){ BackgroundColor = ViewModel.NormalBorderColor, Width = 1, Height = 19 }, false),
                    new StackLayoutItem(new Panel(){ BackgroundColor = Colors.Transparent }, true),
                    new StackLayoutItem(new Panel(){ BackgroundColor = ViewModel.NormalBorderColor, Width = 1, Height = 19 }, false),
                }
            };


            // The border lines are added before and after the row, so the vertical stack draws
            // them above and below it.
            Items.Add(new StackLayoutItem(new Panel() { BackgroundColor = ViewModel.NormalBorderColor, Height = 1 }, VerticalAlignment.Bottom, false));
            Items.Add(new StackLayoutItem(stackLayout, VerticalAlignment.Top, true));
            Items.Add(new StackLayoutItem(new Panel() { BackgroundColor = ViewModel.NormalBorderColor, Height = 1 }, VerticalAlignment.Bottom, false));
        }
        #endregion


        #region Methods
        /// <summary>
        /// Clicks on the swatch are ignored for locked or virtual data sets; otherwise the view
        /// model's change-colour command runs.
        /// </summary>
        private void OnStackLayoutButtonBackgroundMouseUp(object sender, MouseEventArgs e)
        {
            if (!ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
            {
                ViewModel.DataSetChangeColourCommand.Execute();
            }
        }
        /// <summary>
        /// This handler has no lock check, so leaving the swatch always resets its fill, even when
        /// the enter handler did not highlight it.
        /// </summary>
        private void OnStackLayoutButtonBackgroundMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackLayout stackLayout)
            {
                // Restores the colour from the data set's own settings by casting Settings.Colour
                // to Color, rather than from the bound DataSetColour value.
                stackLayout.BackgroundColor = (Color)ViewModel.DataSet.Settings.Colour;
            }
        }
        private void OnStackLayoutButtonBackgroundMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackLayout stackLayout && !ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
            {
                stackLayout.BackgroundColor = Colors.AliceBlue;
            }
        }


        /// <summary>
        /// Hover highlight for the name cell, shown only when the data set can be changed.
        /// </summary>
        private void OnDataSetNameLayoutMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackLayout stackLayout && !ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
            {
                stackLayout.BackgroundColor = Colors.AliceBlue;
            }
        }
        /// <summary>
        /// Uses the same guard as the enter handler, so for a locked or virtual data set the
        /// background is left as it is.
        /// </summary>
        private void OnDataSetNameLayoutMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackLayout stackLayout && !ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
            {
                stackLayout.BackgroundColor = Colors.Transparent;
            }
        }
        /// <summary>
        /// A click on the name cell runs the rename command when the data set is neither locked nor
        /// virtual.
        /// </summary>
        private void OnDataSetNameLayoutMouseUp(object sender, MouseEventArgs e)
        {
            if (!ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
            {
                ViewModel.DataSetRenameCommand.Execute();
            }
        }


        private void OnObjectTrackingLayoutMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackLayout stackLayout && !ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
            {
                stackLayout.BackgroundColor = Colors.AliceBlue;
            }
        }
        /// <summary>
        /// Restores the toggle's stored state colour rather than Transparent, so an active toggle
        /// keeps its highlight once the pointer leaves.
        /// </summary>
        private void OnObjectTrackingLayoutMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackLayout stackLayout)
            {
                stackLayout.BackgroundColor = ViewModel.ToggleObjectTrackingLayoutBackgroundColor;
            }
        }
        private void OnObjectTrackingLayoutMouseUp(object sender, MouseEventArgs e)
        {
            // Unlike the swatch and name handlers, this one also needs sender to be a StackLayout,
            // because it inspects the layout's items after the command runs.
            if (sender is StackLayout stackLayout && !ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
            {
                // IsUIUpdate is set to true before the command runs, while the filter and layer
                // handlers set it to false first.
                ViewModel.IsUIUpdate = true;
                ViewModel.DataSetSetTrackingCommand.Execute();


                // The font and colour are updated only when the first item is a Label, which the
                // constructor guarantees for this cell.
                if (stackLayout.Items.Count > 0 && stackLayout.Items[0].Control is Label control)
                {
                    // The state is read after the command, so the look follows the data set's
                    // actual tracking flag. For example, if IsTracking is true the cell turns bold
                    // with MouseOverControlStartColor, and otherwise it goes back to the normal
                    // font on a transparent background.
                    if (ViewModel.DataSet.IsTracking == true)
                    {
                        // These view-model properties are the ones the constructor binds to the
                        // label font and the layout background.
                        ViewModel.ToggleObjectTrackingLayoutFont = ViewModel.ToggleLayoutFontBold;
                        ViewModel.ToggleObjectTrackingLayoutBackgroundColor = ViewModel.MouseOverControlStartColor;
                    }
                    else
                    {
                        ViewModel.ToggleObjectTrackingLayoutFont = ViewModel.ToggleLayoutFontNone;
                        ViewModel.ToggleObjectTrackingLayoutBackgroundColor = Colors.Transparent;
                    }
                }
            }
        }


        /// <summary>
        /// Hover highlight for the filter cell, skipped for locked or virtual data sets.
        /// </summary>
        private void OnFilterLayoutMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackLayout stackLayout && !ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
            {
                stackLayout.BackgroundColor = Colors.AliceBlue;
            }
        }
        /// <summary>
        /// The filter cell has no toggle state, so leaving it always clears the background to
        /// Transparent.
        /// </summary>
        private void OnFilterLayoutMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackLayout stackLayout)
            {
                stackLayout.BackgroundColor = Colors.Transparent;
            }
        }
        private void OnFilterLayoutMouseUp(object sender, MouseEventArgs e)
        {
            // Clicks on the filter cell do nothing for locked or virtual data sets.
            if (!ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
            {
                ViewModel.IsUIUpdate = false;
                ViewModel.DataSetSetTrackingCommand.Execute();
            }
        }


        /// <summary>
        /// Hover highlight for the layer cell, with the same lock and virtual guard.
        /// </summary>
        private void OnLayerLayoutMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackLayout stackLayout && !ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
            {
                stackLayout.BackgroundColor = Colors.AliceBlue;
            }
        }
        /// <summary>
        /// Like the filter cell, the layer cell has no stored state, so the background is simply
        /// cleared.
        /// </summary>
        private void OnLayerLayoutMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackLayout stackLayout)
            {
                stackLayout.BackgroundColor = Colors.Transparent;
            }
        }
        /// <summary>
        /// Clicks on the layer cell do nothing for locked or virtual data sets.
        /// </summary>
        private void OnLayerLayoutMouseUp(object sender, MouseEventArgs e)
        {
            if (!ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
            {
                ViewModel.IsUIUpdate = false;
                ViewModel.DataSetSetTrackingCommand.Execute();
            }
        }


        /// <summary>
        /// Hover highlight for the user-strings toggle, shown only when the data set can be
        /// changed.
        /// </summary>
        private void OnPopulateUserStringsLayoutMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is StackLayout stackLayout && !ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
            {
                stackLayout.BackgroundColor = Colors.AliceBlue;
            }
        }
        /// <summary>
        /// Restores the toggle's stored colour, so an active toggle keeps its highlight after the
        /// pointer leaves.
        /// </summary>
        private void OnPopulateUserStringsLayoutMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is StackLayout stackLayout)
            {
                stackLayout.BackgroundColor = ViewModel.TogglePopulateUserStringsLayoutBackgroundColor;
            }
        }
        private void OnPopulateUserStringsLayoutMouseUp(object sender, MouseEventArgs e)
        {
            // Requires a StackLayout sender, because the handler reads its first item after the
            // command runs.
            if (sender is StackLayout stackLayout && !ViewModel.DataSet.IsLocked && !ViewModel.DataSet.IsVirtual)
            {
                // IsUIUpdate is set to true before the populate command runs, as in the tracking
                // toggle.
                ViewModel.IsUIUpdate = true;
                ViewModel.DataSetPopulateUserStringsCommand.Execute();


                // As with tracking, the update is applied only when the cell's first item is a
                // Label.
                if (stackLayout.Items.Count > 0 && stackLayout.Items[0].Control is Label control)
                {
                    // The toggle look follows Settings.HasUserStrings as read after the command.
                    // If it is true, the cell becomes bold with MouseOverControlStartColor;
                    // otherwise it gets the normal font on a transparent background.
                    if (ViewModel.DataSet.Settings.HasUserStrings == true)
                    {
                        ViewModel.TogglePopulateUserStringsLayoutFont = ViewModel.ToggleLayoutFontBold;
                        ViewModel.TogglePopulateUserStringsLayoutBackgroundColor = ViewModel.MouseOverControlStartColor;
                    }
                    else
                    {
                        ViewModel.TogglePopulateUserStringsLayoutFont = ViewModel.ToggleLayoutFontNone;
                        ViewModel.TogglePopulateUserStringsLayoutBackgroundColor = Colors.Transparent;
                    }
                }
            }
        }
        #endregion
    }
    #endregion
}
