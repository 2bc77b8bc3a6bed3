using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using Rhino;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace IxlaRia.Kernel.Commands
{
  /// <summary>
  /// 
  /// </summary>
  internal class AttributeCategorize : IxlaRiaAbstractCommand
  {
    /// <summary>
    /// 
    /// </summary>
    internal AttributeCategorize( AFDataSetMap AFDataSets, IAFCommandArguments CmdArgs, RhinoDoc doc ) : base( AFDataSets, CmdArgs, doc ) { }

    /// <summary>
    /// 
    /// </summary>
    internal override AFTransactionEventArgs Execute()
    {
      // Converts the string attribute into a category attribute: every distinct non-empty cell
      // value becomes a category element, and each row gets a reference of the form
      // "categoryId_elementId_name". Without OptionToggle the source column is removed afterwards
      // and the new column takes its name.
      try
      {
        // does dataset name exist?
        if ( !DataSetMap.Contains( CmdArgs.DataSetName ) )
        {
          throw new AFException( AFExceptionCode.Failed, IxlaRia.GetTranslationString( AF_Lang_Information.DataSetWithNameNotFound, CmdArgs.DataSetName ) );
        }

        // get dataset
        AFDataSet dataSet = DataSetMap.GetDataSet( CmdArgs.DataSetName );

        // does attribute exist in dataset?
        if ( !dataSet.ContainsAttribute( CmdArgs.AttributeName ) )
        {
          throw new AFException( AFExceptionCode.Failed, IxlaRia.GetTranslationString( AF_Lang_Information.AttributeDoesNotExistInDataSet, CmdArgs.AttributeName, dataSet.Name ) );
        }

        // is attribute of category type
        AFAttribute attributeToConvert = dataSet.GetAttribute( CmdArgs.AttributeName );
        if ( attributeToConvert.AttributeType != AFAttributeType.String )
        {
          throw new AFException( AFExceptionCode.Failed, IxlaRia.GetTranslationString( AF_Lang_Exception.AttributeOfWrongType, CmdArgs.AttributeName ) );
        }

        // get index of attribute after which the new attribute is to be inserted
        int attribIndex = dataSet.GetAttributeIndex( attributeToConvert.Name ) + 1;
        List<String> sqlCmds = new List<string>();
        AFCategory category;
        AFAttribute attribute;

        // RollbackCategory isn't null
        if ( CmdArgs.RollbackCategory != null )
        {
          // does category name exist in doc?
          if ( IxlaRia.IxlaRiaDoc.ContainsCategory( CmdArgs.RollbackCategory.Name ) )
          {
            throw new AFException( AFExceptionCode.Failed, IxlaRia.GetTranslationString( AF_Lang_Information.CategoryNameAlreadyExists, CmdArgs.RollbackCategory.Name ) );
          }

          // add category to document
          category = IxlaRia.IxlaRiaDoc.NewCategory( CmdArgs.RollbackCategory.Name, CmdArgs.RollbackCategory.Id, CmdArgs.RollbackCategory.Colour );
          // create new attribute for dataset
          attribute = dataSet.AttributeAddAtIndex( CmdArgs.String1, attribIndex, CmdArgs.Id, AFAttributeType.Category, AFObjectPropertyType.None, category.Id, null, false );
          // Redo path: the category and element ids are rebuilt from RollbackCategory, so cell
          // references written on the first run point at the same ids again.
          foreach ( AFElement catElem in CmdArgs.RollbackCategory.Elements.Values )
          {

            // add element to category based on rollback category
            category.ElementAdd( catElem );
            // Example: category id C, element id E and value "Oak" give the cell text "C_E_Oak".
            string elemString = category.Id.ToString() + '_' + catElem.Id.ToString() + '_' + catElem.Name;
            sqlCmds.Add( "UPDATE [" + dataSet.Name + "] SET [" + attribute.Name + "]='" + elemString.Replace( "'", "''" ) + "' WHERE [" + attributeToConvert.Name + "]='" + catElem.Name?.Replace( "'", "''" ) + "';" );
          }
        }
        else
        {
          // Records whether this run created the category, so undo deletes only a category it
          // added and never one that already existed.
          bool hasToBeRemoved = false;
          if ( IxlaRia.IxlaRiaDoc.ContainsCategory( attributeToConvert.Name ) )
          {
            // category exists, do nothing
            category = IxlaRia.IxlaRiaDoc.GetCategory( attributeToConvert.Name );
          }
          else
          {
            // create category
            category = IxlaRia.IxlaRiaDoc.NewCategory( attributeToConvert.Name, AFColourExtensions.GetRandom() );
            hasToBeRemoved = true;
          }

          // A fresh id is made on every first run; the redo path reuses the stored CmdArgs.Id
          // instead.
          CmdArgs.Id = Guid.NewGuid();
          attribute = dataSet.AttributeAddAtIndex( CmdArgs.String1, attribIndex, CmdArgs.Id, AFAttributeType.Category, AFObjectPropertyType.None, category.Id, null, false );

          // foreach value of attribute create element
          DataTable table = dataSet.GetDataTable();
          // Distinct values from the table, e.g. "A", "B", "A" and null give "A", "B" and null.
          // Null and empty values get no element below, so their rows keep an empty reference.
          List<String> catElementNames = table.AsEnumerable().Select( r => r.Field<String>( attributeToConvert.Name ) ).Distinct().ToList();

          if ( CmdArgs.Elements == null )
          {
            // Elements is kept across calls, and undo later removes these elements when the
            // category is not deleted as a whole.
            CmdArgs.Elements = new List<AFElement>();
          }
          // iterate over values 
          foreach ( string name in catElementNames )
          {
            // elements may be empty,  string cannot be null -> 'empty cell'
            if ( !String.IsNullOrEmpty( name ) )
            {
              AFElement element;

              // if the category already contains an element with the value of the respective cell as its name, don't add a new one
              if ( category.ContainsElement( name ) && category.TryGetElement( name, out element ) )
              {
                // the element already exists, so undo keeps it
              }
              else
              {
                // add new category element based on existing cell value
                element = category.ElementAdd( name, AFColourExtensions.GetRandom() );
                // Only an element added here is recorded, so undo removes it.
                CmdArgs.Elements.Add( element );
              }

              string elementString = category.Id.ToString() + '_' + element.Id.ToString() + '_' + name;

              // replace cell values of all attributes which match the category element name
              sqlCmds.Add( "UPDATE [" + dataSet.Name + "] SET [" + attribute.Name + "]='" + elementString.Replace( "'", "''" ) + "' WHERE [" + attributeToConvert.Name + "]='" + name.Replace( "'", "''" ) + "';" );
            }
          }
          // RollbackCategory is set only for a category created here. On redo it makes this
          // command recreate the category with the same id and colour.
          if ( hasToBeRemoved )
          {
            CmdArgs.RollbackCategory = category;
          }
        }

        // execute all collected sql commands
        dataSet.Transaction( sqlCmds );


        // Without OptionToggle the original column is removed and its data kept in OldData for
        // undo. The new column then takes the original name, so it has to be removed first to free
        // that name.
        if ( !CmdArgs.OptionToggle )
        {
          CmdArgs.OldData = dataSet.AttributeRemove( attributeToConvert.Name );
          dataSet.AttributeRename( attribute.Name, attributeToConvert.Name );
        }

        // return result as transaction event
        AFTransactionEventArgs result = new AFTransactionEventArgs
        {
          EventType = AFDataEventType.AttributeCategorize,
          DataSet = dataSet,
          Id1 = category.Id,

        };

        // Id1 carries the category id so listeners can refresh it.
        return result;
      }
      catch ( AFException Exception ) {
        throw;
      }
      catch ( ArgumentNullException e ) {
        throw new AFException( e );
      }
      catch ( InvalidCastException e ) {
        throw new AFException( e );
      }
      catch ( System.IndexOutOfRangeException e ) {
        throw new AFException( e );
      }
      catch ( System.NullReferenceException e ) {
        throw new AFException( e );
      }
    }

    /// <summary>
    /// 
    /// </summary>
    internal override AFTransactionEventArgs UnExecute()
    {
      // The reverse of Execute. Without OptionToggle the converted column, which now has the
      // original name, is dropped and the string column is rebuilt from OldData. With OptionToggle
      // only the added column is dropped. Either way a category this command created is deleted;
      // from one that was there before, only the elements it added are removed.
      try
      {
        // does dataset name exist?
        if ( !DataSetMap.Contains( CmdArgs.DataSetName ) )
        {
          throw new AFException( AFExceptionCode.Failed, IxlaRia.GetTranslationString( AF_Lang_Information.DataSetWithNameNotFound, CmdArgs.DataSetName ) );
        }

        // get dataset
        AFDataSet dataSet = DataSetMap.GetDataSet( CmdArgs.DataSetName );

        // The category attribute this command added (the converted one, or String1 beside the
        // original); its category is cleaned up below in both cases.
        AFAttribute convertedAttribute = null;

        // is insert controls is active, only remove attribute and category, don't restore
        if ( CmdArgs.OptionToggle == false )
        {

          // converted attribute exists?
          if ( !dataSet.ContainsAttribute( CmdArgs.AttributeName ) )
          {
            throw new AFException( AFExceptionCode.Failed, IxlaRia.GetTranslationString( AF_Lang_Information.AttributeDoesNotExistInDataSet, CmdArgs.AttributeName, dataSet.Name ) );
          }

          convertedAttribute = dataSet.GetAttribute( CmdArgs.AttributeName );
          // The index is read before removal so the restored string column returns to the same
          // position.
          int index = dataSet.GetAttributeIndex( convertedAttribute.Name );

          // remove attribute from dataset
          dataSet.AttributeRemove( convertedAttribute.Name );

          // restore attribute data from stored cmd argument
          if ( CmdArgs.OldData is DataTable d )
          {
            AFAttribute restoredAttribute = dataSet.AttributeAddAtIndex( CmdArgs.AttributeName, index, CmdArgs.Id, AFAttributeType.String, AFObjectPropertyType.None, Guid.Empty, null, false );

            // restore values of attribute from stored cmd argument
            List<string> sqlCmds = new List<string>();
            // Rows are matched by the translated ID column name, which has to match the key column
            // name in the stored table.
            string keyColumn = IxlaRia.GetTranslationString( AF_Lang_Constant.ID );
            foreach ( DataRow r in d.Rows )
            {
              // Restoring value by value through UPDATE needs the rows still present under the
              // same keys.
              string key = r.Field<string>( d.Columns[ keyColumn ] );
              string value = r.Field<string>( d.Columns[ restoredAttribute.Name ] );

              // prepare transaction
              sqlCmds.Add( "UPDATE [" + dataSet.Name + "] SET [" + restoredAttribute.Name + "]='" + value?.Replace( "'", "''" ) + "' WHERE [" + keyColumn + "]='" + key?.Replace( "'", "''" ) + "';" );
            }
            // execute transaction
            dataSet.Transaction( sqlCmds );
          }
        }
        else
        {
          // remove the dataset attribute from the dataset if it was added as a result of performing the category operation
          if ( !String.IsNullOrEmpty( CmdArgs.String1 ) && dataSet.ContainsAttribute( CmdArgs.String1 ) )
          {
            convertedAttribute = dataSet.GetAttribute( CmdArgs.String1 );
            dataSet.AttributeRemove( CmdArgs.String1 );
          }
        }

        // remove category from document if not colliding with existing category
        if ( ( CmdArgs.RollbackCategory != null ) && CmdArgs.RollbackCategory.Id == convertedAttribute?.CategoryId )
        {
          // The category is deleted as a whole only when this command created it, which the
          // matching ids show.
          IxlaRia.IxlaRiaDoc.DeleteCategory( convertedAttribute.CategoryId );
        }
        // remove all elements pointed to by attribute from category
        else if ( CmdArgs.Elements != null && convertedAttribute != null )
        {
          // An existing category is kept, and only the elements listed for this command are
          // removed from it.
          AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory( convertedAttribute.CategoryId );
          foreach ( AFElement element in CmdArgs.Elements )
          {
            if ( category.ContainsElement( element.Id ) )
            {
              // let the category remove the element - it will take care of any reference removal in the dataset itself
              category.ElementRemove( element.Id );
            }
          }
        }

        // prepare transaction event
        AFTransactionEventArgs result = new AFTransactionEventArgs
        {
          EventType = AFDataEventType.AttributeCategorize,
          DataSet = dataSet,
          Id1 = convertedAttribute?.CategoryId ?? Guid.Empty
        };

        return result;
      }
      catch ( AFException e )
      {
        throw;
      }
    }
  }
}
