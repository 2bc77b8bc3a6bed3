using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Collections.Generic;

namespace IxlaRia.UI.Controls
{
    /// <summary>
    /// Represents a custom text box control for displaying and editing cell data in a grid or list.
    /// </summary>
    internal class AFCellTextBox : TextBox
    {
        internal Guid RowId { get; set; }
        internal object CellValue { get; set; }

        /// <summary>
        /// Gets the view model containing the state for the cell.
        /// </summary>
        internal AFCellViewModel ViewModel { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AFCellTextBox"/> class.
        /// </summary>
        /// <param name="viewModel">The view model containing the state for the cell.</param>
        internal AFCellTextBox(AFCellViewModel viewModel)
        {
            ViewModel = viewModel;

            // The text is centred vertically through the underlying WPF box, because that is only
            // reachable when the platform is WPF.
            if(this.ControlObject is System.Windows.Controls.TextBox textBox)
            {
                textBox.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            }
        }

        /// <summary>
        /// Attach necessary event handlers to the text box.
        /// </summary>
        internal void AttachEvents()
        {
            // Attach and Detach must be called in pairs, otherwise OnTextChanged runs more than
            // once per edit.
            this.TextChanged += OnTextChanged;
        }

        /// <summary>
        /// Detach event handlers from the text box.
        /// </summary>
        internal void DetachEvents()
        {
            this.TextChanged -= OnTextChanged;
        }

        /// <summary>
        /// Raises the <see cref="Control.GotFocus"/> event.
        /// </summary>
        /// <remarks>
        /// This virtual method allows derived classes to add custom behavior when the control receives focus,
        /// in addition to raising the GotFocus event.
        /// </remarks>
        protected override void OnGotFocus(EventArgs e)
        {
            // The border and white background appear only while editing, and the cell looks plain
            // again when focus is lost.
            ShowBorder = true;
            BackgroundColor = Colors.White;
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Raises the <see cref="Control.LostFocus"/> event.
        /// </summary>
        /// <remarks>
        /// This virtual method allows derived classes to add custom behavior when the control loses focus,
        /// in addition to raising the LostFocus event.
        /// </remarks>
        protected override void OnLostFocus(EventArgs e)
        {
            ShowBorder = false;
            BackgroundColor = Colors.Transparent;
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Handles the event when the text in the text box changes.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">Event arguments.</param>
        private void OnTextChanged(object sender, EventArgs e)
        {
            // Reset text colour 
            TextColor = Colors.Black;

            // Numerical values only
            switch (ViewModel.Attribute.AttributeType)
            {
                case AFAttributeType.Double:
                    // This uses the current culture, so "1,5" passes where the comma is the
                    // decimal separator. Empty text fails and turns red.
                    if (double.TryParse(this.Text, out _))
                    {
                        TextColor = Colors.Black;
                    }
                    else
                    {
                        TextColor = Colors.Red;
                    }
                    break;
                case AFAttributeType.Float:
                    if (float.TryParse(this.Text, out _))
                    {
                        TextColor = Colors.Black;
                    }
                    else
                    {
                        TextColor = Colors.Red;
                    }
                    break;
                case AFAttributeType.Integer:
                    // A number with a decimal point, or one outside the Int32 range, fails here.
                    if (int.TryParse(this.Text, out _))
                    {
                        TextColor = Colors.Black;
                    }
                    else
                    {
                        TextColor = Colors.Red;
                    }
                    break;
                case AFAttributeType.ObjectProperty:
                    AFObjectPropertyType objectPropertyType = ViewModel.Attribute.ObjectProperty.ObjectPropertyType;
                    switch (objectPropertyType)
                    {
                        // Only geometric object properties are checked as numbers; other object
                        // property types accept any text.
                        case AFObjectPropertyType.XValue:
                        case AFObjectPropertyType.YValue:
                        case AFObjectPropertyType.ZValue:
                        case AFObjectPropertyType.Length:
                        case AFObjectPropertyType.Width:
                        case AFObjectPropertyType.Height:
                            if (double.TryParse(this.Text, out _))
                            {
                                TextColor = Colors.Black;
                            }
                            else
                            {
                                TextColor = Colors.Red;
                            }
                            break;
                    }
                    break;
            }

            // Store current value
            if (ViewModel.CurrentCellValue.ContainsKey(this.RowId) && ViewModel.CurrentCellValue[this.RowId].ContainsKey(ViewModel.Attribute.Name))
            {
                ViewModel.CurrentCellValue[this.RowId][ViewModel.Attribute.Name] = this.Text;
            }
            else if (ViewModel.CurrentCellValue.ContainsKey(this.RowId))
            {
                // The row's dictionary is replaced, which drops values stored for its other
                // attributes.
                ViewModel.CurrentCellValue[this.RowId] = new Dictionary<string, string>() { { ViewModel.Attribute.Name, this.Text } };
            }
            else
            {
                ViewModel.CurrentCellValue.Add(this.RowId, new Dictionary<string, string>() { { ViewModel.Attribute.Name, this.Text } });
            }
        }
    }
}
