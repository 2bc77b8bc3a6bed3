/*
 * Renames an attribute of a data set to a name the user types. The data set and attribute are
 * chosen the same way as in attribute removal: the remembered or shared data set, the shared
 * attribute when present, and otherwise the first ones. A GetString loop handles option changes,
 * and any non-option result ends it. The typed string is then used as the new name, with the old
 * name read from the attribute list at indexAtt. Enter cancels, and only the rename step sits
 * inside the exception handlers.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using IxlaRia.Lang.Enum;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;

namespace IxlaRia.RhinoCommands
{
    [CommandStyle(Style.None)]
    [System.Runtime.InteropServices.Guid("01B51457-1869-4D1F-B371-DC1017EDB09E")]
    public class RCAttributeRename : RCAbstract
    {
        /// <summary>
        /// The chosen data set persists between runs of this command object and is reused on runs
        /// where Status is false.
        /// </summary>
        private string selectedDataSet;
        private string selectedAttribute;
        /// <summary>
        /// Set by the constructor, so Instance returns the most recently constructed command
        /// object.
        /// </summary>
        private static RCAttributeRename instance;

        public static RCAbstract Instance => instance;
        public RCAttributeRename()
        {
            AFEnglishName = RCNames.AF_AttributeRename.ToString();
            instance = this;
        }
        public override string EnglishName => AFEnglishName;
        public override string LocalName => AFEnglishName;
        protected override Result RunCommand(
          RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            List<string> _dataSetNames = IxlaRia.IxlaRiaDoc.ListActiveDataSetNames();
            // Cancels before any indexing into the list, which assumes at least one entry.
            if (_dataSetNames.Count <= 0)
            {
                RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
                return Result.Cancel;
            }
            int indexDS = 0;
            int indexAtt = 0;
            // Same alternating Status handshake as in attribute removal, pulling in the shared
            // data set selection; with none chosen yet, the first data set.
            if (selectedDataSet == null || Status)
            {
                selectedDataSet = SelectedDataSetName ?? _dataSetNames[0];
                Status = !Status;
            }
            // A -1 here means the remembered data set is not among the active ones, so index 0 is
            // taken instead.
            indexDS = _dataSetNames.IndexOf(selectedDataSet);
            if (indexDS < 0)
            {
                indexDS = 0;
                selectedDataSet = _dataSetNames[indexDS];
            }
            int indexDataSetSelect = 0;
            int indexAttSelect = 0;
            using (GetString goGetCommand = new GetString())
            {
                // AcceptNothing is not set on this first prompt; it is turned on only when the
                // loop rebuilds the options.
                goGetCommand.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeRename));
                indexDataSetSelect = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet), _dataSetNames, indexDS);
                List<string> _attributeNames = IxlaRia.IxlaRiaDoc.GetDataSet(selectedDataSet).GetAttributeNames();
                if (_attributeNames != null && _attributeNames.Count > 0)
                {
                    // The Contains check keeps IndexOf from returning -1; otherwise the first
                    // attribute becomes both the local and the shared selection.
                    if (SelectedAttributeName != null && _attributeNames.Contains(SelectedAttributeName))
                    {
                        selectedAttribute = SelectedAttributeName;
                        indexAtt = _attributeNames.IndexOf(selectedAttribute);
                    }
                    else
                    {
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
                    GetResult get_rc = goGetCommand.Get();
                    // Any non-success command result, such as a cancel, is returned to Rhino as
                    // is.
                    if (goGetCommand.CommandResult() != Result.Success) return goGetCommand.CommandResult();

                    // Enter supplies no new name, so the command cancels.
                    if (get_rc == GetResult.Nothing)
                    {
                        return Result.Cancel;
                    }
                    if (get_rc == GetResult.Option)
                    {
                        CommandLineOption update = goGetCommand.Option();
                        if ((goGetCommand.OptionIndex() == indexDataSetSelect))
                        {
                            // Switching data sets rebuilds every option and reloads the attribute
                            // list for the new data set.
                            indexDS = update.CurrentListOptionIndex;
                            selectedDataSet = _dataSetNames[update.CurrentListOptionIndex];
                            goGetCommand.ClearCommandOptions();
                            goGetCommand.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeRename));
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
                                    // The previous index may not exist in the new list; e.g. index
                                    // 4 with three attributes falls back to 0.
                                    if (indexAtt >= _attributeNames.Count) indexAtt = 0;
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
                        }
                        else if (goGetCommand.OptionIndex() == indexAttSelect)
                        {
                            // Only the index changes here; the old name is read from the list when
                            // the arguments are built.
                            indexAtt = update.CurrentListOptionIndex;
                            goGetCommand.ClearCommandOptions();
                            goGetCommand.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeRename));
                            goGetCommand.AcceptNothing(true);
                            indexDataSetSelect = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet), _dataSetNames, indexDS);
                            indexAttSelect = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Attribute), _attributeNames, indexAtt);
                        }
                    }
                    else
                    {
                        // Any other result, normally the typed new name, leaves the loop.
                        break;
                    }
                }
                // These handlers wrap only building and executing the rename.
                try
                {
                    AFCommandArguments arguments = new AFCommandArguments
                    {
                        String1 = _attributeNames[indexAtt],
                        String2 = goGetCommand.StringResult(),
                        EventType = AFCommandTypes.AttributeRename,
                        DataSetName = selectedDataSet
                    };
                    IxlaRia.IxlaRiaDoc.ExecuteCommand(arguments);
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeRenameReturn, arguments.String1,
                                                        arguments.String2, arguments.DataSetName));
                    // Undo is registered only after ExecuteCommand returns without throwing.
                    RegisterUndoEvent();
                    return Result.Success;
                }
                catch (AFException afe)
                {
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
}
