/*
 * Converts the public property base kinds into the kernel's AFPropertyBaseType.
 */
using IxlaRia.Kernel.Types.Categories;

namespace IxlaRia.API.Types
{
    internal static class APIPropertyBaseTypeExtensions
    {
        /// <summary>
        /// Matches by name, not by number; the discard arm turns any undefined value, such as
        /// (APIPropertyBaseType)42, into String instead of throwing.
        /// </summary>
        internal static AFPropertyBaseType ToAFPropertyBaseType(this APIPropertyBaseType value) =>
                value switch
                {
                    APIPropertyBaseType.Boolean => AFPropertyBaseType.Boolean,
                    APIPropertyBaseType.Colour => AFPropertyBaseType.Colour,
                    APIPropertyBaseType.DateTime => AFPropertyBaseType.DateTime,
                    APIPropertyBaseType.Double => AFPropertyBaseType.Double,
                    APIPropertyBaseType.Integer => AFPropertyBaseType.Integer,
                    APIPropertyBaseType.String => AFPropertyBaseType.String,
                    _ => AFPropertyBaseType.String
                };
    }
}
