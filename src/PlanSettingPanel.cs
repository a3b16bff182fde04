/*
 * Edits one floor's height through an input field. SetFloorPlan loads a floor into the field and
 * shows the panel, VlaueChange clamps what is typed, and SetValue applies the value and hides the
 * panel. When the toggle is on, SetValue also resizes every wall and rebuilds each room's ceiling
 * and roof. Afterwards it recalculates all plan offsets if the edited floor is not the top plan.
 * The static Instance is assigned in Awake, so callers must not use it before this panel has
 * woken.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dranonor
{
    public class PlanSettingPanel : MonoBehaviour
    {
        FloorPlan current;
        public InputField FloorHeight;
        public Toggle IsAllToggle;

        /// <summary>
        /// Holds the most recently woken panel, so only one panel of this type is expected in the
        /// scene.
        /// </summary>
        public static PlanSettingPanel Instance { get; private set; }

        void Awake()
        {
            Instance = this;
        }


        // Use this for initialization
        void Start()
        {
            // The panel starts hidden and is shown again only through SetFloorPlan.
            Close();
        }
        public void SetFloorPlan(FloorPlan floor)
        {
            current = floor;
            FloorHeight.text = current.Height.ToString();
            gameObject.SetActive(true);
            // The bulk-rescale toggle is turned off each time a floor is loaded, so rescaling
            // every wall must be chosen again for each edit.
            IsAllToggle.isOn = false;
        }

        public void SetValue()
        {
            float height;
            // Text that does not parse puts back the floor's current height and returns, which
            // leaves the floor unchanged and the panel open.
            if (!float.TryParse(FloorHeight.text, out height))
            {
                FloorHeight.text = current.Height.ToString();
                return;
            }
            current.Height = height;
            Brush.MANUALWALL_HEIGHT = current.Height;
            if (IsAllToggle.isOn)
            {
                // For example, a floor height of 6 with a Wall.DefaultHeight of 3 gives a ratio of
                // 2. Prefab walls scale their OriginalHeight by this ratio, and all other walls
                // simply take the floor height.
                float ratio = current.Height / Wall.DefaultHeight;
                Brush.PREFABWALL_HEIGHTRATIO = ratio;
                for (int i = 0; i < current.wallList.Count; i++)
                {
                    Wall w = current.wallList[i];

                    if (w.Cls.CompareTo("PrefabWall") == 0)
                    {
                        PrefabWall w_prefab = w as PrefabWall;
                        w_prefab.Height = w_prefab.OriginalHeight * ratio;
                    }
                    else
                    {
                        w.Height = current.Height;
                    }
                    w.Build();
                    w.BuildAboutDoorOrWinsInfo();
                }
                for (int i = 0; i < current.roomList.Count; i++)
                {
                    Room r = current.roomList[i];
                    // Ceiling and roof are set 0.01 below the floor height; each is built only
                    // after its Height is assigned.
                    r.GetCeiling().Height = current.Height - 0.01f;
                    r.GetRoof().Height = current.Height - 0.01f;
                    r.GetCeiling().Build();
                    r.GetRoof().Build();
                }
            }
            FloorPlan topPlan = Building.current.GetTopPlan();
            // Offsets are recalculated only when the edited floor is not the top plan.
            if (topPlan != current)
            {
                Building.current.RecalculateAllPlansOffset();
            }
            Close();
        }

        public void VlaueChange()
        {
            float result;
            if (float.TryParse(FloorHeight.text, out result))
            {
                // Clamps the typed text to the range 0.1 to 100: "0.05" becomes "0.1" and "250"
                // becomes "100". Text that does not parse is left as it is, and SetValue handles
                // it later.
                if (result < 0.1)
                {
                    FloorHeight.text = "0.1";
                }
                else if (result > 100)
                {
                    FloorHeight.text = "100";
                }
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
