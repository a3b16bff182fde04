/*
 * Draws the top menu bar: a full-width background, a logo button that asks the hosting page to go
 * to "homepage", and, for users whose stype is "udcb", an export button. Export runs
 * CmdExportToDCV through CommandManager and takes its JSON result. A coroutine then wraps that
 * result as {name, content}, posts it as the form field "param" to the host's string-save
 * endpoint, and on success hands the returned content to the page's download handler. If the
 * server reports failure, the coroutine shows the server's message instead. CurrentStage only
 * stores and returns an index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Dranonor
{
    /// <summary>
    /// 界面主菜单
    /// </summary>
    public class MainPanel : GUIPanel
    {
        /// <summary>
        /// Assigned in Awake; the single reference other code uses.
        /// </summary>
        public static MainPanel Instance { get; private set; }

        GUIStyle logoImgGUIStyle;
        GUIStyle mainBgStyle;

        //导出dcv按钮的样式
        GUIStyle exportDCBStyle;

        /// <summary>
        /// Backing field for CurrentStage; nothing else here reads it.
        /// </summary>
        int curButtonIdx = 0;

        void Awake()
        {
            Instance = this;
            
            //设置Panel显示范围
            panelHeight = 69;
            // Width is captured once; CalculateRect uses Screen.width directly, but the export
            // button is placed from panelWidth, so it keeps the start-up width.
            panelWidth = Screen.width;

            // 判断是否出现英文版
            string uiSuffix = string.Empty;
            if (Language.language.Equals("en"))
            {
                uiSuffix = "_en";
            }
            // 背景
            mainBgStyle = new GUIStyle();
            mainBgStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_BackFace_01");
            // logo
            logoImgGUIStyle = new GUIStyle();
            // "udcb" users get their own logo pair, which has no language suffix.
            if (UserInfo.stype == "udcb")
            {
                logoImgGUIStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Logo_dcb_01");
                logoImgGUIStyle.hover.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Logo_dcb_02");
            }
            else
            {
                logoImgGUIStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Logo_01" + uiSuffix);
                logoImgGUIStyle.hover.background = Resources.Load<Texture2D>("GUI/MainPanel/MainMenuTop_Logo_02" + uiSuffix);
            }
            // The pressed state reuses the normal texture, so clicking shows the unhovered look.
            logoImgGUIStyle.active.background = logoImgGUIStyle.normal.background;

            exportDCBStyle = new GUIStyle();
            exportDCBStyle.normal.background = Resources.Load<Texture2D>("GUI/MainPanel/Export" + uiSuffix);
            exportDCBStyle.hover.background = Resources.Load<Texture2D>("GUI/MainPanel/Export_Hover" + uiSuffix);
            exportDCBStyle.active.background = Resources.Load<Texture2D>("GUI/MainPanel/Export_Down" + uiSuffix);
        }

        [HideInInspector]
        public int CurrentStage  // 当前场景激活的button,菜单栏
        {
            get
            {
                return curButtonIdx;
            }
            set
            {
                curButtonIdx = value;
            }
        }

        public override void CalculateRect()
        {
            rcPanel = new Rect(0, 0, Screen.width, panelHeight);
        }
        public override void DrawGUI()
        {
            // Running horizontal offset for the left-side controls; only the logo uses it.
            int x = 0; //用来计算小按钮的水平位置
            //背景
            GUI.Box(new Rect(x, 0, Screen.width, panelHeight), string.Empty, mainBgStyle);

            //Logo
            x += 15;
            // 79×25 button placed at panelHeight/2 - 12 so it sits roughly centred in the bar.
            if (GUI.Button(new Rect(x, panelHeight / 2 - 12, 79, 25), string.Empty, logoImgGUIStyle))
            {
                Application.ExternalCall("uModel.externalInterface", "homepage");
            }

            if (UserInfo.stype == "udcb")
            {
                // 30×30 button 20 px in from the right edge; (panelHeight - 30) / 2 centres it
                // vertically.
                if (GUI.Button(new Rect(panelWidth - 30 - 20, (panelHeight - 30) / 2, 30, 30), string.Empty, exportDCBStyle))
                {
                    CmdExportToDCV exportCommand = new CmdExportToDCV();
                    // The command must execute before GetResult is read, since the result comes
                    // from running it.
                    CommandManager.Instance.Execute(exportCommand);
                    // 获取Json数据
                    string jsonContent = exportCommand.GetResult();
                    // Uploading in a coroutine lets the click handler return while the request is
                    // in flight.
                    StartCoroutine(UploadJsonData(jsonContent));
                }
            }
        }

        // 上传和下载udcb数据表数据
        IEnumerator UploadJsonData(string content)
        {
            yield return new WaitForEndOfFrame();
            // Builds {"name":"udcb.json","content":...}; content is written as a string, so the
            // exported JSON is embedded as an escaped string, not as a nested object.
            LitJson.JsonWriter writer = new LitJson.JsonWriter();
            writer.PrettyPrint = false;
            writer.WriteObjectStart();
            writer.WritePropertyName("name");
            writer.Write("udcb.json");
            writer.WritePropertyName("content");
            writer.Write(content);
            writer.WriteObjectEnd();
            WWWForm form = new WWWForm();
            form.AddField("param", writer.ToString());
            Dictionary<string, string> headers = form.headers;
            headers["Content-Type"] = "application/x-www-form-urlencoded; charset=UTF-8";
            // Passing form data makes this a POST to the host's save endpoint.
            WWW w = new WWW(BaseApp.Instance.hostUrl + "/rest/web/application/string/save", form.data, headers);

            yield return w;

            // On a network error the message is only printed; the user sees nothing.
            if (w.error != null)
            {
                print(w.error);
                yield break;
            }
            else
            {
                print("UDCB:_________" + w.text);
                // Expects a JSON object whose "state" says success and whose "content" carries
                // either the download payload or an error message.
                LitJson.JsonData json = LitJson.JsonMapper.ToObject(w.text);
                if (json.ContainsKey("state"))
                {
                    // Compares lowercased text, so both a boolean true and the string "True" count
                    // as success.
                    string retCode = json["state"].ToString().ToLower();
                    if (retCode == "true")
                    {
                        Application.ExternalCall("uModel.externalInterface", "download", json["content"].ToString());
                        InfoPushPanel.Instance.ShowInfo("导出DCV成功", 3.0f);
                        yield break;
                    }
                    else
                    {
                        InfoPushPanel.Instance.ShowInfo(json["content"].ToString(), 3.0f);
                        yield break;
                    }
                }
                else
                {
                    // A response without "state" ends the upload silently.
                    yield break;
                }
            }
        }
    }
}
