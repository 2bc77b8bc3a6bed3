using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;

using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxlaRia.Kernel.Commands
{
  /// <summary>
  /// 
  /// </summary>
  internal class AttributeUpdateValues : IxlaRiaAbstractCommand
  {
    /// <summary>
    /// 
    /// </summary>
    internal AttributeUpdateValues( AFDataSetMap dataSetMap, IAFCommandArguments cmdArgs, RhinoDoc doc ) : base( dataSetMap, cmdArgs, doc ) { }

    /// <summary>
    /// Writes the new values in DictNew (object id to value) and stores the old ones in DictOld for
    /// undo. For object-property coordinate columns, point objects are moved by the change in
    /// value.
    /// </summary>
    internal override AFTransactionEventArgs Execute()
    {
      try
      {
        AFDataSet dataSet = DataSetMap.GetDataSet( CmdArgs.DataSetName );

        if ( dataSet != null )
        {
          AFAttribute attribute = dataSet.GetAttribute( CmdArgs.AttributeName );

          // store data for undo operation
          CmdArgs.DictOld = new Dictionary<Guid, object>();

          // get all values for attribute
          DataTable table = dataSet.GetAttributeData( attribute.Name );

          // iterate over to update values
          foreach ( var entry in CmdArgs.DictNew )
          {
            // build select statement
            string select = "ID = '" + entry.Key.ToString() + "'";
            // Rows are selected by id text. An id with no row adds no DictOld entry, and the point
            // move below then fails on the missing key.
            DataRow[] rows = table.Select( select );
            // old value can be determined
            foreach ( DataRow row in rows )
            {
              object old = row[ attribute.Name ];
              // A duplicate row for one id would throw here, since Add rejects a key that already
              // exists.
              CmdArgs.DictOld.Add( entry.Key, old );
            }
            // if dataset is linked to rhino custom object properties
            if ( dataSet.Settings.HasUserStrings )
            {
              // set the related object property of the dataset item
              Rhino.DocObjects.RhinoObject rhinoObject = IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.FindId( entry.Key );
              if ( rhinoObject != null )
              {
                var userStringKey = StringExtensions.GetUserStringKey( dataSet.Name, attribute.Name );
                var userStringValue = StringExtensions.GetUserStringValue( attribute, entry.Value );
                // The user string is written before the table update, so both hold the new value.
                rhinoObject.Attributes.SetUserString( userStringKey, userStringValue );
              }
            }
          }

          // On redo the host moves the points itself.
          if ( attribute.AttributeType == AFAttributeType.ObjectProperty && !IxlaRia.IxlaRiaDoc.RedoActive )
          {
            foreach ( var entry in CmdArgs.DictNew )
            {
              if ( IxlaRia.IxlaRiaDoc.ModelComponents.ContainsComponentId( entry.Key ) )
              {
                RhinoObject item = IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.FindId( entry.Key );

                switch ( item.ObjectType )
                {
                  case ObjectType.Point:
                    if ( CmdArgs.DictOld[ entry.Key ] != null && CmdArgs.DictOld[ entry.Key ] != DBNull.Value && entry.Value != null )
                    {
                      // Example: old X of 2.5 and new X of 4 give a move of +1.5 along X. The
                      // values are parsed with IxlaRia.CI so that decimal separators are read the
                      // same way in both.
                      double deltax = Convert.ToDouble( entry.Value, IxlaRia.CI ) - Convert.ToDouble( CmdArgs.DictOld[ entry.Key ], IxlaRia.CI );
                      Vector3d vec = new Vector3d( );
                      // Any other property type leaves the vector at zero, so the translation does
                      // not move the point.
                      switch ( attribute.ObjectProperty.ObjectPropertyType )
                      {
                        case AFObjectPropertyType.XValue:
                          vec = new Vector3d( deltax, 0, 0 );
                          break;
                        case AFObjectPropertyType.YValue:
                          vec = new Vector3d( 0, deltax, 0 );
                          break;
                        case AFObjectPropertyType.ZValue:
                          vec = new Vector3d( 0, 0, deltax );
                          break;
                      }
                      var xform = Transform.Translation( vec );

                      // The object is replaced by the moved copy, which returns a new id or
                      // Guid.Empty on failure; the view is redrawn only after a change.
                      var newObjectId = IxlaRia.IxlaRiaDoc.RhinoDocument.Objects.Transform( item.Id, xform, true );
                      if ( newObjectId != Guid.Empty )
                      {
                        IxlaRia.IxlaRiaDoc.RhinoDocument.Views.Redraw();
                      }
                    }
                    break;
                }
              }
            }
          }

          // The table is updated only after the geometry has moved, because the old values are
          // needed to work out each delta.
          dataSet.UpdateAttributeValues( CmdArgs.DictNew, attribute );

          // return result as transaction event
          AFTransactionEventArgs result = new AFTransactionEventArgs
          {
            DataSet = dataSet,
            IsUIUpdate = CmdArgs.IsUIUpdate,
            EventType = AFDataEventType.AttributeUpdateValue
          };

          return result;

        }
        throw new ArgumentNullException( "dataSet", IxlaRia.GetTranslationString( AF_Lang_Exception.ArgumentNullException ) );
      }
      catch ( AFException Exception ) {
        throw;
      }
    }

    internal override AFTransactionEventArgs UnExecute()
    {
      try
      {
        // create command data
        AFDataSet dataSet = DataSetMap.GetDataSet( CmdArgs.DataSetName );
        var attribute = dataSet.GetAttribute( CmdArgs.AttributeName );

        // The host moves a point back itself from its own undo record, so only the old values are
        // written back, including those of ids that have no linked object.
        dataSet.UpdateAttributeValues( CmdArgs.DictOld, attribute );

        // return result as transaction event
        AFTransactionEventArgs result = new AFTransactionEventArgs
        {
          DataSet = dataSet,
          IsUIUpdate = CmdArgs.IsUIUpdate,
          EventType = AFDataEventType.AttributeUpdateValue
        };

        return result;
      }
      catch ( AFException Exception ) {
        throw;
      }
    }
  }
}
