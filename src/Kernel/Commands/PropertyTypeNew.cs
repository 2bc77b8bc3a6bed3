/*
 * Creates a property type named String1 with base type BasePropertyType, and undoes
 * PropertyTypeDelete. The id is kept in CmdArgs.Guid1, so deleting and recreating across undo and
 * redo reuse one id. Only a null or empty name is refused; every other call creates a type and
 * returns a PropertyTypeNew event with its name and id.
 */
using IxlaRia.Kernel.IxlaRiaDocument;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using System;

namespace IxlaRia.Kernel.Commands
{
    internal class PropertyTypeNew : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal PropertyTypeNew(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) : base(AFDataSets, CmdArgs, doc)
        {
        }
        #endregion //Constructors

        #region Methods

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                return New(CmdArgs);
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
                return PropertyTypeDelete.Delete(CmdArgs);
            }
            catch (AFException)
            {
                throw;
            }
        }
        internal static AFTransactionEventArgs New(IAFCommandArguments cmdArgs)
        {
            try
            {
                if (!string.IsNullOrEmpty(cmdArgs.String1))
                {
                    Types.Categories.AFPropertyType pt;
                    // A non-empty Guid1 means an id was recorded earlier, either by a previous New
                    // or by PropertyTypeDelete.Delete, and the type is recreated under it. For
                    // example, after a delete is undone, the type reappears with its old id.
                    if (cmdArgs.Guid1 != Guid.Empty)
                    {
                        pt = IxlaRia.IxlaRiaDoc.NewPropertyType(cmdArgs.String1, cmdArgs.Guid1, cmdArgs.BasePropertyType);
                    }
                    else
                    {
                        pt = IxlaRia.IxlaRiaDoc.NewPropertyType(cmdArgs.String1, cmdArgs.BasePropertyType);
                        // The first creation stores the generated id. A later undo, which calls
                        // Delete, and a redo, which runs New again, therefore refer to the same
                        // type.
                        cmdArgs.Guid1 = pt.Id;
                    }

                    return new AFTransactionEventArgs
                    {
                        EventType = AFDataEventType.PropertyTypeNew,
                        DataSetName = pt.Name,
                        Id1 = pt.Id
                    };
                }
                throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                     Lang.Enum.AF_Lang_Exception.PropertyTypeNameDoesNotExist, new string[1] { cmdArgs.String1 }));
            }
            catch (AFException)
            {
                throw;
            }
        }
        #endregion //Methods
    }
}
