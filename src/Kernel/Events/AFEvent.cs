/*
 * Delegate types for kernel events, each taking a sender and its own args type; DataEventHandler
 * carries the AFTransactionEventArgs that APIEventArgs converts.
 */
using System;


namespace IxlaRia.Kernel.Events
{
    public static class AFEvent
    {
        public delegate void RecordEventHandler(object sender, AFRecordEventArgs e);

        public delegate void HostEventHandler(object sender, AFHostEventArgs e);

        public delegate void DataEventHandler(object sender, AFTransactionEventArgs e);

        public delegate void RhinoObjectSelectionEventHandler(object sender, AFSelectionEventArgs e);

        public delegate void RhinoEscapeKeyEventHandler(object sender, EventArgs e);
    }
}
