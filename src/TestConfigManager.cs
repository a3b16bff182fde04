/*
 * Runs ConfigManager and EventManager once at start-up against two test placements. Each
 * ConfigManager block registers one kind of key under the same path, queries it for one or both
 * placements, and logs the result and the library JSON. Each block then unregisters its key, so
 * the next block starts clean. The event part registers a handler for tagged placements and fires
 * "selected" on both placements three times: normally, while placement2 is ignored, and after the
 * ignore is removed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor {
    public class TestConfigManager : MonoBehaviour {

        // Use this for initialization
        void Start() {

            // 一、初始化模型库和选中对象
            // 1、初始化加载bundle的源 （注意必须放在最前面，这样后面加载的bundle使用的是统一的host）
            string bundleHostUrl = "file:///" + Application.streamingAssetsPath + "/AssetBundles";
            //cs UI 的场景无法访问 plugins 目录，因此这里访问 streamingAssets 目录
            BundleLibrary.Instance.HostUrl = bundleHostUrl;

            // 参数初始化
            string placementID = ObjectManager.Instance.GenObjectID();
            // Both placements are created in FloorPlan.current with fresh IDs and built from the
            // same second argument; they differ by name, and placement2 sits one unit along x.
            Placement placement1 = ObjectManager.Instance.CreateObject<Placement>(placementID, FloorPlan.current);
            placement1.BuildParam("Test01", "59AB3EF4D3AA4A739C0B7DA28BD71772");
            placementID = ObjectManager.Instance.GenObjectID();
            Placement placement2 = ObjectManager.Instance.CreateObject<Placement>(placementID, FloorPlan.current);
            placement2.BuildParam("Test02", "59AB3EF4D3AA4A739C0B7DA28BD71772");
            placement2.transform.position = new Vector3(1,0,0);

            //////////////////////////////////  基本功能
            ConfigManager cfg = new ConfigManager("FirstTest");
            cfg.UseNamePath = true;

            object key; object result;

            // In this block the key and the registered value are the same literal, and both
            // placements are queried against it.
            key = "_default_";
            cfg.RegConfig(key, "效果/选择", "_default_");
            result = cfg.GetConfig(placement1, "效果/选择");
            Debug.Log("result0:"+ result.ToString());
            result = cfg.GetConfig(placement2, "效果/选择");
            Debug.Log("result0:" + result.ToString());
            Debug.Log("libJson:" + cfg.getLibJson(false));
            cfg.UnregConfig(key, "效果/选择");
            Debug.Log("libJson:" + cfg.getLibJson(false));


            Debug.Log("\n////////////////////////////");

            // From here the key type changes per block and the third argument names the kind: the
            // object itself, its ID, its class ID, an attribute pair, a predicate, then AND, OR
            // and NOT combinations.
            key = placement1;
            cfg.RegConfig(key, "效果/选择", RegType.OBJECT);
            result = cfg.GetConfig(placement1, "效果/选择");
            Debug.Log("result1:" + result.ToString());
            Debug.Log("libJson:" + cfg.getLibJson(false));
            cfg.UnregConfig(key, "效果/选择");
            Debug.Log("libJson:" + cfg.getLibJson(false));


            Debug.Log("\n////////////////////////////");

            key = placement1.ID;
            cfg.RegConfig(key, "效果/选择", RegType.OBJECT+"_ID");
            result = cfg.GetConfig(placement1, "效果/选择");
            Debug.Log("result2:" + result.ToString());
            Debug.Log("libJson:" + cfg.getLibJson(false));
            cfg.UnregConfig(key, "效果/选择");
            Debug.Log("libJson:" + cfg.getLibJson(false));


            Debug.Log("\n////////////////////////////");

            key = placement1.ClsID;
            cfg.RegConfig(key, "效果/选择", RegType.CLASSID);
            result = cfg.GetConfig(placement1, "效果/选择");
            Debug.Log("result3:" + result.ToString());
            Debug.Log("libJson:" + cfg.getLibJson(false));
            cfg.UnregConfig(key, "效果/选择");
            Debug.Log("libJson:" + cfg.getLibJson(false));


            Debug.Log("\n////////////////////////////");

            // An attribute key pairs an attribute name with the value to match, and both
            // placements are queried so their results can be compared.
            key = new KeyValuePair<string, object>("TagString", "Placement");
            cfg.RegConfig(key, "效果/选择", RegType.ATTRIBUTE);
            result = cfg.GetConfig(placement1, "效果/选择");
            Debug.Log("result4:" + result.ToString());
            result = cfg.GetConfig(placement2, "效果/选择");
            Debug.Log("result4:" + result.ToString());
            Debug.Log("libJson:" + cfg.getLibJson(false));
            cfg.UnregConfig(key, "效果/选择");
            Debug.Log("libJson:" + cfg.getLibJson(false));


            Debug.Log("\n////////////////////////////");

            // The predicate casts its argument to Placement, so it throws InvalidCastException for
            // any other type; only the placement named Test01 passes.
            System.Func<object, bool> f = obj =>{
                Placement pc = (Placement)obj;
                return pc.name == "Test01";
            };
            key = f;
            cfg.RegConfig(key, "效果/选择", RegType.FUNCTION);
            result = cfg.GetConfig(placement1, "效果/选择");
            Debug.Log("result5:" + result.ToString());
            Debug.Log("libJson:" + cfg.getLibJson(false));
            cfg.UnregConfig(key, "效果/选择");
            Debug.Log("libJson:" + cfg.getLibJson(false));


            Debug.Log("\n////////////////////////////");

            // The AND key is a list of conditions, here a string entry combined with an attribute
            // pair.
            key = new List<object>() { "0" , new KeyValuePair<string, object>("TagString", "Placement") };
            cfg.RegConfig(key, "效果/选择", RegType.AND);
            result = cfg.GetConfig(placement1, "效果/选择");
            Debug.Log("result6:" + result.ToString());
            Debug.Log("libJson:" + cfg.getLibJson(false));
            cfg.UnregConfig(key, "效果/选择");
            Debug.Log("libJson:" + cfg.getLibJson(false));


            Debug.Log("\n////////////////////////////");

            // OR and NOT keys are pairs whose key names the operator and whose value holds the
            // operands.
            key = new KeyValuePair<string, object>(RegType.OR, new List<object>(){ "0" ,"1" });
            cfg.RegConfig(key, "效果/选择", RegType.OR);
            result = cfg.GetConfig(placement1, "效果/选择");
            Debug.Log("result7:" + result.ToString());
            result = cfg.GetConfig(placement2, "效果/选择");
            Debug.Log("result7:" + result.ToString());
            Debug.Log("libJson:" + cfg.getLibJson(false));
            cfg.UnregConfig(key, "效果/选择");
            Debug.Log("libJson:" + cfg.getLibJson(false));


            Debug.Log("\n////////////////////////////");

            key = new KeyValuePair<string, object>(RegType.NOT, "0");
            cfg.RegConfig(key, "效果/选择", RegType.OR);
            result = cfg.GetConfig(placement1, "效果/选择");
            // Only this first query is guarded against null, so a miss on placement1 prints "null"
            // instead of throwing.
            Debug.Log("result7:" + (result!=null? result.ToString():"null"));
            result = cfg.GetConfig(placement2, "效果/选择");
            Debug.Log("result7:" + result.ToString());
            Debug.Log("libJson:" + cfg.getLibJson(false));
            cfg.UnregConfig(key, "效果/选择");
            Debug.Log("libJson:" + cfg.getLibJson(false));


            //////////////////////////////////  基本功能
            Debug.Log("\n////////////////////////////");

            EventManager mgr = new EventManager("test");

            // The handler casts its params to EventParamsTest and the sender to BaseObject, logs
            // the name and position, and returns true.
            System.Func<object, EventParams, bool> f2 = (obj,eventParams )=> {
                EventParamsTest evtPrm = ((EventParamsTest)eventParams);
                BaseObject pc = (BaseObject)obj;
                Debug.Log("event: "+pc.name+" ; " + evtPrm.pos.ToString());
                return true;
            };
            // The handler is registered with priority 1 under a path whose first segment,
            // "selected", is the event name fired below.
            mgr.RegConfig(new KeyValuePair<string, object>("TagString", "Placement"),
                "selected/变色", new Dictionary<string, object>() {
                    { "priority" , 1 },
                    { "func" , f2 }
                });

            mgr.FireEvent(placement1, "selected", new EventParamsTest(new Vector3(0, 0, 0)));
            mgr.FireEvent(placement2, "selected", new EventParamsTest(new Vector3(1, 1, 1)));

            // Between the register and unregister calls, placement2 is on the ignore list for
            // "selected", so the logs of the three pairs of fires can be compared.
            mgr.RegIgnoreConfig(placement2, "selected");
            mgr.FireEvent(placement1, "selected", new EventParamsTest(new Vector3(0, 0, 0)));
            mgr.FireEvent(placement2, "selected", new EventParamsTest(new Vector3(1, 1, 1)));
            mgr.UnregIgnoreConfig(placement2, "selected");

            mgr.FireEvent(placement1, "selected", new EventParamsTest(new Vector3(0, 0, 0)));
            mgr.FireEvent(placement2, "selected", new EventParamsTest(new Vector3(1, 1, 1)));

        }

        // Update is called once per frame
        void Update() {

        }
    }
}
