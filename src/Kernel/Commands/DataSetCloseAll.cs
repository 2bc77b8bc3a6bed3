/*
 * Closes or reopens each data set in the list passed in the arguments, then hands that same list
 * to the event, so the event reports exactly the sets whose flag was set.
 */
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    internal class DataSetCloseAll : IxlaRiaAbstractCommand
    {
        internal DataSetCloseAll(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc) : base(AFDataSets, CmdArgs, doc)
        {

        }
        
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // The list is not taken from the map, so only the passed sets are affected; an
                // empty list changes nothing and yields an event with an empty list.
                foreach (var dataset in CmdArgs.DataSets)
                {
                    dataset.Settings.IsClosed = true;
                }

                AFTransactionEventArgs arg = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetClose,
                    DataSets = CmdArgs.DataSets
                };

                return arg;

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
                foreach (var dataset in CmdArgs.DataSets)
                {
                    // Undo sets every listed set to open, whatever its state was before Execute.
                    dataset.Settings.IsClosed = false;
                }

                AFTransactionEventArgs arg = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetOpen,
                    DataSets = CmdArgs.DataSets
                };

                return arg;

            }
            catch (AFException)
            {
                throw;
            }
        }
    }
}
