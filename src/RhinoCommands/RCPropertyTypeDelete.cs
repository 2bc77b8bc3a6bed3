/*
 * Rhino command that deletes one property type, chosen from the sorted list of active property
 * types. The list is preselected from the shared selected property name on RCAbstract. The user
 * can change the choice through the option list or by typing an exact name. The chosen name is
 * then sent to the IxlaRia document as a PropertyTypeDelete command and registered for undo.
 */
using System;
using System.Linq;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace IxlaRia.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("CAA8FA22-579D-42A9-BA57-DEC7F544EAAA")]
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.None)]
    public class RCPropertyTypeDelete : RCAbstract
    {
        private static RCPropertyTypeDelete instance;
        public static RCPropertyTypeDelete Instance => instance;

        public RCPropertyTypeDelete() 
        { 
            AFEnglishName = RCNames.AF_PropertyTypeDelete.ToString(); 
            instance = this; 
        }

        public override string EnglishName => AFEnglishName;

        public override string LocalName
        {
            get
            {
                int languageId = Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier;
                return AFEnglishName;
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                // With no active property types, the command prints a notice and cancels before
                // prompting.
                var propNames = IxlaRia.IxlaRiaDoc.ListActivePropertyTypeNames().OrderBy(n => n).ToList();
                if (!(propNames.Count > 0))
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyTypesNoneInIxlaRia));
                    return Result.Cancel;
                }
                using (GetString gs = new GetString())
                {
                    gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyTypeDelete));
                    gs.AcceptNothing(true);
                    // Only the shared selection preselects here; this command keeps no
                    // per-instance memory. With ["Arc", "Area", "Width"] and shared name "Are", i
                    // becomes 1. A name such as "X" gives -1, which falls back to 0 ("Arc").
                    var i = 0;
                    if (!string.IsNullOrEmpty(RCAbstract.SelectedPropertyName)) i = propNames.FindIndex(x => x.StartsWith(RCAbstract.SelectedPropertyName, StringComparison.CurrentCulture));
                    if (i < 0) i = 0;
                    // iProp holds the option's index in the prompt, not a position in propNames.
                    // It identifies this list when an option event arrives.
                    var iProp = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.PropertyType), propNames, i);
                    for (; ; )
                    {
                        GetResult get_rc = gs.Get();
                        // A typed string selects the property type of that exact name, or prompts
                        // again if there is none. Enter or any other non-option result ends the
                        // loop, and the highlighted entry is deleted. Only Cancel aborts.
                        if (get_rc == GetResult.Nothing) break;
                        if (get_rc == GetResult.String)
                        {
                            var typed = gs.StringResult()?.Trim();
                            var t = propNames.FindIndex(x => string.Equals(x, typed, StringComparison.CurrentCulture));
                            if (t >= 0) { i = t; break; }
                            continue;
                        }
                        if (get_rc == Rhino.Input.GetResult.Cancel) return Result.Cancel;
                        if (get_rc == Rhino.Input.GetResult.Option)
                        {
                            var option = gs.Option();
                            if (gs.OptionIndex() == iProp)
                            {
                                // The list option reports a position within propNames, which is
                                // what i indexes.
                                i = option.CurrentListOptionIndex;
                            }
                        }
                        else break;
                    }

                    // String1 is the entry of the sorted list at the final i, taken from a list
                    // pick, a typed exact match or the preselection.
                    AFCommandArguments args = new AFCommandArguments
                    {
                        String1 = propNames[i],
                        EventType = AFCommandTypes.PropertyTypeDelete
                    };
                    IxlaRia.IxlaRiaDoc.ExecuteCommand(args);
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyTypeDeleteReturn, propNames[i]));
                    // Runs only after ExecuteCommand returns without throwing.
                    RegisterUndoEvent();
                    return Result.Success;
                }
            }
            catch (AFException ex)
            {
                // Kernel and argument errors are shown to the user and reported as Failure.
                IxlaRiaUtilities.DisplayAFException(ex);
                return Result.Failure;
            }
            catch (ArgumentException ex)
            {
                IxlaRiaUtilities.DisplaySystemException(ex);
                return Result.Failure;
            }
        }
    }
}
