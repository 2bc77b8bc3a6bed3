/*
 * Updates a category by deleting it and recreating it under the same Id with a new name and
 * colour, then merging the property types its elements carry into the document and re-adding those
 * elements. Execute keeps the original category and the pre-change property types in the command
 * arguments, and UnExecute reads them back, so undo depends on the same arguments object that
 * Execute filled. Both methods work on the document reached through IxlaRia.IxlaRiaDoc, not on the
 * data set map given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Kernel.Commands
{
    internal class CategoryUpdate : IxlaRiaAbstractCommand
    {
        internal CategoryUpdate(AFDataSetMap map, IAFCommandArguments args, Rhino.RhinoDoc doc) : base(map, args, doc)
        {

        }

        internal override AFTransactionEventArgs Execute()
        {
            // 0) Validate
            // 1) Replace old properties of each element with new property --> existing properties should remain untouched! !!!
            // 2) Delete old category
            // 3) Create new category with same Id and new name
            // 4) New category gets old elements
            // 6) event

            try
            {
                // An empty CategoryId skips all work and falls through to the
                // CategoryIdDoesNotExist exception at the end.
                if (this.CmdArgs.CategoryId != Guid.Empty)
                {
                    // 0)
                    var oldCategory = IxlaRia.IxlaRiaDoc.GetCategory(this.CmdArgs.CategoryId);
                    // Stored before the delete so UnExecute can rebuild the category with its
                    // original name, Id, colour and elements.
                    this.CmdArgs.RollbackCategory = oldCategory;

                    // 2)
                    if (IxlaRia.IxlaRiaDoc.DeleteCategory(oldCategory.Id))
                    {
                        // 3)
                        var newCategory = IxlaRia.IxlaRiaDoc.NewCategory(this.CmdArgs.String1, this.CmdArgs.CategoryId,
                            this.CmdArgs.Colour);

                        // 1)
                        this.CmdArgs.RollbackPropertyTypes = new List<AFPropertyType>();
                        // Flattens every property of every passed element into its property type,
                        // so a type used by several properties or elements comes up once per use.
                        // Although numbered 1), this runs after the category has been recreated.
                        foreach (var propType in this.CmdArgs.Elements.Select(e => e.Properties.Select(p => p.Value.PropertyType)).SelectMany(x => x))
                        {
                            // Case one, the Id is already in the document: the stored type is
                            // changed in place. Example: a stored type named Length, given an
                            // incoming type with the same Id named Len and another base type,
                            // becomes Len with that base type, while the copy taken first keeps
                            // Length and the old base type for undo.
                            if (IxlaRia.IxlaRiaDoc.ContainsPropertyType(propType.Id))
                            {
                                var oldPropertyType = IxlaRia.IxlaRiaDoc.GetPropertyType(propType.Id);
                                var oldPropertyTypeShallowCopy = oldPropertyType.ShallowCopy();
                                oldPropertyType.Rename(propType.Name);
                                oldPropertyType.ChangeType(propType.BaseType);
                                this.CmdArgs.RollbackPropertyTypes.Add(oldPropertyTypeShallowCopy);
                            }
                            else if(IxlaRia.IxlaRiaDoc.ListActivePropertyTypeNames().Contains(propType.Name))
                            {
                                // Case two, a different Id but a name that is already active: the
                                // stored type is removed and the incoming one added, and the
                                // removed object itself is kept so undo can add it back with its
                                // own Id.
                                var oldPropertyTypeWithSameName = IxlaRia.IxlaRiaDoc.GetPropertyType(propType.Name);
                                IxlaRia.IxlaRiaDoc.DeletePropertyType(oldPropertyTypeWithSameName.Id);
                                IxlaRia.IxlaRiaDoc.NewPropertyType(propType);
                                this.CmdArgs.RollbackPropertyTypes.Add(oldPropertyTypeWithSameName);
                            }
                            else
                            {
                                // Case three, neither Id nor name is known: the incoming type is
                                // added and nothing is recorded for undo.
                                IxlaRia.IxlaRiaDoc.NewPropertyType(propType);
                            }
                        }



                        // 4)
                        foreach (var e in this.CmdArgs.Elements)
                        {
                            // Elements come from the arguments, not from the deleted category, so
                            // the recreated category holds the passed elements.
                            newCategory.ElementAdd(e);
                        }

                        // 6)
                        var evt = new AFTransactionEventArgs()
                        {
                            EventType = AFDataEventType.CategoryUpdate,
                            DataSetName = newCategory.Name
                        };
                        // The event names the data set by the new category name.
                        return evt;
                    }


                    // Reached when DeleteCategory returns false; nothing has been recreated or
                    // changed yet, though RollbackCategory is already set.
                    throw new AFException(AFExceptionCode.Failed,
                        IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryCouldNotGetDeleted, oldCategory.Name));
                }

                throw new AFException(AFExceptionCode.Failed,
                    IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryIdDoesNotExist, this.CmdArgs.CategoryId.ToString()));

            }
            catch (AFException)
            {
                throw;
            }

        }

        /// <summary>
        /// Undo deletes the recreated category and every property type its elements use. It then
        /// re-adds the rollback copies of the property types that existed before Execute, and the
        /// original category with its elements from RollbackCategory.
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
        {
            // 0) Validate
            // 1) Delete category with same name
            // 2) Delete categories properties
            // 3) Recreate the original category with its elements
            // 5) Event

            try
            {
                // Looks up the recreated category by the Id Execute kept, so this needs a
                // completed Execute on the same arguments.
                var newCategory = IxlaRia.IxlaRiaDoc.GetCategory(this.CmdArgs.CategoryId); 


                // 1)
                var removeNewCategory = IxlaRia.IxlaRiaDoc.DeleteCategory(newCategory.Id);

                // If the delete fails, no property type or element is touched and the exception
                // reports the updated name.
                if (removeNewCategory)
                {

                    // 2)
                    foreach (var propType in newCategory.Elements.Select(e => e.Value.Properties.Select(p => p.Value.PropertyType)).SelectMany(x => x))
                    {
                        // Types added fresh in Execute stay deleted. Types updated in place come
                        // back here by Id; types replaced by name are restored after this loop.
                        IxlaRia.IxlaRiaDoc.DeletePropertyType(propType.Id);
                        // When the same Id was recorded more than once, FirstOrDefault re-adds the
                        // first copy, the one taken before any rename.
                        if (this.CmdArgs.RollbackPropertyTypes.Any(p => p.Id == propType.Id))
                        {
                            IxlaRia.IxlaRiaDoc.NewPropertyType(this.CmdArgs.RollbackPropertyTypes.FirstOrDefault(p => p.Id == propType.Id));
                        }
                    }

                    // The filter is evaluated lazily, checking ContainsPropertyType for each copy
                    // just before it would be added, so a copy whose Id is already back, from the
                    // loop above or an earlier pass here, is skipped.
                    foreach (var rollbackType in this.CmdArgs.RollbackPropertyTypes.Where(p => !IxlaRia.IxlaRiaDoc.ContainsPropertyType(p.Id)))
                    {
                        IxlaRia.IxlaRiaDoc.NewPropertyType(rollbackType);
                    }

                    // 3)
                    var oldCategory = IxlaRia.IxlaRiaDoc.NewCategory(this.CmdArgs.RollbackCategory.Name, this.CmdArgs.RollbackCategory.Id,
                        this.CmdArgs.RollbackCategory.Colour);
                    // Elements come from the stored original category, so the restored category
                    // gets its pre-update element set back.
                    foreach (var e in this.CmdArgs.RollbackCategory.Elements.Values)
                    {
                        oldCategory.ElementAdd(e);
                    }

                    // 5)
                    var evt = new AFTransactionEventArgs()
                    {
                        EventType = AFDataEventType.CategoryUpdate,
                        DataSetName = newCategory.Name
                    };

                    // DataSetName carries the updated name read from the category just deleted,
                    // not the restored original name.
                    return evt;
                }


                throw new AFException(AFExceptionCode.Failed,
                    IxlaRia.GetTranslationString(AF_Lang_Exception.CategoryCouldNotGetDeleted, newCategory.Name));
            }
            catch (AFException)
            {
                throw;
            }
        }
    }
}
