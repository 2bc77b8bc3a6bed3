// Stand-in for the host SDK's platform services (Rhino.UI.Runtime.PlatformServiceProvider,
// IPlatformServices): image conversions to Eto; with no Eto platform drawing here they give null.
using System;

namespace Rhino.UI.Runtime
{
    public interface IPlatformServices
    {
        Eto.Drawing.Image ToEto(System.Drawing.Image image);
        Eto.Drawing.Icon ToEtoIcon(IntPtr hIcon);
    }

    public static class PlatformServiceProvider
    {
        private sealed class Services : IPlatformServices
        {
            public Eto.Drawing.Image ToEto(System.Drawing.Image image) => null;
            public Eto.Drawing.Icon ToEtoIcon(IntPtr hIcon) => null;
        }

        public static IPlatformServices Service { get; } = new Services();
    }
}
