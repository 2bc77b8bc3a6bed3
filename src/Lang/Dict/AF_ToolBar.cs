/*
 * Maps toolbar keys to English button text through one static method, which replaces the caller's
 * dictionary with a newly built table on each call, so no state is kept in the class.
 */
using IxlaRia.Lang.Enum;
using System.Collections.Generic;


namespace IxlaRia.Lang.Dict
{
    internal class AF_ToolBar
    {
        /// <summary>
        /// The previous value of dict is discarded unread, so passing a variable that holds null is
        /// fine, and other references to an older table keep seeing it unchanged.
        /// </summary>
        internal static void Get_EN(ref Dictionary<AF_Lang_ToolBar, string> dict)
        {
            // Each text names the object it acts on, such as Delete Category rather than a bare
            // Delete, so every value in this list is distinct and a reverse lookup from text to
            // key finds at most one key. Keys must be distinct too, or the initializer's Add
            // throws ArgumentException.
            dict = new Dictionary<AF_Lang_ToolBar, string>()
            {
                {
                    AF_Lang_ToolBar.Category_ChangeColour,
                    "Change Category Colour"
                },
                {
                    AF_Lang_ToolBar.Category_Delete,
                    "Delete Category"
                },
                {
                    AF_Lang_ToolBar.Category_New,
                    "New Category"
                },
                {
                    AF_Lang_ToolBar.Category_Rename,
                    "Rename Category"
                },
                {
                    AF_Lang_ToolBar.Element_Add,
                    "Add Element to Category"
                },
                {
                    AF_Lang_ToolBar.Element_ChangeColour,
                    "Change Colour of Element"
                },
                {
                    AF_Lang_ToolBar.Element_Copy,
                    "Copy Element to Category"
                },
                {
                    AF_Lang_ToolBar.Element_Remove,
                    "Remove Element from Category"
                },
                {
                    AF_Lang_ToolBar.Element_Rename,
                    "Rename Element"
                },
                {
                    AF_Lang_ToolBar.Property_Add,
                    "Add Property to Element"
                },
                {
                    AF_Lang_ToolBar.Property_Remove,
                    "Remove Property from Element"
                },
                {
                    AF_Lang_ToolBar.Property_Rename,
                    "Rename Property"
                },
                {
                    AF_Lang_ToolBar.Property_UpdateValue,
                    "Update Property Value"
                },
                {
                    AF_Lang_ToolBar.PropertyType_ChangeType,
                    "Change Type of PropertyType"
                },
                {
                    AF_Lang_ToolBar.PropertyType_Delete,
                    "Delete Property Type"
                },
                {
                    AF_Lang_ToolBar.PropertyType_New,
                    "New Property Type"
                },
                {
                    AF_Lang_ToolBar.PropertyType_Rename,
                    "Rename Property Type"
                }
            };
        }
    }
}
