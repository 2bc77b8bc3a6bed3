/*
 * Record event kinds; ObjectCopied is zero and therefore the default value.
 */
namespace IxlaRia.Kernel.Events
{
    public enum AFRecordEventType
    {
        ObjectCopied,
        TreeCopy
    }
}
