/*
 * Renames an element within a category, with String2 as the current name and String1 as the new
 * one. UnExecute swaps the two to rename it back. Both directions return an ElementRename event
 * carrying every data set of the category, the new and old names, and the category and element
 * ids.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.IxlaRiaData;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang;
using Rhino;

namespace IxlaRia.Kernel.Commands
{
    internal class ElementRename : IxlaRiaAbstractCommand
    {
        #region Constructors

        internal ElementRename(AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc): base(AFDataSets, CmdArgs, doc)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Nothing is saved to CmdArgs here, so undo depends on String1 and String2 still holding
        /// the two names.
        /// </summary>
        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(this.CmdArgs.CategoryId);
                AFElement element = category.ElementRename(this.CmdArgs.String2, this.CmdArgs.String1);

                AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                {
                    DataSets = category.GetDataSets(),
                    EventType = AFDataEventType.ElementRename,
                    DataSetName = this.CmdArgs.String1,
                    DataSetNameOld = this.CmdArgs.String2,
                    Id1 = category.Id,
                    Id2 = element.Id
                };

                return transArgs;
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
                AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(this.CmdArgs.CategoryId);
                // The arguments are swapped: the element now named String1 goes back to String2.
                // The event's new and old name fields swap with them.
                AFElement element = category.ElementRename(this.CmdArgs.String1, this.CmdArgs.String2);

                AFTransactionEventArgs transArgs = new AFTransactionEventArgs
                {
                    DataSets = category.GetDataSets(),
                    EventType = AFDataEventType.ElementRename,
                    DataSetName = this.CmdArgs.String2,
                    DataSetNameOld = this.CmdArgs.String1,
                    Id1 = category.Id,
                    Id2 = element.Id
                };

                return transArgs;
            }
            catch (AFException)
            {
                throw;
            }
        }

        #endregion
    }
}
