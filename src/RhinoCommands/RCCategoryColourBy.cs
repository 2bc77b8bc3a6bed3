/*
 * Switches colouring by a category attribute on or off, using SelectedDataSetName,
 * SelectedAttributeName and Status as they stand when the command runs. It checks in order that
 * the data set exists, that it holds the attribute and that the attribute is of Category type. The
 * first failed check prints a message and returns Failure. Only when all checks pass does it run
 * the command through IxlaRiaDoc.ExecuteCommand, print the result and register undo.
 */
using IxlaRia.Kernel;
using IxlaRia.Kernel.Commands;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang.Enum;
using Rhino;
using Rhino.Commands;
using static IxlaRia.IxlaRia;

namespace IxlaRia.RhinoCommands
{
	[System.Runtime.InteropServices.Guid("08CD3AD8-DBEA-48DA-B0A0-3A5664ECA178")]
	[CommandStyle(Style.Hidden)]
	public class RCCategoryColourBy : RCAbstract
	{
		// Command: AFCategoryColourBy
		public RCCategoryColourBy()
		{
			AFEnglishName = RCNames.AF_CategoryColourBy.ToString();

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

		private static RCCategoryColourBy instance;

		public static RCCategoryColourBy Instance
		{
			get { return instance; }
		}

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			try
			{
				// Order matters here: GetDataSet and GetAttribute are only reached after the
				// matching Contains check has passed.
				if (!IxlaRiaDoc.ContainsDataSet(SelectedDataSetName))
				{
					RhinoApp.WriteLine(GetTranslationString(AF_Lang_Exception.DataSetDoesNotExist, SelectedDataSetName));
					return Result.Failure;
				}

				AFDataSet ds = IxlaRiaDoc.GetDataSet(SelectedDataSetName);

				if (!ds.ContainsAttribute(SelectedAttributeName))
				{
					RhinoApp.WriteLine(GetTranslationString(AF_Lang_Exception.AttributeDoesNotExistInDataSet, SelectedAttributeName, SelectedDataSetName));
					return Result.Failure;
				}

				AFAttribute at = ds.GetAttribute(SelectedAttributeName);

				if (at.AttributeType != AFAttributeType.Category)
				{
					RhinoApp.WriteLine(GetTranslationString(AF_Lang_Exception.AttributeOfWrongType, SelectedAttributeName));
					return Result.Failure;
				}

				// Status is passed as OptionToggle, so this one command both turns colouring on
				// and turns it off. InvokeHistory is set to true.
				AFCommandArguments args = new AFCommandArguments
				{
					DataSetName = SelectedDataSetName,
					AttributeName = SelectedAttributeName,
					OptionToggle = Status,
					InvokeHistory = true,
					EventType = AFCommandTypes.CategoryColourBy
				};
				IxlaRiaDoc.ExecuteCommand(args);

				// The on/off word is a fixed English literal inserted into the translated message.
				string stateWord = "off";
				if (Status)
				{
					stateWord = "on";
				}

				RhinoApp.WriteLine(GetTranslationString(RC_Lang_CommandPrompt.CategoryColourByReturn, SelectedAttributeName, stateWord));

				RegisterUndoEvent();

				return Result.Success;
			}
			catch (AFException ex)
			{
				IxlaRiaUtilities.DisplayAFException(ex);
				return Result.Failure;
			}
		}
	}
}
