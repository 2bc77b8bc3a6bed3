/*
 * Converts a kernel object property type into the API geometric attribute type, matching each of
 * the six measured properties to the API value of the same name; None and any other value map to
 * None. It works in the opposite direction to the ToAFGeometricAttributeType calls made in
 * AFAttribute.
 */
using IxlaRia.API.Types;

namespace IxlaRia.Kernel.Types.Attributes
{
    static class AFGeometricAttributeTypeExtensions
    {
        internal static APIGeometricAttributeType ToAPIGeometricAttributeType(this AFObjectPropertyType value)
        {
            switch (value)
            {
                case AFObjectPropertyType.Area:
                    return APIGeometricAttributeType.Area;
                case AFObjectPropertyType.Length:
                    return APIGeometricAttributeType.Length;
                case AFObjectPropertyType.Volume:
                    return APIGeometricAttributeType.Volume;
                case AFObjectPropertyType.XValue:
                    return APIGeometricAttributeType.XValue;
                case AFObjectPropertyType.YValue:
                    return APIGeometricAttributeType.YValue;
                case AFObjectPropertyType.ZValue:
                    return APIGeometricAttributeType.ZValue;
                default:
                    return APIGeometricAttributeType.None;
            }
        }
    }
}
