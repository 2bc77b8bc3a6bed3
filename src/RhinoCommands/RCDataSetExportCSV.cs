/*
 * Exports one active data set to a CSV file path. RunCommand takes the starting data set from
 * SelectedDataSetName, then loops on a GetString prompt where the user can switch data set, type a
 * path, or browse with an Eto save dialog. The path field keeps the chosen file between runs of
 * the same instance. The data set name and path go in AFCommandArguments to
 * IxlaRiaDoc.ExecuteCommand, and a message reports both.
 */
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.FileIO;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Rhino.UI;
using static IxlaRia.IxlaRia;

namespace IxlaRia.RhinoCommands
{
    /// <summary>
    /// Operational wrapper for Rhino Command: AFDataSetExport
    /// </summary>
    [Guid("9A737D2E-DF4A-4E6F-9D27-88BCC532FDF8"), CommandStyle(Style.None)]
    public class RCDataSetExportCSV : RCAbstract
    {
        /// <summary>
        /// default static command management
        /// </summary>
        private static RCDataSetExportCSV instance;

        /// <summary>
        /// Return a static instance of this command
        /// </summary>
        public static RCDataSetExportCSV Instance => instance;


        /// <summary>
        /// Public Constructor providing English Name, Local Name, and assigning a static instance of this command
        /// </summary>
        public RCDataSetExportCSV()
        {
            //lower case command arg
            AFEnglishName = RCNames.AF_DataSetExportCSV.ToString();

            // set static instance
            instance = this;
        }
        /// <summary>
        /// Providing the actual command English Name
        /// </summary>
        public override string EnglishName => AFEnglishName;
        /// <summary>
        /// Providing the actual command Local Name
        /// </summary>
        public override string LocalName => AFEnglishName;

        /// <summary>
        /// Starts as a directory that serves as the dialog's start folder. Once a file is typed or
        /// browsed it holds that file path, and later dialogs start from it.
        /// </summary>
        private string path = "C:\\";
        /// <summary>
        /// The command operational method
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                List<string> dataSets = IxlaRiaDoc.ListActiveDataSetNames();
                if (dataSets.Count <= 0)
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
                    return Result.Cancel;
                }

                // The remembered name gives the starting entry; a name no longer listed falls back
                // to index 0.
                int chosenIndex = 0;
                if (SelectedDataSetName != null)
                {
                    chosenIndex = dataSets.FindIndex(x => x == SelectedDataSetName);
                    if (chosenIndex < 0)
                    {
                        chosenIndex = 0;
                    }
                }
                // Written back so SelectedDataSetName is valid even if the prompt ends right away.
                SelectedDataSetName = dataSets[chosenIndex];

                using (var export = new GetString())
                {
                    export.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetCSVExport));
                    export.AcceptNothing(true);

                    int cmdDataSet = export.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet), dataSets, chosenIndex);
                    // Browse is a plain option; its index is compared with OptionIndex() after
                    // each Get.
                    int cmdBrowser = export.AddOption(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Browse));

                    for (; ; )
                    {
                        GetResult res = export.Get();

                        if (res == GetResult.Nothing)
                        {
                            // Enter needs a file name in path. With the starting directory value
                            // the file-name part is empty, so Enter only prompts again until a
                            // file is typed or browsed.
                            if (string.IsNullOrWhiteSpace(Path.GetFileName(path)))
                                continue;
                            SelectedDataSetName = dataSets[chosenIndex];
                            break;
                        }
                        else if (res == GetResult.Cancel)
                        {
                            return Result.Cancel;
                        }
                        else if (res == GetResult.String)
                        {
                            // A typed path is taken as it stands after trimming and ends the
                            // prompt at once.
                            path = export.StringResult().Trim();
                            SelectedDataSetName = dataSets[chosenIndex];
                            break;
                        }
                        else if (export.OptionIndex() == cmdBrowser)
                        {
                            // Display file save dialog

                            var sfDialog = new Eto.Forms.SaveFileDialog
                            {
                                Directory = new Uri(path),
                                Title = IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SelectFile)
                            };

                            // The dialog offers only .csv files.
                            sfDialog.Filters.Add(new FileFilter("CSV Files", ".csv"));


                            // Shown over Rhino's main window and blocks until the user closes it.
                            var result = sfDialog.ShowDialog(RhinoEtoApp.MainWindow);

                            // OK or Yes keeps the chosen file; any other result cancels the whole
                            // command.
                            switch (result)
                            {
                                case DialogResult.Ok:
                                case DialogResult.Yes:
                                    // Until a file is browsed the path holds the initial
                                    // directory value and is not exported to.
                                    path = sfDialog.FileName;
                                    // This break leaves only the switch, so the prompt loop
                                    // continues and Enter then exports to the browsed file.
                                    break;

                                default:
                                    return Result.Cancel;
                            }

                        }
                        else if (export.OptionIndex() == cmdDataSet)
                        {
                            // A list pick changes the target without ending the prompt.
                            chosenIndex = export.Option().CurrentListOptionIndex;

                            SelectedDataSetName = dataSets[chosenIndex];
                        }
                    }


                    // String1 carries the target path for the export.
                    AFCommandArguments e = new AFCommandArguments()
                    {
                        EventType = AFCommandTypes.DataSetCSVExport,
                        DataSetName = SelectedDataSetName,
                        String1 = path,
                        InvokeHistory = false
                    };

                    // An AFException or ArgumentNullException from here is shown and turned into
                    // Result.Failure, and the success message is skipped.
                    IxlaRiaDoc.ExecuteCommand(e);
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetCSVExportReturn, SelectedDataSetName, path));
                    return Result.Success;
                }
            }
            catch (AFException ex)
            {
                IxlaRiaUtilities.DisplayAFException(ex);
                return Result.Failure;

            }
            catch (ArgumentNullException exception)
            {
                IxlaRiaUtilities.DisplaySystemException(exception);
                return Result.Failure;
            }
        }
    }
}
