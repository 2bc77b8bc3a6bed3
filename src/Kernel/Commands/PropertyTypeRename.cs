/*
 * Renames a property type from String1 to String2, and back again on undo. Execute finds the type
 * by its current name String1, while UnExecute finds it by String2, so undo works only while the
 * type still carries the name Execute gave it. Both return a PropertyTypeRename event with the old
 * name, the new name and the type's id.
 */
using IxlaRia.Kernel.IxlaRiaDocument;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;

namespace IxlaRia.Kernel.Commands
{
    internal class PropertyTypeRename : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal PropertyTypeRename(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) : base(AFDataSets, CmdArgs, doc)
        {
        }
        #endregion //Constructors

        #region Methods

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                if (IxlaRia.IxlaRiaDoc.ContainsPropertyType(CmdArgs.String1))
                {
                    var pt = IxlaRia.IxlaRiaDoc.GetPropertyType(CmdArgs.String1);
                    pt.Rename(CmdArgs.String2);
                    return new AFTransactionEventArgs
                    {
                        EventType = AFDataEventType.PropertyTypeRename,
                        DataSetNameOld = CmdArgs.String1,
                        DataSetName = CmdArgs.String2,
                        Id1 = pt.Id
                    };
                }
                // If no type has the name String1, AFException is thrown and nothing is renamed.
                throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                     Lang.Enum.AF_Lang_Exception.PropertyTypeNameDoesNotExist, new string[1] { CmdArgs.String1 }));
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
                // Lookup is by the name Execute assigned. If no type carries that name any more,
                // undo throws AFException rather than renaming anything.
                if (IxlaRia.IxlaRiaDoc.ContainsPropertyType(CmdArgs.String2))
                {
                    var pt = IxlaRia.IxlaRiaDoc.GetPropertyType(CmdArgs.String2);
                    pt.Rename(CmdArgs.String1);
                    return new AFTransactionEventArgs
                    {
                        EventType = AFDataEventType.PropertyTypeRename,
                        DataSetNameOld = CmdArgs.String2,
                        DataSetName = CmdArgs.String1,
                        Id1 = pt.Id
                    };
                }
                throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                   Lang.Enum.AF_Lang_Exception.PropertyTypeNameDoesNotExist, new string[1] { CmdArgs.String1 }));
            }
            catch (AFException)
            {
                throw;
            }
        }
        #endregion //Methods
    }
}
