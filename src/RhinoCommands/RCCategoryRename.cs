/*
 * Renames an active category: the user picks the old name from a sorted list option and types the
 * new name at the same prompt. The first choice is found by prefix-matching SelectedCategoryName
 * or, when that is empty, the SelectedCategory field, falling back to the first entry. The old
 * name's id and the typed text go to IxlaRiaDoc.ExecuteCommand. The message then shows both old
 * and new names, undo is registered and SelectedCategory is updated.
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
	[Guid("9C6B37C5-1394-498C-B322-3638969EFE91")]
	[CommandStyle(Style.None)]
	public class RCCategoryRename : RCAbstract
	{
		// Command: AFCategoryRename
		public RCCategoryRename()
		{
			AFEnglishName = RCNames.AF_CategoryRename.ToString();

			instance = this;
		}

		/// <summary>
		/// Kept on this command object between runs and used as a fallback prefix for the starting
		/// selection.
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

		private static RCCategoryRename instance;

		public static RCCategoryRename Instance
		{
			get { return instance; }
		}

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			try
			{
				using (GetString gs = new GetString())
				{
					gs.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.CategoryRename));
					// Enter alone is refused, so only a typed string ends the loop and supplies a
					// new name.
					gs.AcceptNothing(false);

					List<string> categories = IxlaRiaDoc.ListActiveCategoryNames().OrderBy(n => n).ToList();

					if (!(categories.Count > 0))
					{
						RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia));
						return Result.Cancel;
					}

					int ci = 0;
					if (!string.IsNullOrEmpty(SelectedCategoryName))
					{
						ci = categories.FindIndex(x => x.StartsWith(SelectedCategoryName, StringComparison.CurrentCulture));
					}
					else if (SelectedCategory != null)
					{
						ci = categories.FindIndex(x => x.StartsWith(SelectedCategory, StringComparison.CurrentCulture));
					}

					// No prefix match gives -1, so the first name is selected and also stored in
					// SelectedCategory.
					if (ci < 0)
					{
						ci = 0;
						SelectedCategory = categories[ci];
					}

					// Options
					int opCategory = gs.AddOptionList(GetTranslationString(RC_Lang_CommandOption.Category), categories, ci);

					while (true)
					{
						GetResult res = gs.Get();

						if (res == GetResult.Cancel)
						{
							return Result.Cancel;
						}
						else if (res == GetResult.Option)
						{
							CommandLineOption clo = gs.Option();

							if (gs.OptionIndex() == opCategory)
							{
								ci = clo.CurrentListOptionIndex;
							}
						}
						else if (res == GetResult.String)
						{
							break;
						}
						else
						{
							// Any result other than cancel, an option or a string ends the command
							// with Cancel.
							return Result.Cancel;
						}
					}
					// End Options

					AFCommandArguments args = new AFCommandArguments
					{
						CategoryId = IxlaRiaDoc.GetCategory(categories[ci]).Id,
						String1 = gs.StringResult(),
						EventType = AFCommandTypes.CategoryRename
					};
					IxlaRiaDoc.ExecuteCommand(args);

					RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.CategoryRenameReturn, categories[ci], args.String1));

					RegisterUndoEvent();

					// Stores the name as it was listed before the rename, not the typed new name,
					// so a later run prefix-matches against the old name.
					SelectedCategory = categories[ci];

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
				// This also receives an ArgumentOutOfRangeException from the list indexer, since
				// that type derives from ArgumentException.
				IxlaRiaUtilities.DisplaySystemException(ex);
				return Result.Failure;
			}
		}
	}
}
