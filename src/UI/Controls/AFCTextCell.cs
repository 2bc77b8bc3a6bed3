/*
 * Renders one column of a data table whose rows keep their cell contents in an object array,
 * showing read-only labels or editable text boxes depending on the column, the row type and
 * whether the view model's data set is locked. Edits pass through static buffers. Begin-edit
 * stores the prior value in the view model, text changes fill the string buffer and raise a flag,
 * and commit sends the buffered value, keyed by the Guid in column zero, through the view model's
 * update command, then writes it back into the row. Because the buffers are static, every instance
 * of this cell reads and writes the same ones.
 */
using Eto.Drawing;
using Eto.Forms;
using Grasshopper.GUI;
using IxlaRia.UI.ViewModels;
using System;
using System.Collections.Generic;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Categories;

namespace IxlaRia.UI.Controls
{
    /// <summary>
    /// CustomCell for the IxlaRia data table
    /// </summary>
    class AFCTextCell : CustomCell
    {
        #region Private fields

        /// <summary>
        /// These static buffers and flags carry a pending edit from TextChanged to CommitEdit.
        /// Being static, they are shared by all instances of this cell.
        /// </summary>
        private static string stringValue;
        private static double intValue;
        private static double numValue;
        private static bool stringChanged;
        private static bool intChanged;
        private static bool numChanged;
        #endregion
        #region Properties
        /// <summary>
        /// view model associated with this cell
        /// </summary>
        public AFCellViewModel ViewModel { get; private set; }
        #endregion
        #region Constructors
        /// <summary>
        /// constructor creates new AFCTextCell with AFCellViewModel attached
        /// </summary>
        internal AFCTextCell()
        {
            ViewModel = new AFCellViewModel();
            // Each cell instance attaches its own handlers, but all of them coordinate through the
            // shared static fields above.
            CommitEdit += OnCommitEdit;
            CancelEdit += OnCancelEdit;
            BeginEdit += OnBeginEdit;
        }

        private void OnBeginEdit(object sender, CellEventArgs e)
        {
            // Only selected rows backed by a GridItem record an old value; other begin-edit events
            // are ignored.
            if (e.IsSelected && e.Item is GridItem gridItem)
            {
                // The control's string Tag chooses how the stored value is unboxed: "int" as int,
                // "double" as double.
                if (sender is NumericStepper numStepper &&
                numStepper.Tag is string tag)
                {
                    if(tag.Equals("int"))
                    {
                        ViewModel.OldValue = ((object[])gridItem.Values)[e.Column];
                        // The stored value must be a boxed int, since an unboxing cast throws
                        // InvalidCastException for any other boxed type, such as a long.
                        intValue = (int)ViewModel.OldValue;
                    } else if(tag.Equals("double"))
                    {
                        ViewModel.OldValue = ((object[])gridItem.Values)[e.Column];
                        numValue = (double)ViewModel.OldValue;
                    }
                }
                else if (sender is TextBox textBox)
                {
                    // For text boxes, the old value goes to the view model and its string form
                    // seeds the shared string buffer.
                    ViewModel.OldValue = ((object[])gridItem.Values)[e.Column];
                    stringValue = ViewModel.OldValue.ToString();
                }
            }
        }
        private void OnCommitEdit(object sender, CellEventArgs e)
        {
            GridItem gridItem;
            // Commit acts only in the editing state and only when column zero of the row parses as
            // a Guid, which becomes the instance key; rows without a Guid string there are skipped
            // silently.
            if (e.CellState == CellStates.Editing &&
                e.Item is GridItem &&
                Guid.TryParse(((object[])(gridItem = (GridItem)e.Item)?.Values)[0].ToString(), out Guid instanceId))
            {
                // The flags are tested in the order string, int, double, so a single commit event
                // sends at most one kind of value.
                if (stringChanged)
                {
                    ViewModel.NewValues = new Dictionary<Guid, object>() { { instanceId, stringValue } };
                    ViewModel.AttributeUpdateValueCommand.Execute();
                    ((object[])gridItem.Values)[e.Column] = stringValue;
                    // Clearing the flag stops a later commit on any cell from resending this
                    // value.
                    stringChanged = false;
                }
                else if(intChanged)
                {
                    ViewModel.NewValues = new Dictionary<Guid, object>() { { instanceId, intValue } };                    
                    ViewModel.AttributeUpdateValueCommand.Execute();
                    ((object[])gridItem.Values)[e.Column] = stringValue;
                    intChanged = false;
                }
                else if (numChanged)
                {
                    ViewModel.NewValues = new Dictionary<Guid, object>() { { instanceId, numValue } };                    
                    ViewModel.AttributeUpdateValueCommand.Execute();
                    ((object[])gridItem.Values)[e.Column] = stringValue;
                    numChanged = false;
                }
            }
        }

        /// <summary>
        /// Cancel clears only the string flag, so the buffered text is ignored until TextChanged
        /// raises the flag again.
        /// </summary>
        private void OnCancelEdit(object sender, CellEventArgs e)
        {
            stringChanged = false;
        }
        private void OnTextChanged(object sender, EventArgs e)
        {
            stringChanged = true;
            if (sender is TextBox text)
            {
                // The buffer follows every text change, so the last text before commit is what
                // gets sent.
                stringValue = text.Text; // if text changed but still not CommitEdit
            }
        }

        #endregion
        #region Event Handlers
        /// <summary>
        /// Configures the specified cell using he specified parameters and control.
        /// </summary>
        /// <param name="args">Arguments.</param>
        /// <param name="control">Control that represents the cell.</param>
        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            // Labels only display. In tree rows, a Tuple<string, int> is shown as name and count,
            // so ("Walls", 4) becomes "Walls (4)".
            if (control is Label label)
            {
                if (args.Item is TreeGridItem treeGridItem)
                {
                    if (((object[])treeGridItem?.Values)[args.Column] is string strValue)
                    {
                        label.Text = strValue;
                    }
                    else if (((object[])treeGridItem?.Values)[args.Column] is Tuple<string, int> tValue)
                    {
                        label.Text = tValue.Item1 + " (" + tValue.Item2 + ")";
                    }
                }
                else if (args.Item is GridItem gridItem)
                {
                    if (((object[])gridItem?.Values)[args.Column] is string strValue)
                    {
                        label.Text = strValue;
                    }
                    else if (((object[])gridItem?.Values)[args.Column] is Tuple<AFAttribute, object> sValue)
                    {
                        // For grid rows, an attribute/value pair shows only the value's ToString,
                        // not the attribute.
                        label.Text = sValue.Item2.ToString();
                    }
                }
            }
            else if (control is TextBox textBox)
            {
                // The shared flag and buffer are saved before the box is filled, because setting
                // Text raises OnTextChanged.
                var savedStringChanged = stringChanged;
                var savedStringValue = stringValue;
                if (args.Item is TreeGridItem treeGridItem)
                {
                    if (((object[])treeGridItem?.Values)[args.Column] is string strValue)
                    {
                        // Tree rows with children get the child count appended, so "Floors" with 3
                        // children shows "Floors (3)", unless the next column holds an
                        // AFPropertyBaseType. This reads column + 1, so the values array needs an
                        // entry there.
                        if ((treeGridItem.Children != null && !(((object[])treeGridItem?.Values)[args.Column + 1] is AFPropertyBaseType)))
                        {
                            textBox.Text = strValue + " (" + treeGridItem.Children.Count + ")";
                        }
                        else
                        {
                            textBox.Text = strValue;
                        }
                    }
                    else if (((object[])treeGridItem?.Values)[args.Column] is Tuple<string, int> tValue)
                    {
                        textBox.Text = tValue.Item1 + " (" + tValue.Item2 + ")";
                    }
                }
                else if (args.Item is GridItem gridItem)
                {
                    if (((object[])gridItem?.Values)[args.Column] is string strValue)
                    {
                        textBox.Text = strValue;
                    }
                    else
                    {
                        object value;
                        // Non-string values show their ToString, and a null leaves the box's text
                        // as it was.
                        if ((value = ((object[])gridItem?.Values)[args.Column]) != null)
                        {
                            textBox.Text = value.ToString();
                        }
                    }
                }
                // Filling the box raises TextChanged, which sets the flag; restoring the saved
                // buffer here stops configuration from counting as a user edit.
                stringChanged = savedStringChanged;
                stringValue = savedStringValue;
            }
        }

        /// <summary>
        /// Creates the cell control to show.
        /// </summary>
        /// <param name="args">Arguments.</param>
        protected override Control OnCreateCell(CellEventArgs args)
        {
            // Only editable columns over GridItem rows get an input control. Everything else gets
            // a label of height 18, aligned to the top, that does not wrap.
            if (args.GridColumn.Editable &&
                args.Item is GridItem gridItem)
            {
                object value = ((object[])gridItem.Values)[args.Column];
                if (value != null)
                {
                    // An unlocked data set yields an editable text box, and a locked one a
                    // read-only label.
                    if (!ViewModel.DataSet.IsLocked)
                    {
                        // Color is a struct, so setting Ab changes only this local copy, giving
                        // white at alpha 200 of 255 without touching Colors.White.
                        var textColor = Colors.White; textColor.Ab = 200;
                        var textBox = new TextBox { ShowBorder = false, BackgroundColor = textColor };
                        textBox.TextChanged += OnTextChanged;

                        return textBox;
                    }
                    else
                    {
                        var label = new Label();
                        // When the set is locked, Double, Float and Integer attributes are
                        // right-aligned so numbers line up.
                        if (ViewModel.Attribute.AttributeType == AFAttributeType.Double ||
                            ViewModel.Attribute.AttributeType == AFAttributeType.Float ||
                            ViewModel.Attribute.AttributeType == AFAttributeType.Integer)
                        {
                            label.TextAlignment = TextAlignment.Right;
                        }
                        return label;
                    }
                }
                // A null cell value falls back to the base class's control instead of a text box
                // or label.
                return base.OnCreateCell(args);
            }
            return new Label { Height = 18, VerticalAlignment = VerticalAlignment.Top, Wrap = WrapMode.None};
        }
        #endregion
    }
}
