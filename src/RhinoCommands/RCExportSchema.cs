/*
 * Exports the IxlaRia schema to a file, either for all data sets or for one chosen from the active
 * ones. RunCommand sets a starting data set from RCAbstract.SelectedDataSetName, falling back to
 * the first active name and writing that back. It then prompts with Browse, an ExportAll toggle
 * and, while the toggle is off, a DataSet list. The path comes from a save dialog or from typed
 * text. The ExportAll value and the shared data set name go to ExecuteCommand as an ExportSchema
 * command, with no undo event. RCAbstract.SelectedDataSetName is state shared with other commands,
 * and this command both reads and writes it.
 */
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Runtime.InteropServices;

namespace IxlaRia.RhinoCommands
{
    [Guid("E51FB427-012A-4477-92DC-4260D71B3920"), CommandStyle(Style.None)]
    public class RCExportSchema : RCAbstract
    {
        static RCExportSchema instance;
        public static RCExportSchema Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Persists across runs. Its starting value is a folder with no file name, so Enter alone
        /// does not export until a file has been chosen.
        /// </summary>
        private string path = @"C:\";

        public RCExportSchema()
        {
            AFEnglishName = RCNames.AF_ExportSchema.ToString();
            // Each construction overwrites instance, so Instance returns the most recently built
            // object.
            instance = this;
        }

        public override string EnglishName
        {
            get { return AFEnglishName; }
        }

        public override string LocalName
        {
            get
            {
                var currentLanguageId = Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier;
                return AFEnglishName;
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                // The names stay in the order ListActiveDataSetNames returns them, and the DataSet
                // list option indices refer to this list.
                var dataSetnames = IxlaRia.IxlaRiaDoc.ListActiveDataSetNames();
                if (!(dataSetnames.Count > 0))
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
                    return Result.Cancel;
                }

                // selectedDataSetIndex holds the DataSet list's option index on the prompt, not a
                // data set position. selectedIndex is the position in dataSetnames.
                var selectedDataSetIndex = 0;
                var selectedIndex = 0;
                if (RCAbstract.SelectedDataSetName != null)
                {
                    // Exact match, unlike the prefix matching in the element commands. A name that
                    // is no longer active falls back to the first data set and replaces the shared
                    // name.
                    selectedIndex = dataSetnames.IndexOf(RCAbstract.SelectedDataSetName);
                    if (selectedIndex < 0)
                    {
                        selectedIndex = 0;
                        RCAbstract.SelectedDataSetName = dataSetnames[selectedIndex];
                    }
                }
                else
                {
                    // With no shared name, the first active data set becomes the shared name, so
                    // DataSetName below is set on this path.
                    RCAbstract.SelectedDataSetName = dataSetnames[selectedIndex];
                }

                using (GetString gs = new GetString())
                {
                    gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SchemaExport));
                    gs.AcceptNothing(true);

                    // The toggle starts true and shows Yes, so export-all is on and the DataSet
                    // list is not added at first.
                    var optionExportAll = new OptionToggle(true, IxlaRia.GetTranslationString(RC_Lang_CommandOption.No), IxlaRia.GetTranslationString(RC_Lang_CommandOption.Yes));

                    int optionBrowse = gs.AddOption(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Browse));
                    // The returned indices identify the Browse and ExportAll options; both are
                    // reassigned each time the options are rebuilt.
                    int optionAll = gs.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.ExportAll), ref optionExportAll);

                    // Browse, the ExportAll toggle and the DataSet list each rebuild the option
                    // set so the DataSet list appears only while export-all is off; a typed path,
                    // or Enter once a file has been chosen, ends the loop and exports.
                    while (true)
                    {
                        var result = gs.Get();
                        if (result == GetResult.Option)
                        {
                            var option = gs.Option();

                            if (gs.OptionIndex() == optionBrowse)
                            {
                                SaveFileDialog fileDialog = new SaveFileDialog()
                                {
                                    Title = IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SelectFile),
                                    DefaultExt = ".af",
                                    Filter = IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SelectFileAFSchemaFilter)
                                };

                                // Dismissing the dialog ends the command without exporting.
                                if (fileDialog.ShowSaveDialog())
                                {
                                    path = fileDialog.FileName;
                                }
                                else
                                {
                                    return Result.Cancel;
                                }

                                // Clearing drops every option, so the prompt, AcceptNothing and
                                // each option are set again and their new indices stored. The
                                // DataSet list returns only while export-all is off.
                                gs.ClearCommandOptions();
                                gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SchemaExport));
                                gs.AcceptNothing(true);
                                optionBrowse = gs.AddOption(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Browse));
                                optionAll = gs.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.ExportAll), ref optionExportAll);
                                if (!optionExportAll.CurrentValue)
                                {
                                    selectedDataSetIndex = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet), dataSetnames, selectedIndex);
                                }
                            }
                            else if (gs.OptionIndex() == optionAll)
                            {
                                // By this point optionExportAll already holds the flipped value.
                                // The rebuild adds or drops the DataSet list to match it.
                                gs.ClearCommandOptions();
                                gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SchemaExport));
                                gs.AcceptNothing(true);
                                optionBrowse = gs.AddOption(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Browse));
                                optionAll = gs.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.ExportAll), ref optionExportAll);
                                if (!optionExportAll.CurrentValue)
                                {
                                    selectedDataSetIndex = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet), dataSetnames, selectedIndex);
                                }
                            }
                            else if (gs.OptionIndex() == selectedDataSetIndex)
                            {
                                // A position in dataSetnames, since the list was built from it.
                                selectedIndex = option.CurrentListOptionIndex;
                                gs.ClearCommandOptions();
                                gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SchemaExport));
                                gs.AcceptNothing(true);
                                optionBrowse = gs.AddOption(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Browse));
                                optionAll = gs.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.ExportAll), ref optionExportAll);
                                selectedDataSetIndex = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet), dataSetnames, selectedIndex);

                                // The choice is written to the shared name at once, so it carries
                                // over to later runs and other commands even if this run is then
                                // cancelled.
                                RCAbstract.SelectedDataSetName = dataSetnames[selectedIndex];
                            }
                        }
                        else if (result == GetResult.Cancel)
                        {
                            return Result.Cancel;
                        }
                        else if (result == GetResult.String)
                        {
                            // A typed path is trimmed and exported to without a dialog.
                            path = gs.StringResult().Trim();
                            break;
                        }
                        else if (result == GetResult.Nothing && string.IsNullOrWhiteSpace(System.IO.Path.GetFileName(path)))
                        {
                            // While path has no file name part, as with the starting C:\, Enter
                            // just prompts again.
                            continue;
                        }
                        else break;
                    }

                    // DefaultForBoolean carries the ExportAll value. DataSetName is sent even when
                    // export-all is on.
                    var arguments = new AFCommandArguments
                    {
                        String1 = path,
                        DefaultForBoolean = optionExportAll.CurrentValue,
                        DataSetName = RCAbstract.SelectedDataSetName,
                        InvokeHistory = false,
                        EventType = AFCommandTypes.ExportSchema
                    };
                    IxlaRia.IxlaRiaDoc.ExecuteCommand(arguments);

                    // The message names the data set only when a single data set was exported.
                    if (optionExportAll.CurrentValue)
                    {
                        RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SchemaExportAllReturn, path));
                    }
                    else
                    {
                        RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SchemaExportReturn, RCAbstract.SelectedDataSetName, path));
                    }

                    return Result.Success;
                }
            }
            catch (AFException ex)
            {
                // AFException and ArgumentException become Failure after being shown; other
                // exceptions propagate.
                IxlaRiaUtilities.DisplayAFException(ex);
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
