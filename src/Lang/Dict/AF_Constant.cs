/*
 * Fills a dictionary that maps members of the AF_Lang_Constant enum to fixed English display
 * strings, such as "Cancel" or "=". The caller passes its dictionary variable by reference and
 * gets back a newly built table.
 */
using IxlaRia.Lang.Enum;
using System.Collections.Generic;
namespace IxlaRia.Lang.Dict
{
    /// <summary>
    /// Holds no state, so each call builds its table again from the literals below.
    /// </summary>
    internal class AF_Constant
    {
        /// <summary>
        /// Whatever dictionary the caller passed in is replaced, not added to, so entries put in
        /// earlier are lost.
        /// </summary>
        internal static void Get_EN(ref Dictionary<AF_Lang_Constant, string> dict)
        {
            // The collection initializer calls Add for each pair, so a repeated key throws
            // ArgumentException. Indexing with an enum member that has no entry here throws
            // KeyNotFoundException.
            dict = new Dictionary<AF_Lang_Constant, string>
            {
                {AF_Lang_Constant.ABOUT, "About" },
                { AF_Lang_Constant.IXLARIA,                   "IxlaRia" },

                {AF_Lang_Constant.CATEGORIES, "Categories" },
                {AF_Lang_Constant.CATEGORY, "Category" },
                { AF_Lang_Constant.Colour,                    "Colour" },

                { AF_Lang_Constant.CANCEL,                    "Cancel" },

                {AF_Lang_Constant.DataSet, "Dataset" },
                {AF_Lang_Constant.DataSets, "Datasets" },

                { AF_Lang_Constant.Default,                    "Default" },

                { AF_Lang_Constant.Element,                   "Element" },

                { AF_Lang_Constant.EqualSign,                 "="},

                {AF_Lang_Constant.Filter,                     "Filter" },

                {AF_Lang_Constant.ID,         "ID" },
                {AF_Lang_Constant.in_,       "in" },
                {AF_Lang_Constant.Key,        "Key" },

                {AF_Lang_Constant.Name, "DataSetName" },
                {AF_Lang_Constant.Layer, "Layer" },
                { AF_Lang_Constant.none,                       "none" },
                { AF_Lang_Constant.of, "of" },
                { AF_Lang_Constant.Ok,                    "Ok" },

                { AF_Lang_Constant.PARENT,                   "Parent" },
                { AF_Lang_Constant.PopulateUserStrings, "UserStrings"},
                { AF_Lang_Constant.Properties, "Properties"},
                {AF_Lang_Constant.PropertyTypes, "Property Types"},
                {AF_Lang_Constant.Query, "Query" },
                {AF_Lang_Constant.Records, "Records" },
                {AF_Lang_Constant.TrackObjects, "Track Objects" },

                {AF_Lang_Constant.Value, "Value"}
            };
        }
    }
}
