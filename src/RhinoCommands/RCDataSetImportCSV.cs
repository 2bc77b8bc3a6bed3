/*
 * Imports a CSV file into one active data set. RunCommand takes the starting data set from
 * SelectedDataSetName, then loops on a GetString prompt where the user can switch data set, type a
 * file path, or browse with an Eto open dialog that starts in SelectedPath. The chosen file is
 * kept in the static fileName, so Enter alone imports the last file. The data set and file go in
 * AFCommandArguments to IxlaRiaDoc.ExecuteCommand, followed by a message and undo registration.
 */
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino.UI;
using static IxlaRia.IxlaRia;

namespace IxlaRia.RhinoCommands
{
    /// <summary>
    /// Operational wrapper for Rhino Command: AFDataSetImport
    /// </summary>
    [Guid("8ED2C317-9FFD-4907-8F8F-1C899578D14D"), CommandStyle(Style.None)]
    public class RCDataSetImportCSV : RCAbstract
    {
        /// <summary>
        /// default static command management
        /// </summary>
        private static RCDataSetImportCSV instance;

        /// <summary>
        /// Return a static instance of this command
        /// </summary>
        public static RCDataSetImportCSV Instance => instance;


        /// <summary>
        /// Public Constructor providing English Name, Local Name, and assigning a static instance of this command
        /// </summary>
        public RCDataSetImportCSV()
        {
            //lower case command arg
            AFEnglishName = RCNames.AF_DataSetImportCSV.ToString();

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
        /// Start folder for the open dialog while SelectedPath is empty.
        /// </summary>
        private readonly string path = "C:\\";
        /// <summary>
        /// Static, so the last chosen file is shared across all instances and remembered between
        /// runs; if the user never browses, the value from an earlier run is imported.
        /// </summary>
        private static string fileName;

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
                SelectedDataSetName = dataSets[chosenIndex];

                using (var import = new GetString())
                {
                    import.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetCSVImport));
                    import.AcceptNothing(true);

                    // Option indices are compared with OptionIndex() to tell the data set list
                    // from Browse.
                    int cmdDataSet = import.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet), dataSets, chosenIndex);
                    int cmdBrowser = import.AddOption(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Browse));

                    for (; ; )
                    {
                        GetResult res = import.Get();

                        if (res == GetResult.Nothing)
                        {
                            // Enter with no file ever chosen cancels the command; with a
                            // remembered file it imports that file.
                            if (string.IsNullOrEmpty(fileName))
                            {
                                return Result.Cancel;
                            }
                            SelectedDataSetName = dataSets[chosenIndex];
                            break;
                        }
                        else if (import.OptionIndex() == cmdBrowser)
                        {
                            // The Browse test looks only at OptionIndex(), so it sits before the
                            // result-type tests. The dialog starts in the folder of the last
                            // chosen file when one is known.
                            Eto.Forms.OpenFileDialog ofDialog = new Eto.Forms.OpenFileDialog
                            {
                                Title = IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SelectFile),
                                CurrentFilter = new FileFilter(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SelectFileCSVFilter), "csv")
                            };

                            if (string.IsNullOrEmpty(SelectedPath))
                            {
                                ofDialog.Directory = new Uri(path);
                            }
                            else
                            {
                                ofDialog.Directory = new Uri(SelectedPath);
                            }

                            // OK stores the file, Cancel ends the command, and any other result
                            // leaves fileName unchanged. In every non-cancel case control reaches
                            // the Option test below, which matches no list, and the loop prompts
                            // again so Enter then imports.
                            switch (ofDialog.ShowDialog(RhinoEtoApp.MainWindow))
                            {
                                case DialogResult.Ok:
                                    fileName = ofDialog.FileName;
                                    // The folder is kept in SelectedPath so the next browse opens
                                    // there.
                                    SelectedPath = Path.GetDirectoryName(fileName);
                                    break;

                                case DialogResult.Cancel:
                                    return Result.Cancel;
                            }
                        }
                        if (res == GetResult.Option)
                        {
                            CommandLineOption option = import.Option();

                            // A list pick changes the target data set without ending the prompt.
                            if (import.OptionIndex() == cmdDataSet)
                            {
                                chosenIndex = option.CurrentListOptionIndex;

                                SelectedDataSetName = dataSets[chosenIndex];
                            }
                        }
                        else if (res == GetResult.String)
                        {
                            // A typed path is trimmed, replaces the remembered file and ends the
                            // prompt; the code does not check that it exists.
                            fileName = import.StringResult().Trim();
                            break;
                        }
                        else
                        {
                            // Any other result cancels the command.
                            return Result.Cancel;
                        }
                    }

                    // String1 carries the file to import.
                    AFCommandArguments e = new AFCommandArguments()
                    {
                        EventType = AFCommandTypes.DataSetCSVImport,
                        DataSetName = SelectedDataSetName,
                        String1 = fileName,
                        InvokeHistory = true
                    };

                    // An AFException or ArgumentNullException raised here is shown and returns
                    // Result.Failure, skipping the message and undo registration.
                    IxlaRiaDoc.ExecuteCommand(e);

                    // The message shows the file taken from the arguments and the target data set.
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetCSVImportReturn, e.String1, SelectedDataSetName));
                    RegisterUndoEvent();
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
