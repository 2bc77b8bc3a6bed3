/*
 * Renames a property on one element, with String2 as the current name and String1 as the new name.
 * Execute renames String2 to String1 and UnExecute renames String1 back to String2. Each is
 * guarded by the same two checks in mirrored order: the target name must not already exist on the
 * element, and the source name must exist. Both return a PropertyRename event that carries the old
 * and new names. Failed category or element lookups raise AFException without changing anything.
 */
using IxlaRia.Kernel.IxlaRiaDocument;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;

namespace IxlaRia.Kernel.Commands
{
    internal class PropertyRename : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal PropertyRename(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) : base(AFDataSets, CmdArgs, doc)
        {
        }
        #endregion //Constructors

        #region Methods

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                var category = IxlaRia.IxlaRiaDoc.GetCategory(CmdArgs.CategoryId);
                if (category != null)
                {
                    if (category.TryGetElement(CmdArgs.ElementId, out var element))
                    {
                        // The target name is checked first, so a rename never lands on another
                        // property's name. For example, renaming "Width" to "Height" fails if the
                        // element already has "Height".
                        if (element.ContainsProperty(CmdArgs.String1))
                            throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                                 Lang.Enum.AF_Lang_Exception.PropertyNameAlreadyExist, new string[2] { element.Name, CmdArgs.String1 }));
                        else
                        {
                            // The rename is performed only when the source name exists. If it is
                            // missing, the element is left untouched and AFException is thrown.
                            if (element.ContainsProperty(CmdArgs.String2))
                            {
                                element.PropertyRename(CmdArgs.String2, CmdArgs.String1);
                                return new AFTransactionEventArgs
                                {
                                    EventType = AFDataEventType.PropertyRename,
                                    Id1 = category.Id,
                                    Id2 = element.Id,
                                    DataSetNameOld = CmdArgs.String2,
                                    DataSetName = CmdArgs.String1
                                };
                            }
                            throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                                 Lang.Enum.AF_Lang_Exception.PropertyNameAlreadyExist, new string[2] { element.Name, CmdArgs.String2 }));
                        }
                    }
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                        Lang.Enum.AF_Lang_Exception.ElementWithIdNotInCategory, new string[2] { CmdArgs.ElementId.ToString(), category.Name }));
                }
                throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                    Lang.Enum.AF_Lang_Exception.CategoryIdDoesNotExist, new string[1] { CmdArgs.CategoryId.ToString() }));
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
                var category = IxlaRia.IxlaRiaDoc.GetCategory(CmdArgs.CategoryId);
                if (category != null)
                {
                    if (category.TryGetElement(CmdArgs.ElementId, out var element))
                    {
                        // Undo runs the checks in reverse. String2, the original name, must be
                        // free again before String1 is renamed back to it, so undo fails if
                        // something has since created a property with the original name.
                        if (element.ContainsProperty(CmdArgs.String2))
                            throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                                 Lang.Enum.AF_Lang_Exception.PropertyNameAlreadyExist, new string[2] { element.Name, CmdArgs.String2 }));
                        else
                        {
                            if (element.ContainsProperty(CmdArgs.String1))
                            {
                                // The returned event swaps DataSetNameOld and DataSetName relative
                                // to Execute, so it describes the rename from String1 back to
                                // String2.
                                element.PropertyRename(CmdArgs.String1, CmdArgs.String2);
                                return new AFTransactionEventArgs
                                {
                                    EventType = AFDataEventType.PropertyRename,
                                    Id1 = category.Id,
                                    Id2 = element.Id,
                                    DataSetNameOld = CmdArgs.String1,
                                    DataSetName = CmdArgs.String2
                                };
                            }
                            throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                                 Lang.Enum.AF_Lang_Exception.PropertyNameAlreadyExist, new string[2] { element.Name, CmdArgs.OldData.ToString() }));
                        }
                    }
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                        Lang.Enum.AF_Lang_Exception.ElementWithIdNotInCategory, new string[2] { CmdArgs.ElementId.ToString(), category.Name }));
                }
                throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                    Lang.Enum.AF_Lang_Exception.PropertyNameIsEmptyOrNull));
            }
            catch (AFException)
            {
                throw;
            }
        }

        #endregion //Methods
    }
}
