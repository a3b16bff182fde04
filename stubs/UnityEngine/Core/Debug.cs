// Stand-in for UnityEngine.Debug (Unity engine): log lines go to the host's Host.Log event, or to the console when nobody listens.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Emit("Log", Text(message));
        }

        public static void LogWarning(object message)
        {
            Host.Emit("Warning", Text(message));
        }

        public static void LogError(object message)
        {
            Host.Emit("Error", Text(message));
        }

        public static void LogException(Exception exception)
        {
            Host.Emit("Exception", exception == null ? "Null" : exception.ToString());
        }

        static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }
}
