/*
 * Exports the IxlaRia document to a SQLite file chosen on the command line. RunCommand first
 * requires at least one active data set. It then loops on a GetString prompt with a Browse option
 * that opens a save dialog, and accepts either a browsed file or a typed path. The path goes to
 * ExecuteCommand as an ExportSQLite command with InvokeHistory off, and the result is reported. No
 * undo event is registered.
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
    /// <summary>
    /// Rhino command that exports the whole IxlaRia document to a SQLite database file.
    /// </summary>
    [Guid("C66B9442-546F-4797-8788-49F28200530E"), CommandStyle(Style.None)]
    public class RCExportSQLite : RCAbstract
    {
        static RCExportSQLite instance;
        public static RCExportSQLite Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Starting folder; a file must be browsed or typed before Enter exports.
        /// </summary>
        private string path = @"C:\";

        public RCExportSQLite()
        {
            AFEnglishName = RCNames.AF_ExportSQLite.ToString();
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
                // Only the count is used: with no active data sets the command stops before
                // prompting.
                var dataSetnames = IxlaRia.IxlaRiaDoc.ListActiveDataSetNames();
                if (!(dataSetnames.Count > 0))
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
                    return Result.Cancel;
                }

                using (GetString gs = new GetString())
                {
                    gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.ExportSQLite));
                    // Enter is accepted so that it can confirm a file already chosen through
                    // Browse.
                    gs.AcceptNothing(true);

                    int optionBrowse = gs.AddOption(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Browse));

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
                                    DefaultExt = ".sqlite3",
                                    Filter = IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SelectFileAFSQLiteFilter)
                                };

                                // Dismissing the dialog ends the whole command rather than
                                // returning to the prompt.
                                if (fileDialog.ShowSaveDialog())
                                {
                                    // The path persists in the field across runs. A later run can
                                    // therefore export to the last file on Enter alone.
                                    path = fileDialog.FileName;
                                }
                                else
                                {
                                    return Result.Cancel;
                                }
                            }

                        }
                        else if (result == GetResult.Cancel)
                        {
                            // Only Cancel aborts the command; a typed path is used, and Enter goes on
                            // to export once a file has been chosen.
                            return Result.Cancel;
                        }
                        else if (result == GetResult.String)
                        {
                            // A typed path is trimmed and used as given, without opening a dialog.
                            path = gs.StringResult().Trim();
                            break;
                        }
                        else if (result == GetResult.Nothing && string.IsNullOrWhiteSpace(System.IO.Path.GetFileName(path)))
                        {
                            // GetFileName of the starting value C:\ is empty, so Enter keeps
                            // prompting until a file is set. Once path names a file, Enter reaches
                            // the break below.
                            continue;
                        }
                        else break;
                    }

                    // String1 carries the target path. InvokeHistory is off for this export, as it
                    // is for the schema export.
                    var arguments = new AFCommandArguments
                    {
                        String1 = path,
                        InvokeHistory = false,
                        EventType = AFCommandTypes.ExportSQLite
                    };
                    IxlaRia.IxlaRiaDoc.ExecuteCommand(arguments);

                    // The path reported is the one passed to the export.
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.ExportSQLiteReturn, path));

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
