using System.Text;
using logger;
using piu_Referencier.Common;

namespace ImportationClient.Client
{
    partial class Common
    {
        /// <summary>
        /// Encoding of a data file; an unknown value throws the coded error of the loader.
        /// </summary>
        public static Encoding ParseEncoding(TEncoding TEncoding)
        {
            switch (TEncoding)
            {
                case TEncoding.teDefault: return Encoding.Default;
                case TEncoding.teAscii: return Encoding.ASCII;
                case TEncoding.teBigEndianUnicode: return Encoding.BigEndianUnicode;
                case TEncoding.teUnicode: return Encoding.Unicode;
                case TEncoding.teUtf32: return Encoding.UTF32;
                case TEncoding.teUtf7: return Encoding.UTF7;
                case TEncoding.teUtf8: return Encoding.UTF8;
                default: throw new UEG_Exception(16777316, TEncoding.ToString());
            }
        }
    }
}
