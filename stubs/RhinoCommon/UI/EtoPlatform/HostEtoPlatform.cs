// Stands in for the Eto platform that the host program supplies to Eto.Forms (no Eto platform
// package is served): every Eto handler interface is answered by one generic handler
// (GenericHandler). Nothing is drawn. The host engine registers it before a plug-in loads.
using System;
using System.Linq;

namespace Rhino.UI.EtoPlatform
{
    internal sealed class HostEtoPlatform : Eto.Platform
    {
        public override string ID => "Host";
        public override bool IsDesktop => true;

        private HostEtoPlatform()
        {
            foreach (Type t in typeof(Eto.Widget).Assembly.GetTypes().Where(IsHandlerInterface))
            {
                Type type = t;
                Add(type, () => GenericHandler.Create(type));
            }
        }

        private static bool IsHandlerInterface(Type t) =>
            t.IsInterface && !t.ContainsGenericParameters
            && (t.Name == "IHandler" || typeof(Eto.Widget.IHandler).IsAssignableFrom(t));

        /// <summary>Makes this the Eto platform, once, with the Eto application the host runs
        /// (Dialog.ShowModal adds the dialog to Application.Instance).</summary>
        internal static void Register()
        {
            if (Eto.Platform.Instance == null) Eto.Platform.Initialize(new HostEtoPlatform());
            if (Eto.Forms.Application.Instance == null) new Eto.Forms.Application(Eto.Platform.Instance);
        }
    }
}
