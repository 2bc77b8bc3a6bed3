/*
 * Internal keys for informational texts: notices, tooltips and yes-or-no prompts such as
 * DoYouWantToKeepAssociatedRhinoObjects. As in the other language enums, each key's number comes
 * from its position, so inserting a member renumbers every member after it.
 */
namespace IxlaRia.Lang.Enum
{
    internal enum AF_Lang_Information
    {
        Abort,
        IxlaRiaDataWrongPluginVersion,
        IxlaRiaObjectAlreadyInDataSet,
        IxlaRiaPreferences,
        AttributeAlreadyInDataSet,
        AttributeDoesNotExistInDataSet,
        AttributeTypeDifferentFromCopiedData,
        CategoryNameAlreadyExists,
        ChangeColourToolTip,
        DataImportCanceledForIxlaRiaDataSet,
        DataSetChangeColour,
        /// <summary>
        /// Six DataSet…LayoutToolTip keys run in a row here, while LayerStackLayoutToolTip, a key
        /// of the same form, sits further down.
        /// </summary>
        DataSetColourButtonLayoutToolTip,
        DataSetFilterLayoutToolTip,
        DataSetLayerLayoutToolTip,
        DataSetNameLayoutToolTip,
        DataSetPopulateUserStringsLayoutToolTip,
        DataSetTrackingLayoutToolTip,
        DataSetWithNameAlreadyExists,
        DataSetWithNameNotFound,
        DataSetWithIdAlreadyExists,
        DataSetWithIdNotFound,
        DoYouWantToKeepAssociatedRhinoObjects,
        Filter,
        InconsistentAttributes,
        InconsistentAttributesTypes,
        LayerStackLayoutToolTip,
        MergeData,
        NewSettingsApplied,
        NothingToRedo,
        NothingToUndo,
        ObjectTrackingForDataSetTurned,
        PastedDataContainsUnSyncedAttributes,
        PropertyTypeIsInUseCantChangeType,
        PropertyTypeIsInUseCantDelete,
        RhinoObjectAlreadyInActiveRecord,
        RhinoObjectAlreadyInDataSet,
        ToggleToColourByCategory,
        TypeToFilter
    }
}
