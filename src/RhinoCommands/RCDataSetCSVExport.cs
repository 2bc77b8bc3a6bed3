/*
 * Rhino command that asks the user for a data set and an output path, then runs the kernel's CSV
 * export for that set. RunCommand lists the active data set names and preselects the name held in
 * SelectedDataSetName from an earlier run if it still exists. It then loops on a GetString prompt,
 * where the data set list option changes the selection and a typed string becomes the path. The
 * chosen name and path go into AFCommandArguments, which are run through
 * IxlaRiaDoc.ExecuteCommand, and the result is echoed to the command line. The constructor stores
 * itself in a static field that Instance returns.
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
    [System.Runtime.InteropServices.Guid("9A737D2E-DF4A-4E6F-9D27-88BCC532FDF8")]
    [CommandStyle(Style.None)]
    public class RCDataSetCSVExport : RCAbstract
    {
        private static RCDataSetCSVExport instance;
        public static RCDataSetCSVExport Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// This path is used when the prompt is ended with Enter. A typed path replaces it and is
        /// kept for later runs of this command object.
        /// </summary>
        private string path = "C:\\";

        public RCDataSetCSVExport()
        {
            this.AFEnglishName = RCName.AF_DataSetCSVExport.ToString();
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
                // With no active data sets there is nothing to export, so the user is told and the
                // command cancels before prompting.
                List<string> dataSetNames = IxlaRia.IxlaRiaDoc.ListActiveDataSetNames();
                if (dataSetNames.Count == 0)
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.NoDataSetsInIxlaRia));
                    return Result.Cancel;
                }

                // Start at the first name and move to the previously selected one if it is still
                // listed. For example, with names [A, B, C] and previous B the index is 1, while a
                // previous name that has since gone gives -1 and falls back to 0.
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

                grs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetCSVExport));
                // Enter with no input ends the loop, keeping the current data set and the existing
                // path.
                grs.AcceptNothing(true);

                int listOpt = grs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                                                 dataSetNames,
                                                 dataSetIndex);

                int optionBrowse = grs.AddOption(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Browse));

                // Each pass reads one input. Options update the selection and prompt again, Enter
                // or a typed string ends the loop, and any other result, such as Escape, cancels
                // without exporting.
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

                            // CurrentListOptionIndex indexes the same dataSetNames list given to
                            // AddOptionList, so it maps straight back to a name.
                            dataSetIndex = option.CurrentListOptionIndex;
                            SelectedDataSetName = dataSetNames[dataSetIndex];
                        }
                    }

                    else if (res == GetResult.String)
                    {
                        // The whole typed string is taken as the file path as given.
                        path = grs.StringResult();
                        break;
                    }

                    else
                    {
                        return Result.Cancel;
                    }
                }

                // Export runs with InvokeHistory set to false, unlike the CSV import command,
                // which sets it to true.
                AFCommandArguments arguments = new AFCommandArguments
                {
                    EventType = AFCommandTypes.DataSetCSVExport,
                    DataSetName = SelectedDataSetName,
                    String1 = path,
                    InvokeHistory = false,
                };

                IxlaRia.IxlaRiaDoc.ExecuteCommand(arguments);


                RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetCSVExportReturn, SelectedDataSetName, path));

                RegisterUndoEvent();

                return Result.Success;
            }
            catch (AFException ex)
            {
                // Kernel errors and null-argument errors are shown to the user and reported as
                // Failure. Other exception types are not caught here.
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
