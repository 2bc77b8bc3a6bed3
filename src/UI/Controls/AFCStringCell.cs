/*
 * Provides a grid cell that shows a row's value as a label or, for editable columns of an unlocked
 * data set, as a borderless text box whose edits go to the view model. OnCreateCell picks the
 * control, and OnConfigureCell fills its text from the row's value in the column. The edit events
 * then move text between the row and the view model. Typed text is caught by OnTextChanged into
 * static fields, so every instance of this cell shares one pending value and one set of change
 * flags. On commit the pending value is put in NewValues under the row's Guid from column 0, and
 * AttributeUpdateValueCommand is executed.
 */
using System;
using System.Collections.Generic;

using Eto.Forms;
using Eto.Drawing;

using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.UI.ViewModels;

namespace IxlaRia.UI.Controls
{
    internal class AFCStringCell : CustomCell
    {
        /// <summary>
        /// Created by the constructor for each cell; it holds the value from before the edit, the
        /// values to send and the update command.
        /// </summary>
        public AFCellViewModel ViewModel { get; private set; }

        #region private members

        /// <summary>
        /// Static, so shared by every AFCStringCell: it holds the text read when an edit begins or
        /// typed since, and commit sends it.
        /// </summary>
        private static string stringValue;
        private static double intValue;
        private static double numValue;

        /// <summary>
        /// Change flags read by OnCommitEdit in the order string, int, number, so at most one
        /// branch runs per commit.
        /// </summary>
        private static bool stringChanged;
        private static bool intChanged;
        private static bool numChanged;

        #endregion

        #region constructors

        internal AFCStringCell()
        {
            ViewModel = new AFCellViewModel();

            // The cell's own edit events are wired here, while OnTextChanged is wired to each text
            // box in OnCreateCell.
            CommitEdit += OnCommitEdit;
            CancelEdit += OnCancelEdit;
            BeginEdit += OnBeginEdit;
        }

        #endregion

        #region event callbacks

        private void OnBeginEdit(object sender, CellEventArgs e)
        {
            // Only a selected tree-grid row is handled; a NumericStepper's Tag of "int" or
            // "double" chooses the type the stored value is unboxed to.
            if (e.IsSelected && e.Item is TreeGridItem && sender is NumericStepper control && control.Tag is string tag)
            {
                var item = e.Item as TreeGridItem;

                if (tag.Equals("int"))
                {
                    ViewModel.OldValue = item.Values[e.Column];
                    // The (int) unboxing throws unless the stored value is a boxed int; the result
                    // is widened into the double field.
                    intValue = (int)ViewModel.OldValue;
                }
                else if (tag.Equals("double"))
                {
                    ViewModel.OldValue = item.Values[e.Column];
                    numValue = (double)ViewModel.OldValue;
                }
            }

            else if (e.IsSelected && e.Item is TreeGridItem && sender is TextBox)
            {
                var item = e.Item as TreeGridItem;
                ViewModel.OldValue = item.Values[e.Column];
                // The pending text starts as the current value's text, and OnTextChanged replaces
                // it as the user types.
                stringValue = ViewModel.OldValue.ToString();
            }
        }

        private void OnCommitEdit(object sender, CellEventArgs e)
        {
            TreeGridItem item = null;

            // The row's first column must hold text that parses as a Guid, and that Guid keys the
            // update. Commits on rows without one, or not in the Selected state, change nothing.
            if (e.CellState == CellStates.Selected && e.Item is TreeGridItem && Guid.TryParse((e.Item as TreeGridItem).Values[0].ToString(), out Guid id))
            {
                item = e.Item as TreeGridItem;
                // Only the first raised flag is handled: if stringChanged is set, the typed text
                // is sent and written to the row, and the other flags keep their values.
                if (stringChanged == true)
                {
                    // NewValues is replaced, not merged, so each commit sends exactly one row's
                    // value.
                    ViewModel.NewValues = new Dictionary<Guid, object> { { id, stringValue } };
                    ViewModel.AttributeUpdateValueCommand.Execute();
                    // The row is written after the command runs, so the grid shows the committed
                    // text.
                    item.Values[e.Column] = stringValue;
                    stringChanged = false;
                }
                else if (intChanged == true)
                {
                    ViewModel.NewValues = new Dictionary<Guid, object> { { id, intValue } };
                    ViewModel.AttributeUpdateValueCommand.Execute();
                    item.Values[e.Column] = stringValue;
                    intChanged = false;
                }
                else if (numChanged == true)
                {
                    ViewModel.NewValues = new Dictionary<Guid, object> { { id, numValue } };
                    ViewModel.AttributeUpdateValueCommand.Execute();
                    item.Values[e.Column] = stringValue;
                    numChanged = false;
                }
            }
        }

        private void OnCancelEdit(object sender, CellEventArgs e)
        {
            // Only the text flag is cleared, so text typed and then cancelled is not sent by a
            // later commit; the pending text itself stays.
            stringChanged = false;
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            stringChanged = true;
            var tBox = sender as TextBox;
            if (tBox != null)
            {
                stringValue = tBox.Text;
            }
        }

        #endregion
        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            if (control is Label label)
            {
                // Tree rows show text as it is, or a string and count tuple as "name (count)":
                // ("Soil", 3) gives "Soil (3)". Any other value leaves the label unchanged.
                if ((args.Item as TreeGridItem) is TreeGridItem)
                {
                    var item = args.Item as TreeGridItem;
                    if (item.Values[args.Column] as string is string s)
                    {
                        label.Text = s;
                    }
                    else if (item.Values[args.Column] is Tuple<string, int> cat)
                    {
                        label.Text = cat.Item1 + " (" + cat.Item2.ToString() + ")";
                    }
                }
                else if (args.Item as GridItem is GridItem)
                {
                    // Plain grid rows show text, or the value half of an attribute and value
                    // tuple.
                    var item = args.Item as GridItem;
                    if (item.Values[args.Column] as string is string s1)
                    {
                        label.Text = s1;
                    }
                    else if (item.Values[args.Column] is Tuple<AFAttribute, object> attVal)
                    {
                        label.Text = attVal.Item2.ToString();
                    }
                }
            }
            else if (control is TextBox textBox)
            {
                if (args.Item as TreeGridItem is TreeGridItem)
                {
                    var item = args.Item as TreeGridItem;
                    if (item.Values[args.Column] as string is string s)
                    {
                        // A row with a Children collection whose next column is not an
                        // AFPropertyBaseType gets its child count appended, so "Group" with 4
                        // children shows "Group (4)". The column + 1 read means the row needs a
                        // value after this column.
                        if(item.Children != null && !(item.Values[args.Column + 1] is AFPropertyBaseType))
                        {
                            textBox.Text = s + " (" + item.Children.Count.ToString() + ")";
                        }
                        else
                        {
                            textBox.Text = s;
                        }
                    }
                    else if (item.Values[args.Column] is Tuple<string, int> cat)
                    {
                        textBox.Text = cat.Item1 + " (" + cat.Item2.ToString() + ")";
                    }
                }
                else if (args.Item as GridItem is GridItem)
                {
                    var item = args.Item as GridItem;
                    if (item.Values[args.Column] as string is string s1)
                    {
                        textBox.Text = s1;
                    }
                    else if (item.Values[args.Column] is object obj)
                    {
                        // Any other non-null value is shown through ToString, and null leaves the
                        // text as it was.
                        textBox.Text = obj.ToString();
                    }
                }

                // Cleared after the box is filled, so text set here is not taken as an edit by the
                // next commit.
                stringChanged = false;
            }
        }

        protected override Control OnCreateCell(CellEventArgs args)
        {
            // Editable tree cells with a non-null value become a text box while the data set is
            // unlocked and a label while it is locked. Every other cell gets a fixed-height view
            // label.
            if (args.GridColumn.Editable && (args.Item as TreeGridItem) is TreeGridItem item)
            {
                var val = item.GetValue(args.Column);
                if (val != null)
                {
                    if (ViewModel.DataSet.IsLocked == false)
                    {
                        var clr = Colors.White;
                        // Ab is the alpha byte, so the box is white at 200 of 255 opacity.
                        clr.Ab = 200;
                        TextBox editTextBox = new TextBox
                        {
                            BackgroundColor = clr,
                            ShowBorder = false,
                        };
                        editTextBox.TextChanged += OnTextChanged;
                        return editTextBox;
                    }
                    else
                    {
                        Label editLabel = new Label();
                        // Double, Float and Integer attributes are right-aligned in the locked
                        // label.
                        if (ViewModel.Attribute.AttributeType == Kernel.Types.Attributes.AFAttributeType.Double ||
                            ViewModel.Attribute.AttributeType == Kernel.Types.Attributes.AFAttributeType.Float ||
                            ViewModel.Attribute.AttributeType == Kernel.Types.Attributes.AFAttributeType.Integer)
                        {
                            editLabel.TextAlignment = TextAlignment.Right;
                        }
                        return editLabel;
                    }
                }
                else
                {
                    // Editable cells whose value is null fall back to the base cell control.
                    return base.OnCreateCell(args);
                }

            }
            else
            {
                Label viewLabel = new Label
                {
                    Height = 18,
                    VerticalAlignment = VerticalAlignment.Center,
                    Wrap = WrapMode.None,
                };
                return viewLabel;
            }
        }
    }
}
