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

        /// <summary>A date, given as a date or as its text, in the format; "" when there is none.</summary>
        public static string DateFormat(this object value, string format)
        {
            if (value == null || value.ToString() == "") return "";
            return Convert.ToDateTime(value).ToString(format);
        }
    }
}
