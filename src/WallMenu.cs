/*
 * Context menu for a wall. Show resolves the selected object to a Wall, redirecting trim sub-walls
 * to their parent wall, and records whether it is a prefab wall. Turning the parameter toggle on
 * fills the panel from the wall's current decorate parameters and takes a snapshot in oldParam.
 * Each field edit is applied to the wall at once through SetWallParam. Turning the toggle off
 * compares the snapshot with the wall's current parameters and pushes one undoable command if they
 * differ. Add splits the wall at its centre and Delete destroys it; both regenerate all rooms
 * within one command group, while Hide flips the wall's visibility.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class WallMenu : BaseMenu
    {
        public GameObject panelParam_cn;
        public GameObject panelParam_en;

        public GameObject panelParam;

        public Toggle toggleParam;
        public InputField txtWallT, txtWallH, txtMatW, txtMatH;
        bool prefabWall = true;

        Wall wall;

        WallDecorateParam oldParam;

        GameObject objMatW, objMatH, objWallT;
        protected override void Init()
        {
            base.Init();
            menuTag = "Wall";

            // Chooses the Chinese or English parameter panel; every later lookup uses the chosen
            // one.
            if (Language.language == "cn")
            {
                panelParam = panelParam_cn;
            }
            else
            {
                panelParam = panelParam_en;
            }

            // These lookups overwrite any inspector-assigned input fields. Note that the thickness
            // field is read from the "txt_wallW" child.
            txtWallT = panelParam.transform.FindChild("txt_wallW/input").GetComponent<InputField>();
            txtWallH = panelParam.transform.FindChild("txt_wallH/input").GetComponent<InputField>();
            txtMatW = panelParam.transform.FindChild("txt_matW/input").GetComponent<InputField>();
            txtMatH = panelParam.transform.FindChild("txt_matH/input").GetComponent<InputField>();
            // onValueChange fires on every keystroke, so walls rebuild while the user is still
            // typing.
            txtWallH.onValueChange.AddListener(OnWallHeightChange);
            txtWallT.onValueChange.AddListener(OnWallThickChange);
            txtMatH.onValueChange.AddListener(OnMaterialHeightChange);
            txtMatW.onValueChange.AddListener(OnMaterialWidthChange);

            objMatW = panelParam.transform.FindChild("txt_matW").gameObject;
            objMatH = panelParam.transform.FindChild("txt_matH").gameObject;
            objWallT = panelParam.transform.FindChild("txt_wallW").gameObject;
        }

        void Start()
        {
            panelParam.SetActive(false);
        }

        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);

            CloseParamPanel();

            if (show)
            {
                wall = obj.GetComponent<Wall>();
				if (wall == null)
				{
					Debug.Log("wall == null");
				}
                else if (wall.ClsID == ObjectFactory.CLSID_SUBPREFABWALL || wall.ClsID == ObjectFactory.CLSID_SUBSTRAIGHTMANUALWALL)   //内外饰线的菜单系统直接转移至wall
                {
                    wall = wall.ParentObject as Wall;
                }

                // A null wall fails the type test, so prefabWall becomes false.
                if (wall is PrefabWall)
                {
                    prefabWall = true;
                }
                else
                {
                    prefabWall = false;
                }
            }
            else
            {
                wall = null;
            }

            return show;
        }

        public override Vector3 GetWorldPos()
        {
            if (wall == null)
            {
                return base.GetWorldPos();
            }
            // The wall centre is the fallback. A mouse raycast hit against any collider at any
            // distance replaces it.
            Vector3 point = wall.GetCenter();

            //优先使用鼠标检测到的碰撞点
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitinfo;
            bool isRayCast = Physics.Raycast(ray, out hitinfo, float.PositiveInfinity);

            if (isRayCast)
            {
                point = hitinfo.point;
            }
            return point;
        }

        void CloseParamPanel()
        {
            if (panelParam.activeSelf)
            {
                toggleParam.isOn = false;
            }
        }


        void AcceptModify()
        {
            if (wall == null)
            {
                return;
            }
            if (prefabWall)
            {
                // Both branches compare against the oldParam snapshot taken in OnParam. The casts
                // assume the wall's type still matches the prefabWall flag set in Show.
                PrefabWallDecorateParam current = (wall as PrefabWall).GetDecorateParam() as PrefabWallDecorateParam;
                if (NeedUpdate(oldParam as PrefabWallDecorateParam, current))
                {
                    CommandManager.Instance.Push(new CmdChangeWallDecorate(wall, oldParam, current));
                }
            }
            else
            {
                StraightWallDecorateParam current = (wall as StraightManualWall).GetDecorateParam() as StraightWallDecorateParam;
                if (NeedUpdate(oldParam as StraightWallDecorateParam, current))
                {
                    CommandManager.Instance.Push(new CmdChangeWallDecorate(wall, oldParam, current));
                }
            }
        }

        /// <summary>
        /// Floats are compared exactly. Any difference in the listed fields counts as a change, and
        /// fields not listed here are ignored.
        /// </summary>
        bool NeedUpdate(PrefabWallDecorateParam w1, PrefabWallDecorateParam w2)
        {
            return !(w1.ShowStatus == w2.ShowStatus && w1.Height == w2.Height && w1.Thick == w2.Thick && w1.Type == w2.Type && w1.PrefabBundleID == w2.PrefabBundleID);
        }

        bool NeedUpdate(StraightWallDecorateParam w1, StraightWallDecorateParam w2)
        {
            // Straight walls also compare the shadow settings, both texture bundles and both UV
            // multipliers.
            return !(w1.ShowStatus == w2.ShowStatus && w1.Height == w2.Height && w1.Thick == w2.Thick && w1.Type == w2.Type
                && w1.UseShadow == w2.UseShadow && w1.EnableLeftShadow == w2.EnableLeftShadow && w1.EnableRightShadow == w2.EnableRightShadow
                && w1.ShadowThickFac == w2.ShadowThickFac && w1.RightTexBundleID == w2.RightTexBundleID
                 && w1.LeftTexBundleID == w2.LeftTexBundleID && w1.UVMultiple[0] == w2.UVMultiple[0] && w1.UVMultiple[1] == w2.UVMultiple[1]);
        }

        public void OnParam(Toggle toggle)
        {
            if (toggle.isOn)
            {
                panelParam.SetActive(true);
                if (prefabWall)
                {
                    objMatW.SetActive(false);
                    objMatH.SetActive(false);
                    objWallT.SetActive(false);
                    // Prefab walls expose only height, so the thickness and material fields are
                    // hidden.
                    oldParam = wall.GetDecorateParam();
                    txtWallH.text = oldParam.Height.ToString("F2");

                }
                else
                {
                    oldParam = wall.GetDecorateParam();
                    StraightWallDecorateParam sp = oldParam as StraightWallDecorateParam;
                    // Setting each text fires its change listener, which writes the rounded value
                    // back to the wall: a thickness of 0.2345 is shown as "0.23" and applied as
                    // 0.23.
                    txtWallT.text = sp.Thick.ToString("F2");
                    txtWallH.text = sp.Height.ToString("F2");
                    txtMatW.text = sp.UVMultiple[0].ToString("F2");
                    txtMatH.text = sp.UVMultiple[1].ToString("F2");
                    objMatW.SetActive(true);
                    objMatH.SetActive(true);
                    objWallT.SetActive(true);
                }

            }
            else
            {
                // Changes are committed before the panel is closed at the end of the frame.
                AcceptModify();
                StartCoroutine(ClosePanelOnEndFrame(panelParam));
            }
        }

        public void OnAdd()
        {
            CloseParamPanel();

            if (wall != null)
            {
                Vector3 pos = wall.GetCenter();
                // Begin and Commit group the split and the room regeneration into one "SplitWall"
                // unit.
                CommandManager.Instance.Begin("SplitWall");
                CmdSplitWall cmd = new CmdSplitWall(wall, pos);
                CommandManager.Instance.Execute(cmd);
                CommandManager.Instance.Execute(new CmdGenerateAllRooms(FloorPlan.current));
                CommandManager.Instance.Commit();

                // Selection moves to the corner created by the split.
                Selector.Instance.Reselect(cmd.GetNewWallCorner().gameObject);
            }
        }

        public void OnHide()
        {
            CloseParamPanel();

            if (wall != null)
            {
                WallDecorateParam param = wall.GetDecorateParam();
                // Flips the wall's current visibility and runs the change as a command.
                param.ShowStatus = !wall.IsShowStatus;
                CommandManager.Instance.Execute(new CmdChangeWallDecorate(wall, param));
            }
        }

        public void OnDelete()
        {
            CloseParamPanel();
            if (wall != null)
            {
                CommandManager.Instance.Begin("DelWall");
                CommandManager.Instance.Execute(new CmdDestroyWall(wall));
                CommandManager.Instance.Execute(new CmdGenerateAllRooms(FloorPlan.current));
                CommandManager.Instance.Commit();
            }
        }

        void OnWallThickChange(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            StraightWallDecorateParam param = (wall as StraightManualWall).GetDecorateParam() as StraightWallDecorateParam;
            // Text such as "-" or "." makes float.Parse throw. The cast to StraightManualWall
            // assumes the field is reachable only for straight walls, since it is hidden for
            // prefab walls.
            param.Thick = float.Parse(input);
            SetWallParam(param);
        }

        void OnWallHeightChange(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            float v;
            if (float.TryParse(input, out v))
            {
                WallDecorateParam param = wall.GetDecorateParam();
                // Skips the rebuild when the value is unchanged, as happens when OnParam fills in
                // the current height.
                if (param.Height != v)
                {
                    param.Height = v;
                    SetWallParam(param);
                }
            }
        }

        void OnMaterialWidthChange(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            StraightWallDecorateParam param = (wall as StraightManualWall).GetDecorateParam() as StraightWallDecorateParam;
            param.UVMultiple[0] = float.Parse(input);
            SetWallParam(param);
        }

        void OnMaterialHeightChange(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return;
            }
            StraightWallDecorateParam param = (wall as StraightManualWall).GetDecorateParam() as StraightWallDecorateParam;
            param.UVMultiple[1] = float.Parse(input);
            SetWallParam(param);
        }

        /// <summary>
        /// The door and window info is refreshed first, then the wall is rebuilt with the new
        /// parameters.
        /// </summary>
        void SetWallParam(WallDecorateParam param)
        {
            wall.SetWallDecorateParam(param);
            wall.BuildAboutDoorOrWinsInfo();
            wall.Build();
        }
    }
}
