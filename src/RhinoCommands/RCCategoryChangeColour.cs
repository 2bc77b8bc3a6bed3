/*
 * Lets the user change one category's colour, either through a colour dialog when IsUIUpdate is
 * set or through command-line options otherwise. Both paths build an AFCommandArguments with the
 * category id, its current colour and the chosen colour. Each path hands the arguments to
 * IxlaRiaDoc.ExecuteCommand, prints a confirmation and registers an undo event. The command-line
 * path preselects a category by prefix-matching against the sorted list of active category names.
 * It matches SelectedCategoryName first and, when that is empty, the instance field
 * SelectedCategory.
 */
using IxlaRia.Kernel;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using IResult = Rhino.Input.GetResult;
using static IxlaRia.IxlaRia;

namespace IxlaRia.RhinoCommands
{
	[Guid("A258B138-70DD-426D-BA17-52108CF59C40")]
	[CommandStyle(Style.None)]
	public class RCCategoryChangeColour : RCAbstract
	{
		// Command: AFCategoryChangeColour
		public RCCategoryChangeColour()
		{
			AFEnglishName = RCNames.AF_CategoryChangeColour.ToString();

			// The static instance field is only set by construction, so Instance returns null
			// until the command object has been created.
			instance = this;
		}

		/// <summary>
		/// Kept on this command object between runs and used as a fallback prefix when
		/// SelectedCategoryName is empty. It is set to the first listed name when no prefix
		/// matches.
		/// </summary>
		private string SelectedCategory;

		public override string EnglishName
		{
			get
			{
				return AFEnglishName;
			}
		}

		public override string LocalName
		{
			get
			{
				int language = Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier;

				// Both branches return the English name, so every language identifier gets the
				// same command name.
				switch (language)
				{
					// English
					case 9:
						return AFEnglishName;

					default:
						return AFEnglishName;
				}
			}
		}

		internal static bool IsUIUpdate { get; set; }

		private static RCCategoryChangeColour instance;

		public static RCCategoryChangeColour Instance
		{
			get { return instance; }
		}

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			try
			{
				// With IsUIUpdate set, the category comes straight from SelectedCategoryName with
				// no prompt, and the true argument lets the dialog edit alpha. Closing the dialog
				// without confirming returns Failure and runs no command.
				if (IsUIUpdate)
				{
					AFCategory category = IxlaRiaDoc.GetCategory(SelectedCategoryName);

					Color4f colour = new Color4f(category.Colour);

					if (Dialogs.ShowColorDialog(ref colour, true))
					{
						AFCommandArguments args = new AFCommandArguments
						{
							CategoryId = category.Id,
							OldColour = category.Colour,
							Colour = new AFColour(colour.AsSystemColor()),
							EventType = AFCommandTypes.CategoryChangeColour
						};
						IxlaRiaDoc.ExecuteCommand(args);

						RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.CategoryChangeColourReturn, category.Name));

						RegisterUndoEvent();

						return Result.Success;
					}

					return Result.Failure;
				}

				using (GetString gs = new GetString())
				{
					gs.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.CategoryChangeColour));
					gs.AcceptNothing(true);

					List<string> categories = IxlaRiaDoc.ListActiveCategoryNames().OrderBy(n => n).ToList();

					if (!(categories.Count > 0))
					{
						RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia));
						return Result.Failure;
					}

					int ci = 0;
					if (!string.IsNullOrEmpty(SelectedCategoryName))
					{
						// Prefix match in list order. With names ["Roads", "Walls"] and the prefix
						// "Wa", ci becomes 1. No match gives -1, which is handled just below.
						ci = categories.FindIndex(x => x.StartsWith(SelectedCategoryName, StringComparison.CurrentCulture));
					}
					else if (SelectedCategory != null)
					{
						ci = categories.FindIndex(x => x.StartsWith(SelectedCategory, StringComparison.CurrentCulture));
					}

					if (ci < 0)
					{
						ci = 0;
						SelectedCategory = categories[ci];
					}

					// Options
					int opCategory = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Category), categories, ci);

					// If the preselected name is not a known category, no options are offered and
					// the command falls through to return Cancel.
					if (IxlaRiaDoc.ContainsCategory(categories[ci]))
					{
						AFCategory category = IxlaRiaDoc.GetCategory(categories[ci]);
						OptionColor ocColour = new OptionColor(category.Colour);
						int opColour = gs.AddOptionColor(GetTranslationString(RC_Lang_CommandOption.Colour), ref ocColour);

						while (true)
						{
							IResult res = gs.Get();

							if (res == IResult.Option)
							{
								CommandLineOption clo = gs.Option();

								if (gs.OptionIndex() == opCategory)
								{
									// Choosing another category rebuilds both options, because the
									// colour option must start from the newly chosen category's
									// colour. ClearCommandOptions drops the old options, so
									// opCategory and opColour are reassigned with the fresh
									// indices.
									ci = clo.CurrentListOptionIndex;

									gs.ClearCommandOptions();

									category = IxlaRiaDoc.GetCategory(categories[ci]);

									opCategory = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Category), categories, ci);
									ocColour = new OptionColor(category.Colour);
									opColour = gs.AddOptionColor(GetTranslationString(RC_Lang_CommandOption.Colour), ref ocColour);
								}
								else if (gs.OptionIndex() == opColour)
								{
									// Rhino has already updated ocColour from the picker when this
									// option returns, so the loop ends and the picked colour is
									// applied.
									break;
								}
							}
							else if (res == IResult.Cancel)
							{
								return Result.Failure;
							}
							else if (res == IResult.Nothing)
							{
								// Pressing Enter applies ocColour as it stands, which may still be
								// the category's own colour. Typed strings and any other results
								// fall through and prompt again.
								break;
							}
						}
						// End Options

						AFCommandArguments args = new AFCommandArguments
						{
							CategoryId = category.Id,
							OldColour = category.Colour,
							Colour = new AFColour(ocColour.CurrentValue.A, ocColour.CurrentValue.R, ocColour.CurrentValue.G, ocColour.CurrentValue.B),
							EventType = AFCommandTypes.CategoryChangeColour
						};
						IxlaRiaDoc.ExecuteCommand(args);

						RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.CategoryChangeColourReturn, category.Name));

						RegisterUndoEvent();

						return Result.Success;
					}
				}

				return Result.Cancel;
			}
			catch (AFException ex)
			{
				IxlaRiaUtilities.DisplayAFException(ex);
				// An AFException is displayed and the command reports Cancel rather than Failure.
				return Result.Cancel;
			}
		}
	}
}
