/*
 * Delegate types for public API events and internal events, one for each argument class.
 */
namespace IxlaRia.API.Events
{
    public static class APIEvent
    {
        public delegate void APIEventHandler(object sender, APIEventArgs e);
        internal delegate void APIInternalEventHandler(object sender, APIInternalEventArgs e);
    }
}
