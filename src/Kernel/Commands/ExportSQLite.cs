/*
 * Writes a copy of the database to the path in String1 through the document's backup call. The
 * None event type signals that no data changed. UnExecute only returns that event, so an exported
 * file stays on disk after undo.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    internal class ExportSQLite : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal ExportSQLite(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc): base(AFDataSets, CmdArgs, doc)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Exceptions from the backup other than AFException propagate unwrapped.
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                IxlaRia.IxlaRiaDoc.BackupDatabase(this.CmdArgs.String1);

                AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.None
                };

                return transArgs;
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.None
                };
                return transArgs;
            }
            catch (AFException)
            {
                throw;
            }
        }


        #endregion
    }
}
