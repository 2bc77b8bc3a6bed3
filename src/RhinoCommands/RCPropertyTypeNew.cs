/*
 * Rhino command that creates a property type from a typed name and a base type picked from the
 * AFPropertyBaseType enum. The base-type list is preselected from this instance's last successful
 * choice. The typed name and the parsed enum value are sent to the IxlaRia document as a
 * PropertyTypeNew command, which is then registered for undo.
 */
using System;
using System.Linq;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace IxlaRia.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("2BF25C32-27B9-4F2F-B4DD-9E00C505BFF0")]
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.None)]
    public class RCPropertyTypeNew : RCAbstract
    {
        /// <summary>
        /// Enum name of the base type used on this instance's last successful run. It is matched as
        /// a prefix to preselect the list.
        /// </summary>
        private string SelectedPropertyType;

        private static RCPropertyTypeNew instance;
        public static RCPropertyTypeNew Instance => instance;

        public RCPropertyTypeNew() 
        { 
            AFEnglishName = RCNames.AF_PropertyTypeNew.ToString(); 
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
                using (GetString gs = new GetString())
                {
                    gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyTypeNew));
                    gs.AcceptNothing(false);
                    
                    // Enum.GetNames orders the names by their underlying values, so list positions
                    // follow the enum, not the alphabet.
                    var names = Enum.GetNames(typeof(AFPropertyBaseType)).ToList();
                    var i = 0;
                    if (!string.IsNullOrEmpty(SelectedPropertyType)) i = names.FindIndex(x => x.StartsWith(SelectedPropertyType, StringComparison.CurrentCulture));
                    // A stored name that matches no enum name gives -1 and falls back to the first
                    // entry, which is then remembered.
                    if (i < 0)
                    {
                        i = 0;
                        SelectedPropertyType = names[i];
                    }
                    // iBase is the option's index in the prompt, compared with OptionIndex() to
                    // recognise a base-type pick.
                    var iBase = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.BaseType), names, i);

                    for (; ; )
                    {
                        // Cancel aborts, and an option pick updates i. Any other result, including
                        // a typed string, ends the loop.
                        GetResult get_rc = gs.Get();
                        if (get_rc == GetResult.Cancel) return Result.Cancel;
                        if (get_rc == Rhino.Input.GetResult.Option)
                        {
                            var option = gs.Option();
                            if (gs.OptionIndex() == iBase)
                            {
                                i = option.CurrentListOptionIndex;
                            }
                        }
                        else break;
                    }

                    // String1 is the typed new name. The base type is recovered by parsing the
                    // chosen enum name back into AFPropertyBaseType.
                    AFCommandArguments args = new AFCommandArguments
                    {
                        String1 = gs.StringResult(),
                        BasePropertyType = (AFPropertyBaseType)Enum.Parse(typeof(AFPropertyBaseType), names[i]),
                        EventType = AFCommandTypes.PropertyTypeNew
                    };
                    IxlaRia.IxlaRiaDoc.ExecuteCommand(args);
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyTypeNewReturn, args.String1, names[i]));
                    RegisterUndoEvent();

                    // Stored only after success, so a failed creation keeps the previous
                    // preselection.
                    SelectedPropertyType = names[i];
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
