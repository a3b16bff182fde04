/*
 * Starts a player session in its own temporary data folder and adds helpers that run script lines
 * one after another and search what the session printed. The assembly attribute runs all tests one
 * at a time.
 */
using System;
using System.IO;
using System.Linq;
using Dranonor.Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dranonor.Tests
{
    // Runs the program through the player, as its users do: a scene, then script actions.
    public static class Play
    {
        public static Session Start(string scene = Scenes.Page)
        {
            // A new GUID in "N" form, 32 hex digits without hyphens, gives each session its own
            // folder.
            string data = Path.Combine(Path.GetTempPath(), "dranonor-tests", Guid.NewGuid().ToString("N"));
            Session session = new Session(data, null) { Echo = null };
            session.Start(scene);
            return session;
        }

        public static void Do(this Session session, params string[] lines)
        {
            foreach (string line in lines)
            {
                session.Do(line);
            }
        }

        public static bool Printed(this Session session, string text)
        {
            lock (session.Output)
            {
                return session.Output.Any(l => l.Contains(text));
            }
        }

        /// <summary>
        /// Gives the newest matching line, or null when none matches.
        /// </summary>
        public static string Last(this Session session, string text)
        {
            lock (session.Output)
            {
                return session.Output.LastOrDefault(l => l.Contains(text));
            }
        }
    }
}
