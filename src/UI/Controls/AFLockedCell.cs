using IxlaRia.Kernel.Types.Colour;
using IxlaRia.UI.ViewModels;
using Eto.Drawing;
using Eto.Forms;
using Eto.Wpf.Forms.Controls;
using IxlaRia.Properties;
using Rhino.UI.Runtime;
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Point = Eto.Drawing.Point;
using Rect = Eto.Drawing.Rectangle;
using Size = Eto.Drawing.Size;

namespace IxlaRia.UI.Controls
{
    /// <summary>
    /// Grid cell that draws a lock icon over the entry's own colour when the row value marks it as
    /// locked.
    /// </summary>
    internal class AFLockedCell : CustomCell
    {
        public AFCategoryViewModel ViewModel { get; private set; }
        internal AFLockedCell(AFCategoryViewModel viewModel)
        {
            // constructor

            ViewModel = viewModel;

            // Edit events are subscribed here so the cell reacts to selection and commit without
            // the grid wiring them.
            CommitEdit += OnCommitEdit;
            CancelEdit += OnCancelEdit;
            BeginEdit += OnBeginEdit;

            UpdateStyle();
        }

        private void OnBeginEdit(object sender, CellEventArgs e)
        {
            if (e.IsSelected && e.Item is GridItem item)
            {
            }
        }

        private void OnCommitEdit(object sender, CellEventArgs e)
        {
        }

        private void OnCancelEdit(object sender, CellEventArgs e)
        {
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Only ImageView controls are configured here; any other control is passed to the base so
        /// reused cells keep their normal behaviour.
        /// </summary>
        protected override void OnConfigureCell(CellEventArgs args, Eto.Forms.Control control)
        {
            // This overridden method is a hack to be able to deal with the bug that occurs when
            // 1. Select a colour cell, so that it goes from edit mode and back to normal mode.
            // 2. Click anywhere on blank space within the same grid.
            // Or 1. Or select a row in another category grid.

            // When this happens, at some point the cells created in CreateCell gets re-used and the OnConfigureCell(...)
            // method is called. The effect is that a colour swatch turns in to a text entry cell.

            // So to counteract this bug, implement the OnConfigureCell method, test for the type of control.

            if (control is ImageView iv && args.Item is TreeGridItem item)
            {
                // The row's Values array must hold a Tuple of colour and lock flag at this column;
                // any other type yields null and the cell is left untouched.
                var t = ((object[])item.Values)[args.Column] as Tuple<AFColour, bool>;

                if (t != null)
                {
                        // Item2 is the lock flag; unlocked entries get no icon and keep whatever
                        // image the reused control last showed.
                        if (t.Item2)
                        {
                            iv.Image = (Image)PlatformServiceProvider.Service.ToEtoIcon(global::IxlaRia.Properties.Resources.locked.Handle);
                            iv.BackgroundColor = t.Item1;

                        }
                }
            }
            else
            {
                base.OnConfigureCell(args, control);
            }
        }

        protected override Eto.Forms.Control OnCreateCell(CellEventArgs args)
        {
            // Every cell is created as a fixed 20 by 20 image view, which is why OnConfigureCell
            // only has to handle ImageView.
            return new ImageView { Height = 20, Width = 20 };
        }

        private void UpdateStyle()
        {

            var borderBrush = new SolidColorBrush(System.Windows.Media.Colors.Transparent);
            // Both setters share one style name, so buttons using that style get a transparent,
            // zero-width border.
            Eto.Style.Add<ButtonHandler>("lockedButtonStyle", h => h.Control.BorderBrush = borderBrush);
            Eto.Style.Add<ButtonHandler>("lockedButtonStyle", h => h.Control.BorderThickness = new System.Windows.Thickness(0));

        }
    }
}
