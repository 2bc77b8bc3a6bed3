using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Lang.Enum;
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using System;

namespace IxlaRia.UI.Controls
{
    /// <summary>
    /// Represents a custom cell in a grid or list, with logic for editing and displaying category-related data.
    /// </summary>
    internal class AFCategoryCell : CustomCell
    {
        /// <summary>
        /// Gets the view model containing the state for the cell.
        /// </summary>
        internal AFCellViewModel ViewModel { get; private set; }

        /// <summary>
        /// Translated header text of the identifier column; its position in the row tags locates
        /// the row's id value.
        /// </summary>
        private string IdString;

        /// <summary>
        /// Initializes a new instance of the <see cref="AFCategoryCell"/> class.
        /// </summary>
        internal AFCategoryCell()
        {
            ViewModel = new AFCellViewModel();
            IdString = IxlaRia.GetTranslationString(AF_Lang_Constant.ID);
        }

        /// <summary>
        /// Configures an existing cell. This occurs when grid is scrolled or a data item is updated.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        /// <param name="control">The control to configure.</param>
        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            // While a drop-down is open the cell is left untouched, so a scroll or item update
            // cannot replace the drop-down the user is picking from.
            if (!ViewModel.IsDropDownOpen)
            {
                TreeGridItem item = args.Item as TreeGridItem;
                if (item != null && item.Tag is string[] tags)
                {
                    string newValue = "";
                    
                    // Set cell value
                    if (item.GetValue(args.Column) is string oldValue)
                    {
                        // Stored values have the form "categoryId_elementId_elementName". A plain
                        // name with no underscore is shown as is, the part from the third field on
                        // is the display name, and a value with exactly two fields shows as empty.
                        string[] firstSplitOldValue = oldValue.Split('_');
                        if (firstSplitOldValue.Length == 1)
                        {
                            newValue = firstSplitOldValue[0];
                        }
                        else if (firstSplitOldValue.Length >= 3)
                        {
                            // Underscores inside the element name are kept when the parts are
                            // joined, so "c_e_my_name" shows as "my_name".
                            for (int i = 2; i < firstSplitOldValue.Length; i++)
                            {
                                newValue += (i > 2 ? "_" : "") + firstSplitOldValue[i];
                            }
                        }
                    }

                    if (control is AFCellPanel panel)
                    {
                        int idIndex = Array.IndexOf(tags, IdString);
                        // Throws if the row has no id column or its value is not a Guid, because
                        // IndexOf then returns -1 or Parse fails.
                        Guid rowId = Guid.Parse(item.GetValue(idIndex).ToString());
                        if (!rowId.Equals(panel.RowId))
                        {
                            // A panel reused for another row takes that row's stored value.
                            panel.RowId = rowId;
                            panel.CellValue = newValue;
                        }
                        // The panel holds the most recent pick, so when it differs from the stored
                        // value the row is rewritten to match the drop-down choice. A pick that
                        // names no element of the category leaves the stored value as it is.
                        else if (panel.CellValue != null && !newValue.Equals(panel.CellValue.ToString())
                            && (string.IsNullOrEmpty(panel.CellValue.ToString()) || IxlaRia.IxlaRiaDoc.GetCategory(ViewModel.Attribute.CategoryId).ContainsElement(panel.CellValue.ToString())))
                        {
                            newValue = panel.CellValue.ToString();
                            object value;
                            if (string.IsNullOrEmpty(newValue))
                            {
                                // An empty pick clears the cell with DBNull rather than an empty
                                // string.
                                value = DBNull.Value;
                            }
                            else
                            {
                                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(ViewModel.Attribute.CategoryId);
                                // The condition above has made sure the element exists.
                                category.TryGetElement(newValue, out AFElement element);
                                // The value is rebuilt in the same three-part form that the split
                                // above reads back.
                                value = $"{category.Id}_{element.Id}_{element.Name}";
                            }
                            item.SetValue(args.Column, value);
                        }
                        
                        Label valueLabel = new Label()
                        {
                            TextAlignment = TextAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Center,
                            Wrap = WrapMode.None,
                            Text = newValue,
                        };

                        // The view model keeps one value per row id and attribute name; the entry
                        // is added, or replaced, so it matches what is shown.
                        if (ViewModel.CurrentCellValue.ContainsKey(rowId) && ViewModel.CurrentCellValue[rowId].ContainsKey(ViewModel.Attribute.Name))
                        {
                            ViewModel.CurrentCellValue[rowId][ViewModel.Attribute.Name] = newValue;
                        }
                        else if (ViewModel.CurrentCellValue.ContainsKey(rowId))
                        {
                            // The row's existing dictionary is replaced here, so any values for
                            // other attributes of that row are discarded.
                            ViewModel.CurrentCellValue[rowId] = new System.Collections.Generic.Dictionary<string, string>() { { ViewModel.Attribute.Name, newValue } };
                        }
                        else
                        {
                            ViewModel.CurrentCellValue.Add(rowId, new System.Collections.Generic.Dictionary<string, string>() { { ViewModel.Attribute.Name, newValue } });
                        }

                        // The label replaces any drop-down still in the panel, so a reused cell
                        // shows text until the mouse enters again.
                        panel.Content = valueLabel;
                    }
                    else if (control is Label label)
                    {
                        label.Text = newValue;
                    }
                }
                else
                {
                    base.OnConfigureCell(args, control);
                }
            }
        }

        /// <summary>
        /// Creates a new cell control.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        /// <returns>The newly created control.</returns>
        protected override Control OnCreateCell(CellEventArgs args)
        {
            // Only editable columns on tagged tree rows get the drop-down panel; every other cell
            // is a plain label.
            if (args.GridColumn.Editable && args.Item is TreeGridItem item && item.Tag is string[] tags)
            {
                int idIndex = Array.IndexOf(tags, IdString);
                object value = item.GetValue(args.Column);
                string cellValue = "";

                if (value is string categoryName)
                {
                    // This uses the same decoding as OnConfigureCell, so the panel starts with the
                    // display name and not the stored three-part value.
                    string[] splitOldValue = categoryName.Split('_');
                    if (splitOldValue.Length == 1)
                    {
                        cellValue = splitOldValue[0];
                    }
                    else if (splitOldValue.Length >= 3)
                    {
                        for (int i = 2; i < splitOldValue.Length; i++)
                        {
                            cellValue += (i > 2 ? "_" : "") + splitOldValue[i];
                        }
                    }
                }

                return new AFCellPanel(ViewModel, args.GridColumn.Editable)
                {
                    Padding = new Padding(4, 0, 4, 0),
                    BackgroundColor = Colors.Transparent,
                    RowId = Guid.Parse(item.Values[idIndex].ToString()),
                    CellValue = cellValue,
                };

            }

            // The label is left without text here; its text is set when the cell is configured.
            Label readOnlyLabel = new Label()
            {
                Wrap = WrapMode.None,
                BackgroundColor = Colors.Transparent,
            };
            return readOnlyLabel;
        }
    }
}
