/*
 * Builds a lookup table from exception-message keys to their English message text. The single
 * static method receives a dictionary variable by reference and points it at a new table filled by
 * a collection initializer. Nothing is shared between calls, and no order of calls is required.
 * Many texts carry composite-format placeholders such as {0} and {1}, so the stored strings are
 * templates rather than finished messages.
 */
using IxlaRia.Lang.Enum;
using System.Collections.Generic;


namespace IxlaRia.Lang.Dict
{
    /// <summary>
    /// The class has no fields, so it carries no state, and the static method below needs no
    /// instance to be called.
    /// </summary>
    internal class AF_Exception
    {
        /// <summary>
        /// The incoming value of dict is never read, so a caller may pass a variable that holds
        /// null or an older table, and the parameter is simply overwritten with a new Dictionary.
        /// Because ref rebinds the caller's variable rather than editing the object, any other
        /// reference to the old dictionary keeps its old contents. Entries the caller added to that
        /// old object are not carried over. A key not listed below is absent, so an indexer lookup
        /// for it throws KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        internal static void Get_EN(ref Dictionary<AF_Lang_Exception, string> dict)
        {
            // The collection initializer calls Add once per pair, so adding an entry whose key is
            // already listed makes this method throw ArgumentException at run time, not at compile
            // time. The placeholder indices decide how many arguments a formatting call needs. The
            // text for ElementWithIdNotInCategory uses {0} and {1}, so string.Format with an id
            // and a category name fills both, while passing only one argument throws
            // FormatException. Entries without braces, such as the one for ArgumentNullException,
            // read the same whether or not they are formatted, and a literal brace added to a
            // template would need doubling to pass through string.Format.
            dict = new Dictionary<AF_Lang_Exception, string>()
            {
                {
                    AF_Lang_Exception.IxlaRiaRecordCouldNotBeAddedToRhinoObject,
                    "IxlaRia Record could not be added to Component with ID '{0}'."
                },
                {
                    AF_Lang_Exception.ArgumentException,
                    "The argument is of unknown type."
                },
                {
                    AF_Lang_Exception.ArgumentNullException,
                    "The argument is NULL."
                },
                {
                    AF_Lang_Exception.AttributeCouldNotBeAdded,
                    "IxlaRia Attribute '{0}' could not be created."
                },
                {
                    AF_Lang_Exception.AttributeCouldNotBeRenamed,
                    "IxlaRia Attribute '{0}' could not be renamed."
                },
                {
                    AF_Lang_Exception.AttributeDoesNotExistInDataSet,
                    "IxlaRia Attribute with name '{0}' does not exist in DataSet '{1}'"
                },
                {
                    AF_Lang_Exception.AttributesNeedToHaveUniqueName,
                    "IxlaRia Attributes need to have a unique name."
                },
                {
                    AF_Lang_Exception.AttributeOfWrongType,
                    "IxlaRia Attributes '{0}' of wrong type."
                },
                {
                    AF_Lang_Exception.CanNotBeEmptyOrNull,
                    "Cannot be Empty or NULL."
                },
                {
                    AF_Lang_Exception.CanNotFindHostElement,
                    "Can't find the PART_WordsHost element in the auto-complete pop-up control."
                },
                {
                    AF_Lang_Exception.CategoryCouldNotGetDeleted,
                    "Category '{0}' could not get deleted."
                },
                {
                    AF_Lang_Exception.CategoryCouldNotGetCreated,
                    "Category could not get created."
                },
                {
                    AF_Lang_Exception.CategoryDoesNotContainDataSet,
                    "Category '{0}' does not contain a DataSet '{1}'."
                },
                {
                    AF_Lang_Exception.CategoryIdDoesNotExist,
                    "Category with Id '{0}' does not exist."
                },
                {
                    AF_Lang_Exception.CategoryIdIsEmptyOrNull,
                    "Category Id is Empty or NULL."
                },
                {
                    AF_Lang_Exception.CategoryIdAlreadyExist,
                    "Category Id '{0}' already in IxlaRia."
                },
                {
                    AF_Lang_Exception.CategoryNameAlreadyExist,
                    "Category name '{0}' already in IxlaRia."
                },
                {
                    AF_Lang_Exception.CategoryInUseAndCanNotBeDeleted,
                    "Category '{0}' is in use and can not be deleted."
                },
                {
                    AF_Lang_Exception.CategoryNameDoesNotExist,
                    "Category with name '{0}' does not exist."
                },
                {
                    AF_Lang_Exception.ClientNotRegistered,
                    "Client is not registered."
                },
                {
                    AF_Lang_Exception.CSVDelimiterCouldNotBeRetrieved,
                    "CSV delimiter could not be retrieved."
                },
                {
                    AF_Lang_Exception.DataSetDoesNotExist,
                    "DataSet '{0}' does not exist."
                },
                {
                    AF_Lang_Exception.DataSetCouldNotGetDeleted,
                    "DataSet '{0}' coudl not get deleted."
                },
                {
                    AF_Lang_Exception.DataSetIsEmptyOrNull,
                    "DataSet is Empty or NULL."
                },
                {
                    AF_Lang_Exception.DataSetUnableToMerge,
                    "DataSet '{0}' could not be merged."
                },
                {
                    AF_Lang_Exception.DataValueOfWrongType,
                    "Data value of wrong type."
                },
                {
                    AF_Lang_Exception.ElementCouldNotBeRemovedFromCategory,
                    "Element '{0}' could not be remove from category '{1}'."
                },
                {
                    AF_Lang_Exception.ElementIdCouldNotBeParsed,
                    "Element id '{0}' could not be parsed to Guid or is empty."
                },
                {
                    AF_Lang_Exception.ElementNameIsEmptyOrNull,
                    "Element name is Empty or NULL."
                },
                {
                    AF_Lang_Exception.ElementWithIdNotInCategory,
                    "Element with id '{0}' does not exist in category '{1}'."
                },
                {
                    AF_Lang_Exception.ElementWithNameAlreadyInCategory,
                    "Element '{0}' already in category '{1}'."
                },
                {
                    AF_Lang_Exception.ElementWithNameNotInCategory,
                    "Element '{0}' does not exist in category '{1}'."
                },
                {
                    AF_Lang_Exception.FileNotValid,
                    "Specified file '{0}' is not valid."
                },
                {
                    AF_Lang_Exception.FileTypeNotAllowed,
                    "Type '{0}' is not allowed in IxlaRia data."
                },
                {
                    AF_Lang_Exception.IsTrackingCouldNotBeWrittenToUIElement,
                    "Tracking could not be written to UI element - UI element not found or of wrong type."
                },
                {
                    AF_Lang_Exception.ItemWithSameKeyAlreadyAdded,
                    "An item with the same key has already been added."
                },
                {
                    AF_Lang_Exception.LayerCouldNotBeWrittenToUIElement,
                    "Layer name could not be written to UI element - UI element not found or of wrong type."
                },
                {
                    AF_Lang_Exception.NameCanNotBeEmptyOrNull,
                    "DataSetName cannot be Empty or NULL."
                },
                {
                    AF_Lang_Exception.NameForAFDSIsEmptyOrNull,
                    "DataSetName for IxlaRia DataSet is either Empty or NULL."
                },
                {
                    AF_Lang_Exception.NotImplemented,
                    "Not implemented!"
                },
                {
                    AF_Lang_Exception.ObjectFilterCouldNotBeWrittenToUIElement,
                    "ObjectFilter '{0}' could not be written to UI element - UI element not found or of wrong type."
                },
                {
                    AF_Lang_Exception.PropertyCouldNotBeRemovedFromElement,
                    "Property with name '{0}' could not be removed from element '{1}'."
                },
                {
                    AF_Lang_Exception.PropertyIdIsEmptyOrNull,
                    "Property id is Empty or NULL."
                },
                {
                    AF_Lang_Exception.PropertyIdNotInElement,
                    "Property id '{0}' does not exist in element '{1}'."
                },
                {
                    AF_Lang_Exception.PropertyNameIsEmptyOrNull,
                    "Property name is Empty or NULL."
                },
                {
                    AF_Lang_Exception.PropertyNameDoesNotExistInElement,
                    "Property with name '{0}' does not exist in element '{1}'."
                },
                {
                    AF_Lang_Exception.PropertyNameFailedRemove,
                    "Property with name '{0}' failed to remove."
                },
                {
                    AF_Lang_Exception.PropertyNameAlreadyExist,
                    "Element '{0}' already contains a Property name '{1}'."
                },
                {
                    AF_Lang_Exception.PropertyValueOfWrongType,
                    "New value '{0}' for property '{1}' of wrong type."
                },
                {
                    AF_Lang_Exception.PropertyTypeCouldNotGetDeleted,
                    "Property type '{0}' could not get deleted."
                },
                {
                    AF_Lang_Exception.PropertyTypeIdDoesNotExist,
                    "Property type with id '{0}' does not exist."
                },
                {
                    AF_Lang_Exception.PropertyTypeNameAlreadyExist,
                    "Property type with name '{0}' already exist."
                },
                {
                    AF_Lang_Exception.PropertyTypeNameDoesNotExist,
                    "Property type with name '{0}' does not exist."
                },
                {
                    AF_Lang_Exception.PropertyTypeNotCreatedByThisCategory,
                    "Property type '{0}' did not get created by category with id '{1}'."
                },
                {
                    AF_Lang_Exception.RCUndoEventCouldNotBeRegistered,
                    "Rhino command undo event could not be registered."
                },
                {
                    AF_Lang_Exception.RecordIsNullNoSubscription,
                    "Record is NULL and can not be subscribed."
                },
                {
                    AF_Lang_Exception.RecordSerializedDataNotFound,
                    "Record {0} does not contain data recording DataSet {1}."
                },
                {
                    AF_Lang_Exception.StupidErrorHandling,
                    "Stupid error handling."
                },
                {
                    AF_Lang_Exception.TabToolTipCouldNotBeWrittenToUIElement,
                    "ToolTip could not be written to UI element - UI element not found or of wrong type."
                },
                {
                    AF_Lang_Exception.TransactionDataCastError,
                    "Data of type '{0}' could not be cast."
                },
                {
                    AF_Lang_Exception.UnableToChangeTabPageColour,
                    "Unable to change TabPage colour."
                },
                {
                    AF_Lang_Exception.UnableToRegisterEvent,
                    "Unable to registered event."
                },
                {
                    AF_Lang_Exception.UnableToUnregisterEvent,
                    "Unable to unregistered event."
                },
                {
                    AF_Lang_Exception.ValueAlreadySet,
                    "Value already set."
                },
                {
                    AF_Lang_Exception.ValueNotSet,
                    "Value not set."
                }
            };
        }
    }
}
