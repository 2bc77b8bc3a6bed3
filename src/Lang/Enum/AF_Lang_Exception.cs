/*
 * Internal keys naming exception messages. APIEventArgs passes ArgumentNullException to
 * IxlaRia.GetTranslationString when its source event is null, which shows how a key becomes
 * message text.
 */
namespace IxlaRia.Lang.Enum
{
    internal enum AF_Lang_Exception
    {
        /// <summary>
        /// Values come from position: this first member is 0 and ArgumentNullException is 2, so
        /// inserting a member above shifts every number below it, and anything that stored the
        /// numbers instead of the names would then point at a different message.
        /// </summary>
        IxlaRiaRecordCouldNotBeAddedToRhinoObject,
        ArgumentException,
        ArgumentNullException,
        AttributeCouldNotBeAdded,
        AttributeCouldNotBeRenamed,
        AttributeDoesNotExistInDataSet,
        AttributesNeedToHaveUniqueName,
        AttributeOfWrongType,
        /// <summary>
        /// CanNotBeEmptyOrNull is generic, while keys such as CategoryIdIsEmptyOrNull and
        /// NameCanNotBeEmptyOrNull name the value that was missing.
        /// </summary>
        CanNotBeEmptyOrNull,
        CanNotFindHostElement,
        CategoryCouldNotGetDeleted,
        CategoryCouldNotGetCreated,
        CategoryDoesNotContainDataSet,
        CategoryIdAlreadyExist,
        CategoryIdDoesNotExist,
        CategoryIdIsEmptyOrNull,
        CategoryInUseAndCanNotBeDeleted,
        CategoryNameDoesNotExist,
        CategoryNameAlreadyExist,
        ClientNotRegistered,
        CSVDelimiterCouldNotBeRetrieved,
        DataSetDoesNotExist,
        DataSetCouldNotGetDeleted,
        DataSetIsEmptyOrNull,
        DataSetUnableToMerge,
        DataValueOfWrongType,
        ElementCouldNotBeRemovedFromCategory,
        ElementIdCouldNotBeParsed,
        ElementNameIsEmptyOrNull,
        ElementWithIdNotInCategory,
        ElementWithNameAlreadyInCategory,
        ElementWithNameNotInCategory,
        FileNotValid,
        FileTypeNotAllowed,
        IsTrackingCouldNotBeWrittenToUIElement,
        ItemWithSameKeyAlreadyAdded,
        LayerCouldNotBeWrittenToUIElement,
        NameCanNotBeEmptyOrNull,
        NameForAFDSIsEmptyOrNull,
        NotImplemented,
        ObjectFilterCouldNotBeWrittenToUIElement,
        PropertyCouldNotBeRemovedFromElement,
        PropertyIdIsEmptyOrNull,
        PropertyIdNotInElement,
        PropertyNameIsEmptyOrNull,
        PropertyNameAlreadyExist,
        PropertyNameDoesNotExistInElement,
        PropertyNameFailedRemove,
        PropertyValueOfWrongType,
        PropertyTypeCouldNotGetDeleted,
        PropertyTypeIdDoesNotExist,
        PropertyTypeNameAlreadyExist,
        PropertyTypeNameDoesNotExist,
        PropertyTypeNotCreatedByThisCategory,
        RCUndoEventCouldNotBeRegistered,
        RecordIsNullNoSubscription,
        RecordSerializedDataNotFound,
        StupidErrorHandling,
        TabToolTipCouldNotBeWrittenToUIElement,
        TransactionDataCastError,
        UnableToChangeTabPageColour,
        UnableToRegisterEvent,
        UnableToUnregisterEvent,
        ValueAlreadySet,
        ValueNotSet
    }
}
