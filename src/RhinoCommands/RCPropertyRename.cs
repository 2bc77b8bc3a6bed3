/*
 * Rhino command that renames one property of one element within a category. It builds three linked
 * pick lists: categories, the elements of the picked category, and the property names of the
 * picked element. Each list is preselected from the shared selection on RCAbstract, else from this
 * instance's last successful pick, else its first entry. Changing the category or element rebuilds
 * the lists that depend on it, and typing a string ends the prompt with that string as the new
 * name. The rename is sent to the IxlaRia document as a PropertyRename command and registered for
 * undo, and the picks are stored for the next run.
 */
using System;
using System.Linq;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace IxlaRia.RhinoCommands
{
    [System.Runtime.InteropServices.Guid("6522EC91-5543-494C-84FD-59E0040044B6")]
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.None)]
    public class RCPropertyRename : RCAbstract
    {
        /// <summary>
        /// Full names from this instance's last successful rename. Each is matched as a prefix to
        /// preselect its list, but only when the matching shared selection on RCAbstract is empty.
        /// </summary>
        private string SelectedProperty;
        private string SelectedCategory;
        private string SelectedElement;

        /// <summary>
        /// The constructor sets this, so Instance returns the most recently constructed command
        /// object, or null before any exists.
        /// </summary>
        private static RCPropertyRename instance;
        public static RCPropertyRename Instance => instance;

        public RCPropertyRename() 
        { 
            AFEnglishName = RCNames.AF_PropertyRename.ToString();
            instance = this;
        }

        public override string EnglishName => AFEnglishName;

        /// <summary>
        /// Returns the English name whatever the Rhino language setting is.
        /// </summary>
        public override string LocalName
        {
            get
            {
                int languageId = Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier;
                return AFEnglishName;
            }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                // The names are sorted with the default string comparer. An empty list ends the
                // command with Cancel before any prompt is shown.
                var categories = IxlaRia.IxlaRiaDoc.ListActiveCategoryNames().OrderBy(n => n).ToList();
                if (!(categories.Count > 0))
                {
                    RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia));
                    return Result.Cancel;
                }
                // The shared selection is tried first, then this instance's last category, each as
                // a current-culture prefix where the first match wins. With ["Doors", "Walls"] and
                // shared name "Wa", i becomes 1. A name with no match gives -1, and the next block
                // turns that into 0 ("Doors").
                var i = 0;
                if (!string.IsNullOrEmpty(RCAbstract.SelectedCategoryName))
                {
                    i = categories.FindIndex(x => x.StartsWith(RCAbstract.SelectedCategoryName, StringComparison.CurrentCulture));
                    // The field keeps the shared name as given, not the full list entry it
                    // matched.
                    SelectedCategory = RCAbstract.SelectedCategoryName;
                }
                else if (SelectedCategory != null) i = categories.FindIndex(x => x.StartsWith(SelectedCategory, StringComparison.CurrentCulture));
                if( i < 0 )
                {
                    i = 0;
                    SelectedCategory = categories[i];
                }
                
                // Element names keep the order GetElementNames returns. If the category has no
                // elements, reading elemNames[0] throws ArgumentOutOfRangeException, which the
                // ArgumentException handler below reports.
                var elemNames = IxlaRia.IxlaRiaDoc.GetCategory(categories[i]).GetElementNames();
                var iElem = 0;
                if (!string.IsNullOrEmpty(RCAbstract.SelectedElementName))
                {
                    iElem = elemNames.FindIndex(x => x.StartsWith(RCAbstract.SelectedElementName, StringComparison.CurrentCulture));
                    SelectedElement = RCAbstract.SelectedElementName;
                }
                else if (SelectedElement != null) iElem = elemNames.FindIndex(x => x.StartsWith(SelectedElement, StringComparison.CurrentCulture));
                if (iElem < 0)
                {
                    iElem = 0;
                    SelectedElement = elemNames[iElem];
                }

                AFCategory cat = IxlaRia.IxlaRiaDoc.GetCategory(categories[i]);
                // If the element can't be resolved by name, no prompt is shown and the method
                // falls through to Failure.
                if (cat.TryGetElement(elemNames[iElem], out AFElement elem))
                {
                    // Property names follow the order of the element's Properties collection and
                    // are preselected by the same prefix rule.
                    var props = elem.Properties.Select(p => p.Value.Name).ToList();
                    int iProp = 0;
                    if (!string.IsNullOrEmpty(RCAbstract.SelectedPropertyName))
                    {
                        iProp = props.FindIndex(x => x.StartsWith(RCAbstract.SelectedPropertyName, StringComparison.CurrentCulture));
                        SelectedProperty = RCAbstract.SelectedPropertyName;
                    }
                    else if (SelectedProperty != null) iProp = props.FindIndex(x => x.StartsWith(SelectedProperty, StringComparison.CurrentCulture));
                    if (iProp < 0)
                    {
                        iProp = 0;
                        SelectedProperty = props[iProp];
                    }

                    using (GetString gs = new GetString())
                    {
                        gs.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyRename));
                        // Empty input is not accepted as an answer to this prompt.
                        gs.AcceptNothing(false);
                        int categoryOptionIndex = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category), categories, i);
                        int elementOptionIndex = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Element), elemNames, iElem);
                        // AddOptionList returns each option's index in the prompt. The loop
                        // compares gs.OptionIndex() with these indexes to tell which list the user
                        // changed.
                        int propertyOptionIndex = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Property), props, iProp);

                        for( ; ;)
                        {
                            GetResult get_rc = gs.Get();
                            if (get_rc == GetResult.Nothing) return Result.Nothing;
                            if (get_rc == Rhino.Input.GetResult.Option)
                            {
                                var option = gs.Option();
                                if (gs.OptionIndex() == categoryOptionIndex)
                                {
                                    // Picking a different category resets the element and property
                                    // picks to 0, because the old indexes point into the previous
                                    // category's lists. Re-picking the same category keeps them.
                                    bool bReset = false;
                                    if (i != option.CurrentListOptionIndex) bReset = true;
                                    i = option.CurrentListOptionIndex;
                                    // All options are cleared and re-added so the element and
                                    // property lists can be rebuilt. The three option indexes are
                                    // then reassigned from the new AddOptionList calls.
                                    gs.ClearCommandOptions();
                                    categoryOptionIndex = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category), categories, i);

                                    elemNames = IxlaRia.IxlaRiaDoc.GetCategory(categories[i]).GetElementNames();
                                    if (bReset)
                                    {
                                        iElem = 0;
                                        iProp = 0;
                                    }
                                    elementOptionIndex = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Element), elemNames, iElem);
                                    cat = IxlaRia.IxlaRiaDoc.GetCategory(categories[i]);
                                    // The element is found by a case-insensitive name match,
                                    // taking the first hit.
                                    elem = (from e in cat.Elements where e.Value.Name.Equals(elemNames[iElem], StringComparison.CurrentCultureIgnoreCase) select e.Value).FirstOrDefault();

                                    props = elem.Properties.Select(p => p.Value.Name).ToList();
                                    propertyOptionIndex = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Property), props, iProp);
                                }
                                else if (gs.OptionIndex() == elementOptionIndex)
                                {
                                    // Changing the element resets only the property pick. The
                                    // category list is re-added with its current index so that all
                                    // three options stay in the prompt.
                                    bool bReset = false;
                                    if (iElem != option.CurrentListOptionIndex) bReset = true;
                                    iElem = option.CurrentListOptionIndex;

                                    gs.ClearCommandOptions();
                                    categoryOptionIndex = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category), categories, i);
                                    elemNames = IxlaRia.IxlaRiaDoc.GetCategory(categories[i]).GetElementNames();
                                    elementOptionIndex = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Element), elemNames, iElem);
                                    if (bReset) iProp = 0;

                                    cat = IxlaRia.IxlaRiaDoc.GetCategory(categories[i]);
                                    elem = (from e in cat.Elements where e.Value.Name.Equals(elemNames[iElem], StringComparison.CurrentCultureIgnoreCase) select e.Value).FirstOrDefault();

                                    props = elem.Properties.Select(p => p.Value.Name).ToList();
                                    propertyOptionIndex = gs.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Property), props, iProp);
                                }
                                else if (gs.OptionIndex() == propertyOptionIndex)
                                {
                                    iProp = option.CurrentListOptionIndex;
                                }
                            }
                            else if (get_rc == Rhino.Input.GetResult.String) break;
                            else return Result.Cancel;
                        }

                        // The category and element are resolved again from the final picks. If
                        // TryGetElement fails, the method returns Failure.
                        cat = IxlaRia.IxlaRiaDoc.GetCategory(categories[i]);
                        if (cat.TryGetElement(elemNames[iElem], out elem))
                        {
                            // String1 carries the new name typed at the prompt and String2 the
                            // current property name. The element and category are passed by Id.
                            AFCommandArguments args = new AFCommandArguments
                            {
                                String1 = gs.StringResult(),
                                String2 = props[iProp],

                                ElementId = elem.Id,
                                CategoryId = cat.Id,
                                EventType = AFCommandTypes.PropertyRename
                            };
                            IxlaRia.IxlaRiaDoc.ExecuteCommand(args);
                            RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyRenameReturn, args.String2, args.String1));
                            // This runs only after ExecuteCommand returns, so an exception thrown
                            // by the rename skips both the undo record and the stored picks.
                            RegisterUndoEvent();

                            // These full list entries become the prefixes used for preselection on
                            // the next run when no shared selection is set.
                            SelectedCategory = categories[i];
                            SelectedElement = elemNames[iElem];
                            SelectedProperty = props[iProp];

                            return Result.Success;
                        }
                    }
                }
                
                return Result.Failure;
            }
            catch (AFException ex)
            {
                // Kernel errors and argument errors, including out-of-range list indexes, are
                // shown to the user and reported as Failure.
                IxlaRiaUtilities.DisplayAFException(ex);
                return Result.Failure;
            }
            catch (ArgumentException ex)
            {
                IxlaRiaUtilities.DisplaySystemException(ex);
                return Result.Failure;
            }
        }
    }
}
