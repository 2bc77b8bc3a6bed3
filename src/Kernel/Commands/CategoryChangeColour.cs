/*
 * Sets a category's colour and restores it on undo. Execute applies CmdArgs.Colour and UnExecute
 * applies CmdArgs.OldColour, both to the category named by CmdArgs.CategoryId, and both report the
 * same CategoryChangeColour event.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using Eto.Drawing;

namespace IxlaRia.Kernel.Commands
{
    internal class CategoryChangeColour : IxlaRiaAbstractCommand
    {
        internal CategoryChangeColour(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                if (IxlaRia.IxlaRiaDoc.ContainsCategory(CmdArgs.CategoryId))
                {
                    var cat = IxlaRia.IxlaRiaDoc.GetCategory(CmdArgs.CategoryId);
                    // The previous colour is not recorded here, so CmdArgs.OldColour has to be
                    // filled before the command runs for UnExecute to restore it.
                    cat.ChangeColour(CmdArgs.Colour);
                    return new AFTransactionEventArgs() { Id1 = cat.Id, EventType = AFDataEventType.CategoryChangeColour };
                }
                else { throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryIdDoesNotExist, CmdArgs.CategoryId.ToString())); }
            }
            catch (AFException) { throw; }
        }

        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                // As in Execute, a category id that is no longer in the document throws an
                // AFException instead of being skipped.
                if (IxlaRia.IxlaRiaDoc.ContainsCategory(CmdArgs.CategoryId))
                {
                    var cat = IxlaRia.IxlaRiaDoc.GetCategory(CmdArgs.CategoryId);
                    cat.ChangeColour(CmdArgs.OldColour);
                    return new AFTransactionEventArgs() { Id1 = cat.Id, EventType = AFDataEventType.CategoryChangeColour };
                }
                else { throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryIdDoesNotExist, CmdArgs.CategoryId.ToString())); }
            }
            catch (AFException) { throw; }
        }
    }
}
