/*
 * Builds the English short descriptions for IxlaRia commands, keyed by RC_Lang_Description values.
 * Get_EN overwrites the caller's dictionary reference with a newly allocated table on each call,
 * and nothing is cached. None of these texts contains format placeholders, so callers can show
 * them as they are, without string.Format.
 */
using System.Collections.Generic;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Lang.Dict
{
    /// <summary>
    /// Has no fields and no instance members; it only groups the static builder.
    /// </summary>
    internal class RC_Description
    {
        /// <summary>
        /// Uses ref so the caller's variable receives the new dictionary. The value passed in is
        /// ignored and may be null.
        /// </summary>
        internal static void Get_EN(ref Dictionary<RC_Lang_Description, string> dict)
        {
            // Each initializer entry goes through Add, so a repeated key throws ArgumentException
            // when this runs. A key missing here throws KeyNotFoundException on indexer lookup.
            // IxlaRiaBake also appears in the prompt table, but there it is a different enum type,
            // so the two entries never collide.
            dict = new Dictionary<RC_Lang_Description, string>()
            {
                {RC_Lang_Description.IxlaRia, "IxlaRia" },
                {RC_Lang_Description.IxlaRiaBake, "IxlaRia Bake" },
                {RC_Lang_Description.AttributeDelete, "Delete IxlaRia Attribute" },
                {RC_Lang_Description.AttributeMove, "Move IxlaRia Attribute" },
                {RC_Lang_Description.AttributeNew, "New IxlaRia Attribute" },
                {RC_Lang_Description.AttributeRename, "Rename IxlaRia Attribute" },
                {RC_Lang_Description.AttributeUpdateValues, "Update IxlaRia Attribute Values" },
                {RC_Lang_Description.CategoryDelete, "Delete IxlaRia Category" },
                {RC_Lang_Description.CategoriesDisplay, "Show Category Window" },
                {RC_Lang_Description.CategoriesExport, "Export Categories" },
                {RC_Lang_Description.CategoriesImport, "Import Categories" },
                {RC_Lang_Description.CategoryNew, "New IxlaRia Category" },
                {RC_Lang_Description.CategoryRename, "Rename IxlaRia Category" },
                {RC_Lang_Description.ElementAdd, "Add IxlaRia Category Element" },
                {RC_Lang_Description.ElementCopy, "Copy IxlaRia Category Element" },
                {RC_Lang_Description.ElementRemove, "Remove IxlaRia Category Element" },
                {RC_Lang_Description.ElementRename, "Rename IxlaRia Category Element" },
                {RC_Lang_Description.PropertyAdd, "Add IxlaRia Category Element Property" },
                {RC_Lang_Description.PropertyRemove, "Remove IxlaRia Category Element Property" },
                {RC_Lang_Description.PropertyRename, "Rename IxlaRia Category Element Property" },
                {RC_Lang_Description.PropertyUpdateValue, "Update IxlaRia Category Element Property Value" },
                {RC_Lang_Description.PropertyTypeDelete, "Delete IxlaRia Property Type" },
                {RC_Lang_Description.PropertyTypeNew, "New IxlaRia Property Type" },
                {RC_Lang_Description.PropertyTypeRename, "Rename IxlaRia Property Type" },
                {RC_Lang_Description.CSVExport, "Export CSV File" },
                {RC_Lang_Description.CSVImport, "Import CSV File" },
                {RC_Lang_Description.DataSetAddTo, "Add Rhino Object(s) to IxlaRia DataSet" },
                {RC_Lang_Description.DataSetChangeColor, "Change Colour of IxlaRia DataSet" },
                {RC_Lang_Description.DataSetClose, "Close IxlaRia DataSet" },
                {RC_Lang_Description.DataSetCloseAll, "Close All IxlaRia DataSet" },
                {RC_Lang_Description.DataSetCloseAllButThis, "Close All IxlaRia DataSet But This One" },
                {RC_Lang_Description.DataSetDelete, "Delete IxlaRia DataSet" },
                {RC_Lang_Description.DataSetNew, "New IxlaRia DataSet" },
                {RC_Lang_Description.DataSetOpen, "Open IxlaRia DataSet" },
                {RC_Lang_Description.DataSetOpenAll, "Open All IxlaRia DataSet(s)" },
                {RC_Lang_Description.DataSetRemoveFrom, "Remove Rhino Object(s) from IxlaRia DataSet" },
                {RC_Lang_Description.DataSetRename, "Rename IxlaRia DataSet" },
                {RC_Lang_Description.UnknownCommand, "Unknown IxlaRia Command" }
            };
        }
    }
}
