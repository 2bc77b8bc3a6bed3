/*
 * Deletes one active category chosen from a sorted command-line list. The starting choice is the
 * first name that begins with SelectedCategoryName, or else the first entry. The user may change
 * it through the list option or by typing an exact name, and Enter confirms. The chosen name is
 * mapped to its id with IxlaRiaDoc.GetCategory before ExecuteCommand runs, then a confirmation is
 * printed and undo is registered.
 */
using IxlaRia.Kernel;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using static IxlaRia.IxlaRia;

namespace IxlaRia.RhinoCommands
{
	[Guid("132C65BE-ED48-4895-9237-2BC387A7E5C6")]
	[CommandStyle(Style.None)]
	public class RCCategoryDelete : RCAbstract
	{
		// Command: AFCategoryDelete
		public RCCategoryDelete()
		{
			AFEnglishName = RCNames.AF_CategoryDelete.ToString();

			instance = this;
		}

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

		private static RCCategoryDelete instance;

		public static RCCategoryDelete Instance
		{
			get { return instance; }
		}

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			try
			{
				List<string> categories = IxlaRiaDoc.ListActiveCategoryNames().OrderBy(n => n).ToList();

				// With no active categories, the command prints a notice and returns Cancel before
				// any prompt appears.
				if (!(categories.Count > 0))
				{
					RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia));
					return Result.Cancel;
				}

				using (GetString gs = new GetString())
				{
					gs.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.CategoryDelete));
					gs.AcceptNothing(true);

					int ci = 0;
					if (!string.IsNullOrEmpty(SelectedCategoryName))
					{
						ci = categories.FindIndex(x => x.StartsWith(SelectedCategoryName, StringComparison.CurrentCulture));
					}
					// FindIndex returns -1 when no name starts with the prefix, so the selection
					// falls back to the first entry.
					if (ci < 0)
					{
						ci = 0;
					}

					// Options
					int opCategory = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Category), categories, ci);

					while (true)
					{
						GetResult res = gs.Get();

						if (res == GetResult.Option)
						{
							CommandLineOption clo = gs.Option();

							if (gs.OptionIndex() == opCategory)
							{
								ci = clo.CurrentListOptionIndex;
							}
						}
						else if (res == GetResult.Cancel)
						{
							return Result.Cancel;
						}
						else if (res == GetResult.Nothing)
						{
							break;
						}
						else if (res == GetResult.String)
						{
							// Typed text must equal a name exactly under a case-sensitive
							// current-culture comparison, so "walls" does not select "Walls". A
							// miss simply prompts again.
							int si = categories.FindIndex(x => x.Equals(gs.StringResult(), StringComparison.CurrentCulture));
							if (si >= 0)
							{
								ci = si;
								break;
							}
						}
						else
						{
							// Any other result ends the loop and deletes whichever category ci
							// currently points at.
							break;
						}
					}
					// End Options

					AFCommandArguments args = new AFCommandArguments
					{
						CategoryId = IxlaRiaDoc.GetCategory(categories[ci]).Id,
						EventType = AFCommandTypes.CategoryDelete
					};
					IxlaRiaDoc.ExecuteCommand(args);

					RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.CategoryDeleteReturn, categories[ci]));

					RegisterUndoEvent();

					return Result.Success;
				}
			}
			catch (AFException ex)
			{
				IxlaRiaUtilities.DisplayAFException(ex);
				return Result.Failure;
			}
			catch (ArgumentException ex)
			{
				// An ArgumentOutOfRangeException from the list indexer derives from
				// ArgumentException, so it is displayed here as well.
				IxlaRiaUtilities.DisplaySystemException(ex);
				return Result.Failure;
			}
		}
	}
}
