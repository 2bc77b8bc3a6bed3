/*
 * Internal event payload filled through its setters by the code that raises it; every member is
 * read-write and the class sets nothing itself.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace IxlaRia.API.Events
{
    internal class APIInternalEventArgs : EventArgs
    {
        internal Guid ClientId { get; set; }
        internal string Name { get; set; }
        internal bool IsVirtual { get; set; }
        internal bool IsLocked { get; set; }
        internal Guid Id { get; set; }
        internal DataTable DataSetDataTable { get; set; }
        internal APIDataSetSettings DataSetSettings { get; set; }
        internal APIEventType EventType { get; set; }
        internal List<APIAttribute> Attributes { get; set; }
        internal APIColour APIClientColour { get; set; }
        internal APIColour Colour { get; set; }
        /// <summary>
        /// Parameterless, so unset members keep their defaults, such as null for the table and the
        /// list, Guid.Empty, false and APIEventType.None.
        /// </summary>
        public APIInternalEventArgs() { }
    }
}
