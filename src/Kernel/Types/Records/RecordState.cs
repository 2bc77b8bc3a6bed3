/*
 * Internal record state markers; Add is zero and therefore the default value.
 */
namespace IxlaRia.Kernel.Types.Records
{
    internal enum RecordState
    {
        Add,
        Current,
        Deleted,
        UnDeleted,
        Copy,
        Loaded,
        Pasted,
        Modified
    }
}
