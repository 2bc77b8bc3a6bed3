/*
 * Static entry points that start the plugin's Rhino commands by name, each by building a script
 * string and passing it to RhinoApp.RunScript. The script is "_-" followed by an RCNames member;
 * in Rhino's command syntax the underscore selects the English command name and the hyphen asks
 * for the command-line form, and command classes such as RCCategoriesImport take their EnglishName
 * from the same RCNames members. Most methods first set IxlaRiaDoc.RedoActive and UndoActive to
 * false and bring Rhino's main window into focus, then run the script. Two methods hand data to
 * the started command through a static field written before the script runs, and exceptions caught
 * from these calls are rethrown wrapped in AFException, most methods catching only
 * ApplicationException.
 */
using System;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using Rhino;

namespace IxlaRia.RhinoCommands;

/// <summary>
/// Holds no state of its own: every member is static and only writes state that lives on
/// IxlaRiaDoc, RCIxlaRiaBake and RCAbstract.
/// </summary>
internal class RCCalling
{
    /// <summary>
    /// Runs AF_Preferences through the shared sequence used below: clear the two flags, focus the
    /// main window, then run the script with echo on.
    /// </summary>
    internal static void IxlaRiaPreferences()
    {
        try
        {
            // Both flags are cleared before RunScript, so they are already false while the started
            // command runs; the same two assignments open every method here except IxlaRiaBake.
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            // Focus moves to the main window before the script runs; DataSetNew,
            // PropertyUpdateValue and AttributeUpdateValues skip this step.
            RhinoApp.SetFocusToMainWindow();
            // Concatenation calls ToString on the RCNames member, the same string the command
            // classes use as EnglishName, so the script names the plugin command directly; true
            // makes Rhino echo the script on the command line.
            RhinoApp.RunScript("_-" + RCNames.AF_Preferences, true);
        }
        catch (ApplicationException e)
        {
            // Only ApplicationException is converted here; any other exception type leaves the
            // method unwrapped. The original exception is passed into AFException so its details
            // travel with it.
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_Close with the same steps as IxlaRiaPreferences.
    /// </summary>
    internal static void IxlaRiaClose()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_Close, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetImportGML; the method and command names are worded differently, so trace it
    /// by the RCNames member.
    /// </summary>
    internal static void IxlaRiaImportGML()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetImportGML, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_ImportSchema. Unlike most methods here it catches every Exception, so any failure
    /// from focusing or RunScript reaches the caller as an AFException.
    /// </summary>
    internal static void IxlaRiaImportSchema()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_ImportSchema, true);
        }
        catch (Exception e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_ExportSchema and, like IxlaRiaImportSchema, wraps every exception type.
    /// </summary>
    internal static void IxlaRiaExportSchema()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_ExportSchema, true);
        }
        catch (Exception e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_ExportSQLite, also wrapping every exception type rather than only
    /// ApplicationException.
    /// </summary>
    internal static void IxlaRiaExportSQLite()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_ExportSQLite, true);
        }
        catch (Exception e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_Bake and hands the transaction arguments over through the static
    /// RCIxlaRiaBake.TransArgs, since RunScript accepts only a script string.
    /// </summary>
    internal static void IxlaRiaBake(AFTransactionEventArgs transArgs)
    {
        try
        {
            // Written before RunScript so the value is in place when the command starts; it is not
            // reset afterwards, so it keeps the last arguments passed. This method leaves
            // RedoActive and UndoActive as they were.
            RCIxlaRiaBake.TransArgs = transArgs;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_Bake, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetNew after clearing the flags but without moving focus to the main window.
    /// </summary>
    internal static void DataSetNew()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetNew, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetOpen with the shared clear, focus and run sequence.
    /// </summary>
    internal static void DataSetOpen()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetOpen, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetClose with the shared sequence.
    /// </summary>
    internal static void DataSetClose()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetClose, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetCloseAll with the shared sequence.
    /// </summary>
    internal static void DataSetCloseAll()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetCloseAll, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetCloseAllButThis with the shared sequence.
    /// </summary>
    internal static void DataSetCloseAllButThis()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetCloseAllButThis, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetRename with the shared sequence.
    /// </summary>
    internal static void DataSetRename()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetRename, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetAddTo; the method name carries RhinoObjects but the command name does not.
    /// </summary>
    internal static void DataSetRhinoObjectsAddTo()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetAddTo, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetCopyTo, again without RhinoObjects in the command name.
    /// </summary>
    internal static void DataSetRhinoObjectsCopyTo()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetCopyTo, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetRemoveFrom, again without RhinoObjects in the command name.
    /// </summary>
    internal static void DataSetRhinoObjectsRemoveFrom()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetRemoveFrom, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetDelete with the shared sequence.
    /// </summary>
    internal static void DataSetDelete()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetDelete, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetChangeColor; note the spelling Color here against Colour in the category and
    /// element commands.
    /// </summary>
    internal static void DataSetChangeColor()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetChangeColor, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetTracking, whose name lacks the Set that the method name adds.
    /// </summary>
    internal static void DataSetSetTracking()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetTracking, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetPopulateUserStrings with the shared sequence.
    /// </summary>
    internal static void DataSetPopulateUserStrings()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetPopulateUserStrings,
                true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetExportCSV with the shared sequence.
    /// </summary>
    internal static void DataSetExportCSV()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetExportCSV,
                true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_DataSetImportCSV with the shared sequence.
    /// </summary>
    internal static void DataSetImportCSV()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_DataSetImportCSV,
                true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_CategoryNew with the shared sequence.
    /// </summary>
    internal static void CategoryNew()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_CategoryNew, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_CategoryRename with the shared sequence.
    /// </summary>
    internal static void CategoryRename()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_CategoryRename, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_CategoryChangeColour with the shared sequence.
    /// </summary>
    internal static void CategoryChangeColour()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_CategoryChangeColour,
                true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_CategoryColourBy with the shared sequence.
    /// </summary>
    internal static void CategoryColourBy()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_CategoryColourBy,
                true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_AttributeCategorize, an attribute command although it sits among the category
    /// methods.
    /// </summary>
    internal static void AttributeCategorize()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_AttributeCategorize,
                true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_CategoryDelete with the shared sequence.
    /// </summary>
    internal static void CategoryDelete()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_CategoryDelete, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_Categories, the EnglishName of RCCategories, whose RunCommand opens the categories
    /// panel and returns Success.
    /// </summary>
    internal static void CategoryView()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_Categories, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_ElementAdd with the shared sequence.
    /// </summary>
    internal static void ElementAdd()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_ElementAdd, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_ElementChangeColour with the shared sequence.
    /// </summary>
    internal static void ElementChangeColour()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_ElementChangeColour,
                true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_ElementRename with the shared sequence.
    /// </summary>
    internal static void ElementRename()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_ElementRename, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_ElementCopy with the shared sequence.
    /// </summary>
    internal static void ElementCopy()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_ElementCopy, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_ElementRemove with the shared sequence.
    /// </summary>
    internal static void ElementRemove()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_ElementRemove, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_PropertyAdd with the shared sequence.
    /// </summary>
    internal static void PropertyAdd()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_PropertyAdd, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_PropertyRename with the shared sequence.
    /// </summary>
    internal static void PropertyRename()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_PropertyRename, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_PropertyRemove with the shared sequence.
    /// </summary>
    internal static void PropertyRemove()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_PropertyRemove, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_PropertyUpdateValue after clearing the flags but without focusing the main window;
    /// echo stays on.
    /// </summary>
    internal static void PropertyUpdateValue()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.RunScript("_-" + RCNames.AF_PropertyUpdateValue,
                true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_PropertyTypeNew with the shared sequence.
    /// </summary>
    internal static void PropertyTypeNew()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_PropertyTypeNew, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_PropertyTypeRename with the shared sequence.
    /// </summary>
    internal static void PropertyTypeRename()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_PropertyTypeRename,
                true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_PropertyTypeChangeType with the shared sequence.
    /// </summary>
    internal static void PropertyTypeChangeType()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_PropertyTypeChangeType,
                true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_PropertyTypeDelete with the shared sequence.
    /// </summary>
    internal static void PropertyTypeDelete()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_PropertyTypeDelete,
                true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_CategoriesImport, the EnglishName of RCCategoriesImport, so the script reaches its
    /// RunCommand; that command ignores its RunMode and still shows a file dialog despite the
    /// hyphen prefix.
    /// </summary>
    internal static void CategoryImport()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_CategoriesImport, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_CategoriesExport, handled by RCCategoriesExport, which cancels when no category is
    /// active and otherwise prompts for a path before exporting.
    /// </summary>
    internal static void CategoryExport()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_CategoriesExport, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_AttributeAdd with the shared sequence.
    /// </summary>
    internal static void AttributeAdd()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_AttributeAdd, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_AttributeRename with the shared sequence.
    /// </summary>
    internal static void AttributeRename()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_AttributeRename,
                true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_AttributeMove after storing selectedTabPageName in the static
    /// RCAbstract.SelectedDataSetName, the only channel to the command because RunScript takes just
    /// a string.
    /// </summary>
    internal static void AttributeMove(string selectedTabPageName)
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            // Written before RunScript and never cleared here, so the value stays set for any
            // later reader; a null argument is stored as it is.
            RCAbstract.SelectedDataSetName = selectedTabPageName;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_AttributeMove, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_AttributeRemove with the shared sequence.
    /// </summary>
    internal static void AttributeRemove()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            RhinoApp.SetFocusToMainWindow();
            RhinoApp.RunScript("_-" + RCNames.AF_AttributeRemove, true);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }

    /// <summary>
    /// Runs AF_AttributeUpdateValues after clearing the flags but without focusing the main window.
    /// </summary>
    internal static void AttributeUpdateValues()
    {
        try
        {
            IxlaRia.IxlaRiaDoc.RedoActive = false;
            IxlaRia.IxlaRiaDoc.UndoActive = false;
            // Echo is false here, the only such call in this class, so Rhino does not echo this
            // script on the command line.
            RhinoApp.RunScript("_-" + RCNames.AF_AttributeUpdateValues,
                false);
        }
        catch (ApplicationException e)
        {
            throw new AFException(e);
        }
    }
}
