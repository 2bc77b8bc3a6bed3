/*
 * Reports which DataSets sit on layer CmdArgs.NewIndex, without changing any data, so listeners
 * can refresh after that layer changes. Execute and UnExecute build the same DataSetLayerUpdate
 * event, so undo and redo both re-announce the layer's current members.
 */
using IxlaRia.Kernel;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using System.Linq;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Command to update an existing DataSetLayer.
    /// </summary>
    internal class DataSetLayerUpdate : IxlaRiaAbstractCommand
    {
        internal DataSetLayerUpdate(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        /// <summary>
        /// Execute command
        /// </summary>
        /// <returns>Transiction event information</returns>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // The list is queried again on each call, so it holds whichever DataSets have that
                // LayerIndex at that moment. If none match, it is an empty list rather than null.
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetLayerUpdate,
                    LayerIndex = CmdArgs.NewIndex,
                    DataSets = DataSetMap.GetList().Where(d => d.LayerIndex == CmdArgs.NewIndex).ToList()
                };

                return e;
            }
            catch (global::IxlaRia.Kernel.Types.Exceptions.AFException) { throw; }
        }

        /// <summary>
        /// Revert command
        /// </summary>
        /// <returns>Transaction event information</returns>
        internal override AFTransactionEventArgs UnExecute()
        {
            // Undo repeats Execute, since this command alters nothing that would need restoring.
            try
            {
                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetLayerUpdate,
                    LayerIndex = CmdArgs.NewIndex,
                    DataSets = DataSetMap.GetList().Where(d => d.LayerIndex == CmdArgs.NewIndex).ToList()
                };

                return e;
            }
            catch (AFException) { throw; }
        }
    }
}
