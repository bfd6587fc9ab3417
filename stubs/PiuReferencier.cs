// Stand-in for the outside library piu_Referencier (Common and EDI): separators and encodings of
// import files, line splitting, EAN codes and the field list of an update.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace piu_Referencier.Common
{
    public enum TSeparateur { tsPointVirgule, tsVirgule, tsTabulation, tsPipe, tsEspace }

    /// <summary>
    /// Encodings of a file; the unprefixed names are the same values under other names.
    /// </summary>
    public enum TEncoding
    {
        teDefault, teAscii, teBigEndianUnicode, teUnicode, teUtf32, teUtf7, teUtf8,
        Default = teDefault, Ascii = teAscii, BigEndianUnicode = teBigEndianUnicode, Unicode = teUnicode, UTF32 = teUtf32, UTF7 = teUtf7, UTF8 = teUtf8
    }

    public static class Separateurs
    {
        public static char ToChar(TSeparateur separateur)
        {
            switch (separateur)
            {
                case TSeparateur.tsVirgule: return ',';
                case TSeparateur.tsTabulation: return '\t';
                case TSeparateur.tsPipe: return '|';
                case TSeparateur.tsEspace: return ' ';
                default: return ';';
            }
        }

        /// <summary>
        /// Splits a line on the separator; a field between double quotes keeps its separators
        /// ("" stands for a quote inside it).
        /// </summary>
        public static string[] Split(this string line, TSeparateur separateur, TEncoding encoding)
        {
            char sep = ToChar(separateur);
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
                else if (c == '"') quoted = !quoted;
                else if (c == sep && !quoted) { fields.Add(field.ToString()); field.Clear(); }
                else field.Append(c);
            }
            fields.Add(field.ToString());
            return fields.ToArray();
        }
    }

    public static class ManipString
    {
        public static class EanKey
        {
            /// <summary>
            /// The EAN-13 of a short code: its digits on 12 positions, then the key.
            /// </summary>
            public static string GetLongCodeFromSmallCode(string code)
            {
                return TemplateObjet.API.Ean13.CalculEan(code.Trim().PadLeft(12, '0'));
            }
        }
    }

    /// <summary>
    /// A field of an update; OperatorType "+" appends to the existing value.
    /// </summary>
    public class UpdateField
    {
        public string FieldName { get; set; } = "";
        public string OperatorType { get; set; } = "";
    }

    /// <summary>
    /// The fields an update sets.
    /// </summary>
    public class UpdateFields : List<UpdateField>
    {
        public void Add(string fieldName)
        {
            Add(new UpdateField { FieldName = fieldName });
        }

        /// <summary>
        /// The fields joined by the separator, each written with its operator before its name.
        /// </summary>
        public string ToString(string separateur, bool b1, bool b2, bool b3, bool b4, bool b5, bool b6)
        {
            return string.Join(separateur, this.Select(f => f.OperatorType + f.FieldName));
        }
    }
}

namespace piu_Referencier.EDI
{
    public static class LecteurFile
    {
        public static List<string> AvSplit(string line, piu_Referencier.Common.TSeparateur separateur)
        {
            return piu_Referencier.Common.Separateurs.Split(line, separateur, piu_Referencier.Common.TEncoding.teUtf8).ToList();
        }
    }
}
