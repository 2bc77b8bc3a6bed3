/*
 * Holds the document's preferences in a dictionary keyed by AFPreferenceKey, which Init seeds from
 * the default fields and SetDefault rebuilds the same way. Get hands out a copy, and TryGetValue
 * turns a stored value back into the type its AFPreferenceType names. Save and Load move the whole
 * dictionary to and from a byte array through IxlaRiaUtilities, and Reset swaps in a dictionary
 * supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Colour;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Preferences;
using IxlaRia.Kernel.Utilities;

namespace IxlaRia.Kernel.IxlaRiaDocument.Globals
{
    internal class AFDocumentSettings
    {
        #region Fields

        /// <summary>
        /// SetDefault and Reset replace this dictionary. Load first empties the current dictionary
        /// and then replaces it. A reference taken earlier is therefore left unchanged after
        /// SetDefault or Reset but ends up empty after Load.
        /// </summary>
        internal Dictionary<AFPreferenceKey, AFPreference> Preferences { get; set; }

        #endregion Fields

        #region Default Settings

        internal AFColour DefaultDataGridGridlineColor = new AFColour(Eto.Drawing.Colors.LightSlateGray);
        internal AFColour DefaultDataGridAlternatingRowColor = new AFColour(Eto.Drawing.Colors.WhiteSmoke);
        internal AFColour DefaultSelectionForegroundColor = new AFColour(Eto.Drawing.Colors.DimGray);
        internal int DefaultAPIDataSetBackgroundTransparency = 30;
        internal double DefaultButtonHoldTimeOut = 1f;
        internal int DefaultFilterWindowTransparency = 70;
        internal bool DefaultSyncFilter = false;
        internal char DefaultCSVDelimiter = ';';
        internal bool DefaultShowIdAttribute = true;

        #endregion Default Settings

        #region Constructors

        public AFDocumentSettings()
        {
            Preferences = Init();
        }



        internal Dictionary<AFPreferenceKey, AFPreference> Init()
        {
            // Only these four keys exist until Reset or Load brings another set. For any other
            // key, SetPreference and GetDefault throw and TryGetValue returns false. Each entry
            // passes the same default field for both of its value arguments.
            return new Dictionary<AFPreferenceKey, AFPreference> {
                                                                    {AFPreferenceKey.CSVDelimiter,new AFPreference("CSV Delimiter",DefaultCSVDelimiter,DefaultCSVDelimiter,AFPreferenceType.Char, "File", null, null) },
                                                                    {AFPreferenceKey.DataGridGridlineColor, new AFPreference("DataGrid Grid-line Color", DefaultDataGridGridlineColor, DefaultDataGridGridlineColor, AFPreferenceType.Colour, "File", null, null) },
                                                                    {AFPreferenceKey.DataGridAlternatingRowColor,new AFPreference("DataGrid Alternating Row Color",DefaultDataGridAlternatingRowColor,DefaultDataGridAlternatingRowColor,AFPreferenceType.Colour, "File", null, null) },
                                                                    {AFPreferenceKey.ShowIdAttribute, new AFPreference("Show Id Attribute",DefaultShowIdAttribute,DefaultShowIdAttribute,AFPreferenceType.Boolean, "File", null, null)}
                                                                 };
        }

        internal void SetDefault()
        {
            Preferences = Init();
        }

        #endregion

        #region Methods

        internal Dictionary<AFPreferenceKey, AFPreference> Get()
        {
            // Builds a new dictionary with a new AFPreference made from each stored one, so
            // replacing entries in the result leaves Preferences as it is.
            return Preferences.ToDictionary(e => e.Key, e => new AFPreference(e.Value));
        }

        internal List<AFPreference> GetPreferences()
        {
            try
            {
                return Preferences.Values.ToList();
            }
            catch (ArgumentNullException exception)
            {
                throw new AFException(exception);
            }
        }

        internal object GetDefault(AFPreferenceKey setting)
        {
            try
            {
                // A key missing from Preferences makes the indexer throw KeyNotFoundException,
                // which reaches the caller as an AFException.
                return Preferences[setting].DefaultValue;
            }
            catch (ArgumentNullException exception)
            {
                throw new AFException(exception);
            }
            catch (KeyNotFoundException exception)
            {
                throw new AFException(exception);
            }
        }

        /// <summary>
        /// Returns false, with o set to null, when the key is absent, when its type is not handled
        /// below, or when parsing fails. Values round-trip through their text. For example, the
        /// ShowIdAttribute default true becomes "True" and parses back to true, and the CSV default
        /// ';' becomes ";" and parses to the char ';'.
        /// </summary>
        internal bool TryGetValue(AFPreferenceKey key, out object o)
        {
            try
            {
                if (Preferences.ContainsKey(key))
                {
                    switch (Preferences[key].Type)
                    {
                        case AFPreferenceType.Boolean:
                            if (bool.TryParse(Preferences[key].Value.ToString(), out bool b))
                            {
                                o = b;
                                return true;
                            }

                            break;

                        case AFPreferenceType.Char:
                            if (char.TryParse(Preferences[key].Value.ToString(), out char c))
                            {
                                o = c;
                                return true;
                            }

                            break;

                        case AFPreferenceType.Colour:
                            // Colour is cast rather than parsed, so a value that is not an
                            // AFColour throws InvalidCastException, which the catch below does not
                            // turn into an AFException.
                            o = (AFColour)Preferences[key].Value;
                            return true;

                        case AFPreferenceType.Double:
                            if (double.TryParse(Preferences[key].Value.ToString(), out double d))
                            {
                                o = d;
                                return true;
                            }

                            break;

                        case AFPreferenceType.Integer:
                            if (int.TryParse(Preferences[key].Value.ToString(), out int i))
                            {
                                o = i;
                                return true;
                            }

                            break;

                        case AFPreferenceType.String:
                            o = Preferences[key].Value.ToString();
                            return true;

                        default:
                            break;
                    }
                }

                o = null;
                return false;
            }
            catch (ArgumentNullException exception)
            {
                throw new AFException(exception);
            }
        }

        internal void SetPreference(AFPreferenceKey key, object value)
        {
            // The key must already be present. A missing one makes the indexer throw
            // KeyNotFoundException, which this method does not wrap.
            Preferences[key].SetValue(value);
        }

        internal void Reset(Dictionary<AFPreferenceKey, AFPreference> settings)
        {
            try
            {
                 // Stores the caller's dictionary itself rather than a copy. Later changes through
                 // either reference are shared, and a following Load clears it.
                 Preferences = settings;
            }
            catch (ArgumentNullException exception)
            {
                throw new AFException(exception);
            }
            catch (KeyNotFoundException exception)
            {
                throw new AFException(exception);
            }
        }

        #endregion Methods

        #region Serialization & Deserialization

        internal byte[] Save()
        {
            try
            {
                return IxlaRiaUtilities.ConverToByteArray(Preferences);
            }
            catch (AFException)
            {
                throw;
            }
        }

        internal void Load(byte[] values)
        {
            try
            {
                // The old dictionary is emptied before deserializing. If ConvertByteArrayToType
                // throws, Preferences is left empty rather than holding its previous values.
                Preferences.Clear();
                Preferences = IxlaRiaUtilities.ConvertByteArrayToType<Dictionary<AFPreferenceKey, AFPreference>>(values);
            }
            catch (AFException)
            {
                throw;
            }
        }
        #endregion Serialization & Deserialization
    }
}
