using System;
using System.IO;

namespace Dranonor.Player
{
    // The start: dotnet run --project player -- [--scene NAME] [--data FOLDER] [--server-data FOLDER] [SCRIPT]
    // Plays the page, the server and the devices for the program, reading one action a line from SCRIPT or standard input.
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = Scenes.Page;
            string data = Path.Combine(Path.GetTempPath(), "dranonor-player");
            string serverData = null;
            string script = null;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--scene": scene = args[++i]; break;
                    case "--data": data = args[++i]; break;
                    case "--server-data": serverData = args[++i]; break;
                    default: script = args[i]; break;
                }
            }
            using (Session session = new Session(data, serverData))
            {
                session.Start(scene);
                using (TextReader reader = script == null ? Console.In : new StreamReader(script))
                {
                    session.Run(reader);
                }
            }
            return 0;
        }
    }
}
