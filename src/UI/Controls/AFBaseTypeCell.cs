/*
 * Shows a tree grid cell as a fixed-height, left-aligned label whose text is the ToString of an
 * AFPropertyBaseType value. Other values leave the label text untouched. Non-label controls and
 * non-TreeGridItem rows go to the base cell.
 */
using IxlaRia.Kernel;
using IxlaRia.Kernel.Types.Categories;
using Eto.Drawing;
using Eto.Forms;

namespace IxlaRia.UI.Controls
{
  internal class AFBaseTypeCell: CustomCell
  {
    internal AFBaseTypeCell()
    {

    }

    protected override void OnConfigureCell(CellEventArgs args, Control control)
    {
      if (control is Label label && args.Item is TreeGridItem item)
      {
        var value = item.Values[args.Column];
        if (value is AFPropertyBaseType valueAFBaseType)
        {
          label.Text = valueAFBaseType.ToString();
        }
      }
      else
      {
        base.OnConfigureCell(args, control);
      }
    }

    protected override Control OnCreateCell(CellEventArgs args)
    {
      var cell = new Label();
      cell.Height = 18;
      cell.TextAlignment = TextAlignment.Left;
      cell.VerticalAlignment = VerticalAlignment.Center;
      return cell;
    }
  }
}
