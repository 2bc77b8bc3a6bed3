/*
 * Defines a hidden base Rhino command from which the plug-in's editing commands derive: it takes
 * its name from the AFEnglishName field, turns that name into a translated undo description, and
 * registers a custom undo record with Rhino. A subclass sets AFEnglishName in its constructor,
 * changes IxlaRiaDoc, then calls RegisterUndoEvent. When Rhino undoes that record, OnUndoAFCommand
 * rolls back IxlaRiaDoc and registers OnUndoRedoAFCommand, which reapplies the change and
 * registers OnUndoAFCommand again, so the two handlers alternate for each undo and redo. Status
 * and the Selected* properties are static state shared by every command of this type.
 */
using Rhino;
using Rhino.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using System;
using IxlaRia.Lang.Enum;
using System.Runtime.InteropServices;

namespace IxlaRia.RhinoCommands
{
  /// <summary>
  /// Marked hidden, and its own RunCommand does nothing, so it acts only as a base for the working
  /// commands.
  /// </summary>
  [Guid("A507DFF0-5B80-4189-B335-2B0F5A2F123B")]
  [CommandStyle(Style.Hidden)]
  public class RCAbstract : Command
  {
    #region Constructors

    public RCAbstract() 
    {
    }

    #endregion

    #region Properties


    /// <summary>
    /// Rhino takes the command name from here, so a subclass that does not overwrite AFEnglishName
    /// is named AF_AbstractCommand.
    /// </summary>
    public override string EnglishName
    {
      get { return AFEnglishName; }
    }

    /// <summary>
    /// Static, so one value is shared by every instance of every deriving command rather than kept
    /// per command.
    /// </summary>
    internal static bool Status { get; set; }

    /// <summary>
    /// Like Status, each selection is one static value seen by all deriving commands, and whichever
    /// command sets it last wins.
    /// </summary>
    internal static string SelectedDataSetName { get; set; }

    internal static string SelectedAttributeName { get; set; }

    internal static string SelectedCategoryName { get; set; }

    internal static string SelectedElementName { get; set; }

    internal static string SelectedPropertyName { get; set; }

    internal static string SelectedPath { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// The base command performs no action and reports Result.Nothing; subclasses override this
    /// with their own work.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      return Result.Nothing;
    }

    /// <summary>
    /// Rhino calls this when the custom undo record is undone; it rolls back IxlaRiaDoc, then
    /// registers the opposite handler under the same description so that a redo has something to
    /// call.
    /// </summary>
    void OnUndoAFCommand(object sender, CustomUndoEventArgs e)
    {
      var doc = e.Document;
      try
      {
        // Roll back
        IxlaRia.IxlaRiaDoc.Undo();
        
        // Register redo
        doc.AddCustomUndoEvent(
          Description, 
          OnUndoRedoAFCommand);
      }
      catch (AFException afException)
      {
        // The exception is shown rather than thrown out of Rhino's undo callback; if Undo threw,
        // the redo handler was never registered.
        IxlaRiaUtilities.DisplayAFException(afException);
      }
    }

    /// <summary>
    /// Mirror of OnUndoAFCommand: reapplies through IxlaRiaDoc.Redo, then registers the undo
    /// handler again, so undo and redo can repeat any number of times.
    /// </summary>
    void OnUndoRedoAFCommand(object sender, CustomUndoEventArgs e)
    {
      var doc = e.Document;
      try
      {
        // Reapply
        IxlaRia.IxlaRiaDoc.Redo();
        
        // Register undo
        doc.AddCustomUndoEvent(
          Description, 
          OnUndoAFCommand);
      }
      catch (AFException afException)
      {
        IxlaRiaUtilities.DisplayAFException(afException);
      }
    }

    /// <summary>
    /// Records one Rhino undo entry in IxlaRiaDoc.RhinoDocument, which RCIxlaRia.RunCommand points
    /// at the active document; call it after the change has been applied.
    /// </summary>
    public void RegisterUndoEvent()
    {
      try
      {
        // A false return means Rhino did not accept the record; that becomes an AFException with a
        // translated message, and ClearRedo is skipped.
        if (!IxlaRia.IxlaRiaDoc.RhinoDocument.AddCustomUndoEvent(Description, OnUndoAFCommand))
        {
          throw new AFException(AFExceptionCode.Failed,
            IxlaRia.GetTranslationString(AF_Lang_Exception.RCUndoEventCouldNotBeRegistered));
        }

        // A new undoable change starts a fresh branch, so the plug-in's redo history is cleared
        // only after registration succeeded.
        IxlaRia.IxlaRiaDoc.ClearRedo();
      }
      catch (AFException) { throw; }
    }

    /// <summary>
    /// Translated label for the undo entry, chosen from AFEnglishName.
    /// </summary>
    public string Description
    {
      get
      {
        // TryParse matches the stored name against RCNames member names, so "AF_Bake" parses to
        // RCNames.AF_Bake and maps to the IxlaRiaBake description.
        if (Enum.TryParse(AFEnglishName, out RCNames result))
        {
          // Names that parse but have no arm here, such as AF_AbstractCommand or AF_Close, fall to
          // the default arm and get the UnknownCommand text.
          return result switch
          {
            RCNames.IxlaRia => IxlaRia.GetTranslationString(
              RC_Lang_Description.IxlaRia),
            RCNames.AF_Bake => IxlaRia.GetTranslationString(
              RC_Lang_Description.IxlaRiaBake),
            RCNames.AF_AttributeRemove => IxlaRia.GetTranslationString(
              RC_Lang_Description.AttributeDelete),
            RCNames.AF_AttributeMove => IxlaRia.GetTranslationString(
              RC_Lang_Description.AttributeMove),
            RCNames.AF_AttributeAdd => IxlaRia.GetTranslationString(
              RC_Lang_Description.AttributeNew),
            RCNames.AF_AttributeRename => IxlaRia.GetTranslationString(
              RC_Lang_Description.AttributeRename),
            RCNames.AF_AttributeUpdateValues => IxlaRia.GetTranslationString(
              RC_Lang_Description.AttributeUpdateValues),
            RCNames.AF_Categories => IxlaRia.GetTranslationString(
              RC_Lang_Description.CategoriesDisplay),
            RCNames.AF_CategoriesExport => IxlaRia.GetTranslationString(
              RC_Lang_Description.CategoriesExport),
            RCNames.AF_CategoriesImport => IxlaRia.GetTranslationString(
              RC_Lang_Description.CategoriesImport),
            RCNames.AF_CategoryDelete => IxlaRia.GetTranslationString(
              RC_Lang_Description.CategoryDelete),
            RCNames.AF_CategoryNew => IxlaRia.GetTranslationString(
              RC_Lang_Description.CategoryNew),
            RCNames.AF_CategoryRename => IxlaRia.GetTranslationString(
              RC_Lang_Description.CategoryRename),
            RCNames.AF_DataSetAddTo => IxlaRia.GetTranslationString(
              RC_Lang_Description.DataSetAddTo),
            RCNames.AF_DataSetChangeColor => IxlaRia.GetTranslationString(
              RC_Lang_Description.DataSetChangeColor),
            RCNames.AF_DataSetClose => IxlaRia.GetTranslationString(
              RC_Lang_Description.DataSetClose),
            RCNames.AF_DataSetCloseAll => IxlaRia.GetTranslationString(
              RC_Lang_Description.DataSetCloseAll),
            RCNames.AF_DataSetCloseAllButThis => IxlaRia.GetTranslationString(
              RC_Lang_Description.DataSetCloseAllButThis),
            RCNames.AF_DataSetDelete => IxlaRia.GetTranslationString(
              RC_Lang_Description.DataSetDelete),
            RCNames.AF_DataSetNew => IxlaRia.GetTranslationString(
              RC_Lang_Description.DataSetNew),
            RCNames.AF_DataSetOpen => IxlaRia.GetTranslationString(
              RC_Lang_Description.DataSetOpen),
            RCNames.AF_DataSetRemoveFrom => IxlaRia.GetTranslationString(
              RC_Lang_Description.DataSetRemoveFrom),
            RCNames.AF_DataSetRename => IxlaRia.GetTranslationString(
              RC_Lang_Description.DataSetRename),
            RCNames.AF_DataSetExportCSV => IxlaRia.GetTranslationString(
              RC_Lang_Description.CSVExport),
            RCNames.AF_DataSetImportCSV => IxlaRia.GetTranslationString(
              RC_Lang_Description.CSVImport),
            RCNames.AF_ElementAdd => IxlaRia.GetTranslationString(
              RC_Lang_Description.ElementAdd),
            RCNames.AF_ElementCopy => IxlaRia.GetTranslationString(
              RC_Lang_Description.ElementCopy),
            RCNames.AF_ElementRemove => IxlaRia.GetTranslationString(
              RC_Lang_Description.ElementRemove),
            RCNames.AF_ElementRename => IxlaRia.GetTranslationString(
              RC_Lang_Description.ElementRename),
            RCNames.AF_PropertyAdd => IxlaRia.GetTranslationString(
              RC_Lang_Description.PropertyAdd),
            RCNames.AF_PropertyRemove => IxlaRia.GetTranslationString(
              RC_Lang_Description.PropertyRemove),
            RCNames.AF_PropertyRename => IxlaRia.GetTranslationString(
              RC_Lang_Description.PropertyRename),
            RCNames.AF_PropertyUpdateValue => IxlaRia.GetTranslationString(
              RC_Lang_Description.PropertyUpdateValue),
            RCNames.AF_PropertyTypeNew => IxlaRia.GetTranslationString(
              RC_Lang_Description.PropertyTypeNew),
            RCNames.AF_PropertyTypeDelete => IxlaRia.GetTranslationString(
              RC_Lang_Description.PropertyTypeDelete),
            RCNames.AF_PropertyTypeRename => IxlaRia.GetTranslationString(
              RC_Lang_Description.PropertyTypeRename),
            _ => IxlaRia.GetTranslationString(
              RC_Lang_Description.UnknownCommand),
          };
        }
        // Reached when AFEnglishName is not an RCNames member name at all.
        return IxlaRia.GetTranslationString(
          RC_Lang_Description.UnknownCommand);
      }
    }


    #endregion

    #region Fields

    /// <summary>
    /// Default name for the base class; each subclass constructor overwrites it, and both
    /// EnglishName and Description read it.
    /// </summary>
    internal string AFEnglishName = RCNames.AF_AbstractCommand.ToString();

    #endregion
  }

}
