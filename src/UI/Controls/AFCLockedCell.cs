using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Eto.Wpf.Forms.Controls;
using Rhino.UI.Runtime;
using System;

namespace IxlaRia.UI.Controls
{
    /// <summary>
    /// Represents a custom cell for locking behaviour, typically used in a grid or list.
    /// </summary>
    internal class AFCLockedCell : CustomCell
    {
        /// <summary>
        /// Gets the view model containing the state for the cell.
        /// </summary>
        public AFCategoryViewModel ViewModel { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AFCLockedCell"/> class.
        /// </summary>
        /// <param name="viewModel">The view model containing the state for the cell.</param>
        internal AFCLockedCell(AFCategoryViewModel viewModel)
        {
            ViewModel = viewModel;
            // The style is registered globally each time a cell is constructed; it is keyed by
            // name and not bound to this cell.
            UpdateStyle();
        }

        /// <summary>
        /// Configures an existing cell. This occurs when the grid is scrolled or a data item is updated.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        /// <param name="control">The control to configure.</param>
        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            if (control is ImageView imgView && args.Item is TreeGridItem treeItem)
            {
                // Don't display for layer row
                if (treeItem.Values[args.Column] is Tuple<Kernel.Types.Colour.AFColour, bool> tupleValue)
                {
                    // An unlocked row clears the image view, so a reused view does not keep an
                    // earlier row's lock.
                    if (tupleValue.Item2)
                    {
                        // The WPF resource bitmap is converted to an Eto image through Rhino's
                        // platform service.
                        imgView.Image = (Image)PlatformServiceProvider.Service.ToEto(global::IxlaRia.Properties.Resources.locked.ToBitmap());
                        // The background is the row's colour, so the lock icon sits on the same
                        // swatch colour.
                        imgView.BackgroundColor = (Color)tupleValue.Item1;
                    }
                    else
                    {
                        imgView.Image = null;
                        imgView.BackgroundColor = Colors.Transparent;
                    }
                }
            }
            else
            {
                base.OnConfigureCell(args, control);
            }
        }

        /// <summary>
        /// Creates a new cell control.
        /// </summary>
        /// <param name="args">Event arguments for the cell creation.</param>
        /// <returns>The newly created control.</returns>
        protected override Control OnCreateCell(CellEventArgs args)
        {
            // Every row gets an image view; whether it shows a lock is decided only when the cell
            // is configured.
            return new Eto.Forms.ImageView()
            {
                Height = 20,
                Width = 20,
            };
        }

        /// <summary>
        /// Registers the style used by locked buttons.
        /// </summary>
        private void UpdateStyle()
        {
            System.Windows.Media.Brush borderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
            // This removes the border of buttons that use the "lockedButtonStyle" style: a
            // transparent brush with zero thickness.
            Eto.Style.Add<ButtonHandler>("lockedButtonStyle", handler => handler.Control.BorderBrush = borderBrush);
            Eto.Style.Add<ButtonHandler>("lockedButtonStyle", handler => handler.Control.BorderThickness = new System.Windows.Thickness(0));
        }
    }
}
