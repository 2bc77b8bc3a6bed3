/*
 * Rhino command that prompts for GML import settings and then issues an import through the kernel
 * command pipeline. RunCommand shows a prompt with a Multiple yes/no toggle and loops until the
 * user presses Enter or cancels. During the loop it tracks the toggle in a local flag by comparing
 * the chosen option's string with the translated No and Yes labels. It then builds
 * AFCommandArguments from SelectedDataSetName and the path field, runs them through
 * IxlaRiaDoc.ExecuteCommand, prints a confirmation and registers an undo event.
 */
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Kernel.Commands;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using IxlaRia.Lang.Enum;


namespace IxlaRia.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("8D744C76-64E1-4274-B3EE-8EE7FDFC0AC9")]
    [CommandStyle(Style.None)]
    public class RCDataSetGMLImport : RCAbstract
    {
        private string path = "C:\\";

        public RCDataSetGMLImport()
        {
            this.AFEnglishName = RCName.AF_DataSetGMLImport.ToString();
        }

        public override string EnglishName
        {
            get { return this.AFEnglishName; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            try
            {
                using GetString grs = new GetString();
                // The flag follows the toggle, which starts at false, so it starts false too.
                bool multiple = false;

                grs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetGMLImport));
                grs.AcceptNothing(true);
                // The first label (No) is shown for false and the second (Yes) for true.
                OptionToggle tglMultiple = new OptionToggle(false, IxlaRia.GetTranslationString(RC_Lang_CommandOption.No), IxlaRia.GetTranslationString(RC_Lang_CommandOption.Yes));
                int optMultiple = grs.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Multiple), ref tglMultiple);

                while (true)
                {
                    // Only Cancel and Nothing leave the loop. An option click updates the flag and
                    // prompts again, and any other result simply prompts again.
                    GetResult res = grs.Get();

                    if (res == GetResult.Cancel)
                    { return Result.Cancel; }
                    else if (res == GetResult.Nothing)
                    {
                        break;
                    }
                    else if (res == GetResult.Option)
                    {
                        CommandLineOption option = grs.Option();
                        // The option's string value is its translated label, so the comparison
                        // uses the same translated strings given to the toggle. For example,
                        // choosing Yes makes the value equal the Yes label and sets the flag to
                        // true.
                        if (option.StringOptionValue == IxlaRia.GetTranslationString(RC_Lang_CommandOption.No))
                        {
                            multiple = false;
                        }
                        else if (option.StringOptionValue == IxlaRia.GetTranslationString(RC_Lang_CommandOption.Yes))
                        {
                            multiple = true;
                        }
                    }
                }


                if (multiple)
                {
                }
                else
                {
                }


                AFCommandArguments arguments = new AFCommandArguments
                {
                    EventType = AFCommandTypes.DataSetCSVImport,
                    DataSetName = SelectedDataSetName,
                    String1 = path,
                    InvokeHistory = true,
                };

                IxlaRia.IxlaRiaDoc.ExecuteCommand(arguments);


                RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetCSVImportReturn, path, SelectedDataSetName));

                RegisterUndoEvent();

                return Result.Success;
            }
            catch (AFException ex)
            {
                // Kernel and null-argument errors are displayed and the command reports Failure
                // instead of Success.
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
