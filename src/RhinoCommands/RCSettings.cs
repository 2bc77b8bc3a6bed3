/*
 * Runs the settings command by first copying the document's current settings, then showing the
 * settings dialog modally and reading how it closed. On Ok it runs a Settings command through the
 * document that carries the old and new settings with history enabled. It then prints a translated
 * confirmation and registers an undo event. On any other result it restores the copied settings
 * and returns Cancel. Only AFException and InvalidOperationException are shown to the user and
 * turned into Failure. The constructor stores itself in a static field that Instance reads.
 */
using System;
using System.Collections.Generic;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.UI.Views;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using IxlaRia.Kernel.Types;

namespace IxlaRia.RhinoCommands
    {
    [System.Runtime.InteropServices.Guid("A7490BDB-3DDC-444F-89EB-6CE82B5F1DA3")]
    [CommandStyle(Style.ScriptRunner)]
    public class RCSettings : RCAbstract
        {
        /// <summary>
        /// Set by the constructor, so Instance returns the most recently constructed command, or
        /// null before any has been built.
        /// </summary>
        private static RCSettings instance;
        public static RCSettings Instance
            {
            get { return instance; }
            }

        public RCSettings()
            {
            // EnglishName returns this value, so the command's name is the enum member's name.
            AFEnglishName = RCName.AF_Settings.ToString();
            instance = this;
            }

        public override string EnglishName
            {
            get { return AFEnglishName; }
            }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            {
            try
                {
                //Form
                Dictionary<Setting, AFUserSetting> oldUserSettings = new Dictionary<Setting, AFUserSetting>(IxlaRia.IxlaRiaDoc.GetSettings());
                // The snapshot above is a new dictionary, so it keeps the entries that existed
                // before the dialog even if the document's dictionary changes. Only the dictionary
                // is copied, not the setting objects it holds.
                AFSettingForm settingsForm = new AFSettingForm();
                // ShowModal blocks until the dialog closes, so the Result checked next is the one
                // set at closing. A new form is built on each run rather than taken from
                // AFSettingForm.Instance.
                settingsForm.ShowModal(RhinoEtoApp.MainWindow);
                
                // Any result other than Ok goes to the restore branch, including the enum's
                // default if the dialog never set one.
                if (settingsForm.ViewModel.Result == UI.Types.AFDialogResult.Ok)
                    {
                    //Create command arguments
                    AFCommandArguments commandArguments = new AFCommandArguments
                                                              {
                                                              OldUserSettings = oldUserSettings,
                                                              NewUserSettings = IxlaRia.IxlaRiaDoc.GetSettings(),
                                                              InvokeHistory = true,
                                                              EventType = AFCommandTypes.Settings
                                                              };

                    //Execute command
                    IxlaRia.IxlaRiaDoc.ExecuteCommand(commandArguments);
                    
                    //Command lines
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(Lang.Enum.AF_Lang_Information.NewSettingsApplied));

                    // Reached only after the command has executed and the message is written.
                    RegisterUndoEvent();

                    return Result.Success;
                    }
                else
                    {
                    // Puts back the settings captured before the dialog opened.
                    IxlaRia.IxlaRiaDoc.ResetSettings(oldUserSettings);
                    return Result.Cancel;
                    }
                }
            catch (AFException afException)
                {
                IxlaRiaUtilities.DisplayAFException(afException);
                return Result.Failure;
                }
            catch (InvalidOperationException systemException)
                {
                IxlaRiaUtilities.DisplaySystemException(systemException);
                return Result.Failure;
                }
            }
        }
    }
