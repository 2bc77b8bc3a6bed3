using IxlaRia.Kernel.IxlaRiaDocument;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.IxlaRiaData;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.DocObjects;
using Rhino;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;

namespace IxlaRia.Kernel.Transactions
{
  /// <summary>
  /// This represents an atomic transactional method abstraction for IxlaRia and Redo/Undo
  /// </summary>
  internal abstract class AbstractAFTransaction : AFAbstractOpperation
  {
    /// <summary>
    /// The geometry attribute dataset
    /// </summary>
    protected AFDataSetMap DataSetMap;

    /// <summary>
    /// This is the Rhino document the transaction acts on, held alongside the data set map so that
    /// undo and redo can reach both.
    /// </summary>
    protected RhinoDoc RhinoDocument;

    /// <summary>
    /// These are the event arguments describing this transaction, set once at construction and
    /// public so that listeners can read them.
    /// </summary>
    public AFTransactionEventArgs TransArgs;

    /// <summary>
    /// Initializes a new instance of the <see cref="AbstractAFTransaction"/> class.
    /// </summary>
    /// <param name="dataSetMap">The data set map.</param>
    /// <param name="transArgs">The trans arags.</param>
    /// <param name="doc">The document.</param>
    internal AbstractAFTransaction(AFDataSetMap dataSetMap, AFTransactionEventArgs transArgs, RhinoDoc doc)
    {
      DataSetMap = dataSetMap;
      TransArgs = transArgs;
      RhinoDocument = doc;
    }
  }
}
