/*
 * Merges an APICategory into a matching AFCategory: the two must agree on Id and Name, and only
 * then is the element merge attempted.
 */
using IxlaRia.API;

namespace IxlaRia.Kernel.Types.Categories
{
    internal static class AFCategoryExtensions
    {
        private static bool Compare(AFCategory category1, APICategory category2)
        {
            if (category1.Id != category2.Id)
                return false;
            else if (category1.Name != category2.Name)
                return false;

            return true;
        }

        internal static bool Merge(this AFCategory category1, APICategory category2)
        {
            if (!Compare(category1, category2))
                return false;

            // The outcome of the element merge decides the final return value.
            if (!AFElementExtensions.Merge(category1, category2))
                return false;

            return true;
        }
    }
}
