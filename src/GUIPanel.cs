/*
 * Base class for immediate-mode panels. A subclass sets rcPanel in CalculateRect and draws in
 * DrawGUI and OnDraw, and OnGUI wraps those calls in a group at the panel rect, using the panel's
 * depth and a fade alpha. Fades and slides are iTween tweens that report progress through
 * UpdateFading and UpdateSliding; OnGUI reads those values to set the alpha and shift the rect,
 * and virtual start and complete hooks let subclasses react. A string dictionary of UI settings
 * can be loaded from and saved to PlayerPrefs under its own keys.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
namespace Dranonor
{
public class GUIPanel : MonoBehaviour
{
    public enum SlideDir
    {
        TopBottom=0,
        BottomTop=1,
        LeftRight=2,
        RightLeft=3,
    };
    public Dictionary<string, string> UISetting
    {
        get { return uiSetting; }
    }

    // 设置的缺省值，用到PlayerPrefs写到文件，下次读取
    protected Dictionary<string, string> uiSetting = new Dictionary<string, string>();

    /// <summary>
    /// Passed to GUI.depth in each OnGUI. Lower values draw on top, so DefaultDepth 50 sits above
    /// BtmDepth 100, and TopDepth, left at 0, sits above both.
    /// </summary>
    protected int depth = DefaultDepth;
    public int Depth
    {
        get { return depth; }
        set { depth = value; }
    }

    public static int DefaultDepth = 50;
    public static int BtmDepth = 100;
    public static int TopDepth;

    protected Rect rcPanel;
    public Rect PanelRect
    {
        get { return rcPanel; }
    }

    protected int panelWidth = 160;
    public int PanelWidth
    {
        get
        {
            return panelWidth;
        }
    }

    protected int panelHeight = 100;
    public int PanelHeight
    {
        get { return panelHeight;  }
    }

    /// <summary>
    /// fadeValue is the alpha, from 0 to 1; fadeTime is the length in seconds of the next fade.
    /// </summary>
    protected float fadeValue = 1.0f;
    protected float fadeTime = 1.0f;

    public float FadeValue
    {
        get { return fadeValue; }
    }

    public float FadeTime
    {
        get { return fadeTime; }
        set { fadeTime = value;}
    }

    public void FadeIn()
    {
        // Starts from the current alpha, so a half-done fade resumes, but the tween still lasts
        // the full fadeTime, e.g. 0.4 to 1 over 1 second.
        FadeIn(fadeValue, fadeTime, 0);
    }

    public void FadeIn(float fromValue)
    {
        FadeIn(fromValue, fadeTime, 0);
    }

    public void FadeIn(float fromValue, float p_fadeTime, float delay)
    {
        fadeTime = p_fadeTime;
        // The value is stored before the check, so a fromValue of 1 or more shows the panel at
        // once and starts no tween.
        fadeValue = fromValue;
        if (fadeValue >= 1.0f)
        {
            return;
        }

        // One name per GameObject lets StopByName cancel a running fade in either direction before
        // a new one starts.
        string actionName = "Fade#" + gameObject.GetInstanceID().ToString();
        iTween.StopByName(actionName);
        // iTween calls UpdateFading and the hooks by method name on this GameObject, so renaming
        // them breaks the fade.
        iTween.ValueTo(gameObject, iTween.Hash("name", actionName, "from", fadeValue, "to", 1.0f, "time", fadeTime, "delay", delay, "onupdate", "UpdateFading", "oncomplete", "FadeInComplete", "onstart", "FadeInStart"));

    }

    protected virtual void FadeInStart()
    {
    }

    protected virtual void FadeInComplete()
    {
    }

    public void FadeOut()
    {
        FadeOut(fadeValue, fadeTime, 0);
    }

    public void FadeOut(float fromValue)
    {
        FadeOut(fromValue, fadeTime, 0);
    }

    public void FadeOut(float fromValue, float p_fadeTime, float delay)
    {
        fadeTime = p_fadeTime;
        fadeValue = fromValue;
        // A fromValue of 0 or less hides the panel at once with no tween.
        if (fadeValue <= 0.0f)
        {
            return;
        }

        string actionName = "Fade#" + gameObject.GetInstanceID().ToString();
        iTween.StopByName(actionName);
        iTween.ValueTo(gameObject, iTween.Hash("name", actionName, "from", fadeValue, "to", 0.0f, "time", fadeTime, "delay", delay, "onupdate", "UpdateFading", "oncomplete", "FadeOutComplete", "onstart", "FadeOutStart"));
    }

    protected virtual void FadeOutStart()
    {
    }

    protected virtual void FadeOutComplete()
    {
    }

    void UpdateFading(float newValue)
    {
        fadeValue = newValue;
    }

    //滑动变换
    //sliding to  transform
    private float slideValue = 1.0f;
    /// <summary>
    /// slideValue is 0 when the panel is fully off its spot and 1 at rest; slideTime is fixed at
    /// one second.
    /// </summary>
    private float slideTime = 1.0f;

    SlideDir slideDir;

    public float SlideValue
    {
        get { return slideValue; }
    }

    public void SlideIn(SlideDir dir)
    {
        SlideIn(dir, slideValue, 0);
    }

    public void SlideIn(SlideDir dir, float fromValue, float delay)
    {
        slideDir = dir;
        slideValue = fromValue;
        if (slideValue >= 1.0f)
        {
            return;
        }

        string actionName = "Slide#" + gameObject.GetInstanceID().ToString();
        iTween.StopByName(actionName);
        // A slide-in ends by calling CompleteSliding, and a slide-out ends by calling
        // SlideOutComplete.
        iTween.ValueTo(gameObject, iTween.Hash("name", actionName, "from", slideValue, "to", 1.0f, "time", slideTime, "delay", delay, "easetype", iTween.EaseType.easeInOutExpo, "onupdate", "UpdateSliding", "oncomplete", "CompleteSliding", "onstart", "SlideInStart"));
    }

    protected virtual void SlideInStart()
    {
    }

    public void SlideOut(SlideDir dir)
    {
        SlideOut(dir, slideValue, 0);
    }

    public void SlideOut(SlideDir dir, float fromValue, float delay)
    {
        slideDir = dir;
        slideValue = fromValue;
        if (slideValue <= 0.0f)
        {
            return;
        }

        string actionName = "Slide#" + gameObject.GetInstanceID().ToString();
        iTween.StopByName(actionName);
        iTween.ValueTo(gameObject, iTween.Hash("name", actionName, "from", slideValue, "to", 0.0f, "time", slideTime, "delay", delay, "easetype", iTween.EaseType.easeOutExpo, "onupdate", "UpdateSliding", "oncomplete", "SlideOutComplete", "onstart", "SlideOutStart"));
    }

    protected virtual void SlideOutStart()
    {
    }

    protected virtual void SlideOutComplete()
    {
    }

    void UpdateSliding(float newValue)
    {
        slideValue = newValue;
    }
    protected virtual void CompleteSliding()
    {
    }
    //滑动变换结束
    //sliding to  transform to end

    public virtual void CalculateRect()
    {
        int width = 160;
        int height = 100;
        // Default 160x100 rect whose bottom-right corner is the screen centre, e.g. top-left at
        // (800, 440) on 1920x1080.
        rcPanel = new Rect(Screen.width*0.5f - width, Screen.height*0.5f - height, width, height);
    }

    public virtual bool isPointOver(Vector2 point)
    {
        // A faded-out panel never catches the pointer; the test uses the resting rect, not the
        // slid one.
        if (fadeValue <= 0)
        {
            return false;
        }
        return rcPanel.Contains(point);
    }

    protected bool forcePointOver;
    public bool ForcePointOver { get { return forcePointOver; } }

    public virtual void DrawGUI()
    {
    }
    // draw gui
    public virtual void OnDraw()
    {
    }

    void OnGUI()
    {
        GUI.color = new Color(1.0f, 1.0f, 1.0f, fadeValue);
        GUI.depth = depth;
        Rect rcRender = rcPanel;
        // The rect shifts only while a slide is under way; at 1 the panel draws at rcPanel.
        if (slideValue < 1.0f)
        {
            switch (slideDir)
            {
                case SlideDir.TopBottom:
                    // Sliding in from above: with y 200, height 100 and slideValue 0.5 the panel
                    // draws at y 150, and at 0 it is a full height above its spot.
                    rcRender.y = (rcPanel.y - rcRender.height) + rcRender.height * slideValue;
                    break;
                case SlideDir.BottomTop:
                    rcRender.y = (rcPanel.y + rcRender.height) - rcRender.height * slideValue;
                    break;
                case SlideDir.RightLeft:
                    // Sliding in from the right: x starts one width to the right and moves back to
                    // rcPanel.x.
                    rcRender.x = (rcPanel.x + rcRender.width) - rcRender.width * slideValue;
                    break;
                case SlideDir.LeftRight:
                    rcRender.x = (rcPanel.x - rcRender.width) + rcRender.width * slideValue;
                    break;
            }
        }

        // A fully faded panel skips drawing; the group clips and offsets child drawing to
        // rcRender.
        if (fadeValue > 0)
        {
            GUI.BeginGroup(rcRender);
            DrawGUI();
            OnDraw();
            GUI.EndGroup();
        }
        // Reset so later OnGUI calls from other scripts are not tinted.
        GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }

    protected Vector2 ScreenToPanelPoint(Vector2 screenPt)
    {
        // Flips a bottom-origin screen point into GUI space and makes it panel-relative, e.g.
        // (500, 1000) on a 1080-high screen with the panel at (400, 50) gives (100, 30).
        return new Vector2(screenPt.x - rcPanel.x, Screen.height - screenPt.y - rcPanel.y);
    }

    protected Vector2 GuiToPanelPoint(Vector2 guiPt)
    {
        // Points already in GUI space need only the panel origin subtracted.
        return new Vector2(guiPt.x - rcPanel.x, guiPt.y - rcPanel.y);
    }

    //用到PlayerPrefs加载设置的默认值
    //UsedPlayerPrefs settings
    public void LoadUISetting()
    {
        // Keys are copied first because writing to a dictionary while enumerating its Keys throws.
        // Only keys already present are loaded, and keys missing from PlayerPrefs keep their
        // defaults.
        List<string> keys = new List<string>();
        foreach (string key in uiSetting.Keys)
        {
            keys.Add(key);
        }
        foreach (string key in keys)
        {
            if (PlayerPrefs.HasKey(key))
            {
                uiSetting[key] = PlayerPrefs.GetString(key);
            }
        }
    }
    //用到PlayerPrefs保存设置的默认值,key的集合可以写到index文件
    //UsedPlayerPrefs set up the default values, the key of the collection can write to index file
    public void SaveUISetting()
    {
        foreach (string key in uiSetting.Keys)
        {
            // Every entry is written, including unchanged defaults.
            PlayerPrefs.SetString(key, uiSetting[key]);
        }
    }

    public string GetUISetting(string key)
    {
        if ( uiSetting.ContainsKey(key) )
        {
            return uiSetting[key];
        }

        // A missing key returns null rather than throwing.
        return null;
    }
}
}
