/*
 * Context menu for a Roof, with a parameter panel chosen by interface language. Show records the
 * roof's block size, offset, height, angle and show state. The panel's input fields then write
 * each parsed value straight into the roof as it is typed, rebuilding the room for size and height
 * changes. When the parameter toggle is turned off, AcceptModify compares the roof with the
 * recorded values and, if any differ, wraps a CmdFloorParam holding the old values in a
 * CommandManager Begin/Push/Commit group. Start and Show both use panelParam, which is set in
 * Init.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class RoofMenu : BaseMenu
    {
        /// <summary>
        /// Language variants; Init copies one of them into panelParam.
        /// </summary>
        public GameObject panelParam_cn, panelParam_en;
        public GameObject panelParam;
        public Toggle toggleParam;

        /// <summary>
        /// Reassigned in Init from children of panelParam, which replaces any value set in the
        /// inspector.
        /// </summary>
        public InputField txtTexW;
        public InputField txtTexH;
        public InputField txtOffX;
        public InputField txtOffY;
        public InputField txtAbove;
        public InputField txtRot;


        private Roof roof;

        /// <summary>
        /// Snapshot taken in Show and refreshed in OnParam; NeedUpdate compares against it, and it
        /// is passed to CmdFloorParam as the state before editing.
        /// </summary>
        private Vector2 oldGridSize;
        private Vector2 oldGridOffset;
        private float oldAboveHeight;
        private float oldRotAngle;
        private bool oldShow;

        protected override void Init()
        {
            base.Init();
            menuTag = "Roof";

            if (Language.language == "cn")
            {
                panelParam = panelParam_cn;
            }
            else
            {
                panelParam = panelParam_en;
            }

            // Each field is looked up by path under the chosen panel, so both language panels need
            // these child paths.
            txtTexW = panelParam.transform.Find("txt_texW/input").GetComponent<InputField>();
            txtTexH = panelParam.transform.Find("txt_texH/input").GetComponent<InputField>();
            txtOffX = panelParam.transform.Find("txt_offX/input").GetComponent<InputField>();
            txtOffY = panelParam.transform.Find("txt_offY/input").GetComponent<InputField>();
            txtAbove = panelParam.transform.Find("txt_above/input").GetComponent<InputField>();
            txtRot = panelParam.transform.Find("txt_rot/input").GetComponent<InputField>();
            txtTexH.onValueChange.AddListener(OnChangeTextureHeight);
            txtTexW.onValueChange.AddListener(OnChangeTextureWidth);
            txtOffX.onValueChange.AddListener(OnChangeOffsetX);
            txtOffY.onValueChange.AddListener(OnChangeOffsetY);
            txtAbove.onValueChange.AddListener(OnChangeAbove);
            txtRot.onValueChange.AddListener(OnChangeRotation);
        }

        void Start()
        {
            panelParam.SetActive(false);
        }

        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);

            // The panel is closed before the target changes, so its fields never show another
            // roof's values.
            CloseParamPanel();

            if (show)
            {
                roof = obj.GetComponent<Roof>();
                if (roof == null) Debug.Log("roof == null");
                // Captures the values CmdFloorParam receives as its old state; while the panel is
                // open, edits change the roof directly.
                oldGridSize = roof.BlockSize;
                oldGridOffset = roof.BlockOffset;
                oldAboveHeight = roof.Height;
                oldRotAngle = roof.BlockAngle;
                oldShow = roof.StateShow;
            }
            else
            {
                roof = null;
            }
            return show;
        }

        public override Vector3 GetWorldPos()
        {
            // Without a roof, falls back to the base position.
            if (roof == null) return base.GetWorldPos();

            // Projects the mouse onto a horizontal plane at the roof's height above the room
            // center; for example, center y 0 and Height 3 give a plane at y 3. If the ray is
            // parallel to the plane or points away from it, Raycast returns false and the raised
            // center is returned.
            Vector3 center = roof.GetRoom().Center;
            center.y += roof.Height;
            Plane hitPlane = new Plane(Vector3.up, center);
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            float dis;
            Vector3 pos = center;
            if (hitPlane.Raycast(ray, out dis))
            {
                pos = ray.GetPoint(dis);
            }
            return pos;
        }


        private void CloseParamPanel()
        {
            // Turns the toggle off instead of deactivating the panel itself; does nothing if the
            // panel is already hidden.
            if (panelParam.activeSelf)
            {
                toggleParam.isOn = false;
            }
        }

        private void AcceptModify()
        {
            if (roof == null)
            {
                return;
            }
            // Nothing is recorded when every compared value matches the snapshot.
            if (NeedUpdate())
            {
                CommandManager.Instance.Begin("floorParam");
                CommandManager.Instance.Push(new CmdFloorParam(roof, oldGridSize, oldGridOffset, oldAboveHeight, oldRotAngle, oldShow));
                CommandManager.Instance.Commit();
            }
        }

        /// <summary>
        /// True when size, offset, height or angle differs exactly from the snapshot; StateShow is
        /// not compared, so a visibility change alone records nothing.
        /// </summary>
        private bool NeedUpdate()
        {
            return !(oldGridSize == roof.BlockSize
            && oldGridOffset == roof.BlockOffset
            && oldAboveHeight == roof.Height
            && oldRotAngle == roof.BlockAngle);
        }

        /// <summary>
        /// Turning the toggle on refreshes each snapshot value before writing its field; assigning
        /// text raises onValueChange, so the handlers below run once with the two-decimal text.
        /// Turning it off records the edits and hides the panel through ClosePanelOnEndFrame.
        /// </summary>
        public void OnParam(Toggle toggle)
        {
            if (toggle.isOn)
            {
                panelParam.SetActive(true);
                //纹理大小
                oldGridSize = roof.BlockSize;
                txtTexW.text = oldGridSize.x.ToString("F2");
                txtTexH.text = oldGridSize.y.ToString("F2");
                //纹理偏移
                oldGridOffset = roof.BlockOffset;
                txtOffX.text = oldGridOffset.x.ToString("F2");
                txtOffY.text = oldGridOffset.y.ToString("F2");
                //离地高度
                oldAboveHeight = roof.Height;
                txtAbove.text = oldAboveHeight.ToString("F2");
                //纹理顺时针旋转角度
                oldRotAngle = roof.BlockAngle;
                txtRot.text = oldRotAngle.ToString("F2");
            }
            else
            {
                AcceptModify();
                StartCoroutine(ClosePanelOnEndFrame(panelParam));
            }
        }

        public void OnHide()
        {
            CloseParamPanel();
            // Flips visibility directly, without going through CommandManager.
            roof.StateShow = !roof.StateShow;
        }

        /// <summary>
        /// Empty or unparsable input, such as a lone "-" while typing, is ignored, so the roof
        /// keeps its last valid value; width changes rebuild the room.
        /// </summary>
        private void OnChangeTextureWidth(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            float num;
            if (float.TryParse(input, out num))
            {
                Vector2 texSiz = roof.BlockSize;
                texSiz.x = num;
                roof.BlockSize = texSiz;
                roof.GetRoom().Build();
            }
        }
        private void OnChangeTextureHeight(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            float num;
            if (float.TryParse(input, out num))
            {
                Vector2 texSiz = roof.BlockSize;
                texSiz.y = num;
                roof.BlockSize = texSiz;
                roof.GetRoom().Build();
            }
        }
        /// <summary>
        /// Unlike size and height, offset and rotation changes don't call Build on the room.
        /// </summary>
        private void OnChangeOffsetX(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            float num;
            if (float.TryParse(input, out num))
            {
                Vector2 texSiz = roof.BlockOffset;
                texSiz.x = num;
                roof.BlockOffset = texSiz;
            }
        }
        private void OnChangeOffsetY(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            float num;
            if (float.TryParse(input, out num))
            {
                Vector2 texSiz = roof.BlockOffset;
                texSiz.y = num;
                roof.BlockOffset = texSiz;
            }
        }
        /// <summary>
        /// Sets roof.Height and rebuilds the room; this also moves the plane that GetWorldPos
        /// projects onto.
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
                roof.Height = num;
                roof.GetRoom().Build();
            }
        }
        private void OnChangeRotation(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            float num;
            if (float.TryParse(input, out num))
            {
                roof.BlockAngle = num;
            }
        }
    }
}
