/*
 * Implements the Rhino command named by AF_CategoriesImport: it asks the user for one category
 * file, passes that path to the kernel as a CategoriesImport command with history on, prints a
 * confirmation with the path and registers an undo event.
 */
using System;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace IxlaRia.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("2CE5F56A-49DA-4619-9DC7-AC1B0AF14D3B"),
     CommandStyle(Style.None)]
    public class RCCategoriesImport : RCAbstract
    {
        /// <summary>
        /// Set by the constructor, so it holds the most recently constructed instance and is null
        /// before any is built.
        /// </summary>
        static RCCategoriesImport instance;
        public static RCCategoriesImport Instance => instance;

        /// <summary>
        /// The chosen file is both the import source passed to the kernel and the path echoed in
        /// the confirmation message.
        /// </summary>
        string path = "C:\\";

        public RCCategoriesImport()
        {
            AFEnglishName = RCNames.AF_CategoriesImport.ToString();
            instance = this;
        }

        //---- English Command Name
        public override string EnglishName => AFEnglishName;

        public override string LocalName => AFEnglishName;

        /// <summary>
        /// Command: Categories Import.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            //---- Command Code ----//
            try
            {
                var fileDialog = new OpenFileDialog()
                {
                    Title = IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.SelectFile),
                    DefaultExt = ".afc",
                    Filter = IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.CategoryFileFilter),
                    MultiSelect = false
                };
                // Cancelling the dialog returns Cancel before the kernel is called, leaving path
                // unchanged.
                if (!fileDialog.ShowOpenDialog()) return Result.Cancel;
                path = fileDialog.FileName;

                // InvokeHistory is true, while the export sets it to false.
                AFCommandArguments args = new()
                {
                    String1 = path,
                    InvokeHistory = true,
                    EventType = AFCommandTypes.CategoriesImport,
                };
                // An AFException from the kernel skips the message and undo registration and is
                // shown by the catch below, which returns Failure.
                IxlaRia.IxlaRiaDoc.ExecuteCommand(args);
                RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.CategoryImportReturn,
                    path));
                // Reached only after ExecuteCommand and the message succeed, so a failed import
                // registers no undo event.
                RegisterUndoEvent();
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
