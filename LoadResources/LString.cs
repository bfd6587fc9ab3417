using System;
using System.Globalization;

namespace LoadResources
{
    /// <summary>
    /// Localizable string, "L" + "String" => "LString"
    /// </summary>
    public class LString : ILString
    {
        /// <summary>
        /// Invariant string (no languages).
        /// </summary>
        public readonly string Txt;

        /// <summary>
        /// Optional translation arguments, used within string.Format()
        /// </summary>
        public readonly object[] Args;

        /// <summary>
        /// Simple string, no args.
        /// </summary>
        public LString(string txt)
        {
            Txt = txt;
            Args = null;
        }

        /// <summary>
        /// String with 1 argument.
        /// </summary>
        public LString(string txt, object arg1)
        {
            Txt = txt;
            Args = new object[] { arg1 };
        }

        /// <summary>
        /// String with 2 arguments.
        /// </summary>
        public LString(string txt, object arg1, object arg2)
        {
            Txt = txt;
            Args = new object[] { arg1, arg2 };
        }

        /// <summary>
        /// String with many arguments.
        /// </summary>
        public LString(string txt, object[] args)
        {
            Txt = txt;
            // The caller's array is kept as is, not copied, so later changes to its elements show
            // up in the next Translate.
            Args = args;
        }

        /// <summary>
        /// Empty LString
        /// </summary>
        public static readonly LString Empty = new LString("");

        /// <summary>
        /// Translate to current culture or given one.
        /// Implements `ILString`.
        /// </summary>
        public string Translate(CultureInfo renderCulture = null)
        {
            // A null culture means "use LoadPack.CurrentCulture at call time", so the result
            // follows later culture changes rather than the culture when this LString was built.
            if (renderCulture == null) renderCulture = LoadPack.CurrentCulture;
            // Args being null picks the plain lookup with no formatting, so braces in Txt stay
            // literal; any non-null array, even an empty one, goes through StringLangFormat.
            if (Args == null) return LoadPack.Translate(renderCulture, Txt);
            else return LoadPack.StringLangFormat(renderCulture, Txt, Args);
        }

        /// <summary>
        /// Translate to current culture.
        /// </summary>
        public override string ToString()
        {
            // Translation runs on every call, so the text reflects the culture current at the
            // moment ToString is called.
            return Translate();
        }
    }


    /// <summary>
    /// Object that can be translated based on global culture.
    /// </summary>
    public interface ILString
    {
        /// <summary>
        /// Translate to current culture or given one.
        /// </summary>
        string Translate(CultureInfo renderCulture = null);
    }
}
