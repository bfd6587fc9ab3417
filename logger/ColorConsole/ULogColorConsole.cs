/*
 * Enumerations naming the eight basic console colours and the console output kinds.
 */
namespace logger.ColorConsole
{
    public enum AdConsoleColors
    {
        Black=0, Blue=1, Green=2, Cyan=3, Red=4, Magenta=5, Yellow=6, Grey=7
    }


    public enum ConsoleTypes
    {
        Standard=0, WindowsColored=1, TermColored = 2
    }
}
