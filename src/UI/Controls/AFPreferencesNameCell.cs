/*
 * Grid cell that shows the Name of the preference object held in column 1 of each row, using a
 * label that does not wrap.
 */
using IxlaRia.Kernel.Types.Preferences;
using Eto.Forms;

namespace IxlaRia.UI.Controls
{
    internal class AFPreferencesNameCell : CustomCell
    {
        internal AFPreferencesNameCell() : base() { }

        protected override Control OnCreateCell(CellEventArgs args) { return new Label { Wrap = WrapMode.None }; }

        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
            // Only a label bound to an item whose column 1 holds an AFPreference gets new text; in
            // every other case the label keeps its previous text.
            if (control is Label just && 
                args.Item is GridItem item &&
                item.GetValue(1) is AFPreference preference)
            {
                just.Text = preference.Name;
            }
            base.OnConfigureCell(args, control);
        }
    }
}
