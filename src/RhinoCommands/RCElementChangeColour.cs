/*
 * Changes the colour of an existing element, either through a colour dialog or through
 * command-line options. When IsUIUpdate is set, the element named by the shared
 * RCAbstract.SelectedCategoryName and SelectedElementName is edited directly in Rhino's colour
 * dialog, with no prompts. Otherwise the category and element are preselected by prefix match and
 * offered as list options. Each category or element change clears and rebuilds every option,
 * because the element list and its colour depend on them. Either path sends an ElementChangeColour
 * command carrying the old and new colours to IxlaRiaDoc.ExecuteCommand, then registers an undo
 * event.
 */
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

namespace IxlaRia.RhinoCommands
{
	[System.Runtime.InteropServices.Guid("8F5AE0AD-2AAF-4F44-B9AB-A9A92B79FF29")]
	[CommandStyle(Style.None)]
	public class RCElementChangeColour : RCAbstract
	{
		public override string EnglishName => AFEnglishName;
		/// <summary>
		/// The switch has only a default branch, so every language gets the English name.
		/// </summary>
		public override string LocalName
		{
			get
			{
				switch (Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier)
				{
					default:
						return AFEnglishName;
				}
			}
		}

		/// <summary>
		/// Assigned by the constructor, so it refers to the most recently constructed command.
		/// </summary>
		private static RCElementChangeColour instance;
		public static RCElementChangeColour Instance
		{
			get
			{
				return instance;
			}
		}

		public RCElementChangeColour()
        {
            AFEnglishName = RCNames.AF_ElementChangeColour.ToString();
			instance = this;
		}

		/// <summary>
		/// Set from outside this method to route a run through the dialog path instead of the
		/// prompts. This method reads it but never changes it.
		/// </summary>
		internal static bool IsUIUpdate { get; set; }

		/// <summary>
		/// These are per-instance fallbacks, read only when the matching shared RCAbstract name is
		/// null or empty. Neither is updated after a successful run.
		/// </summary>
		private string SelectedCategory;
		private string SelectedElement;

		protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
		{
			try
			{
				#region Event Panel Overload

				if(IsUIUpdate)
                {
					// The shared names are used exactly as stored; unlike the prompt path, this
					// path does no prefix matching.
					AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(RCAbstract.SelectedCategoryName);

					if(category.TryGetElement(RCAbstract.SelectedElementName, out AFElement element))
                    {
						// The dialog opens on the category's colour rather than the element's. The
						// element's current colour is still sent as OldColour.
						Color4f colour = new Color4f((System.Drawing.Color)category.Colour);

						if (Dialogs.ShowColorDialog(ref colour, true))
						{
							// The new colour comes from the Color4f that ShowColorDialog updated
							// through ref.
							AFCommandArguments command = new AFCommandArguments()
							{
								CategoryId = category.Id,
								ElementId = element.Id,
								OldColour = element.Colour,
								Colour = new AFColour(colour.AsSystemColor()),
								EventType = AFCommandTypes.ElementChangeColour
							};

							IxlaRia.IxlaRiaDoc.ExecuteCommand(command);

							RhinoApp.WriteLine(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandPrompt.ElementChangeColourReturn, new string[] { element.Name }));

							RegisterUndoEvent();

							return Rhino.Commands.Result.Success;
						}

						// User Cancelled
						else
						{
							return Rhino.Commands.Result.Cancel;
						}
					}

					// Failed to Get Element from Category
					else
					{
						return Rhino.Commands.Result.Failure;
					}
                }

				#endregion Event Panel Overload
				using (GetString getString = new GetString())
				{
					getString.SetCommandPrompt(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandPrompt.ElementChangeColour));
					getString.AcceptNothing(false);

					// Sorted so that list-option indices line up with CategoryNameList.
					List<string> CategoryNameList = IxlaRia.IxlaRiaDoc.ListActiveCategoryNames().OrderBy(n => n).ToList();

					if (CategoryNameList.Count <= 0)
					{
						RhinoApp.WriteLine(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia));
						return Rhino.Commands.Result.Cancel;
					}

					int CategoryIndex = 0;

					if (!string.IsNullOrEmpty(RCAbstract.SelectedCategoryName))
					{
						CategoryIndex = CategoryNameList.FindIndex(x => x.StartsWith(RCAbstract.SelectedCategoryName, StringComparison.CurrentCulture));
					}

					else if (SelectedCategory != null)
					{
						CategoryIndex = CategoryNameList.FindIndex(x => x.StartsWith(SelectedCategory, StringComparison.CurrentCulture));
					}

					if (CategoryIndex < 0)
					{
						CategoryIndex = 0;

						SelectedCategory = CategoryNameList[CategoryIndex];
					}

					AFCategory category = IxlaRia.IxlaRiaDoc.GetCategory(CategoryNameList[CategoryIndex]);

					// Names are taken in the order the Elements collection enumerates its values,
					// and both the preselection and the option list use this same list.
					List<string> ElementNameList = category.Elements.Values.Select(e => e.Name).ToList();

					int ElementIndex = 0;

					if (!string.IsNullOrEmpty(RCAbstract.SelectedElementName))
					{
						// Prefix match: with elements [Frame, Glass] and a remembered name of Gl,
						// this yields 1.
						ElementIndex = ElementNameList.FindIndex(x => x.StartsWith(RCAbstract.SelectedElementName, StringComparison.CurrentCulture));
					}

					else if (SelectedElement != null)
					{
						ElementIndex = ElementNameList.FindIndex(x => x.StartsWith(SelectedElement, StringComparison.CurrentCulture));
					}

					// The fallback is element 0, or none when the category is empty.
					if (ElementIndex < 0)
					{
						ElementIndex = 0;

						SelectedElement = ElementNameList.ElementAtOrDefault(ElementIndex);
					}

					int CategoryIndexOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Category), CategoryNameList, CategoryIndex);

					int ElementIndexOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Element), ElementNameList, ElementIndex);

					int ColourIndexOption = 0;

					OptionColor elementColour = new OptionColor(System.Drawing.Color.Transparent);

					// The colour option exists only when the element resolves, so
					// ColourIndexOption stays 0 otherwise, as it does for an empty category.
					if (category.TryGetElement(ElementNameList.ElementAtOrDefault(ElementIndex), out AFElement element))
					{
						// The ref binding lets the option write the user's pick into
						// elementColour.CurrentValue, which the command reads after the loop.
						elementColour = new OptionColor((System.Drawing.Color)element.Colour);
						ColourIndexOption = getString.AddOptionColor(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Colour), ref elementColour);
					}

					for (; ; )
					{
						GetResult result = getString.Get();

						// Typing any string ends the prompt and applies whatever colour the option
						// holds at that point. The string itself is never read.
						if (result == GetResult.String)
						{
							break;
						}


						if (result == GetResult.Option)
						{
							CommandLineOption clo = getString.Option();
							if (getString.OptionIndex() == CategoryIndexOption)
							{
								CategoryIndex = clo.CurrentListOptionIndex;

								// Changing category rebuilds every option, because the element
								// list and colour depend on it. The element list restarts at index
								// 0.
								ElementIndex = 0;
								// ClearCommandOptions discards the earlier option indices, so each
								// index is stored again from the new AddOptionList and
								// AddOptionColor calls.
								getString.ClearCommandOptions();
								CategoryIndexOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Category), CategoryNameList, CategoryIndex);

								category = IxlaRia.IxlaRiaDoc.GetCategory(CategoryNameList[CategoryIndex]);

								ElementNameList = category.GetElementNames();

								ElementIndexOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Element), ElementNameList, 0);

								// ElementAtOrDefault guards against a category with no elements.
								if (ElementNameList.ElementAtOrDefault(ElementIndex) != null &&
									category.TryGetElement(ElementNameList[ElementIndex], out element))
								{
                                    elementColour = new OptionColor((System.Drawing.Color)element.Colour);

                                    ColourIndexOption = getString.AddOptionColor(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Colour), ref elementColour);
								}
							}

							else if (getString.OptionIndex() == ElementIndexOption)
							{
								// Choosing an element also rebuilds every option, so the colour
								// option is replaced by one that holds the newly chosen element's
								// colour.
								ElementIndex = clo.CurrentListOptionIndex;

								getString.ClearCommandOptions();
								CategoryIndexOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Category), CategoryNameList, CategoryIndex);

								category = IxlaRia.IxlaRiaDoc.GetCategory(CategoryNameList[CategoryIndex]);

								ElementNameList = category.GetElementNames();

								ElementIndexOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Element), ElementNameList, ElementIndex);

								if (category.TryGetElement(ElementNameList[ElementIndex], out element))
								{
                                    elementColour = new OptionColor((System.Drawing.Color)element.Colour);

                                    ColourIndexOption = getString.AddOptionColor(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Colour), ref elementColour);
								}
							}

							else if (getString.OptionIndex() == ColourIndexOption)
							{
								// Picking a colour finishes the prompt at once and applies the
								// colour just chosen, without returning to the prompt.
								break;
							}

							continue;
						}

						// Any result other than String, Option or Cancel falls through and prompts
						// again.
						if (result == GetResult.Cancel)
						{
							return Rhino.Commands.Result.Cancel;
						}
					}

					// category, element and elementColour hold the values from the last rebuild,
					// so the command targets the element last selected in the options.
					AFCommandArguments command = new AFCommandArguments()
					{
						CategoryId = category.Id,
						ElementId = element.Id,
						OldColour = element.Colour,
						Colour = new AFColour(
							elementColour.CurrentValue.A,
							elementColour.CurrentValue.R,
							elementColour.CurrentValue.G,
							elementColour.CurrentValue.B),
						EventType = AFCommandTypes.ElementChangeColour
					};

					IxlaRia.IxlaRiaDoc.ExecuteCommand(command);

					RhinoApp.WriteLine(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandPrompt.ElementChangeColourReturn, new string[] { element.Name }));

					// Undo is registered only after ExecuteCommand returns. If it throws an
					// AFException, this step is skipped and the catch below returns Failure.
					RegisterUndoEvent();

					return Rhino.Commands.Result.Success;
				}
			}
			catch (Kernel.Types.Exceptions.AFException afe)
			{
				// Only AFException is caught here; any other exception propagates to Rhino.
				IxlaRiaUtilities.DisplayAFException(afe);
				return Rhino.Commands.Result.Failure;
			}
		}
	}
}
