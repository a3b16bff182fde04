using UnityEngine;
using Dranonor;

namespace Dranonor
{
public class CatalogPanelTest : MonoBehaviour {

    public Texture2D image;

	// Use this for initialization
	void Start () {
        // Click runs for each species clicked in the shared catalog panel.
        CatalogPanel.Instance.ClickSpecies += Click;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void Press(ClassInfo clrInfo, BundleObj obj)
    {
        Debug.Log("Catalog Press");
    }


    void Click(ClassInfo clrInfo, BundleObj obj)
    {
        Debug.Log("Catalog Click");
    }
}
}
