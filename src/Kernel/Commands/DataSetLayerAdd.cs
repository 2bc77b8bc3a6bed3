using System.Collections.Generic;
using IxlaRia.Kernel;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Lang.Enum;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Command to create a new DataSetLayer.
    /// </summary>
    internal class DataSetLayerAdd : IxlaRiaAbstractCommand
    {
        internal DataSetLayerAdd(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        /// <summary>
        /// Execute command
        /// </summary>
        /// <returns>Transiction event information</returns>
        internal override AFTransactionEventArgs Execute()
        {
            // Execute changes no state itself; it only raises DataSetLayerAdd so listeners can
            // react to the new layer.
            try
            {
                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetLayerAdd
                };

                return e;
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// Revert command
        /// </summary>
        /// <returns>Transaction event information</returns>
        internal override AFTransactionEventArgs UnExecute()
        {
            // Undo reports a layer update with an empty DataSets list, because adding a layer
            // assigned no DataSets that would need restoring.
            try
            {
                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetLayerUpdate,
                    DataSets = new List<AFDataSet>()
                };

                return e;
            }
            catch (AFException) { throw; }
        }
    }
}
