/*
 * Deletes a property type by name and undoes PropertyTypeNew. Delete records the deleted type's
 * base type and id in the shared CmdArgs. UnExecute then passes those same CmdArgs to
 * PropertyTypeNew.New, which reuses a non-empty Guid1 so the recreated type keeps its id. The
 * catch blocks in Execute and Delete rethrow ArgumentNullException, KeyNotFoundException and
 * AFException unchanged.
 */
using IxlaRia.Kernel.IxlaRiaDocument;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using System;
using System.Collections.Generic;

namespace IxlaRia.Kernel.Commands
{
    internal class PropertyTypeDelete : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal PropertyTypeDelete(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) : base(AFDataSets, CmdArgs, doc)
        {
        }
        #endregion //Constructors

        #region Methods

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                return Delete(CmdArgs);
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (KeyNotFoundException)
            {
                throw;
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
                return PropertyTypeNew.New(CmdArgs);
            }
            catch (AFException)
            {
                throw;
            }
        }
        internal static AFTransactionEventArgs Delete(IAFCommandArguments cmdArgs)
        {
            try
            {
                // String1 is the type name. A name the document does not report as containing ends
                // in AFException and deletes nothing.
                if (IxlaRia.IxlaRiaDoc.ContainsPropertyType(cmdArgs.String1))
                {
                    var pt = IxlaRia.IxlaRiaDoc.GetPropertyType(cmdArgs.String1);
                    IxlaRia.IxlaRiaDoc.DeletePropertyType(pt.Id);
                    // The base type and the id are saved so a later recreate has the same kind and id.
                    cmdArgs.BasePropertyType = pt.BaseType;
                    cmdArgs.Guid1 = pt.Id;
                    // The event's name and id are read from the type object fetched before the
                    // deletion.
                    var eventArgs = new AFTransactionEventArgs
                    {
                        DataSetName = pt.Name,
                        Id1 = pt.Id,
                        EventType = AFDataEventType.PropertyTypeDelete
                    };
                    return eventArgs;
                }
                throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                     Lang.Enum.AF_Lang_Exception.PropertyIdIsEmptyOrNull));
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (KeyNotFoundException)
            {
                throw;
            }
            catch (AFException)
            {
                throw;
            }
        }
        #endregion //Methods
    }
}
