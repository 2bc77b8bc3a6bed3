/*
 * Public result codes matching the internal AFExceptionCode member for member, plus internal kinds
 * of context data operation.
 */
namespace IxlaRia.API
{
    public enum APIExceptionCode
    {
        None,
        Canceled,
        Success,
        Warning,
        Failed,
        Information,
        Exclamation
    }

    internal enum ContextDataState
    {
        Read,
        Delete,
        Create,
        ToDate,
        Update
    }
}
