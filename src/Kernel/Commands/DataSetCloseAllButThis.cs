/*
 * Closes every data set in the map except the one named in the arguments, and reopens those same
 * sets on undo, reporting the changed sets in the event.
 */
using System;
using System.Linq;

using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    internal class DataSetCloseAllButThis : IxlaRiaAbstractCommand
    {
        internal DataSetCloseAllButThis(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc) : base(AFDataSets, CmdArgs, doc)
        {

        }
        
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                AFTransactionEventArgs arg = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetClose,
                    DataSets = DataSetMap.GetList().Where(d => !d.Name.Equals(CmdArgs.DataSetName, StringComparison.CurrentCulture)).Select(d =>
                    {
                        // The flag changes inside Select and happens only while ToList enumerates
                        // the query, which is why the list is built here.
                        d.Settings.IsClosed = true;
                        return d;
                    }).ToList()
                };

                return arg;

            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException e)
            {
                // An ArgumentNullException, such as one from a null list reaching Where, is
                // wrapped so callers see only AFException.
                throw new AFException(e);
            }
        }


        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                AFTransactionEventArgs arg = new AFTransactionEventArgs()
                {
                    EventType = AFDataEventType.DataSetOpen,
                    DataSets = DataSetMap.GetList().Where(d => !d.Name.Equals(CmdArgs.DataSetName, StringComparison.CurrentCulture)).Select(d =>
                    {
                        // Undo opens every other set, including ones already closed before
                        // Execute, since their earlier state is not stored.
                        d.Settings.IsClosed = false;
                        return d;
                    }).ToList()
                };

                return arg;

            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentNullException e)
            {
                throw new AFException(e);
            }
        }
    }
}
