/*
 * Record contract exposing a read-only Id and an event typed AFEvent.RecordEventHandler.
 */
using IxlaRia.Kernel.Events;
using System;

namespace IxlaRia.Kernel.Types.Records
{
    public interface IAFRecord
    {
        Guid Id { get; }
        event AFEvent.RecordEventHandler OnIxlaRiaRecordEvent;
    }
}
