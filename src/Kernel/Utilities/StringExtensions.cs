using System;
using System.Linq;
using IxlaRia.Kernel.Types.Attributes;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Lang.Enum;

namespace IxlaRia.Kernel.Utilities
{
    /// <summary>
    /// String helpers for display text and for the keys and values of object user strings.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        ///     convert the first character to upper case
        /// </summary>
        /// <param name="input">string which should be converted</param>
        internal static string FirstCharToUpper(this string input)
        {
            try
            {
                switch (input)
                {
                    case null:
                        throw new ArgumentNullException(nameof(input));
                    case "":
                        throw new ArgumentException($@"{nameof(input)} {IxlaRia.GetTranslationString(
                            AF_Lang_Exception.CanNotBeEmptyOrNull)}", nameof(input));
                    default:
                        // "hELLO" becomes "Hello": the first character is upper-cased with
                        // invariant rules and the rest lower-cased with IxlaRia.CI.
                        return input.First().ToString(IxlaRia.CI).ToUpperInvariant() +
                               input.Substring(1).ToLower(IxlaRia.CI);
                }
            }
            catch (AFException)
            {
                throw;
            }
            catch (ArgumentException exception)
            {
                throw new AFException(exception);
            }
        }


        /// <summary>
        /// Truncates the given string to the specified maximum length and optionally appends a suffix.
        /// </summary>
        /// <param name="value">The string value to be truncated.</param>
        /// <param name="maxLength">The maximum length of the resulting string.</param>
        /// <param name="truncationSuffix">The suffix to append to the truncated string (optional, default is "…").</param>
        /// <returns>The truncated string or the original string if its length is less than or equal to the maximum length.</returns>
        /// <exception cref="AFException">Thrown when attempting to truncate the string with a maximum length less than zero.</exception>
        public static string Truncate(this string value, int maxLength, string truncationSuffix = "…")
        {
            try
            {
                // A null string returns null. A negative maxLength makes Substring throw, and that
                // is rethrown as AFException. For example, "abcdef" with maxLength 3 gives "abc…",
                // so the result can be longer than maxLength by the suffix length.
                return value?.Length > maxLength
                    ? value.Substring(0, maxLength) + truncationSuffix
                    : value;
            }
            catch (ArgumentOutOfRangeException exception)
            {
                throw new AFException(exception);
            }
        }

        internal static string GetUserStringKey(this string dataName, string attributeName)
        {
            // The key is "dataName_attributeName"; an underscore inside either part makes the key
            // read ambiguously.
            return dataName + "_" + attributeName;
        }

        internal static string GetUserStringValue(AFAttribute attribute, object value)
        {
            switch (attribute.AttributeType)
            {
                case AFAttributeType.Boolean:
                    if (value is bool boolean)
                        return boolean.ToString(IxlaRia.CI);
                    break;

                case AFAttributeType.Category:
                    if (value is string category)
                    {
                        var ids = category.Split('_');

                        //first part should be id  second the element id and the last name
                        if (ids.Length == 3)
                        {
                            // Only the name part of "categoryId_elementId_name" is shown; a value
                            // with any other number of parts, other than one, falls through to
                            // "<null>".
                            return ids[2];
                        }

                        //fall back without name should be only the id
                        if (ids.Length == 1)
                        {
                            return ids[0];
                        }
                    }

                    break;

                case AFAttributeType.DateTime:
                    if (value is DateTime dateTime)
                        return dateTime.ToString(IxlaRia.CI);
                    break;

                case AFAttributeType.Double:
                    if (value is double valueDouble)
                        return valueDouble.ToString(IxlaRia.CI);
                    break;

                case AFAttributeType.Float:
                    if (value is float valueFloat)
                        return valueFloat.ToString(IxlaRia.CI);
                    break;

                case AFAttributeType.Integer:
                    if (value is int valueInt)
                        return valueInt.ToString(IxlaRia.CI);
                    break;

                case AFAttributeType.ObjectProperty:

                    switch (attribute.ObjectProperty.ObjectPropertyType)
                    {
                        case AFObjectPropertyType.Volume:
                        case AFObjectPropertyType.Area:
                        case AFObjectPropertyType.Length:
                        case AFObjectPropertyType.ControlPointCount:
                        case AFObjectPropertyType.FaceCount:
                        case AFObjectPropertyType.VertexCount:

                            if (value is double valueDoub)
                                return valueDoub.ToString(IxlaRia.CI);

                            break;
                    }

                    break;

                case AFAttributeType.String:
                    if (value is string valueString)
                        return valueString;
                    break;
            }

            // Returned when the value's runtime type does not match its attribute type, for
            // example an int stored under a Double attribute.
            return "<null>";
        }
    }
}
