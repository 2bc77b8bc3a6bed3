/*
 * Shows a row's date-time value as a right-aligned label that becomes a DateTimePicker while the
 * mouse is over it. Each editable cell is a Panel whose Tag is a tuple of the row's Guid and its
 * current value; the Guid is read from the column whose header equals the translated ID string.
 * Entering swaps in the picker, and ValueChanged marks it changed through its Tag. Leaving sends a
 * changed value through the view model's AttributeUpdateValueCommand and swaps back to a label.
 * Enter and Escape in the picker send the stored value or null at once, and OnConfigureCell
 * rebuilds the label when rows are drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Eto.Forms;
using Eto.Drawing;

using IxlaRia.Lang.Enum;
using IxlaRia.UI.ViewModels;

namespace IxlaRia.UI.Controls
{
    internal class AFDateTimeCell : CustomCell
    {
        #region public members

        public AFCellViewModel ViewModel { get; private set; }

        #endregion

        #region private members

        /// <summary>
        /// Translated ID header, looked up once by the constructor and used to find the row's Guid
        /// column.
        /// </summary>
        private string IdString;

        #endregion

        #region constructors

        internal AFDateTimeCell()
        {
            ViewModel = new AFCellViewModel();
            IdString = IxlaRia.GetTranslationString(AF_Lang_Constant.ID);
        }

        #endregion

        #region event callbacks

        private void OnPanelMouseLeave(object sender, MouseEventArgs e)
        {
            // Runs only while a panel holds a picker, since the picker must be the first child and
            // carry a bool in its Tag.
            if (sender is Panel panel
                && panel.Tag is Tuple<Guid, object> tag
                && panel.Children.ElementAt(0) is DateTimePicker dateTimePicker
                && (dateTimePicker.Tag is bool valueChanged))
            {

                DateTime? val = null;

                if(tag.Item2 != null)
                {
                    // OnPanelMouseEnter left either a DateTime or null in this slot of the Tag.
                    val = Convert.ToDateTime(tag.Item2);
                }

                if(valueChanged)
                {
                    // Sends only when the picker was changed and either no value was stored or the
                    // stored value differs, so equal values send nothing.
                    if(!val.HasValue || val != dateTimePicker.Value)
                    {
                        ViewModel.NewValues = new Dictionary<Guid, object> { { tag.Item1, dateTimePicker.Value } };
                        ViewModel.AttributeUpdateValueCommand.Execute();
                    }

                    // The picker's value becomes the stored value even when nothing was sent.
                    val = dateTimePicker.Value;
                }

                var label = new Label
                {
                    TextAlignment = TextAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Center,
                    Wrap = WrapMode.None,
                };

                if (val.HasValue)
                {
                    // Formatted by DateTime.ToString in the current culture, and a null value
                    // leaves the label blank.
                    label.Text = val.ToString();
                }

                panel.Padding = new Padding(4, 0, 4, 0);
                // The updated Tag lets the next mouse enter and OnConfigureCell show the value
                // just chosen.
                panel.Tag = new Tuple<Guid, object>(tag.Item1, val);
                panel.Content = label;
            }
        }

        private void OnPanelMouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Panel panel && panel.Tag is Tuple<Guid, object> tag)
            {
                // The picker's Tag starts as false; OnValueChanged sets it to true and
                // OnPanelMouseLeave reads it to decide whether to send.
                var editDateTime = new DateTimePicker
                {
                    BackgroundColor = Color.FromArgb(245, 245, 245, 200),
                    Tag = false,
                    Mode = DateTimePickerMode.DateTime,
                    ShowBorder = true,
                };
                editDateTime.ValueChanged += OnValueChanged;
                editDateTime.KeyUp += OnKeyUp;

                object obj = null;
                // Null, DBNull and empty text leave the picker at its default value and store null
                // in the Tag.
                if (tag.Item2 != null && tag.Item2 != DBNull.Value && !string.IsNullOrEmpty(tag.Item2.ToString()))
                {

                    var val = Convert.ToDateTime(tag.Item2);
                    editDateTime.Value = val;
                    obj = val;
                }

                // The stored value is normalised to a DateTime or null before the picker is shown.
                panel.Tag = new Tuple<Guid, object>(tag.Item1, obj);
                panel.Padding = new Padding(0);
                panel.Content = editDateTime;
            }
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            if (sender is DateTimePicker dateTimePicker)
            {
                // Any change of value marks the picker as changed, whatever caused it.
                dateTimePicker.Tag = true;
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (sender is DateTimePicker dateTimePicker
                && dateTimePicker.Parent is Panel panel
                && panel.Tag is Tuple<Guid, object> tuple)
            {
                switch (e.Key)
                {
                    case Keys.Enter:
                        // Enter sends the value held in the panel Tag, which is the value stored
                        // when the picker was shown, not the picker's current value.
                        ViewModel.NewValues = new Dictionary<Guid, object> { { tuple.Item1, tuple.Item2 } };
                        ViewModel.AttributeUpdateValueCommand.Execute();
                        panel.Tag = tuple;
                        break;

                    case Keys.Escape:
                        // Escape sends null and stores it, and it resets the changed flag so
                        // leaving the panel afterwards sends nothing.
                        ViewModel.NewValues = new Dictionary<Guid, object> { { tuple.Item1, null } };
                        ViewModel.AttributeUpdateValueCommand.Execute();
                        panel.Tag = new Tuple<Guid, object>(tuple.Item1, null);
                        dateTimePicker.Tag = false;
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// Runs only outside editing. It rebuilds the label and the panel Tag from the panel Tag on
        /// the same row, or from the row's value on another row; DBNull or empty text gives a
        /// blank label and stores null.
        /// </summary>
        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            if (!args.IsEditing)
            {
                if (args.Item is TreeGridItem item && item.Values[args.Column] is object obj)
                {
                    if (control is Panel panel && panel.Tag is Tuple<Guid, object> tag)
                    {
                        var label = new Label
                        {
                            TextAlignment = TextAlignment.Right,
                            VerticalAlignment = VerticalAlignment.Center,
                            Wrap = WrapMode.None,
                        };

                        var rowId = tag.Item1;
                        if (item.Tag is string[] header)
                        {
                            // Rows with header names in Tag take their Guid from the ID column;
                            // other rows keep the Guid already in the panel Tag.
                            rowId = Guid.Parse(item.Values[Array.IndexOf(header, IdString)].ToString());
                        }

                        // The panel Tag keeps this row's last edit; a panel reused for another
                        // row takes that row's value.
                        var value = rowId == tag.Item1 ? tag.Item2 : obj;
                        DateTime? val = null;

                        if (value != null && value != DBNull.Value && !string.IsNullOrEmpty(value.ToString()))
                        {
                            var dateTime = Convert.ToDateTime(value);
                            val = dateTime;
                            label.Text = dateTime.ToString();
                        }

                        panel.Tag = new Tuple<Guid, object>(rowId, val);
                        panel.Content = label;
                    }
                    else if (control is Label label)
                    {
                        // Read-only cells show the value's text and keep the same text in the
                        // label's Tag.
                        label.Tag = obj.ToString();
                        label.Text = obj.ToString();
                    }
                }
                else
                {
                    // Rows with a null value, and items that are not tree rows, keep the base
                    // configuration.
                    base.OnConfigureCell(args, control);
                }
            }
        }

        protected override Control OnCreateCell(CellEventArgs args)
        {
            if (args.Item is TreeGridItem item)
            {
                // Editable cells need header names in the row's Tag, and the ID column must hold
                // Guid text, since Guid.Parse below throws otherwise.
                if (args.GridColumn.Editable
                    && item.Tag is string[] header)
                {
                    var id = IxlaRia.GetTranslationString(AF_Lang_Constant.ID);
                    var index = Array.IndexOf(header, id);

                    object obj = item.GetValue(args.Column);
                    DateTime? val = null;
                    // DBNull, null and empty text become null. Any other value goes through
                    // Convert.ToDateTime.
                    if (obj != null && obj != DBNull.Value && !string.IsNullOrEmpty(obj.ToString()))
                    {
                        val = Convert.ToDateTime(obj);
                    }

                    // The panel starts without content, and OnConfigureCell adds the label.
                    var panel = new Panel { Padding = new Padding(4, 0, 4, 0), BackgroundColor = Colors.Transparent };
                    panel.Tag = new Tuple<Guid, object>(Guid.Parse((item.Values[index]).ToString()), val);
                    panel.MouseEnter += OnPanelMouseEnter;
                    panel.MouseLeave += OnPanelMouseLeave;

                    return panel;
                }

                else
                {
                    // Read-only columns, and editable rows without header names, get a
                    // right-aligned label.
                    return new Label
                    {
                        TextAlignment = TextAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Center,
                        Wrap = WrapMode.None,
                    };
                }
            }
            else
            {
                return base.OnCreateCell(args);
            }
        }
    }
}
