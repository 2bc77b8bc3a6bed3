using System;
using System.Linq;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using IxlaRia.UI.Panels;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace IxlaRia.RhinoCommands
{
    /// <summary>
    /// The Guid is the command's identity inside Rhino. Changing it makes Rhino treat this as a
    /// different command.
    /// </summary>
    [System.Runtime.InteropServices.Guid("A3AED01C-FDE9-4B8A-9B6F-169DE80FAE59"), CommandStyle(Style.None)]
    public class RCCategories : RCAbstract
    {
        /// <summary>
        /// Rhino constructs each command once when the plug-in loads, and the constructor stores
        /// that object here. The property therefore returns null until Rhino has created the
        /// command.
        /// </summary>
        static RCCategories instance;
        public static RCCategories Instance => instance;

        public RCCategories()
        {
            AFEnglishName = RCNames.AF_Categories.ToString();
            instance = this;
        }

        //---- English Command Name
        public override string EnglishName => AFEnglishName;

        /// <summary>
        /// The local name is the same as the English name, so the command has one name in every
        /// locale. This matches the "_-" form used by the RCCalling scripts.
        /// </summary>
        public override string LocalName => AFEnglishName;

        /// <summary>
        /// Command: Open the Categories Panel.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            //---- Command Code ----//
            Panels.OpenPanel(AFCPanel.PanelId, true);
            return Result.Success;
            //---- END ----//
        }
    }

    /// <summary>
    /// The Guid identifies the command to Rhino and must stay stable.
    /// </summary>
    [System.Runtime.InteropServices.Guid("BBEB6748-906D-4EFE-ADD8-0304A7550584"),
     CommandStyle(Style.None)]
    public class RCCategoriesExport : RCAbstract
    {
        static RCCategoriesExport instance;
        public static RCCategoriesExport Instance => instance;

        /// <summary>
        /// The export path (set by Browse) is the same value passed to the kernel and printed to
        /// the user.
        /// </summary>
        string path = "C:\\";

        public RCCategoriesExport()
        {
            AFEnglishName = RCNames.AF_CategoriesExport.ToString();
            instance = this;
        }

        //---- English Command Name
        public override string EnglishName => AFEnglishName;

        public override string LocalName => AFEnglishName;

        /// <summary>
        /// Command: Categories Export.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            //---- Command Code ----//
            try
            {
                // Names are sorted so they come out in a stable order. If no category is active,
                // the command cancels before it prompts or executes anything.
                var categoryNames = IxlaRia.IxlaRiaDoc.ListActiveCategoryNames()
                    .OrderBy(n => n).ToList();
                if (categoryNames.Count <= 0)
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia));
                    return Result.Cancel;
                }

                bool gridData = false;
                using var gs = new Rhino.Input.Custom.GetString();
                gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.CategoryExport));
                // Accepting an empty entry lets the user press Enter to go ahead with the export.
                gs.AcceptNothing(true);
                var browseOptionIndex = gs.AddOption(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Browse));
                // Choosing an option re-prompts only while gridData is false. Cancel ends the
                // command; any other result from Get ends the loop and the export continues, to
                // a typed path if one was entered.
                while (true)
                {
                    var result = gs.Get();

                    if (result == Rhino.Input.GetResult.Cancel)
                        return Result.Cancel;

                    if (result == Rhino.Input.GetResult.String)
                        path = gs.StringResult().Trim();

                    if (result == Rhino.Input.GetResult.Option)
                    {
                        var option = gs.Option();
                        var optionIndex = gs.OptionIndex();

                        if (optionIndex == browseOptionIndex)
                        {
                            var fileDialog = new SaveFileDialog()
                            {
                                Title = IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SelectFile),
                                DefaultExt = ".afc",
                                Filter = IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.CategoryFileFilter)
                            };
                            if (!fileDialog.ShowSaveDialog()) return Result.Cancel;
                            path = fileDialog.FileName;
                        }

                        if (!gridData) continue;
                    }

                    break;
                }

                // InvokeHistory is false here, while the import command sets it to true.
                AFCommandArguments args = new()
                {
                    String1 = path,
                    InvokeHistory = false,
                    EventType = AFCommandTypes.CategoriesExport,
                };
                IxlaRia.IxlaRiaDoc.ExecuteCommand(args);
                RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.CategoryExportReturn, path));
                return Result.Success;
            }
            catch (AFException e)
            {
                IxlaRiaUtilities.DisplayAFException(e);
                return Result.Failure;
            }

            //---- END ----//
        }
    }
}
