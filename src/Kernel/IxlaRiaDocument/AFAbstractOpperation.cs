/*
 * Declares the Execute and UnExecute pair that an undoable operation implements, each returning
 * event arguments.
 */
using IxlaRia.Kernel.Events;

namespace IxlaRia.Kernel.IxlaRiaDocument
{
    internal abstract class AFAbstractOpperation
    {
        #region Methods

        internal abstract AFTransactionEventArgs Execute();
        internal abstract AFTransactionEventArgs UnExecute();
        #endregion //Methods
    }
}
