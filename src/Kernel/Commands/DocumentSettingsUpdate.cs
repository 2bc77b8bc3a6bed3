using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    /// <summary>
    /// Command to update the document settings.
    /// </summary>
    internal class DocumentSettingsUpdate : IxlaRiaAbstractCommand
    {
        internal DocumentSettingsUpdate(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        /// <summary>
        /// Execute command
        /// </summary>
        /// <returns>Transiction event information</returns>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // Document preferences are replaced wholesale; the old set comes from
                // OldUserSettings in CmdArgs, not from a copy taken here.
                IxlaRia.IxlaRiaDoc.ResetPreferences(CmdArgs.NewUserSettings);

                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.SchemaLoad,
                    DataSetsToUpdate = IxlaRia.IxlaRiaDoc.ListDataSets()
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
            try
            {
                // Undo applies OldUserSettings and refreshes all DataSets the same way Execute
                // does.
                IxlaRia.IxlaRiaDoc.ResetPreferences(CmdArgs.OldUserSettings);

                //The event arguments that are returned
                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.SchemaLoad,
                    DataSetsToUpdate = IxlaRia.IxlaRiaDoc.ListDataSets()
                };

                return e;
            }
            catch (AFException) { throw; }
        }
    }
}
