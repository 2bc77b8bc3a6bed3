/*
 * Names the AF_ commands as members of one enum, covering attributes, categories, data sets,
 * elements, properties, property types and schema import and export.
 */
namespace IxlaRia.RhinoCommands
{
    public enum RCName
    {
        /// <summary>
        /// Members are numbered from 0 in declared order, so AF_AbstractCommand is 0 and is the
        /// default value of an RCName.
        /// </summary>
        AF_AbstractCommand,
        AF_AttributeAdd,
        AF_AttributeMove,
        AF_AttributeRename,
        AF_AttributeRemove,
        AF_AttributeUpdateValues,
        AF_AttributeCategorize,
        AF_Bake,
        AF_Close,
        AF_Categories,
        AF_CategoryChangeColour,
        AF_CategoryColourBy,
        AF_CategoriesImport,
        AF_CategoriesExport,
        AF_CategoryDelete,
        AF_CategoryNew,
        AF_CategoryRename,
        AF_DataSetAddTo,
        AF_DataSetChangeColor,
        AF_DataSetClose,
        AF_DataSetCloseAll,
        AF_DataSetCloseAllButThis,
        AF_DataSetExportCSV,
        AF_DataSetImportCSV,
        AF_DataSetImportGML,
        AF_DataSetDelete,
        AF_DataSetNew,
        AF_DataSetOpen,
        AF_DataSetRemoveFrom,
        AF_DataSetRename,
        AF_DataSetTracking,
        AF_ElementAdd,
        AF_ElementChangeColour,
        AF_ElementCopy,
        AF_ElementRemove,
        AF_ElementRename,
        AF_PropertyAdd,
        AF_PropertyRemove,
        AF_PropertyRename,
        AF_PropertyUpdateValue,
        AF_PropertyTypeChangeType,
        AF_PropertyTypeDelete,
        AF_PropertyTypeNew,
        AF_PropertyTypeRename,
        AF_HiddenUpdateGeometry,
        AF_ObjectEdit,
        AF_Preferences,
        AF_HiddenSelect,
        AF_ExportSchema,
        AF_ImportSchema,
        /// <summary>
        /// With 51 members this last one is 50; inserting a member earlier shifts the value of
        /// every member after it.
        /// </summary>
        AF_ExportSQLite
    }
}
