// Stand-in for the host SDK's plug-in base class (Rhino.PlugIns.PlugIn) with LoadReturnCode and
// PlugInLoadTime. The host engine creates the plug-in, calls OnLoad, and calls WriteDocument /
// ReadDocument when a document is saved or opened.
using System.Collections.Generic;

namespace Rhino.PlugIns
{
    public enum LoadReturnCode
    {
        Success = 0,
        ErrorShowDialog = 1,
        ErrorNoDialog = 2,
    }

    public enum PlugInLoadTime
    {
        Disabled = 0,
        AtStartup = 1,
        WhenNeeded = 2,
    }

    public abstract class PlugIn
    {
        public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

        protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

        protected virtual void DocumentPropertiesDialogPages(RhinoDoc doc, List<Rhino.UI.OptionsDialogPage> pages) { }
        protected virtual void OptionsDialogPages(List<Rhino.UI.OptionsDialogPage> pages) { }
        protected virtual void ObjectPropertiesPages(Rhino.UI.ObjectPropertiesPageCollection collection) { }

        protected virtual bool ShouldCallWriteDocument(Rhino.FileIO.FileWriteOptions options) => false;
        protected virtual void WriteDocument(RhinoDoc doc, Rhino.FileIO.BinaryArchiveWriter archive, Rhino.FileIO.FileWriteOptions options) { }
        protected virtual void ReadDocument(RhinoDoc doc, Rhino.FileIO.BinaryArchiveReader archive, Rhino.FileIO.FileReadOptions options) { }

        // Entry points for the host engine.
        internal LoadReturnCode CallOnLoad(ref string errorMessage) => OnLoad(ref errorMessage);
        internal bool CallShouldWrite(Rhino.FileIO.FileWriteOptions options) => ShouldCallWriteDocument(options);
        internal void CallWrite(RhinoDoc doc, Rhino.FileIO.BinaryArchiveWriter archive, Rhino.FileIO.FileWriteOptions options) => WriteDocument(doc, archive, options);
        internal void CallRead(RhinoDoc doc, Rhino.FileIO.BinaryArchiveReader archive, Rhino.FileIO.FileReadOptions options) => ReadDocument(doc, archive, options);
    }
}
