using System;

namespace logger.ColorConsole
{
    /// <summary>
    /// A console whose text colour can be changed.
    /// </summary>
    public abstract class ExtConsole
    {
        public abstract void SetForeGroundColour(AdConsoleColors c, bool bright = false);
    }

    /// <summary>
    /// Terminal console: colours are written as ANSI escape sequences.
    /// </summary>
    public class TermConsole : ExtConsole
    {
        private static readonly int[] _AnsiCodes = { 0, 4, 2, 6, 1, 5, 3, 7 };
        private readonly bool _Enabled;

        public TermConsole(bool enabled)
        {
            _Enabled = enabled;
        }

        public override void SetForeGroundColour(AdConsoleColors c, bool bright = false)
        {
            if (_Enabled)
                Console.Write("\u001b[" + (bright ? 1 : 0) + ";3" + _AnsiCodes[(int)c & 7] + "m");
        }
    }

    /// <summary>
    /// Windows console: colours go through Console.ForegroundColor.
    /// </summary>
    public class WindowsConsole : ExtConsole
    {
        public override void SetForeGroundColour(AdConsoleColors c, bool bright = false)
        {
            Console.ForegroundColor = (ConsoleColor)((int)c + (bright ? 8 : 0));
        }
    }
}
