/*
 * Two-value event state; LISTEN is zero and therefore the default.
 */
namespace IxlaRia.Kernel.Events
{
    public enum AFEventState
    {
        LISTEN,
        SUSPEND
    }
}
