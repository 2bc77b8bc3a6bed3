/*
 * Closes one open dataset chosen on the command line. Only datasets whose settings are not marked
 * closed are offered. The starting choice is SelectedDataSetName when it is open, otherwise the
 * first open dataset. A GetString loop lets the user switch dataset; Enter or any typed text
 * confirms, and any other result cancels. The chosen name is stored in SelectedDataSetName before
 * the DataSetClose command runs and an undo event is registered.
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
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Lang;
using IxlaRia.Lang.Enum;

namespace IxlaRia.RhinoCommands
{
    using static IxlaRia;

    /// <summary>
    /// Closes the selected dataset, thus hiding from the rhino document
    /// </summary>

    [Guid("A3E2D5E9-A62A-448E-8AF6-38DCB4450CCC"), CommandStyle(Style.None)]
    public class RCDataSetClose : RCAbstract
    {
        public static RCDataSetClose Instance { get; private set; }

        public RCDataSetClose()
        {
            AFEnglishName = RCNames.AF_DataSetClose.ToString();
            Instance = this;
        }

        public override string EnglishName => AFEnglishName;

        public override string LocalName => AFEnglishName;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                // Only names are kept, and they are taken from datasets whose IsClosed is false.
                var openDataSets = IxlaRiaDoc.ListDataSets().Where(n => n.Settings.IsClosed == false).Select(d => d.Name).ToList();

                // Return failure if no datasets exist
                if (openDataSets.Count <= 0)
                {
                    RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRiaOrAllClosed));
                    return Result.Cancel;
                }

                // Example: open names ["A","B","C"] with a stored name "C" give index 2; a name
                // that is missing or closed gives -1, reset to 0.
                int index = openDataSets.FindIndex(n => n == SelectedDataSetName);
                if (index < 0) { index = 0; }

                SelectedDataSetName = openDataSets[index];

                using GetString getStr = new();
                // Set command prompts
                getStr.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetClose));
                // Pressing Enter returns Nothing, which confirms the current choice.
                getStr.AcceptNothing(true);
                int dataSetOption = getStr.AddOptionList(GetTranslationString(RC_Lang_CommandOption.DataSet), openDataSets, index);

                while (true)
                {
                    // Select objects to hide
                    GetResult getObj = getStr.Get();

                    // Confirms with whichever dataset the index currently points to.
                    if (getObj == GetResult.Nothing) { SelectedDataSetName = openDataSets[index]; break; }
                    if (getObj == GetResult.Option)
                    {
                        CommandLineOption option = getStr.Option();

                        // Set dataset
                        if (getStr.OptionIndex() == dataSetOption)
                        {
                            // Picking from the list updates both the index and
                            // SelectedDataSetName, then the loop prompts again.
                            index = option.CurrentListOptionIndex;

                            // Set the select dataset name
                            SelectedDataSetName = openDataSets[index];
                        }
                    }
                    else if (getObj == GetResult.String) { break; }
                    else { return Result.Cancel; }
                }

                AFCommandArguments closeDataSetArg = new()
                {
                    DataSetName = SelectedDataSetName,
                    EventType = AFCommandTypes.DataSetClose
                };

                IxlaRiaDoc.ExecuteCommand(closeDataSetArg);

                // The confirmation message uses the name that was sent to the command.
                RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetCloseReturn, SelectedDataSetName));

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
