/*
 * Deletes one attribute from a data set chosen at the command line. RunCommand picks the starting
 * data set from the remembered field, the shared SelectedDataSetName, or the first active data
 * set. It picks the starting attribute from the shared SelectedAttributeName when that data set
 * contains it, and otherwise takes the data set's first attribute. A GetString loop lets the user
 * switch data set, which reloads its attribute list, pick an attribute, or type an attribute name,
 * and Enter or a non-option result ends the loop. The deletion then goes to
 * IxlaRiaDoc.ExecuteCommand, is echoed, and is registered for undo.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Collections.Generic;
using IxlaRia.Lang.Enum;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;

namespace IxlaRia.RhinoCommands
{
    [CommandStyle(Style.None)]
    [System.Runtime.InteropServices.Guid("de53cc1e-4d5f-420c-a53b-c3bf2f334440")]
    public class RCAttributeRemove : RCAbstract
    {
        /// <summary>
        /// Unlike the local indices, the chosen data set persists between runs of this command
        /// object and is reused on runs where Status is false.
        /// </summary>
        private string selectedDataSet;
        private string selectedAttribute;
        /// <summary>
        /// Set by the constructor, so Instance returns the most recently constructed command
        /// object.
        /// </summary>
        private static RCAttributeRemove instance;
        public static RCAbstract Instance => instance;
        public RCAttributeRemove()
        {
            AFEnglishName = RCNames.AF_AttributeRemove.ToString();
            instance = this;
        }
        public override string EnglishName => AFEnglishName;
        public override string LocalName => AFEnglishName;

        protected override Result RunCommand(
          RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            try
            {
                using (GetString goGetCommand = new GetString())
                {
                    goGetCommand.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeDelete));
                    goGetCommand.AcceptNothing(true);
                    List<string> _dataSetNames = IxlaRia.IxlaRiaDoc.ListActiveDataSetNames();
                    // This check comes before any indexing into the list, all of which assumes at
                    // least one entry.
                    if (_dataSetNames.Count <= 0)
                    {
                        RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
                        return Result.Cancel;
                    }
                    int indexDS = 0;
                    int indexAtt = 0;
                    // Status flips each time the shared selection is taken over, so it is not read
                    // again on every run while Status is false. With none chosen yet, the first
                    // data set is used.
                    if (selectedDataSet == null || Status)
                    {
                        selectedDataSet = SelectedDataSetName ?? _dataSetNames[0];
                        Status = !Status;
                    }
                    // An exact match; when the remembered name no longer exists, the first data
                    // set is used instead.
                    indexDS = _dataSetNames.IndexOf(selectedDataSet);
                    if (indexDS < 0)
                    {
                        indexDS = 0;
                        selectedDataSet = _dataSetNames[indexDS];
                    }
                    int indexDataSetSelect = 0;
                    int indexAttSelect = 0;
                    // The returned option index is stored and compared in the loop, so the
                    // branches below do not depend on fixed option positions.
                    indexDataSetSelect = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet), _dataSetNames, indexDS);
                    List<string> _attributeNames = IxlaRia.IxlaRiaDoc.GetDataSet(selectedDataSet).GetAttributeNames();
                    if (_attributeNames != null && _attributeNames.Count > 0)
                    {
                        // The shared attribute is used only if this data set has it; the Contains
                        // check keeps IndexOf from returning -1.
                        if (SelectedAttributeName != null && _attributeNames.Contains(SelectedAttributeName))
                        {
                            selectedAttribute = SelectedAttributeName;
                            indexAtt = _attributeNames.IndexOf(selectedAttribute);
                        }
                        else
                        { 
                            // The fallback to the first attribute is written back to the shared
                            // SelectedAttributeName, so later commands start from it.
                            selectedAttribute = _attributeNames[indexAtt];
                            SelectedAttributeName = selectedAttribute;
                        }
                        indexAttSelect = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Attribute), _attributeNames, indexAtt);
                    }
                    else
                    {
                        goGetCommand.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributesNoneInDataSet,
                                                                                    selectedDataSet));
                    }
                    while (true)
                    {
                        GetResult result = goGetCommand.Get();
                        // A cancelled get, for example Escape, ends the command before the result
                        // is examined.
                        if (goGetCommand.CommandResult() == Result.Cancel)
                        {
                            return Result.Cancel;
                        }
                        if (result == GetResult.Nothing)
                        {
                            selectedDataSet = _dataSetNames[indexDS];
                            // With an empty attribute list there is nothing to delete, so Enter
                            // ends the command as Success without calling ExecuteCommand.
                            if (_attributeNames.Count > 0)
                            {
                                selectedAttribute = _attributeNames[indexAtt];
                            }
                            else
                            {
                                return Result.Success;
                            }

                            break;
                        }
                        if (result == GetResult.Option)
                        {
                            CommandLineOption update = goGetCommand.Option();
                            if ((goGetCommand.OptionIndex() == indexDataSetSelect))
                            {
                                // Switching data sets rebuilds every option, so the data set list
                                // shows its new default and the attribute list matches the new
                                // data set.
                                indexDS = update.CurrentListOptionIndex;
                                selectedDataSet = _dataSetNames[update.CurrentListOptionIndex];
                                goGetCommand.ClearCommandOptions();
                                goGetCommand.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeDelete));
                                goGetCommand.AcceptNothing(true);
                                indexDataSetSelect = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet), _dataSetNames, indexDS);
                                _attributeNames = IxlaRia.IxlaRiaDoc.GetDataSet(selectedDataSet).GetAttributeNames();
                                if (_attributeNames.Count > 0)
                                {
                                    if (SelectedAttributeName != null && _attributeNames.Contains(SelectedAttributeName))
                                    {
                                        selectedAttribute = SelectedAttributeName;
                                        indexAtt = _attributeNames.IndexOf(selectedAttribute);
                                    }
                                    else
                                    {
                                        // The previous index may not exist in the new list; e.g.
                                        // index 4 when the new data set has three attributes falls
                                        // back to 0.
                                        if (indexAtt >= _attributeNames.Count) indexAtt = 0;
                                        selectedAttribute = _attributeNames[indexAtt];
                                    }
                                    indexAttSelect = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Attribute), _attributeNames, indexAtt);
                                }
                                else
                                {
                                    // No attribute option is added here, so the attribute branch
                                    // below cannot match until a data set with attributes is
                                    // chosen.
                                    goGetCommand.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributesNoneInDataSet,
                                                                                                selectedDataSet));
                                }


                            }
                            else if ((goGetCommand.OptionIndex() == indexAttSelect))
                            {
                                // Changing the attribute rebuilds the options too, so the
                                // attribute list shows the new choice as its default.
                                indexAtt = update.CurrentListOptionIndex;
                                goGetCommand.ClearCommandOptions();
                                goGetCommand.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeDelete));
                                goGetCommand.AcceptNothing(true);
                                indexDataSetSelect = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet), _dataSetNames, indexDS);
                                indexAttSelect = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Attribute), _attributeNames, indexAtt);
                                selectedAttribute = _attributeNames[indexAtt];

                            }
                        }
                        else if (result == GetResult.String)
                        {
                            // A typed string selects the attribute of that exact name, or prompts
                            // again if there is none.
                            int si = _attributeNames.IndexOf(goGetCommand.StringResult().Trim());
                            if (si >= 0)
                            {
                                indexAtt = si;
                                selectedAttribute = _attributeNames[si];
                                break;
                            }
                        }
                        else
                        {
                            // Any other result also proceeds to delete the current selection.
                            break;
                        }
                    }
                    // DataSetName and AttributeName name the data set and the attribute to delete
                    // from it.
                    AFCommandArguments args = new AFCommandArguments
                    {
                        EventType = AFCommandTypes.AttributeDelete,
                        DataSetName = selectedDataSet,
                        AttributeName = selectedAttribute
                    };
                    IxlaRia.IxlaRiaDoc.ExecuteCommand(args);
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeDeleteReturn,
                        selectedAttribute, selectedDataSet));
                    // Undo is registered only after ExecuteCommand returns without throwing.
                    RegisterUndoEvent();
                    return Result.Success;
                }
            }
            catch (AFException afe)
            {
                // Errors from the document layer are shown to the user and end the command with
                // Failure.
                IxlaRiaUtilities.DisplayAFException(afe);
                return Result.Failure;
            }
            catch (ArgumentException ai)
            {
                IxlaRiaUtilities.DisplaySystemException(ai);
                return Result.Failure;
            }
        }
    }
}
