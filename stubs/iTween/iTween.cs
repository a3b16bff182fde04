// Stand-in for iTween (the iTween tweening plug-in): a MonoBehaviour added to the target that runs one tween over frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour
{
    // Ordered in families of three (in, out, in-out) so that the family and mode come from the value.
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad,
        easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine,
        easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc,
        linear
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    private enum Kind
    {
        Move,
        Rotate,
        Scale,
        Color,
        Value
    }

    private static readonly List<iTween> live = new List<iTween>();

    public bool isRunning;

    private Hashtable args;
    private Kind kind;
    private string tweenName;
    private float time;
    private float delay;
    private float waited;
    private float runningTime;
    private EaseType easeType;
    private LoopType loopType;
    private bool isLocal;
    private bool orientToPath;
    private bool add;
    private bool fixedTo;
    private bool began;
    private bool stopped;
    private bool reverse;
    private Vector3 from3;
    private Vector3 to3;
    private Vector3[] path;
    private Renderer[] renderers;
    private Color[] fromColors;
    private Color[] toColors;
    private float fromValue;
    private float toValue;
    private float value;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        // An odd trailing argument is dropped without notice; iTween instead logs an error and
        // returns null.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move);
    }

    public static void MoveAdd(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Move).add = true;
    }

    public static void MoveFrom(GameObject target, Hashtable args)
    {
        LaunchFrom(target, args, Kind.Move);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Rotate);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Scale);
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        LaunchFrom(target, args, Kind.Scale);
    }

    public static void ColorTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Color);
    }

    public static void ColorFrom(GameObject target, Hashtable args)
    {
        iTween tween = Launch(target, args, Kind.Color);
        tween.FindRenderers();
        tween.fixedTo = true;
        for (int i = 0; i < tween.renderers.Length; i++)
        {
            tween.renderers[i].material.color = tween.TargetColor(tween.toColors[i]);
        }
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, Kind.Value);
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Dispose();
        }
    }

    public static void Stop(GameObject target, bool includechildren)
    {
        if (!includechildren)
        {
            Stop(target);
            return;
        }
        foreach (iTween tween in target.GetComponentsInChildren<iTween>(true))
        {
            tween.Dispose();
        }
    }

    public static void StopByName(string name)
    {
        foreach (iTween tween in live.ToArray())
        {
            if (tween.tweenName == name)
            {
                tween.Dispose();
            }
        }
    }

    // A new tween replaces a running one of the same kind on the object, as iTween's conflict check does.
    private static iTween Launch(GameObject target, Hashtable args, Kind kind)
    {
        foreach (iTween other in target.GetComponents<iTween>())
        {
            if (!other.stopped && other.kind == kind && kind != Kind.Value)
            {
                other.Dispose();
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.kind = kind;
        tween.tweenName = args["name"] as string;
        tween.time = tween.Number("time", 1f);
        tween.delay = tween.Number("delay", 0f);
        tween.easeType = tween.Option("easetype", EaseType.easeOutExpo);
        tween.loopType = tween.Option("looptype", LoopType.none);
        tween.isLocal = tween.Flag("islocal", false);
        tween.orientToPath = tween.Flag("orienttopath", false);
        tween.isRunning = tween.delay <= 0f;
        live.Add(tween);
        return tween;
    }

    private static void LaunchFrom(GameObject target, Hashtable args, Kind kind)
    {
        iTween tween = Launch(target, args, kind);
        Vector3 original = tween.Get();
        tween.Set(tween.TargetVector(original));
        tween.to3 = original;
        tween.fixedTo = true;
    }

    private float Number(string key, float fallback)
    {
        object v = args[key];
        return v == null ? fallback : Convert.ToSingle(v, CultureInfo.InvariantCulture);
    }

    private bool Flag(string key, bool fallback)
    {
        object v = args[key];
        return v == null ? fallback : Convert.ToBoolean(v, CultureInfo.InvariantCulture);
    }

    private T Option<T>(string key, T fallback) where T : struct
    {
        object v = args[key];
        T parsed;
        if (v is T)
        {
            return (T)v;
        }
        return v is string && Enum.TryParse((string)v, true, out parsed) ? parsed : fallback;
    }

    private Vector3 Get()
    {
        switch (kind)
        {
            case Kind.Move: return isLocal ? transform.localPosition : transform.position;
            case Kind.Rotate: return isLocal ? transform.localEulerAngles : transform.eulerAngles;
            default: return transform.localScale;
        }
    }

    private void Set(Vector3 v)
    {
        if (kind == Kind.Move && isLocal)
        {
            transform.localPosition = v;
        }
        else if (kind == Kind.Move)
        {
            transform.position = v;
        }
        else if (kind == Kind.Rotate && isLocal)
        {
            transform.localEulerAngles = v;
        }
        else if (kind == Kind.Rotate)
        {
            transform.eulerAngles = v;
        }
        else
        {
            transform.localScale = v;
        }
    }

    private Vector3 TargetVector(Vector3 current)
    {
        object given = args[kind == Kind.Move ? "position" : kind == Kind.Rotate ? "rotation" : "scale"];
        Vector3 v = current;
        Transform other = given as Transform;
        if (given is Vector3)
        {
            v = (Vector3)given;
        }
        else if (other != null)
        {
            v = kind == Kind.Scale ? other.localScale : kind == Kind.Rotate ? other.eulerAngles : isLocal ? other.localPosition : other.position;
        }
        v.x = Number("x", v.x);
        v.y = Number("y", v.y);
        v.z = Number("z", v.z);
        return v;
    }

    private Color TargetColor(Color current)
    {
        Color c = args["color"] is Color ? (Color)args["color"] : current;
        c.r = Number("r", c.r);
        c.g = Number("g", c.g);
        c.b = Number("b", c.b);
        c.a = Number("a", c.a);
        return c;
    }

    private void FindRenderers()
    {
        renderers = Flag("includechildren", true) ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>();
        toColors = new Color[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            toColors[i] = renderers[i].material.color;
        }
    }

    private void Start()
    {
        if (!began && delay <= 0f && !stopped)
        {
            Begin();
        }
    }

    private void Begin()
    {
        began = true;
        isRunning = true;
        if (kind == Kind.Value)
        {
            // from and to are read only as numbers through Convert.ToSingle; iTween's ValueTo also
            // takes Vector2, Vector3, Color and Rect values, which this conversion cannot handle.
            fromValue = Number("from", 0f);
            toValue = Number("to", 0f);
        }
        else if (kind == Kind.Color)
        {
            if (!fixedTo)
            {
                FindRenderers();
                for (int i = 0; i < toColors.Length; i++)
                {
                    toColors[i] = TargetColor(toColors[i]);
                }
            }
            fromColors = new Color[renderers.Length];
            for (int i = 0; i < renderers.Length; i++)
            {
                fromColors[i] = renderers[i].material.color;
            }
        }
        else
        {
            from3 = Get();
            if (add)
            {
                Vector3 amount = args["amount"] is Vector3 ? (Vector3)args["amount"] : Vector3.zero;
                amount = new Vector3(Number("x", amount.x), Number("y", amount.y), Number("z", amount.z));
                // The amount is always turned by the object's rotation, and any "space" argument
                // is ignored; iTween can also add it in world space.
                to3 = from3 + transform.rotation * amount;
            }
            else if (kind == Kind.Move && args["path"] != null)
            {
                BuildPath();
            }
            else if (!fixedTo)
            {
                to3 = TargetVector(from3);
            }
            if (kind == Kind.Rotate)
            {
                to3 = from3 + new Vector3(Shortest(to3.x - from3.x), Shortest(to3.y - from3.y), Shortest(to3.z - from3.z));
            }
            if (args["speed"] != null)
            {
                float speed = Number("speed", 1f);
                time = speed > 0f ? (path != null ? PathLength() : Vector3.Distance(from3, to3)) / speed : time;
            }
        }
        Callback("onstart");
    }

    // The turn of the same end angle that is at most half a turn.
    private static float Shortest(float degrees)
    {
        float d = ((degrees % 360f) + 540f) % 360f - 180f;
        return d == -180f && degrees > 0f ? 180f : d;
    }

    // The path runs through the given points (from the current position first) on a Catmull-Rom curve.
    private void BuildPath()
    {
        List<Vector3> points = new List<Vector3>();
        object given = args["path"];
        if (given is Vector3[])
        {
            points.AddRange((Vector3[])given);
        }
        else if (given is Transform[])
        {
            foreach (Transform t in (Transform[])given)
            {
                points.Add(isLocal ? t.localPosition : t.position);
            }
        }
        if (Flag("movetopath", true) && (points.Count == 0 || (points[0] - from3).sqrMagnitude > 1e-8f))
        {
            points.Insert(0, from3);
        }
        int n = points.Count;
        to3 = points[n - 1];
        if (n < 2)
        {
            return;
        }
        path = new Vector3[n + 2];
        points.CopyTo(path, 1);
        path[0] = points[0] * 2f - points[1];
        path[n + 1] = points[n - 1] * 2f - points[n - 2];
    }

    private Vector3 PathPoint(float t)
    {
        int sections = path.Length - 3;
        if (t >= 1f)
        {
            return path[sections + 1];
        }
        int i = Mathf.Clamp(Mathf.FloorToInt(t * sections), 0, sections - 1);
        float u = t * sections - i;
        Vector3 a = path[i];
        Vector3 b = path[i + 1];
        Vector3 c = path[i + 2];
        Vector3 d = path[i + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
    }

    private float PathLength()
    {
        float length = 0f;
        int samples = 20 * (path.Length - 3);
        Vector3 last = PathPoint(0f);
        for (int i = 1; i <= samples; i++)
        {
            Vector3 p = PathPoint((float)i / samples);
            length += Vector3.Distance(last, p);
            last = p;
        }
        return length;
    }

    private void Update()
    {
        if (stopped)
        {
            return;
        }
        if (!began)
        {
            waited += Time.deltaTime;
            if (waited >= delay)
            {
                Begin();
            }
            return;
        }
        // Time advances by Time.deltaTime even when "ignoretimescale" is given; iTween then uses
        // real time instead.
        runningTime += Time.deltaTime;
        float p = time > 0f ? Mathf.Clamp01(runningTime / time) : 1f;
        Apply(reverse ? 1f - p : p);
        Callback("onupdate");
        if (p < 1f)
        {
            return;
        }
        if (loopType == LoopType.none)
        {
            Dispose();
        }
        else
        {
            runningTime = 0f;
            reverse = loopType == LoopType.pingPong && !reverse;
        }
        Callback("oncomplete");
    }

    private void Apply(float p)
    {
        float e = Ease(easeType, p);
        if (kind == Kind.Value)
        {
            value = e >= 1f ? toValue : fromValue + (toValue - fromValue) * e;
        }
        else if (kind == Kind.Color)
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] != null)
                {
                    renderers[i].material.color = Color.Lerp(fromColors[i], toColors[i], e);
                }
            }
        }
        else
        {
            Set(At(e));
            if (orientToPath && kind == Kind.Move)
            {
                // The look-ahead is fixed at 0.05 of the tween, and any "lookahead" argument is
                // ignored, unlike iTween, which reads it and falls back to 0.05.
                Vector3 ahead = At(Mathf.Min(e + 0.05f, 1f)) - Get();
                if (ahead.sqrMagnitude > 1e-8f)
                {
                    Vector3 dir = isLocal && transform.parent != null ? transform.parent.TransformDirection(ahead) : ahead;
                    transform.LookAt(transform.position + dir);
                }
            }
        }
    }

    private Vector3 At(float e)
    {
        if (path != null)
        {
            return PathPoint(e);
        }
        return e >= 1f ? to3 : e <= 0f ? from3 : from3 + (to3 - from3) * e;
    }

    private static float Ease(EaseType type, float t)
    {
        if (t <= 0f || t >= 1f || type == EaseType.linear)
        {
            return Mathf.Clamp01(t);
        }
        int family = (int)type / 3;
        switch ((int)type % 3)
        {
            case 0: return EaseIn(family, t);
            case 1: return 1f - EaseIn(family, 1f - t);
            default: return t < 0.5f ? EaseIn(family, 2f * t) / 2f : 1f - EaseIn(family, 2f - 2f * t) / 2f;
        }
    }

    private static float EaseIn(int family, float t)
    {
        switch (family)
        {
            case 0:
            case 1:
            case 2:
            case 3: return Mathf.Pow(t, family + 2);
            case 4: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case 5: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            default: return 1f - Mathf.Sqrt(1f - t * t);
        }
    }

    // Callbacks go by SendMessage to "<name>target" or the tweened object, with "<name>params" (ValueTo's onupdate gets the value).
    private void Callback(string key)
    {
        string method = args[key] as string;
        if (method == null)
        {
            return;
        }
        GameObject target = args[key + "target"] as GameObject;
        if (target == null)
        {
            target = gameObject;
        }
        object param = kind == Kind.Value && key == "onupdate" ? value : args[key + "params"];
        if (param == null)
        {
            target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Dispose()
    {
        isRunning = false;
        stopped = true;
        live.Remove(this);
        Destroy(this);
    }

    private void OnDestroy()
    {
        live.Remove(this);
    }
}
