/*
 * Renames a category and renames it back on undo. Execute saves the current name in
 * CmdArgs.String2 before applying String1, and UnExecute applies String2. Both raise a
 * CategoryRename event that carries the category's data sets with the new and old names, which are
 * swapped on undo.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Kernel.Commands
{
    internal class CategoryRename : IxlaRiaAbstractCommand
    {
        internal CategoryRename(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                if (IxlaRia.IxlaRiaDoc.ContainsCategory(CmdArgs.CategoryId))
                {
                    var cat = IxlaRia.IxlaRiaDoc.GetCategory(CmdArgs.CategoryId);
                    // This must be read before Rename; otherwise the old name would be lost and
                    // undo would reapply the new one.
                    CmdArgs.String2 = cat.Name;
                    cat.Rename(CmdArgs.String1);
                    return new AFTransactionEventArgs() { EventType = AFDataEventType.CategoryRename, DataSets = cat.GetDataSets(), DataSetName = CmdArgs.String1, DataSetNameOld = CmdArgs.String2, Id1 = cat.Id };
                }
                else { throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryIdDoesNotExist, CmdArgs.CategoryId.ToString())); }
            }
            catch (AFException) { throw; }
        }

        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                // A category id that is no longer in the document throws an AFException on undo,
                // just as in Execute.
                if (IxlaRia.IxlaRiaDoc.ContainsCategory(CmdArgs.CategoryId))
                {
                    var cat = IxlaRia.IxlaRiaDoc.GetCategory(CmdArgs.CategoryId);
                    cat.Rename(CmdArgs.String2);
                    // On undo the names trade places: DataSetName is the restored name and
                    // DataSetNameOld is the one being dropped.
                    return new AFTransactionEventArgs() { EventType = AFDataEventType.CategoryRename, DataSets = cat.GetDataSets(), DataSetName = CmdArgs.String2, DataSetNameOld = CmdArgs.String1, Id1 = cat.Id };
                }
                else { throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryIdDoesNotExist, CmdArgs.CategoryId.ToString())); }
            }
            catch (AFException) { throw; }
        }
    }
}
