/*
 * Describes the outcome of a command's Execute or UnExecute. A command fills only the properties
 * that its change needs; AttributeAdd, for example, sets just EventType to DataSetUpdate and
 * DataSet.
 */
using IxlaRia.Kernel.Types.DataSets;
using System;
using System.Collections.Generic;

namespace IxlaRia.Kernel.Events
{
    public class AFTransactionEventArgs : EventArgs
    {
        internal AFDataSet DataSet { get; set; }
        internal List<AFDataSet> DataSets { get; set; }
        internal List<AFDataSet> DataSetsToUpdate { get; set; }
        
        internal AFDataEventType EventType { get; set; }

        internal Guid Id1 { get; set; }
        internal Guid Id2 { get; set; }
        internal string DataSetName { get; set; }
        internal string DataSetNameOld { get; set; }
        internal object NewData { get; set; }
        internal object OldData { get; set; }
        internal List<Guid> Ids { get; set; }
        internal Dictionary<AFDataSet, List<Guid>> DictIds { get; set; }

        //UI Updates happen directly from DataSet.ModifyData that means we should invoke
        //a sperate UI Update right after taking up the new entry in undo/redo manager.
        internal bool IsUIUpdate { get; set; }

        /// <summary>
        /// Defaults to true, as the property of the same name on AFCommandArguments does.
        /// </summary>
        internal bool InvokeHistory { get; set; } = true;

        internal List<Tuple<object, bool>> ImportElements { get; set; }

        internal int LayerIndex { get; set; }

        /// <summary>
        /// Nullable, so a result can leave the toggle unset, which is distinct from false.
        /// </summary>
        internal bool? Toggle { get; set; }

        internal Dictionary<Rhino.DocObjects.ModelComponent, global::IxlaRia.Kernel.Types.Records.AFRecord> RecordPairs { get; set; }

        internal global::IxlaRia.API.APISchema APISchema { get; set; }

        internal global::IxlaRia.Kernel.Types.IxlaRiaData.AFSchema Schema { get; set; }

        //SPECIAL FLAGS

        internal bool IsUndo { get; set; } = false;

        /// <summary>
        /// Like IsUndo above and IsCopy below, this starts as false unless a command sets it.
        /// </summary>
        internal bool IsRedo { get; set; } = false;

        internal bool IsCopy { get; set; } = false;
    }
}
