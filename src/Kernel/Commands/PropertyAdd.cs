/*
 * Adds a named property to one element of a category and serves as the undo of PropertyRemove,
 * whose Remove step fills CmdArgs with the property's id, type and value so that Add can restore
 * it. Execute and UnExecute both work on the shared CmdArgs object: Execute calls Add, UnExecute
 * calls PropertyRemove.Remove, and the removal records what a following redo needs. Each path
 * either returns an event naming the category, element and property, or throws AFException.
 */
using IxlaRia.Kernel.IxlaRiaDocument;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using System;

namespace IxlaRia.Kernel.Commands
{
    internal class PropertyAdd : IxlaRiaAbstractCommand
    {
        #region Fields

        #endregion //Fields

        #region Constructors

        internal PropertyAdd(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) : base(AFDataSets, CmdArgs, doc)
        {
        }
        #endregion //Constructors

        #region Methods

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                return Add(CmdArgs);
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
                return PropertyRemove.Remove(CmdArgs);
            }
            catch (AFException)
            {
                throw;
            }
        }
        /// <summary>
        /// String1 is the property name. When Guid1 is set, as it is after Remove recorded it, the
        /// property is recreated with that id, the type in PropertyType and the value stored in
        /// OldData. Otherwise a new property is created with no initial value. An empty or null
        /// name, or an element id not found in the category, ends in AFException.
        /// </summary>
        internal static AFTransactionEventArgs Add(IAFCommandArguments cmdArgs)
        {
            try
            {
                var category = IxlaRia.IxlaRiaDoc.GetCategory(cmdArgs.CategoryId);
                if (category.TryGetElement(cmdArgs.ElementId, out var element))
                {
                    if (!string.IsNullOrEmpty(cmdArgs.String1))
                    {
                        if (cmdArgs.Guid1 != Guid.Empty)
                        {
                            var type = cmdArgs.PropertyType;
                            element.PropertyAdd(cmdArgs.String1, cmdArgs.Guid1, type, cmdArgs.OldData);
                        }
                        else
                        {
                            element.PropertyAdd(cmdArgs.String1, cmdArgs.PropertyType, null);
                        }

                        return new AFTransactionEventArgs
                        {
                            EventType = AFDataEventType.PropertyAdd,
                            Id1 = category.Id,
                            Id2 = element.Id,
                            DataSetName = cmdArgs.String1
                        };
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                             Lang.Enum.AF_Lang_Exception.ElementWithIdNotInCategory, new string[2] { cmdArgs.ElementId.ToString(), category.Name }));
                    }

                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                         Lang.Enum.AF_Lang_Exception.CategoryIdDoesNotExist, new string[1] { cmdArgs.CategoryId.ToString() }));
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Any other exception is wrapped, so callers only have to handle AFException.
                throw new AFException(e);
            }
        }
        #endregion //Methods
    }
}
