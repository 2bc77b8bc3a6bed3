/*
 * Copies an existing element from one category into another, together with a typed string.
 * RunCommand preselects the source category and element by prefix match against shared and
 * per-instance remembered names. It offers the source category, destination category and element
 * as list options. Changing either category clears and rebuilds all three options, and the element
 * list is always read from the source category. The typed string, the source element name and both
 * category ids go to IxlaRiaDoc.ExecuteCommand as an ElementCopy command. An undo event is then
 * registered and the source category and element are remembered.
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
	[System.Runtime.InteropServices.Guid("FDF833A8-38A6-4DF4-9923-4EBC669E9CF8")]
	[CommandStyle(Style.None)]
	public class RCElementCopy : RCAbstract
    {
		public override string EnglishName => AFEnglishName;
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

		private static RCElementCopy instance;
		public static RCElementCopy Instance
		{
			get
            {
				return instance;
            }
		}

		public RCElementCopy()
        {
			AFEnglishName = RCNames.AF_ElementCopy.ToString();
			instance = this;
		}

		/// <summary>
		/// Per-instance fallbacks, read only when the shared RCAbstract names are null or empty,
		/// and updated after each successful copy.
		/// </summary>
		private string SelectedCategory;
		private string SelectedElement;

		protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
		{
			try
			{
				List<string> CategoryNameList = IxlaRia.IxlaRiaDoc.ListActiveCategoryNames().OrderBy(n => n).ToList();

				if(CategoryNameList.Count <= 0)
                {
					RhinoApp.WriteLine(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia));
					return Rhino.Commands.Result.Cancel;
				}

				using (GetString getString = new GetString())
				{
					getString.SetCommandPrompt(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandPrompt.ElementCopy));
					// Pressing Enter with nothing typed is accepted here and ends the loop, so the
					// copy then runs the same way it does after typed text.
					getString.AcceptNothing(true);

					int CategoryIndexFrom = 0;

					if (!string.IsNullOrEmpty(RCAbstract.SelectedCategoryName))
					{
						CategoryIndexFrom = CategoryNameList.FindIndex(x => x.StartsWith(RCAbstract.SelectedCategoryName, StringComparison.CurrentCulture));
					}
					else if(SelectedCategory != null)
                    {
						CategoryIndexFrom = CategoryNameList.FindIndex(x => x.StartsWith(SelectedCategory, StringComparison.CurrentCulture));
					}

					if (CategoryIndexFrom < 0)
					{
						CategoryIndexFrom = 0;

						SelectedCategory = CategoryNameList[CategoryIndexFrom];
					}

					// The destination starts on the source category until the user changes it
					// through the CategoryTo option.
					int CategoryIndexTo = CategoryIndexFrom;

					// The element list always follows the source category. If that category is
					// empty, the index fallback below raises ArgumentOutOfRangeException, which
					// the ArgumentException handler reports as Failure.
					List<string> elementNameList = IxlaRia.IxlaRiaDoc.GetCategory(CategoryNameList[CategoryIndexFrom]).GetElementNames();

					int ElementIndex = 0;

					if (!string.IsNullOrEmpty(RCAbstract.SelectedElementName))
                    {
						// Prefix match: with elements [Frame, Glass] and a remembered name of Fr,
						// ElementIndex becomes 0.
						ElementIndex = elementNameList.FindIndex(x => x.StartsWith(RCAbstract.SelectedElementName, StringComparison.CurrentCulture));
					}
					else if(SelectedElement != null)
                    {
						ElementIndex = elementNameList.FindIndex(x => x.StartsWith(SelectedElement, StringComparison.CurrentCulture));
					}

					if (ElementIndex < 0)
					{
						ElementIndex = 0;

						SelectedElement = elementNameList[ElementIndex];
					}

					int CategoryIndexFromOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.CategoryFrom), CategoryNameList, CategoryIndexFrom);

					int CategoryIndexToOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.CategoryTo), CategoryNameList, CategoryIndexTo);

					int ElementIndexOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Element), elementNameList, ElementIndex);

					for (; ; )
					{
						GetResult result = getString.Get();
						if (result == GetResult.Cancel)
						{
							return Rhino.Commands.Result.Cancel;
						}

						if (result == GetResult.Nothing)
						{
							break;
						}

						if (result == GetResult.Option)
						{
							CommandLineOption clo = getString.Option();
							if (getString.OptionIndex() == CategoryIndexFromOption)
							{
								CategoryIndexFrom = clo.CurrentListOptionIndex;

								// Clearing discards every option index, so all three options are
								// added again and their indices stored anew. ElementIndex carries
								// over unchanged.
								getString.ClearCommandOptions();

								elementNameList = IxlaRia.IxlaRiaDoc.GetCategory(CategoryNameList[CategoryIndexFrom]).GetElementNames();

								CategoryIndexFromOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.CategoryFrom), CategoryNameList, CategoryIndexFrom);

								CategoryIndexToOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.CategoryTo), CategoryNameList, CategoryIndexTo);

								ElementIndexOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Element), elementNameList, ElementIndex);
							}

							else if (getString.OptionIndex() == CategoryIndexToOption)
							{
								CategoryIndexTo = clo.CurrentListOptionIndex;

								getString.ClearCommandOptions();

								// Changing the destination still rereads the source category's
								// elements, because the element list never depends on the
								// destination.
								elementNameList = IxlaRia.IxlaRiaDoc.GetCategory(CategoryNameList[CategoryIndexFrom]).GetElementNames();

								CategoryIndexFromOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.CategoryFrom), CategoryNameList, CategoryIndexFrom);

								CategoryIndexToOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.CategoryTo), CategoryNameList, CategoryIndexTo);

								ElementIndexOption = getString.AddOptionList(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandOption.Element), elementNameList, ElementIndex);
							}

							else if (getString.OptionIndex() == ElementIndexOption)
							{
								// Choosing an element needs no rebuild, because no other option
								// depends on it.
								ElementIndex = clo.CurrentListOptionIndex;
							}

							continue;
						}

						if (result != GetResult.String)
						{
							return Rhino.Commands.Result.Cancel;
						}

						break;
					}

					// String2 carries the source element's name, not its id. The source and
					// destination category ids go in CategoryId and Guid1.
					AFCommandArguments command = new AFCommandArguments()
					{
						String1 = getString.StringResult(),
						String2 = elementNameList[ElementIndex],
						CategoryId = IxlaRia.IxlaRiaDoc.GetCategory(CategoryNameList[CategoryIndexFrom]).Id,
						Guid1 = IxlaRia.IxlaRiaDoc.GetCategory(CategoryNameList[CategoryIndexTo]).Id,
						EventType = AFCommandTypes.ElementCopy
					};

					IxlaRia.IxlaRiaDoc.ExecuteCommand(command);

					RhinoApp.WriteLine(IxlaRia.GetTranslationString(Lang.Enum.RC_Lang_CommandPrompt.ElementCopyReturn, new string[] { elementNameList[ElementIndex], CategoryNameList[CategoryIndexFrom], CategoryNameList[CategoryIndexTo] }));

					RegisterUndoEvent();

					// Only the per-instance names are updated here; the shared RCAbstract names
					// are left as they were.
					SelectedCategory = CategoryNameList[CategoryIndexFrom];
					SelectedElement = elementNameList[ElementIndex];

					return Rhino.Commands.Result.Success;
				}

			}
			catch (Kernel.Types.Exceptions.AFException afe)
			{
				IxlaRiaUtilities.DisplayAFException(afe);
				return Rhino.Commands.Result.Failure;
			}
			catch(ArgumentException ae)
            {
				// Any ArgumentException inside the try, including an out-of-range list index, is
				// shown to the user and reported as Failure.
				IxlaRiaUtilities.DisplaySystemException(ae);
				return Rhino.Commands.Result.Failure;
			}
		}
	}
}
