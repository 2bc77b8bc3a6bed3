namespace IxlaRia.RhinoCommands
{
	/// <summary>
	/// Public and numbered from 0 in declaration order, so IxlaRia is 0 and the default. Members
	/// are grouped by comment only, so inserting into a group renumbers every later member. Convert
	/// by name, not by number, when values must survive a reorder.
	/// </summary>
	public enum RCNames
	{
		IxlaRia,

		//---------------------------
		AF_AbstractCommand,

		// Attributes ---------------
		AF_AttributeAdd,
		AF_AttributeChangeType,
		AF_AttributeMove,
		AF_AttributeRename,
		AF_AttributeRemove,
		AF_AttributeUpdateValues,
		AF_AttributeCategorize,

		// Bakes --------------------
		AF_Bake,

		// Close --------------------
		AF_Close,

		// Categories ---------------
		AF_Categories,
		AF_CategoryChangeColour,
		AF_CategoryColourBy,
		AF_CategoriesImport,
		AF_CategoriesExport,
		AF_CategoryDelete,
		AF_CategoryNew,
		AF_CategoryRename,

		// DataSet ------------------
		AF_DataSetAddTo,
		AF_DataSetChangeColor,
		AF_DataSetClose,
		AF_DataSetCloseAll,
		AF_DataSetCloseAllButThis,
		AF_DataSetCopyTo,
		AF_DataSetExportCSV,
		AF_DataSetImportCSV,
		AF_DataSetImportGML,
		AF_DataSetDelete,
		AF_DataSetNew,
		AF_DataSetOpen,
		AF_DataSetPopulateUserStrings,
		AF_DataSetRemoveFrom,
		AF_DataSetRename,
		AF_DataSetTracking,

		// Elements -----------------
		AF_ElementAdd,
		AF_ElementChangeColour,
		AF_ElementCopy,
		AF_ElementRemove,
		AF_ElementRename,

		// Hidden -------------------
		AF_HiddenIdOnOff,
		AF_HiddenSelect,
		AF_HiddenUpdateGeometry,

		// Properties ---------------
		AF_PropertyAdd,
		AF_PropertyRemove,
		AF_PropertyRename,
		AF_PropertyUpdateValue,

		// PropertyType -------------
		AF_PropertyTypeChangeType,
		AF_PropertyTypeDelete,
		AF_PropertyTypeNew,
		AF_PropertyTypeRename,


		// UI Windows ---------------
		AF_ObjectEdit,
		AF_Preferences,

		// Schema -------------------
		AF_ExportSchema,
		AF_ImportSchema,

		// Export -------------------
		AF_ExportSQLite,

	}
}
