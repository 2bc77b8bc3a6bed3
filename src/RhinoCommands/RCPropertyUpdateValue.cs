using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using static IxlaRia.IxlaRia;

namespace IxlaRia.RhinoCommands
{
    /// <summary>
    /// Rhino identifies the command by this fixed Guid, so changing it makes Rhino see a new
    /// command and drops existing aliases or references to the old one.
    /// </summary>
    [Guid("064B85C2-92FC-4420-907B-2059B8A5A1E9")]
    public class RCPropertyUpdateValue : RCAbstract
    {
        #region Private fields

        #region Selection flags

        /// <summary>
        /// These hold the last category, element and property used by this command. They live on
        /// the single instance, so they carry over between runs and seed the next command-line
        /// prompt.
        /// </summary>
        private string SelectedCategory;
        private string SelectedElement;
        private string SelectedProperty;

        #endregion Selection flags

        #endregion Private fields

        #region Singleton

        public static RCPropertyUpdateValue Instance => instance;

        private static RCPropertyUpdateValue instance;

        /// <summary>
        /// Rhino constructs the command once when the plug-in loads. Storing this in the static
        /// field lets the panel reach the same object, with its remembered selection, through
        /// Instance.
        /// </summary>
        public RCPropertyUpdateValue()
        {
            AFEnglishName = RCNames.AF_PropertyUpdateValue.ToString();
            instance = this;
        }

        #endregion Singleton

        #region Command's main entry point

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                AFCategory category = null;
                AFElement element = null;
                AFProperty property = null;

                #region UI work flow

                // A colour change from the panel skips this branch and goes through the
                // command-line flow, where the colour option and the Nothing result are handled.
                if (IsUIUpdate && !IsColour)
                {
                    // The panel is expected to have set the three names and NewValue first. If a
                    // lookup misses, element or property stays null and the next member access
                    // throws NullReferenceException, which neither catch block handles.
                    category = IxlaRiaDoc.GetCategory(RCAbstract.SelectedCategoryName);
                    category.TryGetElement(RCAbstract.SelectedElementName, out element);
                    element.TryGetProperty(RCAbstract.SelectedPropertyName, out property);

                    // Direct update from UI
                    AFCommandArguments aFCommandArguments = new AFCommandArguments
                    {
                        EventType = AFCommandTypes.PropertyUpdateValue,
                        OldData = property.Value,
                        NewData = RCPropertyUpdateValue.NewValue,
                        IsUIUpdate = true,
                        CategoryId = category.Id,
                        ElementId = element.Id,
                        PropertyId = property.Id,
                    };

                    // OldData is read from property.Value before execution so the change can be
                    // undone. Executing first would record the new value as the old one.
                    IxlaRiaDoc.ExecuteCommand(aFCommandArguments);

                    // The undo event is registered only after the command has run. An exception
                    // from ExecuteCommand therefore leaves no undo record.
                    RegisterUndoEvent();

                    SelectedCategory = category.Name;
                    SelectedElement = element.Name;
                    SelectedProperty = property.Name;

                    return Result.Success;
                }

                #endregion UI work flow

                #region Interactive (CUI) work flow

                using (GetString gs = new GetString())
                {
                    gs.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.PropertyUpdateValue));

                    // Accepting an empty entry lets Enter finish the prompt without typed text.
                    // The loop treats that as a request to use the colour option for colour
                    // properties and as no change for all other types.
                    gs.AcceptNothing(true);

                    // Get List of active categories in IxlaRia
                    List<string> names = IxlaRiaDoc.ListActiveCategoryNames().OrderBy(n => n).ToList();

                    // If there are no active categories, names is empty and names[categoryIndex] below
                    // would throw, so the command stops here.
                    if (names.Count <= 0)
                    {

                        RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia));
                        return Result.Cancel;
                    }

                    // Start with the first valid category name
                    int categoryIndex = 0, elementIndex = 0, propertyIndex = 0;

                    // Initial indexes for the list options, category, element, property and colour.
                    int catCombo = 0, eleCombo = 0, propCombo = 0, colorOption = 0;

                    // This transparent black colour is the fallback if the property's stored value
                    // is not an AFColour.
                    OptionColor color = new OptionColor(Color.FromArgb(0, 0, 0, 0));

                    List<string> elNames = new List<string>();
                    List<string> prNames = new List<string>();

                    // A name the panel supplies takes priority over the name remembered from the
                    // last run. Matching is by prefix, so "Wa" selects the first sorted name that
                    // starts with "Wa", and a miss gives -1.
                    if (!string.IsNullOrEmpty(RCAbstract.SelectedCategoryName))
                    {
                        // Perform a search for the match for first value starting with the entred string
                        categoryIndex = names.FindIndex(x => x.StartsWith(RCAbstract.SelectedCategoryName, StringComparison.CurrentCulture));
                    }
                    else if (SelectedCategory != null)
                    {
                        // Perform a search for the match for first value starting with the last used value
                        categoryIndex = names.FindIndex(x => x.StartsWith(SelectedCategory, StringComparison.CurrentCulture));
                    }

                    // Start with the first Category as default if there is no match
                    if (categoryIndex < 0)
                    {
                        categoryIndex = 0;
                    }

                    // AddOptionList returns the option's index in the current option set. That
                    // index is compared against gs.OptionIndex() later, so it must be refreshed
                    // whenever the options are rebuilt.
                    catCombo = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Category), names, categoryIndex);

                    // Get category from active categories
                    category = IxlaRiaDoc.GetCategory(names[categoryIndex]);

                    // Get list of element names for the selected Category
                    elNames = category.ListElementNames();

                    // Check if there is any Element to deal with
                    if (elNames.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(RCAbstract.SelectedElementName))
                        {
                            // Perform a search for the match for first value starting with the entred string
                            elementIndex = elNames.FindIndex(x => x.StartsWith(RCAbstract.SelectedElementName, StringComparison.CurrentCulture));
                        }
                        else if (SelectedElement != null)
                        {
                            // Perform a search for the match for first value starting with the last used value
                            elementIndex = elNames.FindIndex(x => x.StartsWith(SelectedElement, StringComparison.CurrentCulture));
                        }

                        // The element list is added before a negative elementIndex is reset to 0 below.
                        // On a miss, AddOptionList is called with -1 as the current index.
                        eleCombo = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Element), elNames, elementIndex);

                        // Initial value is the first element in the list
                        if (elementIndex < 0)
                        {
                            elementIndex = 0;
                        }

                        // If the category has no elements, element stays null. A later Enter then
                        // reaches the null check after the loop and returns Failure.
                        if (category.TryGetElement(elNames[elementIndex], out element))
                        {
                            prNames = element.ListPropertyNames();

                            // Store last selected Element
                            SelectedElement = element.Name;

                            // Check if there is any properties to deal with
                            if (prNames.Count > 0)
                            {
                                if (!string.IsNullOrEmpty(RCAbstract.SelectedPropertyName))
                                {
                                    // Perform a search for the match for first value starting with the entred string
                                    propertyIndex = prNames.FindIndex(x => x.StartsWith(RCAbstract.SelectedPropertyName, StringComparison.CurrentCulture));
                                }
                                else if (SelectedProperty != null)
                                {
                                    // Perform a search for the match for first value starting with the last used value
                                    propertyIndex = prNames.FindIndex(x => x.StartsWith(SelectedProperty, StringComparison.CurrentCulture));
                                }

                                // Initial value is the first property in the list
                                if (propertyIndex < 0)
                                {
                                    propertyIndex = 0;
                                }

                                propCombo = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Property), prNames, propertyIndex);

                                property = element.GetProperty(prNames[propertyIndex]);

                                // Store last selected Property
                                SelectedProperty = property.Name;

                                // Only Colour adds an extra option, filled from the current stored
                                // colour so the picker opens on that colour. The other types are
                                // read from the typed string after the loop.
                                switch (property.PropertyType.BaseType)
                                {
                                    case AFPropertyBaseType.Boolean:
                                        // Boolean option
                                        break;

                                    case AFPropertyBaseType.Colour:
                                        // Colour option
                                        color = new OptionColor(Color.FromArgb(0, 0, 0, 0));
                                        object v = property.Value;
                                        if (v is AFColour temp)
                                        {
                                            color = new OptionColor((Color)temp);
                                        }
                                        // AddOptionColor keeps a reference to color, and after the
                                        // user picks a colour, color.CurrentValue holds the
                                        // choice. That value is read after the loop when no RGBA
                                        // text is typed.
                                        colorOption = gs.AddOptionColor(GetTranslationString(RC_Lang_CommandOption.Colour), ref color);
                                        break;

                                    case AFPropertyBaseType.DateTime:
                                    case AFPropertyBaseType.Double:
                                    case AFPropertyBaseType.Integer:
                                    case AFPropertyBaseType.String:
                                        break;

                                    default:
                                        break;
                                }
                            }
                        }
                    }

                    // Every option change clears and rebuilds the whole option list, because
                    // option indexes shift when the element or property list changes length. Only
                    // a string or Enter ends the loop.
                    while (true)
                    {
                        // Perform the get operation. This will prompt the user to input a string, but also
                        // allow for command line options defined above.
                        GetResult rc = gs.Get();

                        if (rc == GetResult.Cancel)
                        {
                            return Result.Cancel;
                        }

                        // An option was selected.
                        if (rc == GetResult.Option)
                        {
                            CommandLineOption cmdOption = gs.Option();

                            if (gs.OptionIndex() == catCombo)
                            {
                                // new category has been chosen
                                categoryIndex = cmdOption.CurrentListOptionIndex;
                                // The options are cleared because the new category can have a
                                // different number of elements and properties. Every index stored
                                // from before the rebuild is stale.
                                gs.ClearCommandOptions();

                                catCombo = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Category), names, categoryIndex);

                                category = IxlaRiaDoc.GetCategory(names[categoryIndex]);
                                // This branch calls GetElementNames, while the first setup calls
                                // ListElementNames.
                                elNames = category.GetElementNames();
                                // Nothing of the old category is kept: a category with no
                                // elements, or an element with no properties, ends in Failure.
                                element = null;
                                property = null;

                                if (elNames.Count > 0)
                                {
                                    // Initial value is through the search starting point "last match"
                                    if (!string.IsNullOrEmpty(RCAbstract.SelectedElementName))
                                    {
                                        // Perform a search for the match for first value starting with the entred string
                                        elementIndex = elNames.FindIndex(x => x.StartsWith(RCAbstract.SelectedElementName, StringComparison.CurrentCulture));
                                    }
                                    else if (SelectedElement != null)
                                    {
                                        // Perform a search for the match for first value starting with the last used value
                                        elementIndex = elNames.FindIndex(x => x.StartsWith(SelectedElement, StringComparison.CurrentCulture));
                                    }
                                    if (elementIndex < 0)
                                    {
                                        // Initial value is the first items in the list
                                        elementIndex = 0;
                                    }

                                    eleCombo = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Element), elNames, elementIndex);

                                    if (category.TryGetElement(elNames[elementIndex], out element))
                                    {
                                        // Store last selected Element
                                        SelectedElement = element.Name;

                                        //Get list of property names
                                        prNames = element.ListPropertyNames();

                                        // Check if there is any Property to deal with
                                        if (prNames.Count > 0)
                                        {
                                            // Get starting index from the last successful used
                                            // Initial value is through the search starting point "last match"
                                            if (!string.IsNullOrEmpty(RCAbstract.SelectedPropertyName))
                                            {
                                                // Perform a search for the match for first value starting with the entred string
                                                propertyIndex = prNames.FindIndex(x => x.StartsWith(RCAbstract.SelectedPropertyName, StringComparison.CurrentCulture));
                                            }
                                            else if (SelectedProperty != null)
                                            {
                                                // Perform a search for the match for first value starting with the last used value
                                                propertyIndex = prNames.FindIndex(x => x.StartsWith(SelectedProperty, StringComparison.CurrentCulture));
                                            }
                                            if (propertyIndex < 0)
                                            {
                                                // Initial value is the first items in the list
                                                propertyIndex = 0;
                                            }

                                            propCombo = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Property), prNames, propertyIndex);

                                            property = element.GetProperty(prNames[propertyIndex]);

                                            // Store last selected Property
                                            SelectedProperty = property.Name;

                                            switch (property.PropertyType.BaseType)
                                            {
                                                case AFPropertyBaseType.Boolean:
                                                    // Boolean option
                                                    break;

                                                case AFPropertyBaseType.Colour:
                                                    // Colour option
                                                    color = new OptionColor(Color.FromArgb(0, 0, 0, 0));
                                                    object v = property.Value;
                                                    if (v is AFColour temp)
                                                    {
                                                        color = new OptionColor((Color)temp);
                                                    }
                                                    colorOption = gs.AddOptionColor(GetTranslationString(RC_Lang_CommandOption.Colour), ref color);
                                                    break;

                                                case AFPropertyBaseType.DateTime:
                                                case AFPropertyBaseType.Double:
                                                case AFPropertyBaseType.Integer:
                                                case AFPropertyBaseType.String:
                                                    break;

                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (gs.OptionIndex() == eleCombo)
                            {
                                // new element has been chosen
                                elementIndex = cmdOption.CurrentListOptionIndex;
                                // The category list is re-added with categoryIndex, so choosing a new
                                // element keeps the category selection.
                                gs.ClearCommandOptions();

                                catCombo = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Category), names, categoryIndex);
                                eleCombo = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Element), elNames, elementIndex);
                                // The old element's property is not kept for the new element.
                                property = null;

                                // Check if there is any Element to deal with
                                if (category.TryGetElement(elNames[elementIndex], out element))
                                {
                                    // Store last selected Element
                                    SelectedElement = element.Name;

                                    //Get list of property names
                                    prNames = element.ListPropertyNames();

                                    // Check if there is any Property to deal with
                                    if (prNames.Count > 0)
                                    {
                                        // Get starting index from the last successful used
                                        // Initial value is through the search starting point "last match"
                                        if (!string.IsNullOrEmpty(RCAbstract.SelectedPropertyName))
                                        {
                                            // Perform a search for the match for first value starting with the entred string
                                            propertyIndex = prNames.FindIndex(x => x.StartsWith(RCAbstract.SelectedPropertyName, StringComparison.CurrentCulture));
                                        }
                                        else if (SelectedProperty != null)
                                        {
                                            // Perform a search for the match for first value starting with the last used value
                                            propertyIndex = prNames.FindIndex(x => x.StartsWith(SelectedProperty, StringComparison.CurrentCulture));
                                        }
                                        if (propertyIndex < 0)
                                        {
                                            // Initial value is the first items in the list
                                            propertyIndex = 0;
                                        }

                                        propCombo = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Property), prNames, propertyIndex);

                                        property = element.GetProperty(prNames[propertyIndex]);

                                        // Store last selected Property
                                        SelectedProperty = property.Name;

                                        switch (property.PropertyType.BaseType)
                                        {
                                            case AFPropertyBaseType.Boolean:
                                                // Boolean option
                                                break;

                                            case AFPropertyBaseType.Colour:
                                                // Colour option
                                                color = new OptionColor(Color.FromArgb(0, 0, 0, 0));
                                                object v = property.Value;
                                                if (v is AFColour temp)
                                                {
                                                    color = new OptionColor((Color)temp);
                                                }
                                                colorOption = gs.AddOptionColor(GetTranslationString(RC_Lang_CommandOption.Colour), ref color);
                                                break;

                                            case AFPropertyBaseType.DateTime:
                                            case AFPropertyBaseType.Double:
                                            case AFPropertyBaseType.Integer:
                                            case AFPropertyBaseType.String:
                                                break;

                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                            else if (gs.OptionIndex() == propCombo)
                            {
                                // new property has been chosen
                                propertyIndex = cmdOption.CurrentListOptionIndex;
                                // Choosing a property rebuilds all three lists but keeps elNames
                                // and prNames from the last selection, so they must still match
                                // the current category and element.
                                gs.ClearCommandOptions();

                                catCombo = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Category), names, categoryIndex);
                                eleCombo = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Element), elNames, elementIndex);
                                propCombo = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Property), prNames, propertyIndex);

                                property = element.GetProperty(prNames[propertyIndex]);

                                // Store last selected Property
                                SelectedProperty = property.Name;

                                switch (property.PropertyType.BaseType)
                                {
                                    case AFPropertyBaseType.Boolean:
                                        // Boolean option
                                        break;

                                    case AFPropertyBaseType.Colour:
                                        // Colour option
                                        color = new OptionColor(Color.FromArgb(0, 0, 0, 0));
                                        object v = property.Value;
                                        if (v is AFColour temp)
                                        {
                                            color = new OptionColor((Color)temp);
                                        }
                                        colorOption = gs.AddOptionColor(GetTranslationString(RC_Lang_CommandOption.Colour), ref color);
                                        break;

                                    case AFPropertyBaseType.DateTime:
                                    case AFPropertyBaseType.Double:
                                    case AFPropertyBaseType.Integer:
                                    case AFPropertyBaseType.String:
                                        break;

                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                // Other options, such as picking in the colour option, only update
                                // their own value. The loop then prompts again without rebuilding.
                                continue;
                            }
                        }
                        else
                        {
                            if (rc == GetResult.Nothing)
                            {
                                // For colour, Enter confirms the picked colour. For other types,
                                // an empty entry leaves the value unchanged and the command
                                // reports Nothing. With no property it goes on to the Failure
                                // below.
                                if (property == null || property.PropertyType.BaseType == AFPropertyBaseType.Colour)
                                {
                                    break;
                                }
                                else
                                {
                                    return Result.Nothing;
                                }
                            }
                            else
                            {
                                if (rc == GetResult.String)
                                {
                                    break;
                                }
                            }
                        }
                    }//while

                    // If user clicked OK or pressed Enter.
                    if (category != null && element != null && property != null)
                    {
                        // If parsing fails, newValue stays the typed text, which the kernel
                        // refuses as a value of the wrong type.
                        object newValue = gs.StringResult();

                        switch (property.PropertyType.BaseType)
                        {
                            case AFPropertyBaseType.Boolean:
                                // Besides bool.TryParse forms such as "true" and "False", "1" and
                                // "0" are accepted. Any other text is left as typed.
                                if (bool.TryParse(gs.StringResult(), out bool tempVar))
                                {
                                    newValue = tempVar;
                                }
                                else if (gs.StringResult().Equals("0"))
                                {
                                    newValue = false;
                                }
                                else if (gs.StringResult().Equals("1"))
                                {
                                    newValue = true;
                                }
                                break;

                            case AFPropertyBaseType.Colour:
                                // Typed colours use underscore-separated components in R_G_B_A
                                // order. For example, "255_0_0_128" gives r=255, g=0, b=0, a=128.
                                // Note that Color.FromArgb takes its first argument as alpha, so
                                // the first number becomes alpha. Values outside 0–255 make
                                // FromArgb throw ArgumentException, which the catch blocks do not
                                // cover.
                                string[] rgba = gs.StringResult().Split(new char[] { '_' });
                                if (rgba.Length == 4 &&
                                    int.TryParse(rgba[0], out int r) && int.TryParse(rgba[1], out int g) && int.TryParse(rgba[2], out int b) && int.TryParse(rgba[3], out int a))
                                {
                                    newValue = new AFColour(Color.FromArgb(r, g, b, a));
                                }
                                else
                                {
                                    // Text that does not parse as four integers, including an
                                    // empty entry, falls back to the colour picked through the
                                    // option.
                                    newValue = new AFColour(color.CurrentValue);
                                }
                                break;

                            case AFPropertyBaseType.DateTime:
                                // DateTime.TryParse and double.TryParse use the current culture,
                                // so the decimal separator and date order follow the user's
                                // locale.
                                if (DateTime.TryParse(gs.StringResult(), out DateTime dateTempVar))
                                {
                                    newValue = dateTempVar;
                                }
                                break;

                            case AFPropertyBaseType.Double:
                                if (double.TryParse(gs.StringResult(), out double doubleTempVar1))
                                {
                                    newValue = doubleTempVar1;
                                }
                                break;

                            case AFPropertyBaseType.Integer:
                                if (int.TryParse(gs.StringResult(), out int intTempVar1))
                                {
                                    newValue = intTempVar1;
                                }
                                break;

                            case AFPropertyBaseType.String:
                                newValue = gs.StringResult();
                                break;

                            default:
                                break;
                        }

                        AFCommandArguments aFCommandArguments = new AFCommandArguments
                        {
                            EventType = AFCommandTypes.PropertyUpdateValue,
                            OldData = property.Value,
                            NewData = newValue,
                            IsUIUpdate = false,
                            CategoryId = category.Id,
                            ElementId = element.Id,
                            PropertyId = property.Id,
                        };

                        IxlaRiaDoc.ExecuteCommand(aFCommandArguments);

                        RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.PropertyUpdateValueReturn));

                        RegisterUndoEvent();

                        // The names are stored only after a successful run. The next prompt then
                        // preselects this category, element and property.
                        SelectedCategory = category.Name;
                        SelectedElement = element.Name;
                        SelectedProperty = property.Name;

                        return Result.Success;
                    }
                    else
                    {
                        return Result.Failure;
                    }
                }

                #endregion Interactive (CUI) work flow
            }
            catch (ArgumentNullException ex)
            {
                IxlaRiaUtilities.DisplaySystemException(ex);
                return Result.Failure;
            }
            catch (AFException ex)
            {
                IxlaRiaUtilities.DisplayAFException(ex);
                return Result.Failure;
            }
        }

        #endregion Command's main entry point

        #region Command requests

        public override string EnglishName { get { return AFEnglishName; } }

        public override string LocalName
        {
            get
            {
                // Every language identifier currently falls through to the English name.
                switch (Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier)
                {
                    default:
                        return AFEnglishName;
                }
            }
        }

        #endregion Command requests

        #region Command relevant field variables

        /// <summary>
        /// These are static and are set by the panel before it runs the command. They are not reset
        /// here, so a value left over from one panel update also shapes the next run.
        /// </summary>
        internal static bool IsUIUpdate { get; set; }
        internal static bool IsColour { get; set; }
        internal static object NewValue { get; set; }

        #endregion Command relevant field variables
    }
}
