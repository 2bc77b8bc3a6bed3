/*
 * Rhino command-line commands create, open, rename and import data sets and remove objects from
 * them. Each command prompts with GetString or GetObject and loops on the GetResult until the user
 * confirms or cancels. It then fills an argument object with a data set name and an event type and
 * hands it to IxlaRiaDoc.ExecuteCommand, or to ExecuteTransaction for removal. After that it
 * prints a translated confirmation and calls RegisterUndoEvent. The commands read and update the
 * inherited SelectedDataSetName, which seeds the default choice in the option lists. Kernel
 * AFExceptions and a few system exceptions are shown to the user and turned into Result.Failure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using Rhino.UI.Controls;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using IxlaRia.UI;
using static IxlaRia.IxlaRia;

namespace IxlaRia.RhinoCommands
{
  [System.Runtime.InteropServices.Guid("8D744C76-64E1-4274-B3EE-8EE7FDFC0AC9")]
  [CommandStyle(Style.None)]
  public class RCDataSetImportGML : RCAbstract
  {
    /// <summary>
    /// Passed as String1 to the import command and echoed in the confirmation message; nothing in
    /// this class assigns it after initialisation.
    /// </summary>
    string path = "C:\\";

    public RCDataSetImportGML()
    {
      // The command name comes from the RCNames enum value's text, and both EnglishName and
      // LocalName return it, so the English name is also used as the local name.
      AFEnglishName = RCNames.AF_DataSetImportGML.ToString();
    }

    public override string EnglishName => AFEnglishName;

    public override string LocalName => AFEnglishName;
    
    /// <summary>
    /// Shows the prompt with a Multiple toggle, waits for Enter, then runs the import against the
    /// inherited SelectedDataSetName with the current path.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      try
      {
        using (var gs = new GetString())
        {
          bool useTemplate = false;
          gs.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetGMLImport));
          gs.AcceptNothing(true);

          var toggleMulti = new OptionToggle(false,
            GetTranslationString(RC_Lang_CommandOption.No),
            GetTranslationString(RC_Lang_CommandOption.Yes));
          int multiIndex = gs.AddOptionToggle(GetTranslationString(RC_Lang_CommandOption.Multiple), ref toggleMulti);
              

          // Only Cancel or Enter (Nothing) leave this loop; a typed string matches no branch and
          // simply prompts again.
          while (true)
          {
            GetResult rc = gs.Get();

            if (rc == GetResult.Cancel)
            {
              return Result.Cancel;
            }
            if (rc == GetResult.Nothing)
            {
              break;
            }

            // The toggle's translated value text is compared with the translated No and Yes
            // strings to set the local flag.
            if (rc == GetResult.Option)
            {
              CommandLineOption option = gs.Option();
              if (option.StringOptionValue == GetTranslationString(RC_Lang_CommandOption.No))
              {
                useTemplate = false;
              }
              else if (option.StringOptionValue == GetTranslationString(RC_Lang_CommandOption.Yes))
              {
                useTemplate = true;
              }
            }
          }

          // InvokeHistory is set only here among these commands.
          var args = new AFCommandArguments()
          {
            EventType = AFCommandTypes.DataSetCSVImport,
            DataSetName = SelectedDataSetName,
            String1 = path,
            InvokeHistory = true
        };
          IxlaRiaDoc.ExecuteCommand(args);
          RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetCSVImportReturn, path,SelectedDataSetName));
          // Undo is registered only after ExecuteCommand has returned without throwing; an
          // exception skips both the message and the undo registration.
          RegisterUndoEvent();
          return Result.Success;
        }
      }
      catch (AFException afe)
      {
        IxlaRiaUtilities.DisplayAFException(afe);
        return Result.Failure;
      }
      catch (ArgumentNullException ae)
      {
        IxlaRiaUtilities.DisplaySystemException(ae);
        return Result.Failure;
      }
      finally
      {
      }
    }
  } // class

  [System.Runtime.InteropServices.Guid("34B06BF7-6902-4959-ADD9-FDEEE5734302")]
  [CommandStyle(Style.None)]
  public class RCDataSetNew : RCAbstract
  {
    /// <summary>
    /// Set by the constructor, so Instance returns the most recently constructed command object, or
    /// null before any has been built.
    /// </summary>
    private static RCDataSetNew instance;

    public static RCDataSetNew Instance => instance;


    public RCDataSetNew()
    {
      AFEnglishName = RCNames.AF_DataSetNew.ToString();
      instance = this;
    }

    public override string EnglishName => AFEnglishName;

    public override string LocalName => AFEnglishName;
    

    /// <summary>
    /// Asks for a new data set name while offering an object-type filter and a user-string toggle,
    /// then creates the data set with those settings.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      try
      {
        // The values and the names of the same enum are listed in the same order, so the position
        // chosen in the name list indexes the matching ObjectType in geomList.
        List<ObjectType> geomList = System.Enum.GetValues(typeof(ObjectType)).Cast<ObjectType>().ToList();
        List<string> objects = System.Enum.GetNames(typeof(ObjectType)).ToList();
        int objIndex = 0;

        using (var gs = new GetString())
        {
          gs.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetNew));
          gs.AcceptNothing(true);
          int filterIndex = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.RhinoObjectFilter), objects, objIndex);

          OptionToggle toggleUserStrings = new OptionToggle(false,
            GetTranslationString(RC_Lang_CommandOption.No),
            GetTranslationString(RC_Lang_CommandOption.Yes));
          int userStringIndex = gs.AddOptionToggle(GetTranslationString(RC_Lang_CommandOption.PopulateUserStrings), ref toggleUserStrings);

          while (true)
          {
            GetResult rc = gs.Get();

            // Pressing Enter without a name ends the command as a failure, because a new data set
            // needs a name.
            if (rc == GetResult.Nothing)
            {
              return Result.Failure;
            }

            if (rc == GetResult.Option)
            {
              CommandLineOption option = gs.Option();
              // Only the filter option is tracked here; the user-string toggle was added by ref,
              // so its CurrentValue already reflects the user's choice.
              if (gs.OptionIndex() == filterIndex)
              {
                objIndex = option.CurrentListOptionIndex;
              }
            }
            else if (rc == GetResult.String)
            {
              // The typed string is the new data set's name, read later through gs.StringResult().
              break;
            }
            else
            {
              return Result.Cancel;
            }
          }

          // The colour is derived from how many data sets exist before this one is added; with
          // three existing data sets, GetNewColor receives 3.
          AFDataSetSettings settings = new AFDataSetSettings()
          {
            IsAPISchema = false,
            ObjectFilter = geomList[objIndex],
            Colour = (AFColour)AFColourExtensions.GetNewColor(IxlaRiaDoc.ListDataSets().Count),
            HasUserStrings = toggleUserStrings.CurrentValue
          };

          // No name check is made here; validation and duplicate handling are left to
          // ExecuteCommand, whose AFException is caught below.
          AFCommandArguments args = new AFCommandArguments()
          {
            DataSetName = gs.StringResult(), // user supplied name
            Settings = settings,
            EventType = AFCommandTypes.DataSetNew
          };
          IxlaRiaDoc.ExecuteCommand(args);

          RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetNewReturn, args.DataSetName));
          RegisterUndoEvent();
          return Result.Success;
        }
      }
      catch (AFException afe)
      {
        IxlaRiaUtilities.DisplayAFException(afe);
        return Result.Failure;
      }
      catch (ArgumentException ae)
      {
        IxlaRiaUtilities.DisplaySystemException(ae);
        return Result.Failure;
      }
      catch (InvalidOperationException opex)
      {
        IxlaRiaUtilities.DisplaySystemException(opex);
        return Result.Failure;
      }
      catch (InvalidCastException cex)
      {
        IxlaRiaUtilities.DisplaySystemException(cex);
        return Result.Failure;
      }
    }
  } // class

  [System.Runtime.InteropServices.Guid("7FEF02B8-BE3F-4D2D-8F8D-37FB4667A4F4")]
  [CommandStyle(Style.None)]
  public class RCDataSetOpen : RCAbstract
  {
    private static RCDataSetOpen instance;

    public static RCDataSetOpen Instance => instance;
    
    public RCDataSetOpen()
    {
      AFEnglishName = RCNames.AF_DataSetOpen.ToString();
      instance = this;
    }
    

    public override string EnglishName => AFEnglishName;

    public override string LocalName => AFEnglishName;


    /// <summary>
    /// Offers only the closed data sets, defaulting to the last selected one, and opens the one
    /// chosen.
    /// </summary>
    protected override Result RunCommand( RhinoDoc doc, RunMode mode )
    {
      try
      {
        List<AFDataSet> dataSets = IxlaRiaDoc.ListDataSets();
        if (dataSets.Count <= 0)
        {
          RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
          return Result.Cancel;
        }
        // Counting the data sets that are not closed and comparing with the total detects that
        // every data set is already open, leaving nothing to offer.
        if (dataSets.Count(d => !d.Settings.IsClosed) == dataSets.Count)
        {
          RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetAllAlreadyOpen));
          return Result.Cancel;
        }
        // Example: with A open and B, C closed and C last selected, the list is [B, C] and index
        // becomes 1; if the selected name is not closed, index falls back to 0.
        var dataSetNameList = dataSets.Where(d => d.Settings.IsClosed).Select(x => x.Name).ToList();
        int index = dataSetNameList.FindIndex(n => n == SelectedDataSetName);
        if (index < 0) { index = 0; }
        SelectedDataSetName = dataSetNameList[index];

        using (var gs = new GetString())
        {
          gs.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetOpen));
          gs.AcceptNothing(true);
          int optIndex = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.DataSet), dataSetNameList, index);

          while (true)
          {
            GetResult rc = gs.Get();

            // Enter confirms whatever entry the list option currently points at.
            if (rc == GetResult.Nothing)
            {
              SelectedDataSetName = dataSetNameList[index];
              break;
            }
          
            if (rc == GetResult.Option)
            {
              CommandLineOption option = gs.Option();
              if (gs.OptionIndex() == optIndex)
              {
                // The option list is cleared and added again with the new index so the prompt
                // shows the current choice as its default.
                index = option.CurrentListOptionIndex;
                gs.ClearCommandOptions();
                gs.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetOpen));
                gs.AcceptNothing(true);
                optIndex = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.DataSet), dataSetNameList, index);
                SelectedDataSetName = dataSetNameList[index];
              }
            }
            else if (rc == GetResult.String)
            {
              // Typing any text also confirms; the typed text itself is ignored and the list
              // choice is used.
              break;
            }
            else
            {
              return Result.Cancel;
            }
          }

          AFCommandArguments args = new AFCommandArguments()
          {
            DataSetName = SelectedDataSetName,
            EventType = AFCommandTypes.DataSetOpen
          };
          IxlaRiaDoc.ExecuteCommand(args);
          RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetOpenReturn, SelectedDataSetName));
          RegisterUndoEvent();
          return Result.Success;
        }
      }catch (AFException afe)
      {
        IxlaRiaUtilities.DisplayAFException(afe);
        return Result.Failure;
      }
      catch (ArgumentNullException ae)
      {
        IxlaRiaUtilities.DisplaySystemException(ae);
        return Result.Failure;
      }
    }
  } // class

  [System.Runtime.InteropServices.Guid("ed695832-dbf0-43f3-8fa7-a04d679ef9ba")]
  [CommandStyle(Style.None)]
  public class RCDataSetRemoveFrom : RCAbstract
  {
    private static RCDataSetRemoveFrom instance;

    public static RCDataSetRemoveFrom Instance => instance;
    
    public RCDataSetRemoveFrom()
    {
      AFEnglishName = RCNames.AF_DataSetRemoveFrom.ToString();
      instance = this;
    }

    public override string EnglishName => AFEnglishName;

    public override string LocalName => AFEnglishName;


    /// <summary>
    /// Collects objects and the data set they should leave, gathers the AFRecord attached to each
    /// object and submits one removal transaction.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      try
      {
        int index = 0;

        var dataSetNameList = IxlaRiaDoc.ListActiveDataSetNames();
        if (dataSetNameList.Count <= 0)
        {
          RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
          return Result.Cancel;
        }
        if (SelectedDataSetName != null)
        {
          // The match is by prefix in current culture: with SelectedDataSetName "Road" and names
          // [Roads, Road], index becomes 0 and "Roads" is preselected.
          index = dataSetNameList.FindIndex(x => x.StartsWith(SelectedDataSetName, StringComparison.CurrentCulture));
          if (index < 0) { index = 0; }
        }
        else { SelectedDataSetName = dataSetNameList[index]; }


        using (var go = new GetObject())
        {
          go.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetRemoveFrom));
          int optIndex = go.AddOptionList(GetTranslationString(RC_Lang_CommandOption.DataSet), dataSetNameList, index);

          // The geometry filter is set once before the loop, from the data set at the starting
          // index.
          go.GeometryFilter = IxlaRiaDoc.GetDataSet(dataSetNameList[index]).Settings.ObjectFilter;

          // Groups are selected as a whole, sub-objects are refused and any existing selection is
          // kept when the prompt starts and ends.
          go.GroupSelect = true;
          go.SubObjectSelect = false;
          go.EnableClearObjectsOnEntry(false);
          go.EnableUnselectObjectsOnExit(false);
          go.DeselectAllBeforePostSelect = false;
          bool objectsPreselected = false;

          while (true)
          {
            // A minimum of 1 and a maximum of 0 means at least one object with no upper limit.
            GetResult getObjectResults = go.GetMultiple(1, 0);
            if (getObjectResults == GetResult.Option)
            {
              // After an option click, preselection is turned off so the following GetMultiple
              // waits for objects picked during the command.
              go.EnablePreSelect(false, true);
              var option = go.Option();
              if (go.OptionIndex() == optIndex)
              {
                index = option.CurrentListOptionIndex;
                go.ClearCommandOptions();
                go.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetRemoveFrom));
                go.AcceptNothing(true);
                optIndex = go.AddOptionList(GetTranslationString(RC_Lang_CommandOption.DataSet), dataSetNameList, index);
                SelectedDataSetName = dataSetNameList[option.CurrentListOptionIndex];
              }
            }
            else if (getObjectResults == GetResult.Object)
            {
              // Preselected objects are accepted but the loop continues; preselect is turned off
              // so the user gets another pass to add objects, and the collected objects are kept
              // because clearing on entry is disabled.
              if (go.ObjectsWerePreselected)
              {
                objectsPreselected = true;
                go.EnablePreSelect(false, true);
              }
              else
              {
                break;
              }
            }
            else
            {
              // Cancel or any other result ends the command without changes.
              return Result.Cancel;
            }
          }

          // Keyed by the Rhino object, so each object contributes at most one record.
          Dictionary<ModelComponent, AFRecord> recordPairs = new Dictionary<ModelComponent, AFRecord>();

          if( objectsPreselected )
          {
            var objRefs = new ConcurrentQueue<ObjRef>(go.Objects());
            // Objects are read in parallel; an object without an AFRecord in its attribute user
            // data is skipped and not counted.
            Parallel.ForEach(objRefs, rhObjRef => {
              var rhObject = rhObjRef.Object();
              AFRecord record = rhObject.Attributes.UserData.Find(typeof(AFRecord)) as AFRecord;
              if( record != null )
              {
                // Dictionary is not thread-safe, so every insert from the parallel loop is
                // serialised on the dictionary itself.
                lock (recordPairs)
                {
                  recordPairs.Add(rhObject, record);
                }
              }
            });
            // Preselected objects are selected again in the document so they stay highlighted
            // while the user confirms.
            doc?.Objects.Select( objRefs );
          }
          else
          {
            Parallel.ForEach(go.Objects(), objRef => {
              var rhObject = objRef.Object();
              AFRecord record = rhObject.Attributes.UserData.Find(typeof(AFRecord)) as AFRecord;
              if( record != null )
              {
                lock (recordPairs)
                {
                  recordPairs.Add(rhObject, record);
                }
              }
            });
          }
            
          doc?.Views.Redraw();

          // A second prompt lets the user change the target data set after picking; Enter keeps
          // the current choice and any other non-option result also confirms.
          while (true)
          {
            GetResult optRc = go.Get();

            if (optRc == GetResult.Nothing)
            {
              SelectedDataSetName = dataSetNameList[index];
              break;
            }
            if (optRc == GetResult.Option)
            {
              var option = go.Option();
              if (go.OptionIndex() == optIndex)
              {
                index = option.CurrentListOptionIndex;
                go.ClearCommandOptions();
                go.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetRemoveFrom));
                go.AcceptNothing(true);
                optIndex = go.AddOptionList(GetTranslationString(RC_Lang_CommandOption.DataSet), dataSetNameList, index);
                SelectedDataSetName = dataSetNameList[option.CurrentListOptionIndex];
              }
            }
            else
            {
              break;
            }
          }

          // The record pairs and the chosen name go to ExecuteTransaction as one removal event
          // rather than one call per object.
          AFTransactionEventArgs args = new AFTransactionEventArgs()
          {
            DataSetName = SelectedDataSetName,
            RecordPairs = recordPairs,
            EventType = AFDataEventType.TransactionDataSetRemoveFrom
          };
          IxlaRiaDoc.ExecuteTransaction(args);
            // The count is recordPairs.Count, so objects without a record are not reported; CI
            // supplies the culture used for formatting.
            RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetRemoveFromReturn, recordPairs.Count.ToString(CI), SelectedDataSetName));
            RegisterUndoEvent();
            return Result.Success;
          }
        }
        catch (AFException afe)
        {
          IxlaRiaUtilities.DisplayAFException(afe);
          return Result.Failure;
        }
        catch (ArgumentException ae)
        {
          IxlaRiaUtilities.DisplaySystemException(ae);
          return Result.Failure;
        }
        catch (OverflowException ofex)
        {
          IxlaRiaUtilities.DisplaySystemException(ofex);
          return Result.Failure;
        }
      }
  } // class



  [System.Runtime.InteropServices.Guid("1A70BD22-A08A-49EE-8D41-4DBE48869DAE")]
  [CommandStyle(Style.None)]
  public class RCDataSetRename : RCAbstract
  {
    private static RCDataSetRename instance;

    public static RCDataSetRename Instance => instance;
    
    public RCDataSetRename()
    {
      AFEnglishName = RCNames.AF_DataSetRename.ToString();
      instance = this;
    }
    

    public override string EnglishName => AFEnglishName;

    public override string LocalName => AFEnglishName;


    /// <summary>
    /// Asks which active data set to rename and for the new name, then sends the old name and the
    /// new one to the rename command.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      try
      {
        var dataSetNameList = IxlaRiaDoc.ListActiveDataSetNames();
        int index = 0;

        if (dataSetNameList.Count <= 0)
        {
          RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
          return Result.Cancel;
        }
        if (SelectedDataSetName != null)
        {
          // Prefix match as in the remove command; a miss gives -1, which is reset to 0 below.
          index = dataSetNameList.FindIndex(x => x.StartsWith(SelectedDataSetName, StringComparison.CurrentCulture));
        }
        else { SelectedDataSetName = dataSetNameList[index]; }

        if (index == -1) { index = 0; }

        using (GetString gs = new GetString())
        {
          gs.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetRename));
          gs.AcceptNothing(true);
          int optIndex = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.DataSet), dataSetNameList, index);
          // The name is set again from the list so that it always matches an existing entry even
          // after a prefix match.
          SelectedDataSetName = dataSetNameList[index];

          string value = null;
          while (true)
          {
            GetResult rc = gs.Get();

            // Unlike the open command, Enter here cancels, because a rename needs a typed name.
            if (rc == GetResult.Nothing)
            {
              return Result.Cancel;
            }
          
            if (rc == GetResult.Option)
            {
              CommandLineOption option = gs.Option();
              if (gs.OptionIndex() == optIndex)
              {
                index = option.CurrentListOptionIndex;
                SelectedDataSetName = dataSetNameList[option.CurrentListOptionIndex];
                gs.ClearCommandOptions();
                gs.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetRename));
                gs.AcceptNothing(true);
                optIndex = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.DataSet), dataSetNameList, index);
              }
            }
            else if (rc == GetResult.String)
            {
              value = gs.StringResult();
              // An empty string does not end the loop, so the prompt repeats until a non-empty
              // name, Enter or Cancel.
              if (!string.IsNullOrEmpty(value))
                  break;
            }
            else
            {
              return Result.Cancel;
            }
          }
          // String1 carries the new name and DataSetName the current one; the return message
          // prints them in that order.
          AFCommandArguments args = new AFCommandArguments()
          {
            String1 = value,
            DataSetName = SelectedDataSetName,
            EventType = AFCommandTypes.DataSetRename
          };
          IxlaRiaDoc.ExecuteCommand(args);
          RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetRenameReturn, SelectedDataSetName, value));
          RegisterUndoEvent();
          return Result.Success;
        }
      }
      catch (AFException afe)
      {
        IxlaRiaUtilities.DisplayAFException(afe);
        return Result.Failure;
      }
      catch (ArgumentException ae)
      {
        IxlaRiaUtilities.DisplaySystemException(ae);
        return Result.Failure;
      }
    }
  }
}
