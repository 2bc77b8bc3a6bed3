/*
 * Edits a numeric row value as text, keeping two nested dictionaries on the view model, keyed by
 * row Guid and then attribute name. OnBeginEdit seeds both with the row's double formatted with
 * IxlaRia.CI, or with empty text for null or DBNull. OnConfigureCell fills the AFCellTextBox and
 * resets the current text to what is shown, with the box's events detached while it does so.
 * OnCommitEdit parses the current text, falls back to the old text and then to DBNull. It writes
 * the result to the row and sends it through AttributeUpdateValueCommand. Each row must carry
 * header names in Tag so its Guid can be read from the ID column.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Eto.Forms;
using Eto.Drawing;

using IxlaRia.Lang.Enum;
using IxlaRia.UI.ViewModels;

namespace IxlaRia.UI.Controls
{
    /// <summary>
    /// Numeric cell that, for each row Guid and attribute name, keeps the text before editing
    /// (OldCellValue) and the current text (CurrentCellValue). Both are formatted with IxlaRia.CI.
    /// </summary>
    internal class AFDoubleCell : CustomCell
    {
        internal AFCellViewModel ViewModel { get; private set; }

        #region private members

        /// <summary>
        /// Translated ID header, looked up once by the constructor and used to find each row's Guid
        /// column.
        /// </summary>
        private string IdString;
        
        #endregion

        #region constructors

        internal AFDoubleCell()
        {
            ViewModel = new AFCellViewModel();
            IdString = IxlaRia.GetTranslationString(AF_Lang_Constant.ID);
        }

        #endregion

        #region event callbacks

        protected override void OnBeginEdit(CellEventArgs e)
        {
            var item = e.Item as TreeGridItem;

            if(item is TreeGridItem && item.Tag is string[] header)
            {
                var index = Array.IndexOf(header, IdString);
                // The ID column must hold Guid text, since Guid.Parse throws otherwise.
                var id = Guid.Parse(item.GetValue(index).ToString());

                // Null or DBNull seeds both maps with empty text, so committing without typing
                // writes DBNull back.
                if (item.GetValue(e.Column) == null || item.GetValue(e.Column) == DBNull.Value)
                {
                    if (ViewModel.OldCellValue.ContainsKey(id))
                    {
                        if (ViewModel.OldCellValue[id].ContainsKey(ViewModel.Attribute.Name))
                        {
                            ViewModel.OldCellValue[id][ViewModel.Attribute.Name] = "";
                        }
                        else
                        {
                            // Replacing the row's inner map drops any texts stored under other
                            // attribute names for that row.
                            Dictionary<string, string> map = new Dictionary<string, string>() { { ViewModel.Attribute.Name, "" } };
                            ViewModel.OldCellValue[id] = map;
                        }
                    }
                    else
                    {
                        Dictionary<string, string> map = new Dictionary<string, string>() { { ViewModel.Attribute.Name, "" } };
                        ViewModel.OldCellValue.Add(id, map);
                    }

                    if (ViewModel.CurrentCellValue.ContainsKey(id))
                    {
                        if (ViewModel.CurrentCellValue[id].ContainsKey(ViewModel.Attribute.Name))
                        {
                            ViewModel.CurrentCellValue[id][ViewModel.Attribute.Name] = "";
                        }
                        else
                        {
                            Dictionary<string, string> map = new Dictionary<string, string>() { { ViewModel.Attribute.Name, "" } };
                            ViewModel.CurrentCellValue[id] = map;
                        }
                    }
                    else
                    {
                        Dictionary<string, string> map = new Dictionary<string, string>() { { ViewModel.Attribute.Name, "" } };
                        ViewModel.CurrentCellValue.Add(id, map);
                    }
                }
                else
                {
                    // Only a boxed double is recorded; other types, such as a boxed int, leave
                    // both maps unchanged.
                    if(item.GetValue(e.Column) is double val)
                    {
                        if (ViewModel.OldCellValue.ContainsKey(id))
                        {
                            if (ViewModel.OldCellValue[id].ContainsKey(ViewModel.Attribute.Name))
                            {
                                // Formatting and parsing on commit both use IxlaRia.CI, so a value
                                // such as 1234.5 comes back as the same double.
                                ViewModel.OldCellValue[id][ViewModel.Attribute.Name] = val.ToString(IxlaRia.CI);
                            }
                            else
                            {
                                Dictionary<string, string> map = new Dictionary<string, string>() { { ViewModel.Attribute.Name, val.ToString(IxlaRia.CI) } };
                                ViewModel.OldCellValue[id] = map;
                            }
                        }
                        else
                        {
                            Dictionary<string, string> map = new Dictionary<string, string>() { { ViewModel.Attribute.Name, val.ToString(IxlaRia.CI) } };
                            ViewModel.OldCellValue.Add(id, map);
                        }

                        if (ViewModel.CurrentCellValue.ContainsKey(id))
                        {
                            if (ViewModel.CurrentCellValue[id].ContainsKey(ViewModel.Attribute.Name))
                            {
                                ViewModel.CurrentCellValue[id][ViewModel.Attribute.Name] = val.ToString(IxlaRia.CI);
                            }
                            else
                            {
                                Dictionary<string, string> map = new Dictionary<string, string>() { { ViewModel.Attribute.Name, val.ToString(IxlaRia.CI) } };
                                ViewModel.CurrentCellValue[id] = map;
                            }
                        }
                        else
                        {
                            Dictionary<string, string> map = new Dictionary<string, string>() { { ViewModel.Attribute.Name, val.ToString(IxlaRia.CI) } };
                            ViewModel.CurrentCellValue.Add(id, map);
                        }
                    }
                }
            }
        }

        protected override void OnCommitEdit(CellEventArgs e)
        {
            var item = e.Item as TreeGridItem;

            if(item is TreeGridItem && item.Tag is string[] header)
            {
                var index = Array.IndexOf(header, IdString);
                var id = Guid.Parse(item.GetValue(index).ToString());

                object obj = DBNull.Value;
                // Parsing allows sign, exponent, decimal point and the group separators of
                // IxlaRia.CI; with comma grouping and a point decimal, "1,234.5" gives 1234.5. If
                // the current text is missing or does not parse, the old text is tried, and then
                // DBNull is used.
                if (ViewModel.CurrentCellValue.ContainsKey(id) && ViewModel.CurrentCellValue[id].ContainsKey(ViewModel.Attribute.Name) && Double.TryParse(ViewModel.CurrentCellValue[id][ViewModel.Attribute.Name], NumberStyles.Float | NumberStyles.AllowThousands, IxlaRia.CI, out double newValue))
                {
                    obj = newValue;
                }
                else if(ViewModel.OldCellValue.ContainsKey(id) && ViewModel.OldCellValue[id].ContainsKey(ViewModel.Attribute.Name) && Double.TryParse(ViewModel.OldCellValue[id][ViewModel.Attribute.Name], NumberStyles.Float | NumberStyles.AllowThousands, IxlaRia.CI, out double oldValue))
                {
                    obj = oldValue;
                }

                // The row is written before the command runs, and a DBNull result clears the cell.
                item.SetValue(e.Column, obj);

                // NewValues is replaced rather than merged, so one row's value is sent per commit.
                ViewModel.NewValues = new Dictionary<Guid, object> { { id, obj } };
                ViewModel.AttributeUpdateValueCommand.Execute();
            }
        }

        /// <summary>
        /// Cancelling undoes nothing, and the stored texts stay until the next begin edit or
        /// configure.
        /// </summary>
        protected override void OnCancelEdit(CellEventArgs e)
        {
        }

        #endregion

        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            var item = args.Item as TreeGridItem;

            if (item is TreeGridItem && item.Tag is string[] header)
            {
                var numString = "";
                // Values that are not doubles are shown as empty text.
                if (item.GetValue(args.Column) is double val)
                {
                    numString = val.ToString(IxlaRia.CI);
                }

                if (control is AFCellTextBox tb)
                {
                    var index = Array.IndexOf(header, IdString);
                    var id = Guid.Parse(item.GetValue(index).ToString());
                    // Text, RowId and the current text are set between DetachEvents and
                    // AttachEvents, so the box's own handlers are not attached while it is filled.
                    tb.DetachEvents();
                    tb.Text = numString;
                    tb.RowId = id;
                    tb.TextColor = Colors.Black;
                    // Each configure resets the current text to the displayed value, so text typed
                    // into a box that is redrawn is replaced.
                    if (ViewModel.CurrentCellValue.ContainsKey(id))
                    {
                        if (ViewModel.CurrentCellValue[id].ContainsKey(ViewModel.Attribute.Name))
                        {
                            ViewModel.CurrentCellValue[id][ViewModel.Attribute.Name] = numString;
                        }
                        else
                        {
                            Dictionary<string, string> map = new Dictionary<string, string>() { { ViewModel.Attribute.Name, numString } };
                            ViewModel.CurrentCellValue[id] = map;
                        }
                    }
                    else
                    {
                        Dictionary<string, string> map = new Dictionary<string, string>() { { ViewModel.Attribute.Name, numString } };
                        ViewModel.CurrentCellValue.Add(id, map);
                    }

                    tb.AttachEvents();
                }

                else if (control is Label label)
                {
                    label.Text = numString;
                }
            }

            // The base configuration runs for every row and control type, after the handling
            // above.
            base.OnConfigureCell(args, control);
        }

        protected override Control OnCreateCell(CellEventArgs args)
        {
            if (args.GridColumn.Editable)
            {
                // The text box gets this cell's view model, so it and OnCommitEdit work on the
                // same dictionaries.
                AFCellTextBox _editTextBox = new AFCellTextBox(ViewModel)
                {
                    BackgroundColor = Colors.Transparent,
                    ShowBorder = false,
                    TextAlignment = TextAlignment.Right,
                };
                _editTextBox.AttachEvents();

                return _editTextBox;
            }
            {
                // Columns that are not editable get a plain transparent label.
                var label = new Label
                {
                    Wrap = WrapMode.None
                };
                label.BackgroundColor = Colors.Transparent;

                return label;
            }
        }
    }
}
