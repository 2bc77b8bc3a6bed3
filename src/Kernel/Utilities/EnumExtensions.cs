/*
 * Helpers for enum values and filter operators. GetEnumDescription returns a value's
 * DescriptionAttribute text, or its name when it has none. Next steps to the following value of an
 * enum type and wraps to the first after the last. GetNext is called as a plain static method and
 * picks the next comparison for an attribute's filter. Text and category attributes alternate
 * EQUALS and LIKE. Numeric attributes, and the six measurement-type object properties, cycle
 * EQUALS, SMALLER, GREATER.
 */
using IxlaRia.Kernel.Types.Attributes;
using System;
using System.Linq;
using System.Reflection;


namespace IxlaRia.Kernel.Utilities
{
    internal static class EnumExtensions
    {
        /// <summary>
        /// Returns the Enum Description
        /// </summary>
        /// <param name="GenericEnum">The Enum to Retrieve Description From.</param>
        internal static string GetEnumDescription(this Enum GenericEnum)
        {
            Type genericEnumType = GenericEnum.GetType();
            // GetMember looks up a member whose name is the value's ToString text. A flags
            // combination such as "A, B" or an undefined number such as "5" matches none, so it
            // falls through to the plain ToString result.
            MemberInfo[] memberInfo = genericEnumType.GetMember(GenericEnum.ToString());
            if ((memberInfo != null && memberInfo.Length > 0))
            {
                // Attributes inherited from elsewhere are not searched, and when several match
                // only the first is used.
                var _Attribs = memberInfo[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                if ((_Attribs != null && _Attribs.Count() > 0))
                {
                    return ((System.ComponentModel.DescriptionAttribute)_Attribs.ElementAt(0)).Description;
                }
            }
            return GenericEnum.ToString();
        }

        /// <summary>
        /// Cycles the Enum - Reset when Lot End
        /// </summary>
        /// <param name="src">The src.</param>
        internal static T Next<T>(this T src) where T : struct
        {
            // The struct constraint still admits non-enum types such as int, so the enum check
            // happens at run time.
            if (!typeof(T).IsEnum) throw new ArgumentException(String.Format("Argument {0} is not an Enum", typeof(T).FullName));

            T[] Arr = (T[])Enum.GetValues(src.GetType());
            // IndexOf gives the first matching position, or -1 for an undefined value, which then
            // maps to Arr[0]. Example with enum {A,B,C}: C is at index 2, j is 3, which equals
            // Length, so A is returned. For an enum with no members, j is 0 and Arr[0] throws.
            int j = Array.IndexOf<T>(Arr, src) + 1;
            return (Arr.Length == j) ? Arr[0] : Arr[j];
        }

        /// <summary>
        /// Gets the next aggregation rule
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        internal static AFFilterExpressionType GetNext(AFAttribute attribute)
        {
            // Starting from the current operator means attribute types not handled below return it
            // unchanged.
            AFFilterExpressionType filterExpressionType = attribute.FilterExpressionType;

            switch (attribute.AttributeType)
            {
                case AFAttributeType.String:
                case AFAttributeType.Category:
                    {
                        // Any operator other than EQUALS, including a numeric one left over from
                        // another type, moves back to EQUALS.
                        if (attribute.FilterExpressionType == AFFilterExpressionType.EQUALS) filterExpressionType = AFFilterExpressionType.LIKE;
                        else filterExpressionType = AFFilterExpressionType.EQUALS;
                        break;
                    }

                case AFAttributeType.Integer:
                case AFAttributeType.Double:
                case AFAttributeType.Float:
                    {
                        // GREATER, LIKE or any other operator besides EQUALS and SMALLER goes to
                        // EQUALS, closing the three-step cycle.
                        if (attribute.FilterExpressionType == AFFilterExpressionType.EQUALS) filterExpressionType = AFFilterExpressionType.SMALLER;
                        else if (attribute.FilterExpressionType == AFFilterExpressionType.SMALLER) filterExpressionType = AFFilterExpressionType.GREATER;
                        else filterExpressionType = AFFilterExpressionType.EQUALS;
                        break;
                    }

                case AFAttributeType.ObjectProperty:
                    {
                        // Object property types not listed here keep their current operator.
                        switch (attribute.ObjectProperty.ObjectPropertyType)
                        {
                            case AFObjectPropertyType.Area:
                            case AFObjectPropertyType.Length:
                            case AFObjectPropertyType.Volume:
                            case AFObjectPropertyType.NORMX:
                            case AFObjectPropertyType.NORMY:
                            case AFObjectPropertyType.NORMZ:
                                {
                                    if (attribute.FilterExpressionType == AFFilterExpressionType.EQUALS) filterExpressionType = AFFilterExpressionType.SMALLER;
                                    else if (attribute.FilterExpressionType == AFFilterExpressionType.SMALLER) filterExpressionType = AFFilterExpressionType.GREATER;
                                    else filterExpressionType = AFFilterExpressionType.EQUALS;
                                    break;
                                }
                        }
                        break;
                    }
            }

            return filterExpressionType;
        }
    }
}
