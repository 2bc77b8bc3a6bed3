/*
 * Internal outcome codes, matching the public APIExceptionCode member for member.
 */
namespace IxlaRia.Kernel.Types.Exceptions
{
    internal enum AFExceptionCode
    {
        None,
        Canceled,
        Success,
        Warning,
        Failed,
        Information,
        Exclamation
    }
}
