/*
 * Spawns a Placement in the current floor plan for each library entry of type Placement or Shape,
 * so every such bundle gets built once. CheckAllBundles walks the whole BundleLibrary list in one
 * call when the IMGUI button is pressed. CheckNextBundleBatch does the same over a window of 100
 * entries and keeps its position in startIdx between calls. Each spawned object gets a fresh id
 * from ObjectManager and a random spot on the ground.
 */
using UnityEngine;
using Dranonor;

namespace Dranonor
{
public class CheckBundle : MonoBehaviour {

    public string hostUrl = string.Empty;
    public string jsonUrl = string.Empty;

    int startIdx;

    // Use this for initialization
    void Start () {
        string path = Application.streamingAssetsPath + "/AssetBundles/bundleLog.txt";
        Debug.Log(path);
    }

	void OnDestroy () {
	}

    void OnGUI () {
        if (GUI.Button(new Rect(100, 100, 200, 40), "加载测试所有的模型格式"))
        {
            CheckAllBundles();
        }
    }

    void CheckAllBundles()
    {
        for(int i = 0;i < BundleLibrary.Instance.BundleList.Count; i++)
        {
            BundleObj bobj = BundleLibrary.Instance.BundleList[i];
            if (bobj.type == BundleType.Placement || bobj.type == BundleType.Shape )
            {
                string id = ObjectManager.Instance.GenObjectID();
                Placement obj = ObjectManager.Instance.CreateObject<Placement>(id, FloorPlan.current);
                // Only x and z are randomised, within -100 to 100, and y stays 0.
                Vector3 pos = Vector3.zero;
                pos.x = Random.Range(-100f, 100f);
                pos.z = Random.Range(-100f, 100f);
                Quaternion rot = Quaternion.identity;
                obj.BuildParam("placement", bobj.id, pos, rot);
            }
        }
    }

    void CheckNextBundleBatch()
    {
        // startIdx moves ahead by 100 before the loop, so max walks the old window. Starting from
        // 0, the call handles indices 0 to 99 and leaves startIdx at 100. The loop also stops at
        // the end of the list.
        int max = startIdx;
        startIdx += 100;
        while (max < BundleLibrary.Instance.BundleList.Count && max  < startIdx)
        {
            BundleObj bobj = BundleLibrary.Instance.BundleList[max];
            if (bobj.type == BundleType.Placement || bobj.type == BundleType.Shape )
            {
                string id = ObjectManager.Instance.GenObjectID();
                Placement obj = ObjectManager.Instance.CreateObject<Placement>(id, FloorPlan.current);
                Vector3 pos = Vector3.zero;
                pos.x = Random.Range(-100f, 100f);
                pos.z = Random.Range(-100f, 100f);
                Quaternion rot = Quaternion.identity;
                obj.BuildParam("placement", bobj.id, pos, rot);
            }
            // max advances for every entry, including skipped types, so each window always covers
            // 100 list positions.
            ++max;
        }

        // max reaching Count means the last window ran; otherwise the start index of the next
        // window is logged.
        if (max >= BundleLibrary.Instance.BundleList.Count) Debug.Log("LoadAll !");
        else Debug.Log(" Load Step " + max);
    }
}
}
