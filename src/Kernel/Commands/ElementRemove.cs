/*
 * Removes an element from a category by name, and ElementAdd.Add serves as the undo. Remove stores
 * in CmdArgs everything Add needs to rebuild the element: the element itself, its id in Guid1, its
 * colour, and the map the category returns from data set id to object ids.
 */
using System;
using System.Collections.Generic;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    internal class ElementRemove : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal ElementRemove(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc): base(AFDataSets, CmdArgs, doc)
        {
        }

        #endregion

        #region Methods

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                return ElementRemove.Remove(this.CmdArgs);
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal override AFTransactionEventArgs UnExecute()
        {
            // Undo depends on Remove having run first. Add takes its restore path only when Guid1
            // holds the removed element's id.
            return ElementAdd.Add(this.CmdArgs);
        }

        internal static AFTransactionEventArgs Remove(IAFCommandArguments cmdArgs)
        {
            try
            {
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(cmdArgs.CategoryId);

                // String1 is the element name. An unknown name throws a translated AFException
                // that names the category.
                if (category.TryGetElement(cmdArgs.String1, out AFElement element))
                {
                    cmdArgs.OldData = element;
                    // The returned map gives, per data set id, the object ids that Add later
                    // targets when it writes cells back.
                    cmdArgs.DSIdRhObjIds = category.ElementRemove(element.Id);
                    cmdArgs.Guid1 = element.Id;
                    cmdArgs.Colour = element.Colour;

                    AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                    {
                        DataSets = category.GetDataSets(),
                        EventType = AFDataEventType.ElementRemove,
                        Id1 = category.Id,
                        Id2 = element.Id
                    };

                    return transArgs;
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementWithNameNotInCategory, cmdArgs.String1, category.Name));
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new AFException(e);
            }
        }

        #endregion
    }
}
