/*
 * Kernel data event kinds, read from AFTransactionEventArgs.EventType and translated by
 * APIEventArgs into public APIEventType values. The translation is many-to-one, and kinds without
 * a case there reach API subscribers as None.
 */
namespace IxlaRia.Kernel.Events
{
    /// <summary>
    /// Typ of event raised by the document
    /// Grouping triggers class specific events 
    /// </summary>
    public enum AFDataEventType
    {
        None,
        FileNew,
        AttributeCategorize,
        CategoryChangeColour,
        CategoryColourBy,
        CategoryDelete,
        CategoryNew,
        CategoryRename,
        CategoryUpdate,
        CategoriesLoad,
        CategoriesUnload,
        DataSetChangeColor,
        DataSetClose,
        DataSetDelete,
        DataSetLayerUpdate,
        DataSetLayerAdd,
        DataSetNew,
        DataSetOpen,
        DataSetPopulateUserStrings,
        DataSetRename,
        DataSetSchema,
        DataSetSetTracking,
        DataSetUpdate,
        ElementAdd,
        ElementChangeColour,
        ElementCopy,
        ElementRename,
        ElementRemove,
        PropertyAdd,
        PropertyRemove,
        PropertyRename,
        PropertyUpdateValue,
        AttributeUpdateValue,
        RhinoObjectAttributeChanged,
        ObjectRemoved,
        PropertyTypeChangeType,
        PropertyTypeNew,
        PropertyTypeDelete,
        PropertyTypeRename,
        PropertyTypeUpdate,
        /// <summary>
        /// In APIEventArgs the add, copy and remove transaction kinds all map to DataSetUpdate,
        /// while TransactionDataSetNew and the select and deselect kinds map to None.
        /// </summary>
        TransactionDataSetNew,
        TransactionDataSetAddTo,
        TransactionDataSetCopyTo,
        TransactionDataSetRemoveFrom,
        TransactionObjectsSelect,
        TransactionObjectsDeselect,
        SchemaAPI,
        SchemaLoad,
        SchemaUnload,
        SQLCommand
    }
}
