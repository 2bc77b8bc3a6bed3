/*
 * A code paired with message text; Code is object, so readers must cast.
 */
namespace IxlaRia.Kernel.Types.Exceptions
{
    public interface IAFMessage
    {
        object Code { get; set; }

        string Message { get; set; }
    }
}
