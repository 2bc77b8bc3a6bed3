/*
 * Shows a property type in a single left-aligned label as its name followed by its base type in
 * square brackets.
 */
using IxlaRia.Kernel.Types.Categories;
using Eto.Drawing;
using Eto.Forms;

namespace IxlaRia.UI.Controls
{
    internal class AFPropertyTypeCell : CustomCell
    {
        internal AFPropertyTypeCell()
        {

        }

        protected override void OnConfigureCell(CellEventArgs args, Control control)
        {
	        if (control is Label label
	            && args.Item is TreeGridItem treeGridItem)
	        {
		        // Reads this cell's value from the item's Values by column index; anything that is
		        // not an AFPropertyType leaves the label text unchanged. For example, name Length
		        // with base type Double shows as "Length [Double]".
		        if (((object[])treeGridItem.Values)[args.Column] is AFPropertyType propertyType)
		        {
			        label.Text = $"{propertyType.Name} [{propertyType.BaseType}]";
		        }
	        }
	        else
	        {
		        base.OnConfigureCell(args, control);
	        }
        }

        protected override Control OnCreateCell(CellEventArgs args)
        {
	        return new Label { Height = 18, TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
        }
    }
}
