// Stand-in for Grasshopper's Grasshopper.Kernel.Types.GH_Colour: a colour value as Grasshopper passes it around.
using System.Drawing;

namespace Grasshopper.Kernel.Types
{
    public class GH_Colour
    {
        public Color Value { get; set; }
    }
}
