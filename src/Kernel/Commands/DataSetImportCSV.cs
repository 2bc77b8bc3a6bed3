using IxlaRia.Kernel;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Lang.Enum;
using Rhino;
using System;

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Command to Import a DataSet from an assigned CSV file.
    /// </summary>
    internal class DataSetImportCSV : IxlaRiaAbstractCommand
    {
        internal DataSetImportCSV(AFDataSetMap dataSetMap, IAFCommandArguments cmdArgs, RhinoDoc doc) : base(dataSetMap, cmdArgs, doc) { }

        /// <summary>
        /// Execute command
        /// </summary>
        /// <exception cref="IxlaRia.Kernel.Types.Exceptions.AFException">When the DataSet does not exist.</exception>
        /// <returns>Transaction event information</returns>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                AFDataSet dataSet;
                // Validate arguments
                // - DataSet with this name exists
                if (!DataSetMap.Contains(CmdArgs.DataSetName))
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.DataSetDoesNotExist, CmdArgs.DataSetName));

                // Import data from CSV file
                dataSet = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                // CmdArgs.String1 is the source CSV path; the import writes straight into the
                // existing DataSet rather than creating a new one. The rows as they were are kept
                // for undo.
                CmdArgs.OldData = dataSet.GetDataTable();
                dataSet.ImportCSV(CmdArgs.String1);

                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    DataSet = dataSet,
                    EventType = AFDataEventType.DataSetUpdate
                };

                // The DataSet is attached with DataSetUpdate so listeners can refresh the rows
                // that were imported.
                return e;
            }
            catch (AFException) { throw; }
        }

        /// <summary>
        /// Revert command
        /// </summary>
        /// <exception cref="IxlaRia.Kernel.Types.Exceptions.AFException">When import command fails, no need to undo import.</exception>
        /// <returns>Transaction event information</returns>
        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                // The rows kept before the import are written back.
                AFDataSet dataSet = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                dataSet.UpdateValues(CmdArgs.OldData as System.Data.DataTable);

                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    DataSet = dataSet,
                    EventType = AFDataEventType.DataSetUpdate
                };

                return e;
            }
            catch (AFException) { throw; }
        }
    }
}
