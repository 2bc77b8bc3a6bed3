/*
 * Selection event kinds; an unassigned value defaults to Select, the zero member.
 */
namespace IxlaRia.Kernel.Events
{
    public enum AFSelectionEventType
    {
        Select,
        DeSelect,
        DeSelectAll
    }
}
