/*
 * Prompts on Rhino's command line for the name of a new attribute and creates it in an IxlaRia
 * data set by sending an AttributeNew command to IxlaRiaDoc.ExecuteCommand. Before the name is
 * typed, the user can change options: the data set, the attribute type, and one extra option for
 * some types (a Boolean default, a geometric property, a category, or a sequential toggle). Each
 * change to the data set or type clears every option and adds them again, so the stored option
 * indexes always match what is on screen. The instance fields keep the last type, property type,
 * data set and category between runs of the same command object. Typing a string ends the prompt
 * and becomes the attribute name.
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
    [System.Runtime.InteropServices.Guid("21003a1a-8420-4167-96bc-df30e1962acb")]
    [CommandStyle(Style.ScriptRunner)]
    public class RCAttributeAdd : RCAbstract
    {
        /// <summary>
        /// Kept between runs so the next prompt opens on the last chosen type; it is also changed
        /// to String when no categories exist.
        /// </summary>
        private AFAttributeType AtterType;
        /// <summary>
        /// Set from the geometry option for ObjectProperty and forced to XValue or None by the
        /// other branches, then sent as ObjectPropertyType.
        /// </summary>
        private AFObjectPropertyType AtterPropertyType;
        private String SelectedDataSet;
        private String SelectedCaterogy;

        /// <summary>
        /// Set by each constructor call, so Instance returns the most recently built command
        /// object, or null before any is built.
        /// </summary>
        private static RCAttributeAdd instance;
        public static RCAbstract Instance { get { return instance; } }
        public RCAttributeAdd()
            : base()
        {
            // EnglishName and LocalName both return this value, so the command has the same
            // untranslated name everywhere.
            AFEnglishName = RCNames.AF_AttributeAdd.ToString();
            instance = this;
        }

        public override string EnglishName => this.AFEnglishName;

        public override string LocalName => this.AFEnglishName;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                List<string> OrderedDataSetNames = IxlaRia.IxlaRiaDoc.ListActiveDataSetNames();
                // Category names are sorted with the default string comparer; data set names keep
                // the order ListActiveDataSetNames gives.
                List<string> OrderedCategoryNames = IxlaRia.IxlaRiaDoc.ListActiveCategoryNames().OrderBy(n => n).ToList();

                // With no data sets there is nothing to add to, so the command reports it and
                // cancels before any prompt appears.
                if (OrderedDataSetNames.Count <= 0)
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia));
                    return Result.Cancel;
                }

                var SelectedDataSetIndex = 0;
                // With no external name the first data set is used. Otherwise the external name is
                // copied only when nothing is remembered yet or Status is true, and Status is
                // inverted each time it is copied; with Status false and a remembered name, the
                // remembered name stays.
                if (SelectedDataSetName == null)
                {
                    this.SelectedDataSet = OrderedDataSetNames[0];
                }
                else
                {
                    if (this.SelectedDataSet == null || Status)
                    {
                        this.SelectedDataSet = SelectedDataSetName;
                        Status = !Status;
                    }
                }

                // The match is by prefix, so the first listed name that starts with the chosen one
                // wins; for example, a chosen "Site" matches "SiteB" when that comes before
                // "Site". With no match the first data set is used instead.
                SelectedDataSetIndex = OrderedDataSetNames.FindIndex(x => x.StartsWith(SelectedDataSet, StringComparison.CurrentCulture));
                if (SelectedDataSetIndex < 0)
                {
                    SelectedDataSetIndex = 0;
                    SelectedDataSet = OrderedDataSetNames[SelectedDataSetIndex];
                }

                using (GetString getString = new GetString())
                {

                    // fatList holds every AFAttributeType value in declaration order and is read
                    // back by the picked position when the type changes; atList holds the names
                    // shown in the option list.
                    List<AFAttributeType> fatList = Enum.GetValues(typeof(AFAttributeType)).Cast<AFAttributeType>().ToList();
                    List<string> atList = Enum.GetNames(typeof(AFAttributeType)).ToList();
                    // Default for Boolean
                    int DefaultListIndex = 0;
                    // Category (Category)
                    int CategoryListIndex = 0;
                    // Is Sequential (Integer)
                    int IsSequentialOptionIndex = 0;
                    // Attribute Geometry (ObjectProperty)
                    int AttrGeoListIndex = 0;
                    
                    // Without categories the Category name is left out of the shown list, and a
                    // remembered Category type falls back to String so no empty category list is
                    // offered.
                    if (OrderedCategoryNames.Count == 0)
                    {
                        atList.Remove(AFAttributeType.Category.ToString());
                        if (AtterType == AFAttributeType.Category)
                        {
                            AtterType = AFAttributeType.String;
                        }
                    }
                    else
                    {
                        // CategoryListIndex is still 0 here, so the first sorted category is
                        // preselected whenever categories exist.
                        SelectedCaterogy = OrderedCategoryNames[CategoryListIndex];
                    }

                    // Index 0 in the Boolean default list is the Null entry, so a Boolean
                    // attribute has no default unless True or False is picked.
                    int DefaultAttrTypeIndex = 0;
                    int DefaultAttrGeometry = 0;
                    // Position of the remembered type among all enum values, used as the initially
                    // highlighted entry of the type option.
                    int selectedListIndex = fatList.IndexOf(AtterType);
                    int CategoryIndex = 0;

                    List<AFObjectPropertyType> objPropTypes = new List<AFObjectPropertyType>();
                    List<string> propTypeNames = new List<string>();
                    var objPropTypesIndex = 0;
                    // None and members without a geometric type marker are left out of the geometry
                    // list; objPropTypes maps a picked position back to the value.
                    foreach (AFObjectPropertyType gt in Enum.GetValues(typeof(AFObjectPropertyType)).Cast<AFObjectPropertyType>())
                    {
                        // The member's field is looked up by its name so the marker attribute can
                        // be read from the enum member itself.
                        if (gt == AFObjectPropertyType.None || !System.Attribute.IsDefined(typeof(AFObjectPropertyType).GetField(gt.ToString()), typeof(GeometricAttributeTypeAttributes))) { continue; }
                        objPropTypes.Add(gt);
                        propTypeNames.Add(gt.ToString());
                        // The remembered property type becomes the preselected entry; if it is not
                        // among the listed types, the first listed one is preselected.
                        if (gt == AtterPropertyType)
                        {
                            DefaultAttrGeometry = objPropTypesIndex;
                        }
                        objPropTypesIndex += 1;
                    }

                    getString.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeNew));

                    // Create Options
                    int SetValueOption =
                        getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                            OrderedDataSetNames, SelectedDataSetIndex);

                    // The indexes returned by AddOptionList are what OptionIndex() is compared
                    // against in the loop to find out which option the user clicked.
                    int atOption = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.AttributeType), atList,
                        selectedListIndex);

                    // The order Null, True, False matters: picked index 1 later maps to true, 2 to
                    // false, and 0 leaves the default null.
                    List<string> defaultOptionList =
                        new List<string>
                        {
                            IxlaRia.GetTranslationString(RC_Lang_CommandOption.Null), 
                            IxlaRia.GetTranslationString(RC_Lang_CommandOption.True), 
                            IxlaRia.GetTranslationString(RC_Lang_CommandOption.False)
                        };
                    // Starts at false with No and Yes labels; passed by ref so Rhino updates
                    // CurrentValue, which is sent as IsSequential.
                    OptionToggle IS = new OptionToggle(false, IxlaRia.GetTranslationString(RC_Lang_CommandOption.No), IxlaRia.GetTranslationString(RC_Lang_CommandOption.Yes));

                    // Only the option belonging to the current type is added; String and the other
                    // types get no extra option and their property type is set to XValue.
                    switch (AtterType)
                    {
                        case AFAttributeType.Boolean:
                                DefaultListIndex = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Default),
                                    defaultOptionList, DefaultAttrTypeIndex);
                            break;
                        case AFAttributeType.ObjectProperty:
                                AttrGeoListIndex = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.AttributeGeoType), propTypeNames,
                                    DefaultAttrGeometry);
                            break;
                        case AFAttributeType.Category:
                                CategoryListIndex = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category), OrderedCategoryNames,
                                    CategoryIndex);
                            break;
                        case AFAttributeType.Integer:
                            // The sequential toggle is offered only when the chosen data set has
                            // no sequential attribute yet; otherwise IS stays false.
                            if (!IxlaRia.IxlaRiaDoc.GetDataSet(SelectedDataSet).HasSequentialAttribute)
                            {
                                IsSequentialOptionIndex = getString.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.IsSequential), ref IS);
                            }
                            break;
                        default:
                            AtterPropertyType = AFObjectPropertyType.XValue;
                            break;
                    }

                    // Clicking an option loops back to the prompt, a typed string leaves the loop,
                    // and any other result cancels without creating anything.
                    while (true)
                    {
                        GetResult get = getString.Get();

                        if (get == GetResult.Option)
                        {
                            CommandLineOption selectedOption = getString.Option();

                            // A data set change clears and re-adds every option because Rhino
                            // assigns fresh indexes; the Integer case checks the newly chosen data
                            // set for a sequential attribute.
                            if (getString.OptionIndex() == SetValueOption)
                            {
                                SelectedDataSetIndex = selectedOption.CurrentListOptionIndex;
                                this.SelectedDataSet =
                                    OrderedDataSetNames[selectedOption.CurrentListOptionIndex];
                                getString.ClearCommandOptions();
                                SetValueOption = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                                    OrderedDataSetNames, SelectedDataSetIndex);
                                atOption = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.AttributeType),
                                    atList, selectedListIndex);
                                switch (AtterType)
                                {
                                    case AFAttributeType.Boolean:
                                        DefaultListIndex = getString.AddOptionList(
                                            IxlaRia.GetTranslationString(RC_Lang_CommandOption.Default), defaultOptionList, DefaultAttrTypeIndex);
                                        break;
                                    case AFAttributeType.ObjectProperty:
                                            AttrGeoListIndex =
                                                getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.AttributeGeoType),
                                                    propTypeNames, DefaultAttrGeometry);
                                        break;
                                    case AFAttributeType.Category:
                                            CategoryListIndex = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category),
                                                OrderedCategoryNames, CategoryIndex);
                                            // Re-adding the category option also resets the chosen
                                            // category to the entry at CategoryIndex, keeping it
                                            // in step with the highlighted one.
                                            SelectedCaterogy = OrderedCategoryNames[CategoryIndex];
                                        break;
                                    case AFAttributeType.Integer:
                                        if (!IxlaRia.IxlaRiaDoc.GetDataSet(SelectedDataSet).HasSequentialAttribute)
                                        {
                                            IsSequentialOptionIndex = getString.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.IsSequential), ref IS);
                                        }
                                        break;
                                    default:
                                        // In this branch the other types set the property type to
                                        // None.
                                        AtterPropertyType = AFObjectPropertyType.None;
                                        break;
                                }
                            }
                            else if (getString.OptionIndex() == atOption)
                            {
                                selectedListIndex = selectedOption.CurrentListOptionIndex;
                                AtterType = fatList[selectedListIndex];
                                getString.ClearCommandOptions();
                                SetValueOption = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.DataSet),
                                    OrderedDataSetNames, SelectedDataSetIndex);
                                atOption = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.AttributeType), atList,
                                    selectedListIndex);
                                switch (AtterType)
                                {
                                    case AFAttributeType.Boolean:
                                        DefaultListIndex = getString.AddOptionList(
                                            IxlaRia.GetTranslationString(RC_Lang_CommandOption.Default), defaultOptionList, DefaultAttrTypeIndex);
                                        break;
                                    case AFAttributeType.ObjectProperty:
                                            AttrGeoListIndex =
                                                getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.AttributeGeoType),
                                                    propTypeNames, DefaultAttrGeometry);
                                            // The currently highlighted geometry entry is stored
                                            // at once, so a value is set even if the geometry
                                            // option is never clicked.
                                            AtterPropertyType = objPropTypes[DefaultAttrGeometry];
                                        break;
                                    case AFAttributeType.Category:
                                            CategoryListIndex = getString.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category),
                                                OrderedCategoryNames, CategoryIndex);
                                            SelectedCaterogy = OrderedCategoryNames[CategoryIndex];
                                        break;
                                    case AFAttributeType.Integer:
                                        if (!IxlaRia.IxlaRiaDoc.GetDataSet(SelectedDataSet).HasSequentialAttribute)
                                        {
                                            IsSequentialOptionIndex = getString.AddOptionToggle(IxlaRia.GetTranslationString(RC_Lang_CommandOption.IsSequential), ref IS);
                                        }
                                        break;
                                    default:
                                        AtterPropertyType = AFObjectPropertyType.None;
                                        break;
                                }
                            }
                            else if (AtterType == AFAttributeType.Boolean && getString.OptionIndex() == DefaultListIndex)
                            {
                                // Only the index is kept; it becomes a bool? after the loop.
                                DefaultAttrTypeIndex = selectedOption.CurrentListOptionIndex;
                            }
                            else if ((getString.OptionIndex() == AttrGeoListIndex) 
                                || (getString.OptionIndex() == CategoryListIndex))
                            {
                                switch (AtterType)
                                {
                                    case AFAttributeType.ObjectProperty:
                                        DefaultAttrGeometry= selectedOption.CurrentListOptionIndex;
                                        AtterPropertyType = objPropTypes[DefaultAttrGeometry];
                                        break;
                                    case AFAttributeType.Category:
                                        CategoryIndex = selectedOption.CurrentListOptionIndex;
                                        SelectedCaterogy = OrderedCategoryNames[CategoryIndex];
                                        break;

                                }
                            }
                        }
                        else if (get == GetResult.String)
                        {
                            // The typed text is read with StringResult below as the new
                            // attribute's name.
                            break;
                        }
                        else
                        {
                            return Result.Cancel;
                        }
                    }

                    // Only a Boolean attribute gets a default, and picked index 0 (Null) leaves it
                    // null.
                    bool? boolDefault = null;
                    if (AtterType == AFAttributeType.Boolean)
                    {
                        if (DefaultAttrTypeIndex == 1)
                        {
                            boolDefault = true;
                        }
                        else if (DefaultAttrTypeIndex == 2)
                        {
                            boolDefault = false;
                        }
                    }
                    // SelectedCaterogy is set whenever categories exist, so String2 carries a
                    // category name for any type in that case.
                    AFCommandArguments args = new AFCommandArguments
                    {
                        AttributeName = getString.StringResult(), 
                        EventType = AFCommandTypes.AttributeNew,
                        AttributeType = AtterType,
                        ObjectPropertyType = AtterPropertyType,
                        String2 = SelectedCaterogy, // Category Name
                        DefaultForBoolean= boolDefault,
                        IsSequential = IS.CurrentValue,
                        DataSetName = SelectedDataSet
                    };

                    // The kernel performs the creation; the line after it reports the attribute
                    // and data set names only if this call returns without throwing.
                    IxlaRia.IxlaRiaDoc.ExecuteCommand(args);

                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.AttributeNewReturn, new String[]{args.AttributeName, SelectedDataSet}));
                    // Called only after ExecuteCommand has returned.
                    RegisterUndoEvent();

                    return Result.Success;
                }
            }
            catch (AFException afe)
            {
                // Each of the four caught exception kinds is shown to the user and ends the
                // command with Failure; other exceptions are not caught here.
                IxlaRiaUtilities.DisplayAFException(afe);
                return Result.Failure;
            }
            catch (ArgumentException aex)
            {
                IxlaRiaUtilities.DisplaySystemException(aex);
                return Result.Failure;
            }
            catch (InvalidCastException ice)
            {
                IxlaRiaUtilities.DisplaySystemException(ice);
                return Result.Failure;
            }
            catch (InvalidOperationException ioe)
            {
                IxlaRiaUtilities.DisplaySystemException(ioe);
                return Result.Failure;
            }
        }
    }

}
