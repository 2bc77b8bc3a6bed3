/*
 * Renames one element in a category of the IxlaRia document. RunCommand preselects a category and
 * an element from the names shared through RCAbstract, or else from those this instance used last.
 * It offers them as Category and Element list options on a GetString prompt, and the string the
 * user types becomes the new name. Choosing a category reloads the element list and rebuilds both
 * options, while Enter, Escape or any other result cancels. The rename runs through ExecuteCommand
 * as an ElementRename command, is reported and registered for undo, and the category and element
 * are remembered for the next run.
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
using System.Linq;
using System.Runtime.InteropServices;

namespace IxlaRia.RhinoCommands
{
    [Guid("6ECEEC72-382F-4CF3-BFC1-4A807775FD64"), CommandStyle(Style.None)]
    public class RCElementRename : RCAbstract
    {
        /// <summary>
        /// Category and element names from this instance's last successful run. Each is used to
        /// preselect only when the matching RCAbstract shared name is empty.
        /// </summary>
        private string SelectedCategory;
        private string SelectedElement;

        static RCElementRename instance;
        public static RCElementRename Instance
        {
            get { return instance; }
        }

        public RCElementRename()
        {
            AFEnglishName = RCNames.AF_ElementRename.ToString();
            // Each construction overwrites instance, so Instance returns the most recently built
            // object.
            instance = this;
        }

        public override string EnglishName
        {
            get { return AFEnglishName; }
        }

        public override string LocalName
        {
            get
            {
                var currentLanguageId = Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier;
                return AFEnglishName;
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                // The sorted order fixes the positions that the Category list option indices refer
                // to.
                var categories = IxlaRia.IxlaRiaDoc.ListActiveCategoryNames()
                    .OrderBy(n => n).ToList();
                if (!(categories.Count > 0))
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia));
                    return Result.Cancel;
                }

                using (GetString gs = new GetString())
                {
                    gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.ElementRename));
                    // Empty input never leads to a rename: the loop below goes on to
                    // ExecuteCommand only when a string is typed.
                    gs.AcceptNothing(false);

                    var selectedCategoryIndex = 0;
                    if (!string.IsNullOrEmpty(RCAbstract.SelectedCategoryName))
                    {
                        // Prefix match on the shared name. The first sorted category starting with
                        // it wins, and no match gives -1.
                        selectedCategoryIndex = categories.FindIndex(x => x.StartsWith(RCAbstract.SelectedCategoryName, StringComparison.CurrentCulture));
                    }
                    else if (SelectedCategory != null)
                    {
                        selectedCategoryIndex = categories.FindIndex(x => x.StartsWith(SelectedCategory, StringComparison.CurrentCulture));
                    }
                    // Falls back to the first sorted category and remembers it for later runs.
                    if (selectedCategoryIndex < 0)
                    {
                        selectedCategoryIndex = 0;
                        SelectedCategory = categories[selectedCategoryIndex];
                    }
                    var elements = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]).GetElementNames();
                    var selectedElementIndex = 0;
                    if (!string.IsNullOrEmpty(RCAbstract.SelectedElementName))
                    {
                        // The element is matched by prefix in the same way, against the chosen
                        // category's names in the order GetElementNames returns them.
                        selectedElementIndex = elements.FindIndex(x => x.StartsWith(RCAbstract.SelectedElementName, StringComparison.CurrentCulture));
                    }
                    else if (SelectedElement != null)
                    {
                        selectedElementIndex = elements.FindIndex(x => x.StartsWith(SelectedElement, StringComparison.CurrentCulture));
                    }
                    // Falls back to the first element. That element is remembered only if the
                    // category has any, so for an empty category SelectedElement keeps its old
                    // value.
                    if (selectedElementIndex < 0)
                    {
                        selectedElementIndex = 0;
                        if (elements.Count > 0)
                        {
                            SelectedElement = elements[selectedElementIndex];
                        }
                    }
                    var optionsCategory = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category), categories, selectedCategoryIndex);
                    // The indices returned here are compared with OptionIndex() to tell the two
                    // lists apart.
                    var optionsElement = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Element), elements, selectedElementIndex);
                    while (true)
                    {
                        var result = gs.Get();
                        if (result == GetResult.Nothing)
                        {
                            return Result.Cancel;
                        }
                        else if (result == GetResult.Cancel)
                        {
                            return Result.Cancel;
                        }
                        else if (result == GetResult.Option)
                        {
                            var option = gs.Option();

                            if (gs.OptionIndex() == optionsCategory)
                            {
                                // A position in the sorted categories list.
                                selectedCategoryIndex = option.CurrentListOptionIndex;
                                // The options are rebuilt so the Element list shows the new
                                // category's names; an element index past the new list's end starts
                                // again at the first element.
                                gs.ClearCommandOptions();
                                elements = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]).GetElementNames();
                                if (selectedElementIndex >= elements.Count)
                                {
                                    selectedElementIndex = 0;
                                }
                                optionsCategory = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category), categories, selectedCategoryIndex);
                                optionsElement = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Element), elements, selectedElementIndex);
                            }
                            // Only the selection moves. After a category change the kept index
                            // names whatever element sits at that position in the new list.
                            if (gs.OptionIndex() == optionsElement)
                            {
                                selectedElementIndex = option.CurrentListOptionIndex;
                            }
                        }
                        else if (result == GetResult.String)
                        {
                            // The typed text is read again after the loop, untrimmed, as the new
                            // name.
                            break;
                        }
                        else
                        {
                            return Result.Cancel;
                        }
                    }

                    // With no elements there is nothing to rename, so the command cancels without
                    // a message.
                    if (elements.Count == 0)
                    {
                        return Result.Cancel;
                    }

                    // String1 is the new name and String2 the current one; the message below
                    // prints the current name first.
                    var arguments = new AFCommandArguments
                    {
                        String1 = gs.StringResult(),
                        String2 = elements[selectedElementIndex],
                        CategoryId = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]).Id,
                        EventType = AFCommandTypes.ElementRename
                    };
                    IxlaRia.IxlaRiaDoc.ExecuteCommand(arguments);
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.ElementRenameReturn,
                        arguments.String2, arguments.String1, categories[selectedCategoryIndex]));

                    // Registered only after ExecuteCommand returns without throwing.
                    RegisterUndoEvent();

                    // Both names are remembered only on success, so the next run preselects the
                    // renamed element's category and its old name.
                    SelectedCategory = categories[selectedCategoryIndex];
                    SelectedElement = elements[selectedElementIndex];

                    return Result.Success;
                }
            }
            catch (AFException ex)
            {
                // AFException and ArgumentException become Failure after being shown; other
                // exceptions propagate.
                IxlaRiaUtilities.DisplayAFException(ex);
                return Result.Failure;
            }
            catch (ArgumentException ae)
            {
                IxlaRiaUtilities.DisplaySystemException(ae);
                return Result.Failure;
            }
        }
    }
}
