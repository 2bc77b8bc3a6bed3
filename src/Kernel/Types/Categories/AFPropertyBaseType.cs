/*
 * Kernel property value kinds; APIPropertyBaseTypeExtensions maps the public twin onto these.
 */
using System;

namespace IxlaRia.Kernel.Types.Categories
{
    [Serializable]
    public enum AFPropertyBaseType
    {
        Boolean,
        Colour,
        DateTime,
        Double,
        Integer,
        String
    }
}
