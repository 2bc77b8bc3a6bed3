/*
 * Maps a transaction event to the object that carries it out: Build switches on the event type and
 * constructs the matching transaction, passing the dataset map, event arguments and document
 * through unchanged.
 */
using Rhino;
using Rhino.DocObjects;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.IO;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Records;

namespace IxlaRia.Kernel.Transactions
{
    internal abstract class AFTransactionBuilder
    {
        #region Static Methods
        //Abstract Factory
        internal static AbstractAFTransaction Build(AFDataSetMap dataSetMap, AFTransactionEventArgs transArgs, RhinoDoc doc)
    {
      switch (transArgs.EventType)
      {
        case AFDataEventType.TransactionDataSetAddTo:
          return new DataSetAddTo(dataSetMap, transArgs, doc);
        case AFDataEventType.TransactionDataSetCopyTo:
          return new DataSetCopyTo(dataSetMap, transArgs, doc);
        case AFDataEventType.TransactionDataSetRemoveFrom:
          return new DataSetRemoveFrom(dataSetMap, transArgs, doc);
        case AFDataEventType.SchemaAPI:
          return new LoadAPISchema(dataSetMap, transArgs, doc);
        case AFDataEventType.RhinoObjectAttributeChanged:
          return new RhinoObjectAttributeChanged(dataSetMap, transArgs, doc);
        // Any other event type, such as SchemaLoad or None, yields null, so callers must check the
        // result before using it.
        default:
          return null;
      }
        }
        #endregion
    }
}
