/*
 * Command object that loads CSV content from a file into a data set already held in the data set
 * map. Execute looks the set up by CmdArgs.DataSetName, calls ImportCSV on it with the path in
 * CmdArgs.String1, and returns a DataSetUpdate event that carries that same set. UnExecute leaves
 * the data set as it is and returns an event of type None with no DataSet attached.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    internal class DataSetCSVImport : IxlaRiaAbstractCommand
    {
        #region Constructors
        // 1. Constructor
        internal DataSetCSVImport(AFDataSetMap dataSetMap, IAFCommandArguments cmdArgs, RhinoDoc doc)
            : base(dataSetMap, cmdArgs, doc)
        {
            // constructor
        }
        #endregion

        #region Internal Get and Set Methods
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // The set found here is both the import target and the DataSet reported in the
                // returned event, so listeners refresh exactly the set that was filled.
                AFDataSet dataSet = DataSetMap.GetDataSet(CmdArgs.DataSetName);

                dataSet.ImportCSV(CmdArgs.String1);

                // return
                AFTransactionEventArgs transactionEventArgs = new AFTransactionEventArgs
                {
                    DataSet = dataSet,
                    EventType = AFDataEventType.DataSetUpdate,
                };

                // DataSetUpdate with the set attached is what lets the caller react to the import.
                // An AFException from the lookup or the import skips this return and propagates.
                return transactionEventArgs;

            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// The import is not reversed here. The event type None with no DataSet means listeners
        /// have nothing to refresh.
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                AFTransactionEventArgs transactionEventArgs = new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.None,
                };

                return transactionEventArgs;

            }
            catch (AFException)
            {
                throw;
            }
        }
        #endregion
    }
}
