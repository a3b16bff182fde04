/*
 * MonoBehaviour singleton that receives string calls from the hosting web page. These calls load
 * the view or edit scene from JSON, and pass scene parameters, login results, base-map URLs,
 * command JSON and notifications on to other managers. When edit JSON is empty, it shows the
 * welcome panel and fetches an auto-saved scene from a cache page next to the player's URL.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;
using System.Collections.Generic;
using Dranonor;


namespace Dranonor
{
    public class WebCall : MonoBehaviour
    {
        private string cacheData = string.Empty;

        public string CacheJson
        {
            get { return cacheData;}
            set { cacheData = value; }
        }

        public static WebCall Instance
        {
            get;
            private set;
        }

        private void Awake()
        {
            // Whichever instance wakes last becomes Instance.
            Instance = this;
        }
        void Start()
        {

        }

        public void PreviewScene(string json)
        {
            // The JSON is stored in static SceneData so it survives the level load and can be read
            // by the new scene.
            SceneData.jsonString = json;
            Application.LoadLevel("ViewScene");
        }

        public void EditScene(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                SetupWelcomePanel();
                StartCoroutine(GetAutoSaveCache());
            }
            else
            {
                SceneData.jsonString = json;
                Application.LoadLevel("EditScene");
            }

        }

        void SetupWelcomePanel()
        {
            string lanStr = string.Empty;
            // Only "en" gets the "_en" prefab variant; every other language uses the default
            // prefab.
            if (Language.language.Equals("en"))
            {
                lanStr = "_en";
            }
            GameObject panelObj = Resources.Load<GameObject>("uGUI/Prefabs/WelcomePanel" + lanStr);
            GameObject obj = GameObject.Instantiate(panelObj) as GameObject;
            obj.name = "WelcomePanel";
            GameObject gui = GameObject.Find("uGUI");
            obj.transform.SetParent(gui.transform);
        }

        public void SetSceneParam(string json)
        {
            UserInfo.SetParam(json);
        }

        public void LoginCallback(string state)
        {
            WebWork.Instance.LoginCallback();
        }

        public void SetBaseMap(string url)
        {
            Debug.Log("SetBaseMap:" + url);
            BaseMapPanel.Instance.LoadBaseMap(url);
        }

        public void SetCommand(string json)
        {
            CommandManager.Instance.RunJson(json);
        }

        IEnumerator GetAutoSaveCache()
        {
            int urlSplit = Application.absoluteURL.LastIndexOf("/");
            string hostUrl = Application.absoluteURL.Remove(urlSplit);

            WWW w = new WWW(hostUrl + "/cache.jsp?action=get");
            yield return w;

            if (string.IsNullOrEmpty(w.error) )
            {
                JsonData jsonData = JsonMapper.ToObject(w.text);
                // The response must be a JSON object with a "content" field.
                CacheJson = jsonData["content"].ToString();

                if ( !string.IsNullOrEmpty(CacheJson) )
                {
                    // A non-empty cache shows three welcome buttons; otherwise the button count is
                    // left unchanged.
                    WelcomePanel.Instance.ShowButtonCount(3);
                }
            }
            else
            {
                Debug.Log("cacheError__get__:" + w.error);
            }
        }

        /// <summary>
        /// 消息通知
        /// </summary>
        /// <param name="msg"></param>
        public void NotifyMessage(string msg)
        {
            Debug.Log("NotifyMessage:" + msg);
            switch (msg)
            {
                case "CustomTexture":
                    // The notification is acted on only in editing mode, where the app is an
                    // EditApp.
                    if (BaseApp.Instance.IsEditing)
                    {
                        EditApp app = BaseApp.Instance as EditApp;
                        app.GetCustomServer();
                    }
                    break;

                default: break;
            }
        }
    }
}
