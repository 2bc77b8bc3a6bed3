/*
 * Transaction for a change to a Rhino object's attributes. It does no work on data sets or the
 * document. Execute and UnExecute both hand back the incoming arguments unchanged.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.DocObjects;

using AD = IxlaRia.Kernel.Types.IxlaRiaData;

namespace IxlaRia.Kernel.Transactions {
	#region AFRhinoObjectAttributeChangedEvents
	internal class RhinoObjectAttributeChanged : AbstractAFTransaction {
		internal RhinoObjectAttributeChanged(Kernel.Types.DataSets.AFDataSetMap dataSetMap, AFTransactionEventArgs transArgs, RhinoDoc doc)
			: base(dataSetMap, transArgs, doc) { }

		internal override AFTransactionEventArgs Execute() {
			try {
				return TransArgs;
			}
			catch (AFException) {
				throw;
			}
		}

		/// <summary>
		/// Undo returns the same TransArgs instance that Execute returned.
		/// </summary>
		internal override AFTransactionEventArgs UnExecute() {
			try {
				return TransArgs;

			}
			catch (AFException) {
				throw;
			}
		}
	}
	#endregion
}
