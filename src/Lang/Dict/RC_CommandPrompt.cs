/*
 * Builds the English text for command-line prompts and result messages, keyed by
 * RC_Lang_CommandPrompt values. Get_EN does all the work: it replaces the caller's dictionary
 * reference with a freshly built table and drops whatever the caller held before. Each call
 * allocates a new dictionary, and nothing is cached or shared between calls. The entries are of
 * three kinds: prompts asking the user to select or name something, "Return" messages with
 * numbered placeholders filled by string.Format, and file-dialog filter strings. The key type is
 * the command-prompt enum, so this table cannot be confused with the description table, which is
 * keyed by a different enum.
 */
using System.Collections.Generic;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Lang.Dict
{
    /// <summary>
    /// Holds no state and has no instance members, so it serves only as a container for the static
    /// builder below.
    /// </summary>
    internal class RC_CommandPrompt
    {
        /// <summary>
        /// The parameter is passed by ref because the method assigns a new instance rather than
        /// filling the existing one. A plain value parameter would leave the caller's variable
        /// unchanged, still null or still pointing at the old table. The incoming value is never
        /// read, so passing null is fine. Because the call replaces the reference, any other
        /// variable that shares the old dictionary keeps seeing the old contents.
        /// </summary>
        internal static void Get_EN(ref Dictionary<RC_Lang_CommandPrompt, string> dict)
        {
            // The collection initializer calls Add once per entry. A repeated enum key would
            // therefore throw ArgumentException at runtime, the first time this method runs, not
            // at compile time. An enum value with no entry here is simply absent: indexer lookups
            // on it throw KeyNotFoundException, and TryGetValue returns false. Placeholders are
            // positional. For example, string.Format of AttributeMoveReturn with "Height", "A" and
            // "B" gives "Attribute 'Height' moved from IxlaRia DataSet 'A' to 'B'." Supplying
            // fewer arguments than the highest index requires throws FormatException, while extra
            // arguments are ignored. The filter entries use the "description | pattern" form that
            // file dialogs split on the pipe.
            dict = new Dictionary<RC_Lang_CommandPrompt, string>()
            {
                {RC_Lang_CommandPrompt.IxlaRiaBake, "IxlaRia Bake" },
                {RC_Lang_CommandPrompt.IxlaRiaBakeFailed, "No transaction arguments have be set. This Backe operation was pointless." },
                {RC_Lang_CommandPrompt.AttributeCategorize, "Select Attribute to categorize" },
                {RC_Lang_CommandPrompt.AttributeCategorizeReturn, "Attribute '{0}' in DataSet '{1}' categorized." },
                {RC_Lang_CommandPrompt.AttributeChangeType, "Select Attribute to change type." },
                {RC_Lang_CommandPrompt.AttributeChangeTypeReturn, "Type of Attribute '{0}' in DataSet '{1}' change to '{2}'." },
                {RC_Lang_CommandPrompt.AttributeChangeTypeReturnFailed, "Type of Attribute '{0}' in DataSet '{1}' could not be changed." },
                {RC_Lang_CommandPrompt.AttributeDelete, "Select Attribute to remove" },
                {RC_Lang_CommandPrompt.AttributeDeleteReturn, "Attribute '{0}' removed from IxlaRia DataSet '{1}'" },
                {RC_Lang_CommandPrompt.AttributeMove, "Select Attribute to move" },
                {RC_Lang_CommandPrompt.AttributeNew, "Attribute DataSetName" },
                {RC_Lang_CommandPrompt.AttributeNewReturn, "Attribute '{0}' added to IxlaRia DataSet '{1}'." },
                {RC_Lang_CommandPrompt.AttributeNothingToMove, "Nothing got moved - same IxlaRia DataSet" },
                {RC_Lang_CommandPrompt.AttributeMoveReturn, "Attribute '{0}' moved from IxlaRia DataSet '{1}' to '{2}'." },
                {RC_Lang_CommandPrompt.AttributeRename, "Select Attribute to rename" },
                {RC_Lang_CommandPrompt.AttributeRenameReturn, "Attribute '{0}' renamed to '{1}' in IxlaRia DataSet '{2}'." },
                {RC_Lang_CommandPrompt.AttributesNoneInDataSet, "No Attribute(s) in IxlaRia DataSet '{0}'" },
                {RC_Lang_CommandPrompt.CategoryChangeColour, "Select Category to change colour" },
                {RC_Lang_CommandPrompt.CategoryChangeColourReturn, "Colour changed for category '{0}'." },
                {RC_Lang_CommandPrompt.CategoryColourByReturn, "Rhino objects coloured based on attribute '{0}' turned {1}." },
                {RC_Lang_CommandPrompt.CategoryDelete, "Select Category to delete" },
                {RC_Lang_CommandPrompt.CategoryDeleteReturn, "Category '{0}' deleted." },
                {RC_Lang_CommandPrompt.CategoryExport, "Select file to export to" },
                {RC_Lang_CommandPrompt.CategoryExportReturn, "Categories exported to file '{0}'." },
                {RC_Lang_CommandPrompt.CategoryFileFilter, "IxlaRia Categories (*.afc) | *.afc" },
                {RC_Lang_CommandPrompt.CategoryImport, "Select file to import from" },
                {RC_Lang_CommandPrompt.CategoryImportReturn, "Categories successfully imported from file '{0}'." },
                {RC_Lang_CommandPrompt.CategoryNew, "Category DataSetName" },
                {RC_Lang_CommandPrompt.CategoryNewReturn, "Category '{0}' added to IxlaRia." },
                {RC_Lang_CommandPrompt.CategoryRename, "Select Category to rename" },
                {RC_Lang_CommandPrompt.CategoryRenameReturn, "Category '{0}' renamed to '{1}'." },
                {RC_Lang_CommandPrompt.CategoriesNoneInIxlaRia, "No Category in IxlaRia" },
                {RC_Lang_CommandPrompt.ElementsNoneInCategory, "No elements in Category '{0}'." },
                {RC_Lang_CommandPrompt.DataSetAddTo, "Select Component(s) to add to DataSet" },
                {RC_Lang_CommandPrompt.DataSetAddToReturn, "{0} Component(s) added to IxlaRia DataSet '{1}'." },
                {RC_Lang_CommandPrompt.DataSetChangeColour, "Select DataSet Colour" },
                {RC_Lang_CommandPrompt.DataSetChangeColourReturn, "DataSet '{0}' colour changed." },
                {RC_Lang_CommandPrompt.DataSetClose, "Select DataSet to close" },
                {RC_Lang_CommandPrompt.DataSetCloseReturn, "DataSet '{0}' closed." },
                {RC_Lang_CommandPrompt.DataSetCloseAll, "Close all DataSet(s)" },
                {RC_Lang_CommandPrompt.DataSetCloseAllReturn, "Close all DataSet(s)" },
                {RC_Lang_CommandPrompt.DataSetCloseAllButThis, "Select DataSet to keep open" },
                {RC_Lang_CommandPrompt.DataSetCloseAllButThisReturn, "All DataSet(s) closed but '{0}'." },
                {RC_Lang_CommandPrompt.DataSetCopyTo, "Select Component(s) to move/copy to DataSet" },
                {RC_Lang_CommandPrompt.DataSetCSVExport, "Select DataSet to export" },
                {RC_Lang_CommandPrompt.DataSetCSVExportReturn, "DataSet '{0}' successfully exported to '{1}'." },
                {RC_Lang_CommandPrompt.DataSetCSVImport, "Select DataSet to import CSV file to" },
                {RC_Lang_CommandPrompt.DataSetCSVImportReturn, "File '{0}' successfully imported into DataSet '{1}'." },
                {RC_Lang_CommandPrompt.DataSetGMLImport, "Import GML" },
                {RC_Lang_CommandPrompt.DataSetDelete, "Select DataSet to delete" },
                {RC_Lang_CommandPrompt.DataSetDeleteReturn, "DataSet '{0}' deleted." },
                {RC_Lang_CommandPrompt.DataSetNew, "DataSet DataSetName" },
                {RC_Lang_CommandPrompt.DataSetNewReturn, "DataSet '{0}' added to IxlaRia." },
                {RC_Lang_CommandPrompt.DataSetOpen, "Select DataSet to open" },
                {RC_Lang_CommandPrompt.DataSetOpenReturn, "DataSet '{0}' opened." },
                {RC_Lang_CommandPrompt.DataSetPopulateUserStrings, "Populate UserStrings" },
                {RC_Lang_CommandPrompt.DataSetPopulateUserStringsReturn, "Populate UserStrings for DataSet '{0}' turned '{1}'." },
                {RC_Lang_CommandPrompt.DataSetAllAlreadyOpen, "All DataSet(s) already open." },
                {RC_Lang_CommandPrompt.DataSetRemoveFrom, "Select Component(s) to remove from  DataSet" },
                {RC_Lang_CommandPrompt.DataSetRemoveFromReturn, "{0} Component(s) removed from DataSet '{1}'." },
                {RC_Lang_CommandPrompt.DataSetRename, "Select DataSet to rename" },
                {RC_Lang_CommandPrompt.DataSetRenameReturn, "DataSet '{0}' renamed to '{1}'." },
                {RC_Lang_CommandPrompt.DataSetOnlyOneInIxlaRia, "Only one DataSet in IxlaRia." },
                {RC_Lang_CommandPrompt.DataSetsNoneInIxlaRia, "No DataSet(s) in IxlaRia." },
                {RC_Lang_CommandPrompt.DataSetsNoneInIxlaRiaOrAllClosed, "No DataSet(s) in IxlaRia or all closed." },
                {RC_Lang_CommandPrompt.DataSetSetTrackingReturn, "Object tracking for DataSet '{0}' turned '{1}'." },
                {RC_Lang_CommandPrompt.DataSetSetTracking, "Set IxlaRia DataSet Tracking" },
                {RC_Lang_CommandPrompt.ElementAdd, "Element DataSetName" },
                {RC_Lang_CommandPrompt.ElementAddReturn, "Element '{0}' added to Category '{1}'." },
                {RC_Lang_CommandPrompt.ElementChangeColour, "Select Element to change colour" },
                {RC_Lang_CommandPrompt.ElementChangeColourReturn, "Colour changed for element '{0}'." },
                {RC_Lang_CommandPrompt.ElementCopy, "Select Element to copy" },
                {RC_Lang_CommandPrompt.ElementCopyReturn, "Element '{0}' copied from Category '{1}' to '{2}'." },
                {RC_Lang_CommandPrompt.ElementRemove, "Select Element to remove" },
                {RC_Lang_CommandPrompt.ElementRemoveReturn, "Element '{0}' removed from Category '{1}'." },
                {RC_Lang_CommandPrompt.ElementRename, "Select Element to rename" },
                {RC_Lang_CommandPrompt.ElementRenameReturn, "Element '{0}' renamed to '{1}' in Category '{2}'." },
                {RC_Lang_CommandPrompt.PropertyAdd, "Property DataSetName" },
                {RC_Lang_CommandPrompt.PropertyAddReturn, "Property '{0}' added to Element '{1}' in Category '{2}'." },
                {RC_Lang_CommandPrompt.PropertyChangeColour, "Select Property Colour" },
                {RC_Lang_CommandPrompt.PropertyRemove, "Select Property to remove" },
                {RC_Lang_CommandPrompt.PropertyRemoveReturn, "Property '{0}' removed from Element '{1}' in Category '{2}'." },
                {RC_Lang_CommandPrompt.PropertyRename, "Select Property to rename" },
                {RC_Lang_CommandPrompt.PropertyRenameReturn, "Property '{0}' renamed to '{1}'." },
                {RC_Lang_CommandPrompt.PropertyUpdateValue, "Select Property to update value" },
                {RC_Lang_CommandPrompt.PropertyUpdateValueReturn, "Property value updated." },
                {RC_Lang_CommandPrompt.PropertyTypeDelete, "Select PropertyType to delete" },
                {RC_Lang_CommandPrompt.PropertyTypeDeleteReturn, "PropertyType '{0}' deleted." },
                {RC_Lang_CommandPrompt.PropertyTypeNew, "PropertyType DataSetName" },
                {RC_Lang_CommandPrompt.PropertyTypeNewReturn, "PropertyType '{0}' of BaseType '{1}' added to IxlaRia." },
                {RC_Lang_CommandPrompt.PropertyTypeRename, "Select PropertyType to rename" },
                {RC_Lang_CommandPrompt.PropertyTypeRenameReturn, "PropertyType '{0}' renamed to '{1}'." },
                {RC_Lang_CommandPrompt.PropertyTypesNoneInIxlaRia, "No PropertyType in IxlaRia" },
                {RC_Lang_CommandPrompt.SchemaExport, "Select file to export schema to" },
                {RC_Lang_CommandPrompt.SchemaExportReturn, "IxlaRia DataSet '{0}' Schema successfully exported to '{1}'." },
                {RC_Lang_CommandPrompt.SchemaExportAllReturn, "IxlaRia Schema successfully exported to '{0}'." },
                {RC_Lang_CommandPrompt.ExportSQLite, "Select file to export embedded SQLite database to" },
                {RC_Lang_CommandPrompt.ExportSQLiteReturn, "Embedded SQLite database successfully exported to '{0}'." },
                {RC_Lang_CommandPrompt.SchemaImportReturn, "IxlaRia Schema '{0}' successfully imported." },
                {RC_Lang_CommandPrompt.SelectFile, "Select File" },
                {RC_Lang_CommandPrompt.SelectFileCSVFilter, "CSV Files (*.csv) | *.csv" },
                {RC_Lang_CommandPrompt.SelectFileAFSchemaFilter, "IxlaRia Schema (*.af) | *.af" },
                {RC_Lang_CommandPrompt.SelectFileAFSQLiteFilter, "SQLite (*.sqlite3) | *.sqlite3" }
            };
        }
    }
}
