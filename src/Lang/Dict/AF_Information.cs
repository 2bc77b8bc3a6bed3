/*
 * Supplies the English wording for informational messages, tooltips, prompts and short labels,
 * keyed by the information enum. One static method replaces the caller's dictionary variable with
 * a newly built table, so each call yields an independent object and no state lives in the class.
 * Some entries are plain labels that can be used as they stand. Others are composite-format
 * templates with {0} and {1} slots that still need arguments before they read as sentences.
 */
using IxlaRia.Lang.Enum;
using System.Collections.Generic;


namespace IxlaRia.Lang.Dict
{
    /// <summary>
    /// The class has no fields, and its only member is static.
    /// </summary>
    internal class AF_Information
    {
        /// <summary>
        /// Whatever dict referred to before the call is discarded rather than merged or cleared, so
        /// text a caller placed there beforehand is gone, while other holders of the old object are
        /// unaffected. A variable holding null is a valid input because the old value is never
        /// dereferenced.
        /// </summary>
        internal static void Get_EN(ref Dictionary<AF_Lang_Information, string> dict)
        {
            // The placeholder order differs between entries, so arguments must follow each
            // template's indices. DataSetWithNameAlreadyExists uses only {0}, so one argument such
            // as the name Walls yields a sentence naming Walls. AttributeAlreadyInDataSet puts the
            // data set in {0} and the attribute in {1}, so swapping the two arguments swaps the
            // names in the output. As with any collection initializer, a key repeated in this list
            // makes Add throw ArgumentException when the method runs.
            dict = new Dictionary<AF_Lang_Information, string>()
            {
                {
                    AF_Lang_Information.Abort,
                    "Abort"
                },
                {
                    AF_Lang_Information.ChangeColourToolTip,
                    "Click to change colour"
                },
                {
                    AF_Lang_Information.IxlaRiaDataWrongPluginVersion,
                    "The IxlaRia Data in the file is newer than the version of the plug-in you have installed."
                },
                {
                    AF_Lang_Information.IxlaRiaObjectAlreadyInDataSet,
                    "IxlaRia Object '{0}' is already in IxlaRia DataSet '{1}'."
                },
                {
                    AF_Lang_Information.IxlaRiaPreferences,
                    "IxlaRia Global Settings"
                },
                {
                    AF_Lang_Information.InconsistentAttributes,
                    "Inconsistent Attributes"
                },
                {
                    AF_Lang_Information.InconsistentAttributesTypes,
                    "Inconsistent Attributes Types"
                },
                {
                    AF_Lang_Information.AttributeAlreadyInDataSet,
                    "DataSet '{0}' already contains an Attribute with name '{1}' (name is not case sensitive and must be unique)."
                },
                {
                    AF_Lang_Information.AttributeDoesNotExistInDataSet,
                    "An Attribute with name '{0}' does not exist in DataSet '{1}'."
                },
                {
                    AF_Lang_Information.AttributeTypeDifferentFromCopiedData,
                    "The Attribute type of name '{0}' is different from Attribute type of copied data."
                },
                {
                    AF_Lang_Information.CategoryNameAlreadyExists,
                    "The Category name '{0}' already exist."
                },
                {
                    AF_Lang_Information.DataSetChangeColour,
                    "Change colour of IxlaRia DataSet"
                },
                {
                    AF_Lang_Information.DataSetColourButtonLayoutToolTip,
                    "Assign or change colour"
                },
                {
                    AF_Lang_Information.DataSetNameLayoutToolTip,
                    "Rename DataSet"
                },
                {
                    AF_Lang_Information.DataSetFilterLayoutToolTip,
                    "Assign or change object filter"
                },
                {
                    AF_Lang_Information.DataSetLayerLayoutToolTip,
                    "Assign or change attached layer"
                },
                {
                    AF_Lang_Information.DataImportCanceledForIxlaRiaDataSet,
                    "Data import will be canceled for IxlaRia DataSet '{0}'!"
                },
                {
                    AF_Lang_Information.DataSetTrackingLayoutToolTip,
                    "Toggle for tracking Rhino Objects"
                },
                {
                    AF_Lang_Information.DataSetWithNameAlreadyExists,
                    "An IxlaRia DataSet with the name '{0}' already exists (name is not case sensitive and must be unique)."
                },
                {
                    AF_Lang_Information.DataSetWithNameNotFound,
                    "An IxlaRia DataSet with the name '{0}' not found."
                },
                {
                    AF_Lang_Information.DataSetWithIdAlreadyExists,
                    "An IxlaRia DataSet with the id '{0}' already exists."
                },
                {
                    AF_Lang_Information.DataSetWithIdNotFound,
                    "An IxlaRia DataSet with the id '{0}' not found."
                },
                {
                    AF_Lang_Information.DoYouWantToKeepAssociatedRhinoObjects,
                    "Do you want to keep the associated Rhino objects?"
                },
                {
                    AF_Lang_Information.Filter,
                    "Filter"
                },
                {
                    AF_Lang_Information.LayerStackLayoutToolTip,
                    "Click to assign or change layer"
                },
                {
                    AF_Lang_Information.MergeData,
                    "Merge Data"
                },
                {
                    AF_Lang_Information.NewSettingsApplied,
                    "New Settings applied."
                },
                {
                    AF_Lang_Information.NothingToRedo,
                    "Nothing to redo."
                },
                {
                    AF_Lang_Information.NothingToUndo,
                    "Nothing to undo."
                },
                {
                    AF_Lang_Information.DataSetPopulateUserStringsLayoutToolTip,
                    "Toggle to create/remove UserStrings based on IxlaRia data."
                },
                {
                    AF_Lang_Information.PastedDataContainsUnSyncedAttributes,
                    "The pasted data contains not synchronized attributes regarding IxlaRia."
                },
                {
                    AF_Lang_Information.PropertyTypeIsInUseCantChangeType,
                    "The property type '{0}' is in use and base type can not be changed."
                },
                {
                    AF_Lang_Information.PropertyTypeIsInUseCantDelete,
                    "The property type '{0}' is in use and can not be deleted."
                },
                {
                    AF_Lang_Information.RhinoObjectAlreadyInActiveRecord,
                    "Component '{0}' is already in Active DataSet Record '{1}'."
                },
                {
                    AF_Lang_Information.RhinoObjectAlreadyInDataSet,
                    "Component '{0}' is already in IxlaRia DataSet '{1}'."
                },
                {
                    AF_Lang_Information.ToggleToColourByCategory,
                    "Toggle to colour rhino objects by category"
                },
                {
                    AF_Lang_Information.TypeToFilter,
                    "Type to filter..."
                }
            };
        }
    }
}
