/*
 * Command object that writes one named data set out to a CSV file without changing any data set.
 * Execute passes the target path from CmdArgs.String1 and the data set name to
 * AFDataExport.ExportToCSV. Both Execute and UnExecute return event arguments of type None, and
 * UnExecute does no work.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using Rhino;
using IxlaRia.Kernel.Types.IxlaRiaData;

namespace IxlaRia.Kernel.Commands
{
    internal class DataSetCSVExport : IxlaRiaAbstractCommand
    {
        #region Constructors
        // 1. Constructor
        internal DataSetCSVExport(AFDataSetMap dataSetMap, IAFCommandArguments cmdArgs, RhinoDoc doc)
            : base(dataSetMap, cmdArgs, doc)
        {
            // constructor
        }
        #endregion

        #region Internal Get and Set Methods
        /// <summary>
        /// An AFException from the export propagates to the caller. Only a successful export
        /// reaches the return, and its event type is None because nothing in the data set map is
        /// changed here.
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                AFDataExport.ExportToCSV(CmdArgs.String1, CmdArgs.DataSetName);

                // return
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

        /// <summary>
        /// Nothing is restored because Execute changed no data set, and the None event type tells
        /// listeners there is nothing to refresh.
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
