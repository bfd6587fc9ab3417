/*
 * Picks an example by the first command-line argument and runs it with the whole argument array,
 * so each example still sees its own name at index 0.
 */
using System;
using System.Collections.Generic;

namespace Exemples
{
    /// <summary>
    /// One short example per library, picked by the first argument.
    /// </summary>
    public static class Program
    {
        private static readonly Dictionary<string, Action<string[]>> _Examples = new Dictionary<string, Action<string[]>>
        {
            { "textes", Fondations.Textes },
            { "logs", Fondations.Logs },
            { "licence", Fondations.Licence },
            { "modeles", Fondations.Modeles },
            { "reseau", Reseau.Run },
            { "message", Message.Run },
            { "cron", Cron.Run },
            { "fenetre", Fenetre.Run },
        };

        public static int Main(string[] args)
        {
            Action<string[]> example;
            // With no argument or an unknown name, the usage line lists every registered key
            // joined by "|" and exit code 1 is returned; a run that starts an example returns 0.
            if (args.Length == 0 || !_Examples.TryGetValue(args[0], out example))
            {
                Console.WriteLine("Exemples <" + string.Join("|", _Examples.Keys) + "> [arguments]");
                return 1;
            }
            example(args);
            return 0;
        }
    }
}
