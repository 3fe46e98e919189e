// The engine's part: starts the player loop on a first scene (Intro unless named) and runs the
// commands typed on standard input, one a line, until the input ends or the game quits.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (var session = new Session(Console.Out, Console.Error))
            {
                session.Start(args.Length > 0 ? args[0] : "Intro");
                string line;
                while (!session.Quit && (line = Console.ReadLine()) != null)
                {
                    if (!session.Run(line)) { break; }
                }
            }
            return 0;
        }
    }
}
