/*
 * Menu for a building in preview. Show caches the Building component of the shown object and
 * clears it on hide. OnBuildingEnter switches to "BuildingState" with the building's ID when
 * BuildingState.Enabled is set; otherwise it asks LevelController to move from outside to inside
 * that building.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

namespace Dranonor
{
    public class Preview_BuildMenu : BaseMenu
    {
        private Building building;

        protected override void Init()
        {
            base.Init();

            menuTag = "Preview_Build";
        }

        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);

            if (show)
            {
                building = obj.GetComponent<Building>();
                if (building == null)
                {
                    // A missing component is only logged, leaving building null.
                    Debug.Log("builing == null");
                }
            }
            else
            {
                building = null;
            }

            return show;
        }

        public void OnBuildingEnter()
        {
            if (BuildingState.Enabled)
            {
                StateManager.Instance.ChangeState("BuildingState", building.ID);
            }
            else
            {
                if (building != null)
                {
                    // enter building
                    LevelController.Instance.FromOutsideToInside(building);
                }
            }
        }
    }
}
