using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Lang.Enum;
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using System;

namespace IxlaRia.UI.Controls
{
    /// <summary>
    /// Represents a custom cell in a grid or list, with logic for editing and displaying colour-related data.
    /// </summary>
    internal class AFCColourCell : CustomCell
    {
        /// <summary>
        /// Gets the view model containing the state for the cell.
        /// </summary>
        public AFCategoryViewModel ViewModel { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AFCColourCell"/> class.
        /// </summary>
        /// <param name="viewModel">The view model containing the state for the cell.</param>
        internal AFCColourCell(AFCategoryViewModel viewModel) 
        {
            ViewModel = viewModel;
        }

        #region Event Handler Methods
        /// <summary>
        /// Handles the colour click button event.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnColourButtonClick(object sender, EventArgs e)
        {
            // The tag set on the button decides which command runs, and an untagged button does
            // nothing.
            if (sender is Button btn && btn.Tag is AFDataEventType eventType)
            {
                switch (eventType)
                {
                    case AFDataEventType.CategoryChangeColour:
                        ViewModel.CategoryChangeColourCommand.Execute();
                        break;
                    case AFDataEventType.ElementChangeColour:
                        ViewModel.ElementChangeColourCommand.Execute();
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Configures an existing cell. This occurs when grid is scrolled or a data item is updated.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        /// <param name="control">The control to configure.</param>
        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            // Only cells whose value is a (colour, locked) tuple are handled here; all others use
            // the default behaviour.
            if(control is Panel panel &&
                args.Item is TreeGridItem treeItem && treeItem.Values[args.Column] is Tuple<AFColour, bool> tupleValue)
            {
                // A reused panel may hold the wrong kind of control for this row
                if (!tupleValue.Item2 && !(panel.Content is Button))
                {
                    Button newBtn = new Button()
                    {
                        Width = 12,
                        Height = 12,
                        ToolTip = IxlaRia.GetTranslationString(AF_Lang_Information.ChangeColourToolTip),
                    };
                    newBtn.Click += OnColourButtonClick;
                    panel.Content = newBtn;
                }
                else if (tupleValue.Item2 && !(panel.Content is Label))
                {
                    if (panel.Content is Button oldBtn)
                    {
                        oldBtn.Click -= OnColourButtonClick;
                    }
                    panel.Content = new Label()
                    {
                        Height = 12,
                        Width = 12,
                    };
                }

                // Colour button
                if (!tupleValue.Item2 && panel.Content is Button btn)
                {
                    // Tags are set again on every configure because scrolling can reuse the button
                    // for a different row.
                    btn.BackgroundColor = (Color)tupleValue.Item1;
                    
                    // Tag event type to distinguish which command to execute
                    if(treeItem.Parent != null)
                    {
                        btn.Tag = AFDataEventType.ElementChangeColour;
                    }
                    else
                    {
                        btn.Tag = AFDataEventType.CategoryChangeColour;
                    }
                }
                // Colour label
                else if (panel.Content is Label lab)
                {
                    lab.BackgroundColor = (Color)tupleValue.Item1;
                }
            }
            else
            {
                base.OnConfigureCell(args, control);
            }
        }

        /// <summary>
        /// Creates a new cell control.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        /// <returns>The newly created control.</returns>
        protected override Control OnCreateCell(CellEventArgs args)
        {
            if (args.Item is TreeGridItem treeItem
                && treeItem.Values[args.Column] is Tuple<AFColour, bool> tupleValue)
            {
                // Panel will contain either lab or btn
                Panel panel = new Panel()
                {
                    Padding = new Padding(3, 3, 3, 3),
                    Height = 16,
                    Width = 16
                };

                // Colour button
                if (!tupleValue.Item2)
                {
                    Button btn = new Button()
                    {
                        Width = 12,
                        Height = 12,
                        BackgroundColor = (Color)tupleValue.Item1,
                        ToolTip = IxlaRia.GetTranslationString(AF_Lang_Information.ChangeColourToolTip),
                    };

                    // Tag event type to distinguish which command to execute
                    if (treeItem.Parent != null)
                    {
                        btn.Tag = AFDataEventType.ElementChangeColour;
                    }
                    else
                    {
                        btn.Tag = AFDataEventType.CategoryChangeColour;
                    }

                    // Subscribe to colour button click event
                    btn.Click += OnColourButtonClick;

                    panel.Content = btn;
                }
                // Colour label
                else
                {
                    Label lab = new Label()
                    {
                        Height = 12,
                        Width = 12,
                        BackgroundColor = (Color)tupleValue.Item1,
                    };

                    panel.Content = lab;
                }

                return panel;
            }
            // Values that are not tuples fall back to the default cell.
            return base.OnCreateCell(args);
        }
    }
}
