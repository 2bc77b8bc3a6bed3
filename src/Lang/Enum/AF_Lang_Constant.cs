/*
 * Keys for short constant words and labels; with no access modifier, the enum is internal.
 */
namespace IxlaRia.Lang.Enum
{
    enum AF_Lang_Constant
    {
        ABOUT,
        IXLARIA,
        CANCEL,
        CATEGORIES,
        CATEGORY,
        Colour,
        DataSet,
        DataSets,
        Default,
        Element,
        EqualSign,
        Filter,
        ID,
        /// <summary>
        /// The trailing underscore is needed because in is a C# keyword.
        /// </summary>
        in_,
        Key,
        Layer,
        Name,
        none,
        of,
        Ok,
        PARENT,
        PopulateUserStrings,
        Properties,
        PropertyTypes,
        Query,
        Records,
        TrackObjects,
        Value
    }
}
