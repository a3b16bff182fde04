/*
 * While showIcon is set, draws the held BundleObj's icon texture at the mouse cursor during OnGUI,
 * at the top GUI depth. It can be limited to times when the cursor is over CatalogPanel.
 */
using UnityEngine;
namespace Dranonor
{
public class DragIcon : MonoBehaviour {

    public bool showIcon = false;

    bool allowedIconOutside = true;
    public bool AllowedIconOutside
    {
        get { return allowedIconOutside; }
        set { allowedIconOutside = value; }
    }

    [HideInInspector]  public BundleObj bundleObj = null ;

    public static DragIcon Instance{ get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public void ShowIcon(bool b)
    {
        // Keeps the current bundleObj and only changes visibility.
        ShowIcon(b, bundleObj);
    }
    public void ShowIcon(bool bShow, BundleObj bd)
    {
        showIcon = bShow;
        bundleObj = bd;
    }

    void OnGUI()
    {
        if (!showIcon)
        {
            return;
        }

        // Mouse y counts from the bottom and GUI y from the top, so y is flipped; the 64x64 icon's
        // top-left corner sits at the cursor.
        Vector2 pos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        if (!allowedIconOutside  && !CatalogPanel.Instance.isPointOver(pos))
        {
            return;
        }

        if (bundleObj != null && bundleObj.icon != null)
        {
            int iconW = 64;
            int iconH = 64;
            Rect rcIcon = new Rect(pos.x, pos.y, iconW, iconH);
            GUI.depth = GUIPanel.TopDepth;
            GUI.DrawTexture(rcIcon, bundleObj.icon);
        }
    }
}
}
