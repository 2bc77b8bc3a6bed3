/*
 * Keys for user preferences, and the kinds of value that a preference can hold.
 */
namespace IxlaRia.Kernel.Types.Preferences
{
    /// <summary>
    /// Represents the available key names for user preferences.
    /// </summary>
    public enum AFPreferenceKey
    {
        APITransparency,
        ButtonHoldTimeOut,
        CSVDelimiter,
        DataGridGridlineColor,
        DataGridAlternatingRowColor,
        FilterWindowTransparency,
        SelectionForegroundColor,
        ShowIdAttribute,
        SyncFilter
    }

    /// <summary>
    /// Same alphabetical scheme as AFPropertyBaseType, but with Char where that enum has DateTime.
    /// </summary>
    public enum AFPreferenceType
    {
        Boolean,
        Char,
        Colour,
        Double,
        Integer,
        String
    }
}
