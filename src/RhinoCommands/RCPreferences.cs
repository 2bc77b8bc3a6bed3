/*
 * Runs the preferences dialog as a Rhino command and either applies or rolls back its outcome.
 * RunCommand snapshots the document's preferences, shows PreferencesDialog modally over the Rhino
 * main window and reads the view model's result. On Ok it sends the before and after settings to
 * ExecuteCommand and registers undo. On any other result it restores the snapshot.
 */
using System.Runtime.InteropServices;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.Commands;
using Rhino.UI;
using IxlaRia.Kernel.Commands;
using IxlaRia.UI.Views;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;
using IxlaRia.UI.Types;

namespace IxlaRia.RhinoCommands
{
	/// <summary>
	/// Command  class for IxlaRia preferences command
	/// </summary>
	[Guid("A7490BDB-3DDC-444F-89EB-6CE82B5F1DA3")]
	[CommandStyle(Style.None)]
	public class RCPreferences : RCAbstract
	{
		private static RCPreferences _Instance;

		/// <summary>
		/// Gets a description of the preferences command object.
		/// </summary>
		public static RCPreferences Instance
		{
			get { return _Instance; }
		}

		public RCPreferences()
		{
			AFEnglishName = RCNames.AF_Preferences.ToString();
			// The static Instance points at the most recently constructed command object and is
			// null before any construction.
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
				// This is taken before the dialog opens because the new settings are read back
				// from the document afterwards, and a non-Ok close hands this snapshot to
				// ResetPreferences.
				var oldUserSettings = IxlaRia.IxlaRiaDoc.GetPrefences();

				var dialog = new PreferencesDialog();
				dialog.ShowModal(RhinoEtoApp.MainWindow);
				var result = dialog.ViewModel.Result;
				if (result == AFDialogResult.Ok)
				{
					var arguments = new AFCommandArguments() {OldUserSettings = oldUserSettings, NewUserSettings = IxlaRia.IxlaRiaDoc.GetPrefences(), InvokeHistory = true, EventType = AFCommandTypes.Settings };
					IxlaRia.IxlaRiaDoc.ExecuteCommand(arguments);

					RhinoApp.WriteLine(IxlaRia.GetTranslationString(AF_Lang_Information.NewSettingsApplied));
					RegisterUndoEvent();
					return Result.Success;
				}
				IxlaRia.IxlaRiaDoc.ResetPreferences(oldUserSettings);
				return Result.Cancel;
			}
			catch (AFException afException)
			{
				// Only AFException and InvalidOperationException are reported and turned into
				// Failure; other exception types leave RunCommand uncaught.
				IxlaRiaUtilities.DisplayAFException(afException);
				return Result.Failure;
			}

			catch (System.InvalidOperationException systemException)
			{
				IxlaRiaUtilities.DisplaySystemException(systemException);
				return Result.Failure;
			}
		}
	}
}
