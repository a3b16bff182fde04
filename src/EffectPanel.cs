/*
 * Draws a stacked panel of render-option buttons (an all-in-one beautify toggle, shadow, ambient
 * occlusion and sunshine) with a sun slider beneath, and applies shadow and occlusion to the
 * scene. Each button flips an entry of buttonOpened and calls Effects, which changes the
 * directional light and main camera only while Switch3DPanel reports 3D mode. Entries 1 to 3 are
 * written to PlayerPrefs on quit and read back in Awake, which then applies them; entry 0 is
 * recomputed from the others on each draw. The panel follows the main panel while editing and the
 * preview effect panel otherwise.
 */
using UnityEngine;
namespace Dranonor
{
public class EffectPanel : GUIPanel
{
    public static EffectPanel Instance {get; private set;}

    /// <summary>
    /// Indexes 0 to 3 are the button faces and index 4 the slider background; imagesHover holds the
    /// face shown when an option is on, images the face when it is off.
    /// </summary>
    private Texture2D[] images;
    private Texture2D[] imagesHover;
    private GUIStyle buttonStyle = new GUIStyle();

    /// <summary>
    /// Entry 0 is beautify-all, 1 shadow, 2 occlusion, 3 sunshine.
    /// </summary>
    public bool[] buttonOpened = new bool[4];

    private float sunValue = 0;
    /// <summary>
    /// The last slider value acted on, so Effects runs only when the slider moves.
    /// </summary>
    private float lastSunValue = 0;

    private GUIStyle thumbStyle = new GUIStyle();
    private GUIStyle newGuiStyle = new GUIStyle();

    private Light directionalLight;

    /// <summary>
    /// Created on the main camera the first time occlusion is turned on.
    /// </summary>
    private UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion ssao;
    private bool shadowEnableBeforeFpsTooLow = false; // 因为帧低而自动关闭得阴影

    void OnApplicationQuit()
    {
        // Only entries 1 to 3 are saved, as 1 or 0; on load, a stored 1 means on, any other value
        // means off, and a missing key leaves the entry off.
        PlayerPrefs.SetInt("EffectPanel_buttonOpened_1", buttonOpened[1] ? 1 :0);
        PlayerPrefs.SetInt("EffectPanel_buttonOpened_2", buttonOpened[2] ? 1 : 0);
        PlayerPrefs.SetInt("EffectPanel_buttonOpened_3", buttonOpened[3] ? 1 : 0);
    }

    void Awake()
    {
        panelWidth = 118;
        panelHeight = 180;

        Instance = this;

        images = new Texture2D[5];
        imagesHover = new Texture2D[5];

        string strEn = string.Empty;
        // For English, "_en" is appended to all but the slider textures, e.g.
        // "MainMenu_menu_shadow_close_en".
        if (Dranonor.Language.language.Equals("en"))
        {
            strEn = "_en";
        }

        int index = 0;
        images[index] = Resources.Load<Texture2D>("GUI/MainPanel/MainMenu_menu_beautify" + strEn);
        imagesHover[index] = Resources.Load<Texture2D>("GUI/MainPanel/MainMenu_menu_beautify_" + "Hover" + strEn);

        index++;
        images[index] = Resources.Load<Texture2D>("GUI/MainPanel/MainMenu_menu_shadow_close" + strEn);
        imagesHover[index] = Resources.Load<Texture2D>("GUI/MainPanel/MainMenu_menu_shadow_open"+strEn);

        index++;
        images[index] = Resources.Load<Texture2D>("GUI/MainPanel/MainMenu_menu_cover_close" + strEn);            
        imagesHover[index] = Resources.Load<Texture2D>("GUI/MainPanel/MainMenu_menu_cover_open"+strEn);

        index++;
        images[index] = Resources.Load<Texture2D>("GUI/MainPanel/MainMenu_menu_sunshine_close" + strEn);
        imagesHover[index] = Resources.Load<Texture2D>("GUI/MainPanel/MainMenu_menu_sunshine_open"+strEn); 

        index++;
        images[index] = Resources.Load<Texture2D>("GUI/MainPanel/MainMenu_menu_sunshine_c");
        imagesHover[index] = Resources.Load<Texture2D>("GUI/MainPanel/MainMenu_menu_sunshine"); 
        
        // GUI slider style
        thumbStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenu_menu_sunshine_bar");
        thumbStyle.fixedWidth = 6;
        thumbStyle.fixedHeight = 14;

        // Directional light
        directionalLight = GameObject.Find("Directional light").GetComponent<Light>();
        
        //read param in Cookie
        if (PlayerPrefs.HasKey("EffectPanel_buttonOpened_1"))
            buttonOpened[1] = PlayerPrefs.GetInt("EffectPanel_buttonOpened_1") == 1 ? true : false;
        if (PlayerPrefs.HasKey("EffectPanel_buttonOpened_2"))
            buttonOpened[2] = PlayerPrefs.GetInt("EffectPanel_buttonOpened_2") == 1 ? true : false;
        if (PlayerPrefs.HasKey("EffectPanel_buttonOpened_3"))
            buttonOpened[3] = PlayerPrefs.GetInt("EffectPanel_buttonOpened_3") == 1 ? true : false;

        // Applies the loaded flags at once, though the scene changes only if 3D mode is on at that
        // point.
        Effects();        
    }

    public override void CalculateRect()
    {
        bool isEditing = Dranonor.BaseApp.Instance.IsEditing;
        if (isEditing)
        {
            // In edit mode the panel sits at x 374, just below the main panel. Otherwise it hangs
            // under the preview effect panel, overlapping it by 4 pixels.
            rcPanel = new Rect(374, MainPanel.Instance.PanelHeight, panelWidth, panelHeight);
        }
        else
        {
            rcPanel = new Rect(PreviewEffectPanel.Instance.PanelRect.x, PreviewEffectPanel.Instance.PanelRect.y + PreviewEffectPanel.Instance.PanelHeight-4, panelWidth, panelHeight);
        }
    }

    public override void OnDraw()
    {
        int x = 0;
        int y = 0;
        int i = 0;
        // Beautify counts as on only when all three options are on, so turning any one off also
        // switches its face off.
        if (buttonOpened[1] && buttonOpened[2] && buttonOpened[3])
        {
            buttonOpened[0] = true;
        }
        else
        {
            buttonOpened[0] = false;
        }

        if (buttonOpened[i])
            buttonStyle.normal.background = imagesHover[i];
        else
            buttonStyle.normal.background = images[i];

        // The label is empty and the localized name is passed as the tooltip. Rows stack top to
        // bottom, each as tall as its off-state texture.
        if (GUI.Button(new Rect(x, y, panelWidth, images[i].height), new GUIContent(string.Empty, Language.get("一键美化")), buttonStyle))
        {
            // beautify
            if (buttonOpened[i])
            {
                // if open, close all
                for (int j = 0; j < buttonOpened.Length; j++)
                {
                    // Beautify acts as a master switch: when all three options are on, a click
                    // clears every entry; from any other state it sets every entry.
                    buttonOpened[j] = false;
                }
            }
            else
            { 
                // if close, open all
                for (int j = 0; j < buttonOpened.Length; j++)
                {
                    buttonOpened[j] = true;
                }
            }
            Effects();
        }
        y += images[i].height;
        i++;

        if (buttonOpened[i])
            buttonStyle.normal.background = imagesHover[i];
        else
            buttonStyle.normal.background = images[i];

        if (GUI.Button(new Rect(x, y, panelWidth, images[i].height), new GUIContent(string.Empty, Language.get("阴影")), buttonStyle))
        {
            buttonOpened[i] = !buttonOpened[i];
            Effects();
        }

        y += images[i].height;
        i++;

        if (buttonOpened[i])
            buttonStyle.normal.background = imagesHover[i];
        else
            buttonStyle.normal.background = images[i];

        if (GUI.Button(new Rect(x, y, panelWidth, images[i].height), new GUIContent(string.Empty, Language.get("遮蔽")), buttonStyle))
        {
            buttonOpened[i] = !buttonOpened[i];
            Effects();
        }

        y += images[i].height;
        i++;

        if (buttonOpened[i])
            buttonStyle.normal.background = imagesHover[i];
        else
            buttonStyle.normal.background = images[i];

        if (GUI.Button(new Rect(x, y, panelWidth, images[i].height), new GUIContent(string.Empty, Language.get("阳光")), buttonStyle))
        {
            buttonOpened[i] = !buttonOpened[i];
            Effects();
        }

        y += images[i].height;
        i++;

        // sun slider background
        if (buttonOpened[i - 1])
            buttonStyle.normal.background = imagesHover[i];
        else
            buttonStyle.normal.background = images[i];

        // The slider row uses index 4 for its background but reads the sunshine flag at i - 1, so
        // it lights up together with the sunshine button.
        GUI.Box(new Rect(x, y, panelWidth, images[i].height), string.Empty, buttonStyle);
        // Moves the slider 7 pixels down inside its background box.
        y += 7;
        if (buttonOpened[i - 1])
        {
            // Range 0 to 120 on an 83-pixel track starting 17 pixels in; the value is kept only
            // while sunshine is on.
            sunValue = GUI.HorizontalSlider(new Rect(x + 17, y, 83, 20), sunValue, 0, 120, newGuiStyle, thumbStyle);

            if (lastSunValue != sunValue)
            {
                lastSunValue = sunValue;
                Effects();
            }
        }
        else
        {
            // With sunshine off, the slider is drawn but its result is dropped, so dragging it
            // does nothing.
            GUI.HorizontalSlider(new Rect(x + 17, y, 83, 20), sunValue, 0, 120, newGuiStyle, thumbStyle);
        }
    }

    public void Effects()
    {
        // The null check lets Effects run before Switch3DPanel exists; outside 3D mode the flags
        // change but the scene is left as it was.
        if (Switch3DPanel.Instance && Switch3DPanel.Instance.Toggle3D)
        {
            // Shadow
            EffectShadow(buttonOpened[1]);
            EffectSSAO(buttonOpened[2]);
        }
    }

    /// <summary>
    /// 阴影
    /// </summary>
    public void EffectShadow(bool isShow)
    {
        if (isShow)
        {
            // Hard shadows when on, none when off.
            directionalLight.shadows = LightShadows.Hard;
        }
        else
        {
            directionalLight.shadows = LightShadows.None;
        }
    }

    /// <summary>
    /// 遮蔽
    /// </summary>
    public void EffectSSAO(bool isShow)
    {
        if (ssao == null && isShow)
        {// 动态添加Image Effects.  Dynamically add the Image Effects.
            ssao = Camera.main.gameObject.AddComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>();
            // The shader and noise texture come from Resources; the remaining fields are fixed
            // tuning values for the effect.
            ssao.m_SSAOShader = Resources.Load<Shader>("Effects/SSAOShader");
            ssao.m_RandomTexture = Resources.Load<Texture2D>("Effects/RandomVectors");
            ssao.m_Radius = 0.5f;
            ssao.m_OcclusionIntensity = 3.76f;
            ssao.m_Blur = 2;
            ssao.m_Downsampling = 1;
            ssao.m_OcclusionAttenuation = 1.0f;
            ssao.m_MinZ = 0.45f;
        }

        if (ssao != null && !isShow)
        {
            // Turning occlusion off removes the component from the camera.
            Destroy(ssao);
        }
    }

    /// <summary>
    /// 阳光
    /// </summary>
    public void EffectSun(bool isShow)
    {
    }
}
}
