/*
 * Adds a new element to a chosen category from the Rhino command line. RunCommand lists the active
 * categories in sorted order and preselects one, from the shared RCAbstract.SelectedCategoryName
 * or else from this command's own remembered choice. It then offers category and colour options
 * until a string is typed. The string, category id and colour go to IxlaRiaDoc.ExecuteCommand as
 * an ElementAdd command. After that an undo event is registered and both remembered category names
 * are updated for the next run.
 */
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace IxlaRia.RhinoCommands
{
	[System.Runtime.InteropServices.Guid("2738006B-B8F1-4C3E-A93A-DFADC0FA6DD8")]
	[CommandStyle(Style.None)]
	public class RCElementAdd : RCAbstract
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
		private static RCElementAdd instance;
		public static RCElementAdd Instance
		{
			get
            {
				return instance;
            }
		}

		public RCElementAdd()
        {
			AFEnglishName = RCNames.AF_ElementAdd.ToString();
			instance = this;
		}

		/// <summary>
		/// Kept per instance across runs, and read only when the shared
		/// RCAbstract.SelectedCategoryName is null or empty.
		/// </summary>
		private string SelectedCategory;

		protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
		{
			try
			{
				// Sorted so that the indices reported by the list option map directly onto this
				// list when the category is resolved later.
				List<string> CategoryNameList = IxlaRia.IxlaRiaDoc.ListActiveCategoryNames().OrderBy(n => n).ToList();

				if (CategoryNameList.Count <= 0)
				{
					RhinoApp.WriteLine(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia));
					return Rhino.Commands.Result.Cancel;
				}

				using (GetString getString = new GetString())
				{
					getString.SetCommandPrompt(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandPrompt.ElementAdd));
					getString.AcceptNothing(false);

					int CategoryIndex = 0;

					if (!string.IsNullOrEmpty(RCAbstract.SelectedCategoryName))
					{
						// Preselection is a prefix match: with the list [Doors, Walls] and a
						// remembered name of Wa, FindIndex returns 1. No match gives -1, which is
						// handled below.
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

					int CategoryIndexOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Category), CategoryNameList, CategoryIndex);

					// Each run starts from a random colour. The ref binding below lets the option
					// write the user's pick into elementColour.CurrentValue.
					OptionColor elementColour = new OptionColor((System.Drawing.Color)AFColourExtensions.GetRandom());

					int colourIndex = getString.AddOptionColor(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Colour), ref elementColour);

					for (; ; )
					{
						GetResult result = getString.Get();

						if (result == GetResult.Nothing)
						{
							return Rhino.Commands.Result.Nothing;
						}

						if (result == GetResult.Cancel)
						{
							return Rhino.Commands.Result.Cancel;
						}

						if (result == GetResult.Option)
						{
							CommandLineOption clo = getString.Option();
							if (getString.OptionIndex() == CategoryIndexOption)
							{
								// Only the category choice is tracked by hand, because the colour
								// option writes into elementColour itself.
								CategoryIndex = clo.CurrentListOptionIndex;
							}

							continue;
						}

						if (result != GetResult.String)
						{
							return Rhino.Commands.Result.Cancel;
						}

						break;
					}

					AFCommandArguments command = new AFCommandArguments()
					{
						String1 = getString.StringResult(),
						CategoryId = IxlaRia.IxlaRiaDoc.GetCategory(CategoryNameList[CategoryIndex]).Id,
						Colour = new AFColour(elementColour.CurrentValue.A, elementColour.CurrentValue.R, elementColour.CurrentValue.G, elementColour.CurrentValue.B),
						EventType = AFCommandTypes.ElementAdd
					};

					IxlaRia.IxlaRiaDoc.ExecuteCommand(command);

					RhinoApp.WriteLine(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandPrompt.ElementAddReturn, new string[] { command.String1, CategoryNameList[CategoryIndex] }));

					RegisterUndoEvent();

					// Both stores are updated only on success, so a cancelled run leaves the
					// earlier preselection in place.
					SelectedCategory = CategoryNameList[CategoryIndex];
					RCAbstract.SelectedCategoryName = CategoryNameList[CategoryIndex];

					return Rhino.Commands.Result.Success;
				}
			}
			catch(Kernel.Types.Exceptions.AFException afe)
			{
				IxlaRiaUtilities.DisplayAFException(afe);
				return Rhino.Commands.Result.Failure;
			}
			catch (ArgumentException ae)
            {
				// Any ArgumentException raised inside the try is shown to the user and reported as
				// Failure instead of propagating to Rhino.
				IxlaRiaUtilities.DisplaySystemException(ae);
				return Rhino.Commands.Result.Failure;
            }
		}
	}
}
