using System;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Records;

namespace IxlaRia.Kernel.Events
{
    /// <summary>
    /// Create a custom overload for the AFRecord Event
    /// </summary>
    public class AFRecordEventArgs : EventArgs
    {
        public AFRecordEventType Type { get; set; }
        public AFRecord Record { get; set; }
    }
}
