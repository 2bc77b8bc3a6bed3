/*
 * Asks for one confirmation and then closes every dataset that is currently open. The
 * DataSetCloseAll command receives the dataset objects themselves, not their names. Enter or any
 * typed text confirms; any other result, such as Escape, cancels before anything changes. The
 * number of datasets sent is printed and an undo event is registered.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang;
using IxlaRia.Lang.Enum;

namespace IxlaRia.RhinoCommands
{
    using static IxlaRia;

    /// <summary>
    /// Closes all datasets, thus hiding them from rhino document
    /// </summary>

    [Guid("6A5A0B49-C606-47F8-AB53-C03D9715F526"), CommandStyle(Style.None)]
    public class RCDataSetCloseAll : RCAbstract
    {
        public static RCDataSetCloseAll Instance { get; private set; }

        public RCDataSetCloseAll()
        {
            AFEnglishName = RCNames.AF_DataSetCloseAll.ToString();
            Instance = this;
        }

        public override string EnglishName => AFEnglishName;

        public override string LocalName => AFEnglishName;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                // The open datasets are captured before the prompt, so both the command and the
                // printed count use this snapshot.
                var openDataSets = IxlaRiaDoc.ListDataSets().Where(n => n.Settings.IsClosed == false).ToList();

                // Return failure if no datasets exist
                if (openDataSets.Count <= 0)
                {
                    RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRiaOrAllClosed));
                    return Result.Cancel;
                }

                // The getter is disposed when this block ends, before the command runs.
                using (GetString getObjDrop = new())
                {
                    // Set command prompts
                    getObjDrop.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetCloseAll));
                    getObjDrop.AcceptNothing(true);

                    // Every branch leaves on the first pass, so this loop runs at most once.
                    while (true)
                    {
                        // Get hide dataset confirmation
                        GetResult getObj = getObjDrop.Get();

                        if (getObj == GetResult.String) { break; }
                        else if (getObj == GetResult.Nothing) { break; }
                        else { return Result.Cancel; }
                    }
                }

                AFCommandArguments closeAllArg = new()
                {
                    DataSets = openDataSets,
                    EventType = AFCommandTypes.DataSetCloseAll
                };

                IxlaRiaDoc.ExecuteCommand(closeAllArg);
                // The count is formatted with CI.
                RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetCloseAllReturn, openDataSets.Count.ToString(CI)));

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
