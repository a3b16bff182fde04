// Stand-in for UnityEngine devices (Unity engine): WebCamTexture, TouchScreenKeyboard, AndroidJavaClass/Object, AudioSource/AudioClip, Animator; they keep values and report no hardware.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    public sealed class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices
        {
            // This stub always reports one device named "Camera 0", unlike Unity, which lists the
            // webcams actually connected.
            get { return new[] { new WebCamDevice { name = "Camera 0" } }; }
        }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            mWidth = requestedWidth;
            mHeight = requestedHeight;
            name = deviceName ?? "";
        }

        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play only sets isPlaying in this stub and no frames are captured, unlike Unity, which
        /// starts the device.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
        URL = 3,
        NumberPad = 4,
        PhonePad = 5,
        NamePhonePad = 6,
        EmailAddress = 7
    }

    public class TouchScreenKeyboard
    {
        public TouchScreenKeyboard(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            this.text = text ?? "";
        }

        // the shown keyboard takes the player's typed text; Return closes it, done
        static TouchScreenKeyboard s_Shown;

        public string text { get; set; }
        public bool active { get { return s_Shown == this; } set { if (value) { s_Shown = this; } else if (s_Shown == this) { s_Shown = null; } } }
        public bool done { get; internal set; }

        internal static void Feed(string typed, bool submit)
        {
            TouchScreenKeyboard k = s_Shown;
            if (k == null)
            {
                return;
            }
            k.text += typed.Replace("\n", "").Replace("\r", "");
            if (submit || typed.IndexOf('\n') >= 0 || typed.IndexOf('\r') >= 0)
            {
                k.done = true;
                s_Shown = null;
            }
        }
        public bool wasCanceled { get; internal set; }
    }

    public class AndroidJavaObject : IDisposable
    {
        readonly Dictionary<string, object> mStatics = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        internal string className { get; private set; }
        internal List<string> calls = new List<string>();

        /// <summary>
        /// Call only records the method name in calls and ignores args in this stub, unlike Unity,
        /// which invokes the Java method.
        /// </summary>
        public void Call(string methodName, params object[] args)
        {
            calls.Add(methodName);
        }

        /// <summary>
        /// GetStatic gives default(T), or a new wrapper named after the field, cached per field in
        /// this stub, unlike Unity, which reads the Java static field.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            object v;
            if (!mStatics.TryGetValue(fieldName, out v))
            {
                v = typeof(T) == typeof(AndroidJavaObject) ? new AndroidJavaObject(className + "." + fieldName) : (object)default(T);
                mStatics[fieldName] = v;
            }
            return (T)v;
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip()
        {
        }

        public float length { get; internal set; }
    }

    public sealed class AudioSource : Behaviour
    {
        internal static readonly List<AudioClip> sPlayed = new List<AudioClip>();

        /// <summary>
        /// This stub only appends the clip to sPlayed and plays no sound, unlike Unity, which plays
        /// it at the given position.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            sPlayed.Add(clip);
        }
    }

    public sealed class AnimationClip : Object
    {
        internal AnimationClip()
        {
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimationClip> mClips = new List<AnimationClip>();

        public AnimationClip[] animationClips { get { return mClips.ToArray(); } }
    }

    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        internal string playing { get; private set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "")
                {
                    h = (h ^ c) * 16777619;
                }
                return h;
            }
        }

        /// <summary>
        /// layerIndex is ignored in this stub and clip names are matched instead of state names,
        /// unlike Unity, which checks the states of that layer.
        /// </summary>
        public bool HasState(int layerIndex, int stateNameHash)
        {
            if (runtimeAnimatorController != null)
            {
                foreach (AnimationClip c in runtimeAnimatorController.mClips)
                {
                    if (c != null && StringToHash(c.name) == stateNameHash)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Play only stores the name in playing in this stub, unlike Unity, which switches the
        /// Animator to that state.
        /// </summary>
        public void Play(string stateName)
        {
            playing = stateName;
        }
    }
}
