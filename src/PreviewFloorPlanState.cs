/*
 * Preview mode for one floor plan. It looks up the FloorPlan named by the string in
 * StateManager.Param, makes each of its placements a selector candidate, and snapshots; disabling
 * removes the candidates again.
 */
using UnityEngine;

namespace Dranonor {
    public class PreviewFloorPlanState : MonoBehaviour {

        private string floorId;
        private FloorPlan plan;

        public static PreviewFloorPlanState Instance {
            get;
            private set;
        }

        private void Awake() {
            Instance = this;
        }

        private void OnEnable() {
            object param = StateManager.Instance.Param;
            floorId = param as string;
            plan = ObjectManager.Instance.FindObject<FloorPlan>(floorId);

            Selector.Instance.ClearSelection();
            Selector.Instance.ClearCandidate();
            // Only objects in placementList become selectable while this state is active.
            for (int i = 0; i < plan.placementList.Count; i++) {
                Placement placement = plan.placementList[i];
                Selector.Instance.AddCandidate(placement.gameObject);
            }
            Selector.Instance.Snapshot();
        }

        private void OnDisable() {
            Selector.Instance.ClearCandidate();
        }
    }
}
