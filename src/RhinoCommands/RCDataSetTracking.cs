/*
 * Switches geometry tracking on or off for one active dataset of the IxlaRia document, and while
 * tracking is on also sets its Rhino object type filter and layer. RunCommand takes one of two
 * paths. With IsUIUpdate set and a known SelectedDataSetName, it flips that dataset's tracking
 * without prompting. Otherwise it opens a GetString prompt whose options are rebuilt after each
 * choice. Both paths send an AFCommandArguments of type DataSetSetTracking to ExecuteCommand,
 * write the outcome to the command line, copy the new state into the static IsTracking and call
 * RegisterUndoEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using IxlaRia.Kernel;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang;
using IxlaRia.Lang.Enum;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;

namespace IxlaRia.RhinoCommands
{
    /// <summary>
    ///
    ///  This Rhino Command switches the tracking of geometry on the current Rhino Document for a dataset,
    ///  optionally restricted to a Rhino object type and a layer.
    ///
    /// </summary>
    [
      System.Runtime.InteropServices.Guid("584BEF04-D8E6-4730-9DCA-7D078A9E9458"),
      CommandStyle(Style.None)
    ]
    public class RCDataSetTracking : RCAbstract
    {
        #region Static Members
        /// <summary>
        /// Assigned in the constructor, so Instance returns the last command object created, or
        /// null before any exists.
        /// </summary>
        static RCDataSetTracking instance;
        /// <summary>
        /// Nullable and null until RunCommand first assigns it. It mirrors the tracking state last
        /// shown in the prompt or applied, and it decides whether the first prompt shows the filter
        /// and layer options.
        /// </summary>
        static bool? IsTracking { get; set; }
        public static RCDataSetTracking Instance {
        get { return instance; }
      }
        #endregion
        #region new
        /// <summary>
        /// Takes the command name from RCNames and registers this object as the static instance.
        /// </summary>
        public RCDataSetTracking()
        {
            this.AFEnglishName = RCNames.AF_DataSetTracking.ToString();

            instance = this;
        }

        /// <summary>
        /// Both names return the same untranslated RCNames value, so there is no separate localised
        /// command name.
        /// </summary>
        public override string EnglishName => this.AFEnglishName;
        public override string LocalName => this.AFEnglishName;

        #endregion new

        #region Static Members

        /// <summary>
        /// When true, RunCommand skips the prompt and inverts tracking of SelectedDataSetName,
        /// provided that name is non-empty and exists in the document.
        /// </summary>
        internal static bool IsUIUpdate { get; set; }
        #endregion Static Members
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A null doc raises ArgumentNullException, which derives from ArgumentException, so
            // the ArgumentException handler below reports it and returns Result.Failure.
            try {
                if (doc is null) {
                    throw new ArgumentNullException(
                      "doc",
                      IxlaRia.GetTranslationString(AF_Lang_Exception.ArgumentNullException));
                }

                // All three checks must hold for the quick path. If SelectedDataSetName is empty
                // or unknown, the interactive prompt runs instead, even with IsUIUpdate set.
                if ((IsUIUpdate) &&
                    !string.IsNullOrEmpty(SelectedDataSetName) &&
                    IxlaRia.IxlaRiaDoc.ContainsDataSet(SelectedDataSetName)) {
                    AFDataSet ds            = IxlaRia.IxlaRiaDoc.GetDataSet(SelectedDataSetName);
                    // LayerIndex -1 stands for no layer and sends the translated none text. Any
                    // other value is resolved to the name of the document layer whose Index equals
                    // it.
                    string currentLayerName = ds.LayerIndex == -1 ? IxlaRia.GetTranslationString(AF_Lang_Constant.none)
                                                                  : doc.Layers
                                                                       .Where(l => l.Index ==
                                                                                   ds.LayerIndex)
                                                                       .FirstOrDefault()
                                                                       .Name;

                    // OptionToggle carries the inverse of the current state, so each quick call
                    // flips tracking. Settings and layer name are passed as they are stored.
                    var args = new AFCommandArguments {
                      #region arguments

                      DataSetName = SelectedDataSetName,
                      Settings = ds.Settings,
                      OptionToggle = !ds.IsTracking,
                      String1 = currentLayerName,
                      EventType = AFCommandTypes.DataSetSetTracking,

                      #endregion arguments
                    };

                    IxlaRia.IxlaRiaDoc.ExecuteCommand(args);
                    // The dataset is fetched again after ExecuteCommand, so the On/Off text and
                    // IsTracking show the stored result rather than the requested value.
                    ds = IxlaRia.IxlaRiaDoc.GetDataSet(SelectedDataSetName);

                    // tstr fills the two placeholders of the return message: the dataset name
                    // first, then the translated On or Off.
                    var tstr         = new string[2];
                    tstr[0]          = SelectedDataSetName;
                    tstr[1]          = ds.IsTracking ? IxlaRia.GetTranslationString(RC_Lang_CommandOption.On)
                                                     : IxlaRia.GetTranslationString(RC_Lang_CommandOption.Off);
                    IsTracking       = ds.IsTracking;
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetSetTrackingReturn,
                                                                    tstr));
                    // Reached only when ExecuteCommand returned without throwing, so a failed run
                    // registers no undo event.
                    RegisterUndoEvent();

                    return Result.Success;
                } else {
                    // Interactive path: this name list feeds the dataset option list, and its
                    // positions are the indexes used throughout the prompt loop.
                    List<string> aNames  = IxlaRia.IxlaRiaDoc.ListActiveDataSetNames();

                    // With no active dataset there is nothing to choose, so the command reports
                    // this and cancels before building any prompt.
                    if (aNames.Count <= 0) {
                        RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));

                        return Result.Cancel;
                    }

                    // set a local helper which tracks user selection
                    int selectedDataSetIndex = 0;
                    string currentDataSet;

                    if (SelectedDataSetName != null && !string.IsNullOrEmpty(SelectedDataSetName)) {
                        // The match is by prefix, not equality, and the first hit wins. For
                        // example, SelectedDataSetName "Wall" with names ["Roof", "Walls"] selects
                        // index 1. No match falls back to index 0.
                        selectedDataSetIndex = aNames.FindIndex(x =>
                          x.StartsWith(SelectedDataSetName, StringComparison.CurrentCulture));

                        if (selectedDataSetIndex < 0) {
                            selectedDataSetIndex = 0;
                        }

                        currentDataSet = aNames[selectedDataSetIndex];
                    } else {
                        currentDataSet = aNames[selectedDataSetIndex];
                    }

                    // setup up all helper values.
                    var selectedDataSet   = IxlaRia.IxlaRiaDoc.GetDataSet(currentDataSet);
                    // Position 0 is the None entry of lNames. It stays selected when no live layer
                    // has the dataset's LayerIndex, for example LayerIndex -1.
                    int selectedLayerIndex = 0;
                    var lNames            = new List<string> {
                                              StringExtensions.FirstCharToUpper(IxlaRia.GetTranslationString(
                                                                                  RC_Lang_CommandOption.None))
                                            };

                    // if we have layers, loop through those layers and compare current
                    // layer with user saved layer.
                    for (int i = 0; i < doc.Layers.Count; i++) {
                        Layer doclayer = doc.Layers[i];

                        // Deleted layers are skipped, so positions in lNames do not follow layer
                        // indexes. Example: layers Default (0), a deleted layer (1) and Walls (2)
                        // with LayerIndex 2 give lNames [None, Default, Walls] and
                        // selectedLayerIndex 2.
                        if (!doclayer.IsDeleted) {
                            if (selectedDataSet.LayerIndex == doclayer.Index) {
                                // lNames.Count, read before the Add, is the position this layer is
                                // about to take.
                                selectedLayerIndex = lNames.Count;
                            }

                            lNames.Add(doclayer.Name);
                        }
                    }

                    // load possible Rhino Object type and names
                    List<ObjectType> ObjTypeAsEnums = Enum.GetValues(typeof(ObjectType)).Cast<ObjectType>().ToList();
                    // GetNames and GetValues list the enum in the same value order, so
                    // ObjTypeAsNames[i] labels ObjTypeAsEnums[i]. After the prompt, the chosen
                    // list position is turned back into an enum value through that correspondence.
                    List<string> ObjTypeAsNames     = Enum.GetNames(typeof(ObjectType)).ToList();

                    // set the current selection value for the Rhihno object type Option List.
                    int selectedObjectTypeFilter = ObjTypeAsEnums.IndexOf(selectedDataSet.Settings.ObjectFilter);

                    // Start Input Commands
                    using (var gs = new GetString()) {
                        gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetSetTracking));
                        // Each Add call returns the index Rhino assigned to the option. The loop
                        // compares these indexes with OptionIndex(), so they must be stored again
                        // whenever the options are rebuilt.
                        int dataSetOList = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                                                            aNames,
                                                            selectedDataSetIndex);
                        // The toggle shows No for false and Yes for true. Because it is passed by
                        // ref, Rhino updates its CurrentValue when the user clicks it.
                        var toggleValueCurrent             = new OptionToggle(selectedDataSet.IsTracking,
                                                                              IxlaRia.GetTranslationString(RC_Lang_CommandOption.No),
                                                                              IxlaRia.GetTranslationString(RC_Lang_CommandOption.Yes));
                        IsTracking                         = selectedDataSet.IsTracking;
                        int trackingOToggle                = gs.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.IsTracking),
                                                                                ref toggleValueCurrent);

                        int rhinoObjectFilterOList         = 0;
                        int layerOList                     = 0;

                        // Filter and layer options are offered only while the dataset tracks. Here
                        // their index variables stay 0, a value Rhino never assigns to an option.
                        if (IsTracking == true) {
                            rhinoObjectFilterOList = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.RhinoObjectFilter),
                                                                      ObjTypeAsNames,
                                                                      selectedObjectTypeFilter);

                            layerOList = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Layer),
                                                          lNames,
                                                          selectedLayerIndex);
                        }

                        // An option choice rebuilds the prompt and loops again. Any other result
                        // leaves the loop.
                        while (true) {
                            GetResult rc = gs.Get();

                            if (rc == GetResult.Option) {
                                var option = gs.Option();

                                if (gs.OptionIndex() == dataSetOList) {
                                    // The new list position indexes aNames directly, because the
                                    // option list was built from aNames.
                                    selectedDataSetIndex = option.CurrentListOptionIndex;

                                    // clear the current options, so the changes of the dataset selection update
                                    // all options accordingly.
                                    gs.ClearCommandOptions();
                                    gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetSetTracking));
                                    // Rebuilt prompts also accept Enter with no input, which
                                    // returns GetResult.Nothing and ends the loop.
                                    gs.AcceptNothing(true);
                                    dataSetOList = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                                                                    aNames,
                                                                    selectedDataSetIndex);

                                    // Switching datasets reloads the toggle from the new dataset's
                                    // stored tracking state, replacing any toggle change made for
                                    // the previous one.
                                    currentDataSet   = aNames[selectedDataSetIndex];
                                    selectedDataSet  = IxlaRia.IxlaRiaDoc.GetDataSet(currentDataSet);
                                    toggleValueCurrent = new OptionToggle(selectedDataSet.IsTracking,
                                                                          IxlaRia.GetTranslationString(RC_Lang_CommandOption.No),
                                                                          IxlaRia.GetTranslationString(RC_Lang_CommandOption.Yes));
                                    IsTracking           = selectedDataSet.IsTracking;
                                    trackingOToggle    = gs.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.IsTracking),
                                                                            ref toggleValueCurrent);

                                    // The layer follows the new dataset whether it tracks or
                                    // not, so turning tracking on later offers its own layer.
                                    for (int i = 0; i < lNames.Count; i++) {
                                        // Position 0 holds the capitalised None, which matches the
                                        // translated None text when case is ignored. The index is
                                        // therefore reset to 0 first, then moved to the row whose
                                        // layer has the new dataset's LayerIndex.
                                        if (lNames[i].Equals(
                                              IxlaRia.GetTranslationString(RC_Lang_CommandOption.None),
                                              StringComparison.CurrentCultureIgnoreCase)) {
                                            selectedLayerIndex = 0;
                                        } else {
                                            Layer doclayer = doc.Layers.FindName(lNames[i]);

                                            if (selectedDataSet.LayerIndex == doclayer.Index) {
                                                selectedLayerIndex = i;
                                            }
                                        }
                                    }

                                    // Filter and layer rows return only if the newly chosen
                                    // dataset already tracks. In that case the filter is reloaded
                                    // from its stored settings.
                                    if (selectedDataSet.IsTracking) {
                                        selectedObjectTypeFilter = ObjTypeAsEnums.IndexOf(
                                          selectedDataSet.Settings.ObjectFilter);

                                        rhinoObjectFilterOList   = gs.AddOptionList(
                                          IxlaRia.GetTranslationString(RC_Lang_CommandOption.RhinoObjectFilter),
                                          ObjTypeAsNames,
                                          selectedObjectTypeFilter);
                                        layerOList = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Layer),
                                                                      lNames,
                                                                      selectedLayerIndex);
                                    }
                                } else if (gs.OptionIndex() == trackingOToggle) {
                                    // Rhino has already flipped toggleValueCurrent through the ref
                                    // binding. The rebuild copies that new value, and the filter
                                    // and layer rows appear or disappear with it.
                                    gs.ClearCommandOptions();
                                    gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetSetTracking));
                                    gs.AcceptNothing(true);
                                    dataSetOList = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                                                                    aNames,
                                                                    selectedDataSetIndex);

                                    toggleValueCurrent = new OptionToggle(toggleValueCurrent.CurrentValue,
                                                                          IxlaRia.GetTranslationString(RC_Lang_CommandOption.No),
                                                                          IxlaRia.GetTranslationString(RC_Lang_CommandOption.Yes));
                                    IsTracking           = toggleValueCurrent.CurrentValue;
                                    trackingOToggle    = gs.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.IsTracking),
                                                                            ref toggleValueCurrent);

                                    if (toggleValueCurrent.CurrentValue) {
                                        // Turning tracking on resets the filter to the dataset's
                                        // stored one, while selectedLayerIndex keeps its current
                                        // position.
                                        selectedObjectTypeFilter = ObjTypeAsEnums.IndexOf(
                                          selectedDataSet.Settings.ObjectFilter);

                                        rhinoObjectFilterOList   = gs.AddOptionList(
                                          IxlaRia.GetTranslationString(RC_Lang_CommandOption.RhinoObjectFilter),
                                          ObjTypeAsNames,
                                          selectedObjectTypeFilter);
                                        layerOList = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Layer),
                                                                      lNames,
                                                                      selectedLayerIndex);
                                    }
                                } else if (gs.OptionIndex() == rhinoObjectFilterOList) {
                                    // Choosing a filter only records the list position. The
                                    // rebuild then adds all four options, because the filter row
                                    // exists only while tracking is on.
                                    selectedObjectTypeFilter = option.CurrentListOptionIndex;

                                    gs.ClearCommandOptions();
                                    gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetSetTracking));
                                    gs.AcceptNothing(true);
                                    dataSetOList = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                                                                    aNames,
                                                                    selectedDataSetIndex);
                                    // The same toggle object is re-added by ref, so its current
                                    // value survives the rebuild.
                                    trackingOToggle    = gs.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.IsTracking),
                                                                            ref toggleValueCurrent);
                                    rhinoObjectFilterOList = gs.AddOptionList(
                                      IxlaRia.GetTranslationString(RC_Lang_CommandOption.RhinoObjectFilter),
                                      ObjTypeAsNames,
                                      selectedObjectTypeFilter);
                                    layerOList = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Layer),
                                                                  lNames,
                                                                  selectedLayerIndex);
                                } else if (gs.OptionIndex() == layerOList) {
                                    // Same rebuild as for the filter, except that the chosen layer
                                    // position is recorded.
                                    selectedLayerIndex = option.CurrentListOptionIndex;

                                    gs.ClearCommandOptions();
                                    gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetSetTracking));
                                    gs.AcceptNothing(true);
                                    dataSetOList = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                                                                    aNames,
                                                                    selectedDataSetIndex);
                                    trackingOToggle    = gs.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.IsTracking),
                                                                            ref toggleValueCurrent);
                                    rhinoObjectFilterOList = gs.AddOptionList(
                                      IxlaRia.GetTranslationString(RC_Lang_CommandOption.RhinoObjectFilter),
                                      ObjTypeAsNames,
                                      selectedObjectTypeFilter);
                                    layerOList = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Layer),
                                                                  lNames,
                                                                  selectedLayerIndex);
                                }

                                continue;
                            } else {
                                // Both branches break, so Enter, cancel and every other non-option
                                // result all go on to apply the current selections.
                                if (rc == GetResult.Nothing) {
                                    break;
                                } else {
                                    break;
                                }
                            }
                        }

                        var localsettings   = selectedDataSet.Settings;
                        // The stored list position is turned back into an ObjectType and written
                        // to the settings sent with the command.
                        localsettings.ObjectFilter = ObjTypeAsEnums[selectedObjectTypeFilter];

                        // since we have everything now, We can run the command.
                        var args = new AFCommandArguments {
                          #region arguments

                          DataSetName = currentDataSet,
                          Settings = localsettings,
                          OptionToggle = toggleValueCurrent.CurrentValue,
                          String1 = lNames[selectedLayerIndex],
                          EventType = AFCommandTypes.DataSetSetTracking,

                          #endregion arguments
                        };

                        // String1 carries the chosen layer name, or the None label from position
                        // 0. Tracking is set to the toggle value, not inverted as on the quick
                        // path.
                        IxlaRia.IxlaRiaDoc.ExecuteCommand(args);

                        // Unlike the quick path, the message reports the requested toggle value
                        // instead of a state read back from the dataset.
                        var tstr        = new string[2];
                        tstr[0]         = currentDataSet;
                        tstr[1]         = toggleValueCurrent.CurrentValue
                                            ? IxlaRia.GetTranslationString(RC_Lang_CommandOption.On)
                                            : IxlaRia.GetTranslationString(RC_Lang_CommandOption.Off);
                        // Leaves IsTracking at the applied value, ready for the next prompt.
                        IsTracking      = toggleValueCurrent.CurrentValue;
                        RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetSetTrackingReturn,
                                                                        tstr));
                        RegisterUndoEvent();

                        return Result.Success;
                    }    // end using
                }        // end else
            } catch (AFException exception) {
                // Only these four exception types are shown to the user and turned into
                // Result.Failure; any other exception leaves RunCommand. ArgumentException also
                // covers ArgumentNullException and ArgumentOutOfRangeException.
                IxlaRiaUtilities.DisplayAFException(exception);

                return Result.Failure;
            } catch (ArgumentException exception) {
                IxlaRiaUtilities.DisplaySystemException(exception);

                return Result.Failure;
            } catch (InvalidOperationException exception) {
                IxlaRiaUtilities.DisplaySystemException(exception);

                return Result.Failure;
            } catch (InvalidCastException exception) {
                IxlaRiaUtilities.DisplaySystemException(exception);

                return Result.Failure;
            }
        } // end Method
    } // End Class
}     // End Namespace
