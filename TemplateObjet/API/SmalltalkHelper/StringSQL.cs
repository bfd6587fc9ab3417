using System;
using System.Globalization;
using System.Linq;

namespace TemplateObjet.API.SmalltalkHelper
{
    /// <summary>
    /// Values written into SQL text.
    /// </summary>
    public static class StringSQL
    {
        private const string _DateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Quoted list for an IN clause: 'a','b' (quotes doubled); NULL for an empty list.
        /// </summary>
        public static string GenerationINCote(string[] values)
        {
            if (values == null || values.Length == 0) return "NULL";
            return string.Join(",", values.Select(v => "'" + (v ?? "").Replace("'", "''") + "'"));
        }

        /// <summary>
        /// Text form of a date stored in a text column.
        /// </summary>
        public static string FormatSQLUDateTime(DateTime d)
        {
            return d.ToString(_DateFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a date written by FormatSQLUDateTime; an empty text gives DateTime.MinValue.
        /// </summary>
        public static DateTime FromSQLUDateTime(string s)
        {
            if (string.IsNullOrEmpty(s)) return DateTime.MinValue;
            return DateTime.ParseExact(s.Trim(), _DateFormat, CultureInfo.InvariantCulture);
        }
    }
}
