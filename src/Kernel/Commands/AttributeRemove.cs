/*
 * Removes an attribute column from a named dataset, and puts it back on undo. Execute checks that
 * the dataset and the attribute exist, and copies the attribute's id, type, category id,
 * auto-increment flag and object property type into CmdArgs. It then keeps the removed column data
 * as OldData and, for datasets with user strings, deletes that attribute's user string from each
 * model component. UnExecute rebuilds the attribute from those same CmdArgs fields and restores
 * the stored values. The two methods share state only through CmdArgs, so UnExecute depends on an
 * earlier Execute having filled it.
 */
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;

using Rhino;

using System;
using System.Data;

namespace IxlaRia.Kernel.Commands
{
  /// <summary>
  /// 
  /// </summary>
  internal class AttributeRemove : IxlaRiaAbstractCommand
  {
    /// <summary>
    /// 
    /// </summary>
    internal AttributeRemove( AFDataSetMap dataSetMap, IAFCommandArguments CmdArgs, RhinoDoc doc ) : base( dataSetMap, CmdArgs, doc ) { }

    internal override AFTransactionEventArgs Execute()
    {
      try
      {
        // does dataset name exist?
        if ( !DataSetMap.Contains( CmdArgs.DataSetName ) )
        {
          throw new AFException( AFExceptionCode.Failed, IxlaRia.GetTranslationString( AF_Lang_Information.DataSetWithNameNotFound, CmdArgs.DataSetName ) );
        }

        // does dataset contain the attribute to remove
        AFDataSet dataSet = DataSetMap.GetDataSet( CmdArgs.DataSetName );
        if ( !dataSet.ContainsAttribute( CmdArgs.AttributeName ) )
        {
          // A missing attribute raises an Information-level exception, while a missing dataset
          // above raises Failed.
          throw new AFException( AFExceptionCode.Information, IxlaRia.GetTranslationString( AF_Lang_Information.AttributeDoesNotExistInDataSet, CmdArgs.AttributeName, dataSet.Name ) );
        }

        AFAttribute attribute = dataSet.GetAttribute( CmdArgs.AttributeName );

        // store data for undo operation
        CmdArgs.Id = attribute.Id;
        // These copies are the values UnExecute hands to AttributeAdd. A property not copied here
        // is not taken from the removed attribute on undo.
        CmdArgs.AttributeType = attribute.AttributeType;
        CmdArgs.CategoryId = attribute.CategoryId;
        CmdArgs.IsSequential = attribute.IsAutoIncrement;
        CmdArgs.ObjectPropertyType = attribute.ObjectProperty.ObjectPropertyType;

        // above operations are not collidable, so they must execute without checking
        CmdArgs.OldData = dataSet.AttributeRemove( attribute.Name );

        // if dataset is linked to rhino custom object properties
        if ( dataSet.Settings.HasUserStrings )
        {
          // iterate dataset items and remove related object properties
          foreach ( Rhino.DocObjects.RhinoObject rhinoObject in dataSet.GetModelComponents() )
          {
            // The key is built only from the dataset and attribute names, so it is the same for
            // every object. The local attribute still holds the name after its column has been
            // removed.
            var userStringKey = StringExtensions.GetUserStringKey( dataSet.Name, attribute.Name );
            rhinoObject.Attributes.DeleteUserString( userStringKey );
          }
        }

        // return result as transaction event
        AFTransactionEventArgs result = new AFTransactionEventArgs
        {
          EventType = AFDataEventType.DataSetUpdate,
          DataSet = dataSet
        };

        return result;
      }
      catch ( AFException Exception ) {
        throw;
      }
    }

    internal override AFTransactionEventArgs UnExecute()
    {
      try
      {
        // does dataset name exist?
        if ( !DataSetMap.Contains( CmdArgs.DataSetName ) )
        {
          throw new AFException( AFExceptionCode.Failed, IxlaRia.GetTranslationString( AF_Lang_Information.DataSetWithNameNotFound, CmdArgs.DataSetName ) );
        }

        AFDataSet dataSet = DataSetMap.GetDataSet( CmdArgs.DataSetName );
        if ( !dataSet.ContainsAttribute( CmdArgs.AttributeName ) )
        {
          // Only a category attribute gets its category id back. Every other type is re-added with
          // Guid.Empty, whatever CmdArgs.CategoryId holds.
          Guid categoryId = Guid.Empty;
          if ( CmdArgs.AttributeType == AFAttributeType.Category )
          {
            categoryId = CmdArgs.CategoryId;
          }

          // add attribute
          AFAttribute restoredAttribute = dataSet.AttributeAdd( CmdArgs.AttributeName, CmdArgs.Id, CmdArgs.AttributeType, CmdArgs.ObjectPropertyType, categoryId, CmdArgs.DefaultForBoolean, CmdArgs.IsSequential );

          // If OldData is null, is not a DataTable, or lacks the column, the attribute is re-added
          // with no values restored.
          if ( CmdArgs.OldData is DataTable restoredColumn && restoredColumn.Columns.Contains( CmdArgs.AttributeName ) )
          {
            // restore original data
            dataSet.RestoreData( restoredColumn, restoredAttribute );
          }

          // return result as transaction event
          AFTransactionEventArgs result = new AFTransactionEventArgs
          {
            EventType = AFDataEventType.DataSetUpdate,
            DataSet = dataSet
          };

          return result;
        }
        else
        {
          // Undo does not run if an attribute with the same name is already back in the dataset.
          // In that case it raises an Information-level exception instead.
          throw new AFException( AFExceptionCode.Information, IxlaRia.GetTranslationString( AF_Lang_Information.AttributeAlreadyInDataSet, CmdArgs.DataSet.Name, CmdArgs.AttributeName ) );
        }
      }
      catch ( AFException Exception ) {
        throw;
      }
    }
  }
}
