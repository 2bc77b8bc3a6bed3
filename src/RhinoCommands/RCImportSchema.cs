/*
 * Imports a schema file chosen in an open-file dialog into the IxlaRia document. RunCommand shows
 * the dialog without any command-line prompt and cancels if it is dismissed. It then runs an
 * ImportSchema command with InvokeHistory on, reports the path and registers an undo event.
 */
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using System.Runtime.InteropServices;

namespace IxlaRia.RhinoCommands
{
    [Guid("404C2DDA-BE14-44E8-A301-2BB00C929188"), CommandStyle(Style.None)]
    public class RCImportSchema : RCAbstract
    {
        static RCImportSchema instance;
        public static RCImportSchema Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Overwritten by the dialog before every import, so the starting value is never passed on.
        /// </summary>
        private string path = @"C:\";

        public RCImportSchema()
        {
            AFEnglishName = RCNames.AF_ImportSchema.ToString();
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
                OpenFileDialog fileDialog = new OpenFileDialog()
                {
                    Title = IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SelectFile),
                    DefaultExt = ".af",
                    Filter = IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SelectFileAFSchemaFilter),
                    MultiSelect = false
                };

                // Only a confirmed dialog leads to an import; dismissing it cancels with nothing
                // changed.
                if (fileDialog.ShowOpenDialog())
                {
                    path = fileDialog.FileName;
                }
                else
                {
                    return Result.Cancel;
                }

                // InvokeHistory is set true here, while both export commands set it false.
                var arguments = new AFCommandArguments
                {
                    String1 = path,
                    InvokeHistory = true,
                    EventType = AFCommandTypes.ImportSchema
                };
                IxlaRia.IxlaRiaDoc.ExecuteCommand(arguments);

                RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SchemaImportReturn, path));
                // Registered only after ExecuteCommand returns without throwing.
                RegisterUndoEvent();

                return Result.Success;
            }
            catch (AFException ex)
            {
                // Only AFException is caught here, unlike the other commands, so an
                // ArgumentException propagates to Rhino.
                IxlaRiaUtilities.DisplayAFException(ex);
                return Result.Failure;
            }
        }
    }
}
