/*
 * Moves one attribute from a source data set to a target data set through a single command-line
 * prompt. RunCommand reads the active data set names and starts source and target at the shared
 * SelectedDataSetName, or at the first data set. It starts the attribute at SelectedAttributeName,
 * or at the source's first attribute. It then loops on a GetString whose option lists let the user
 * change each of the three choices, and Enter or a typed string ends the loop. The choices go into
 * AFCommandArguments, run through IxlaRiaDoc.ExecuteCommand, are echoed, and are registered for
 * undo, but only when source and target differ.
 */
using System;
using System.Collections.Generic;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;

namespace IxlaRia.RhinoCommands
{
    [CommandStyle(Style.None)]
    [System.Runtime.InteropServices.Guid("13E89013-69F9-43EC-AF64-29121A0E687C")]
    public class RCAttributeMove : RCAbstract
    {
        /// <summary>
        /// Attribute names of the current source data set, reloaded whenever the source option
        /// changes.
        /// </summary>
        private List<string> _attributes;
        /// <summary>
        /// Source and target are reassigned at the start of every run and then follow the option
        /// choices inside the prompt loop.
        /// </summary>
        private string _selectedDataSetFrom;
        private string _selectedDataSetTo;
        private string _selectedAttribute;
        /// <summary>
        /// Set by the constructor, so Instance returns the most recently constructed command
        /// object.
        /// </summary>
        private static RCAttributeMove instance;

        public static RCAbstract Instance => instance;
        public RCAttributeMove()
        {
            AFEnglishName = RCNames.AF_AttributeMove.ToString();
            instance = this;
        }
        public override string EnglishName => AFEnglishName;
        public override string LocalName => AFEnglishName;

        protected override Result RunCommand(
          RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            try
            {
                List<string> _dataSetNames = IxlaRia.IxlaRiaDoc.ListActiveDataSetNames();
                // Without active data sets there is nothing to choose from, so the command cancels
                // before any prompt opens.
                if (_dataSetNames.Count <= 0)
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
                    return Result.Cancel;
                }
                int indexFrom = 0;
                int indexTo = 0;
                int indexAtt = 0;
                int attCount = 0;
                bool moreAttributes = false;
                // Starting from the shared selection makes source and target equal, so the user
                // must change one of them before the equality check after the loop lets the move
                // run; e.g. with data sets A, B, C and B selected, both indices are 1.
                if (SelectedDataSetName != null)
                {
                    _selectedDataSetFrom = SelectedDataSetName;
                    _selectedDataSetTo = SelectedDataSetName;
                    // Matching is by exact name; if none matches, IndexOf returns -1 and indexing
                    // with it throws ArgumentOutOfRangeException, caught below as ArgumentException.
                    indexFrom = _dataSetNames.IndexOf(_selectedDataSetFrom);
                    indexTo = _dataSetNames.IndexOf(_selectedDataSetFrom);
                }
                else
                {
                    // Without a shared selection both start at index 0, which again leaves them
                    // equal until the user changes one.
                    _selectedDataSetFrom = _dataSetNames[indexFrom];
                    _selectedDataSetTo = _dataSetNames[indexTo];
                }
                using (GetString goGetCommand = new GetString())
                {
                    goGetCommand.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeMove));
                    goGetCommand.AcceptNothing(true);
                    // Option order matters here: the source list is added first, the attribute
                    // list second only when the source has attributes, and the target list last.
                    // The loop compares against the fixed positions 2 and 3, which relies on Rhino
                    // numbering options from 1 in the order they are added.
                    int indexDSFrom = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSetFrom), _dataSetNames, indexFrom);

                    _attributes = IxlaRia.IxlaRiaDoc.GetDataSet(_selectedDataSetFrom).GetAttributeNames();
                    if (_attributes != null && _attributes.Count > 0)
                    {
                        if (SelectedAttributeName != null)
                        {
                            _selectedAttribute = SelectedAttributeName;
                            indexAtt = _attributes.IndexOf(_selectedAttribute);
                        }
                        else
                        {
                            _selectedAttribute = _attributes[indexAtt];
                        }
                        attCount = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Attribute), _attributes, indexAtt);
                        // moreAttributes records whether an attribute list was added, which
                        // decides whether the target list sits at position 2 or 3.
                        moreAttributes = true;
                        goGetCommand.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeMove));
                    }
                    else
                    {
                        moreAttributes = false;
                        goGetCommand.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributesNoneInDataSet,
                                                                    _selectedDataSetFrom));
                    }
                    int indexDSTo = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSetTo), _dataSetNames, indexTo);

                    // Each pass handles one input: an option change updates indices and prompts
                    // again, Enter or a typed string leaves the loop, and any other result
                    // cancels.
                    while (true)
                    {
                        GetResult result = goGetCommand.Get();

                        // Accepting while the source data set has no attributes cancels, since
                        // there is nothing to move.
                        if (result == GetResult.Nothing)
                        {
                            if (_attributes == null || _attributes.Count == 0)
                            {
                                return Result.Cancel;
                            }
                            // On Enter the names are re-read from the indices, so they match the
                            // latest option choices.
                            _selectedDataSetFrom = _dataSetNames[indexFrom];
                            _selectedAttribute = _attributes[indexAtt];
                            _selectedDataSetTo = _dataSetNames[indexTo];
                            break;
                        }
                        if (result == GetResult.Option)
                        {
                            CommandLineOption update = goGetCommand.Option();
                            if ((goGetCommand.OptionIndex() == indexDSFrom))
                            {
                                indexFrom = update.CurrentListOptionIndex;
                                if (_selectedDataSetFrom != _dataSetNames[indexFrom])
                                {
                                    // The old attribute index belongs to the previous source's
                                    // list, so a new source starts at its first attribute;
                                    // reselecting the same source keeps the current choice.
                                    indexAtt = 0;
                                }
                                _selectedDataSetFrom = _dataSetNames[indexFrom];
                                // All options are cleared and re-added in the original order, so
                                // the source list shows its new default and the attribute list
                                // matches the new source; the target keeps its index.
                                goGetCommand.ClearCommandOptions();
                                indexDSFrom = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSetFrom), _dataSetNames, indexFrom);
                                _attributes = IxlaRia.IxlaRiaDoc.GetDataSet(_selectedDataSetFrom).GetAttributeNames();
                                if (_attributes != null && _attributes.Count > 0)
                                {
                                    _selectedAttribute = _attributes[indexAtt];
                                    attCount = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Attribute), _attributes, indexAtt);
                                    moreAttributes = true;
                                    goGetCommand.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeMove));
                                }
                                else
                                {
                                    moreAttributes = false;
                                    goGetCommand.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributesNoneInDataSet,
                                                                                _selectedDataSetFrom));
                                }
                                indexDSTo = goGetCommand.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSetTo), _dataSetNames, indexTo);
                            }
                            else if (moreAttributes && goGetCommand.OptionIndex() == 2)
                            {
                                // Position 2 is the attribute list when one exists.
                                indexAtt = update.CurrentListOptionIndex;
                                _selectedAttribute = _attributes[indexAtt];
                            }
                            else if (!moreAttributes && goGetCommand.OptionIndex() == 2)
                            {
                                // Without an attribute list, position 2 is the target list.
                                indexTo = update.CurrentListOptionIndex;
                                _selectedDataSetTo = _dataSetNames[indexTo];
                            }
                            else if (moreAttributes && goGetCommand.OptionIndex() == 3)
                            {
                                // With an attribute list present, the target list is at position
                                // 3.
                                indexTo = update.CurrentListOptionIndex;
                                _selectedDataSetTo = _dataSetNames[indexTo];
                            }
                        }
                        else
                        {
                            // A typed string ends the loop like Enter, but the names keep the
                            // values set by the last option change instead of being re-read; any
                            // other result, such as Escape, cancels.
                            if (result != GetResult.String)
                            {
                                return Result.Cancel;
                            }
                            break;
                        }
                    }
                    // An attribute cannot be moved onto its own data set, so the command prints a
                    // message and cancels.
                    if (_selectedDataSetFrom == _selectedDataSetTo)
                    {
                        RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeNothingToMove));
                        return Result.Cancel;
                    }
                    // String1 carries the target data set, String2 the attribute name, and
                    // DataSetName the source data set.
                    AFCommandArguments args = new AFCommandArguments
                    {
                        EventType = AFCommandTypes.AttributeMove,
                        String1 = _selectedDataSetTo,
                        String2 = _selectedAttribute,
                        DataSetName = _selectedDataSetFrom
                    };
                    IxlaRia.IxlaRiaDoc.ExecuteCommand(args);
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeMoveReturn,
                                                                    _selectedAttribute, _selectedDataSetFrom, _selectedDataSetTo));
                    // Undo is registered only after ExecuteCommand returns without throwing.
                    RegisterUndoEvent();
                    return Result.Success;
                }
            }
            catch (AFException afe)
            {
                // Errors raised by the document layer are shown to the user and reported to Rhino
                // as Failure rather than propagated.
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
