/*
 * Removes one element from a category of the IxlaRia document through the Rhino command line.
 * RunCommand sorts the active category names and picks a starting category and element. It takes
 * them from the names shared through RCAbstract, or else from the category this instance last
 * used, and shows both as list options on one GetString prompt. Choosing a category reloads that
 * category's element names and rebuilds both options. The loop ends on Enter or on a typed name
 * that matches an element. The removal then runs through ExecuteCommand as an ElementRemove
 * command, is reported and registered for undo, and the category is kept for the next run.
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
    /// <summary>
    /// Rhino command that removes one element from a category of the IxlaRia document, chosen
    /// through Category and Element list options.
    /// </summary>
    [Guid("D12CCBDA-7666-41DE-B5D0-A50C7582D69D"), CommandStyle(Style.None)]
    public class RCElementRemove : RCAbstract
    {
        /// <summary>
        /// Category name from this instance's last successful run. It is used to preselect only
        /// when RCAbstract.SelectedCategoryName is empty, and it starts out null.
        /// </summary>
        private string SelectedCategory;

        static RCElementRemove instance;
        public static RCElementRemove Instance
        {
            get { return instance; }
        }

        public RCElementRemove()
        {
            AFEnglishName = RCNames.AF_ElementRemove.ToString();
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
                // The option list indices below are positions in this sorted list, so every later
                // lookup by index goes through categories and not through the document's own
                // order.
                var categories = IxlaRia.IxlaRiaDoc.ListActiveCategoryNames()
                    .OrderBy(n => n).ToList();
                if (!(categories.Count > 0))
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia));
                    return Result.Cancel;
                }

                using (GetString gs = new GetString())
                {
                    gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.ElementRemove));
                    gs.AcceptNothing(true);

                    var selectedCategoryIndex = 0;
                    if (!string.IsNullOrEmpty(RCAbstract.SelectedCategoryName))
                    {
                        // Prefix match on the shared name. For example, "Wall" picks the first
                        // sorted category starting with it, so "Wall" wins over "Walls". No match
                        // gives -1.
                        selectedCategoryIndex = categories.FindIndex(x => x.StartsWith(RCAbstract.SelectedCategoryName, StringComparison.CurrentCulture));
                    }
                    else if (SelectedCategory != null)
                    {
                        selectedCategoryIndex = categories.FindIndex(x => x.StartsWith(SelectedCategory, StringComparison.CurrentCulture));
                    }
                    // A failed lookup falls back to the first sorted category and remembers it.
                    // The next run then starts there unless a shared name overrides it.
                    if (selectedCategoryIndex < 0)
                    {
                        selectedCategoryIndex = 0;
                        SelectedCategory = categories[selectedCategoryIndex];
                    }
                    // Element names are read from the chosen category. The list can be empty, and
                    // that case is reported only after the prompt loop.
                    var elements = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]).GetElementNames();
                    var selectedElementIndex = 0;
                    if (!string.IsNullOrEmpty(RCAbstract.SelectedElementName))
                    {
                        // A missing prefix match leaves -1 here, which falls back to 0 below as
                        // the category index does.
                        selectedElementIndex = elements.FindIndex(x => x.StartsWith(RCAbstract.SelectedElementName, StringComparison.CurrentCulture));
                    }
                    if (selectedElementIndex < 0)
                    {
                        selectedElementIndex = 0;
                    }
                    var optionCategory = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category), categories, selectedCategoryIndex);
                    // AddOptionList returns each option's index on the prompt. Below, it is
                    // compared with OptionIndex() to tell which list the user picked.
                    var optionElement = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Element), elements, selectedElementIndex);
                    // Options only change the selection and prompt again; Enter, accepted because
                    // of AcceptNothing(true), leaves the loop and removes the chosen element, as
                    // does a typed element name.
                    while (true)
                    {
                        var result = gs.Get();
                        if (result == GetResult.Cancel)
                        {
                            return Result.Cancel;
                        }
                        else if (result == GetResult.Option)
                        {
                            var option = gs.Option();

                            if (gs.OptionIndex() == optionCategory)
                            {
                                // CurrentListOptionIndex is a position in categories, because the
                                // Category list was built from that sorted list.
                                selectedCategoryIndex = option.CurrentListOptionIndex;
                                // Clearing drops both options. The new indices come from the
                                // re-added options and are stored back into optionCategory and
                                // optionElement.
                                gs.ClearCommandOptions();
                                elements = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]).GetElementNames();
                                // The old element index is kept when it still fits. For example,
                                // index 2 stays 2 in a category with 5 elements but becomes 0 in a
                                // category with 2.
                                if (selectedElementIndex >= elements.Count)
                                {
                                    selectedElementIndex = 0;
                                }
                                optionCategory = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category), categories, selectedCategoryIndex);
                                optionElement = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Element), elements, selectedElementIndex);
                            }
                            // Picking from the Element list only moves the selection; the loop
                            // then prompts again.
                            if (gs.OptionIndex() == optionElement)
                            {
                                selectedElementIndex = option.CurrentListOptionIndex;
                            }
                        }
                        else if (result == GetResult.String)
                        {
                            // Exact match of the trimmed text against the element names. Text that
                            // matches none is ignored and the prompt repeats.
                            int si = elements.IndexOf(gs.StringResult().Trim());
                            if (si >= 0)
                            {
                                selectedElementIndex = si;
                                break;
                            }
                        }
                        else break;
                    }

                    // Checked after the loop because Enter can end it on a category with no
                    // elements, where elements[selectedElementIndex] has nothing to index.
                    if (elements.Count == 0)
                    {
                        RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.ElementsNoneInCategory, categories[selectedCategoryIndex]));
                        return Result.Cancel;
                    }

                    // The category is looked up again by its name to get its Id. String1 carries
                    // the name of the element to remove.
                    var arguments = new AFCommandArguments
                    {
                        String1 = elements[selectedElementIndex],
                        CategoryId = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]).Id,
                        EventType = AFCommandTypes.ElementRemove
                    };
                    IxlaRia.IxlaRiaDoc.ExecuteCommand(arguments);
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.ElementRemoveReturn,
                        elements[selectedElementIndex], categories[selectedCategoryIndex]));

                    // Registered only after ExecuteCommand returns, so a removal that throws
                    // records no undo event.
                    RegisterUndoEvent();

                    // Remembered only on success. A cancelled or failed run leaves the previous
                    // value in place.
                    SelectedCategory = categories[selectedCategoryIndex];

                    return Result.Success;
                }
            }
            catch (AFException ex)
            {
                // AFException and ArgumentException are shown to the user and turned into Failure.
                // Any other exception propagates to Rhino.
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
