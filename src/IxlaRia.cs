/*
 * Connects the IxlaRia plug-in to Rhino and keeps the plug-in's localized strings. Rhino calls
 * WriteDocument on every save, which writes a chunk version, the serialized persistent document
 * and the non-virtual data sets. ReadDocument reads them back in the same order and passes them to
 * the application state for either an open or an import. The static IxlaRia class loads its string
 * dictionaries in Init and answers lookups through the two GetTranslationString overloads, so Init
 * must run before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

using Grasshopper.Kernel;

using IxlaRia.Kernel;
using IxlaRia.Kernel.Utilities;
using IxlaRia.Lang;
using IxlaRia.Lang.Dict;

using IxlaRia.Kernel.Types.Exceptions;

using IxlaRia.Lang.Enum;

namespace IxlaRia
{
	[System.Runtime.InteropServices.GuidAttribute("94fba1fc-a234-4d63-b849-118e108a8287")]
	public class IxlaRiaPlugin : Rhino.PlugIns.PlugIn
	{
		/// <summary>
		/// Written as the chunk version on save and used as the upper bound in CheckVersion on
		/// read; with both at 0, only files stamped 0.0 pass.
		/// </summary>
		private int major = 0;
		private int minor = 0;

		/// <summary>
		/// The single static Instance is set here, so it points to whichever plug-in object Rhino
		/// constructed last.
		/// </summary>
		public IxlaRiaPlugin() { Instance = this; }
		public static IxlaRiaPlugin Instance { get; private set; }
		/// <summary>
		/// AtStartup makes Rhino load the plug-in when Rhino starts rather than on first use.
		/// </summary>
		public override Rhino.PlugIns.PlugInLoadTime LoadTime { get { return Rhino.PlugIns.PlugInLoadTime.AtStartup; } }
		protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
		{

			DateTime expireDate = DateTime.Now.AddMonths(2);

			if (DateTime.Now > expireDate)
			{

				errorMessage = "Your IxlaRia Public Alpha Trial has expired: " + Environment.NewLine + "Please install the latest version.";
				return Rhino.PlugIns.LoadReturnCode.ErrorShowDialog;
			}

			return base.OnLoad(ref errorMessage);
		}
		/// <summary>
		/// These empty overrides add no pages to the document, options or object properties
		/// dialogs.
		/// </summary>
		protected override void DocumentPropertiesDialogPages(RhinoDoc doc, System.Collections.Generic.List<OptionsDialogPage> pages) { }
		protected override void OptionsDialogPages(System.Collections.Generic.List<OptionsDialogPage> pages)
		{
		}
		protected override void ObjectPropertiesPages(ObjectPropertiesPageCollection collection) { }
		/// <summary>
		/// Returning true unconditionally means WriteDocument runs on every save.
		/// </summary>
		protected override bool ShouldCallWriteDocument(Rhino.FileIO.FileWriteOptions options) { return true; }
		#region SaveDocument
		/// <summary>
		/// Writes three items in a fixed order that ReadDocument depends on: the chunk version,
		/// then the byte array of the persistent document, then the byte array of the data set
		/// list. Any exception is shown to the user instead of being rethrown, so the save itself
		/// continues.
		/// </summary>
		protected override void WriteDocument(Rhino.RhinoDoc doc, Rhino.FileIO.BinaryArchiveWriter archive, Rhino.FileIO.FileWriteOptions options)
		{

			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{

				if (archive == null)
				{

					throw new ArgumentNullException("archive", IxlaRia.GetTranslationString(AF_Lang_Exception.ArgumentNullException));
				}

				// ReadDocument reads this version first and compares it against major and minor
				// before reading any byte array.
				archive.Write3dmChunkVersion(major, minor);

				// The persistent document is binary-serialized into the memory stream, and the
				// stream's bytes are written as one byte array.
				Kernel.IO.AFPersistantDocument doc_Persist = IxlaRia.IxlaRiaDoc.SerializePersistantData();
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter_PerDoc = new
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				formatter_PerDoc.Serialize(stream, doc_Persist);
				archive.WriteByteArray(stream.ToArray());

				List<Kernel.IO.WriteDataSet> writeTables = new List<Kernel.IO.WriteDataSet>();
				// Virtual data sets are skipped, so only data sets with IsVirtual false are
				// written and later restored.
				foreach (Kernel.Types.DataSets.AFDataSet item in IxlaRia.IxlaRiaDoc.ListDataSets())
				{

					if (!item.IsVirtual)
					{

						// Each entry keeps only the id, name, schema, the Rhino ids from
						// ListRhinoIds and the settings, not the live data set object.
						Kernel.IO.WriteDataSet table = new Kernel.IO.WriteDataSet
						{
							Id = item.Id,
							Name = item.Name,
							Schema = item.GetSchema(),
							ComponentIds = item.ListRhinoIds(),
							Settings = item.Settings
						};
						writeTables.Add(table);
					}
				}
				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter_Tables = new
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				// A fresh stream keeps the second byte array from carrying the bytes of the first.
				stream = new System.IO.MemoryStream();
				formatter_Tables.Serialize(stream, writeTables);
				archive.WriteByteArray(stream.ToArray());
			}
			catch (AFException AFex) { IxlaRiaUtilities.DisplayAFException(AFex); }
			catch (ArgumentNullException argex) { IxlaRiaUtilities.DisplaySystemException(argex); }
			catch (System.Runtime.Serialization.SerializationException serializeex) { IxlaRiaUtilities.DisplaySystemException(serializeex); }
			catch (System.Security.SecurityException securityex) { IxlaRiaUtilities.DisplaySystemException(securityex); }
			catch(Exception ex) { IxlaRiaUtilities.DisplaySystemException(ex); }
			finally { stream.Dispose(); }

		}
		#endregion
		#region ReadDocument
		/// <summary>
		/// Reads back what WriteDocument wrote, in the same order, and passes the result on
		/// according to whether Rhino is opening or importing the file. Failures are displayed
		/// rather than rethrown.
		/// </summary>
		protected override void ReadDocument(Rhino.RhinoDoc doc, Rhino.FileIO.BinaryArchiveReader archive, Rhino.FileIO.FileReadOptions options)
		{

			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{

				if (archive == null)
				{

					throw new ArgumentNullException("archive", IxlaRia.GetTranslationString(AF_Lang_Exception.ArgumentNullException));
				}

				int Major;
				int Minor;
				archive.Read3dmChunkVersion(out Major, out Minor);

				// If the version check fails, neither byte array is read and nothing is passed on.
				if (CheckVersion(Major, Minor))
				{

					#region IxlaRia
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter_PerDoc;
					byte[] persist = archive.ReadByteArray();
					// The read formatters get an AFSerializationBinder, which the write side does
					// not set.
					formatter_PerDoc = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter() { Binder = new AFSerializationBinder() };
					stream.Write(persist, 0, persist.Length);
					// Writing leaves the position at the end of the stream. Without rewinding to
					// 0, Deserialize would start at the end and fail.
					stream.Seek(0, System.IO.SeekOrigin.Begin);
					Kernel.IO.AFPersistantDocument pdoc = (Kernel.IO.AFPersistantDocument)formatter_PerDoc.Deserialize(stream);
					#endregion IxlaRia
					#region DataSets
					byte[] writeData = archive.ReadByteArray();
					// A new stream is needed here, because appending to the first one would mix
					// the two payloads.
					stream = new System.IO.MemoryStream();
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter_Tables;
					formatter_Tables = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter() { Binder = new AFSerializationBinder() };
					stream.Write(writeData, 0, writeData.Length);
					stream.Seek(0, System.IO.SeekOrigin.Begin);
					List<Kernel.IO.WriteDataSet> loadedTables = (List<Kernel.IO.WriteDataSet>)formatter_Tables.Deserialize(stream);
					#endregion DataSets

					if (options == null)
					{

						throw new ArgumentNullException("options", IxlaRia.GetTranslationString(AF_Lang_Exception.ArgumentNullException));
					}

					// An open hands the data to SetOnLoad, and an import hands it to SetCopyPaste.
					if (options.OpenMode) { IxlaRia.IxlaRiaDoc.RhinoAppState.SetOnLoad(pdoc, loadedTables); }
					if (options.ImportMode) { IxlaRia.IxlaRiaDoc.RhinoAppState.SetCopyPaste(pdoc, loadedTables); }
				}
			}
			catch (AFException AFex) { IxlaRiaUtilities.DisplayAFException(AFex); }
			catch (ArgumentException argex) { IxlaRiaUtilities.DisplaySystemException(argex); }
			catch (System.IO.IOException ioex) { IxlaRiaUtilities.DisplaySystemException(ioex); }
			catch (ObjectDisposedException objDisposed) { IxlaRiaUtilities.DisplaySystemException(objDisposed); }
			catch (NotSupportedException nonsupportedex) { IxlaRiaUtilities.DisplaySystemException(nonsupportedex); }
			catch (System.Runtime.Serialization.SerializationException serializeex) { IxlaRiaUtilities.DisplaySystemException(serializeex); }
			catch (System.Security.SecurityException securityex) { IxlaRiaUtilities.DisplaySystemException(securityex); }
			finally { stream.Dispose(); }
		}
		/// <summary>
		/// Returns false when either stored number is above the plug-in's own. With major and minor
		/// at 0, version 0.0 returns true, while 0.1 and 1.0 both return false.
		/// </summary>
		private bool CheckVersion(int Major, int Minor)
		{

			if (Major > major) { return false; }
			else
			{

				if (Minor > minor) { return false; }
				else { return true; }
			}
		}
		#endregion ReadDocument
	}
	/// <summary>
	/// Holds process-wide static state: the shared AFDocument, the culture chosen in Init, and one
	/// string dictionary per enum type of message key.
	/// </summary>
	internal sealed class IxlaRia
	{

		/// <summary>
		/// Bound once to AFDocument.Instance when the class is first used. The plug-in's save and
		/// load code reaches the document through this field.
		/// </summary>
		internal static Kernel.AFDocument IxlaRiaDoc = Kernel.AFDocument.Instance;

        internal static CultureInfo CI { get; private set; }

		#region Language Dictionaries
		private static Dictionary<AF_Lang_Constant, string> AF_Constant_Dict;
		private static Dictionary<AF_Lang_Exception, string> AF_Exception_Dict;
		private static Dictionary<AF_Lang_Information, string> AF_Information_Dict;
		private static Dictionary<AF_Lang_Menu, string> AF_Menu_Dict;
		private static Dictionary<AF_Lang_ToolBar, string> AF_ToolBar_Dict;
		private static Dictionary<RC_Lang_CommandOption, string> RC_CommandOption_Dict;
        private static Dictionary<RC_Lang_CommandPrompt, string> RC_CommandPrompt_Dict;
		private static Dictionary<RC_Lang_Description, string> RC_Description_Dict;
		#endregion Language Dictionaries

		internal static void Init()
		{

			try
			{

				// The culture comes from Rhino's appearance language identifier. An unknown
				// identifier raises CultureNotFoundException, which is handled below.
				CI = new CultureInfo(Rhino.ApplicationSettings.AppearanceSettings.LanguageIdentifier);
                var twoLetterISOLanguageName = CI.TwoLetterISOLanguageName;

                /* Always started in English*/
                String CULTURE;

                CULTURE = twoLetterISOLanguageName;
				// Only the default branch exists, so every language currently loads the English
				// dictionaries. A new language needs its own case that fills all eight
				// dictionaries.
				switch (CULTURE)
				{

					default: 
					{

						/*English*/
						AF_Constant.Get_EN(ref AF_Constant_Dict);
						AF_Exception.Get_EN(ref AF_Exception_Dict);
						AF_Information.Get_EN(ref AF_Information_Dict);
						AF_Menu.Get_EN(ref AF_Menu_Dict);
						AF_ToolBar.Get_EN(ref AF_ToolBar_Dict);
						RC_CommandOption.Get_EN(ref RC_CommandOption_Dict);
						RC_CommandPrompt.Get_EN(ref RC_CommandPrompt_Dict);
						RC_Description.Get_EN(ref RC_Description_Dict);
                        break; 
					}
				}
            }
			#region Catch CultureNotFoundException
			catch (CultureNotFoundException)
			{

				// For an unknown culture, the fallback is en-US with the same English
				// dictionaries.
				CI = new CultureInfo("en-US");

				AF_Constant.Get_EN(ref AF_Constant_Dict);
				AF_Exception.Get_EN(ref AF_Exception_Dict);
				AF_Information.Get_EN(ref AF_Information_Dict);
				AF_Menu.Get_EN(ref AF_Menu_Dict);
				AF_ToolBar.Get_EN(ref AF_ToolBar_Dict);
				RC_CommandOption.Get_EN(ref RC_CommandOption_Dict);
				RC_CommandPrompt.Get_EN(ref RC_CommandPrompt_Dict);
				RC_Description.Get_EN(ref RC_Description_Dict);
			}
			#endregion Catch CultureNotFoundException
			#region Catch ArgumentOutOfRangeException
			catch (ArgumentOutOfRangeException ex) { throw new AFException(ex); }
			#endregion Catch ArgumentOutOfRangeException
			#region Catch ArgumentNullException
			catch (ArgumentNullException ex) { throw new AFException(ex); }
			#endregion Catch ArgumentNullException
			// Set the state to LISTEN after loading the dictionary.
			finally
			{

				// Updated the state only after loading all information
				IxlaRiaDoc.RhinoAppState.SetState(global::IxlaRia.Kernel.Events.AFEventState.LISTEN);
				// The finally block runs even when Init throws. The state is still set to LISTEN,
				// and the current culture is set to whatever CI holds.
				CultureInfo.CurrentCulture = CI;
			}
		}

		#region Utility methods
		/// <summary>
		/// Matches the key's runtime type against each enum in turn and returns the string from the
		/// matching dictionary. A null key or a key of any other type returns string.Empty. A key
		/// missing from its dictionary throws AFException wrapping KeyNotFoundException. The
		/// dictionaries must be filled by Init first.
		/// </summary>
		internal static string GetTranslationString(object key)
		{
			try
			{

				if (key is AF_Lang_Constant)
				{

					AF_Lang_Constant conSTR = (AF_Lang_Constant)key;
					return AF_Constant_Dict[conSTR];
				}

				if (key is AF_Lang_Exception)
				{

					AF_Lang_Exception excSTR = (AF_Lang_Exception)key;
					return AF_Exception_Dict[excSTR];
				}

				if (key is AF_Lang_Information)
				{

					AF_Lang_Information genSTR = (AF_Lang_Information)key;
					return AF_Information_Dict[genSTR];
				}

				if (key is AF_Lang_Menu)
				{

					AF_Lang_Menu menuSTR = (AF_Lang_Menu)key;
					return AF_Menu_Dict[menuSTR];
				}

				if (key is AF_Lang_ToolBar)
				{

					AF_Lang_ToolBar tbSTR = (AF_Lang_ToolBar)key;
					return AF_ToolBar_Dict[tbSTR]; ;
				}

				if (key is RC_Lang_CommandOption)
				{

					RC_Lang_CommandOption optionSTR = (RC_Lang_CommandOption)key;
					return RC_CommandOption_Dict[optionSTR];
				}

                if (key is RC_Lang_CommandPrompt)
                {

                    RC_Lang_CommandPrompt promptSTR = (RC_Lang_CommandPrompt)key;
                    return RC_CommandPrompt_Dict[promptSTR];
                }

                if (key is RC_Lang_Description)
				{

					RC_Lang_Description descSTR = (RC_Lang_Description)key;
					return RC_Description_Dict[descSTR];
				}

				return string.Empty;
			}
			catch (ArgumentNullException argnullex) { throw new AFException(argnullex); }
			catch (KeyNotFoundException keynotfoundexp) { throw new AFException(keynotfoundexp); }
		}
		/// <summary>
		/// Works like the overload above, but fills the template with args using CI. For example, a
		/// template "{0} of {1}" with args "3" and "5" gives "3 of 5". A template such as "{2}"
		/// with only two args throws FormatException, which is wrapped in AFException.
		/// KeyNotFoundException is not caught in this overload, so it reaches the caller unwrapped.
		/// </summary>
		internal static string GetTranslationString(object key, params string[] args)
		{
			try
			{

				if (key is AF_Lang_Constant)
				{

					AF_Lang_Constant conSTR = (AF_Lang_Constant)key;
					// The cast to object[] passes args as the format argument list itself, not as
					// a single argument.
					return string.Format(CI, AF_Constant_Dict[conSTR], (object[])args);
				}

				if (key is AF_Lang_Exception)
				{

					AF_Lang_Exception excSTR = (AF_Lang_Exception)key;
					return string.Format(CI, AF_Exception_Dict[excSTR], (object[])args);
				}

				if (key is AF_Lang_Information)
				{

					AF_Lang_Information genSTR = (AF_Lang_Information)key;
					return string.Format(CI, AF_Information_Dict[genSTR], (object[])args);
				}

				if (key is AF_Lang_Menu)
				{

					AF_Lang_Menu menuSTR = (AF_Lang_Menu)key;
					return string.Format(CI, AF_Menu_Dict[menuSTR], (object[])args);
				}

				if (key is AF_Lang_ToolBar)
				{

					AF_Lang_ToolBar tbSTR = (AF_Lang_ToolBar)key;
					return string.Format(CI, AF_ToolBar_Dict[tbSTR], (object[])args); ;
				}

				if (key is RC_Lang_CommandOption)
				{

					RC_Lang_CommandOption optionSTR = (RC_Lang_CommandOption)key;
					return string.Format(CI, RC_CommandOption_Dict[optionSTR], (object[])args);
				}

				if (key is RC_Lang_CommandPrompt)
				{

					RC_Lang_CommandPrompt promptSTR = (RC_Lang_CommandPrompt)key;
					return string.Format(CI, RC_CommandPrompt_Dict[promptSTR], (object[])args);
				}

				if (key is RC_Lang_Description)
				{

					RC_Lang_Description descSTR = (RC_Lang_Description)key;
					return string.Format(CI, RC_Description_Dict[descSTR], (object[])args);
				}

				// As in the first overload, a null key or an unrecognized key type returns
				// string.Empty.
				return string.Empty;
			}
			catch (ArgumentNullException argnullex) { throw new AFException(argnullex); }
			catch (FormatException formatex) { throw new AFException(formatex); }
		}
		#endregion
	}
}
