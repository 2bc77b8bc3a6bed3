/*
 * Declares five internal enums whose members carry no explicit values, so each member's value is
 * its position within its own enum. The enums share no values: a member name that appears in more
 * than one enum has a separate value in each. Blank lines and group comments do not affect
 * numbering.
 */
namespace IxlaRia.Lang.Enum 
{
	/// <summary>
	/// Internal by default, so only code in this assembly can use it. Members take implicit values
	/// from 0 upward in declaration order, so inserting, removing or reordering a member shifts
	/// every later value. AFMenu_IxlaRia is 0 and the default of the type.
	/// </summary>
	enum AF_Lang_Menu
	{
		AFMenu_IxlaRia,
		AFMenu_IxlaRia_About,
		AFMenu_IxlaRia_Close,
		AFMenu_IxlaRia_Export,
		AFMenu_IxlaRia_Export_SQLite,
		AFMenu_IxlaRia_Export_Schema,
		AFMenu_IxlaRia_Import,
		AFMenu_IxlaRia_Import_Schema,
		AFMenu_IxlaRia_Import_GML,
		AFMenu_IxlaRia_Preferences,

		/// <summary>
		/// The ten members above hold 0 to 9, so AFMenu_Attribute is 10 and its six-member group
		/// spans 10 to 15.
		/// </summary>
		AFMenu_Attribute,
		AFMenu_Attribute_Add,
		AFMenu_Attribute_Categorize,
		AFMenu_Attribute_CopyMove,
		AFMenu_Attribute_Remove,
		AFMenu_Attribute_Rename,

		AFMenu_Category,
		AFMenu_Category_ChangeColour,
		AFMenu_Category_Delete,
		AFMenu_Category_Export,
		AFMenu_Category_Import,
		AFMenu_Category_New,
		AFMenu_Category_Rename,
		AFMenu_Category_View,

		/// <summary>
		/// The Category group spans 16 to 23, so AFMenu_DataSet is 24. Its nineteen members, up to
		/// AFMenu_DataSet_Settings, span 24 to 42.
		/// </summary>
		AFMenu_DataSet,
		AFMenu_DataSet_Close,
		AFMenu_DataSet_CloseAll,
		AFMenu_DataSet_CloseAllButThis,
		AFMenu_DataSet_ChangeColour,
		AFMenu_DataSet_Delete,
		AFMenu_DataSet_Export,
		AFMenu_DataSet_Export_CSV,
		AFMenu_DataSet_Import,
		AFMenu_DataSet_Import_CSV,
		AFMenu_DataSet_New,
		AFMenu_DataSet_Open,
		AFMenu_DataSet_PopulateUserStrings,
		AFMenu_DataSet_Rename,
		AFMenu_DataSet_RhinoObjects,
		AFMenu_DataSet_RhinoObjects_AddTo,
		AFMenu_DataSet_RhinoObjects_MoveCopyTo,
		AFMenu_DataSet_RhinoObjects_RemoveFrom,
		AFMenu_DataSet_Settings,

		AFMenu_Element,
		AFMenu_Element_Add,
		AFMenu_Element_ChangeColour,
		AFMenu_Element_Copy,
		AFMenu_Element_Remove,
		AFMenu_Element_Rename,

		AFMenu_Property,
		AFMenu_Property_Add,
		AFMenu_Property_Remove,
		AFMenu_Property_Rename,
		AFMenu_Property_Update,

		AFMenu_PropertyType,
		AFMenu_PropertyType_ChangeType,
		AFMenu_PropertyType_Delete,
		AFMenu_PropertyType_New,
		AFMenu_PropertyType_Rename,

		AFMenu_Edit,
		AFMenu_Edit_Copy,
		AFMenu_Edit_Find,
		AFMenu_Edit_Paste,
		AFMenu_Edit_Replace,

		AFMenu_Help,
		AFMenu_Help_About,
		AFMenu_Help_Wiki,

		AFMenu_Query,
		AFMenu_Query_New,
		AFMenu_Query_Open,
		AFMenu_Query_Save,

		/// <summary>
		/// AFMenu_Tools is 71 and AFMenu_Tools_Sett is 72, the highest value, so an array indexed
		/// by this enum needs 73 slots.
		/// </summary>
		AFMenu_Tools,
		AFMenu_Tools_Sett,
	}
	/// <summary>
	/// Numbered from 0 on its own. Category_ChangeColour is 0 here, while
	/// AFMenu_Category_ChangeColour is 17, so a value cannot be passed between the two enums by
	/// casting.
	/// </summary>
	enum AF_Lang_ToolBar
	{
		Category_ChangeColour,
		Category_Delete,
		Category_New,
		Category_Rename,

		Element_Add,
		Element_ChangeColour,
		Element_Copy,
		Element_Remove,
		Element_Rename,

		Property_Add,
		Property_Remove,
		Property_Rename,
		Property_UpdateValue,

		PropertyType_ChangeType,
		PropertyType_Delete,
		PropertyType_New,
		PropertyType_Rename,
	}
	/// <summary>
	/// Members run roughly alphabetically but not strictly: Colour precedes Checked, and
	/// PopulateUserStrings follows PropertyType. An insertion shifts every later value.
	/// </summary>
	enum RC_Lang_CommandOption
	{
		Attribute,
		AttributeType,
		AttributeGeoType,
		BaseType,
		Browse,
		Category,
		CategoryFrom,
		CategoryTo,
		Colour,
		Checked,
		CreateNew,
		DataSet,
		DataSetFrom,
		DataSetTo,
		Default,
		DeleteRhinoObjects,
		Element,
		ExportAll,
		/// <summary>
		/// False is 18 and True is 33. Their integer values say nothing about a boolean, so cast
		/// them neither to bool nor from it.
		/// </summary>
		False,
		IsCopy,
		IsTracking,
		IsSequential,
		Layer,
		Multiple,
		No,
		None,
		Null,
		Off,
		On,
		Property,
		PropertyType,
		PopulateUserStrings,
		RhinoObjectFilter,
		True,
		Yes,
	}
	/// <summary>
	/// Section comments only group members. IxlaRiaBake is 0 and the count runs straight through
	/// every section.
	/// </summary>
	enum RC_Lang_CommandPrompt
	{
		// Rhino Commands
		IxlaRiaBake,
		IxlaRiaBakeFailed,

		// Schema ---------------------
		SchemaExport,
		SchemaExportReturn,
		SchemaExportAllReturn,
		SchemaImportReturn,

		// ExportDB -------------------
		ExportSQLite,
		ExportSQLiteReturn,

		// Attributes -----------------
		AttributeCategorize,
		AttributeCategorizeReturn,
		AttributeChangeType,
		AttributeChangeTypeReturn,
		AttributeChangeTypeReturnFailed,
		AttributeDelete,
		AttributeDeleteReturn,
		AttributeMove,
		AttributeNew,
		AttributeNewReturn,
		AttributeNothingToMove,
		AttributeMoveReturn,
		AttributeRename,
		AttributeRenameReturn,
		AttributesNoneInDataSet,

		// Categories -----------------
		CategoryChangeColour,
		CategoryChangeColourReturn,
		CategoryColourByReturn,
		CategoryDelete,
		CategoryDeleteReturn,
		CategoryExport,
		CategoryExportReturn,
		CategoryFileFilter,
		CategoryImport,
		CategoryImportReturn,
		CategoryNew,
		CategoryNewReturn,
		CategoryRename,
		CategoryRenameReturn,
		CategoriesNoneInIxlaRia,

		// DataSets -------------------
		DataSetAddTo,
		DataSetAddToReturn,
		DataSetChangeColour,
		DataSetChangeColourReturn,
		DataSetClose,
		DataSetCloseReturn,
		DataSetCloseAll,
		DataSetCloseAllReturn,
		DataSetCloseAllButThis,
		DataSetCloseAllButThisReturn,
		DataSetCopyTo,
		

		// CSV ------------------------
		DataSetCSVExport,
		DataSetCSVExportReturn,
		DataSetCSVImport,
		DataSetCSVImportReturn,
		DataSetGMLImport,

		DataSetDelete,
		DataSetDeleteReturn,
		DataSetNew,
		DataSetNewReturn,
		DataSetOpen,
		/// <summary>
		/// Because this member sits between them, DataSetOpenReturn is two after DataSetOpen, not
		/// one. Do not derive a Return member by adding 1 to its command.
		/// </summary>
		DataSetAllAlreadyOpen,
		DataSetOpenReturn,
		DataSetPopulateUserStrings,
		DataSetPopulateUserStringsReturn,
		DataSetRemoveFrom,
		DataSetRemoveFromReturn,
		DataSetRename,
		DataSetRenameReturn,
		DataSetSetTracking,
		DataSetSetTrackingReturn,
		DataSetOnlyOneInIxlaRia,
		DataSetsNoneInIxlaRia,
		DataSetsNoneInIxlaRiaOrAllClosed,

		// Elements -------------------
		ElementAdd,
		ElementAddReturn,
		ElementChangeColour,
		ElementChangeColourReturn,
		ElementCopy,
		ElementCopyReturn,
		ElementRemove,
		ElementRemoveReturn,
		ElementRename,
		ElementRenameReturn,
		ElementsNoneInCategory,

		// Properties -----------------
		PropertyAdd,
		PropertyAddReturn,
		PropertyChangeColour,
		PropertyRemove,
		PropertyRemoveReturn,
		PropertyRename,
		PropertyRenameReturn,
		PropertyUpdateValue,
		PropertyUpdateValueReturn,

		// PropertyType ---------------
		PropertyTypeDelete,
		PropertyTypeDeleteReturn,
		PropertyTypeNew,
		PropertyTypeNewReturn,
		PropertyTypeRename,
		PropertyTypeRenameReturn,
		PropertyTypesNoneInIxlaRia,

		// File -----------------------
		SelectFile,
		/// <summary>
		/// The three filter members follow SelectFile directly and are the enum's last values.
		/// </summary>
		SelectFileCSVFilter,
		SelectFileAFSchemaFilter,
		SelectFileAFSQLiteFilter,
	}
	/// <summary>
	/// Internal, numbered by declaration order. IxlaRia is 0. Members with the same name as in
	/// RC_Lang_CommandPrompt, such as AttributeDelete, have their own unrelated values.
	/// </summary>
	enum RC_Lang_Description
	{
		// Rhino commands
		IxlaRia,
		IxlaRiaBake,

		// Attributes -----------------
		AttributeDelete,
		AttributeMove,
		AttributeNew,
		AttributeRename,
		AttributeUpdateValues,

		// Categories -----------------
		CategoryDelete,
		CategoriesDisplay,
		CategoriesExport,
		CategoriesImport,
		CategoryNew,
		CategoryRename,

		// Elements -------------------
		ElementAdd,
		ElementCopy,
		ElementRemove,
		ElementRename,

		// Properties -----------------
		PropertyAdd,
		PropertyRemove,
		PropertyRename,
		PropertyUpdateValue,

		// PropertyType ---------------
		PropertyTypeDelete,
		PropertyTypeNew,
		PropertyTypeRename,

		// CSV ------------------------
		CSVExport,
		CSVImport,

		// DataSets -------------------
		DataSetAddTo,
		DataSetChangeColor,
		DataSetClose,
		DataSetCloseAll,
		DataSetCloseAllButThis,
		DataSetDelete,
		DataSetNew,
		DataSetOpen,
		DataSetOpenAll,
		DataSetRemoveFrom,
		/// <summary>
		/// DataSetRename is 36, so UnknownCommand, declared after it, is 37 and the highest value.
		/// </summary>
		DataSetRename,

		// Command Unknown ------------
		UnknownCommand,
	}
}
