/*
 * Adds an element to a category. With no id it creates a fresh element from a name and a colour.
 * With an id it rebuilds an element that ElementRemove.Remove took out. Remove leaves the
 * element's id, colour, old element and a map from data set id to object ids in CmdArgs. Add reads
 * these back to recreate the element under the same id, write its value back into the object cells
 * and copy its old properties. Execute calls Add and UnExecute calls Remove, so each command is
 * the other's undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    internal class ElementAdd : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal ElementAdd(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc): base(AFDataSets, CmdArgs, doc)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Redo also runs through Add. Once UnExecute has run Remove, Guid1 holds the element's id,
        /// so the next Execute takes the restoring branch.
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                return ElementAdd.Add(this.CmdArgs);
            }
            catch (AFException)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes the element named in String1 and fills CmdArgs with what a later Add needs.
        /// </summary>
        internal override AFTransactionEventArgs UnExecute()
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

        internal static AFTransactionEventArgs Add(IAFCommandArguments cmdArgs)
        {
            try
            {
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(cmdArgs.CategoryId);
                AFElement element;

                // A non-empty Guid1 marks a restore: the element is recreated under that id
                // instead of getting a new one.
                if (cmdArgs.Guid1 != Guid.Empty)
                {
                    element = category.ElementAdd(cmdArgs.String1, cmdArgs.Guid1, cmdArgs.Colour);

                    if (cmdArgs.DSIdRhObjIds != null)
                    {
                        foreach (KeyValuePair<Guid, List<Guid>> kvp in cmdArgs.DSIdRhObjIds)
                        {
                            AFDataSet dataSet = IxlaRia.IxlaRiaDoc.GetDataSet(kvp.Key);
                            var commandList = new List<string>();
                            // A cell value joins the category id, element id and name with
                            // underscores. For an element named Oak this gives
                            // "<categoryId>_<elementId>_Oak", the form ElementChangeColour also
                            // compares against.
                            string elementValue = category.Id.ToString() + "_" + cmdArgs.Guid1.ToString() + "_" + cmdArgs.String1;
                            // Every attribute column pointing at the category is restored, each only
                            // where Remove left it empty.
                            foreach (string attributeName in dataSet.AttributeData.AttributeStore.Where(a => a.Value.CategoryId == category.Id).Select(a => a.Key))
                            {
                                foreach (Guid id in kvp.Value)
                                {
                                    // Single quotes in the value are doubled so the SQL literal is
                                    // not cut short. There is one statement per column and object
                                    // id.
                                    string commandString = "UPDATE [" + dataSet.Name + "] SET [" + attributeName + "]='" + elementValue.Replace("'", "''") + "' WHERE [ID]='" + id.ToString() + "' AND [" + attributeName + "]='';";
                                    commandList.Add(commandString);
                                }
                            }

                            AFDataConnection.Instance.DoNonQueryTransaction(commandList);
                        }
                    }

                    // OldData holds the removed element when Remove ran. Its properties are added
                    // back so undoing a removal keeps them.
                    if (cmdArgs.OldData is AFElement oldElement)
                    {
                        foreach (AFProperty property in oldElement.Properties.Values)
                        {
                            element.PropertyAdd(property);
                        }
                    }
                }
                else
                {
                    // This overload takes no id, and no cells or properties are touched.
                    element = category.ElementAdd(cmdArgs.String1, cmdArgs.Colour);
                }

                AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                {
                    DataSets = category.GetDataSets(),
                    EventType = AFDataEventType.ElementAdd,
                    Id1 = category.Id,
                    Id2 = element.Id
                };

                return transArgs;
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
