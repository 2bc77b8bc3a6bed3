/*
 * Maps command-option keys to English option words through one static method, which swaps a new
 * dictionary into the caller's variable on every call. The values are single words or joined
 * words, with no spaces and no placeholders, such as FromCategory and IsSequential, so each can be
 * used verbatim without formatting.
 */
using IxlaRia.Lang.Enum;
using System.Collections.Generic;


namespace IxlaRia.Lang.Dict
{
    /// <summary>
    /// The class has no fields, and the static method below is its only member.
    /// </summary>
    internal class RC_CommandOption
    {
        /// <summary>
        /// dict is assigned without being read, so the caller's earlier table, or null, is simply
        /// replaced, and any other reference to the old object is left as it was.
        /// </summary>
        internal static void Get_EN(ref Dictionary<RC_Lang_CommandOption, string> dict)
        {
            // Text and key name do not always match. AttributeType is stored as Type,
            // AttributeGeoType as GeometricType, CategoryFrom as FromCategory, DataSetTo as
            // ToDataSet and Null as NULL, so code must translate through this table rather than
            // call ToString on the enum member. Yes-or-no style words appear as three pairs,
            // True/False, Yes/No and On/Off, each under its own key. A key repeated in this list
            // would make the initializer's Add throw ArgumentException.
            dict = new Dictionary<RC_Lang_CommandOption, string>()
            {
                {
                    RC_Lang_CommandOption.Attribute,
                    "Attribute"
                },
                {
                    RC_Lang_CommandOption.AttributeType,
                    "Type"
                },
                {
                    RC_Lang_CommandOption.AttributeGeoType,
                    "GeometricType"
                },
                {
                    RC_Lang_CommandOption.BaseType,
                    "BaseType"
                },
                {
                    RC_Lang_CommandOption.Browse,
                    "Browse"
                },
                {
                    RC_Lang_CommandOption.Category,
                    "Category"
                },
                {
                    RC_Lang_CommandOption.CategoryFrom,
                    "FromCategory"
                },
                {
                    RC_Lang_CommandOption.CategoryTo,
                    "ToCategory"
                },
                {
                    RC_Lang_CommandOption.Colour,
                    "Colour"
                },
                {
                    RC_Lang_CommandOption.Checked,
                    "Checked"
                },
                {
                    RC_Lang_CommandOption.CreateNew,
                    "CreateNew"
                },
                {
                    RC_Lang_CommandOption.DataSet,
                    "DataSet"
                },
                {
                    RC_Lang_CommandOption.DataSetFrom,
                    "FromDataSet"
                },
                {
                    RC_Lang_CommandOption.DataSetTo,
                    "ToDataSet"
                },
                {
                    RC_Lang_CommandOption.Default,
                    "Default"
                },
                {
                    RC_Lang_CommandOption.DeleteRhinoObjects,
                    "DeleteRhinoObjects"
                },
                {
                    RC_Lang_CommandOption.Element,
                    "Element"
                },
                {
                    RC_Lang_CommandOption.ExportAll,
                    "ExportAll"
                },
                {
                    RC_Lang_CommandOption.False,
                    "False"
                },
                {
                    RC_Lang_CommandOption.IsCopy,
                    "IsCopy"
                },
                {
                    RC_Lang_CommandOption.IsTracking,
                    "IsTracking"
                },
                {
                    RC_Lang_CommandOption.IsSequential,
                    "IsSequential"
                },
                {
                    RC_Lang_CommandOption.Layer,
                    "Layer"
                },
                {
                    RC_Lang_CommandOption.Multiple,
                    "Multiple"
                },
                {
                    RC_Lang_CommandOption.No,
                    "No"
                },
                {
                    RC_Lang_CommandOption.None,
                    "None"
                },
                {
                    RC_Lang_CommandOption.Null,
                    "NULL"
                },
                {
                    RC_Lang_CommandOption.Off,
                    "Off"
                },
                {
                    RC_Lang_CommandOption.On,
                    "On"
                },
                {
                    RC_Lang_CommandOption.Property,
                    "Property"
                },
                {
                    RC_Lang_CommandOption.PropertyType,
                    "PropertyType"
                },
                {
                    RC_Lang_CommandOption.PopulateUserStrings,
                    "PopulateUserStrings"
                },
                {
                    RC_Lang_CommandOption.RhinoObjectFilter,
                    "RhinoObjectFilter"
                },
                {
                    RC_Lang_CommandOption.True,
                    "True"
                },
                {
                    RC_Lang_CommandOption.Yes,
                    "Yes"
                }
            };
        }
    }
}
