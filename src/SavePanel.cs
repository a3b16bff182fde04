/*
 * Draws a modal save dialog centred over a panel rectangle that covers the whole screen. It shows
 * a screenshot preview taken from WebWork, plus scene name and description fields bound directly
 * to UserInfo, and Save and Save As buttons that hand those values to WebWork. The close, cancel,
 * save and save-as paths all disable the component and call WebWork.Instance.ShowUI. Awake loads
 * the textures, adding "_en" to the localized ones. Field highlight flags are worked out on
 * Repaint and pick backgrounds on later passes.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Dranonor
{
    public class SavePanel:GUIPanel
    {

        public GUISkin guiSkin;
        public int dialogWidth = 411;
        public int dialogHeight = 478;

        protected Rect dialogRect;
        protected GUIStyle dialogStyle;
        protected GUIStyle textFieldStyle;

        protected GUIStyle btnSaveStyle;
        protected GUIStyle btnSaveAsStyle;
        protected GUIStyle btnCancelStyle;
        protected GUIStyle btnCancel2Style;

        protected GUIStyle inputStyle;
        protected GUIStyle inputNullStyle;
        protected GUIStyle nullSaveAsStyle;

        /// <summary>
        /// Fixed slots: 0/1 are the name-field backgrounds for empty and active, 3/4 the
        /// description backgrounds, 5 the preview frame and 6 the preview cover.
        /// </summary>
        protected Texture2D[] inputTextures;
        /// <summary>
        /// A, B and C track the name, tags and description fields; true selects the active
        /// background.
        /// </summary>
        private bool inputANotNull = false;
        private bool inputBNotNull = false;
        private bool inputCNotNull = false;

        // Use this for initialization
        void Start()
        {
            // The dialog starts hidden until the component is enabled again.
            this.enabled = false;

        }

        public static SavePanel Instance { get; private set; }

        void Awake()
        {
            Instance = this;
            // Copied once here, so changing dialogWidth or dialogHeight after Awake does not
            // resize the dialog.
            panelWidth = dialogWidth;
            panelHeight = dialogHeight;

            string lang = string.Empty;

            // Only textures that carry text get the "_en" suffix; close icons and plain
            // backgrounds are shared.
            if (Language.language.Equals("en"))
            {
                lang = "_en";
            }

            dialogStyle = new GUIStyle();
            dialogStyle.normal.background = Resources.Load<Texture2D>("GUI/SavePanel/SaveScenseBackGround" + lang);

            btnSaveStyle = new GUIStyle();
            btnSaveStyle.normal.background = Resources.Load<Texture2D>("GUI/SavePanel/SaveScenseButton_01" + lang);
            btnSaveStyle.hover.background = Resources.Load<Texture2D>("GUI/SavePanel/SaveScenseButton_01_On" + lang);
            btnSaveStyle.active.background = btnSaveStyle.hover.background;

            btnSaveAsStyle = new GUIStyle();
            btnSaveAsStyle.normal.background = Resources.Load<Texture2D>("GUI/SavePanel/SaveScenseButton_02" + lang);
            btnSaveAsStyle.hover.background = Resources.Load<Texture2D>("GUI/SavePanel/SaveScenseButton_02_On" + lang);
            btnSaveAsStyle.active.background = btnSaveAsStyle.hover.background;

            nullSaveAsStyle = new GUIStyle();
            nullSaveAsStyle.normal.background = Resources.Load<Texture2D>("GUI/SavePanel/SaveScenseButton_02_None" + lang);

            btnCancelStyle = new GUIStyle();
            btnCancelStyle.normal.background = Resources.Load<Texture2D>("GUI/SavePanel/Close");
            btnCancelStyle.hover.background = Resources.Load<Texture2D>("GUI/SavePanel/Close_Hover");
            btnCancelStyle.active.background = Resources.Load<Texture2D>("GUI/SavePanel/Close_Down");


            btnCancel2Style = new GUIStyle();
            btnCancel2Style.normal.background = Resources.Load<Texture2D>("GUI/SavePanel/Background02" + lang);
            btnCancel2Style.hover.background = Resources.Load<Texture2D>("GUI/SavePanel/Background03" + lang);
            btnCancel2Style.active.background = btnCancel2Style.hover.background;

            inputNullStyle = new GUIStyle();
            inputNullStyle.fontSize = 16;
            inputNullStyle.normal.textColor = Color.black;
            inputNullStyle.clipping = TextClipping.Clip;


            inputStyle = new GUIStyle();
            inputTextures = new Texture2D[7];
            int index = 0;
            inputTextures[index] = Resources.Load<Texture2D>("GUI/SavePanel/SaveScenseInputA_01" + lang);
            index++;
            inputTextures[index] = Resources.Load<Texture2D>("GUI/SavePanel/SaveScenseInputA_02");
            index++;
            inputTextures[index] = Resources.Load<Texture2D>("GUI/SavePanel/SaveScenseInputA_04" + lang);
            index++;
            inputTextures[index] = Resources.Load<Texture2D>("GUI/SavePanel/SaveScensePleseInput_01" + lang);
            index++;
            inputTextures[index] = Resources.Load<Texture2D>("GUI/SavePanel/SaveScensePleseInput_02");
            index++;
            inputTextures[index] = Resources.Load<Texture2D>("GUI/SavePanel/BackGround");
            index++;
            inputTextures[index] = Resources.Load<Texture2D>("GUI/SavePanel/TheCover" + lang);


        }

        public override void CalculateRect()
        {
            // E.g. on 1920x1080 the 411x478 dialog lands at (755, 301) with integer halves;
            // rcPanel covers the full screen.
            dialogRect = new Rect((Screen.width / 2) - (panelWidth / 2), (Screen.height / 2) - (panelHeight / 2), panelWidth, panelHeight);
            rcPanel = new Rect(0, 0, Screen.width, Screen.height);
        }

        public override void DrawGUI()
        {

            // The skin's cursor colour is saved here and set back at the end of the pass.
            Color cursorColor = GUI.skin.settings.cursorColor;

            //设置光标的颜色
            GUI.skin.settings.cursorColor = Color.black;
            int x = 0;

            // With x at 0 this is dialogRect shifted 5 px right.
            Rect rect = new Rect(dialogRect.x - x + 5, dialogRect.y - x, dialogRect.width + x, dialogRect.height + x);
            GUI.Box(rect, string.Empty, dialogStyle);

            rect = new Rect(dialogRect.x + (dialogRect.width / 2) + 40, dialogRect.y + 10, 16, 16);

            // Puts the close button 180 px right of the dialog centre and 10 px down.
            rect.x += 140;
            if (GUI.Button(rect, string.Empty, btnCancelStyle))
            {
                this.enabled = false;
                WebWork.Instance.ShowUI();
            }

            int offsetX = 46;
            int offsetY = 75;


            // One style is reused by reassigning its background before each Box. This draws a
            // 328x170 frame, the screenshot inset by 4 px, and then the cover over it.
            inputStyle.normal.background = inputTextures[5];
            rect = new Rect(dialogRect.x + offsetX, dialogRect.y + offsetY, 328, 170);
            GUI.Box(rect, string.Empty, inputStyle);
            inputStyle.normal.background = WebWork.Instance.printScreenSaveTexture;
            rect = new Rect(dialogRect.x + offsetX + 4, dialogRect.y + offsetY + 4, 320, 162);
            GUI.Box(rect, string.Empty, inputStyle);

            inputStyle.normal.background = inputTextures[6];
            rect = new Rect(dialogRect.x + offsetX + 4, dialogRect.y + offsetY + 4, inputTextures[6].width, inputTextures[6].height);
            GUI.Box(rect, string.Empty, inputStyle);
            // A 320x32 strip across the bottom of the preview also closes the dialog.
            rect = new Rect(dialogRect.x + offsetX + 4, dialogRect.y + offsetY + 135, 320, 32);
            if (GUI.Button(rect, string.Empty, btnCancel2Style))
            {
                this.enabled = false;
                WebWork.Instance.ShowUI();
            }


            // Rows run down the dialog: preview at 75, name at 265, description at 305, buttons at
            // 400.
            offsetY += 190;

            inputStyle.normal.background = inputANotNull ? inputTextures[1] : inputTextures[0];
            rect = new Rect(dialogRect.x + offsetX, dialogRect.y + offsetY, 329, 28);
            GUI.Box(rect, string.Empty, inputStyle);

            rect = new Rect(dialogRect.x + offsetX + 8, dialogRect.y + offsetY + 5, 290, 26);
            GUI.SetNextControlName("sceneNameInput");
            // The text field writes straight back to UserInfo.sceneName every pass; the control
            // name lets the Repaint check see its focus.
            UserInfo.sceneName = GUI.TextField(rect, UserInfo.sceneName, inputNullStyle);

            rect = new Rect(dialogRect.x + offsetX + 290 + 18, dialogRect.y + offsetY + 7, 13, 13);

            // A 13x13 button to the right of the field clears the name.
            if (GUI.Button(rect, string.Empty, inputNullStyle))
            {
                UserInfo.sceneName = string.Empty;
            }


            inputStyle.normal.background = inputCNotNull ? inputTextures[4] : inputTextures[3];

            offsetY += 40;
            // Both description states use the size of inputTextures[4].
            rect = new Rect(dialogRect.x + offsetX, dialogRect.y + offsetY, inputTextures[4].width, inputTextures[4].height);
            GUI.Box(rect, string.Empty, inputStyle);

            rect = new Rect(dialogRect.x + offsetX + 8, dialogRect.y + offsetY + 5, inputTextures[4].width - 30, inputTextures[4].height - 4);
            GUI.SetNextControlName("sceneDescInput");
            UserInfo.sceneDesc = GUI.TextArea(rect, UserInfo.sceneDesc, inputNullStyle);

            offsetY += 95;
            rect = new Rect(dialogRect.x + 46, dialogRect.y + offsetY, 158, 39);

            // An empty name shows a 3 s message and returns with the dialog still open. Otherwise
            // a new scene goes to saveModel and an existing one to uploadModel.
            if (GUI.Button(rect, string.Empty, btnSaveStyle))
            {
                if (string.IsNullOrEmpty(UserInfo.sceneName))
                {
                    InfoPushPanel.Instance.ShowInfo(Language.@get("场景名不能为空"), 3f);
                    return;
                }

                if (UserInfo.newScene)
                {
                    WebWork.Instance.saveModel(UserInfo.sceneID, UserInfo.sceneName, UserInfo.sceneTags, UserInfo.sceneDesc);
                }
                else
                {
                    WebWork.Instance.uploadModel(UserInfo.sceneID, UserInfo.sceneName, UserInfo.sceneTags, UserInfo.sceneDesc);

                }
                WebWork.Instance.ShowUI();
                this.enabled = false;
                return;
            }

            // Save As exists only for an existing scene and saves through saveModel; for a new
            // scene a non-clickable placeholder image is drawn in the same spot.
            if (!UserInfo.newScene)
            {

                rect.x += 170;

                if (GUI.Button(rect, string.Empty, btnSaveAsStyle))
                {
                    WebWork.Instance.saveModel(UserInfo.sceneID, UserInfo.sceneName, UserInfo.sceneTags, UserInfo.sceneDesc);
                    WebWork.Instance.ShowUI();
                    this.enabled = false;
                    return;
                }

            }
            else
            {
                rect.x += 170;
                GUI.Box(rect, string.Empty, nullSaveAsStyle);
            }

            // Each flag is true while its field has focus or holds text, so a field that is
            // cleared while focused keeps its active background until focus leaves.
            if (Event.current.type == UnityEngine.EventType.Repaint)
            {
                // 检测A
                if (GUI.GetNameOfFocusedControl().Equals("sceneNameInput"))
                {
                    inputANotNull = true;
                }
                else
                {
                    if (!string.IsNullOrEmpty(UserInfo.sceneName))
                    {
                        inputANotNull = true;
                    }
                    else
                    {
                        inputANotNull = false;
                    }
                }
                //检测B
                if (GUI.GetNameOfFocusedControl().Equals("sceneTagsInput"))
                {
                    inputBNotNull = true;
                }
                else
                {
                    if (!string.IsNullOrEmpty(UserInfo.sceneTags))
                    {
                        inputBNotNull = true;
                    }
                    else
                    {
                        inputBNotNull = false;
                    }
                }
                //检测C
                if (GUI.GetNameOfFocusedControl().Equals("sceneDescInput"))
                {
                    inputCNotNull = true;
                }
                else
                {
                    if (!string.IsNullOrEmpty(UserInfo.sceneDesc))
                    {
                        inputCNotNull = true;
                    }
                    else
                    {
                        inputCNotNull = false;
                    }
                }

            }

            GUI.skin.settings.cursorColor = cursorColor;

        }

    }
}
