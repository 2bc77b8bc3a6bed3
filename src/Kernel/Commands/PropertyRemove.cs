/*
 * Removes a named property from an element and undoes PropertyAdd. Before removing, Remove writes
 * the property's id, type and current value into the shared CmdArgs, which lets PropertyAdd.Add
 * rebuild the same property with the same id and value when this command is undone. Execute calls
 * Remove and UnExecute calls Add, so repeated undo and redo keep overwriting and reading the same
 * three fields.
 */
using IxlaRia.Kernel.IxlaRiaDocument;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;

namespace IxlaRia.Kernel.Commands
{
    internal class PropertyRemove : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal PropertyRemove(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, Rhino.RhinoDoc doc) : base(AFDataSets, CmdArgs, doc)
        {
        }
        #endregion //Constructors

        #region Methods

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                return Remove(CmdArgs);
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
                return PropertyAdd.Add(CmdArgs);
            }
            catch (AFException)
            {
                throw;
            }
        }
        internal static AFTransactionEventArgs Remove(IAFCommandArguments cmdArgs)
        {
            try
            {
                var category = IxlaRia.IxlaRiaDoc.GetCategory(cmdArgs.CategoryId);
                if (category != null)
                {
                    if (category.TryGetElement(cmdArgs.ElementId, out var element))
                    {
                        if (element.TryGetProperty(cmdArgs.String1, out var Property))
                        {
                            // Recording the id, type and value in CmdArgs is what lets a later Add
                            // restore the property exactly. Without them, undo would create a
                            // fresh property with a new id and no value.
                            cmdArgs.Guid1 = Property.Id;
                            cmdArgs.PropertyType = Property.PropertyType;
                            cmdArgs.OldData = Property.Value;
                            element.ProperyRemove(cmdArgs.String1);
                            return new AFTransactionEventArgs
                            {
                                EventType = AFDataEventType.PropertyRemove,
                                Id1 = category.Id,
                                Id2 = element.Id,
                                DataSetName = Property.Name
                            };
                        }
                        // Reached only when the element exists but has no property named String1.
                        // Nothing is changed in that case.
                        throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                            Lang.Enum.AF_Lang_Exception.PropertyNameDoesNotExistInElement, new string[2] { cmdArgs.String1, element.Name }));
                    }
                    // Reached when the category exists but does not contain ElementId.
                    throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                        Lang.Enum.AF_Lang_Exception.ElementWithIdNotInCategory, new string[2] { cmdArgs.ElementId.ToString(), category.Name }));
                }
                throw new AFException(AFExceptionCode.Failed, IxlaRia.GetTranslationString(
                     Lang.Enum.AF_Lang_Exception.CategoryIdDoesNotExist, new string[1] { cmdArgs.CategoryId.ToString() }));
            }
            catch (AFException)
            {
                throw;
            }
        }
        #endregion //Methods
    }
}
