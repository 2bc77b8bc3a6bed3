using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;

using Rhino;

using System.Data;

namespace IxlaRia.Kernel.Commands
{
  /// <summary>
  /// 
  /// </summary>
  internal class AttributeMove : IxlaRiaAbstractCommand
  {
    /// <summary>
    /// 
    /// </summary>
    internal AttributeMove( AFDataSetMap dataSetMap, IAFCommandArguments CmdArgs, RhinoDoc doc ) : base( dataSetMap, CmdArgs, doc ) { }

    /// <summary>  
    /// </summary>  
    internal override AFTransactionEventArgs Execute()
    {
      // Moves column String2 from this dataset into the dataset named String1. Both datasets must
      // already exist in the map.
      try
      {
        // create command data
        AFDataSet dataSet = DataSetMap.GetDataSet( CmdArgs.DataSetName );
        AFDataSet dataSetTarget = DataSetMap.GetDataSet( CmdArgs.String1 );
        // The source column is kept for undo: the target has no rows for the source's other members.
        CmdArgs.OldData = dataSet.GetAttributeData( CmdArgs.String2 );

        // move attribute to target dataset
        dataSet.AttributeMove( dataSetTarget, CmdArgs.String2 );

        // create command to post document changes
        AFTransactionEventArgs result = new AFTransactionEventArgs
        {
          DataSet = dataSet,
          DataSetName = CmdArgs.String1,
          EventType = AFDataEventType.DataSetUpdate
        };

        return result;
      }
      catch ( AFException Exception ) {
        throw;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    internal override AFTransactionEventArgs UnExecute()
    {
      try
      {
        // create command data
        AFDataSet dataSet = DataSetMap.GetDataSet( CmdArgs.DataSetName );
        // Undo moves attribute String2 back from the target dataset String1 and restores the source
        // column as it was.
        DataSetMap.GetDataSet( CmdArgs.String1 ).AttributeMove( dataSet, CmdArgs.String2 );
        dataSet.RestoreData( ( DataTable ) CmdArgs.OldData, dataSet.GetAttribute( CmdArgs.String2 ) );

        // create command to post document changes
        AFTransactionEventArgs result = new AFTransactionEventArgs
        {
          DataSet = dataSet,
          DataSetName = CmdArgs.String1,
          EventType = AFDataEventType.DataSetUpdate
        };

        return result;
      }
      catch ( AFException Exception ) {
        throw;
      }
    }
  }
}
