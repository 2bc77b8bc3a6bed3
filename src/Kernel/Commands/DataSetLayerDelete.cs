/*
 * Detaches every DataSet from one layer and puts the same DataSets back on undo. Execute picks the
 * DataSets whose LayerIndex equals CmdArgs.NewIndex, sets each to layer -1 and stores that list in
 * CmdArgs.DataSets. UnExecute walks the stored list and sets each back to NewIndex, so Execute
 * must have run before UnExecute.
 */
using System.Collections.Generic;
using IxlaRia.Kernel;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Lang.Enum;
using System.Linq;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Command to delete a DataSetLayer.
    /// </summary>
    internal class DataSetLayerDelete : IxlaRiaAbstractCommand
    {
        internal DataSetLayerDelete(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        /// <summary>
        /// Execute command
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // switch all assigned DataSets to 'None' ...
                List<AFDataSet> dataSets = DataSetMap.GetList().Where(d => d.LayerIndex == CmdArgs.NewIndex).ToList();
                foreach (AFDataSet dataSet in dataSets)
                    dataSet.SetLayer(-1);
                // The exact list is kept for undo. With A and B on layer 3 and C on layer 5,
                // NewIndex 3 moves A and B to -1, and undo returns only A and B to 3, leaving C
                // alone.
                CmdArgs.DataSets = dataSets;

                // LayerIndex -1 tells listeners that the listed DataSets now sit on no layer. The
                // list is empty when nothing was on the deleted layer.
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetLayerUpdate,
                    LayerIndex = -1,
                    DataSets = CmdArgs.DataSets
                };

                return e;
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// Revert command
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                // restore DataSetMap to their original layer ...
                foreach (AFDataSet dataSet in CmdArgs.DataSets)
                    dataSet.SetLayer(CmdArgs.NewIndex);

                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetLayerUpdate,
                    LayerIndex = CmdArgs.NewIndex,
                    DataSets = CmdArgs.DataSets
                };

                return e;
            }
            catch (AFException) { throw; }
        }
    }
}
