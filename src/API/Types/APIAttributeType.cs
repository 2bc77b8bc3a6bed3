/*
 * Lists the kinds of value a record can hold and converts them. ToAFAttributeType maps each kind
 * to the kernel attribute type. FromSystemType maps a CLR Type to a kind, falling back to String
 * when no exact match exists.
 */
using IxlaRia.Kernel.Types.Attributes;
using System;
using System.Collections.Generic;

namespace IxlaRia.API.Types
{
    /// <summary>
    /// Indicates the a record value type .
    /// </summary>
    public enum APIAttributeType
    {
        String,
        Float,
        Integer,
        Boolean,
        DateTime,
        Double,
        /// <summary>
        /// Geometric maps to the kernel's ObjectProperty kind. It is also what FromSystemType
        /// returns for System.Object.
        /// </summary>
        Geometric,
        Category
    }

    internal static class APIAttributeTypeExtensions
    {
        /// <summary>
        /// Converts APIAttributeType to AFAttributeType
        /// </summary>
        internal static AFAttributeType ToAFAttributeType(this APIAttributeType value)
        {
            switch (value)
            {
                case APIAttributeType.Boolean:
                    return AFAttributeType.Boolean;
                case APIAttributeType.Category:
                    return AFAttributeType.Category;
                case APIAttributeType.DateTime:
                    return AFAttributeType.DateTime;
                case APIAttributeType.Double:
                    return AFAttributeType.Double;
                case APIAttributeType.Float:
                    return AFAttributeType.Float;
                case APIAttributeType.Geometric:
                    return AFAttributeType.ObjectProperty;
                case APIAttributeType.Integer:
                    return AFAttributeType.Integer;
                case APIAttributeType.String:
                    return AFAttributeType.String;
                // Any value outside the named members, such as a cast integer, falls back to
                // String.
                default:
                    return AFAttributeType.String;
            }
        }

        internal static APIAttributeType FromSystemType(this Type type)
        {
            try
            {
                // The table is rebuilt on each call and matches by exact type. Derived types and
                // nullable forms are not found: typeof(int?) or typeof(long) both give String.
                Dictionary<Type, APIAttributeType> value = new Dictionary<Type, APIAttributeType>
                {
                    { typeof(bool), APIAttributeType.Boolean },
                    { typeof(APICategory), APIAttributeType.Category },
                    { typeof(DateTime), APIAttributeType.DateTime },
                    { typeof(double), APIAttributeType.Double },
                    { typeof(float), APIAttributeType.Float },
                    { typeof(int), APIAttributeType.Integer },
                    { typeof(object), APIAttributeType.Geometric },
                    { typeof(string), APIAttributeType.String }
                };

                // A null type makes TryGetValue throw ArgumentNullException, which the catch
                // rethrows.
                return value.TryGetValue(type, out APIAttributeType attributeType) ? attributeType : APIAttributeType.String;
            }
            catch (ArgumentNullException)
            {
                throw;
            }
        }
    }
}
