/*
 * Hover preview with rectangle selection switched off while active. Each frame, unless the mouse
 * is over GUI, a ray from the cursor picks the nearest Placement and puts its description in the
 * tooltip; with nothing picked the tooltip is emptied.
 */
using UnityEngine;

namespace Dranonor
{
    public class PreviewState : MonoBehaviour {

        public Placement pickPlacement;

        public static PreviewState Instance {
            get;
            private set;
        }

        private void Awake() {
            Instance = this;
        }

        private void OnEnable() {
            Selector.Instance.EnableRectangle = false;
        }

        private void OnDisable() {
            Selector.Instance.EnableRectangle = true;
        }

        private void Update() {
            if (!GUIManager.Instance.isMouseOverAny()) {
                Pick();
            }
            // Over GUI Pick is skipped, so the last picked placement and its tooltip stay in
            // place.
            if (pickPlacement == null) {
                TooltipPanel.Instance.Description = string.Empty;
            }
        }

        private void Pick() {
            Vector3 pos = Input.mousePosition;
            pos.z = 0;
            Ray ray = Camera.main.ScreenPointToRay(pos);

            pickPlacement = null;
            RaycastHit hitInfo;

            if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity)) {
                // Walks up from the hit transform through its parents, so a hit on any child of a
                // tagged Placement still picks that placement.
                for (Transform t = hitInfo.transform; t != null; t = t.parent) {
                    if (t.CompareTag("Placement")) {
                        pickPlacement = t.gameObject.GetComponent<Placement>();
                        TooltipPanel.Instance.Description = pickPlacement.Description;
                        break;
                    }
                }
            }
        }
    }
}
