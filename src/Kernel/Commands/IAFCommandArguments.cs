/*
 * Declares the single argument object that the kernel passes with a command. Every member is
 * read-write, and EventType, typed AFCommandTypes, names the command kind. Several members come in
 * same-typed pairs, such as OldData and NewData, DictOld and DictNew, OldColour and Colour,
 * OldUserSettings and NewUserSettings, OldIndex and NewIndex.
 */
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Preferences;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Data;

namespace IxlaRia.Kernel.Commands
{
    internal interface IAFCommandArguments
    {
        #region properties
        AFDataSet DataSet { get; set; }

        List<AFDataSet> DataSets { get; set; }

        string String1 { get; set; }

        string String2 { get; set; }

        AFDataSetSettings Settings { get; set; }

        Guid Guid1 { get; set; }

        /// <summary>
        /// Typed as object, so whoever reads OldData or NewData must cast to the type that was
        /// stored.
        /// </summary>
        object OldData { get; set; }

        object NewData { get; set; }

        Guid Id { get; set; }

        Dictionary<Guid, object> DictOld { get; set; }

        Dictionary<Guid, object> DictNew { get; set; }

        object ObjectArgs { get; set; }

        /// <summary>
        /// Despite its name, this holds an AFCommandTypes, not an AFDataEventType or APIEventType.
        /// </summary>
        AFCommandTypes EventType { get; set; }

        /// <summary>
        /// Nullable, so it has three states: true, false, or null when no value was given.
        /// </summary>
        bool? DefaultForBoolean { get; set; }

        bool IsSequential { get; set; }

        List<ModelComponent> Components { get; set; }
        #endregion

        #region general stuff
        string DataSetName { get; set; }

        Guid CategoryId { get; set; }

        Guid ElementId { get; set; }

        Guid PropertyId { get; set; }

        string AttributeName { get; set; }

        AFAttributeType AttributeType { get; set; }

        AFObjectPropertyType ObjectPropertyType { get; set; }

        Dictionary<string, Type> AttributeStore { get; set; }

        /// <summary>
        /// Pairs each Rhino ModelComponent with an AFRecord, with component instances as keys.
        /// </summary>
        Dictionary<ModelComponent, Types.Records.AFRecord> RecordPairs { get; set; }

        AFColour OldColour { get; set; }

        AFColour Colour { get; set; }

        bool IsUIUpdate { get; set; }

        bool InvokeHistory { get; set; }

        List<Tuple<object, bool>> ImportElements { get; set; }

        bool OptionToggle { get; set; }

        Dictionary<Guid, DataTable> TmpTableDict { get; set; }

        Dictionary<AFPreferenceKey, AFPreference> NewUserSettings { get; set; }

        Dictionary<AFPreferenceKey, AFPreference> OldUserSettings { get; set; }
        List<AFElement> Elements { get; set; }

        /// <summary>
        /// Maps each Guid key to a list of Guids.
        /// </summary>
        Dictionary<Guid, List<Guid>> DSIdRhObjIds { get; set; }
        #endregion

        AFPropertyBaseType BasePropertyType { get; set; }

        AFPropertyType PropertyType { get; set; }

        int NewIndex { get; set; }

        int OldIndex { get; set; }

        AFCategory RollbackCategory { get; set; }
        List<AFPropertyType> RollbackPropertyTypes { get; set; }
    }
}
