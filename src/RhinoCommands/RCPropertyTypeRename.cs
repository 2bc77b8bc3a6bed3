/*
 * Rhino command that renames a property type. The user picks the current name from the sorted list
 * of active property types and types the new one. Preselection uses the shared selected property
 * name on RCAbstract, else this instance's last renamed type, each matched as a prefix. The old
 * and new names go to the IxlaRia document as a PropertyTypeRename command, which is registered
 * for undo.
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
    [System.Runtime.InteropServices.Guid("4544EFB5-6970-4AF6-A30B-3EA1489FE1F3")]
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.None)]
    public class RCPropertyTypeRename : RCAbstract
    {
        /// <summary>
        /// Full list name of the type renamed on this instance's last successful run.
        /// </summary>
        private string SelectedPropertyType;

        private static RCPropertyTypeRename instance;
        public static RCPropertyTypeRename Instance => instance;

        public RCPropertyTypeRename() 
        { 
            AFEnglishName = RCNames.AF_PropertyTypeRename.ToString();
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
                // The names are sorted with the default string comparer. An empty list prints a
                // notice and cancels before prompting.
                var currentPropNames = IxlaRia.IxlaRiaDoc.ListActivePropertyTypeNames().OrderBy(n => n).ToList();
                if (!(currentPropNames.Count > 0))
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyTypesNoneInIxlaRia));
                    return Result.Cancel;
                }
                using (GetString gs = new GetString())
                {
                    gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyTypeRename));
                    gs.AcceptNothing(false);
                    var i = 0;
                    // The first match wins. With ["Depth", "Width"] and shared name "W", i is 1.
                    // No match gives -1, which falls back to 0 and is remembered.
                    if (!string.IsNullOrEmpty(RCAbstract.SelectedPropertyName)) i = currentPropNames.FindIndex(x => x.StartsWith(RCAbstract.SelectedPropertyName, StringComparison.CurrentCulture));
                    else if (SelectedPropertyType != null) i = currentPropNames.FindIndex(x => x.StartsWith(SelectedPropertyType, StringComparison.CurrentCulture));
                    if (i < 0)
                    {
                        i = 0;
                        SelectedPropertyType = currentPropNames[i];
                    }
                    // iProp is the option's index in the prompt, compared with OptionIndex() in
                    // the loop.
                    var iProp = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.PropertyType), currentPropNames, i);

                    for (; ; )
                    {
                        // Empty input ends with Cancel, and an option pick updates i. A typed
                        // string ends the loop and becomes the new name; any other result cancels.
                        GetResult get_rc = gs.Get();
                        if (get_rc == GetResult.Nothing) return Result.Cancel;
                        if (get_rc == Rhino.Input.GetResult.Option)
                        {
                            var option = gs.Option();
                            if (gs.OptionIndex() == iProp)
                            {
                                i = option.CurrentListOptionIndex;
                            }
                        }
                        else if (get_rc == Rhino.Input.GetResult.String) break;
                        else return Result.Cancel;
                    }

                    // String1 is the existing name and String2 the typed new name, the reverse of
                    // the order RCPropertyRename uses for its two strings.
                    AFCommandArguments args = new AFCommandArguments
                    {
                        String1 = currentPropNames[i],
                        String2 = gs.StringResult(),
                        EventType = AFCommandTypes.PropertyTypeRename
                    };
                    IxlaRia.IxlaRiaDoc.ExecuteCommand(args);
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyTypeRenameReturn, args.String1, args.String2));
                    RegisterUndoEvent();

                    // Stores the name the type had before renaming, taken from the list.
                    SelectedPropertyType = currentPropNames[i];
                    return Result.Success;
                }
            }
            catch (AFException ex)
            {
                IxlaRiaUtilities.DisplayAFException(ex);
                return Result.Failure;
            }
            catch (ArgumentNullException ex)
            {
                // Besides AFException, this method handles only ArgumentNullException; other
                // argument exceptions are not caught here.
                IxlaRiaUtilities.DisplaySystemException(ex);
                return Result.Failure;
            }
        }
    }
}
