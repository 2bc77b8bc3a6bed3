/*
 * Sets whether one active dataset of the IxlaRia document populates user strings, by sending a
 * DataSetPopulateUserStrings command with an on/off value. RunCommand picks the dataset named by
 * the inherited SelectedDataSetName, falling back to the first active one. It then either prompts
 * for the dataset and value or, with IsUIUpdate set, inverts the current HasUserStrings. The
 * command goes through ExecuteCommand, is reported on the command line and is followed by
 * RegisterUndoEvent.
 */
using System;
using System.Collections.Generic;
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
using Rhino.Input;
using Rhino.Input.Custom;

namespace IxlaRia.RhinoCommands
{
    /// <summary>
    /// Switches whether a dataset populates user strings on its objects.
    /// </summary>
    [
      System.Runtime.InteropServices.Guid("79A71641-236C-42DE-BD56-6B630EC06027"),
      CommandStyle(Style.None)
    ]
    public class RCDataSetUserStrings : RCAbstract
    {
        #region new

        /// <summary>
        /// Takes the command name from RCNames and registers this object as the static instance
        /// returned by Instance.
        /// </summary>
        public RCDataSetUserStrings()
        {
            this.AFEnglishName = RCNames.AF_DataSetPopulateUserStrings.ToString();

            instance = this;
        }

        public override string EnglishName => this.AFEnglishName;
        public override string LocalName => this.AFEnglishName;
        #endregion new

        #region Static Members

        static RCDataSetUserStrings instance;
        public static RCDataSetUserStrings Instance {
        get { return instance; }
      }
        /// <summary>
        /// When true, the prompt is skipped and the inverted value computed before it is sent.
        /// </summary>
        internal static bool IsUIUpdate { get; set; }
        #endregion Static Members

        #region custom members

        /// <summary>
        /// Receives the dataset picked in the prompt. SelectedDataSetName is not changed by that
        /// choice, so a later run starts from the earlier selection.
        /// </summary>
        private string SelectedDataSet;

        #endregion custom members

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try {
                List<string> dataSetNames  = IxlaRia.IxlaRiaDoc.ListActiveDataSetNames();

                // With no active dataset the command reports this and cancels before prompting.
                if (dataSetNames.Count <= 0) {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));

                    return Result.Cancel;
                }
                // set a local helper which tracks user selection
                int selectedDataSetIndex = 0;

                if (SelectedDataSetName != null) {
                    // Exact match here, unlike the prefix match in the tracking command. An
                    // unknown name falls back to index 0.
                    selectedDataSetIndex = dataSetNames.FindIndex(x => x == SelectedDataSetName);

                    if (selectedDataSetIndex < 0) {
                        selectedDataSetIndex = 0;
                    }
                }

                // Writes the resolved name back, so an unknown or null SelectedDataSetName becomes
                // the first active dataset.
                SelectedDataSetName = dataSetNames[selectedDataSetIndex];
                AFDataSet ds = IxlaRia.IxlaRiaDoc.GetDataSet(SelectedDataSetName);

                // Default for the quick path: the opposite of the current setting.
                bool toggleValue = !ds.Settings.HasUserStrings;

                if (!IsUIUpdate) {
                    using (var gs = new GetString()) {
                        gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetPopulateUserStrings));
                        gs.AcceptNothing(true);
                        int dataSetOList = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                                                            dataSetNames,
                                                            selectedDataSetIndex);
                        string offOption = IxlaRia.GetTranslationString(RC_Lang_CommandOption.No);
                        string onOption  = IxlaRia.GetTranslationString(RC_Lang_CommandOption.Yes);
                        var populateToggle       = new OptionToggle(ds.Settings.HasUserStrings, offOption, onOption);
                        int populateOptionIndex    = gs.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.PopulateUserStrings),
                                                              ref populateToggle);

                        while (true) {
                            GetResult rc = gs.Get();

                            // Enter applies the toggle as shown, while Cancel returns before
                            // anything is executed. Any other non-option result, such as typed
                            // text, matches no branch and the prompt repeats.
                            if (rc == GetResult.Nothing) {
                                break;
                            }

                            if (rc == GetResult.Cancel) {
                                return Result.Cancel;
                            }

                            if (rc == GetResult.Option) {
                                var option = gs.Option();

                                // Clicking the toggle needs no code here, because Rhino updates
                                // populateToggle through the ref binding.
                                if (option.Index == dataSetOList) {
                                    selectedDataSetIndex = option.CurrentListOptionIndex;
                                    // The list position indexes dataSetNames directly, because the
                                    // option list was built from that same list.
                                    SelectedDataSet      = dataSetNames[option.CurrentListOptionIndex];

                                    // clear the current options, so the changes of the dataset selection update
                                    // all options accordingly.
                                    gs.ClearCommandOptions();
                                    // ds is replaced, so the command below targets the newly
                                    // chosen dataset and the toggle starts from that dataset's
                                    // stored value.
                                    ds      = IxlaRia.IxlaRiaDoc.GetDataSet(SelectedDataSet);
                                    populateToggle = new OptionToggle(ds.Settings.HasUserStrings, offOption, onOption);

                                    dataSetOList = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                                                                    dataSetNames,
                                                                    selectedDataSetIndex);
                                    populateOptionIndex = gs.AddOptionToggle(
                                      IxlaRia.GetTranslationString(RC_Lang_CommandOption.PopulateUserStrings),
                                      ref populateToggle);
                                }

                                continue;
                            }
                        }

                        // Read after the loop, so the last toggle state is sent, including one
                        // reset by a dataset change.
                        toggleValue = populateToggle.CurrentValue;
                    }
                }

                // No settings are passed, only the dataset name and the boolean.
                var args = new AFCommandArguments {
                  #region arguments

                  DataSetName = ds.Name,
                  OptionToggle = toggleValue,
                  EventType = AFCommandTypes.DataSetPopulateUserStrings,

                  #endregion arguments
                };

                IxlaRia.IxlaRiaDoc.ExecuteCommand(args);

                var tstr         = new string[2];
                tstr[0]          = ds.Name;
                // Reads HasUserStrings from the ds object held here rather than fetching the
                // dataset again after ExecuteCommand.
                tstr[1]          = ds.Settings.HasUserStrings ? IxlaRia.GetTranslationString(RC_Lang_CommandOption.On)
                                                              : IxlaRia.GetTranslationString(RC_Lang_CommandOption.Off);
                RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetPopulateUserStringsReturn,
                                                                tstr));
                RegisterUndoEvent();

                return Result.Success;
            } catch (AFException exception) {
                // Only AFException and ArgumentNullException are caught here; any other exception
                // leaves RunCommand.
                IxlaRiaUtilities.DisplayAFException(exception);

                return Result.Failure;
            } catch (ArgumentNullException exception) {
                IxlaRiaUtilities.DisplaySystemException(exception);

                return Result.Failure;
            }
        }
    }
}
