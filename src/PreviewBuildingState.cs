/*
 * Preview mode for one building. On enable it looks up the Building whose id arrives as
 * StateManager.Param, replaces the selector's candidates with every child under planRoot, and
 * snapshots the selector; disabling clears the candidates again.
 */
using UnityEngine;

namespace Dranonor {
    public class PreviewBuildingState : MonoBehaviour {

        private string buildingId;
        private Building building;

        public static PreviewBuildingState Instance {
            get;
            private set;
        }

        private void Awake() {
            Instance = this;
        }

        private void OnEnable() {
            object param = StateManager.Instance.Param;
            // The param has to be a string id; any other type gives a null id.
            buildingId = param as string;
            building = ObjectManager.Instance.FindObject<Building>(buildingId);

            Selector.Instance.ClearSelection();
            Selector.Instance.ClearCandidate();
            for (int i = 0; i < building.planRoot.childCount; i++) {
                Transform floor = building.planRoot.GetChild(i);
                Selector.Instance.AddCandidate(floor.gameObject);
            }
            Selector.Instance.Snapshot();
        }

        private void OnDisable() {
            Selector.Instance.ClearCandidate();
        }

        private void Update() {
            bool _isMouseOver = GUIManager.Instance.isMouseOverAny();
        }
    }
}
