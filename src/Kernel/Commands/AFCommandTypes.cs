/*
 * Internal list of kernel command kinds, wider than AFDataEventType: it adds attribute creation,
 * moving and deletion, import and export, SQL and settings commands. IAFCommandArguments.EventType
 * holds one of these values to tag an argument object.
 */
namespace IxlaRia.Kernel.Commands
{
    internal enum AFCommandTypes
    {
        /// <summary>
        /// Zero value, so an AFCommandTypes field or property that was never assigned reads None.
        /// </summary>
        None,
        AttributeNew,
        AttributeUpdateValues,
        AttributeRename,
        AttributeMove,
        AttributeDelete,
        CategoryCategorizeAttribute,
        CategoryChangeColour,
        CategoryColourBy,
        CategoryDelete,
        CategoryNew,
        CategoryRename,
        CategoriesExport,
        CategoriesImport,
        CategoryUpdate,
        DataSetNew,
        DataSetSchema,
        DataSetCSVExport,
        DataSetCSVImport,
        DataSetOpen,
        DataSetRename,
        DataSetDelete,
        DataSetClose,
        DataSetCloseAll,
        DataSetCloseAllButThis,
        DataSetChangeColor,
        DataSetPopulateUserStrings,
        DataSetSetTracking,
        DataSetLayerDelete,
        DataSetLayerUnDelete,
        DataSetLayerUpdate,
        DataSetLayerAdded,
        ElementAdd,
        ElementChangeColour,
        ElementCopy,
        ElementRename,
        ElementRemove,
        PropertyAdd,
        PropertyRemove,
        PropertyRename,
        PropertyUpdateValue,
        PropertyTypeNew,
        PropertyTypeDelete,
        PropertyTypeRename,
        PropertyTypeUpdate,
        SQLCommand,
        ExportSchema,
        ExportSQLite,
        ImportSchema,
        Settings
    }
}
