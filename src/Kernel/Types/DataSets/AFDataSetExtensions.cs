/*
 * Compares a kernel data set with an API data set: the names must match exactly, and
 * AFAttributeExtensions.Compare must also accept the pair.
 */
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.API;

namespace IxlaRia.Kernel.Types.DataSets
{
    internal static class AFDataSetExtensions
    {
        internal static bool Compare(this AFDataSet dataSet1, APIDataSet dataSet2)
        {
            if (dataSet1.Name != dataSet2.Name)
            { return false; }

            if (!AFAttributeExtensions.Compare(dataSet1, dataSet2)) { return false; }

            return true;
        }
    }
}
