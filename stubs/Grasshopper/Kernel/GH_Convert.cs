// Stand-in for Grasshopper's Grasshopper.Kernel.GH_Conversion and GH_Convert: converting loosely typed
// values (numbers, text, booleans, dates) into one wanted type.
// Primary conversions keep the value as it is (same type, or a number widened to another number type
// without loss); Secondary conversions interpret it (parse text, round a fraction, read 0/1 as a
// boolean). Text is parsed with the invariant culture first, then the current culture.
using System;
using System.Globalization;
using System.Linq;

namespace Grasshopper.Kernel
{
    public enum GH_Conversion
    {
        Primary = 1,
        Secondary = 2,
        Both = Primary | Secondary,
    }

    /// <summary>
    /// Unlike Grasshopper, this stub does not unwrap goo values such as GH_Number; they fail to
    /// convert.
    /// </summary>
    public static class GH_Convert
    {
        private static bool Allows(GH_Conversion level, GH_Conversion wanted)
        {
            return (level & wanted) == wanted;
        }

        private static bool IsNumber(object data)
        {
            return data is byte || data is sbyte || data is short || data is ushort || data is int || data is uint ||
                   data is long || data is ulong || data is float || data is double || data is decimal;
        }

        private static bool IsWholeNumberType(object data)
        {
            return data is byte || data is sbyte || data is short || data is ushort || data is int || data is uint ||
                   data is long || data is ulong;
        }

        private static bool TryParseDouble(string text, out double value)
        {
            text = text.Trim();
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ||
                   double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
        }

        public static bool ToBoolean(object data, out bool destination, GH_Conversion conversion_level)
        {
            destination = false;
            if (data == null) return false;
            if (data is bool b)
            {
                if (!Allows(conversion_level, GH_Conversion.Primary)) return false;
                destination = b;
                return true;
            }
            if (!Allows(conversion_level, GH_Conversion.Secondary)) return false;
            if (IsNumber(data))
            {
                double d = Convert.ToDouble(data, CultureInfo.InvariantCulture);
                if (double.IsNaN(d)) return false;
                destination = d != 0;
                return true;
            }
            if (data is string s)
            {
                switch (s.Trim().ToLowerInvariant())
                {
                    case "true": case "yes": case "y": case "on": destination = true; return true;
                    case "false": case "no": case "n": case "off": destination = false; return true;
                }
                if (TryParseDouble(s, out double d) && !double.IsNaN(d))
                {
                    destination = d != 0;
                    return true;
                }
            }
            return false;
        }

        public static bool ToInt32(object data, out int destination, GH_Conversion conversion_level)
        {
            destination = 0;
            if (data == null) return false;
            if (data is int i)
            {
                if (!Allows(conversion_level, GH_Conversion.Primary)) return false;
                destination = i;
                return true;
            }
            if (IsWholeNumberType(data))
            {
                // A whole number that fits is a primary conversion; one that does not fit fails.
                decimal whole = Convert.ToDecimal(data, CultureInfo.InvariantCulture);
                if (whole < int.MinValue || whole > int.MaxValue || !Allows(conversion_level, GH_Conversion.Primary)) return false;
                destination = (int)whole;
                return true;
            }
            if (!Allows(conversion_level, GH_Conversion.Secondary)) return false;
            double d;
            if (data is bool b) { destination = b ? 1 : 0; return true; }
            if (data is float || data is double || data is decimal) d = Convert.ToDouble(data, CultureInfo.InvariantCulture);
            else if (data is string s)
            {
                if (int.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out destination)) return true;
                if (!TryParseDouble(s, out d)) return false;
            }
            else return false;
            // Fractions are rounded to the nearest whole number (halves away from zero).
            d = Math.Round(d, MidpointRounding.AwayFromZero);
            if (double.IsNaN(d) || d < int.MinValue || d > int.MaxValue) return false;
            destination = (int)d;
            return true;
        }

        public static bool ToDouble(object data, out double destination, GH_Conversion conversion_level)
        {
            destination = 0;
            if (data == null) return false;
            if (IsNumber(data))
            {
                if (!Allows(conversion_level, GH_Conversion.Primary)) return false;
                destination = Convert.ToDouble(data, CultureInfo.InvariantCulture);
                return true;
            }
            if (!Allows(conversion_level, GH_Conversion.Secondary)) return false;
            if (data is bool b) { destination = b ? 1 : 0; return true; }
            if (data is string s && TryParseDouble(s, out double d)) { destination = d; return true; }
            return false;
        }

        public static bool ToString(object data, out string destination, GH_Conversion conversion_level)
        {
            destination = null;
            if (data == null) return false;
            if (data is string s)
            {
                if (!Allows(conversion_level, GH_Conversion.Primary)) return false;
                destination = s;
                return true;
            }
            if (!Allows(conversion_level, GH_Conversion.Secondary)) return false;
            destination = data is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : data.ToString();
            return destination != null;
        }

        public static bool ToDate(object data, ref DateTime destination, GH_Conversion conversion_level)
        {
            if (data == null) return false;
            if (data is DateTime dt)
            {
                if (!Allows(conversion_level, GH_Conversion.Primary)) return false;
                destination = dt;
                return true;
            }
            if (!Allows(conversion_level, GH_Conversion.Secondary)) return false;
            if (data is DateTimeOffset dto) { destination = dto.DateTime; return true; }
            if (data is string s)
            {
                s = s.Trim();
                // Text needs a month name or at least three numbers (day, month, year) to be a date, so
                // numbers such as "1.25" or "3,5" are not read as dates of the current year.
                if (!s.Any(char.IsLetter) && System.Text.RegularExpressions.Regex.Matches(s, "[0-9]+").Count < 3) return false;
                if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime parsed) ||
                    DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out parsed))
                {
                    destination = parsed;
                    return true;
                }
            }
            return false;
        }
    }
}
