/*
 * Sets an element's colour and repaints the Rhino objects whose attribute cell names that element.
 * UnExecute does the same with the stored old colour. Both directions first check that the
 * category and the element (found by id) exist, and throw a translated AFException if not. They
 * then call ColourObjects, which works per data set of the category.
 */
using System;
using System.Data;
using System.Linq;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using Rhino.DocObjects;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    internal class ElementChangeColour : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal ElementChangeColour(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc): base(AFDataSets, CmdArgs, doc)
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
                    AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(this.CmdArgs.CategoryId);

                    if (category.TryGetElement(this.CmdArgs.ElementId, out AFElement element))
                    {
                        // The colour is stored on the element before repainting, because
                        // ColourObjects reads element.Colour.
                        element.ChangeColour(this.CmdArgs.Colour);
                        this.ColourObjects(category, element);

                        AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                        {
                            Id1 = category.Id,
                            Id2 = element.Id,
                            EventType = AFDataEventType.ElementChangeColour
                        };

                        return transArgs;
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementWithIdNotInCategory, this.CmdArgs.ElementId.ToString(), category.Name));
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
        /// Undo mirrors Execute using OldColour, so the event type is ElementChangeColour in both
        /// directions.
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
        {
            try
            {
                if (IxlaRia.IxlaRiaDoc.ContainsCategory(this.CmdArgs.CategoryId))
                {
                    AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(this.CmdArgs.CategoryId);
                
                    if (category.TryGetElement(this.CmdArgs.ElementId, out AFElement element))
                    {
                        element.ChangeColour(this.CmdArgs.OldColour);
                        this.ColourObjects(category, element);

                        AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                        {
                            Id1 = category.Id,
                            Id2 = element.Id,
                            EventType = AFDataEventType.ElementChangeColour
                        };

                        return transArgs;
                    }
                    else
                    {
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(AF_Lang_Exception.ElementWithIdNotInCategory, this.CmdArgs.ElementId.ToString(), category.Name));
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
        /// Repaints objects in each data set of the category that has at least one attribute with
        /// ColourObjects set. Only the first such attribute per data set is used. An object is
        /// repainted when its row's cell in that column equals the element's cell string. It then
        /// takes the colour as its own object colour instead of following its layer.
        /// </summary>
        private void ColourObjects(AFCategory category, AFElement element)
        {
            try
            {
                var col = element.Colour.ToDrawingColor();

                foreach (AFDataSet dataSet in category.GetDataSets())
                {
                    if (dataSet.AttributeData.AttributeStore.Values.Any(a => a.ColourObjects))
                    {
                        // FirstOrDefault finds an attribute here, since Any has just confirmed one
                        // exists.
                        var attribute = dataSet.AttributeData.AttributeStore.Values.FirstOrDefault(a => a.ColourObjects);
                        var table = dataSet.GetDataTable();
                        // This uses the attribute's category id, giving e.g.
                        // "<categoryId>_<elementId>_Oak". Cells hold this same joined form.
                        string categoryString = attribute.CategoryId.ToString() + "_" + element.Id.ToString() + "_" + element.Name;
                        foreach (var rhObj in dataSet.GetModelComponents().OfType<RhinoObject>())
                        {
                            // Rows.Find searches the table's primary key by the Rhino object id. A
                            // table without a primary key throws MissingPrimaryKeyException, which
                            // is wrapped below.
                            var row = table.Rows.Find(rhObj.Id);
                            string cellCategoryString = row.Field<string>(attribute.Name);

                            // Null or empty cells belong to no element and are skipped.
                            // string.Equals compares ordinally, so the name part must match
                            // exactly, including case.
                            if (!string.IsNullOrEmpty(cellCategoryString) && cellCategoryString.Equals(categoryString))
                            {
                                rhObj.Attributes.ObjectColor = col;
                                rhObj.Attributes.ColorSource = ObjectColorSource.ColorFromObject;
                                // CommitChanges writes the changed attributes back to the object
                                // in the Rhino document.
                                rhObj.CommitChanges();
                            }
                        }

                        // The views are redrawn once per data set after all its objects are
                        // changed, not once per object.
                        IxlaRia.IxlaRiaDoc.RhinoDocument.Views.Redraw();
                    }
                }

            }
            catch (ArgumentNullException ane)
            {
                // The listed framework exceptions are each wrapped in AFException. Any other
                // exception propagates unchanged.
                throw new AFException(ane);
            }
            catch (FormatException fe)
            {
                throw new AFException(fe);
            }
            catch (InvalidCastException ice)
            {
                throw new AFException(ice);
            }
            catch (IndexOutOfRangeException ioore)
            {
                throw new AFException(ioore);
            }
            catch (NullReferenceException nre)
            {
                throw new AFException(nre);
            }
            catch (MissingPrimaryKeyException mpke)
            {
                throw new AFException(mpke);
            }
            catch (AFException)
            {
                throw;
            }
        }

        #endregion
    }
}
