/*
 * Base of each command that AFCommandBuilder creates: it holds the data-set map, the shared
 * argument bag and the host document, which subclasses' Execute and UnExecute act on.
 */
using Rhino.Commands;

namespace IxlaRia.Kernel.Commands
{
    abstract class IxlaRiaAbstractCommand : IxlaRiaDocument.AFAbstractOpperation
    {
        protected Types.DataSets.AFDataSetMap DataSetMap;
        protected Rhino.RhinoDoc  RhinoDocument;
        public IAFCommandArguments CmdArgs;
        public string name;

        internal IxlaRiaAbstractCommand(Types.DataSets.AFDataSetMap dataSetMap, IAFCommandArguments cmdArgs, Rhino.RhinoDoc doc)
        {
            DataSetMap = dataSetMap;
            CmdArgs = cmdArgs;
            RhinoDocument = doc;
        }
    }
}
