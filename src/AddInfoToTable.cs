/*
 * Draws an IMGUI button that builds a BundleObj with the icon loaded in Start and a fixed id,
 * registers it in BundleLibrary, and adds it to CatalogPanel only if that registration succeeds.
 */
using UnityEngine;
using Dranonor;

namespace Dranonor
{
public class AddInfoToTable : MonoBehaviour {

    Texture2D icon;

	// Use this for initialization
	void Start () {
        icon =  Resources.Load<Texture2D>("Cursors/zoom");
	}

    void OnGUI()
    {
        if (GUI.Button(new Rect(100, 100, 200, 30), "添加路点"))
        {
            BundleObj newobj = new BundleObj();
            newobj.icon = icon;
            newobj.id = "0110";
            if (BundleLibrary.Instance.AddBundleObj(newobj))
            {
                CatalogPanel.Instance.AddObject("园区", "摆楼宇", "管线", newobj.id, false); //对Catalog表的更新
            }
        }
    }
}
}
