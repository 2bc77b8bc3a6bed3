namespace IxlaRia.Kernel.Events
{
    /// <summary>
    /// Type of event raised by the host application
    /// </summary>
    public enum AFHostEventType
    {
        /// <summary>
        /// Host events for files and object selection.
        /// </summary>
        FileNew,
        FileOpen,
        FileClose,
        ObjectSelected,
        ObjectDeSelected,
        Save,
        Closing
    }
}
