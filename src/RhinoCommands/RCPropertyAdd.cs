/*
 * Adds a named property to one element of one category through a Rhino command-line prompt.
 * RunCommand reads the sorted active category names, the chosen category's element names and the
 * active property type names, and picks a default in each. It then offers the three lists as
 * options on one GetString prompt. Picking another category rebuilds the element list. A typed
 * string ends the prompt and becomes the property name, and on success the three choices are kept
 * in instance fields for the next run.
 */
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace IxlaRia.RhinoCommands
{
	/// <summary>
	/// Command  class for IxlaRia property add command
	/// </summary>
	[Guid("58B80833-2B70-4875-941B-758665BFA206")]
	[CommandStyle(Style.None)]
	public class RCPropertyAdd : RCAbstract
	{
		private static RCPropertyAdd _Instance;
		/// <summary>
		/// These hold the remembered choices, matched as prefixes against freshly read lists on the
		/// next run; each is set after a success or reset to the first entry when no match is
		/// found.
		/// </summary>
		private string SelectedPropertyType;
		private string SelectedCategory;
		private string SelectedElement;

		/// <summary>
		/// Gets a description of the property add command object.
		/// </summary>
		public static RCPropertyAdd Instance
		{
			get { return _Instance; }
		}

		public RCPropertyAdd()
		{
			AFEnglishName = RCNames.AF_PropertyAdd.ToString();
			_Instance = this;
		}

		/// <summary>
		/// The english command name
		/// </summary>
		public override string EnglishName
		{
			get { return AFEnglishName; }
		}

		/// <summary>
		/// The local command name
		/// </summary>
		public override string LocalName
		{
			get
			{
				return AFEnglishName;
			}
		}

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			try
			{
				using (var gsa = new GetString())
				{
					gsa.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyAdd));
					gsa.AcceptNothing(false);
					//Get Category
					var categories = IxlaRia.IxlaRiaDoc.ListActiveCategoryNames().OrderBy(n => n).ToList();

					// With no categories there is nothing to add to, so the command ends as a
					// cancel rather than a failure.
					if (categories.Count <= 0)
					{
						RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia));
						return Result.Cancel;
					}
					// A non-empty SelectedCategoryName wins over the remembered SelectedCategory,
					// and either is matched as a culture-aware prefix where FindIndex takes the
					// first hit in sorted order. For example, with Doors, Walls, Windows and a
					// remembered "W", the index is 1 (Walls).
					int selectedCategoryIndex = 0;

					if (!string.IsNullOrEmpty(SelectedCategoryName))
					{
						selectedCategoryIndex = categories.FindIndex(x => x.StartsWith(SelectedCategoryName, System.StringComparison.CurrentCulture));
					}
					else if (SelectedCategory != null)
					{
						selectedCategoryIndex = categories.FindIndex(x => x.StartsWith(SelectedCategory, System.StringComparison.CurrentCulture));
					}

					// FindIndex gives -1 when nothing starts with the stored text, so the first
					// entry is used and remembered.
					if (selectedCategoryIndex < 0)
					{
						selectedCategoryIndex = 0;
						SelectedCategory = categories[selectedCategoryIndex];
					}

					// The element names depend on the category index, so this must follow the
					// category fallback above.
					var elementNames = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]).GetElementNames();
					var selectedElementIndex = 0;

					if (!string.IsNullOrEmpty(SelectedElementName))
					{
						selectedElementIndex = elementNames.FindIndex(x => x.StartsWith(SelectedElementName, System.StringComparison.CurrentCulture));
					}
					else if (SelectedElement != null)
					{
						selectedElementIndex = elementNames.FindIndex(x => x.StartsWith(SelectedElement, System.StringComparison.CurrentCulture));
					}

					if (selectedElementIndex < 0)
					{
						selectedElementIndex = 0;
						SelectedElement = elementNames[selectedElementIndex];
					}

					// These keep the document's order, unsorted, and only the remembered
					// SelectedPropertyType is matched against them.
					var propertyTypes = IxlaRia.IxlaRiaDoc.ListActivePropertyTypeNames();

					if (propertyTypes.Count <= 0)
					{
						RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyTypesNoneInIxlaRia));
						return Result.Cancel;
					}
					int selectedPropertyTypeIndex = 0;
					if (SelectedPropertyType != null)
					{
						selectedPropertyTypeIndex = propertyTypes.FindIndex(x => x.StartsWith(SelectedPropertyType, System.StringComparison.CurrentCulture));
					}

					if (selectedPropertyTypeIndex < 0)
					{
						selectedPropertyTypeIndex = 0;
						SelectedPropertyType = propertyTypes[selectedPropertyTypeIndex];
					}

					// The returned option indices are compared with OptionIndex in the loop to
					// tell which list was clicked.
					var categoryOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category), categories, selectedCategoryIndex);
					var elementOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Element), elementNames, selectedElementIndex);
					var propertyTypeOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.PropertyType), propertyTypes, selectedPropertyTypeIndex);

					while (true)
					{
						var getString = gsa.Get();

						// An empty answer gives no property name, so the command cancels.
						if (getString == GetResult.Nothing)
						{
							return Result.Cancel;
						}

						if (getString == GetResult.Option)
						{
							var option = gsa.Option();

							if (gsa.OptionIndex() == categoryOption)
							{
								// The element list changes with the category, so all options are
								// cleared and re-added in the same order. The element index is
								// kept as it was, unless it is past the end of the new list.
								selectedCategoryIndex = option.CurrentListOptionIndex;
								gsa.ClearCommandOptions();
								elementNames = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]).GetElementNames();
								// For example, element index 4 with a new three-element category
								// drops back to 0, while index 1 is kept.
								if (elementNames != null && selectedElementIndex >= elementNames.Count)
								{
									selectedElementIndex = 0;
								}
								categoryOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category), categories, selectedCategoryIndex);
								elementOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Element), elementNames, selectedElementIndex);
								propertyTypeOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.PropertyType), propertyTypes, selectedPropertyTypeIndex);
							}
							else if (gsa.OptionIndex() == elementOption)
							{
								selectedElementIndex = option.CurrentListOptionIndex;
							}
							else if (gsa.OptionIndex() == propertyTypeOption)
							{
								selectedPropertyTypeIndex = option.CurrentListOptionIndex;
							}
						}
						else
						{
							// A typed string ends the loop and is read later with StringResult as
							// the property name; any other result, such as a cancelled prompt,
							// cancels the command.
							if (getString == GetResult.String)
							{
								break;
							}
							return Result.Cancel;
						}
					}



					// The category is fetched again by name, and the element index is
					// range-checked because an empty element list leaves index 0 out of range.
					var category = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]);
					if (elementNames != null && elementNames.Count > selectedElementIndex)
					{
						if (category.TryGetElement(elementNames[selectedElementIndex], out var element))
						{

							var propertyType = IxlaRia.IxlaRiaDoc.GetPropertyType(propertyTypes[selectedPropertyTypeIndex]);
							var arguments = new AFCommandArguments()
							{
								String1 = gsa.StringResult(),
								CategoryId = category.Id,
								ElementId = element.Id,
								PropertyType = propertyType,
								EventType = AFCommandTypes.PropertyAdd,
							};

							IxlaRia.IxlaRiaDoc.ExecuteCommand(arguments);

							RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyAddReturn, arguments.String1, element.Name,
								category.Name));
							RegisterUndoEvent();

							// These are stored only after ExecuteCommand returns without throwing,
							// so the next run preselects this category, element and property type.
							SelectedCategory = categories[selectedCategoryIndex];
							SelectedElement = elementNames[selectedElementIndex];
							SelectedPropertyType = propertyTypes[selectedPropertyTypeIndex];
							return Result.Success;

						}
					}
					// This is reached when no element was found; an empty category is reported by
					// name, and Failure is returned below either way.
					if (!category.HasElements)
					{
						RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.ElementsNoneInCategory, category.Name));
					}
				}
				return Result.Failure;
			}
			catch (AFException afException)
			{
				// Domain and argument errors are shown to the user and end as Failure; other
				// exception types are not caught here.
				IxlaRiaUtilities.DisplayAFException(afException);
				return Result.Failure;
			}
			catch (System.ArgumentException systemException)
			{
				IxlaRiaUtilities.DisplaySystemException(systemException);
				return Result.Failure;
			}
		}

	}
}
