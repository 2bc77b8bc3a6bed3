/*
 * Defines the pieces for geometric record values. A field attribute carries a Type, a small class
 * family has each class return one fixed APIGeometricAttributeType, and an extension maps those
 * kinds to the kernel's AFObjectPropertyType.
 */
using IxlaRia.Kernel.Types.Attributes;
using System;

namespace IxlaRia.API.Types
{

    /// <summary>
    /// Can be placed only on fields. It stores the Type passed in, and the internal constructor
    /// limits its use to this assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal class GeometricAttributeTypeAttributes : Attribute
    {
        internal Type Type { get; private set; }

        internal GeometricAttributeTypeAttributes(Type type)
        {
            Type = type;
        }
    }

    /// <summary>
    /// Each subclass returns one fixed geometric kind from Value, so choosing a subclass chooses
    /// the kind.
    /// </summary>
    abstract internal class BaseGeometric
    {
        abstract internal APIGeometricAttributeType Value();
    }

    /// <summary>
    /// Stands for no geometric value; it maps to AFObjectPropertyType.None.
    /// </summary>
    internal class None : BaseGeometric
    {
        internal override APIGeometricAttributeType Value()
        {
            return APIGeometricAttributeType.None;
        }
    }

    internal class Length : BaseGeometric
    {
        internal override APIGeometricAttributeType Value()
        {
            return APIGeometricAttributeType.Length;
        }
    }

    internal class Area : BaseGeometric
    {
        internal override APIGeometricAttributeType Value()
        {
            return APIGeometricAttributeType.Area;
        }
    }

    internal class Volume : BaseGeometric
    {
        internal override APIGeometricAttributeType Value()
        {
            return APIGeometricAttributeType.Volume;
        }
    }

    /// <summary>
    /// X_Value, Y_Value and Z_Value return XValue, YValue and ZValue, one coordinate each.
    /// </summary>
    internal class X_Value : BaseGeometric
    {
        internal override APIGeometricAttributeType Value()
        {
            return APIGeometricAttributeType.XValue;
        }
    }

    internal class Y_Value : BaseGeometric
    {
        internal override APIGeometricAttributeType Value()
        {
            return APIGeometricAttributeType.YValue;
        }
    }

    internal class Z_Value : BaseGeometric
    {
        internal override APIGeometricAttributeType Value()
        {
            return APIGeometricAttributeType.ZValue;
        }
    }

    internal static class APIGeometricAttributeTypeExtensions
    {
        /// <summary>
        /// Each named kind maps to the kernel member with the matching name. None and any value
        /// outside the listed cases give AFObjectPropertyType.None.
        /// </summary>
        internal static AFObjectPropertyType ToAFGeometricAttributeType(this APIGeometricAttributeType value)
        {
            switch (value)
            {
                case APIGeometricAttributeType.Area:
                    return AFObjectPropertyType.Area;
                case APIGeometricAttributeType.Length:
                    return AFObjectPropertyType.Length;
                case APIGeometricAttributeType.Volume:
                    return AFObjectPropertyType.Volume;
                case APIGeometricAttributeType.XValue:
                    return AFObjectPropertyType.XValue;
                case APIGeometricAttributeType.YValue:
                    return AFObjectPropertyType.YValue;
                case APIGeometricAttributeType.ZValue:
                    return AFObjectPropertyType.ZValue;
                default:
                    return AFObjectPropertyType.None;
            }
        }
    }
}
