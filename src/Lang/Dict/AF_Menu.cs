/*
 * Provides the English captions for menu entries, keyed by the menu enum. The static method builds
 * a fresh dictionary and hands it back through its ref parameter, so the caller owns the result
 * and the class keeps no copy. Every value is a plain caption with no format placeholders. Each
 * value holds only its own label, such as SQLite, without the captions of any entries whose key
 * names precede it.
 */
using IxlaRia.Lang.Enum;
using System.Collections.Generic;


namespace IxlaRia.Lang.Dict
{
    /// <summary>
    /// The class has no fields, and its one static method does all the work.
    /// </summary>
    internal class AF_Menu
    {
        /// <summary>
        /// The caller's variable is reassigned, not filled, so a variable holding null or an older
        /// table may be passed and ends up referring to the new object. Any other reference to the
        /// old object still sees the old captions. Looking up a key absent from this list through
        /// the indexer throws KeyNotFoundException, so a caller that may ask for an unlisted key
        /// needs TryGetValue.
        /// </summary>
        internal static void Get_EN(ref Dictionary<AF_Lang_Menu, string> dict)
        {
            // Keys must be distinct, because the collection initializer calls Add and a repeated
            // key throws ArgumentException, but texts may repeat freely. Schema is stored under
            // both AFMenu_IxlaRia_Export_Schema and AFMenu_IxlaRia_Import_Schema, and Add, Remove,
            // Rename, Delete and New each appear under several keys. A reverse lookup from caption
            // to key is therefore ambiguous: searching the values for Schema finds two keys, so
            // code that must know which entry was meant has to carry the key, not the caption. The
            // order of entries written here has no effect on lookups.
            dict = new Dictionary<AF_Lang_Menu, string>()
            {
                {
                    AF_Lang_Menu.AFMenu_IxlaRia,
                    "IxlaRia"
                },
                {
                    AF_Lang_Menu.AFMenu_IxlaRia_About,
                    "About"
                },
                {
                    AF_Lang_Menu.AFMenu_IxlaRia_Close,
                    "Close"
                },
                {
                    AF_Lang_Menu.AFMenu_IxlaRia_Export,
                    "Export"
                },
                {
                    AF_Lang_Menu.AFMenu_IxlaRia_Export_SQLite,
                    "SQLite"
                },
                {
                    AF_Lang_Menu.AFMenu_IxlaRia_Export_Schema,
                    "Schema"
                },
                {
                    AF_Lang_Menu.AFMenu_IxlaRia_Import,
                    "Import"
                },
                {
                    AF_Lang_Menu.AFMenu_IxlaRia_Import_Schema,
                    "Schema"
                },
                {
                    AF_Lang_Menu.AFMenu_IxlaRia_Import_GML,
                    "GML"
                },
                {
                    AF_Lang_Menu.AFMenu_IxlaRia_Preferences,
                    "Preferences"
                },
                {
                    AF_Lang_Menu.AFMenu_Attribute,
                    "Attribute"
                },
                {
                    AF_Lang_Menu.AFMenu_Attribute_Add,
                    "Add"
                },
                {
                    AF_Lang_Menu.AFMenu_Attribute_Categorize,
                    "Categorize"
                },
                {
                    AF_Lang_Menu.AFMenu_Attribute_CopyMove,
                    "Copy/Move"
                },
                {
                    AF_Lang_Menu.AFMenu_Attribute_Remove,
                    "Remove"
                },
                {
                    AF_Lang_Menu.AFMenu_Attribute_Rename,
                    "Rename"
                },
                {
                    AF_Lang_Menu.AFMenu_Category,
                    "Category"
                },
                {
                    AF_Lang_Menu.AFMenu_Category_ChangeColour,
                    "Change Colour"
                },
                {
                    AF_Lang_Menu.AFMenu_Category_Delete,
                    "Delete"
                },
                {
                    AF_Lang_Menu.AFMenu_Category_Export,
                    "Export"
                },
                {
                    AF_Lang_Menu.AFMenu_Category_Import,
                    "Import"
                },
                {
                    AF_Lang_Menu.AFMenu_Category_New,
                    "New"
                },
                {
                    AF_Lang_Menu.AFMenu_Category_Rename,
                    "Rename"
                },
                {
                    AF_Lang_Menu.AFMenu_Category_View,
                    "View"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet,
                    "Dataset"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_Close,
                    "Close"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_CloseAll,
                    "Close All"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_CloseAllButThis,
                    "Close All But This"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_ChangeColour,
                    "Change Colour"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_Delete,
                    "Delete"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_Export,
                    "Export"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_Export_CSV,
                    "CSV"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_Import,
                    "Import"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_Import_CSV,
                    "CSV"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_New,
                    "New"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_Open,
                    "Open"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_PopulateUserStrings,
                    "Populate UserStrings"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_Rename,
                    "Rename"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_RhinoObjects,
                    "Rhino Objects"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_RhinoObjects_AddTo,
                    "Add To"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_RhinoObjects_MoveCopyTo,
                    "Move/Copy To"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_RhinoObjects_RemoveFrom,
                    "Remove From"
                },
                {
                    AF_Lang_Menu.AFMenu_DataSet_Settings,
                    "Settings"
                },
                {
                    AF_Lang_Menu.AFMenu_Edit,
                    "Edit"
                },
                {
                    AF_Lang_Menu.AFMenu_Edit_Copy,
                    "Copy"
                },
                {
                    AF_Lang_Menu.AFMenu_Edit_Find,
                    "Find"
                },
                {
                    AF_Lang_Menu.AFMenu_Edit_Paste,
                    "Paste"
                },
                {
                    AF_Lang_Menu.AFMenu_Edit_Replace,
                    "Replace"
                },
                {
                    AF_Lang_Menu.AFMenu_Element,
                    "Element"
                },
                {
                    AF_Lang_Menu.AFMenu_Element_Add,
                    "Add"
                },
                {
                    AF_Lang_Menu.AFMenu_Element_ChangeColour,
                    "Change Colour"
                },
                {
                    AF_Lang_Menu.AFMenu_Element_Copy,
                    "Copy"
                },
                {
                    AF_Lang_Menu.AFMenu_Element_Remove,
                    "Remove"
                },
                {
                    AF_Lang_Menu.AFMenu_Element_Rename,
                    "Rename"
                },
                {
                    AF_Lang_Menu.AFMenu_Help,
                    "Help"
                },
                {
                    AF_Lang_Menu.AFMenu_Help_About,
                    "About"
                },
                {
                    AF_Lang_Menu.AFMenu_Help_Wiki,
                    "Wiki"
                },
                {
                    AF_Lang_Menu.AFMenu_Property,
                    "Property"
                },
                {
                    AF_Lang_Menu.AFMenu_Property_Add,
                    "Add"
                },
                {
                    AF_Lang_Menu.AFMenu_Property_Remove,
                    "Remove"
                },
                {
                    AF_Lang_Menu.AFMenu_Property_Rename,
                    "Rename"
                },
                {
                    AF_Lang_Menu.AFMenu_Property_Update,
                    "Update"
                },
                {
                    AF_Lang_Menu.AFMenu_PropertyType,
                    "Property Type"
                },
                {
                    AF_Lang_Menu.AFMenu_PropertyType_ChangeType,
                    "Change Type"
                },
                {
                    AF_Lang_Menu.AFMenu_PropertyType_Delete,
                    "Delete"
                },
                {
                    AF_Lang_Menu.AFMenu_PropertyType_New,
                    "New"
                },
                {
                    AF_Lang_Menu.AFMenu_PropertyType_Rename,
                    "Rename"
                },
                {
                    AF_Lang_Menu.AFMenu_Query,
                    "Query"
                },
                {
                    AF_Lang_Menu.AFMenu_Query_New,
                    "New"
                },
                {
                    AF_Lang_Menu.AFMenu_Query_Open,
                    "Open"
                },
                {
                    AF_Lang_Menu.AFMenu_Query_Save,
                    "Save"
                },
                {
                    AF_Lang_Menu.AFMenu_Tools,
                    "Tools"
                },
                {
                    AF_Lang_Menu.AFMenu_Tools_Sett,
                    "Settings"
                }
            };
        }
    }
}
