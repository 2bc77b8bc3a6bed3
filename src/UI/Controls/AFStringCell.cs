/*
 * Provides an Eto grid cell that shows and edits one string attribute per tree-grid row and
 * mirrors its values into a view model. A row's Guid is found by looking up the translated ID
 * label in the item's Tag array and parsing the item value at that index. OnCreateCell builds a
 * text box for editable columns and a label otherwise. OnConfigureCell loads the item's text into
 * that control and into CurrentCellValue. OnBeginEdit copies the value into both OldCellValue and
 * CurrentCellValue, and OnCommitEdit writes CurrentCellValue back to the item and executes the
 * view model's update command; both maps are keyed by row Guid, then by ViewModel.Attribute.Name.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using IxlaRia.UI.ViewModels;

namespace IxlaRia.UI.Controls
{
    class AFStringCell : CustomCell
    {
        /// <summary>
        /// Passed to every AFCellTextBox this cell creates, so those text boxes and this cell work
        /// on the same value maps.
        /// </summary>
        internal AFCellViewModel ViewModel { get; private set; }
        /// <summary>
        /// Translated ID label; its index in the item's Tag array is the column index holding the
        /// row's Guid.
        /// </summary>
        private String IdString;

        internal AFStringCell()
        {
            ViewModel = new AFCellViewModel();
            IdString = IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Constant.ID);
        }

        /// <summary>
        /// Before editing, records the column's value as both old and current value for this row
        /// and attribute.
        /// </summary>
        protected override void OnBeginEdit(CellEventArgs e)
        {
            var item = e.Item as TreeGridItem;
            string[] value;
            if (item != null && (value = item.Tag as string[]) != null)
            {
                var idIndex = Array.IndexOf(value, IdString);
                // Guid.Parse throws a FormatException if the ID column does not hold a Guid
                // string.
                Guid RowId = Guid.Parse(item.GetValue(idIndex).ToString());
                // Null and DBNull are both recorded as "", so an empty cell starts out with empty
                // text.
                if (item.GetValue(e.Column) == null || item.GetValue(e.Column) == DBNull.Value)
                {
                    if (ViewModel.OldCellValue.ContainsKey(RowId))
                    {
                        if (ViewModel.OldCellValue[RowId].ContainsKey(ViewModel.Attribute.Name))
                            ViewModel.OldCellValue[RowId][ViewModel.Attribute.Name] = "";
                        else
                        {
                            // When the row exists but lacks this attribute, the row's whole inner
                            // dictionary is replaced by one holding only this attribute.
                            var kva = new Dictionary<string, string>() { { ViewModel.Attribute.Name, "" } };
                            ViewModel.OldCellValue[RowId] = kva;
                        }
                    }
                    else
                    {
                        var kva = new Dictionary<string, string>() { { ViewModel.Attribute.Name, "" } };
                        ViewModel.OldCellValue.Add(RowId, kva);
                    }

                    if (ViewModel.CurrentCellValue.ContainsKey(RowId))
                    {
                        if (ViewModel.CurrentCellValue[RowId].ContainsKey(ViewModel.Attribute.Name))
                            ViewModel.CurrentCellValue[RowId][ViewModel.Attribute.Name] = "";
                        else
                        {
                            var kva = new Dictionary<string, string>() { { ViewModel.Attribute.Name, "" } };
                            ViewModel.CurrentCellValue[RowId] = kva;
                        }
                    }
                    else
                    {
                        var kva = new Dictionary<string, string>() { { ViewModel.Attribute.Name, "" } };
                        ViewModel.CurrentCellValue.Add(RowId, kva);
                    }
                }
                else
                {
                    // A value that is neither null, DBNull nor a string gives null here and leaves
                    // both maps untouched.
                    var col_Value = item.GetValue(e.Column) as string;

                    if (col_Value != null)
                    {
                        if (ViewModel.OldCellValue.ContainsKey(RowId))
                        {
                            if (ViewModel.OldCellValue[RowId].ContainsKey(ViewModel.Attribute.Name))
                                ViewModel.OldCellValue[RowId][ViewModel.Attribute.Name] = col_Value;
                            else
                            {
                                var kva = new Dictionary<string, string>() { { ViewModel.Attribute.Name, col_Value } };
                                ViewModel.OldCellValue[RowId] = kva;
                            }
                        }
                        else
                        {
                            var kva = new Dictionary<string, string>() { { ViewModel.Attribute.Name, col_Value } };
                            ViewModel.OldCellValue.Add(RowId, kva);
                        }

                        if (ViewModel.CurrentCellValue.ContainsKey(RowId))
                        {
                            if (ViewModel.CurrentCellValue[RowId].ContainsKey(ViewModel.Attribute.Name))
                                ViewModel.CurrentCellValue[RowId][ViewModel.Attribute.Name] = col_Value;
                            else
                            {
                                var kva = new Dictionary<string, string>() { { ViewModel.Attribute.Name, col_Value } };
                                ViewModel.CurrentCellValue[RowId] = kva;
                            }
                        }
                        else
                        {
                            var kva = new Dictionary<string, string>() { { ViewModel.Attribute.Name, col_Value } };
                            ViewModel.CurrentCellValue.Add(RowId, kva);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the tracked current text into the grid item and the view model once the edit is
        /// committed.
        /// </summary>
        protected override void OnCommitEdit(CellEventArgs e)
        {
            var item = e.Item as TreeGridItem;
            string[] value;
            if (item != null && (value = item.Tag as string[]) != null)
            {
                var idIndex = Array.IndexOf(value, IdString);
                Guid RowId = Guid.Parse(item.GetValue(idIndex).ToString());
                // Empty or missing text is stored as DBNull, the reverse of OnBeginEdit's mapping;
                // for example "" becomes DBNull while "abc" stays "abc".
                var newValue = (object)DBNull.Value;
                if(ViewModel.CurrentCellValue.ContainsKey(RowId)
                    && ViewModel.CurrentCellValue[RowId].ContainsKey(ViewModel.Attribute.Name)
                        && !string.IsNullOrEmpty(ViewModel.CurrentCellValue[RowId][ViewModel.Attribute.Name]))
                {
                    newValue = ViewModel.CurrentCellValue[RowId][ViewModel.Attribute.Name];
                    
                }
                
                // The item gets the same value that is handed to the command, keeping the grid and
                // NewValues in step.
                item.SetValue(e.Column, newValue);
                // NewValues is replaced, not merged, so it holds only this row's value when the
                // command runs.
                ViewModel.NewValues = new Dictionary<Guid, object>() { { RowId, newValue} };
                ViewModel.AttributeUpdateValueCommand.Execute();

            }
        }

        /// <summary>
        /// Cancelling changes nothing, so both maps keep the values set when editing began.
        /// </summary>
        protected override void OnCancelEdit(CellEventArgs e)
        {

        }

        /// <summary>
        /// Binds a created control to a row; a missing or non-string value is shown as "".
        /// </summary>
        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            var item = args.Item as TreeGridItem;
            string[] value;
            if(item != null && (value = item.Tag as string[]) != null)
            {
                string stringValue = "";
                var val = item.GetValue(args.Column) as string;
                if (val != null)
                {
                    stringValue = val;
                }
                if (control is AFCellTextBox AFC)
                {

                    var idIndex = Array.IndexOf(value, IdString);
                    Guid RowId = Guid.Parse(item.GetValue(idIndex).ToString());
                    
                    // Handlers stay detached while Text, RowId and the map are updated and are
                    // reattached at the end, so this loading runs with the text box's events off.
                    AFC.DetachEvents();
                    AFC.Text = stringValue;
                    AFC.RowId = RowId;
                    // Configuring overwrites the current value for this row and attribute with the
                    // item's stored text, replacing any value held there before.
                    if (ViewModel.CurrentCellValue.ContainsKey(RowId))
                    {
                        if (ViewModel.CurrentCellValue[RowId].ContainsKey(ViewModel.Attribute.Name))
                            ViewModel.CurrentCellValue[RowId][ViewModel.Attribute.Name] = stringValue;
                        else
                        {
                            var kva = new Dictionary<string, string>() { { ViewModel.Attribute.Name, stringValue } };
                            ViewModel.CurrentCellValue[RowId] = kva;
                        }
                    }
                    else
                    {
                        var kva = new Dictionary<string, string>() { { ViewModel.Attribute.Name, stringValue } };
                        ViewModel.CurrentCellValue.Add(RowId, kva);
                    }
                    AFC.AttachEvents();
                }
                else if (control is Label label)
                {
                    label.Text = stringValue;
                }
            }
            // The base call runs for every control type, including rows whose Tag is not a string
            // array.
            base.OnConfigureCell(args, control);
        }

        /// <summary>
        /// Editable columns get a borderless, transparent AFCellTextBox sharing this cell's view
        /// model, with its events attached from the start; read-only columns get a transparent
        /// label that does not wrap, which OnConfigureCell tells apart by type.
        /// </summary>
        protected override Control OnCreateCell(CellEventArgs args)
        {
            Control result;
            if (args.GridColumn.Editable)
            {
                var tb = new AFCellTextBox(ViewModel)
                {
                    BackgroundColor = Eto.Drawing.Colors.Transparent,
                    ShowBorder = false,
                    TextAlignment = TextAlignment.Left
                };

                tb.AttachEvents();
                result = tb;
            }
            else
            {
                Label lb = new Label { Wrap = WrapMode.None };
                lb.BackgroundColor = Eto.Drawing.Colors.Transparent;
                result = lb;
            }
            return result;
        }
    }
}
