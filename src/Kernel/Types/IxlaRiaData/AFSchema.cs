/*
 * Takes named property types, categories and data sets from the current document as shallow
 * copies, each dictionary keyed by the copy's Name. Names the document does not report as active
 * or present are skipped without error. The parameterless constructor leaves all three
 * dictionaries null.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Categories;
using IxlaRia.Kernel.Types.DataSets;
using IxlaRia.Kernel.Types.Records;
using IxlaRia.Kernel.Utilities;
using static IxlaRia.IxlaRia;

namespace IxlaRia.Kernel.Types.IxlaRiaData
{
    internal class AFSchema
    {
        internal Dictionary<string, AFPropertyType> PropertyTypes { get; set; }
        internal Dictionary<string, AFCategory> Categories { get; set; }
        internal Dictionary<string, AFDataSet> DataSets { get; set; }

        internal AFSchema() { }

        internal AFSchema(List<string> propertyTypeNames, List<string> categoryNames, List<string> dataSetNames)
        {
            PropertyTypes = new Dictionary<string, AFPropertyType>();
            Categories = new Dictionary<string, AFCategory>();
            DataSets = new Dictionary<string, AFDataSet>();
            foreach (var name in propertyTypeNames)
            {
                // Property type names must match exactly, while category names below are matched
                // ignoring case.
                if (IxlaRiaDoc.ListActivePropertyTypeNames().Any(n => n == name))
                {
                    var pt = IxlaRiaDoc.GetPropertyType(name);
                    PropertyTypes.Add(pt.Name, pt.ShallowCopy());
                }
            }
            foreach (var name in categoryNames)
            {
                if (IxlaRiaDoc.ListAllActiveCategories().Any(c => c.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase)))
                {
                    var c = IxlaRiaDoc.GetCategory(name);
                    Categories.Add(c.Name, c.ShallowCopy());
                }
            }
            foreach (var name in dataSetNames)
            {
                // A data set is taken only when the document reports it contains that name.
                if (IxlaRiaDoc.ContainsDataSet(name))
                {
                    var ds = IxlaRiaDoc.GetDataSet(name);
                    DataSets.Add(ds.Name, ds.ShallowCopy());
                }
            }
        }
    }



}
