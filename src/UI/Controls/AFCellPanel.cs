using IxlaRia.Kernel.Types.Categories;
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Label = Eto.Forms.Label;
using Panel = Eto.Forms.Panel;

namespace IxlaRia.UI.Controls
{
    /// <summary>
    /// Represents a custom control for displaying and editing cell data in a grid or list.
    /// </summary>
    internal class AFCellPanel : Panel
    {
        /// <summary>
        /// Key of the row in the view model's CurrentCellValue dictionary.
        /// </summary>
        internal Guid RowId { get; set; }
        /// <summary>
        /// Holds the display name, null or DBNull for empty, or the value picked from the
        /// drop-down.
        /// </summary>
        internal object CellValue { get; set; }

        /// <summary>
        /// Gets the view model containing the state for the cell.
        /// </summary>
        internal AFCellViewModel ViewModel { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the cell is editable.
        /// </summary>
        internal bool IsEditable { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AFCellPanel"/> class.
        /// </summary>
        /// <param name="viewModel">The view model containing the state for the cell.</param>
        /// <param name="isEditable">Indicates whether the cell is editable.</param>
        internal AFCellPanel(AFCellViewModel viewModel, bool isEditable)
        {
            ViewModel = viewModel;
            this.IsEditable = isEditable;

            // Subscribe to mouse event handlers if 'editable'
            if(this.IsEditable)
            {
                // The drop-down is built only while the mouse is over an editable cell; otherwise
                // the panel shows a label.
                this.MouseEnter += OnMouseEnter;
                this.MouseLeave += OnMouseLeave;
            }

            // Create the drop-down event handlers
            SelectedValueChangedEventHandler = new System.EventHandler<EventArgs>(OnSelectedValueChanged);
            DropDownClosedEventHandler = new System.EventHandler<EventArgs>(OnDropDownClosed);
            DropDownOpeningEventHandler = new System.EventHandler<EventArgs>(OnDropDownOpening);
        }

        #region Event Handler Methods
        /// <summary>
        /// Event handler for the selected value change in the drop-down.
        /// </summary>
        private System.EventHandler<EventArgs> SelectedValueChangedEventHandler;

        /// <summary>
        /// Event handler for when the drop-down closes.
        /// </summary>
        private System.EventHandler<EventArgs> DropDownClosedEventHandler;

        /// <summary>
        /// Event handler for when the drop-down opens.
        /// </summary>
        private System.EventHandler<EventArgs> DropDownOpeningEventHandler;

        /// <summary>
        /// Handles the event when the drop-down opens.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDropDownOpening(object sender, EventArgs e)
        {
            // This flag stops AFCategoryCell from rebuilding the cell while the list is open.
            ViewModel.IsDropDownOpen = true;
        }

        /// <summary>
        /// Handles the event when the drop-down closes.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDropDownClosed(object sender, EventArgs e)
        {
            ViewModel.IsDropDownOpen = false;
        }

        /// <summary>
        /// Handles the event when the mouse leaves the control area.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">Mouse event arguments.</param>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // Dispose of drop down
            if (this.Children.ElementAt(0) is DropDown dropDown)
            {
                // The handlers are detached before the drop-down is replaced so the discarded
                // control no longer updates the view model.
                dropDown.SelectedValueChanged -= SelectedValueChangedEventHandler;
                dropDown.DropDownClosed -= DropDownClosedEventHandler;
                dropDown.DropDownOpening -= DropDownOpeningEventHandler;

                // Set value of label
                string value = "";

                // Null, DBNull and empty text all show as a blank label.
                if (CellValue != null && CellValue != DBNull.Value && !string.IsNullOrEmpty(CellValue.ToString()))
                {
                    value = CellValue.ToString();
                }

                Label valueLabel = new Label()
                {
                    TextAlignment = TextAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Center,
                    Wrap = WrapMode.None,
                    Text = value,
                };

                // Add padding for alignment
                Padding = new Padding(4, 0, 4, 0);

                this.Content = valueLabel;
            }
        }

        /// <summary>
        /// Handles the event when the mouse enters the control area.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">Mouse event arguments.</param>
        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Initialize list of strings with empty string
            var categoryName = new List<string> { "" };

            // Get category of the attribute
            AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(ViewModel.Attribute.CategoryId);

            // Add category elements
            categoryName.AddRange(category.Elements.Select(g => g.Value.Name));

            // Tag is set to false on this drop-down.
            DropDown dropDown = new DropDown()
            {
                BackgroundColor = Color.FromArgb(245, 245, 245, 200),
                Tag = false,
            };

            // Set up the drop-down list items
            dropDown.DataStore = categoryName;

            // Empty cell values are stored as null
            object newValue = null;

            // Select value from cell
            if (CellValue != null && CellValue != DBNull.Value && !string.IsNullOrEmpty(CellValue.ToString()))
            {
                string value = CellValue.ToString();
                // This selection is made before the handlers are attached, so setting the initial
                // value does not record an edit.
                dropDown.SelectedValue = value;
                newValue = value;
            }

            dropDown.ShowBorder = true;


            // Subscribe to the drop-down event handlers
            dropDown.SelectedValueChanged += SelectedValueChangedEventHandler;
            dropDown.DropDownClosed += DropDownClosedEventHandler;
            dropDown.DropDownOpening += DropDownOpeningEventHandler;

            // An empty value is normalised to null at this point.
            CellValue = newValue;

            // Remove padding for the drop-down
            this.Padding = new Padding(0);

            this.Content = dropDown;
        }

        /// <summary>
        /// Handles the event when the selected value changes.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnSelectedValueChanged(object sender, EventArgs e)
        {
            if (sender is DropDown drop)
            {
                // SelectedValue can be null, so the ToString calls below then throw.
                CellValue = drop.SelectedValue;
                // Only when an entry for this attribute already exists is the new value pushed to
                // the attribute through the command; the other branches only record it.
                if(ViewModel.CurrentCellValue.ContainsKey(this.RowId) && ViewModel.CurrentCellValue[this.RowId].ContainsKey(ViewModel.Attribute.Name))
                {
                    ViewModel.CurrentCellValue[this.RowId][ViewModel.Attribute.Name] = this.CellValue.ToString();
                    // NewValues holds just this single row's change for the update command.
                    ViewModel.NewValues = new Dictionary<Guid, object>() { { this.RowId, this.CellValue } };
                    ViewModel.IsDropDownOpen = false;

                    // Set value of attribute 
                    ViewModel.AttributeUpdateValueCommand.Execute();
                }
                else if (ViewModel.CurrentCellValue.ContainsKey(this.RowId))
                {
                    ViewModel.CurrentCellValue[this.RowId] = new Dictionary<string, string>() { { ViewModel.Attribute.Name, CellValue.ToString() } };
                    ViewModel.IsDropDownOpen = false;
                }
                else
                {
                    ViewModel.CurrentCellValue.Add(this.RowId, new Dictionary<string, string>() { { ViewModel.Attribute.Name, CellValue.ToString() } });
                    ViewModel.IsDropDownOpen = false;
                }
            }
        }
        #endregion
    }
}
