/*
 * Closes a single data set by setting its IsClosed flag and reopens it on undo. Both directions
 * look the set up by name in the map given to the constructor and report it in a one-element list,
 * tagged as a close or an open event.
 */
using System.Collections.Generic;

using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    internal class DataSetClose : IxlaRiaAbstractCommand
    {
        internal DataSetClose(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc) : base(AFDataSets, CmdArgs, doc)
        {

        }
        
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                AFDataSet dataset = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                // Only the flag changes; the set stays in the map, so UnExecute finds it again by
                // the same name.
                dataset.Settings.IsClosed = true;

                var arg = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetClose,
                    DataSets = new List<AFDataSet> { dataset }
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
                AFDataSet dataset = DataSetMap.GetDataSet(CmdArgs.DataSetName);
                dataset.Settings.IsClosed = false;

                // Undo reports DataSetOpen rather than DataSetClose, so listeners handle it like
                // an ordinary open.
                var arg = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetOpen,
                    DataSets = new List<AFDataSet> { dataset }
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
