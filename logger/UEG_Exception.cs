/*
 * An exception that keeps an integer code and its arguments, with both written into the message.
 */
using System;
using System.Linq;

namespace logger
{
    /// <summary>
    /// Coded error: the message carries the code in hexadecimal and the arguments.
    /// </summary>
    public class UEG_Exception : Exception
    {
        public readonly int Code;
        public readonly object[] Args;

        /// <summary>
        /// Chains to the full constructor with a null inner exception.
        /// </summary>
        public UEG_Exception(int code, params object[] args) : this(null, code, args)
        {
        }

        public UEG_Exception(Exception inner, int code, params object[] args)
            : base(BuildMessage(code, args), inner)
        {
            Code = code;
            Args = args;
        }

        private static string BuildMessage(int code, object[] args)
        {
            // The code is written as eight uppercase hex digits: 255 gives "0x000000FF" and -1
            // gives "0xFFFFFFFF".
            string msg = string.Format("0x{0:X8}", code);
            if (args != null && args.Length > 0)
                msg += " : " + string.Join(", ", args.Select(a => a == null ? "" : a.ToString()));
            return msg;
        }
    }
}
