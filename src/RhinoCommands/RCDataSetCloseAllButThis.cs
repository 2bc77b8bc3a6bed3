/*
 * Closes every open dataset except one chosen on the command line. The candidate names are the
 * open datasets, and the prompt starts on SelectedDataSetName when it is among them, otherwise on
 * the first. A GetString loop lets the user switch the dataset to keep; Enter or typed text
 * confirms, and any other result cancels. Only the kept name goes into the DataSetCloseAllButThis
 * command, so ExecuteCommand decides which datasets close. The kept name stays in
 * SelectedDataSetName for later commands.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Lang;
using IxlaRia.Lang.Enum;

namespace IxlaRia.RhinoCommands
{
    using static IxlaRia;

    /// <summary>
    /// Closes all datasets, except selected, thus hiding from rhino document
    /// </summary>

    [Guid("E2710A84-DE4C-43DE-AB8D-C5EE9197F3C8"), CommandStyle(Style.None)]
    public class RCDataSetCloseAllButThis : RCAbstract
    {
        public static RCDataSetCloseAllButThis Instance { get; private set; }

        public RCDataSetCloseAllButThis()
        {
            AFEnglishName = RCNames.AF_DataSetCloseAllButThis.ToString();
            Instance = this;
        }

        public override string EnglishName => AFEnglishName;

        public override string LocalName => AFEnglishName;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                // Create a dataset list
                var datasetNames = IxlaRiaDoc.ListDataSets().Where(d => d.Settings.IsClosed == false).Select(d => d.Name).ToList();

                // Return failure if no datasets exist
                if (datasetNames.Count <= 0)
                {
                    RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRiaOrAllClosed));
                    return Result.Cancel;
                }

                // Example: open names ["A","B"] with a stored name "B" start the list on "B"; a
                // stored name that is closed or missing gives -1, so the list starts on "A".
                int index = datasetNames.FindIndex(n => n == SelectedDataSetName);
                if (index < 0) { index = 0; }

                SelectedDataSetName = datasetNames[index];

                using GetString getStr = new();
                // Set command prompts
                getStr.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetCloseAllButThis));
                getStr.AcceptNothing(true);
                // The returned option index identifies this list when the user clicks an option.
                int dataSetOption = getStr.AddOptionList(GetTranslationString(RC_Lang_CommandOption.DataSet), datasetNames, index);

                while (true)
                {
                    GetResult getObj = getStr.Get();

                    // Enter keeps whichever dataset the index currently points to.
                    if (getObj == GetResult.Nothing) { SelectedDataSetName = datasetNames[index]; break; }
                    if (getObj == GetResult.Option)
                    {
                        CommandLineOption option = getStr.Option();

                        // Set dataset
                        if (getStr.OptionIndex() == dataSetOption)
                        {
                            // Choosing from the list moves the index and updates
                            // SelectedDataSetName, then the prompt repeats.
                            index = option.CurrentListOptionIndex;

                            // Set the select dataset name
                            SelectedDataSetName = datasetNames[index];
                        }
                    }
                    else if (getObj == GetResult.String) { break; }
                    else { return Result.Cancel; }
                }

                // Only the dataset to keep is named; the other open datasets are not listed in the
                // arguments.
                AFCommandArguments closeAllBtArg = new()
                {
                    DataSetName = SelectedDataSetName,
                    EventType = AFCommandTypes.DataSetCloseAllButThis
                };

                IxlaRiaDoc.ExecuteCommand(closeAllBtArg);
                // The message names the dataset that stayed open.
                RhinoApp.WriteLine(GetTranslationString(
                    RC_Lang_CommandPrompt.DataSetCloseAllButThisReturn, SelectedDataSetName));

                // Registered only after ExecuteCommand returns without throwing.
                RegisterUndoEvent();

                return Result.Success;
            }
            catch (AFException afExc)
            {
                IxlaRiaUtilities.DisplayAFException(afExc);
                return Result.Failure;
            }
            catch (ArgumentNullException argExc)
            {
                IxlaRiaUtilities.DisplaySystemException(argExc);
                return Result.Failure;
            }
        }
    }
}
