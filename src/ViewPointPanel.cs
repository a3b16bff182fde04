// Dranonor: the plain viewpoint list (child "ViewPointPanel" of prefab uGUI/ViewPoint/ViewPointPanel), after the pattern of ViewPointAnimPanel:
// one ViewPointButton a viewpoint; the list is kept on the scene server as the scene's "snapshot" string ([{name,img,data}], what
// SnapshotManager.LoadSnapshotLibFromServer reads) and each screenshot as a snapshot image.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;

namespace Dranonor
{
    public class ViewPointPanel : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the most recently awakened panel is the one referenced.
        /// </summary>
        public static ViewPointPanel Instance { get; set; }

        public GameObject buttonPrefab;
        public Transform itemsTrans;
        public GameObject viewPanel;

        /// <summary>
        /// Set before the load starts, so reopening the panel never starts a second load, even if
        /// the first one fails.
        /// </summary>
        private bool loaded;

        /// <summary>
        /// Wire uses viewPanel.transform, so viewPanel must be assigned in the inspector before
        /// Awake runs.
        /// </summary>
        void Awake()
        {
            Instance = this;
            if (buttonPrefab == null)
            {
                buttonPrefab = Resources.Load<GameObject>("uGUI/ViewPoint/ViewButton");
                if (buttonPrefab == null)
                {
                    Debug.LogError("ViewButton prefab is null!");
                }
            }
            Wire("btn_new", OnClickNew);
            Wire("btn_delete", OnClickDelete);
            Wire("btn_close", HidePanel);
        }

        /// <summary>
        /// A missing child, or a child without a Button, is skipped silently.
        /// </summary>
        void Wire(string child, UnityEngine.Events.UnityAction action)
        {
            Transform t = viewPanel.transform.Find(child);
            if (t != null && t.GetComponent<UnityEngine.UI.Button>() != null)
            {
                t.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(action);
            }
        }

        public void ShowPanel()
        {
            viewPanel.SetActive(true);
            // With no scene id, loaded stays false, so a later ShowPanel tries again.
            if (!loaded && !string.IsNullOrEmpty(UserInfo.sceneID))
            {
                loaded = true;
                StartCoroutine(LoadJsonFromWeb());
            }
        }

        public void HidePanel()
        {
            viewPanel.SetActive(false);
        }

        /// <summary>
        /// Follows sibling order. It skips items tagged "Finish", which are destroyed but still
        /// children until the frame ends, and buttons without a viewpoint.
        /// </summary>
        List<ViewPoint> ViewPoints()
        {
            List<ViewPoint> list = new List<ViewPoint>();
            for (int i = 0; i < itemsTrans.childCount; i++)
            {
                Transform child = itemsTrans.GetChild(i);
                ViewPointButton btn = child.GetComponent<ViewPointButton>();
                if (!child.CompareTag("Finish") && btn != null && btn.GetViewPoint() != null)
                {
                    list.Add(btn.GetViewPoint());
                }
            }
            return list;
        }

        /// <summary>
        /// Example: given 视点1, 视点3 and 视点A, only the first two match, the maximum is 3, and the
        /// result is 视点4. Substring(2) drops the two-character prefix.
        /// </summary>
        public string GetViewPointName()
        {
            Regex reg = new Regex(@"^视点\d+$");
            int max = 0;
            foreach (ViewPoint vp in ViewPoints())
            {
                if (reg.IsMatch(vp.viewName))
                {
                    max = Mathf.Max(max, int.Parse(vp.viewName.Substring(2)));
                }
            }
            return "视点" + (max + 1);
        }

        /// <summary>
        /// Exact, case-sensitive match against every listed viewpoint name.
        /// </summary>
        public bool CheckSameName(string name)
        {
            return ViewPoints().Exists(vp => vp.viewName == name);
        }

        /// <summary>
        /// Adds a ViewPointButton when the prefab lacks one, then binds the viewpoint and reindexes
        /// the button.
        /// </summary>
        ViewPointButton CreateViewPointButton(ViewPoint vp)
        {
            GameObject obj = Instantiate(buttonPrefab);
            obj.transform.SetParent(itemsTrans);
            ViewPointButton btn = obj.GetComponent<ViewPointButton>();
            if (btn == null)
            {
                btn = obj.AddComponent<ViewPointButton>();
            }
            btn.SetViewPoint(vp);
            btn.ResetIndex();
            return btn;
        }

        /// <summary>
        /// Creates the button and calls OnApplyClick(false) on it, then uploads the screenshot
        /// followed by the list.
        /// </summary>
        public void OnClickNew()
        {
            ViewPoint vp = new ViewPoint();
            CreateViewPointButton(vp).OnApplyClick(false);
            SaveSnapshot(vp);
        }

        public void OnClickDelete()
        {
            StartCoroutine(DeleteViewPoint());
        }

        IEnumerator DeleteViewPoint()
        {
            // focusIdx is treated as a child index. A value of -1, or any index out of range, does
            // nothing.
            int idx = ViewPointManager.Instance.focusIdx;
            if (idx < 0 || idx >= itemsTrans.childCount)
            {
                yield break;
            }
            Transform item = itemsTrans.GetChild(idx);
            // The tag lets ViewPoints skip this item while Destroy is still pending. After the
            // end-of-frame wait the item is gone, so ResetIndex sees the remaining children in
            // order.
            item.tag = "Finish";
            Destroy(item.gameObject);
            yield return new WaitForEndOfFrame();
            for (int i = 0; i < itemsTrans.childCount; i++)
            {
                itemsTrans.GetChild(i).GetComponent<ViewPointButton>().ResetIndex();
            }
            // Clears both selections, because the indices of later items have shifted.
            ViewPointManager.Instance.focusIdx = -1;
            ViewPointManager.Instance.curIdx = -1;
            SaveSnapshot();
        }

        // a new or retaken viewpoint: its screenshot first, then the list
        public void SaveSnapshot(ViewPoint vp)
        {
            StartCoroutine(SaveScreenshot(vp));
        }

        public void SaveSnapshot()
        {
            StartCoroutine(SaveJsonToWeb());
        }

        /// <summary>
        /// On an HTTP error the list is not saved at all. If the server's state is false, imgURL is
        /// left unchanged but the list is still saved.
        /// </summary>
        IEnumerator SaveScreenshot(ViewPoint vp)
        {
            WWWForm form = new WWWForm();
            form.AddBinaryData("file", vp.screenShot.EncodeToJPG(), "snapshot.jpg", "multipart/form-data");
            WWW www = new WWW(GetURL("SaveImg"), form);
            yield return www;
            if (www.error != null)
            {
                Debug.Log("视点系统：截图保存出错：" + www.error);
                yield break;
            }
            JsonData jd = JsonMapper.ToObject(www.text);
            if ((bool)jd["state"])
            {
                vp.imgURL = jd["content"]["url"].ToString();
            }
            yield return StartCoroutine(SaveJsonToWeb());
        }

        /// <summary>
        /// The array is serialized to a string and nested as "content", and the whole param object
        /// is sent as the single form field "param".
        /// </summary>
        IEnumerator SaveJsonToWeb()
        {
            JsonData list = new JsonData();
            list.SetJsonType(JsonType.Array);
            foreach (ViewPoint vp in ViewPoints())
            {
                list.Add(vp.ToJson());
            }
            JsonData param = new JsonData();
            param["id"] = UserInfo.sceneID;
            param["name"] = "snapshot";
            param["content"] = list.ToJson();

            WWWForm form = new WWWForm();
            form.AddField("param", param.ToJson());
            Dictionary<string, string> headers = form.headers;
            headers["Content-Type"] = "application/x-www-form-urlencoded; charset=UTF-8";
            WWW www = new WWW(GetURL("SaveJson"), form.data, headers);
            yield return www;
            if (www.error != null)
            {
                // Transport errors are shown for 3 seconds. A false state is only logged.
                InfoPushPanel.Instance.ShowInfo(www.error, 3f);
            }
            else if (!(bool)JsonMapper.ToObject(www.text)["state"])
            {
                Debug.Log("视点系统：保存 snapshot 失败：" + www.text);
            }
        }

        IEnumerator LoadJsonFromWeb()
        {
            WWW www = new WWW(GetURL("LoadJson"));
            yield return www;
            if (www.error != null)
            {
                Debug.Log("视点系统：载入 snapshot 出错：" + www.error);
                yield break;
            }
            JsonData jd = JsonMapper.ToObject(www.text);
            if (!(bool)jd["state"])
            {
                yield break;
            }
            // The content is itself a JSON string, so it is parsed a second time. Non-array
            // content produces no buttons.
            JsonData items = JsonMapper.ToObject(jd["content"].ToString());
            List<ViewPointButton> buttons = new List<ViewPointButton>();
            for (int i = 0; items.IsArray && i < items.Count; i++)
            {
                buttons.Add(CreateViewPointButton(new ViewPoint(items[i])));
            }
            // All buttons exist before any image is fetched. Images then load one at a time in
            // list order, and an empty imgURL or the value "screenshot" is skipped.
            foreach (ViewPointButton btn in buttons)
            {
                string img = btn.GetViewPoint().imgURL;
                if (string.IsNullOrEmpty(img) || img == "screenshot")
                {
                    continue;
                }
                WWW imgWWW = new WWW(GetURL("LoadImg") + img);
                yield return imgWWW;
                // The btn != null check is false for a button destroyed during the wait, so its
                // screenshot is not set.
                if (imgWWW.error == null && btn != null)
                {
                    btn.SetScreenshot(imgWWW.texture);
                }
            }
        }

        /// <summary>
        /// Any flag not listed, including "SaveImg", falls through to the image-save endpoint.
        /// </summary>
        string GetURL(string flag)
        {
            switch (flag)
            {
                case "LoadJson":
                    return SnapshotLoadTools.GetURL("LoadSnapshotJson");
                case "LoadImg":
                    return SnapshotLoadTools.GetURL("LoadImg");
                case "SaveJson":
                    return "http://www.scene-host.example/rest/web/application/string/add";
                default:
                    return "http://www.scene-host.example/rest/web/image/save/snapshot";
            }
        }
    }
}
