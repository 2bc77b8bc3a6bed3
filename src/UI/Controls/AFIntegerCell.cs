/*
 * Custom tree-grid cell for integer values that keeps edit state as text, keyed by row Guid and
 * then by attribute name, in a view model it shares with the text boxes it creates. A row is found
 * by locating the translated ID header in the item's Tag array of column names and parsing the
 * Guid stored in that column. OnCreateCell builds a text box for editable columns and a label
 * otherwise. OnConfigureCell shows int or long values and seeds CurrentCellValue. OnBeginEdit
 * records the starting text in both maps. OnCommitEdit parses the stored text as an int, or falls
 * back to DBNull, writes it to the item and runs the update command.
 */
using Eto.Drawing;
using Eto.Forms;
using IxlaRia.UI.ViewModels;
using System.Collections.Generic;
using System;

namespace IxlaRia.UI.Controls
{
    internal class AFIntegerCell : CustomCell
    {
        /// <summary>
        /// Translated header of the ID column, resolved once and matched against the item's column
        /// names to find the row's Guid.
        /// </summary>
        private string IdString;
        /// <summary>
        /// Holds the OldCellValue and CurrentCellValue maps and the attribute whose Name is the
        /// inner key; also passed to each AFCellTextBox created below.
        /// </summary>
        internal AFCellViewModel ViewModel { get; private set; }

        internal AFIntegerCell() : base()
        {
            ViewModel = new AFCellViewModel();
            IdString = IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Constant.ID);
        }

        protected override void OnBeginEdit(CellEventArgs e)
        {
            if (e.Item is TreeGridItem item && item.Tag is string[] columnNames)
            {
                // Array.IndexOf returns -1 if no column name matches; Guid.Parse throws
                // FormatException if the ID column's value is not GUID text.
                int columnIndex = Array.IndexOf(columnNames, IdString);
                Guid rowId = Guid.Parse(item.GetValue(columnIndex).ToString());

                // An empty cell, null or DBNull, is stored as empty text in both maps; empty text
                // fails int.TryParse, so committing it unchanged writes DBNull.
                if (item.GetValue(e.Column) == null || item.GetValue(e.Column) == DBNull.Value)
                {
                    // Outer key is the row Guid and inner key the attribute name; each branch
                    // makes sure both levels exist before the text is set.
                    if (ViewModel.OldCellValue.ContainsKey(rowId))
                    {
                        if (ViewModel.OldCellValue[rowId].ContainsKey(ViewModel.Attribute.Name))
                        {
                            ViewModel.OldCellValue[rowId][ViewModel.Attribute.Name] = "";
                        }
                        else
                        {
                            Dictionary<string, string> value = new Dictionary<string, string>
                            {
                                { ViewModel.Attribute.Name, "" }
                            };

                            ViewModel.OldCellValue[rowId] = value;
                        }
                    }
                    else
                    {
                        Dictionary<string, string> value = new Dictionary<string, string>
                        {
                            { ViewModel.Attribute.Name, "" }
                        };

                        ViewModel.OldCellValue.Add(rowId, value);
                    }
                    // CurrentCellValue gets the same starting text, so a commit without changes
                    // reads back the original value.
                    if (ViewModel.CurrentCellValue.ContainsKey(rowId))
                    {
                        if (ViewModel.CurrentCellValue[rowId].ContainsKey(ViewModel.Attribute.Name))
                        {
                            ViewModel.CurrentCellValue[rowId][ViewModel.Attribute.Name] = "";
                        }
                        else
                        {
                            Dictionary<string, string> value = new Dictionary<string, string>
                            {
                                { ViewModel.Attribute.Name, "" }
                            };

                            ViewModel.CurrentCellValue[rowId] = value;
                        }
                    }
                    else
                    {
                        Dictionary<string, string> value = new Dictionary<string, string>
                        {
                            { ViewModel.Attribute.Name, "" }
                        };

                        ViewModel.CurrentCellValue.Add(rowId, value);
                    }
                }
                else if (item.GetValue(e.Column) is int cellValue)
                {
                    if (ViewModel.OldCellValue.ContainsKey(rowId))
                    {
                        if (ViewModel.OldCellValue[rowId].ContainsKey(ViewModel.Attribute.Name))
                        {
                            // Uses IxlaRia.CI so the text matches the formatting in
                            // OnConfigureCell.
                            ViewModel.OldCellValue[rowId][ViewModel.Attribute.Name] = cellValue.ToString(IxlaRia.CI);
                        }
                        else
                        {
                            Dictionary<string, string> value = new Dictionary<string, string>
                            {
                                { ViewModel.Attribute.Name, cellValue.ToString(IxlaRia.CI) }
                            };

                            ViewModel.OldCellValue[rowId] = value;
                        }
                    }
                    else
                    {
                        Dictionary<string, string> value = new Dictionary<string, string>
                        {
                            { ViewModel.Attribute.Name, cellValue.ToString(IxlaRia.CI) }
                        };

                        ViewModel.OldCellValue.Add(rowId, value);
                    }
                    if (ViewModel.CurrentCellValue.ContainsKey(rowId))
                    {
                        if (ViewModel.CurrentCellValue[rowId].ContainsKey(ViewModel.Attribute.Name))
                        {
                            ViewModel.CurrentCellValue[rowId][ViewModel.Attribute.Name] = cellValue.ToString(IxlaRia.CI);
                        }
                        else
                        {
                            Dictionary<string, string> value = new Dictionary<string, string>
                            {
                                { ViewModel.Attribute.Name, cellValue.ToString(IxlaRia.CI) }
                            };

                            ViewModel.CurrentCellValue[rowId] = value;
                        }
                    }
                    else
                    {
                        Dictionary<string, string> value = new Dictionary<string, string>
                        {
                            { ViewModel.Attribute.Name, cellValue.ToString(IxlaRia.CI) }
                        };

                        ViewModel.CurrentCellValue.Add(rowId, value);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the stored value: the current text as an int, otherwise the old text as an int,
        /// otherwise DBNull. For example, a current text of "12" stores 12, while an empty current
        /// text with an empty old text clears the cell.
        /// </summary>
        protected override void OnCommitEdit(CellEventArgs e)
        {
            if (e.Item is TreeGridItem item && item.Tag is string[] columnNames)
            {
                int columnIndex = Array.IndexOf(columnNames, IdString);
                Guid rowId = Guid.Parse(item.GetValue(columnIndex).ToString());
                object value = DBNull.Value;

                // int.TryParse rejects decimals such as "1.5" and out-of-range text such as
                // "3000000000", so either one falls through to the old text or to DBNull.
                if (ViewModel.CurrentCellValue.ContainsKey(rowId) &&
                    ViewModel.CurrentCellValue[rowId].ContainsKey(ViewModel.Attribute.Name) &&
                    int.TryParse(ViewModel.CurrentCellValue[rowId][ViewModel.Attribute.Name], out int currentValue))
                {
                    value = currentValue;
                }
                else if (ViewModel.OldCellValue.ContainsKey(rowId) &&
                    ViewModel.OldCellValue[rowId].ContainsKey(ViewModel.Attribute.Name) &&
                    int.TryParse(ViewModel.OldCellValue[rowId][ViewModel.Attribute.Name], out int oldValue))
                {
                    value = oldValue;
                }

                // Writes the chosen value into the grid item before the command runs.
                item.SetValue(e.Column, value);

                // NewValues is replaced with a one-entry map holding just this row's edit for the
                // command.
                ViewModel.NewValues = new Dictionary<Guid, object>
                {
                    { rowId, value }
                };
                ViewModel.AttributeUpdateValueCommand.Execute();
            }
        }

        /// <summary>
        /// Cancelling touches neither the maps nor the item.
        /// </summary>
        protected override void OnCancelEdit(CellEventArgs e)
        {
        }

        /// <summary>
        /// Runs whenever a cell control is bound to an item. It formats the value as text and, for
        /// text boxes, resets CurrentCellValue for that row and attribute to the shown text.
        /// </summary>
        protected override void OnConfigureCell(CellEventArgs args, Eto.Forms.Control control)
        {
            if (args.Item is TreeGridItem item && item.Tag is string[] columnNames)
            {
                string text = "";

                // Both int and long values are displayed, formatted with IxlaRia.CI.
                if (item.GetValue(args.Column) is int or long)
                {
                    // Any other type, including null and DBNull, leaves the text empty; a long
                    // such as 5000000000 is shown, but committing that text fails int.TryParse.
                    text = Convert.ToString(item.GetValue(args.Column), IxlaRia.CI);
                }

                if (control is AFCellTextBox textBox)
                {
                    int columnIndex = Array.IndexOf(columnNames, IdString);
                    Guid rowId = Guid.Parse(item.GetValue(columnIndex).ToString());

                    // Handlers are detached while Text and RowId are set from code and reattached
                    // afterwards, so they do not react to this update.
                    textBox.DetachEvents();
                    textBox.Text = text;
                    textBox.RowId = rowId;
                    textBox.TextColor = Colors.Black;

                    // Replaces any stored current text with the displayed text, rebuilding edit
                    // state from the item on every configure.
                    if (ViewModel.CurrentCellValue.ContainsKey(rowId))
                    {
                        if (ViewModel.CurrentCellValue[rowId].ContainsKey(ViewModel.Attribute.Name))
                        {
                            ViewModel.CurrentCellValue[rowId][ViewModel.Attribute.Name] = text;
                        }
                        else
                        {
                            Dictionary<string, string> value = new Dictionary<string, string>
                            {
                                { ViewModel.Attribute.Name, text }
                            };

                            ViewModel.CurrentCellValue[rowId] = value;
                        }
                    }
                    else
                    {
                        Dictionary<string, string> value = new Dictionary<string, string>
                        {
                            { ViewModel.Attribute.Name, text }
                        };

                        ViewModel.CurrentCellValue.Add(rowId, value);
                    }

                    textBox.AttachEvents();
                }
                else if (control is Label label)
                {
                    label.Text = text;
                }
            }

            base.OnConfigureCell(args, control);
        }

        /// <summary>
        /// Editable columns get a borderless, right-aligned text box that shares this ViewModel;
        /// other columns get a transparent label that does not wrap.
        /// </summary>
        protected override Control OnCreateCell(CellEventArgs args)
        {
            if (args.GridColumn.Editable)
            {
                AFCellTextBox cell = new AFCellTextBox(ViewModel)
                {
                    BackgroundColor = Colors.Transparent,
                    ShowBorder = false,
                    TextAlignment = TextAlignment.Right
                };
                cell.AttachEvents();

                return cell;
            }

            Label label = new Label
            {
                Wrap = WrapMode.None,
                BackgroundColor = Colors.Transparent,
            };

            return label;
        }
    }
}
