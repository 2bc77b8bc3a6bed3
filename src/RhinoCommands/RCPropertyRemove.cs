/*
 * Removes one property from one element of one category through a Rhino command-line prompt.
 * RunCommand resolves the category, element and property lists before the prompt opens and offers
 * all three as options on a GetString prompt that accepts an empty answer. Changing the category
 * or element rebuilds the later lists and reloads the element, because the property list is read
 * from it. An empty Enter or a typed property name ends the loop, and the chosen name is sent to
 * ExecuteCommand as a removal event.
 */
using System.Linq;
using System.Runtime.InteropServices;
using Rhino;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;

namespace IxlaRia.RhinoCommands
{
	/// <summary>
	/// Command  class for IxlaRia property remove command
	/// </summary>
	[Guid("DFA15BCB-1316-461E-8580-B12819985652")]
	[CommandStyle(Style.None)]
	public class RCPropertyRemove : RCAbstract
	{
		private static RCPropertyRemove _Instance;
		/// <summary>
		/// These hold the remembered choices, matched as prefixes on the next run; each is set
		/// after a success, from a non-empty name override, or to the first entry when no match is
		/// found.
		/// </summary>
		private string SelectedProperty;
		private string SelectedCategory;
		private string SelectedElement;

		/// <summary>
		/// Gets a description of the property remove command object.
		/// </summary>
		public static RCPropertyRemove Instance
		{
			get { return _Instance; }
		}

		public RCPropertyRemove()
		{
			AFEnglishName = RCNames.AF_PropertyRemove.ToString();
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
			AFCategory category;
			try
			{
				var categories = IxlaRia.IxlaRiaDoc.ListActiveCategoryNames().OrderBy(n => n).ToList();

				if (categories.Count <= 0)
				{
					RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia));
					return Result.Cancel;
				}
				int selectedCategoryIndex = 0;

				// A non-empty SelectedCategoryName overrides and is also copied into
				// SelectedCategory, so it is remembered even before the command succeeds.
				if (!string.IsNullOrEmpty(SelectedCategoryName))
				{
					selectedCategoryIndex = categories.FindIndex(x => x.StartsWith(SelectedCategoryName, System.StringComparison.CurrentCulture));
					SelectedCategory = SelectedCategoryName;
				}
				else if (SelectedCategory != null)
				{
					selectedCategoryIndex = categories.FindIndex(x => x.StartsWith(SelectedCategory, System.StringComparison.CurrentCulture));
				}

				// FindIndex gives -1 when no name starts with the stored text, so the first sorted
				// category is taken and remembered.
				if (selectedCategoryIndex < 0)
				{
					selectedCategoryIndex = 0;
					SelectedCategory = categories[selectedCategoryIndex];
				}

				var elementNames = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]).GetElementNames();
				var selectedElementIndex = 0;

				if (!string.IsNullOrEmpty(SelectedElementName))
				{
					selectedElementIndex = elementNames.FindIndex(x => x.StartsWith(SelectedElementName, System.StringComparison.CurrentCulture));
					SelectedElement = SelectedElementName;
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

				// TryGetElement must find the chosen name for the prompt to open at all; otherwise
				// RunCommand falls through to Failure without prompting.
				category = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]);
				if (category.TryGetElement(elementNames[selectedElementIndex], out var element))
				{
					// Names come from the element's Properties values in stored order, so
					// propertyIndex points into this list and must be refreshed whenever the
					// element changes.
					var properties = element.Properties.Select(p => p.Value.Name).ToList();
					var propertyIndex = 0;
					// This follows the same override-then-remembered rule: for example, properties
					// Area, Height, Width with SelectedPropertyName "H" give index 1.
					if (!string.IsNullOrEmpty(SelectedPropertyName))
					{
						propertyIndex = properties.FindIndex(x => x.StartsWith(SelectedPropertyName, System.StringComparison.CurrentCulture));
						SelectedProperty = SelectedPropertyName;
					}
					else if (SelectedProperty != null)
					{
						propertyIndex = properties.FindIndex(x => x.StartsWith(SelectedProperty, System.StringComparison.CurrentCulture));
					}

					if (propertyIndex < 0)
					{
						propertyIndex = 0;
						SelectedProperty = properties[propertyIndex];
					}

					using (var gsa = new GetString())
					{
						gsa.SetCommandPrompt(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyRemove));
						// An empty answer is accepted here, so pressing Enter removes the property
						// currently chosen in the option list.
						gsa.AcceptNothing(true);

						var categoryOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category), categories, selectedCategoryIndex);
						var elementOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Element), elementNames, selectedElementIndex);
						var propertyOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Property), properties, propertyIndex);

						while (true)
						{
							var getString = gsa.Get();
							if (getString == GetResult.Nothing)
							{
								// Ending on Nothing keeps the option list's propertyIndex as the
								// one to remove.
								break;
							}

							if (getString == GetResult.Option)
							{
								var option = gsa.Option();

								if (gsa.OptionIndex() == categoryOption)
								{
									// Element and property indices reset only when a different
									// category is picked; picking the same one again keeps them.
									var newCategoryIndex = false;
									if (selectedCategoryIndex != option.CurrentListOptionIndex)
									{
										newCategoryIndex = true;
									}

									selectedCategoryIndex = option.CurrentListOptionIndex;
									gsa.ClearCommandOptions();
									categoryOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category), categories,
										selectedCategoryIndex);
									elementNames = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]).GetElementNames();
									if (newCategoryIndex)
									{
										selectedElementIndex = 0;
										propertyIndex = 0;
									}
									elementOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Element), elementNames, selectedElementIndex);

									category = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]);
									// The element is found by a case-insensitive name match, and
									// its property names replace the old list so the property
									// option shows this element's names.
									element = category.Elements.FirstOrDefault(e => e.Value.Name.Equals(elementNames[selectedElementIndex], System.StringComparison.CurrentCultureIgnoreCase)).Value;

									properties = element.Properties.Select(p => p.Value.Name).ToList();
									propertyOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Property), properties, propertyIndex);
								}

								else if (gsa.OptionIndex() == elementOption)
								{
									var newElementIndex = false;
									// As with the category, the property index resets only when a
									// different element is chosen, and element names are read
									// again for the unchanged category.
									if (selectedElementIndex != option.CurrentListOptionIndex)
									{
										newElementIndex = true;
									}

									selectedElementIndex = option.CurrentListOptionIndex;
									gsa.ClearCommandOptions();
									categoryOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Category), categories, selectedCategoryIndex);
									elementNames = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]).GetElementNames();
									elementOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Element), elementNames, selectedElementIndex);

									if (newElementIndex)
									{
										propertyIndex = 0;
									}

									category = IxlaRia.IxlaRiaDoc.GetCategory(categories[selectedCategoryIndex]);
									element = category.Elements.FirstOrDefault(e => e.Value.Name.Equals(elementNames[selectedElementIndex], System.StringComparison.CurrentCultureIgnoreCase)).Value;

									properties = element.Properties.Select(p => p.Value.Name).ToList();
									propertyOption = gsa.AddOptionList(IxlaRia.GetTranslationString(RC_Lang_CommandOption.Property), properties, propertyIndex);
								}

								else if (gsa.OptionIndex() == propertyOption)
								{
									propertyIndex = option.CurrentListOptionIndex;
								}
							}
							else
							{
								// Typed text selects the property of that exact name, or
								// prompts again if there is none.
								if (getString == GetResult.String)
								{
									// IndexOf compares the trimmed text exactly, case included:
									// with Area and Width, " Width " gives 1 and ends the loop,
									// while "width" gives -1 and the prompt repeats.
									int si = properties.IndexOf(gsa.StringResult().Trim());
									if (si >= 0)
									{
										propertyIndex = si;
										break;
									}
								}
								else
								{
									// Any other result, such as a cancelled prompt, cancels the
									// command.
									return Result.Cancel;
								}
							}
						}

						// category and element hold the last ones loaded in the loop, so the
						// removal targets what the options showed when the loop ended.
						if (category != null && element != null)
						{
							// The property is identified by name in String1, with the category and
							// element passed by Id.
							var arguments = new AFCommandArguments()
							{
								String1 = properties[propertyIndex],
								CategoryId = category.Id,
								ElementId = element.Id,
								EventType = AFCommandTypes.PropertyRemove,
							};

							IxlaRia.IxlaRiaDoc.ExecuteCommand(arguments);
							RhinoApp.WriteLine(IxlaRia.GetTranslationString(RC_Lang_CommandPrompt.PropertyRemoveReturn, arguments.String1,
								element.Name,
								category.Name));
							RegisterUndoEvent();
							// These are stored only after ExecuteCommand returns without throwing,
							// so the next run starts from this category, element and property.
							SelectedCategory = categories[selectedCategoryIndex];
							SelectedElement = elementNames[selectedElementIndex];
							SelectedProperty = properties[propertyIndex];
							return Result.Success;
						}
					}
				}
				// This is reached when TryGetElement fails before the prompt.
				return Result.Failure;
			}
			catch (AFException afException)
			{
				// Domain and argument errors are shown to the user and end as Failure.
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
