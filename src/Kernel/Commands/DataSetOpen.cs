/*
 * Marks a DataSet open by clearing Settings.IsClosed, and closes it again on undo. Both directions
 * look the DataSet up by CmdArgs.DataSetName and report it as a one-element DataSets list:
 * DataSetOpen on Execute, DataSetClose on UnExecute.
 */
using System.Collections.Generic; 
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Command to open an existing AFDocument DataSet.
    /// </summary>
    internal class DataSetOpen : IxlaRiaAbstractCommand
    {
        internal DataSetOpen(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        /// <summary>
        /// Execute command
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                AFDataSet dataSet = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                // Only the IsClosed flag changes here; the DataSet stays in the map.
                dataSet.Settings.IsClosed = false;

                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetOpen,
                    DataSets = new List<AFDataSet>() { dataSet },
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
                AFDataSet dataSet = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                // Undo sets IsClosed to true whatever it held before Execute, so a DataSet that
                // was already open before this command ends up closed.
                dataSet.Settings.IsClosed = true;

                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetClose,
                    DataSets = new List<AFDataSet>() { dataSet },
                };

                return e;
            }
            catch (AFException) { throw; }
        }
    }
}
