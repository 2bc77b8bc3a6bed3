/*
 * Deletes a category and lets CategoryNew rebuild it on undo. Delete stores the category's name,
 * elements and colour on the shared command arguments before removing it, and leaves CategoryId
 * unchanged, so CategoryNew.New later takes its recreate-by-id branch with the same values.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using System.Linq;

namespace IxlaRia.Kernel.Commands
{
    internal class CategoryDelete : IxlaRiaAbstractCommand
    {
        internal CategoryDelete(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                return Delete(CmdArgs);
            }
            catch (AFException) { throw; }
        }

        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                return CategoryNew.New(CmdArgs);
            }
            catch (AFException) { throw; }
        }

        internal static AFTransactionEventArgs Delete(IAFCommandArguments cmdArgs)
        {
            try
            {
                if (cmdArgs.CategoryId != System.Guid.Empty)
                {
                    var cat = IxlaRia.IxlaRiaDoc.GetCategory(cmdArgs.CategoryId);
                    // register current state for redo and undo
                    cmdArgs.String1 = cat.Name;
                    // ToList builds a new list of the same element objects, so later changes to
                    // the category's collection do not alter this snapshot.
                    cmdArgs.Elements = cat.Elements.Values.ToList();
                    cmdArgs.Colour = cat.Colour;
                    IxlaRia.IxlaRiaDoc.DeleteCategory(cat.Id);
                    return new AFTransactionEventArgs() { EventType = AFDataEventType.CategoryDelete, DataSetName = cmdArgs.String1, Id1 = cat.Id };
                }
                else { throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryIdIsEmptyOrNull)); }
            }
            catch (AFException) { throw; }
        }
    }
}
