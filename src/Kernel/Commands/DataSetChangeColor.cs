/*
 * Sets the colour in a data set's settings and puts a previous colour back on undo, returning an
 * event that carries the data set so listeners can react.
 */
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Kernel.Commands
{
    internal class DataSetChangeColor : IxlaRiaAbstractCommand
    {
        internal DataSetChangeColor(Types.DataSets.AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) : base(AFDataSets, CmdArgs, doc)
        {

        }
        
        internal override Events.AFTransactionEventArgs Execute()
        {
            
            var dataset = IxlaRia.IxlaRiaDoc.GetDataSet(CmdArgs.DataSetName);
            // Alpha is fixed at 255, so any alpha in the requested colour is dropped and the
            // result is opaque.
            dataset.Settings.Colour = new AFColour(255, CmdArgs.Colour.R, CmdArgs.Colour.G, CmdArgs.Colour.B);

            try
            {
                var evtArgs = new Events.AFTransactionEventArgs()
                {
                    EventType = Events.AFDataEventType.DataSetChangeColor,
                    DataSet = dataset
                };

                return evtArgs;

            }
            catch (AFException)
            {
                throw;
            }
        }


        internal override Events.AFTransactionEventArgs UnExecute()
        {
            var dataset = IxlaRia.IxlaRiaDoc.GetDataSet(CmdArgs.DataSetName);
            // Execute does not record the previous colour; undo writes whatever OldColour the
            // arguments already hold, so it must be filled before the command runs.
            dataset.Settings.Colour = CmdArgs.OldColour;
            

            try
            {
                var evtArgs = new Events.AFTransactionEventArgs()
                {
                    EventType = Events.AFDataEventType.DataSetChangeColor,
                    DataSet = dataset
                };

                return evtArgs;

            }
            catch (AFException)
            {
                throw;
            }
        }
    }
}
