/*
 * Carries the inputs of every command in one mutable bag. AFCommandBuilder picks the command from
 * EventType, and each command reads only the properties it needs. Commands also write back into
 * the bag: AttributeAdd.UnExecute stores the removed attribute's id, type and data here, so the
 * same instance can replay the step on redo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Rhino.DocObjects;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Types.Preferences;

namespace IxlaRia.Kernel.Commands
{
    internal class AFCommandArguments : IAFCommandArguments
    {

        //DATASET
        public AFDataSet DataSet { get; set; }
        public List<AFDataSet> DataSets { get; set; }
        public string String1 { get; set; }
        /// <summary>
        /// AttributeAdd reads this as a category name when a Category attribute is given no
        /// CategoryId.
        /// </summary>
        public string String2 { get; set; }
        public AFDataSetSettings Settings { get; set; }

        /// <summary>
        /// Left null unless set, and passed straight to AFDataSet.AttributeAdd as the boolean
        /// default.
        /// </summary>
        public bool? DefaultForBoolean { get; set; } = null;
        public bool IsSequential { get; set; }

        public List<ModelComponent> Components { get; set; }

        public string DataSetName { get; set; }

        //ATTRIBUTES
        public AFAttributeType AttributeType { get; set; }
        public string AttributeName { get; set; }
        public AFObjectPropertyType ObjectPropertyType { get; set; }
        public object ObjectArgs { get; set; }
        /// <summary>
        /// AttributeAdd.UnExecute fills this with what AttributeRemove returns. Execute restores it
        /// only when it is a DataTable that holds a column named AttributeName.
        /// </summary>
        public object OldData { get; set; }
        public object NewData { get; set; }

        public Dictionary<string, Type> AttributeStore { get; set; }

        /// <summary>
        /// Defaults to true, as the property of the same name on AFTransactionEventArgs does.
        /// </summary>
        public bool InvokeHistory { get; set; } = true;

        public Dictionary<ModelComponent, AFRecord> RecordPairs { get; set; }

        public bool IsUIUpdate { get; set; }

        public bool OptionToggle { get; set; } = false;

        public List<Tuple<object, bool>> ImportElements { get; set; }

        //HELPER TYPES
        public Guid Id { get; set; }

        public Dictionary<Guid, object> DictOld { get; set; }

        public Dictionary<Guid, object> DictNew { get; set; }

        public Dictionary<Guid, DataTable> TmpTableDict { get; set; }

        public Dictionary<AFPreferenceKey, AFPreference> NewUserSettings { get; set; }

        public Dictionary<AFPreferenceKey, AFPreference> OldUserSettings { get; set; }

        //COLORS
        public AFColour OldColour { get; set; }
        public AFColour Colour { get; set; }

        //CATEGORIES
        public List<AFElement> Elements { get; set; }

        public Dictionary<Guid, List<Guid>> DSIdRhObjIds { get; set; }

        public AFPropertyBaseType BasePropertyType { get; set; }

        public AFPropertyType PropertyType { get; set; }

        public int NewIndex { get; set; }
        public int OldIndex { get; set; }
        public Guid Guid1 { get; set; }

        public AFCommandTypes EventType { get; set; }
        /// <summary>
        /// When AttributeAdd resolves the category of a new Category attribute, this wins over
        /// String2; Guid.Empty means none was given.
        /// </summary>
        public Guid CategoryId { get; set; }
        public Guid ElementId { get; set; }
        public Guid PropertyId { get; set; }

        public AFCategory RollbackCategory { get; set; } = null;
        public List<AFPropertyType> RollbackPropertyTypes { get; set; } = null;
    }
}
