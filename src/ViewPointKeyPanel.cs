/*
 * Edits the ordered key list of one ViewPointAnim. ShowPanel builds one ViewPointKeyButton per key
 * under itemsTrans, first fetching the keys or their screenshots from the web service when the
 * animation's needLoad or needLoadImgs flags are set. Child i of itemsTrans shows vpAnim.keys[i],
 * so each insert, move and delete updates the list, the sibling order, each affected button's
 * index, and the focusKeyIdx and curKeyIdx values of ViewPointAnimManager together. Persistence
 * runs in coroutines: a screenshot is uploaded as a JPG and the returned url stored on its key,
 * then the whole key list is serialised in child order and posted as one JSON string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

namespace Dranonor
{
    public class ViewPointKeyPanel : MonoBehaviour
    {
        public static ViewPointKeyPanel Instance { get; set; }

        public GameObject buttonPrefab;
        public Transform itemsTrans;
        public GameObject keyPanel;
        public InputField animName;

        ViewPointAnim vpAnim;

        void Awake()
        {
            // The most recently awakened panel becomes the static instance that the key buttons
            // call.
            Instance = this;
            if (buttonPrefab == null)
            {
                // Used only when no prefab was assigned in the inspector.
                buttonPrefab = Resources.Load<GameObject>("uGUI/ViewPoint/KeyButton");

                if (buttonPrefab == null)
                    Debug.LogError("KeyButton prefab is null!");
            }

            keyPanel.SetActive(false);
        }

        void Update()
        {
            // ESC停止事件
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Stops playback started by PlayAnim.
                StopAnim();
            }
        }

        public void ShowPanel(ViewPointAnim anim)
        {
            keyPanel.SetActive(true);
            // Places the panel relative to the screen's top right. For example, on a 1920x1080
            // screen with a catalog panel 300 wide and a main panel 60 high, the position is
            // (1920-300-170, 1080-60-460) = (1450, 560). With no MainPanel the height term is 0.
            keyPanel.GetComponent<RectTransform>().position = new Vector2(Screen.width - CatalogPanel.Instance.PanelWidth - 170, Screen.height - (MainPanel.Instance ? MainPanel.Instance.PanelHeight : 0) - 460);
            // -1 means no key is applied or focused until a button applies itself below.
            ViewPointAnimManager.Instance.curKeyIdx = -1;
            ViewPointAnimManager.Instance.focusKeyIdx = -1;

            this.vpAnim = anim;
            animName.text = vpAnim.animName;

            // needLoad fetches the key JSON, which creates the buttons and then requests the
            // images. needLoadImgs rebuilds the buttons from the keys in memory and requests only
            // the images. Otherwise the buttons are simply rebuilt. The flags are cleared at once,
            // before the coroutines finish.
            if (vpAnim.needLoad)
            {
                LoadAnimKeys();
                vpAnim.needLoad = false;
                vpAnim.needLoadImgs = false;
            }
            else if (vpAnim.needLoadImgs)
            {
                ParseNeedLoadImage();
                vpAnim.needLoadImgs = false;
            }
            else
            {
                // DetachChildren unparents the old buttons without destroying them, so itemsTrans
                // then holds only the buttons created below.
                itemsTrans.DetachChildren();
                for (int i = 0; i < vpAnim.keys.Count; i++)
                {
                    ViewPointKeyButton btn = CreateViewPointButton(vpAnim.keys[i], -1);
                }

                // bapply is false, so the first key becomes current and focused without
                // ViewPoint.Apply being called.
                if (itemsTrans.childCount > 0)
                    itemsTrans.GetChild(0).GetComponent<ViewPointKeyButton>().OnApplyClick(false);
            }
        }

        public void HidePanel()
        {
            keyPanel.SetActive(false);
        }

        public void LoadAnimKeys()
        {
            StartCoroutine(LoadJsonFromWeb());
        }

        /// <summary>
        /// updateImage 移动视点生成新截图时为true
        /// updateAnim  改变动画时间时为true
        /// </summary>
        public void SaveViewPointKey(ViewPointKey vpKey, bool updateImage, bool updateAnim)
        {
            // Both branches end in a JSON save; the image branch saves only after its upload
            // succeeds. The SaveAnims call below does not wait for either coroutine.
            if (updateImage)
                StartCoroutine(SaveScreenshot(vpKey));
            else
                StartCoroutine(SaveJsonToWeb());

            if (updateAnim)
                ViewPointAnimPanel.Instance.SaveAnims();
        }

        /// <summary>
        /// 播放当前项及以后项(fromKey开始)
        /// </summary>
        public void PlayAnim(int fromKey)
        {
            // With 5 keys, PlayAnim(3) sends a JSON array holding keys 3 and 4; PlayAnim(5) sends
            // nothing.
            if (fromKey >= vpAnim.keys.Count)
            {
                return;
            }

            LitJson.JsonData outData = new LitJson.JsonData();
            for (int i = fromKey; i < vpAnim.keys.Count; i++)
            {
                LitJson.JsonData tempData = vpAnim.keys[i].ToJson();
                outData.Add(tempData);
            }
            string json = outData.ToJson();
            SnapshotAnimTools.Instance.Play(json);
        }

        public void StopAnim()
        {
            SnapshotAnimTools.Instance.Stop();
        }
        #region UI_Event

        public void OnClickExit()
        {
            ViewPointAnimPanel.Instance.ShowPanel();
            HidePanel();
        }

        public void OnEditAnimNameEnd(InputField inputField)
        {
            // Follows the same rules as the key name editing; an accepted name is only stored on
            // vpAnim and not saved here.
            string input = inputField.text;
            if (string.IsNullOrEmpty(input))
            {
                inputField.text = vpAnim.animName;
                return;
            }

            if (input == vpAnim.animName)
                return;

            if (ViewPointAnimPanel.Instance.CheckSameName(input))
            {
                inputField.text = vpAnim.animName;
                return;
            }

            vpAnim.animName = input;
        }

        #endregion UI_Event

        #region KeyButton_Event

        ViewPointKeyButton CreateViewPointButton(ViewPointKey vpKey, int idx)
        {
            // An idx of -1 appends the button as the last child; any other value puts it at that
            // position. ResetIndex then reads the resulting sibling index.
            GameObject go = Instantiate(buttonPrefab);
            go.transform.SetParent(itemsTrans);
            if (idx != -1)
                go.transform.SetSiblingIndex(idx);

            ViewPointKeyButton btn = go.GetComponent<ViewPointKeyButton>();
            if (btn == null)
                btn = go.AddComponent<ViewPointKeyButton>();

            btn.SetViewPointKey(vpKey);
            btn.ResetIndex();
            return btn;
        }

        public void OnClickNew()
        {
            ViewPointKey vpKey = new ViewPointKey();
            vpAnim.keys.Add(vpKey);

            // The new key is appended at the end, becomes current and focused, and has its
            // screenshot uploaded, after which the JSON and the animation list are saved.
            ViewPointKeyButton btn = CreateViewPointButton(vpKey, -1);
            btn.OnApplyClick(false);
            SaveViewPointKey(vpKey, true, true);
        }

        public void OnClickInsert()
        {
            // The key is inserted after the focused one. With focus 2 it goes to index 3; with
            // nothing focused (-1) it goes to index 0.
            int idx = ViewPointAnimManager.Instance.focusKeyIdx;
            idx++;

            ViewPointKey vpKey = new ViewPointKey();
            vpAnim.keys.Insert(idx, vpKey);

            ViewPointKeyButton btn = CreateViewPointButton(vpKey, idx);

            // Renumbers the new button and every button shifted after it.
            for (int i = idx; i < itemsTrans.childCount; i++)
            {
                itemsTrans.GetChild(i).GetComponent<ViewPointKeyButton>().ResetIndex();
            }
            btn.OnApplyClick(false);
            SaveViewPointKey(vpKey, true, true);
        }

        public void OnClickDelete()
        {
            StartCoroutine(DeleteViewPointKey());
        }

        public void OnClickUp()
        {
            // With focus 2, keys 1 and 2 are swapped, button 2 moves to position 1, both buttons
            // are renumbered and focus becomes 1. curKeyIdx follows whichever of the two keys it
            // pointed at. The save below runs even when nothing moved.
            int idx = ViewPointAnimManager.Instance.focusKeyIdx;
            if (idx > 0)
            {
                ViewPointKey cur = vpAnim.keys[idx];
                ViewPointKey up = vpAnim.keys[idx - 1];
                vpAnim.keys[idx - 1] = cur;
                vpAnim.keys[idx] = up;

                itemsTrans.GetChild(idx).SetSiblingIndex(idx - 1);
                itemsTrans.GetChild(idx - 1).GetComponent<ViewPointKeyButton>().ResetIndex();
                itemsTrans.GetChild(idx).GetComponent<ViewPointKeyButton>().ResetIndex();
                ViewPointAnimManager.Instance.focusKeyIdx--;

                if (ViewPointAnimManager.Instance.curKeyIdx == idx)
                    ViewPointAnimManager.Instance.curKeyIdx--;
                else if (ViewPointAnimManager.Instance.curKeyIdx == idx - 1)
                    ViewPointAnimManager.Instance.curKeyIdx++;
            }

            SaveViewPointKey(null, false, false);
        }

        public void OnClickDown()
        {
            int idx = ViewPointAnimManager.Instance.focusKeyIdx;
            // The last entry cannot move down, and -1 (no focus) is rejected.
            if (idx >= 0 && idx < itemsTrans.childCount - 1)
            {
                ViewPointKey cur = vpAnim.keys[idx];
                ViewPointKey down = vpAnim.keys[idx + 1];
                vpAnim.keys[idx + 1] = cur;
                vpAnim.keys[idx] = down;

                // After the move, the moved button sits at idx + 1 and its former neighbour at
                // idx, so both are renumbered.
                itemsTrans.GetChild(idx).SetSiblingIndex(idx + 1);
                itemsTrans.GetChild(idx).GetComponent<ViewPointKeyButton>().ResetIndex();
                itemsTrans.GetChild(idx + 1).GetComponent<ViewPointKeyButton>().ResetIndex();
                ViewPointAnimManager.Instance.focusKeyIdx++;

                if (ViewPointAnimManager.Instance.curKeyIdx == idx)
                    ViewPointAnimManager.Instance.curKeyIdx++;
                else if (ViewPointAnimManager.Instance.curKeyIdx == idx + 1)
                    ViewPointAnimManager.Instance.curKeyIdx--;
            }

            SaveViewPointKey(null, false, false);
        }

        IEnumerator DeleteViewPointKey()
        {
            int idx = ViewPointAnimManager.Instance.focusKeyIdx;
            if (idx != -1)
            {
                ViewPointKey vpKey = itemsTrans.GetChild(idx).GetComponent<ViewPointKeyButton>().GetViewPointKey();
                // The url is kept before removal so that the server copy can be deleted
                // afterwards.
                string imgURL = vpKey.imgURL;
                vpAnim.keys.Remove(vpKey);

                // 设置tag使该子物体之后的项shiftIndex能得到正确的子体数目
                itemsTrans.GetChild(idx).tag = "Finish";
                Destroy(itemsTrans.GetChild(idx).gameObject);
                // Destroy takes effect at the end of the frame. Waiting lets the child leave
                // itemsTrans, so childCount and GetChild below see only the remaining buttons.
                yield return new WaitForEndOfFrame();

                for (int i = idx; i < itemsTrans.childCount; ++i)
                {
                    itemsTrans.GetChild(i).GetComponent<ViewPointKeyButton>().ResetIndex();
                }
                // The button that took the deleted key's place is applied, or the previous one
                // when the last key was deleted. With 3 keys, deleting index 2 applies index 1.
                // Deleting the only key gives -1 and clears both indices.
                if (idx == itemsTrans.childCount)
                    idx = itemsTrans.childCount - 1;
                if (idx >= 0)
                    itemsTrans.GetChild(idx).GetComponent<ViewPointKeyButton>().OnApplyClick(false);
                else
                {
                    ViewPointAnimManager.Instance.focusKeyIdx = -1;
                    ViewPointAnimManager.Instance.curKeyIdx = -1;
                }

                StartCoroutine(DeleteScreenshot(imgURL));
                SaveViewPointKey(null, false, true);
            }
        }
        #endregion KeyButton_Event

        #region Web_Interface

        /// <summary>
        /// 保存截图
        /// </summary>
        IEnumerator SaveScreenshot(ViewPointKey vpKey)
        {
            // The key's screenShot texture is encoded in memory and sent as the multipart field
            // "file".
            byte[] bytes = vpKey.screenShot.EncodeToJPG();

            WWWForm form = new WWWForm();
            form.AddBinaryData("file", bytes, "snapshot.jpg", "multipart/form-data");
            string url = GetURL("SaveImg");
            Debug.Log(">>>>>> Save screenshot url: " + url);

            WWW www = new WWW(url, form);
            yield return www;

            if (www.error != null)
                Debug.Log("________视点系统：截图保存出错：_________" + www.error);
            else if (www.isDone)
            {
                // JsonData:
                // {"state":true,"content":"{\"id\":42,\"userID\":0,\"sceneID\":5187,\"useful\":0,\"uploadTime\":null,\"url\":\"swEXjn6XKXiH_jpg.jpg\"}"}
                JsonData jd = JsonMapper.ToObject(www.text);
                bool successful = (bool)jd["state"];
                if (successful)
                {
                    // The key gets its new url and the key list is saved only when the server
                    // reports success. On an error or failure the JSON for this change is not
                    // written.
                    vpKey.imgURL = jd["content"]["url"].ToString();
                    StartCoroutine(SaveJsonToWeb());
                    Debug.Log("________视点动画系统：截图保存成功_________");
                }
                else
                    Debug.Log("________视点动画系统：截图保存失败_________" + (string)jd["content"]);
            }
        }

        /// <summary>
        /// 载入截图
        /// </summary>
        IEnumerator LoadScreenshot(Dictionary<string, ViewPointKeyButton> imgDict)
        {
            // Images are requested one at a time, each waiting for the previous one. The request
            // url is the base image url followed by the key's imgURL.
            foreach (KeyValuePair<string, ViewPointKeyButton> elem in imgDict)
            {
                string url = GetURL("LoadImg") + elem.Key;
                Debug.Log(">>>>>>> Load image url : " + url);
                WWW www = new WWW(url);
                yield return www;

                // A button destroyed while waiting compares equal to null under Unity's object
                // equality, so its image is skipped.
                if (www.texture != null && elem.Value != null)
                {
                    elem.Value.SetScreenshot(www.texture);
                    Debug.Log("________视点动画系统：载入截图成功_________");
                }
                else
                    Debug.Log("________视点动画系统：载入截图出错：_________" + www.error);
            }
        }

        /// <summary>
        /// 删除截图
        /// </summary>
        IEnumerator DeleteScreenshot(string imgURL)
        {
            // url前面有"/"
            string imgName = imgURL.Substring(imgURL.LastIndexOf("/") + 1);
            // Only the part after the last "/" is sent: "a/b/c.jpg" gives "c.jpg". A url with no
            // "/" is sent whole, because LastIndexOf returns -1.
            string url = GetURL("DelImg") + imgName;
            Debug.Log(">>>>>>>> Delete screenshot url : " + url);
            WWW www = new WWW(url);
            yield return www;

            if (www.error != null)
                Debug.Log("________视点动画系统：截图删除出错：_________" + www.error);
            else if (www.isDone)
            {
                JsonData jd = JsonMapper.ToObject(www.text);
                bool successful = (bool)jd["state"];
                if (successful)
                    Debug.Log("________视点动画系统：截图删除成功_________");
                else
                    Debug.Log("________视点动画系统：截图删除失败_________" + (string)jd["content"]);
            }
        }

        /// <summary>
        /// 保存json
        /// </summary>
        IEnumerator SaveJsonToWeb()
        {
            JsonData jsonData = new JsonData();

            // The list is built from the buttons in child order, not from vpAnim.keys, and skips a
            // child tagged Finish that is still present before its deletion completes.
            int count = itemsTrans.childCount;
            for (int i = 0; i < count; i++)
            {
                if (itemsTrans.GetChild(i).CompareTag("Finish"))
                    continue;
                JsonData jd = itemsTrans.GetChild(i).GetComponent<ViewPointKeyButton>().GetViewPointKey().ToJson();
                jsonData.Add(jd);
            }
            string jsonString = jsonData.ToJson();
            Debug.Log("jsonSting: " + jsonString);

            // content carries the key array as an already serialised string, so it is encoded
            // again inside param.
            JsonData param = new JsonData();
            param["id"] = UserInfo.sceneID;
            param["name"] = vpAnim.dir;
            param["content"] = jsonString;

            WWWForm form = new WWWForm();
            form.AddField("param", param.ToJson());
            
            string url = GetURL("SaveJson");
            Debug.Log(">>>>>>>>> Save json url: " + url);
            var headers = form.headers;
            // Replaces the form's default content type before the raw form data is posted.
            headers["Content-Type"] = "application/x-www-form-urlencoded; charset=UTF-8";

            WWW www = new WWW(url, form.data, headers);

            yield return www;
            if (www.error != null)
            {
                InfoPushPanel.Instance.ShowInfo(www.error, 3f);
                Debug.Log("________视点动画系统：保存 key Json出错：________" + www.error);
                Debug.Log("param: " + param.ToJson());
            }
            else if (www.isDone)
            {
                JsonData jd = JsonMapper.ToObject(www.text);
                bool successful = (bool)jd["state"];
                if (successful)
                {
                    Debug.Log("________视点动画系统：保存 key Json成功");
                    Debug.Log("param: " + param.ToJson());
                }
                else
                {
                    Debug.Log("________视点动画系统：保存 key Json失败_________" + (string)jd["content"]);
                    Debug.Log("JsonString: " + jsonString);
                    Debug.Log("param: " + param.ToJson());
                }
            }
        }

        /// <summary>
        /// 载入json
        /// </summary>
        IEnumerator LoadJsonFromWeb()
        {
            string url = GetURL("LoadJson");
            Debug.Log(">>>>>>>>>> Load json url: " + url);
            WWW www = new WWW(url);
            yield return www;

            if (www.error != null)
            {
                InfoPushPanel.Instance.ShowInfo(www.error, 3f);
                Debug.Log("________视点动画系统：载入 key Json出错：________" + www.error);
            }
            else if (www.isDone)
            {
                JsonData jd = JsonMapper.ToObject(www.text);
                bool successful = (bool)jd["state"];
                if (successful)
                {
                    Debug.Log("________视点动画系统：载入 keyJson成功");
                    // 注意: JsonData Object指向其 JsonData[index], 所以不能直接作为参数返回
                    string jsonStr = jd["content"].ToString();
                    Debug.Log("json: " + jsonStr);
                    ParseJsonString(jsonStr);
                }
                else
                    Debug.Log("________视点动画系统：载入 key Json失败_________" + (string)jd["content"]);
            }
        }

        #endregion Web_Interface

        /// <summary>
        /// jsonString是一个JsonData的集合
        /// 解析每个视点动画, 生成一个视点动画ViewPointKeyButton
        /// </summary>
        void ParseJsonString(string jsonString)
        {
            // The parsed keys are appended to vpAnim.keys, and the old buttons are unparented
            // first. A response that is not an array returns after this step, leaving the list
            // empty.
            itemsTrans.DetachChildren();
            JsonData jsonData = JsonMapper.ToObject(jsonString);

            if (!jsonData.IsArray)
            {
                Debug.Log("视点动画系统json不是数组! ");
                return;
            }

            Dictionary<string, ViewPointKeyButton> imgDict = new Dictionary<string, ViewPointKeyButton>();
            for (int i = 0; i < jsonData.Count; i++)
            {
                Debug.Log("Create ViewPoint " + i.ToString());
                Debug.Log("vpJsonData: " + jsonData[i].ToString());
                ViewPointKey vpKey = new ViewPointKey(jsonData[i]);
                vpAnim.keys.Add(vpKey);
                ViewPointKeyButton btn = CreateViewPointButton(vpKey, -1);
                // imgURL must be unique and non-null across keys, since Dictionary.Add throws on a
                // duplicate or null key.
                imgDict.Add(vpKey.imgURL, btn);
            }

            if (imgDict.Count > 0)
                StartCoroutine(LoadScreenshot(imgDict));
            if (itemsTrans.childCount > 0)
                itemsTrans.GetChild(0).GetComponent<ViewPointKeyButton>().OnApplyClick(false);
        }

        public void ParseNeedLoadImage()
        {
            // Rebuilds the buttons from the keys already in memory and then fetches their images,
            // with the same uniqueness rule on imgURL.
            itemsTrans.DetachChildren();
            Dictionary<string, ViewPointKeyButton> imgDict = new Dictionary<string, ViewPointKeyButton>();
            for (int i = 0; i < vpAnim.keys.Count; i++)
            {
                ViewPointKeyButton btn = CreateViewPointButton(vpAnim.keys[i], -1);
                imgDict.Add(vpAnim.keys[i].imgURL, btn);
            }

            if (imgDict.Count > 0)
                StartCoroutine(LoadScreenshot(imgDict));
            if (itemsTrans.childCount > 0)
                itemsTrans.GetChild(0).GetComponent<ViewPointKeyButton>().OnApplyClick(false);
        }

        /// <summary>
        /// Maps an action flag to its service url; an unknown flag returns an empty string.
        /// LoadJson embeds the scene id and vpAnim.dir, so vpAnim must already be set. DelImg and
        /// LoadImg return bases that callers append a file name to.
        /// </summary>
        string GetURL(string flag)
        {
            string url = string.Empty;

            switch (flag)
            {
                case "LoadJson":
                    url = string.Format("http://www.viewpoint-service.example/rest/web/application/string/get/{0}/{1}", UserInfo.sceneID, vpAnim.dir);
                    break;
                case "SaveJson":
                    url = "http://www.viewpoint-service.example/rest/web/application/string/add";
                    break;
                case "SaveImg":
                    url = "http://www.viewpoint-service.example/rest/web/image/save/snapshot";
                    break;
                case "DelImg":
                    url = "http://www.viewpoint-service.example/rest/web/image/delete/snapshot/";
                    break;
                case "LoadImg":
                    url = "http://www.viewpoint-service.example/";
                    break;
                default:
                    break;
            }

            return url;
        }
    }
}
