/*
 * Renames an attribute in a dataset from String1 to String2, and back again on undo. Both
 * directions first require the dataset to exist. The rename then goes ahead only when the new name
 * is free, or when it differs from the old one only by letter case under the current culture. For
 * example, "width" to "Width" passes even if the dataset reports "Width" as present. Any other
 * clash raises an Information-level exception.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;

using System;

using Rhino;

namespace IxlaRia.Kernel.Commands
{
  /// <summary>
  /// 
  /// </summary>
  internal class AttributeRename : IxlaRiaAbstractCommand
  {
    /// <summary>
    /// 
    /// </summary>
    internal AttributeRename( AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc ) : base( AFDataSets, CmdArgs, doc ) { }

    /// <summary>  
    /// </summary>  
    internal override AFTransactionEventArgs Execute()
    {
      try
      {
        // does the dataset exist
        if ( !DataSetMap.Contains( CmdArgs.DataSetName ) )
        {
          throw new AFException( AFExceptionCode.Failed, IxlaRia.GetTranslationString( AF_Lang_Exception.DataSetDoesNotExist, CmdArgs.DataSetName ) );
        }

        // get dataset from map and rename attribute
        AFDataSet dataSet = DataSetMap.GetDataSet( CmdArgs.DataSetName );
        if ( !dataSet.ContainsAttribute( CmdArgs.String2 ) || CmdArgs.String1.Equals( CmdArgs.String2, StringComparison.CurrentCultureIgnoreCase ) )
        {
          dataSet.AttributeRename( CmdArgs.String1, CmdArgs.String2 );
        }
        else
        {
          throw new AFException( AFExceptionCode.Information, IxlaRia.GetTranslationString( AF_Lang_Information.AttributeAlreadyInDataSet, dataSet.Name, CmdArgs.String2 ) );
        }

        // create command to post document changes
        AFTransactionEventArgs result = new AFTransactionEventArgs
        {
          DataSet = dataSet,
          DataSetName = CmdArgs.String2,
          DataSetNameOld = CmdArgs.String1,
          EventType = AFDataEventType.DataSetUpdate
        };

        // DataSetName and DataSetNameOld carry the attribute's new and old names here, not dataset
        // names.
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
        if ( !DataSetMap.Contains( CmdArgs.DataSetName ) )
        {
          throw new AFException( AFExceptionCode.Failed, IxlaRia.GetTranslationString( AF_Lang_Exception.DataSetDoesNotExist, CmdArgs.DataSetName ) );
        }

        AFDataSet dataSet = DataSetMap.GetDataSet( CmdArgs.DataSetName );
        // This mirrors Execute with the names swapped: String1 is now the name that must be free.
        if ( !dataSet.ContainsAttribute( CmdArgs.String1 ) || CmdArgs.String2.Equals( CmdArgs.String1, StringComparison.CurrentCultureIgnoreCase ) )
        {

          dataSet.AttributeRename( CmdArgs.String2, CmdArgs.String1 );

          // create command to post document changes
          AFTransactionEventArgs result = new AFTransactionEventArgs
          {
            DataSet = dataSet,
            DataSetName = CmdArgs.String1,
            DataSetNameOld = CmdArgs.String2,
            EventType = AFDataEventType.DataSetUpdate
          };

          return result;
        }
        else
        {
          throw new AFException( AFExceptionCode.Information, IxlaRia.GetTranslationString( AF_Lang_Information.AttributeAlreadyInDataSet, dataSet.Name, CmdArgs.String1 ) );
        }
      }
      catch ( AFException Exception ) {
        throw;
      }
    }
  }
}
