/*
 * Creates a category and deletes it on undo through CategoryDelete.Delete. New has two paths,
 * chosen by CmdArgs.CategoryId. An empty id with a name creates a fresh category and records its
 * id. A non-empty id recreates a category with that id, name, colour and element list.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using System;

namespace IxlaRia.Kernel.Commands
{
    internal class CategoryNew : IxlaRiaAbstractCommand
    {
        internal CategoryNew(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) : base(AFDataSets, CmdArgs, doc) { }

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                return New(CmdArgs);
            }
            catch (AFException) { throw; }
        }

        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                return CategoryDelete.Delete(CmdArgs);
            }
            catch (AFException) { throw; }
        }

        internal static AFTransactionEventArgs New(IAFCommandArguments cmdArgs)
        {
            try
            {
                // Example: a first run with an empty id and String1 "Walls" takes the second
                // branch and stores the new id; undo snapshots and deletes that category, and redo
                // then arrives here with the stored id and the snapshot's elements.
                if (cmdArgs.CategoryId != Guid.Empty)
                {
                    var cat = IxlaRia.IxlaRiaDoc.NewCategory(cmdArgs.String1, cmdArgs.CategoryId, cmdArgs.Colour);
                    // cmdArgs.Elements must be non-null on this path; CategoryDelete.Delete fills
                    // it.
                    foreach (var elem in cmdArgs.Elements)
                    {
                        cat.ElementAdd(elem);
                    }
                    return new AFTransactionEventArgs() { EventType = AFDataEventType.CategoryNew, Id1 = cat.Id };
                }
                else if (!string.IsNullOrEmpty(cmdArgs.String1))
                {
                    var cat = IxlaRia.IxlaRiaDoc.NewCategory(cmdArgs.String1, cmdArgs.Colour);
                    // register created category for later undo and redo
                    cmdArgs.CategoryId = cat.Id;
                    return new AFTransactionEventArgs() { EventType = AFDataEventType.CategoryNew, Id1 = cat.Id };
                }
                else { throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryCouldNotGetCreated)); }
            }
            catch (AFException) { throw; }
        }
    }
}
