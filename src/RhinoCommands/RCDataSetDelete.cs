/*
 * Deletes one active data set chosen at a GetString prompt, with a toggle about the Rhino objects
 * passed along as OptionToggle. RunCommand starts from the remembered SelectedDataSetName and lets
 * the user change the list entry or the toggle, or type a data set name. Every choice is written
 * back to SelectedDataSetName. Enter or a matching typed name ends the prompt. The name and toggle
 * value then go in AFCommandArguments to IxlaRiaDoc.ExecuteCommand, followed by a message and undo
 * registration.
 */
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static IxlaRia.IxlaRia;

namespace IxlaRia.RhinoCommands
{
    /// <summary>
    /// Operational wrapper for Rhino Command: AFDataSetDelete
    /// </summary>
    [Guid("0fb642b0-f5c7-4ae4-8884-dff0f2dd7053"), CommandStyle(Style.None)]
    public class RCDataSetDelete : RCAbstract
    {
        /// <summary>
        /// default static command management
        /// </summary>
        private static RCDataSetDelete instance;

        /// <summary>
        /// Return a static instance of this command
        /// </summary>
        public static RCDataSetDelete Instance => instance;


        /// <summary>
        /// Public Constructor providing English Name, Local Name, and assigning a static instance of this command
        /// </summary>
        public RCDataSetDelete()
        {
            //lower case command arg
            AFEnglishName = RCNames.AF_DataSetDelete.ToString();

            // set static instance
            instance = this;
        }
        /// <summary>
        /// Providing the actual command English Name
        /// </summary>
        public override string EnglishName => AFEnglishName;
        /// <summary>
        /// Providing the actual command Local Name
        /// </summary>
        public override string LocalName => AFEnglishName;

        /// <summary>
        /// The command operational method
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {

                List<string> dataSets = IxlaRiaDoc.ListActiveDataSetNames();
                // With no data sets there is nothing to choose, so the command ends without
                // prompting.
                if (dataSets.Count <= 0)
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
                    return Result.Cancel;
                }


                int chosenIndex = 0;
                int usePos = 0;
                // The remembered name picks the starting entry, and a name no longer listed falls
                // back to index 0. Example: names [A, B] with B remembered give index 1, while C
                // remembered gives 0 and A.
                if (SelectedDataSetName != null)
                {
                    chosenIndex = dataSets.FindIndex(x => x == SelectedDataSetName);
                    if (chosenIndex < 0)
                    {
                        chosenIndex = 0;
                    }
                }

                // Writing the resolved name back keeps SelectedDataSetName valid even if Enter
                // ends the prompt at once.
                SelectedDataSetName = dataSets[chosenIndex];

                using (var delete = new Rhino.Input.Custom.GetString())
                {
                    delete.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetDelete));
                    // Lets Enter confirm the entry chosen so far.
                    delete.AcceptNothing(true);

                    string messDataSet = IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet);

                    int cmdDataSet = delete.AddOptionList(messDataSet, dataSets, chosenIndex);

                    // Defaults to No; passed by ref, so the clicked value is read from
                    // CurrentValue when the arguments are built.
                    OptionToggle deleteObjectsToggle = new OptionToggle(false, IxlaRia.GetTranslationString(RC_Lang_CommandOption.No), IxlaRia.GetTranslationString(RC_Lang_CommandOption.Yes));

                    int deleteObjectsOptionIndex = delete.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DeleteRhinoObjects), ref deleteObjectsToggle);


                    for (; ; )
                    {
                        // Loops until Enter, a matching typed name, or a cancel; option clicks
                        // only update the state and prompt again.
                        GetResult res = delete.Get();

                        // Enter keeps the current list entry as the data set to delete.
                        if (res == GetResult.Nothing)
                        {
                            SelectedDataSetName = dataSets[chosenIndex];
                            break;
                        }
                        else if (res == GetResult.Cancel)
                        {
                            return Result.Cancel;
                        }
                        else if (res == GetResult.Option)
                        {
                            CommandLineOption option = delete.Option();
                            // A list pick moves chosenIndex and stores the new name. The options
                            // are rebuilt so the list shows the new entry and its index is taken
                            // again.
                            if (delete.OptionIndex() == cmdDataSet)
                            {
                                chosenIndex = option.CurrentListOptionIndex;

                                //needed in this place to update the toggle it seems
                                delete.ClearCommandOptions();
                                delete.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetDelete));
                                delete.AcceptNothing(true);
                                cmdDataSet = delete.AddOptionList(messDataSet, dataSets, chosenIndex);
                                deleteObjectsOptionIndex = delete.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DeleteRhinoObjects), ref deleteObjectsToggle);


                                SelectedDataSetName = dataSets[chosenIndex];

                            }
                            // A toggle click also rebuilds the options, keeping chosenIndex as the
                            // list's current entry and reusing the same toggle object so its value
                            // is kept.
                            if (delete.OptionIndex() == deleteObjectsOptionIndex)
                            {
                                usePos = option.CurrentListOptionIndex;

                                //needed in this place to update the toggle it seems
                                delete.ClearCommandOptions();
                                delete.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetDelete));
                                delete.AcceptNothing(true);
                                cmdDataSet = delete.AddOptionList(messDataSet, dataSets, chosenIndex);
                                delete.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DeleteRhinoObjects), ref deleteObjectsToggle);
                            }
                        }
                        else if (res == GetResult.String)
                        {
                            // Typed text is trimmed and must equal a listed name exactly, case
                            // included. A match selects it and ends the prompt, and any other text
                            // prompts again. Example: " B " with names [A, B] selects B.
                            int si = dataSets.IndexOf(delete.StringResult().Trim());
                            if (si >= 0)
                            {
                                chosenIndex = si;
                                SelectedDataSetName = dataSets[si];
                                break;
                            }
                        }
                        else
                        {
                            // Any other result cancels without deleting anything.
                            return Result.Cancel;
                        }
                    }



                    // OptionToggle is false unless the user switched the toggle to Yes.
                    AFCommandArguments e = new AFCommandArguments()
                    {
                        EventType = AFCommandTypes.DataSetDelete,
                        DataSetName = SelectedDataSetName,
                        OptionToggle = deleteObjectsToggle.CurrentValue
                    };

                    // An AFException here skips the message and undo registration and returns
                    // Result.Failure.
                    IxlaRiaDoc.ExecuteCommand(e);

                    // The message names the data set taken from the arguments actually sent.
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetDeleteReturn, e.DataSetName));

                    RegisterUndoEvent();
                    return Result.Success;
                }
            }
            catch (AFException ex)
            {
                IxlaRiaUtilities.DisplayAFException(ex);
                return Result.Failure;

            }
            catch (ArgumentNullException exception)
            {
                IxlaRiaUtilities.DisplaySystemException(exception);
                return Result.Failure;
            }
        }
    }
}
