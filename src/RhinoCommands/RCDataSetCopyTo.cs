/*
 * Hands picked Rhino objects to a chosen data set as one copy-to transaction, with an IsCopy flag
 * the user can toggle. RunCommand reads the active data set names and needs at least two of them.
 * It then sets the starting entry from the remembered SelectedDataSetName and runs a GetObject
 * loop in which the data set list and the toggle can be changed before objects are picked. Picked
 * objects whose type passes the target data set's object filter become keys of a record-pair map
 * with null records. That map goes, with the copy flag and data set name, into
 * AFTransactionEventArgs for IxlaRiaDoc.ExecuteTransaction, and an undo event is registered after
 * it succeeds.
 */
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using static IxlaRia.IxlaRia;

namespace IxlaRia.RhinoCommands
{
    /// <summary>
    /// Operational wrapper for Rhino Command: AFDataSetCopyTo
    /// </summary>
    [System.Runtime.InteropServices.Guid("379A615D-C50D-446C-9E79-90F7A96AEC01"), CommandStyle(Style.None)]
    public class RCDataSetCopyTo : RCAbstract
    {
        /// <summary>
        /// Name of the target data set for the current run. It is set before the prompt, follows
        /// every pick in the data set list, and is then used for the object filter, the event args
        /// and the result message.
        /// </summary>
        private string selectedDataSetName;
        /// <summary>
        /// default static command management
        /// </summary>
        private static RCDataSetCopyTo instance;

        /// <summary>
        /// Return a static instance of this command
        /// </summary>
        public static RCDataSetCopyTo Instance => instance;

        /// <summary>
        /// Public Constructor providing English Name, Local Name, and assigning a static instance of this command
        /// </summary>
        public RCDataSetCopyTo()
        {
            //lower case command arg
            AFEnglishName = RCNames.AF_DataSetCopyTo.ToString();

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
                List<Rhino.DocObjects.RhinoObject> rhinoObjects = new List<Rhino.DocObjects.RhinoObject>();
                // Active data set names, in the order shown in the option list, so a list option
                // index points straight into this list.
                List<string> dataSets = IxlaRiaDoc.ListActiveDataSetNames();
                // Fewer than two data sets end the command with Result.Cancel before any prompt is
                // shown; zero and one each print their own message.
                switch (dataSets.Count)
                {
                    case 0:
                        RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
                        return Result.Cancel;

                    case 1:
                        RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetOnlyOneInIxlaRia));
                        return Result.Cancel;

                    default:
                        int selectedDataSetIndex = 0;
                        // The remembered name chooses the first list entry; when it is null, empty
                        // or no longer listed, entry 0 is used. Example: names [A, B, C] with B
                        // remembered give index 1, while D remembered gives index 0 and target A.
                        if (SelectedDataSetName != null && !string.IsNullOrEmpty(SelectedDataSetName))
                        {
                            // Matches by equality, so only a data set with exactly the remembered
                            // name is selected.
                            selectedDataSetIndex = dataSets.FindIndex(x => x.Equals(SelectedDataSetName, StringComparison.CurrentCulture));
                            if (selectedDataSetIndex > -1)
                            {
                                this.selectedDataSetName = SelectedDataSetName;
                            }
                            else
                            {
                                selectedDataSetIndex = 0;
                                this.selectedDataSetName = dataSets[selectedDataSetIndex];
                            }
                        }
                        else
                        {
                            this.selectedDataSetName = dataSets[selectedDataSetIndex];
                        }
                        //
                        using (GetObject getObject = new GetObject())
                        {
                            getObject.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetCopyTo));

                            // The list option starts at selectedDataSetIndex; the returned index
                            // is compared with OptionIndex() to tell which option was clicked.
                            int dataSetOptionIndex = getObject.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet), dataSets, selectedDataSetIndex);

                            // The toggle starts true and is passed by ref, so the value the user
                            // clicks is read from CurrentValue when the event args are built.
                            OptionToggle copyToggle = new OptionToggle(true, IxlaRia.GetTranslationString(RC_Lang_CommandOption.False), IxlaRia.GetTranslationString(RC_Lang_CommandOption.True));
                            int copyOptionIndex = getObject.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.IsCopy), ref copyToggle);

                            // Whole groups are picked and sub-objects are not. The selection is
                            // neither cleared on entry nor unselected on exit, so preselected
                            // objects survive the repeated GetMultiple calls.
                            getObject.GroupSelect = true;
                            getObject.SubObjectSelect = false;
                            getObject.EnableClearObjectsOnEntry(false);
                            getObject.EnableUnselectObjectsOnExit(false);
                            getObject.DeselectAllBeforePostSelect = false;

                            bool preselected = false;
                            for (; ; )
                            {
                                // Asks for at least one object; a maximum of 0 puts no upper limit
                                // on the count.
                                GetResult res = getObject.GetMultiple(1, 0);

                                // Clicking an option returns Option without objects, so the loop
                                // keeps prompting until objects are picked or the prompt is
                                // cancelled.
                                if (res == GetResult.Option)
                                {
                                    CommandLineOption option = getObject.Option();
                                    if (getObject.OptionIndex() == dataSetOptionIndex)
                                    {
                                        selectedDataSetIndex = option.CurrentListOptionIndex;


                                        // The options are cleared and rebuilt after a data set
                                        // pick so the list shows the new current index; this
                                        // resets the option indices, so dataSetOptionIndex and
                                        // copyOptionIndex are reassigned below.
                                        getObject.ClearCommandOptions();//needed in this place to update the toggle it seems
                                        getObject.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetCopyTo));
                                        // After this rebuild Enter is accepted too; a Nothing
                                        // result falls to the final else and cancels.
                                        getObject.AcceptNothing(true);
                                        dataSetOptionIndex = getObject.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet), dataSets, selectedDataSetIndex);
                                        copyOptionIndex = getObject.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.IsCopy), ref copyToggle);

                                        if (selectedDataSetIndex > dataSets.Count || selectedDataSetIndex < 0)
                                        {
                                            selectedDataSetIndex = 0;
                                        }


                                        // The field follows the list pick, so the object filter
                                        // and the event use the newly chosen data set.
                                        selectedDataSetName = dataSets[selectedDataSetIndex];

                                        // The selection settings from before the loop are applied
                                        // again after the options were cleared.
                                        getObject.GroupSelect = true;
                                        getObject.SubObjectSelect = false;
                                        getObject.EnableClearObjectsOnEntry(false);
                                        getObject.EnableUnselectObjectsOnExit(false);
                                        getObject.DeselectAllBeforePostSelect = false;
                                    }
                                    else if (getObject.OptionIndex() == copyOptionIndex)
                                    {
                                    }
                                }
                                else if (res == GetResult.Cancel)
                                {
                                    return Result.Cancel;
                                }
                                else if (res == GetResult.Object)
                                {
                                    // Preselected objects come back on the first call.
                                    // Pre-selection is then turned off and the loop prompts again
                                    // so options can still be changed, and the flag records where
                                    // the objects came from. An interactive pick ends the loop.
                                    if (getObject.ObjectsWerePreselected)
                                    {
                                        preselected = true;
                                        getObject.EnablePreSelect(false, true);
                                        continue;
                                    }
                                    else
                                    {
                                        break;
                                    }

                                }
                                else
                                {
                                    // Any other result cancels the command.
                                    return Result.Cancel;
                                }
                            }


                            // Keys are the picked objects and values stay null here.
                            // Dictionary.Add throws ArgumentException on a repeated key, and the
                            // ArgumentException handler turns that into Result.Failure.
                            Dictionary<Rhino.DocObjects.ModelComponent, Kernel.Types.Records.AFRecord> mcDataPairs = new Dictionary<Rhino.DocObjects.ModelComponent, Kernel.Types.Records.AFRecord>();

                            // Filter of the target data set: ObjectType.None accepts every object,
                            // and any other value accepts only objects of exactly that type.
                            // Example: with a Curve filter a picked Brep is skipped, so it is
                            // neither passed on nor counted in the message.
                            Rhino.DocObjects.ObjectType objectFilter = IxlaRiaDoc.GetDataSet(selectedDataSetName).Settings.ObjectFilter;

                            // Both branches apply the same filter; only the interactive branch
                            // unselects the accepted objects, so a preselection is left as the
                            // user made it.
                            if (preselected) //true preselected objects exist
                            {

                                for (int i = 0; i < getObject.ObjectCount; i++)
                                {
                                    Rhino.DocObjects.RhinoObject rhinoObj = getObject.Object(i).Object();

                                    if (rhinoObj.ObjectType == objectFilter || objectFilter == Rhino.DocObjects.ObjectType.None)
                                    {
                                        mcDataPairs.Add(rhinoObj, null);
                                    }
                                }
                            }
                            else//no preselected objects
                            {
                                for (int i = 0; i < getObject.ObjectCount; i++)
                                {
                                    Rhino.DocObjects.RhinoObject rhinoObj = getObject.Object(i).Object();

                                    if (rhinoObj.ObjectType == objectFilter || objectFilter == Rhino.DocObjects.ObjectType.None)
                                    {
                                        mcDataPairs.Add(rhinoObj, null);
                                        rhinoObj.Select(false);
                                    }
                                }
                            }
                            // Redraws so the changed selection shows; the null-conditional skips
                            // this when no document is passed.
                            doc?.Views.Redraw();


                            // Built after filtering, so RecordPairs holds just the accepted
                            // objects.
                            AFTransactionEventArgs e = new AFTransactionEventArgs()
                            {
                                IsCopy = copyToggle.CurrentValue,
                                RecordPairs = mcDataPairs,
                                DataSetName = selectedDataSetName,
                                EventType = AFDataEventType.TransactionDataSetCopyTo
                            };

                            // An AFException thrown here skips the message and the undo
                            // registration and ends in Result.Failure.
                            IxlaRiaDoc.ExecuteTransaction(e);
                            // The reported count is the number of objects that passed the filter,
                            // not the number picked.
                            RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetAddToReturn, mcDataPairs.Count.ToString(IxlaRia.CI), selectedDataSetName));

                            // Reached only after the transaction returned without throwing.
                            RegisterUndoEvent();
                            return Result.Success;
                        }
                }
            }
            catch (AFException aFException)
            {
                IxlaRiaUtilities.DisplayAFException(aFException);
                return Result.Failure;
            }
            catch (ArgumentException exception)
            {
                IxlaRiaUtilities.DisplaySystemException(exception);
                return Result.Failure;
            }
            catch (OverflowException exception)
            {
                IxlaRiaUtilities.DisplaySystemException(exception);
                return Result.Failure;
            }
        }
    }
}
