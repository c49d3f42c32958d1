using System;
using System.Globalization;

namespace CoreNETStandard.clases
{
    /// <summary>
    /// Conversions in the en-US culture, whatever the thread's culture is.
    /// </summary>
    public static class HelperToConvert
    {
        private static readonly CultureInfo english = new CultureInfo("en-US");

        /// <summary>
        /// Null or blank text gives 0; other text that is not a number throws.
        /// </summary>
        public static uint AsEnglishUInt(string _value)
        {
            if (String.IsNullOrWhiteSpace(_value))
                return 0;
            return Convert.ToUInt32(_value.Trim(), english);
        }

        public static T AsEnglishValue<T>(string _value)
        {
            return (T)Convert.ChangeType(_value, typeof(T), english);
        }

        public static string AsEnglishString<T>(T _value)
        {
            return AsEnglishString<T>(_value, "{0}");
        }

        /// <summary>
        /// Formats the value with the given format (e.g. "{0:F3} A"); returns "" if it fails.
        /// </summary>
        public static string AsEnglishString<T>(T _value, string _format)
        {
            try
            {
                return String.Format(english, _format, _value);
            }
            catch
            {
                return String.Empty;
            }
        }
    }
}
