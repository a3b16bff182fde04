/*
 * Context menu for a Text3D label, with a language-chosen parameter panel for its text, font size
 * and height. Turning the parameter toggle on stores the label's GetParamInfo map and fills the
 * fields. Every field edit is written to the Text3D immediately. Turning the toggle off compares
 * the stored map with a fresh one and, if they differ, pushes a CmdChangeTextParam holding both
 * maps onto CommandManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dranonor
{
    public class TextMenu : BaseMenu
    {
        public GameObject panelParam_cn, panelParam_en;
        public GameObject panelParam;
        public Toggle toggleParam;

        private Text3D text3D;
        /// <summary>
        /// Parameter map captured when the panel opens; AcceptModify uses it as the state before
        /// editing.
        /// </summary>
        private Dictionary<string, object> mOldParamMap;

        public InputField txtDes;
        public InputField txtSize;
        public InputField txtAbove;

        protected override void Init()
        {
            base.Init();
            menuTag = "Text3D";

            if (Language.language == "cn")
            {
                panelParam = panelParam_cn;
            }
            else
            {
                panelParam = panelParam_en;
            }

            txtDes = panelParam.transform.Find("txt_descrip/input").GetComponent<InputField>();
            txtSize = panelParam.transform.Find("txt_size/input").GetComponent<InputField>();
            txtAbove = panelParam.transform.Find("txt_above/input").GetComponent<InputField>();
            txtDes.onValueChange.AddListener(OnChangeText);
            txtSize.onValueChange.AddListener(OnChangeSize);
            txtAbove.onValueChange.AddListener(OnChangeAbove);
        }

        void Start()
        {
            panelParam.SetActive(false);
        }

        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);

            // Closes the panel before the target changes.
            CloseParamPanel();

            if (show)
            {
                text3D = obj.GetComponent<Text3D>();
            }
            else
            {
                text3D = null;
            }
            return show;
        }

        private void CloseParamPanel()
        {
            if (panelParam.activeSelf)
            {
                toggleParam.isOn = false;
            }
        }

        private void AcceptModify()
        {
            if (text3D == null)
            {
                return;
            }
            // mOldParamMap is set in OnParam, so this needs the panel to have been opened for this
            // text.
            if (NeedUpdate(mOldParamMap, text3D.GetParamInfo()))
            {
                var newParam = new Dictionary<string, object>();
                newParam.Add(Text3D.FONTSIZE, text3D.GetFontSize());
                newParam.Add(Text3D.COLOR, text3D.GetColor());
                newParam.Add(Text3D.TEXT, text3D.Text);
                newParam.Add(Text3D.SUSPEND, text3D.Suspend);
                CommandManager.Instance.Push(new CmdChangeTextParam(text3D.ID, mOldParamMap, text3D.GetParamInfo()));
            }
        }

        /// <summary>
        /// The maps differ if their sizes differ, a key is missing, or a value fails the static
        /// object.Equals, which compares boxed numbers by value and treats two nulls as equal; for
        /// example, {size:12} against {size:14} returns true.
        /// </summary>
        private bool NeedUpdate(Dictionary<string, object> dic1, Dictionary<string, object> dic2)
        {
            if (dic1.Count != dic2.Count)
            {
                return true;
            }
            foreach (var kvp in dic1)
            {
                if (!dic2.ContainsKey(kvp.Key))
                {
                    return true;
                }
                if (!Equals(dic2[kvp.Key], kvp.Value))
                {
                    return true;
                }
            }
            return false;
        }

        public void OnParam(Toggle toggle)
        {
            if (toggle.isOn)
            {
                panelParam.SetActive(true);
                // The snapshot is taken before the fields are filled, because assigning text
                // raises onValueChange and writes back to the Text3D.
                mOldParamMap = text3D.GetParamInfo();
                txtDes.text = text3D.Text;
                txtSize.text = text3D.GetFontSize().ToString();

                txtAbove.text = text3D.Suspend.ToString("F2");
            }
            else
            {
                AcceptModify();
                StartCoroutine(ClosePanelOnEndFrame(panelParam));
            }
        }

        public void OnDelete()
        {
            // Closes the panel, then deletes the whole current selection rather than only this
            // text.
            CloseParamPanel();
            CommandManager.Instance.Execute(new CmdDestroySelection());
        }

        /// <summary>
        /// There is no empty-input guard, so clearing the field clears the text.
        /// </summary>
        private void OnChangeText(string input)
        {
            text3D.Text = input;
        }
        /// <summary>
        /// Non-integer input such as "12.5" fails int.TryParse and is ignored.
        /// </summary>
        private void OnChangeSize(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            int num;
            if (int.TryParse(input, out num))
            {
                text3D.SetFontSize(num);
            }
        }
        /// <summary>
        /// Parsed as a float; empty or unparsable input leaves Suspend unchanged.
        /// </summary>
        private void OnChangeAbove(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            float num;
            if (float.TryParse(input, out num))
            {
                text3D.Suspend = num;
            }
        }
    }

}
