/*
 * Copies an element from one category into another, and on undo removes the copy from the target
 * category. Execute reads the source category from CategoryId, the source element name from
 * String2, the target category from Guid1 and the requested name from String1. It then writes the
 * new element's id, colour and final name back into CmdArgs. UnExecute relies on that final name
 * to find the copy again.
 */
using System;
using System.Linq;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using System.Collections.Generic;
using System.Data;
using IxlaRia.Kernel.Types.Attributes;

namespace IxlaRia.Kernel.Commands
{
    internal class ElementCopy : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal ElementCopy(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc): base(AFDataSets, CmdArgs, doc)
        {
        }

        #endregion

        #region Methods

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                if (IxlaRia.IxlaRiaDoc.ContainsCategory(this.CmdArgs.CategoryId))
                {
                    AFCategory categorySource = IxlaRia.IxlaRiaDoc.GetCategory(this.CmdArgs.CategoryId);

                    // Both the named source element and the target category must exist. If either
                    // is missing, the exception below is thrown.
                    if (categorySource.ContainsElement(this.CmdArgs.String2) && IxlaRia.IxlaRiaDoc.ContainsCategory(this.CmdArgs.Guid1))
                    {
                        AFCategory categoryTarget = IxlaRia.IxlaRiaDoc.GetCategory(this.CmdArgs.Guid1);
                        // The copy's name can differ from the requested String1, so the name is
                        // taken from the returned element.
                        AFElement newElement = categorySource.ElementCopy(categoryTarget, this.CmdArgs.String2, this.CmdArgs.String1);
                        this.CmdArgs.ElementId = newElement.Id;
                        this.CmdArgs.Colour = newElement.Colour;
                        // UnExecute looks the copy up by String1, so String1 must hold the name
                        // the copy actually received.
                        this.CmdArgs.String1 = newElement.Name;
                        // Listeners receive the union of both categories' data set ids. Distinct
                        // drops a data set that appears in both.
                        IEnumerable<Guid> idSource = categorySource.GetDataSets().Select(d => d.Id);
                        IEnumerable<Guid> idTarget = categoryTarget.GetDataSets().Select(d => d.Id);

                        AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                        {
                            Ids = idSource.Concat(idTarget).Distinct().ToList(),
                            EventType = AFDataEventType.ElementCopy,
                            Id1 = categoryTarget.Id,
                            Id2 = newElement.Id
                        };

                        return transArgs;
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryIdDoesNotExist, this.CmdArgs.Guid1.ToString()));
                    }
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryIdDoesNotExist, this.CmdArgs.CategoryId.ToString()));
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes the copy by name from the target category (Guid1). It reports an ElementRemove
        /// event with the element name in DataSetName.
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                if (IxlaRia.IxlaRiaDoc.ContainsCategory(this.CmdArgs.Guid1))
                {
                    AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(this.CmdArgs.Guid1);

                    if (category.TryGetElement(this.CmdArgs.String1, out AFElement element))
                    {
                        // The element, the data set to object id map from ElementRemove and the
                        // colour are stored in the same CmdArgs fields that ElementAdd.Add reads
                        // to rebuild an element.
                        this.CmdArgs.OldData = element;
                        this.CmdArgs.DSIdRhObjIds = category.ElementRemove(element.Id);
                        this.CmdArgs.Colour = element.Colour;

                        AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                        {
                            DataSets = category.GetDataSets(),
                            EventType = AFDataEventType.ElementRemove,
                            DataSetName = this.CmdArgs.String1,
                            Id1 = category.Id
                        };

                        return transArgs;
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementWithNameNotInCategory, this.CmdArgs.String1, category.Name));
                    }
                }
                else
                {
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryIdDoesNotExist, this.CmdArgs.CategoryId.ToString()));
                }
            }
            catch (AFException)
            {
                throw;
            }
        }

        #endregion
    }
}
