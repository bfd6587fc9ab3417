using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace TemplateObjet.API
{
    /// <summary>
    /// Text formatting for display.
    /// </summary>
    public static class FormatString
    {
        /// <summary>
        /// Replaces each character of the set by the one given; null gives "".
        /// </summary>
        public static string Replace(string s, char[] chars, char by)
        {
            if (s == null) return "";
            StringBuilder sb = new StringBuilder(s);
            for (int i = 0; i < sb.Length; i++)
                if (Array.IndexOf(chars, sb[i]) >= 0) sb[i] = by;
            return sb.ToString();
        }

        /// <summary>
        /// Capitalises each part of a person's name: "jean-pierre dupont" gives "Jean-Pierre Dupont".
        /// </summary>
        public static string StylePrenom(string s)
        {
            if (string.IsNullOrEmpty(s)) return s ?? "";
            StringBuilder sb = new StringBuilder(s.ToLower());
            for (int i = 0; i < sb.Length; i++)
                if (i == 0 || sb[i - 1] == ' ' || sb[i - 1] == '-' || sb[i - 1] == '\'') sb[i] = char.ToUpper(sb[i]);
            return sb.ToString();
        }

        /// <summary>
        /// Capitalises the first letter.
        /// </summary>
        public static string Style(string s)
        {
            if (string.IsNullOrEmpty(s)) return s ?? "";
            return char.ToUpper(s[0]) + s.Substring(1);
        }
    }

    public static class Md5Hash
    {
        /// <summary>
        /// Lower-case hexadecimal MD5 of the data.
        /// </summary>
        public static string HexaHash(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(data)) sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }

    public static class Ean13
    {
        /// <summary>
        /// Appends the EAN-13 check digit to a 12-digit code.
        /// </summary>
        public static string CalculEan(string code)
        {
            int sum = 0;
            for (int i = 0; i < code.Length; i++)
                sum += (code[i] - '0') * (i % 2 == 0 ? 1 : 3);
            return code + ((10 - sum % 10) % 10);
        }
    }

    public static class FormatDate
    {
        private static readonly string[] _Formats = { "dd/MM/yyyy", "d/M/yyyy", "dd/MM/yy", "ddMMyyyy", "ddMMyy", "yyyy-MM-dd", "yyyyMMdd", "dd-MM-yyyy", "dd.MM.yyyy" };

        /// <summary>
        /// Reads a date written in one of the usual forms; throws FormatException otherwise.
        /// </summary>
        public static DateTime GetDate(string s)
        {
            DateTime d;
            string t = (s ?? "").Trim();
            if (DateTime.TryParseExact(t, _Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
            return DateTime.Parse(t, CultureInfo.CurrentCulture);
        }
    }
}
