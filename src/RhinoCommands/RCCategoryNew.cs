/*
 * Creates a category from a name typed at the command line, offering a colour option that starts
 * at a random colour from AFColourExtensions.GetRandom. The loop keeps prompting while the user
 * works with options, ends on a typed string and cancels on anything else. An empty name also
 * cancels. Otherwise the name and the option's ARGB values go to IxlaRiaDoc.ExecuteCommand, a
 * confirmation is printed and undo is registered.
 */
using IxlaRia.Kernel;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Runtime.InteropServices;
using IResult = Rhino.Input.GetResult;
using static IxlaRia.IxlaRia;

namespace IxlaRia.RhinoCommands
{
	[Guid("5A2A83CC-3E36-444E-8796-C1F2E0D0122E")]
	[CommandStyle(Style.None)]
	public class RCCategoryNew : RCAbstract
	{
		// Command: AFCategoryNew
		public RCCategoryNew()
		{
			AFEnglishName = RCNames.AF_CategoryNew.ToString();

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

		private static RCCategoryNew instance;

		public static RCCategoryNew Instance
		{
			get { return instance; }
		}

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			try
			{
				OptionColor ocColour = new OptionColor(AFColourExtensions.GetRandom());

				using (GetString gs = new GetString())
				{
					gs.SetCommandPrompt(GetTranslationString(RC_Lang_CommandPrompt.CategoryNew));

					// Options
					int opColour = gs.AddOptionColor(GetTranslationString(RC_Lang_CommandOption.Colour), ref ocColour);
					// Enter without text is refused, so the loop waits for a typed name instead of
					// receiving Nothing.
					gs.AcceptNothing(false);

					while (true)
					{
						IResult res = gs.Get();

						// Picking the colour option updates ocColour in place, so the loop just
						// prompts again for the name.
						if (res == IResult.Option)
						{
							CommandLineOption clo = gs.Option();

							if (gs.OptionIndex() == opColour)
							{
							}
						}
						else if (res == IResult.String)
						{
							break;
						}
						else if (res != IResult.String)
						{
							return Result.Cancel;
						}
					}
					// End Options

					if (string.IsNullOrEmpty(gs.StringResult()))
					{
						// An empty string result cancels here so it never reaches ExecuteCommand
						// as the new category name.
						return Result.Cancel;
					}

					// The colour is copied channel by channel in alpha, red, green, blue order
					// from the option's current value.
					AFCommandArguments args = new AFCommandArguments
					{
						String1 = gs.StringResult(),
						Colour = new AFColour(ocColour.CurrentValue.A, ocColour.CurrentValue.R, ocColour.CurrentValue.G, ocColour.CurrentValue.B),
						EventType = AFCommandTypes.CategoryNew
					};
					IxlaRiaDoc.ExecuteCommand(args);

					RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.CategoryNewReturn, args.String1));

					RegisterUndoEvent();

					return Result.Success;
				}
			}
			catch (AFException ex)
			{
				IxlaRiaUtilities.DisplayAFException(ex);
				return Result.Failure;
			}
		}
	}
}
