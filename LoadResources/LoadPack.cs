using System;
using System.Collections.Generic;
using System.Globalization;

namespace LoadResources
{
    /// <summary>
    /// Translation of the product's texts. The source texts are French; a text that no loaded pack
    /// translates comes back unchanged, so French is the identity.
    /// </summary>
    public static class LoadPack
    {
        private static CultureInfo _CurrentCulture;

        /// <summary>
        /// Culture used when none is given; the thread's culture until one is set.
        /// </summary>
        public static CultureInfo CurrentCulture
        {
            get { return _CurrentCulture ?? CultureInfo.CurrentCulture; }
            set { _CurrentCulture = value; }
        }

        /// <summary>
        /// Version branch of the product (major.minor).
        /// </summary>
        public static string ProductTrunk
        {
            get
            {
                Version v = typeof(LoadPack).Assembly.GetName().Version;
                return v.Major + "." + v.Minor;
            }
        }

        public static string Translate(string txt)
        {
            return Translate(CurrentCulture, txt);
        }

        public static string Translate(CultureInfo culture, string txt)
        {
            // No translation pack is loaded: the text is returned as written.
            return txt;
        }

        /// <summary>
        /// Translates then formats with the culture given; never throws: on a format error the
        /// translated text is returned with its arguments appended.
        /// </summary>
        public static string StringLangFormat(CultureInfo culture, string txt, params object[] args)
        {
            string t = Translate(culture, txt);
            if (t == null || args == null || args.Length == 0) return t;
            try
            {
                return string.Format(culture ?? CurrentCulture, t, args);
            }
            catch (FormatException)
            {
                return t + " [" + string.Join(", ", args) + "]";
            }
        }

        /// <summary>
        /// Translates and formats in the current culture (also usable as a string extension).
        /// </summary>
        public static string StringFormat(this string txt, params object[] args)
        {
            return StringLangFormat(CurrentCulture, txt, args);
        }

        /// <summary>
        /// Renders a duration in words, e.g. "1 jour 2 heures", "10 minutes".
        /// </summary>
        public static string FormatDuration(TimeSpan d)
        {
            if (d < TimeSpan.Zero) d = d.Negate();
            List<string> parts = new List<string>();
            AddPart(parts, d.Days, "jour");
            AddPart(parts, d.Hours, "heure");
            AddPart(parts, d.Minutes, "minute");
            if (d.Days == 0 && d.Hours == 0) AddPart(parts, d.Seconds, "seconde");
            if (parts.Count == 0) parts.Add(Translate("0 seconde"));
            return string.Join(" ", parts);
        }

        private static void AddPart(List<string> parts, int value, string unit)
        {
            if (value > 0) parts.Add(value + " " + Translate(value > 1 ? unit + "s" : unit));
        }
    }
}
