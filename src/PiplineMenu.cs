/*
 * Route menu for pipelines. It picks the Chinese or English parameter panel at Init. Opening the
 * toggle shows the current section radius and captures the decoration parameters. Each edited
 * radius rebuilds the loft at once, and closing the toggle pushes one undo command from the
 * captured parameters to the current ones.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    /// <summary>
    /// 轨迹挤出菜单类
    /// </summary>
    public class PiplineMenu : RouteMenu
    {
        /// <summary>
        /// 参数编辑面板 中文
        /// </summary>
        public GameObject panelParam_cn;

        /// <summary>
        /// 参数编辑面板 英文
        /// </summary>
        public GameObject panelParam_en;

        /// <summary>
        /// 参数编辑面板
        /// </summary>
        protected GameObject panelParam;

        /// <summary>
        /// 挤出体装饰参数临时变量，OK时使用
        /// </summary>
        private LoftDecorateParam oldDecerateParam;

        /// <summary>
        /// 参数面板开关
        /// </summary>
        public Toggle toggleParam;

        /// <summary>
        /// 参数面板UI
        /// </summary>
        protected InputField txtR;

        private float oldR;

        protected override void Init()
        {
            base.Init();
            if (Language.language == "cn")
            {
                panelParam = panelParam_cn;
            }
            else
            {
                panelParam = panelParam_en;
            }

            // The end-edit listener is attached once to whichever language panel was chosen.
            txtR = panelParam.transform.FindChild("txt_R/input").GetComponent<InputField>();
            txtR.onEndEdit.AddListener(OnRadiusChange);
        }

        public override bool CheckType(BaseObject bo)
        {
            // The object must be a pipeline whose tag equals menuTag or "LoftPoint". Selecting one
            // of a pipeline's points therefore opens this same menu.
            return (bo.ClsID == ObjectFactory.CLSID_PIPELINE && (menuTag == bo.TagString || bo.TagString == "LoftPoint"));
        }

        public override bool Show(bool show, GameObject obj)
        {
            // The parameter toggle is switched off before the base menu shows or hides.
            CloseParamPanel();
            return base.Show(show, obj);
        }

        private void Start()
        {
            panelParam.SetActive(false);
        }

        protected void CloseParamPanel()
        {
            if (panelParam.activeSelf)
            {
                toggleParam.isOn = false;
            }
        }

        protected virtual void AcceptModify()
        {
            // Push records a change that is already applied, using parameters captured when the
            // panel opened. Closing without any edit still records a command.
            CommandManager.Instance.Push(new CmdChangeLoftDeceroteParam(loft.ID, oldDecerateParam, loft.GetDecorateParam()));
        }

        public void OnParam(Toggle toggle)
        {
            if (toggle.isOn)
            {
                panelParam.SetActive(true);

                // loft is cast to PipeLine. The snapshot taken here is the "before" state for
                // AcceptModify.
                PipeLine pipe = loft as PipeLine;
                this.txtR.text = pipe.SectionRadius.ToString();
                oldDecerateParam = pipe.GetDecorateParam();
            }
            else
            {
                AcceptModify();
                StartCoroutine(ClosePanelOnEndFrame(panelParam));
            }
        }

        private void OnRadiusChange(string input) 
        {
            float radius;
            // Text that does not parse as a float is ignored. Each valid entry rebuilds the loft
            // immediately, and the undo step is added only when the panel closes.
            if (!float.TryParse(input, out radius)) return;
            loft.SetSectionRadius(radius);
            loft.Build();
        }
    }

}
