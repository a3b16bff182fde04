/*
 * Runs the program headless from a script. The constructor fixes the culture, restores static
 * fields to their first-run values, starts the server back end and points every named host at its
 * loopback port. It also prepares the data folders and routes Host's log and page events into
 * Print. Run feeds script lines to Do, which turns each line into input events, messages to
 * GameObjects, MQTT publishes or printouts, and most actions then advance frames through Frames.
 * Printed lines collect in Output and go to Echo, and Until scans them between frames. Dispose
 * clears the scene, unhooks the handlers and disposes the server; statics are reset only when the
 * next Session is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Dranonor.Player
{
    // One run of the program: the page, the server stand-in, the frames and the script's actions.
    public class Session : IDisposable
    {
        /// <summary>
        /// Fixed frame time. Frames passes it to every Host.Frame, and wait and until use it to
        /// turn seconds into frames, so one second is about 30 frames.
        /// </summary>
        public const float Step = 1f / 30f;
        /// <summary>
        /// Every printed line of the session, in order. Print and Until lock on this list before
        /// touching it.
        /// </summary>
        public readonly List<string> Output = new List<string>();
        /// <summary>
        /// Print calls it with each line; setting it to null stops the echo but lines still go to
        /// Output.
        /// </summary>
        public Action<string> Echo = Console.WriteLine;
        public Dranonor.Server.BackEnd Server;
        /// <summary>
        /// Kept in fields so Dispose can remove the same delegate instances it added.
        /// </summary>
        readonly Action<string, string> log;
        readonly Action<string> page;

        // The hosts and addresses the code names, all answered by the server stand-in on this machine.
        static readonly string[] NamedHosts = { "www.model-host.example", "www.texture-host.example", "www.scene-host.example",
            "www.scene-store.example", "www.scene-server.example", "www.viewpoint-service.example", "snapshot-server.example:8080",
            "api.dataserver.example", "192.168.1.51:8080", "192.168.1.35:8080", "192.168.1.99:8080" };

        public Session(string dataFolder, string serverData)
        {
            // Sets both the default for threads and this thread's culture, so float.Parse of
            // script numbers and the number formats in PrintScreen use '.' whatever the machine's
            // locale.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Restoring statics comes first, so nothing set below is overwritten by the restore.
            FreshProgram();
            Server = new Dranonor.Server.BackEnd(serverData);
            // The server listens on loopback at its own port, and the page address points there.
            string host = "127.0.0.1:" + Server.Port;
            Host.AbsoluteURL = "http://" + host + "/index.html";
            foreach (string named in NamedHosts)
            {
                Host.HostMap[named] = host;
            }
            Host.DataPath = Path.Combine(dataFolder, "Data");
            Host.PersistentDataPath = Path.Combine(dataFolder, "PersistentData");
            Directory.CreateDirectory(Host.PersistentDataPath);
            Host.StreamingAssetsPath = Path.Combine(Host.DataPath, "StreamingAssets");
            // CopyNew adds only files the folder lacks, so shipped files changed by an earlier
            // session are kept.
            CopyNew(Path.Combine(AppContext.BaseDirectory, "Data", "StreamingAssets"), Host.StreamingAssetsPath); // as shipped (RMK's model library)
            Directory.CreateDirectory(Path.Combine(Host.StreamingAssetsPath, "Scenes")); // SettingPanel saves into it
            // Level "Log" prints the text alone, and other levels get a lower-case prefix, e.g.
            // ("Warning", "x") prints "warning: x".
            log = (level, text) => Print(level == "Log" ? text : level.ToLowerInvariant() + ": " + text);
            page = text => Print("page: " + text);
            Host.Log += log;
            Host.PageCall += page;
            // Cleared so that a quit from an earlier session does not stop Frames or Run at once.
            Host.QuitRequested = false;
            Scenes.RegisterAll();
        }

        // the shipped files that the folder doesn't hold yet
        static void CopyNew(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                if (!File.Exists(target))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target);
                }
            }
        }

        // A run is a fresh start of the program (a page load): its static fields as they were before the first run.
        static Dictionary<FieldInfo, object> fresh;

        /// <summary>
        /// On the first call it runs the static constructors of the assembly's types and snapshots
        /// every static field that is neither const nor readonly. On later calls it writes copies
        /// of that snapshot back. Readonly statics are left out and keep their objects from run to
        /// run.
        /// </summary>
        static void FreshProgram()
        {
            if (fresh == null)
            {
                // Open generic types are skipped because their statics exist only per closed type.
                IEnumerable<Type> types = typeof(Dranonor.BaseObject).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters);
                foreach (Type t in types)
                {
                    // Forcing the static constructors makes the snapshot hold initialized values
                    // rather than defaults.
                    RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                }
                // DeclaredOnly reads each field once, from the type that declares it.
                fresh = types.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => Copy(f.GetValue(null)));
                // On the first call the fields already hold their fresh values, so nothing is
                // written back.
                return;
            }
            foreach (KeyValuePair<FieldInfo, object> field in fresh)
            {
                // Each restore hands out a new copy, so the snapshot stays as it was while the run
                // changes its collections.
                field.Key.SetValue(null, Copy(field.Value));
            }
        }

        // collections are copied, so the first run's contents stay as they were
        static object Copy(object value)
        {
            if (value is Array array)
            {
                // The clone is shallow: the array is new, but its elements are the same objects.
                return array.Clone();
            }
            Type type = value == null ? null : value.GetType();
            // A generic collection is rebuilt through the constructor of its own type that takes
            // the collection, e.g. new List<T>(old). The copy is shallow, and a type with no such
            // constructor makes Activator throw.
            if (type != null && type.IsGenericType && value is System.Collections.IEnumerable && !(value is string))
            {
                return Activator.CreateInstance(type, value);
            }
            // Null, strings and any other object are shared as is between the snapshot and the
            // run.
            return value;
        }

        public void Start(string scene)
        {
            Host.ReleaseAll();
            Host.ClearScene();
            Host.ForgetAssets();
            Host.LoadScene(scene);
            // One frame lets the loaded scene run its first starts and updates before the caller
            // goes on.
            Frames(1);
        }

        void Print(string line)
        {
            // Until reads the list under the same lock.
            lock (Output)
            {
                Output.Add(line);
            }
            if (Echo != null)
            {
                Echo(line);
            }
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count && !Host.QuitRequested; i++)
            {
                // the network answers between two frames, however long it takes
                for (int wait = 0; Host.RequestsInFlight > 0 && wait < 5000; wait++)
                {
                    Thread.Sleep(2);
                }
                Host.Frame(Step);
            }
        }

        // Runs frames until a printed line holds the text; false when the time (in seconds of frames) runs out first.
        public bool Until(string text, float seconds)
        {
            // seen starts at 0, so a line printed before this call, even long before, also counts.
            // Each line is checked only once.
            int seen = 0;
            // E.g. 20 seconds allows about 600 frames.
            for (int i = 0; i < seconds / Step; i++)
            {
                lock (Output)
                {
                    for (; seen < Output.Count; seen++)
                    {
                        if (Output[seen].Contains(text))
                        {
                            return true;
                        }
                    }
                }
                Frames(1);
                Thread.Sleep(2);
            }
            return false;
        }

        public void Run(TextReader script)
        {
            string line;
            // Stops at the end of the script, or before the next line once a quit action or the
            // program has set QuitRequested.
            while ((line = script.ReadLine()) != null && !Host.QuitRequested)
            {
                Do(line);
            }
        }

        // One action a line; see README for the list.
        public void Do(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return;
            }
            // Words are split on single spaces with empties dropped. A line with fewer words than
            // its action reads throws IndexOutOfRangeException out of Do.
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Everything after the action word, trimmed, e.g. "cmd  go home" gives "go home".
            string rest = line.Length > w[0].Length ? line.Substring(w[0].Length).Trim() : string.Empty;
            switch (w[0])
            {
                case "send":
                    // The argument is the text after the method word, found by searching for w[2]
                    // past w[1], e.g. "send Canvas Show a b" calls Send("Canvas", "Show", "a b").
                    Send(w[1], w[2], line.Substring(line.IndexOf(w[2], line.IndexOf(w[1]) + w[1].Length) + w[2].Length).Trim());
                    break;
                case "page":
                    // E.g. "page Load x y" calls Load on the WebCall object with "x y".
                    Send("WebCall", w[1], rest.Substring(w[1].Length).Trim());
                    break;
                case "cmd":
                    Send("WebCall", "SetCommand", rest);
                    break;
                case "open":
                    // a host opening a scene with its scene data, as the RMK host opens RmkScene
                    SceneData.jsonString = rest.Substring(w[1].Length).Trim();
                    Application.LoadLevel(w[1]);
                    Frames(1);
                    break;
                case "frames":
                    Frames(int.Parse(w[1]));
                    break;
                case "wait":
                    Frames((int)Math.Ceiling(float.Parse(w[1]) / Step));
                    break;
                case "until":
                    float limit = 20f;
                    string text = rest;
                    // The last word counts as seconds only if there are at least two words after
                    // "until" and it parses. "until Ready 5" waits 5 s for "Ready", while "until
                    // all done" waits 20 s for "all done".
                    if (w.Length > 2 && float.TryParse(w[w.Length - 1], out limit))
                    {
                        text = rest.Substring(0, rest.LastIndexOf(' '));
                    }
                    else
                    {
                        // Reset because a failed TryParse leaves limit at 0.
                        limit = 20f;
                    }
                    if (!Until(text, limit))
                    {
                        // A timeout is only printed, and the script goes on.
                        Print("until: timed out waiting for " + text);
                    }
                    break;
                case "mouse":
                    Host.MouseMove(ScreenPoint(w[1], w[2]));
                    Frames(1);
                    break;
                case "down":
                    // The button is optional and defaults to 0.
                    Host.MouseDown(w.Length > 1 ? int.Parse(w[1]) : 0);
                    Frames(1);
                    break;
                case "up":
                    Host.MouseUp(w.Length > 1 ? int.Parse(w[1]) : 0);
                    Frames(1);
                    break;
                case "click":
                    // The optional fourth word is the button. Move, press and release each get
                    // their own frame, so the program sees them in separate frames.
                    int button = w.Length > 3 ? int.Parse(w[3]) : 0;
                    Host.MouseMove(ScreenPoint(w[1], w[2]));
                    Frames(1);
                    Host.MouseDown(button);
                    Frames(1);
                    Host.MouseUp(button);
                    Frames(2);
                    break;
                case "drag":
                    Host.MouseMove(ScreenPoint(w[1], w[2]));
                    Frames(1);
                    Host.MouseDown(0);
                    Frames(1);
                    // Five steps of one frame each, e.g. from (0,0) to (100,50) the pointer moves
                    // through (20,10), (40,20) and so on to (100,50).
                    for (int i = 1; i <= 5; i++)
                    {
                        float t = i / 5f;
                        Host.MouseMove(Vector2.Lerp(ScreenPoint(w[1], w[2]), ScreenPoint(w[3], w[4]), t));
                        Frames(1);
                    }
                    Host.MouseUp(0);
                    Frames(2);
                    break;
                case "scroll":
                    Host.Scroll(float.Parse(w[1]));
                    Frames(1);
                    break;
                case "key":
                    // Keys go down in script order and come up in reverse, e.g. "key LeftControl
                    // S" releases S before LeftControl.
                    foreach (KeyCode k in Keys(w)) { Host.KeyDown(k); }
                    Frames(1);
                    foreach (KeyCode k in Keys(w).Reverse()) { Host.KeyUp(k); }
                    Frames(1);
                    break;
                case "keydown":
                    foreach (KeyCode k in Keys(w)) { Host.KeyDown(k); }
                    Frames(1);
                    break;
                case "keyup":
                    foreach (KeyCode k in Keys(w)) { Host.KeyUp(k); }
                    Frames(1);
                    break;
                case "type":
                    Host.TypeText(rest);
                    Frames(1);
                    break;
                case "touch":
                    // E.g. "touch 0 began 10 20": the finger id, a TouchPhase name matched
                    // ignoring case, then x and y.
                    Host.Touch(int.Parse(w[1]), (TouchPhase)Enum.Parse(typeof(TouchPhase), w[2], true), ScreenPoint(w[3], w[4]));
                    Frames(1);
                    break;
                case "publish":
                    // The first word is the topic, and the rest of the line is the payload.
                    Publish(w[1], rest.Substring(w[1].Length).Trim());
                    Frames(1);
                    break;
                case "screen":
                    PrintScreen();
                    break;
                case "tree":
                    // A name that finds no object gives null, and then every root is printed.
                    PrintTree(w.Length > 1 ? GameObject.Find(rest)?.transform : null);
                    break;
                case "quit":
                    // Run stops before the next line, and Frames runs no further frames.
                    Host.QuitRequested = true;
                    break;
                default:
                    // An unknown action is printed rather than thrown, and the script continues.
                    Print("script: unknown action " + w[0]);
                    break;
            }
        }

        // An outside publisher (a device or data server) sends one message to the MQTT broker on this machine.
        public static void Publish(string topic, string payload)
        {
            // Each message uses its own client, which connects to the broker on loopback port
            // 1883, publishes with QoS 1 and disconnects. Each step blocks until it completes.
            using (MQTTnet.IMqttClient client = new MQTTnet.MqttClientFactory().CreateMqttClient())
            {
                client.ConnectAsync(new MQTTnet.MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build()).GetAwaiter().GetResult();
                client.PublishAsync(new MQTTnet.MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(payload)
                    .WithQualityOfServiceLevel(MQTTnet.Protocol.MqttQualityOfServiceLevel.AtLeastOnce).Build(), CancellationToken.None).GetAwaiter().GetResult();
                client.DisconnectAsync(new MQTTnet.MqttClientDisconnectOptionsBuilder().Build(), CancellationToken.None).GetAwaiter().GetResult();
            }
        }

        // The script's points are screen points as printed: x from the left, y from the top.
        static Vector2 ScreenPoint(string x, string y)
        {
            // Flips y into Unity's bottom-up screen space, e.g. with a height of 600, y 100
            // becomes 500.
            return new Vector2(float.Parse(x), Screen.height - float.Parse(y));
        }

        static IEnumerable<KeyCode> Keys(string[] w)
        {
            // Skips the action word. Names are matched to KeyCode ignoring case, and the parse
            // runs each time the result is enumerated.
            return w.Skip(1).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true));
        }

        public void Send(string target, string method, string argument)
        {
            GameObject go = GameObject.Find(target);
            if (go == null)
            {
                Print("send: no object " + target);
                return;
            }
            if (argument.Length == 0)
            {
                go.SendMessage(method, string.Empty);
            }
            else
            {
                go.SendMessage(method, argument);
            }
            // One frame lets the program act on the message before the next script line.
            Frames(1);
        }

        public void PrintScreen()
        {
            foreach (DrawnControl c in Host.DrawnControls)
            {
                Print("gui " + c);
            }
            foreach (Host.UIElement e in Host.UIElements())
            {
                Rect r = e.screenRect;
                // y is turned back to top-down as Screen.height - yMax, e.g. height 600 and a rect
                // from 500 to 550 print y 50. A printed point can therefore go straight into
                // click.
                Print(string.Format("ui {0} [{1:0},{2:0} {3:0}x{4:0}] \"{5}\" ({6})", e.kind, r.x, Screen.height - r.yMax, r.width, r.height, e.text, e.gameObject.name));
            }
        }

        public void PrintTree(Transform from)
        {
            StringBuilder sb = new StringBuilder();
            if (from != null)
            {
                Tree(from, 0, sb);
            }
            else
            {
                foreach (GameObject root in Host.Roots)
                {
                    Tree(root.transform, 0, sb);
                }
            }
            // Each line of the tree is printed on its own, and empty pieces are dropped.
            foreach (string l in sb.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries))
            {
                Print(l);
            }
        }

        static void Tree(Transform t, int depth, StringBuilder sb)
        {
            // Two spaces of indent per depth. Inactive objects are still listed, and so are their
            // children.
            sb.Append(new string(' ', depth * 2)).Append(t.name);
            if (!t.gameObject.activeSelf)
            {
                sb.Append(" (inactive)");
            }
            sb.Append(" [").Append(string.Join(", ", t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name))).Append("]\n");
            for (int i = 0; i < t.childCount; i++)
            {
                Tree(t.GetChild(i), depth + 1, sb);
            }
        }

        public void Dispose()
        {
            // The statics are not reset here; the next Session's constructor does that.
            Host.ClearScene();
            Host.Log -= log;
            Host.PageCall -= page;
            Server.Dispose();
        }
    }
}
