/*
 * Custom tree-grid cell for float values that keeps edit state as text, keyed by row Guid and then
 * by attribute name, in a view model it shares with the text boxes it creates. A row is identified
 * by finding the translated ID header in the item's Tag array of column names and parsing the Guid
 * stored in that column. OnCreateCell builds a text box for editable columns and a label
 * otherwise. OnConfigureCell fills either one and seeds CurrentCellValue with the shown text.
 * OnBeginEdit records the starting text in both maps. OnCommitEdit turns the stored text back into
 * a float, or DBNull, writes it to the item and runs the update command.
 */
using Eto.Forms;
using IxlaRia.UI.ViewModels;
using System.Collections.Generic;
using System;

namespace IxlaRia.UI.Controls
{
    internal class AFFloatCell : CustomCell
    {
        /// <summary>
        /// Translated header of the ID column, looked up once in the constructor and matched
        /// against the item's column names.
        /// </summary>
        private string IdString;

        /// <summary>
        /// Holds the OldCellValue and CurrentCellValue maps and the attribute whose Name is the
        /// inner key; also passed to every AFCellTextBox this cell creates.
        /// </summary>
        internal AFCellViewModel ViewModel { get; private set; }

        internal AFFloatCell() : base()
        {
            ViewModel = new AFCellViewModel();
            IdString = IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Constant.ID);
        }

        protected override void OnBeginEdit(CellEventArgs e)
        {
            if (e.Item is TreeGridItem item && item.Tag is string[] columnNames)
            {
                // Array.IndexOf gives -1 when no column name matches; Guid.Parse throws
                // FormatException if the ID column's value is not GUID text.
                int columnIndex = Array.IndexOf(columnNames, IdString);
                Guid rowId = Guid.Parse(item.GetValue(columnIndex).ToString());

                // An empty cell, null or DBNull, is recorded as empty text in both maps; if the
                // text stays empty, both TryParse calls in OnCommitEdit fail and DBNull is written
                // back.
                if (item.GetValue(e.Column) == null || item.GetValue(e.Column) == DBNull.Value)
                {
                    // Outer key is the row Guid and inner key the attribute name; these branches
                    // make sure both levels exist and hold empty text.
                    if (ViewModel.OldCellValue.ContainsKey(rowId))
                    {
                        if (ViewModel.OldCellValue[rowId].ContainsKey(ViewModel.Attribute.Name))
                        {
                            ViewModel.OldCellValue[rowId][ViewModel.Attribute.Name] = "";
                        }
                        else
                        {
                            Dictionary < string, string > value = new Dictionary<string, string>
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
                    // CurrentCellValue starts with the same text as OldCellValue, so a commit
                    // reads the unedited value unless CurrentCellValue is changed in between.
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
                else if (item.GetValue(e.Column) is float cellValue)
                {
                    if (ViewModel.OldCellValue.ContainsKey(rowId))
                    {
                        if (ViewModel.OldCellValue[rowId].ContainsKey(ViewModel.Attribute.Name))
                        {
                            // Formatted with IxlaRia.CI so the stored text matches what
                            // OnConfigureCell shows.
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
        /// Chooses what to store: the current text parsed as a float, otherwise the old text
        /// parsed, otherwise DBNull. For example, if both texts are empty, the cell is cleared to
        /// DBNull.
        /// </summary>
        protected override void OnCommitEdit(CellEventArgs e)
        {
            if (e.Item is TreeGridItem item && item.Tag is string[] columnNames)
            {
                int columnIndex = Array.IndexOf(columnNames, IdString);
                Guid rowId = Guid.Parse(item.GetValue(columnIndex).ToString());
                // Fallback when neither text parses, which clears the cell.
                object value = DBNull.Value;

                if (ViewModel.CurrentCellValue.ContainsKey(rowId) &&
                    ViewModel.CurrentCellValue[rowId].ContainsKey(ViewModel.Attribute.Name) &&
                    float.TryParse(ViewModel.CurrentCellValue[rowId][ViewModel.Attribute.Name], out float currentValue))
                {
                    value = currentValue;
                }
                else if (ViewModel.OldCellValue.ContainsKey(rowId) &&
                    ViewModel.OldCellValue[rowId].ContainsKey(ViewModel.Attribute.Name) &&
                    float.TryParse(ViewModel.OldCellValue[rowId][ViewModel.Attribute.Name], out float oldValue))
                {
                    value = oldValue;
                }

                // Writes the chosen value into the grid item before the command runs, so the item
                // and the update agree.
                item.SetValue(e.Column, value);

                // NewValues is replaced with a one-entry map, so it holds only this row's edit
                // when the command executes.
                ViewModel.NewValues = new Dictionary<Guid, object>
                {
                    { rowId, value }
                };
                ViewModel.AttributeUpdateValueCommand.Execute ();
            }
        }

        /// <summary>
        /// Cancelling changes neither the maps nor the item, so any text stored for the row stays
        /// until the next configure or begin edit overwrites it.
        /// </summary>
        protected override void OnCancelEdit(CellEventArgs e)
        {

        }

        /// <summary>
        /// Runs each time a cell control is bound to an item. It derives the display text from the
        /// float value and, for text boxes, also resets CurrentCellValue for that row and attribute
        /// to the same text.
        /// </summary>
        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            if (args.Item is TreeGridItem item && item.Tag is string[] columnNames)
            {
                string text = "";

                // Anything other than a float, including null and DBNull, is shown as empty text.
                if (item.GetValue(args.Column) is float cellValue)
                {
                    text = cellValue.ToString(IxlaRia.CI);
                }

                if (control is AFCellTextBox textBox)
                {
                    int columnIndex = Array.IndexOf(columnNames, IdString);
                    Guid rowId = Guid.Parse(item.GetValue(columnIndex).ToString());

                    // Events are detached while Text and RowId are set, so the handlers wired by
                    // AttachEvents do not react to this update from code.
                    textBox.DetachEvents();
                    textBox.Text = text;
                    textBox.RowId = rowId;
                    textBox.TextColor = Eto.Drawing.Colors.Black;

                    // Overwrites any stored current text with the displayed text, so edit state is
                    // rebuilt from the item each time the cell is configured.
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
        /// Editable columns get a borderless, right-aligned text box that shares this cell's
        /// ViewModel; read-only columns get a transparent label that does not wrap.
        /// </summary>
        protected override Control OnCreateCell(CellEventArgs args)
        {
            if (args.GridColumn.Editable)
            {
                AFCellTextBox cell = new AFCellTextBox(ViewModel)
                {
                    BackgroundColor = Eto.Drawing.Colors.Transparent,
                    ShowBorder = false,
                    TextAlignment = TextAlignment.Right
                };
                // Events are attached as soon as the box is created; OnConfigureCell detaches them
                // and reattaches them around its own updates.
                cell.AttachEvents();

                return cell;
            }

            Label label = new Label
            {
                Wrap = WrapMode.None,
                BackgroundColor = Eto.Drawing.Colors.Transparent,
            };

            return label;
        }
    }
}
