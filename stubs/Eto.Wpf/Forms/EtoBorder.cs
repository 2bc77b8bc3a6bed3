// Compile-only stand-in for Eto's WPF platform type Eto.Wpf.Forms.EtoBorder: the WPF Border that backs an
// Eto control (src/ reads its Child, a ScrollViewer, for a Scrollable). Nothing creates it here: no WPF
// platform runs on these machines.
namespace Eto.Wpf.Forms
{
    public class EtoBorder : System.Windows.Controls.Border
    {
    }
}
