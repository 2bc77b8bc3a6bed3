using System;
using IxlaRia.Kernel;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Command to Export a DataSet to an assigned CSV file.
    /// </summary>
    internal class DataSetExportCSV : IxlaRiaAbstractCommand
    {
        internal DataSetExportCSV(AFDataSetMap dataSetMap, IAFCommandArguments cmdArgs, RhinoDoc doc) : base(dataSetMap, cmdArgs, doc) { }

        /// <summary>
        /// Execute command
        /// </summary>
        /// <exception cref="IxlaRia.Kernel.Types.Exceptions.AFException">When the DataSet does not exist.</exception>
        /// <returns>Transaction event information</returns>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // Validate arguments
                // - DataSet with this name exists
                if (!DataSetMap.Contains(CmdArgs.DataSetName))
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.DataSetDoesNotExist, CmdArgs.DataSetName));

                // Export data to CSV file
                AFDataSet dataSet = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                // CmdArgs.String1 holds the target CSV path; the DataSet's contents are written
                // there and the DataSet itself is left unchanged.
                CsvHandler.Write(dataSet, CmdArgs.String1);

                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.None,
                    InvokeHistory = false
                };

                // No DataSet data changes, so the event type is None and InvokeHistory is false,
                // leaving history untouched.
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
            try
            {
                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.None
                };

                // Exporting changed no DataSet state, so reverting only reports an event with type
                // None and leaves the written file in place.
                return e;
            }
            catch (AFException) { throw; }
        }
    }
}
