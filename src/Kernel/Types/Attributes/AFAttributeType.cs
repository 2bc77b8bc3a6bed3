/*
 * Serializable kernel attribute kinds; ObjectProperty, at position six, lines up with Geometric in
 * APIAttributeType.
 */
using System;

namespace IxlaRia.Kernel.Types.Attributes
{
    [Serializable]
    public enum AFAttributeType
    {
        String,
        Integer,
        Double,
        Boolean,
        Float,
        DateTime,
        ObjectProperty,
        Category
    }
}
