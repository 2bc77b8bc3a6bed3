/*
 * Opens the colour dialog for one dataset and sends the new colour as a DataSetChangeColor
 * command, then registers an undo event. The dataset is SelectedDataSetName when it is among the
 * active names, otherwise the first active dataset. The resolved name is stored back in
 * SelectedDataSetName. There is no command-line prompt, so the dataset cannot be switched inside
 * this command.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.UI;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;

namespace IxlaRia.RhinoCommands
{
    using static IxlaRia;

    [Guid("B58D28E6-D9BF-4C0A-AF07-779CB23E4A58"), CommandStyle(Style.None)]
    public class RCDataSetChangeColor : RCAbstract
    {
        public static RCDataSetChangeColor Instance { get; private set; }

        public RCDataSetChangeColor()
        {
            AFEnglishName = RCNames.AF_DataSetChangeColor.ToString();
            Instance = this;
        }

        public override string EnglishName => AFEnglishName;

        public override string LocalName => AFEnglishName;

        internal static bool IsUIUpdate { get; set; } = false;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                // Assemble a list of dataset names
                List<string> dataSetNameList = IxlaRiaDoc.ListActiveDataSetNames();
                // Return failure if no datasets exist
                if (dataSetNameList.Count <= 0)
                {
                    // With no active datasets the command cancels before the dialog opens.
                    RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
                    return Result.Cancel;
                }

                int index = 0;
                if (SelectedDataSetName != null)
                {
                    // Example: for names ["A","B"] and a stored name "B", index is 1; an unknown
                    // name gives -1, which is reset to 0.
                    index = dataSetNameList.FindIndex(x => x == SelectedDataSetName);
                    if (index < 0) { index = 0; }
                }
                SelectedDataSetName = dataSetNameList[index];

                var dataSetAF = IxlaRiaDoc.GetDataSet(SelectedDataSetName);
                // The stored AFColour is cast to System.Drawing.Color to seed the dialog.
                Color newColour = (Color)dataSetAF.Settings.Colour;

                // The dialog writes the chosen colour into newColour through ref. A false result
                // means the user dismissed the dialog, and nothing is sent.
                if (Dialogs.ShowColorDialog(ref newColour))
                {
                    // Set args for event

                    AFCommandArguments arg = new()
                    {
                        DataSetName = dataSetAF.Name,
                        OldColour = dataSetAF.Settings.Colour,
                        Colour = (AFColour)newColour,
                        EventType = AFCommandTypes.DataSetChangeColor
                    };

                    IxlaRiaDoc.ExecuteCommand(arg);

                    RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetChangeColourReturn, dataSetAF.Name));

                    RegisterUndoEvent();

                    return Result.Success;
                }
                else
                {
                    return Result.Cancel;
                }
            }
            catch (AFException afExc)
            {
                IxlaRiaUtilities.DisplayAFException(afExc);
                return Result.Failure;
            }
            catch (ArgumentNullException argExc)
            {
                // Only AFException and ArgumentNullException are turned into a Failure result
                // here.
                IxlaRiaUtilities.DisplaySystemException(argExc);
                return Result.Failure;
            }
        }
    }
}
