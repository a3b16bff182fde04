// Stand-in for UnityEngine.Application, RuntimePlatform, UserAuthorization and AsyncOperation (Unity engine): scene loads through the host's builders, the page's calls handed to the host.
using System;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXWebPlayer = 3, WebGLPlayer = 17
    }

    public enum UserAuthorization
    {
        WebCam = 1, Microphone = 2
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone
        {
            // Always true, so the operation reads as finished at once; Unity's stays false until
            // the work ends.
            get { return true; }
        }

        public float progress
        {
            get { return 1f; }
        }
    }

    public static class Application
    {
        private static string s_PendingLevel;

        public static string loadedLevelName { get; private set; } = string.Empty;
        public static int loadedLevel { get; private set; } = -1;
        /// <summary>
        /// Only stored here; Unity also applies it, keeping the player running without focus.
        /// </summary>
        public static bool runInBackground { get; set; }

        public static RuntimePlatform platform
        {
            // Fixed at WebGLPlayer; Unity reports the platform the player actually runs on.
            get { return RuntimePlatform.WebGLPlayer; }
        }

        public static string absoluteURL
        {
            get { return Host.AbsoluteURL; }
        }

        public static string dataPath
        {
            get { return Host.DataPath; }
        }

        public static string streamingAssetsPath
        {
            get { return Host.StreamingAssetsPath; }
        }

        // As in Unity, the load happens at the end of the frame.
        public static void LoadLevel(string name)
        {
            s_PendingLevel = name;
        }

        public static void LoadLevel(int index)
        {
            s_PendingLevel = index >= 0 && index < Host.SceneNames.Count ? Host.SceneNames[index] : "#" + index;
        }

        internal static void EndOfFrame()
        {
            if (s_PendingLevel != null)
            {
                string name = s_PendingLevel;
                s_PendingLevel = null;
                Load(name);
            }
        }

        internal static void Load(string name)
        {
            Action build;
            if (!Host.Scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            Host.ClearScene();
            loadedLevelName = name;
            loadedLevel = Host.SceneNames.IndexOf(name);
            build();
        }

        public static void ExternalCall(string functionName, params object[] args)
        {
            StringBuilder sb = new StringBuilder("ExternalCall ").Append(functionName).Append('(');
            for (int i = 0; i < args.Length; i++)
            {
                sb.Append(i > 0 ? "," : "").Append(ToJs(args[i]));
            }
            Host.RaisePageCall(sb.Append(')').ToString());
        }

        public static void OpenURL(string url)
        {
            // No page or browser is opened here: the text only goes to the host's page-call
            // listeners, unlike Unity, which opens the URL.
            Host.RaisePageCall("OpenURL " + url);
        }

        public static void Quit()
        {
            Host.QuitRequested = true;
        }

        // No camera device here: the request completes, the answer is no.
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            return new AsyncOperation();
        }

        public static bool HasUserAuthorization(UserAuthorization mode)
        {
            return false;
        }

        private static string ToJs(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            if (value is string || value is char)
            {
                return "\"" + value.ToString().Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
            }
            IFormattable f = value as IFormattable;
            return f != null ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }
    }
}
