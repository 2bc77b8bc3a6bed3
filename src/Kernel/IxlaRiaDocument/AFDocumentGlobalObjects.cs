/*
 * Holds one document's categories, settings and property types, and converts them to and from a
 * single persistent document object. Saving and loading both handle property types first, then
 * categories, then settings.
 */
using IxlaRia.Kernel.IxlaRiaDocument.Globals;
using IxlaRia.Kernel.IO;
using IxlaRia.Kernel.Types.Exceptions;

namespace IxlaRia.Kernel.IxlaRiaDocument
{
    /// <summary>
    /// This class contains all the global objects for the current IxlaRiaDocument.
    /// </summary>
    internal class AFDocumentGlobalObjects
    {
        internal AFDocumentCategories AFDocCategories;
        internal AFDocumentSettings AFDocPreferences;

        /// <summary>
        /// These are property types that can be drawn upon when creating new categories and metrics.
        /// </summary>
        internal AFDocumentPropertyTypes AFDocPropertyTypes;

        /// <summary>
        /// Each collection starts new here, so saving or loading right after construction calls
        /// into real objects rather than null fields.
        /// </summary>
        internal AFDocumentGlobalObjects()
        {
            AFDocCategories = new AFDocumentCategories();
            AFDocPreferences = new AFDocumentSettings();
            AFDocPropertyTypes = new AFDocumentPropertyTypes();
        }

        public AFPersistantDocument SerializePersistantData()
        {
            try
            {
                // Each collection's Save result fills one list on the returned object.
                var pDoc = new AFPersistantDocument
                {
                    PropertyTypesList = AFDocPropertyTypes.Save(),
                    CategoriesList = AFDocCategories.Save(),
                    SettingsList = AFDocPreferences.Save()
                };

                return pDoc;
            }
            catch (AFException)
            {
                // An AFException is rethrown with its original stack trace.
                throw;
            }
        }

        public void LoadPersistantData(AFPersistantDocument pDoc)
        {
            try
            {
                // If a later Load throws, the earlier collections stay loaded from pDoc and the
                // rest are left as they were.
                AFDocPropertyTypes.Load(pDoc.PropertyTypesList);
                AFDocCategories.Load(pDoc.CategoriesList);
                AFDocPreferences.Load(pDoc.SettingsList);
            }
            catch (AFException)
            {
                throw;
            }
        }
    }
}
