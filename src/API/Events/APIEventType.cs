/*
 * Public event kinds delivered in APIEventArgs.EventType; the mapping there is many-to-one,
 * folding many kernel kinds onto DataSetUpdate, CategoryUpdate and PropertyTypeUpdate.
 */
namespace IxlaRia.API.Events
{
    /// <summary>
    /// Specifies the type of transaction
    /// </summary>
    public enum APIEventType
    {
        /// <summary>
        /// None is the zero value and is what APIEventArgs assigns to any kernel kind its switch
        /// does not list.
        /// </summary>
        None,
        /// <summary>
        /// No case in APIEventArgs maps onto AttributeAdd, AttributeRemove, ClientColourChanged,
        /// DataSetCheckIn, DataSetCheckOut or PropertyTypeCommit.
        /// </summary>
        AttributeAdd,
        AttributeRemove,
        AttributeUpdate,
        CategoryChangeColour,
        CategoryDelete,
        CategoryNew,
        CategoryUpdate,
        ClientColourChanged,
        DataSetCheckIn,
        DataSetCheckOut,
        DataSetClose,
        DataSetOpen,
        DataSetDelete,
        DataSetNew,
        DataSetUpdate,
        DataSetPopulateUserStrings,
        DataSetSetTracking,
        ElementAdd,
        ElementChangeColour,
        ElementCopy,
        ElementRemove,
        ElementRename,
        PropertyAdd,
        PropertyRemove,
        PropertyRename,
        PropertyUpdateValue,
        PropertyTypeCommit,
        PropertyTypeDelete,
        PropertyTypeNew,
        PropertyTypeUpdate,
        SchemaLoad,
        RhinoObjectAttributeChanged
    }
}
