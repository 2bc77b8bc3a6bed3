/*
 * Adds picked objects to one active dataset, chosen on the command line, and then runs the
 * addition as a dataset transaction. The starting dataset is SelectedDataSetName when it is in the
 * active list, otherwise the first name. The choice is kept only in the private
 * selectedDataSetName field and is never written back to SelectedDataSetName. A GetObject loop
 * lets the user switch dataset and accepts objects that were already selected, prompting once more
 * after a preselection. Picked objects that pass the dataset's object filter become keys of the
 * map sent in the event, and an undo event is registered afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Events;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Lang.Enum;

namespace IxlaRia.RhinoCommands
{
    using static IxlaRia;

    [Guid("cdeb3d52-71df-425c-9735-73b74cf169f2"), CommandStyle(Style.None)]
    public class RCDataSetAddTo : RCAbstract
    {
        /// <summary>
        /// Holds the most recently constructed instance of this command.
        /// </summary>
        public static RCDataSetAddTo Instance { get; private set; }

        public RCDataSetAddTo()
        {
            // EnglishName and LocalName both return this string, so the command name is the same
            // in every locale.
            AFEnglishName = RCNames.AF_DataSetAddTo.ToString();
            Instance = this;
        }

        public override string EnglishName => AFEnglishName;

        public override string LocalName => AFEnglishName;

        /// <summary>
        /// The dataset chosen during the current run; it is read when the filter is looked up and
        /// when the event is built.
        /// </summary>
        private string selectedDataSetName;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                // An empty list ends the command with Cancel before any prompt appears.
                List<string> dataSetNamesAF = IxlaRiaDoc.ListActiveDataSetNames();

                // Return failure if no datasets exist
                if (dataSetNamesAF.Count <= 0)
                {
                    RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
                    return Result.Cancel;
                }

                // Declare the dataSet index 
                int index = 0;
                if ((SelectedDataSetName != null) && (!String.IsNullOrEmpty(SelectedDataSetName)))
                {
                    // Example: with active names ["A","B"], a stored name "B" gives index 1; a
                    // stored name "C" gives -1, so the else branch falls back to index 0, "A".
                    index = dataSetNamesAF.IndexOf(SelectedDataSetName);
                    if (index > -1)
                    {
                        selectedDataSetName = SelectedDataSetName;
                    }
                    else        // Can't find, therefore default
                    {
                        index = 0;
                        selectedDataSetName = dataSetNamesAF[index];
                    }
                }
                else
                {
                    selectedDataSetName = dataSetNamesAF[index];
                }

                // Declare dataSet options
                using GetObject getObj = new();
                getObj.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetAddTo));
                // The returned option index is compared with OptionIndex() later to recognise a
                // click on this list.
                int dataSetOption = getObj.AddOptionList(GetTranslationString(RC_Lang_CommandOption.DataSet), dataSetNamesAF, index);

                // Allow preselections
                getObj.GroupSelect = true;
                // These settings keep preselected objects selected across repeated prompts, and
                // they add post-picked objects to the existing selection instead of replacing it.
                getObj.SubObjectSelect = false;
                getObj.EnableClearObjectsOnEntry(false);
                getObj.EnableUnselectObjectsOnExit(false);
                getObj.DeselectAllBeforePostSelect = false;

                bool preSelected = false;

                while (true)
                {
                    // Select objects to use
                    GetResult getGetRes = getObj.GetMultiple(1, 0);

                    if (getGetRes == GetResult.Option)
                    {
                        CommandLineOption option = getObj.Option();

                        // Set dataset
                        if (getObj.OptionIndex() == dataSetOption)
                        {
                            // The position the user picked in the dataset list.
                            index = option.CurrentListOptionIndex;

                            // Clear all
                            getObj.ClearCommandOptions();
                            // Set command prompts
                            getObj.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.DataSetAddTo));
                            // Clear keyboard and mouse enter
                            getObj.AcceptNothing(true);

                            // Add new dataSets
                            dataSetOption = getObj.AddOptionList(GetTranslationString(RC_Lang_CommandOption.DataSet), dataSetNamesAF, index);

                            // Check for wrong index
                            if (index > dataSetNamesAF.Count || index < 0)
                            {
                                // An out-of-range index falls back to the first dataset.
                                index = 0;
                            }

                            selectedDataSetName = dataSetNamesAF[index];

                            // Allow Preselections again
                            getObj.GroupSelect = true;
                            getObj.SubObjectSelect = false;
                            getObj.EnableClearObjectsOnEntry(false);
                            getObj.EnableUnselectObjectsOnExit(false);
                            getObj.DeselectAllBeforePostSelect = false;
                        }
                    }
                    // Check if objects were preselected
                    else if (getGetRes == GetResult.Object)
                    {
                        // After a preselection, preselect is turned off and the loop prompts again
                        // so the dataset can still be changed. Objects already gathered are kept
                        // because clearing on entry is disabled.
                        if (getObj.ObjectsWerePreselected)
                        {
                            preSelected = true;
                            getObj.EnablePreSelect(false, true);
                        }
                        else { break; }
                    }
                    // Return if anything other than an option or objects was selected
                    else { return Result.Cancel; }
                }

                // Declare record to use within event argument
                Dictionary<ModelComponent, AFRecord> recordPair = new Dictionary<ModelComponent, AFRecord>();
                // The dataset's ObjectFilter decides which objects qualify; ObjectType.None lets
                // every type through.
                var filterType = IxlaRiaDoc.GetDataSet(selectedDataSetName).Settings.ObjectFilter;

                // pass objects to eeffectively add to dataset
                if (preSelected)    // were preselected
                {
                    // Preselected objects are left selected.
                    for (int i = 0; i < getObj.ObjectCount; i++)
                    {
                        var rhObj = getObj.Object(i).Object();
                        if (rhObj.ObjectType == filterType || filterType == ObjectType.None)
                        {
                            // Values start as null. A repeated object would make Add throw
                            // ArgumentException, which the catch below reports as Failure.
                            recordPair.Add(rhObj, null);
                        }
                    }
                }
                else                // were selected, so must rebuild selection
                {
                    for (int i = 0; i < getObj.ObjectCount; i++)
                    {
                        var rhObj = getObj.Object(i).Object();
                        if (rhObj.ObjectType == filterType || filterType == ObjectType.None)
                        {
                            recordPair.Add(rhObj, null);
                            // Post-picked objects are deselected once they have been recorded.
                            rhObj.Select(false);
                        }
                    }
                }

                // Redraws so the change in selection is visible; this is skipped when doc is null.
                doc?.Views.Redraw();

                AFTransactionEventArgs e = new AFTransactionEventArgs()
                {
                    RecordPairs = recordPair,
                    DataSetName = selectedDataSetName,
                    EventType = AFDataEventType.TransactionDataSetAddTo
                };

                IxlaRiaDoc.ExecuteTransaction(e);

                // The count is read from e.RecordPairs after the transaction and formatted with
                // CI.
                RhinoApp.WriteLine(GetTranslationString(
                    RC_Lang_CommandPrompt.DataSetAddToReturn,
                    e.RecordPairs.Count.ToString(CI), selectedDataSetName));

                RegisterUndoEvent();

                return Result.Success;
            }
            catch (AFException afExc)
            {
                // Any of the three caught exception types ends the command with Failure after the
                // error is shown.
                IxlaRiaUtilities.DisplayAFException(afExc);
                return Result.Failure;
            }
            catch (ArgumentException argExc)
            {
                IxlaRiaUtilities.DisplaySystemException(argExc);
                return Result.Failure;
            }
            catch (OverflowException overExc)
            {
                IxlaRiaUtilities.DisplaySystemException(overExc);
                return Result.Failure;
            }
        }
    }
}
