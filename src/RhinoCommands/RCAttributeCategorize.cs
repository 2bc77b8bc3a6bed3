/*
 * Runs a Rhino command that sends a CategoryCategorizeAttribute command for one String attribute
 * of an IxlaRia data set. The user picks the data set and the attribute from command-line options
 * and sets a CreateNew toggle, then presses Enter or types a category name. Only String-type
 * attributes are listed, and the list is reloaded whenever the data set changes. The fields
 * selectedDataSet and selectedAttribute keep the last choices between runs of the same command
 * object. When no name is typed, the category name is the attribute name followed by "_cat".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using IxlaRia.Lang.Enum;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;

namespace IxlaRia.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("116FF842-7B4B-47B3-A7E0-439EA6D46CB7")]
    [CommandStyle(Style.ScriptRunner)]
    public class RCAttributeCategorize : RCAbstract
    {
        /// <summary>
        /// Set by each constructor call, so Instance returns the most recently built command
        /// object, or null before any is built.
        /// </summary>
        private static RCAttributeCategorize instance;
        public static RCAttributeCategorize Instance { get { return instance; } }
        public RCAttributeCategorize()
            : base()
        {
            AFEnglishName = RCNames.AF_AttributeCategorize.ToString();
            instance = this;
        }

        public override string EnglishName => this.AFEnglishName;

        public override string LocalName => this.AFEnglishName;

        /// <summary>
        /// Both are kept between runs and used as the starting selection the next time the command
        /// runs.
        /// </summary>
        private String selectedDataSet;
        private String selectedAttribute;
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                using (GetString getString = new GetString())
                {
                    // Lets Enter return GetResult.Nothing, which accepts the current selections
                    // without typing a category name.
                    getString.AcceptNothing(true);
                    getString.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeCategorize));

                    List<string> OrderedDataSetNames = IxlaRia.IxlaRiaDoc.ListActiveDataSetNames();
                    // With no data sets the command reports it and cancels before showing any
                    // option.
                    if (OrderedDataSetNames.Count <= 0)
                    {
                        RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
                        return Result.Cancel;
                    }
                    // Get The List Position Int Of The DataSet by Name
                    int selectedDataSetIndex = -1;
                    int selectedAttributeIndex = -1;

                    // If the external name exists, it wins over the remembered one;
                    // if only the external one is empty, the first data set is used.
                    if (!String.IsNullOrEmpty(SelectedDataSetName))
                    {
                        if (!SelectedDataSetName.Equals(this.selectedDataSet))
                        {
                            this.selectedDataSet = SelectedDataSetName;
                        }
                    }
                    else if (string.IsNullOrEmpty(SelectedDataSetName))
                    {
                        this.selectedDataSet = OrderedDataSetNames[0];
                    }
                    
                    // Unlike the add command, the data set is matched here by whole name; an
                    // unlisted name falls back to the first data set below.
                    if (OrderedDataSetNames.Contains(selectedDataSet))
                    {
                        selectedDataSetIndex = OrderedDataSetNames.FindIndex(x => x.Equals(selectedDataSet, StringComparison.CurrentCulture));
                    }
                    
                    if (selectedDataSetIndex < 0)
                    {
                        selectedDataSetIndex = 0;
                        selectedDataSet = OrderedDataSetNames[selectedDataSetIndex];
                    }

                    // Get AddOptionList Index
                    int dsOption = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                        OrderedDataSetNames, selectedDataSetIndex);
                    int listOption = 0;

                    // Only String attributes can be categorized here. With none, the prompt
                    // changes to a message naming the data set, no attribute option is added, and
                    // listOption stays 0.
                    List<string> OrderedAttributeNames = IxlaRia.IxlaRiaDoc.GetDataSet(selectedDataSet).GetAttributeNames(AFAttributeType.String);
                    if (OrderedAttributeNames != null && OrderedAttributeNames.Count > 0)
                    {
                        // The external attribute name is taken only when nothing is remembered; a
                        // remembered name that is not in the list falls back to the first
                        // attribute.
                        if (selectedAttribute == null && !string.IsNullOrEmpty(SelectedAttributeName))
                        {
                            this.selectedAttribute = SelectedAttributeName;
                        }
                        
                        if (OrderedAttributeNames.Contains(selectedAttribute))
                        {
                            selectedAttributeIndex = OrderedAttributeNames.FindIndex(x => x.Equals(selectedAttribute, StringComparison.CurrentCulture));
                        }
                        else
                        {
                            selectedAttributeIndex = 0;
                            selectedAttribute = OrderedAttributeNames[selectedAttributeIndex];
                        }
                        
                        listOption = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Attribute),
                           OrderedAttributeNames, selectedAttributeIndex);
                    }
                    else
                    {
                        getString.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributesNoneInDataSet, new String[]{selectedDataSet}));
                    }
                    

                    // CreateNew starts as Yes; passed by ref so Rhino updates CurrentValue, which
                    // is sent as OptionToggle.
                    OptionToggle createNewToggle = new OptionToggle(true, IxlaRia.GetTranslationString(RC_Lang_CommandOption.No), IxlaRia.GetTranslationString(RC_Lang_CommandOption.Yes));
                    int createNewOptionIndex = getString.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.CreateNew), ref createNewToggle);

                    while (true)
                    {
                        GetResult get = getString.Get();

                        // A cancelled prompt, for example by Escape, ends the command before any
                        // choice is stored.
                        if (getString.CommandResult() == Result.Cancel)
                        {
                            return Result.Cancel;
                        }

                        // Enter commits the current indexes. When the data set has no String
                        // attributes, the command returns Success without sending anything.
                        if (get == GetResult.Nothing)
                        {
                            this.selectedDataSet = OrderedDataSetNames[selectedDataSetIndex];
                            
                            if(OrderedAttributeNames.Count > 0)
                            {
                                this.selectedAttribute = OrderedAttributeNames[selectedAttributeIndex];
                            }
                            else
                            {
                                return Result.Success;
                            }

                            break;
                        }
                        else if (get == GetResult.Option)
                        {
                            CommandLineOption selectedOption = getString.Option();

                            // A data set change clears every option, reloads the String attributes
                            // of the new data set and re-adds the options with fresh indexes.
                            if (getString.OptionIndex() == dsOption)
                            {
                                selectedDataSetIndex = selectedOption.CurrentListOptionIndex;
                                this.selectedDataSet = OrderedDataSetNames[selectedOption.CurrentListOptionIndex];
                                getString.ClearCommandOptions();
                                getString.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeCategorize));
                                dsOption = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                                    OrderedDataSetNames, selectedDataSetIndex);
                                OrderedAttributeNames =  IxlaRia.IxlaRiaDoc.GetDataSet(selectedDataSet).GetAttributeNames(AFAttributeType.String);

                                if(OrderedAttributeNames.Count > 0 )
                                {
                                    // After a data set change an external attribute name takes
                                    // priority; a name not listed falls back to index 0.
                                    if (SelectedAttributeName != null)
                                    {
                                        this.selectedAttribute = SelectedAttributeName;
                                        selectedAttributeIndex = OrderedAttributeNames.IndexOf(selectedAttribute);
                                        if (selectedAttributeIndex < 0)
                                        {
                                            selectedAttributeIndex = 0;
                                        }
                                    }
                                    else
                                    {
                                        // The previous index is kept while it still fits; for
                                        // example, index 3 against a new list of two names resets
                                        // to 0.
                                        if (selectedAttributeIndex < 0 || selectedAttributeIndex >= OrderedAttributeNames.Count)
                                        {
                                            selectedAttributeIndex = 0;
                                        }
                                        this.selectedAttribute = OrderedAttributeNames[selectedAttributeIndex];
                                    }
                                    listOption =
                                    getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Attribute), OrderedAttributeNames, selectedAttributeIndex);
                                }
                                else
                                {
                                    getString.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributesNoneInDataSet, new String[] { selectedDataSet }));
                                    // With no attributes, listOption returns to 0, the value it
                                    // has when no attribute option exists.
                                    listOption = 0;
                                }
                                
                                // The CreateNew toggle is re-added with the same OptionToggle, so
                                // its current value survives the rebuild.
                                createNewOptionIndex = getString.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.CreateNew), ref createNewToggle);
                            }
                            else if (getString.OptionIndex() == listOption)
                            {
                                // Picking an attribute also rebuilds all options so the new
                                // selection is highlighted; AcceptNothing is set again for Enter
                                // to keep working.
                                selectedAttributeIndex = selectedOption.CurrentListOptionIndex;
                                getString.ClearCommandOptions();
                                getString.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeCategorize));
                                getString.AcceptNothing(true);
                                dsOption = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet), OrderedDataSetNames, selectedDataSetIndex);
                                listOption = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Attribute), OrderedAttributeNames, selectedAttributeIndex);
                                createNewOptionIndex = getString.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.CreateNew), ref createNewToggle);
                                this.selectedAttribute = OrderedAttributeNames[selectedAttributeIndex];

                            }
                        }
                        else if (get == GetResult.String)
                        {
                            // A typed string ends the loop and is used below as the category name.
                            break;
                        }
                        else
                        {
                            // Any other result also ends the loop, and the command goes on to send
                            // its arguments.
                            break;
                        }
                    }

                    string categoryName;
                    // Typed text is the category name unless it is empty or equals the attribute
                    // name; otherwise, for example, attribute "Zone" gives category "Zone_cat".
                    if (!String.IsNullOrEmpty(getString.StringResult()) && !getString.StringResult().Equals(this.selectedAttribute))
                    {
                        categoryName = getString.StringResult();
                    }
                    else
                    {
                        categoryName = this.selectedAttribute + "_cat";
                    }
                    
                    // String1 carries the category name and OptionToggle the CreateNew choice.
                    AFCommandArguments args = new AFCommandArguments()
                    {
                        EventType = AFCommandTypes.CategoryCategorizeAttribute,
                        DataSetName = selectedDataSet,
                        AttributeName = selectedAttribute,
                        String1 = categoryName,
                        OptionToggle = createNewToggle.CurrentValue,
                    };

                    // The categorizing happens in the kernel; the message and the undo
                    // registration follow only if this call returns without throwing.
                    IxlaRia.IxlaRiaDoc.ExecuteCommand(args);

                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeCategorizeReturn, new String[]{selectedAttribute, selectedDataSet}));
                    RegisterUndoEvent();

                    return Result.Success;
                }
            }
            catch (AFException afe)
            {
                // Only AFException is caught here; it is shown to the user and the command ends
                // with Failure.
                IxlaRiaUtilities.DisplayAFException(afe);
                return Result.Failure;
            }
        }
    }
}
