using System.Collections.Generic; 
using IxlaRia.Kernel;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Command to import a new DataSet schema.
    /// </summary>
    internal class DataSetSchema : IxlaRiaAbstractCommand
    {
        internal DataSetSchema(AFDataSetMap dataSetMap, IAFCommandArguments cmdArgs, RhinoDoc doc) : base(dataSetMap, cmdArgs, doc) { }

        /// <summary>
        /// Execute command
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            AFDataSet dataSet;

            // Create DataSet
            if (CmdArgs.Id != System.Guid.Empty)
                dataSet = new AFDataSet(CmdArgs.String1, CmdArgs.Id, true, CmdArgs.AttributeStore);
            else
                dataSet = new AFDataSet(CmdArgs.String1, true, CmdArgs.AttributeStore);
            // The DataSet is built outside the try block, so nothing is added to the map if
            // construction throws.
            dataSet.Settings = CmdArgs.Settings;

            // Memorise DataSet
            try
            {
                DataSetMap.AddDataSet(dataSet);

                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetSchema,
                    DataSets = new List<AFDataSet>() { dataSet },
                    DataSet = dataSet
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
                // Check parameters, although checks should not be necessary
                // - DataSet with NewName MUST exist
                // - DataSetMap with NewName MUST NOT be assigned to any DataSet records
                AFDataSet dataSet = DataSetMap.GetDataSet(CmdArgs.String1);

                // Unlike DataSetNew, undo only removes the DataSet from the map and does not call
                // Delete on it.
                DataSetMap.RemoveDataSet(dataSet);

                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetDelete,
                    DataSet = dataSet
                };

                return e;
            }
            catch (AFException) { throw; }
        }
    }
}
