/*
 * Rhino command that asks for a target data set and a CSV file, then runs the kernel's CSV import
 * into that set. RunCommand reads the active data set names, preselects the previous choice, and
 * loops on a GetString prompt. In that loop, the data set list option changes the selection,
 * Browse opens a file dialog for the path, and a typed string sets the path and ends the loop. The
 * name and path are packed into AFCommandArguments and handed to IxlaRiaDoc.ExecuteCommand, after
 * which a confirmation is printed and an undo event registered. The constructor records itself as
 * the static Instance.
 */
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Kernel.Commands;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;


namespace IxlaRia.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("8ED2C317-9FFD-4907-8F8F-1C899578D14D")]
    [CommandStyle(Style.None)]
    public class RCDataSetCSVImport : RCAbstract
    {
        private static RCDataSetCSVImport instance;
        public static RCDataSetCSVImport Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Enter uses this path unless Browse or an earlier typed entry has replaced it. The value
        /// persists on this command object between runs.
        /// </summary>
        private string path = "C:\\";

        public RCDataSetCSVImport()
        {
            this.AFEnglishName = RCName.AF_DataSetCSVImport.ToString();
            instance = this;
        }

        public override string EnglishName
        {
            get { return this.AFEnglishName; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                // An import needs an existing target set, so with no active data sets the user is
                // told and the command cancels.
                List<string> dataSetNames = IxlaRia.IxlaRiaDoc.ListActiveDataSetNames();
                if (dataSetNames.Count == 0)
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.NoDataSetsInIxlaRia));
                    return Result.Cancel;
                }

                // Keep the previous selection if it is still listed, otherwise fall back to the
                // first name. For example, with names [A, B] and previous B the index is 1, while
                // a removed name gives -1 and becomes 0.
                int dataSetIndex = 0;
                if (SelectedDataSetName != null)
                {
                    dataSetIndex = dataSetNames.FindIndex(x => x == SelectedDataSetName);

                    if (dataSetIndex < 0)
                    {
                        dataSetIndex = 0;
                    }
                }

                SelectedDataSetName = dataSetNames[dataSetIndex];

                using GetString grs = new GetString();

                grs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetCSVImport));
                // Enter with no input ends the loop and imports from the current path, which may
                // have been set by Browse, into the current set.
                grs.AcceptNothing(true);

                int listOpt = grs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                                                 dataSetNames,
                                                 dataSetIndex);

                int optionBrowse = grs.AddOption(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Browse));

                // Options re-prompt after updating state, Enter or a typed string ends the loop,
                // and any other result cancels with no import.
                while (true)
                {
                    GetResult res = grs.Get();

                    if (res == GetResult.Nothing)
                    {
                        SelectedDataSetName = dataSetNames[dataSetIndex];
                        break;
                    }

                    else if (res == GetResult.Option)
                    {
                        CommandLineOption option = grs.Option();
                        if (grs.OptionIndex() == listOpt)
                        {

                            // The list option's index refers to the same dataSetNames list passed
                            // to AddOptionList.
                            dataSetIndex = option.CurrentListOptionIndex;
                            SelectedDataSetName = dataSetNames[dataSetIndex];
                        }
                        else if (grs.OptionIndex() == optionBrowse)
                        {
                            // Only .csv files are listed. A cancelled dialog leaves path
                            // unchanged, and the loop prompts again so the user can still change
                            // the set or press Enter to import.
                            Rhino.UI.OpenFileDialog fileDialog = new Rhino.UI.OpenFileDialog { Filter = "CSV files (*.csv)|*.csv" };
                            if (fileDialog.ShowOpenDialog())
                            {
                                path = fileDialog.FileName;
                            }
                        }
                    }

                    else if (res == GetResult.String)
                    {
                        // A typed string is taken whole as the file path and ends the prompt at
                        // once.
                        path = grs.StringResult();
                        break;
                    }

                    else
                    {
                        return Result.Cancel;
                    }
                }

                // Import runs with InvokeHistory set to true, unlike the CSV export command.
                AFCommandArguments arguments = new AFCommandArguments
                {
                    EventType = AFCommandTypes.DataSetCSVImport,
                    DataSetName = SelectedDataSetName,
                    String1 = path,
                    InvokeHistory = true,
                };

                IxlaRia.IxlaRiaDoc.ExecuteCommand(arguments);


                // The message arguments here are the path and then the data set name, the reverse
                // of the export command's order.
                RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetCSVImportReturn, path, SelectedDataSetName));

                RegisterUndoEvent();

                return Result.Success;
            }
            catch (AFException ex)
            {
                // AFException and ArgumentNullException are shown to the user and end as Failure.
                // Other exception types pass through.
                IxlaRiaUtilities.DisplayAFException(ex);
                return Result.Failure;
            }

            catch (ArgumentNullException nx)
            {
                IxlaRiaUtilities.DisplaySystemException(nx);
                return Result.Failure;
            }
            finally { }
        }
    }
}
