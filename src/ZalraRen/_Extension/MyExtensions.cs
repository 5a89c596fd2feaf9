using System;
using ZalraRen.Utility;

namespace ZalraRen
{
    /// <summary>The extension methods the controllers call.</summary>
    public static class MyExtensions
    {
        public static string ToJson(this object obj)
        {
            return JsonHelper.ToJson(obj);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>Null, or empty as text.</summary>
        public static bool IsNullOrEmpty<T>(this T value)
        {
            return value == null || value.ToString() == "";
        }

        public static bool IsEmptyGuid(this Guid value)
        {
            return value == Guid.Empty;
        }

        public static bool IsEmptyGuid(this Guid? value)
        {
            return value == null || value == Guid.Empty;
        }

        public static bool IsGuid(this string value)
        {
            Guid g;
            return Guid.TryParse(value, out g);
        }

        public static Guid ToGuid(this string value)
        {
            return Guid.Parse(value);
        }

        public static DateTime ToDateTime(this string value)
        {
            return DateTime.Parse(value);
        }

        public static decimal ToDecimal(this string value)
        {
            return decimal.Parse(value);
        }

        /// <summary>"1" and "true" are true.</summary>
        public static bool ToBoolean(this string value)
        {
            return value == "1" || "true".Equals(value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A money amount with two decimals, "" when there is none.</summary>
        public static string ToFormatString(this decimal? value)
        {
            return value == null ? "" : value.Value.ToString("0.00");
        }

        public static string ToFormatString(this decimal value)
        {
            return ((decimal?)value).ToFormatString();
        }

        /// <summary>A date, given as a date or as its text, in the format; "" when there is none.</summary>
        public static string DateFormat(this object value, string format)
        {
            if (value == null || value.ToString() == "") return "";
            return Convert.ToDateTime(value).ToString(format);
        }
    }
}
