/*
 * Changes a property type's name and base type in one step, and undoes the change from a snapshot
 * taken in Execute. Execute finds the type by the id in Guid1 and stores a restore action holding
 * its previous name and base type in _restore. It then applies String1 and BasePropertyType.
 * UnExecute runs that stored action.
 */
using IxlaRia.Kernel.IxlaRiaDocument;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;

namespace IxlaRia.Kernel.Commands
{
    internal class PropertyTypeUpdate : IxlaRiaAbstractCommand
    {

        /// <summary>
        /// Set only by Execute when Guid1 is non-empty. It captures the type object itself, so undo
        /// acts on that instance whatever its name is by then.
        /// </summary>
        private System.Action _restore;

        #region Constructors

        internal PropertyTypeUpdate(AFDataSetMap map, IAFCommandArguments args, Rhino.RhinoDoc doc) : base(map, args, doc)
        {
        }
        #endregion //Constructors

        #region Methods

        internal override AFTransactionEventArgs Execute()
        {
            try
            {
                // With an empty Guid1 nothing is changed and _restore keeps its previous value,
                // but the event is still returned.
                if (CmdArgs.Guid1 != System.Guid.Empty)
                {
                    var pt = IxlaRia.IxlaRiaDoc.GetPropertyType(CmdArgs.Guid1);
                    var oldName = pt.Name;
                    var oldBase = pt.BaseType;
                    _restore = () =>
                    {
                        pt.Rename(oldName);
                        // The base type is changed back only if it now differs, so undoing an
                        // update that kept the base type never calls ChangeType.
                        if (oldBase != pt.BaseType)
                        {
                            pt.ChangeType(oldBase);
                        }
                    };
                    pt.Rename(CmdArgs.String1);
                    if (CmdArgs.BasePropertyType != pt.BaseType)
                    {
                        pt.ChangeType(CmdArgs.BasePropertyType);
                    }
                }
                return new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.PropertyTypeUpdate
                };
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
                // Undo restores the old name and base type captured in Execute.
                if (_restore != null)
                {
                    _restore();
                }
                return new AFTransactionEventArgs
                {
                    EventType = AFDataEventType.PropertyTypeUpdate
                };
            }
            catch (AFException)
            {
                throw;
            }
        }
        #endregion //Methods
    }
}
