// The selection of the scene (a scene object on "Singleton"): selected objects and pick candidates, click and rectangle picking.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
    public class Selector : MonoBehaviour
    {
        public static Selector Instance { get; private set; }

        /// <summary>
        /// Raised by Changed after each effective change, including each frame of a rectangle drag
        /// that alters the set.
        /// </summary>
        public event Action OnChangeSelection;
        /// <summary>
        /// Raised by Changed when no rectangle is being dragged, and by Update once when a
        /// rectangle drag ends, whether or not that drag changed anything.
        /// </summary>
        public event Action OnSelectedComplete;

        /// <summary>
        /// Destroyed entries are dropped at the start of each Update; Add appends, so the order is
        /// the order of adding.
        /// </summary>
        public List<GameObject> SelectedList = new List<GameObject>();
        public List<GameObject> SnapSelection = new List<GameObject>();

        /// <summary>
        /// True while a rectangle drag runs; OnGUI draws it, and Changed holds OnSelectedComplete
        /// back until the release.
        /// </summary>
        public bool drawRectangle = false;
        public bool EnableRectangle = true;
        /// <summary>
        /// While set, Update still prunes destroyed objects but ignores the mouse and drops any
        /// press or rectangle in progress.
        /// </summary>
        public bool Pause = false;
        /// <summary>
        /// The count includes the objects kept from before the drag.
        /// </summary>
        public int limitRectangleSelectNum = int.MaxValue;

        // the placemark (screen UI) under the mouse stands for its host object when picking
        public GameObject PickedGuiProxy { get; set; }

        /// <summary>
        /// Only these objects are tested by rectangle picking; each one added has its BaseObject
        /// flagged through SetCandidateFlag.
        /// </summary>
        private HashSet<GameObject> candidates = new HashSet<GameObject>();
        /// <summary>
        /// Absolute Time.time at which the delay ends, so no per-frame countdown is needed.
        /// </summary>
        private float delayEndTime = 0f;

        // a rectangle starts after this many pixels of drag; a press released within ClickMoveLimit pixels (PickManager's) is a click
        private const float ClickDistance = 4f;
        private const float ClickMoveLimit = 16f;
        /// <summary>
        /// A left press began off the GUI and has not been released yet.
        /// </summary>
        private bool pressed = false;
        private Vector3 downPos;
        /// <summary>
        /// The candidate under the mouse at the press; while set, the drag cannot turn into a
        /// rectangle.
        /// </summary>
        private GameObject downObj;
        /// <summary>
        /// The selection kept during a rectangle drag: a copy of SelectedList when Ctrl or Shift
        /// was held at the press, otherwise empty.
        /// </summary>
        private List<GameObject> rectBase = new List<GameObject>();

        // seconds during which SelectState skips its frames; counts down by itself
        public float delayUpdateTime
        {
            // Example: setting 0.5 at Time.time 10 gives an end of 10.5; at 10.2 the getter
            // returns 0.3, and from 10.5 on it returns 0.
            get { return Mathf.Max(0f, delayEndTime - Time.time); }
            set { delayEndTime = Time.time + value; }
        }

        void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Disabling mid-drag must not leave a rectangle on screen or a press pending when the
        /// component is enabled again.
        /// </summary>
        void OnDisable()
        {
            pressed = false;
            drawRectangle = false;
        }

        void Update()
        {
            // Unity's == null is true for destroyed objects, so references to objects deleted
            // elsewhere are cleared here.
            SelectedList.RemoveAll(go => go == null);
            candidates.RemoveWhere(go => go == null);
            if (Pause)
            {
                pressed = false;
                drawRectangle = false;
                return;
            }

            // Presses over any GUI panel belong to the GUI and start neither a click nor a
            // rectangle.
            if (Input.GetMouseButtonDown(0) && !GUIManager.Instance.isMouseOverAny())
            {
                pressed = true;
                downPos = Input.mousePosition;
                downObj = PickCandidate();
                // Copied so that changes to SelectedList during the drag do not alter the base.
                rectBase = IsAdding() ? new List<GameObject>(SelectedList) : new List<GameObject>();
            }
            if (!pressed)
            {
                return;
            }

            // Example: a drag from (100,100) to (103,102) is 3.6 pixels and stays a press; to
            // (105,100) it is 5 and starts a rectangle, unless the press was on an object.
            if (Input.GetMouseButton(0) && !drawRectangle && EnableRectangle && downObj == null
                && Vector3.Distance(downPos, Input.mousePosition) > ClickDistance)
            {
                drawRectangle = true;
            }
            if (drawRectangle)
            {
                SelectInRectangle();
            }

            // The !GetMouseButton test also ends the press when the button is found up without an
            // up event in this frame.
            if (Input.GetMouseButtonUp(0) || !Input.GetMouseButton(0))
            {
                pressed = false;
                if (drawRectangle)
                {
                    drawRectangle = false;
                    if (OnSelectedComplete != null)
                    {
                        OnSelectedComplete();
                    }
                }
                else if (Vector3.Distance(downPos, Input.mousePosition) <= ClickMoveLimit)
                {
                    // The object is picked again at the release position; a release more than
                    // ClickMoveLimit pixels away that did not become a rectangle changes nothing.
                    Click(PickCandidate());
                }
            }
        }

        void OnGUI()
        {
            if (drawRectangle)
            {
                Rect rc = ScreenRect();
                // ScreenRect has y up; GUI.Box needs y down from the top, so the top edge becomes
                // Screen.height - yMax.
                GUI.Box(new Rect(rc.x, Screen.height - rc.yMax, rc.width, rc.height), string.Empty);
            }
        }

        /// <summary>
        /// Either Ctrl or Shift makes a click toggle and a rectangle add, instead of replacing the
        /// selection.
        /// </summary>
        private static bool IsAdding()
        {
            return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)
                || Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        }

        /// <summary>
        /// Plain click: empty space clears the selection and an object becomes the only selected
        /// one. With Ctrl or Shift: empty space keeps the selection and an object is toggled.
        /// </summary>
        private void Click(GameObject go)
        {
            if (go == null)
            {
                if (!IsAdding())
                {
                    ClearSelection();
                }
            }
            else if (!IsAdding())
            {
                Reselect(go);
            }
            else if (IsSelected(go))
            {
                Unselect(go);
            }
            else
            {
                Select(go);
            }
        }

        // The candidate under the mouse, by PickManager's rule for the object an hit stands for;
        // in an orthographic view an already selected object wins over what lies above it.
        private GameObject PickCandidate()
        {
            // A placemark under the mouse wins over anything the ray would hit.
            if (PickedGuiProxy != null)
            {
                return PickedGuiProxy;
            }
            Camera cam = Global.mainCamera != null ? Global.mainCamera : Camera.main;
            Vector3 mp = Input.mousePosition;
            mp.z = 0f;
            Ray ray = cam.ScreenPointToRay(mp);
            GameObject picked = null;
            // Orthographic: hits are sorted near to far and the nearest valid one is taken first;
            // each later hit that is already selected replaces it, so the farthest selected hit
            // along the ray wins.
            if (cam.orthographic)
            {
                RaycastHit[] hits = Physics.RaycastAll(ray, float.PositiveInfinity);
                Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
                foreach (RaycastHit hit in hits)
                {
                    Transform tr = hit.transform;
                    // tr is passed by ref and may be moved to another transform; hits for which
                    // the call returns false are skipped.
                    if (PickManager.FindTopObjectTransform(ref tr) && (picked == null || IsSelected(tr.gameObject)))
                    {
                        picked = tr.gameObject;
                    }
                }
            }
            else
            {
                // Perspective: only the first collider hit counts, so an object behind another
                // cannot be picked.
                RaycastHit hit;
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity))
                {
                    Transform tr = hit.transform;
                    if (PickManager.FindTopObjectTransform(ref tr))
                    {
                        picked = tr.gameObject;
                    }
                }
            }
            return picked;
        }

        /// <summary>
        /// The rectangle between press and current mouse in screen pixels with y up, normalised so
        /// a drag in any direction gives a positive width and height.
        /// </summary>
        private Rect ScreenRect()
        {
            Vector3 mp = Input.mousePosition;
            return new Rect(Mathf.Min(downPos.x, mp.x), Mathf.Min(downPos.y, mp.y),
                Mathf.Abs(downPos.x - mp.x), Mathf.Abs(downPos.y - mp.y));
        }

        // The selection becomes the base (what Ctrl/Shift kept) and the candidates whose centre is inside the rectangle.
        private void SelectInRectangle()
        {
            Camera cam = Global.mainCamera != null ? Global.mainCamera : Camera.main;
            Rect rc = ScreenRect();
            // Rebuilt from the base each frame, so a candidate that leaves the rectangle again
            // drops out of the selection.
            List<GameObject> result = new List<GameObject>(rectBase);
            foreach (GameObject go in candidates)
            {
                // With a base of 3 and a limit of 5, at most 2 candidates are added; which ones
                // depends on the HashSet's iteration order.
                if (result.Count >= limitRectangleSelectNum)
                {
                    break;
                }
                // Inactive candidates and those already in the result are skipped.
                if (go == null || !go.activeInHierarchy || result.Contains(go))
                {
                    continue;
                }
                // Only the centre of the object's bounds is tested: an object partly inside with
                // its centre outside is not taken, and a centre behind the camera (z not above 0)
                // never counts.
                Vector3 sp = cam.WorldToScreenPoint(ObjectUtil.CalculateBounds(go).center);
                if (sp.z > 0f && rc.Contains(new Vector2(sp.x, sp.y)))
                {
                    result.Add(go);
                }
            }
            // Changes and events happen only when the set really differs, not on every frame of
            // the drag.
            if (result.Count != SelectedList.Count || !IsSameSet(result, SelectedList))
            {
                ChangeTo(result);
            }
        }

        private static bool IsSameSet(List<GameObject> a, List<GameObject> b)
        {
            // Same members, order ignored.
            return a.Count == b.Count && new HashSet<GameObject>(a).SetEquals(b);
        }

        /// <summary>
        /// Removals come before additions, so OnDeselect calls run before OnSelect calls; Changed
        /// is raised once even when nothing differed.
        /// </summary>
        private void ChangeTo(List<GameObject> list)
        {
            // Iterates a copy because Deselect removes from SelectedList.
            foreach (GameObject go in SelectedList.ToArray())
            {
                if (!list.Contains(go))
                {
                    Deselect(go);
                }
            }
            foreach (GameObject go in list)
            {
                Add(go);
            }
            Changed();
        }

        /// <summary>
        /// Returns false for null or an object already selected, so callers raise Changed only for
        /// real additions.
        /// </summary>
        private bool Add(GameObject go)
        {
            if (go == null || SelectedList.Contains(go))
            {
                return false;
            }
            SelectedList.Add(go);
            BaseObject bo = go.GetComponent<BaseObject>();
            if (bo != null)
            {
                bo.OnSelect();
            }
            return true;
        }

        private bool Deselect(GameObject go)
        {
            if (go == null || !SelectedList.Remove(go))
            {
                return false;
            }
            BaseObject bo = go.GetComponent<BaseObject>();
            if (bo != null)
            {
                bo.OnDeselect();
            }
            return true;
        }

        /// <summary>
        /// During a rectangle drag only OnChangeSelection fires; OnSelectedComplete waits for the
        /// release handled in Update.
        /// </summary>
        private void Changed()
        {
            if (OnChangeSelection != null)
            {
                OnChangeSelection();
            }
            if (!drawRectangle && OnSelectedComplete != null)
            {
                OnSelectedComplete();
            }
        }

        public void Select(GameObject go)
        {
            if (Add(go))
            {
                Changed();
            }
        }

        /// <summary>
        /// Adds without removing anything; one Changed for the whole list, none if every item was
        /// null or already selected.
        /// </summary>
        public void SelectList(List<GameObject> list)
        {
            bool changed = false;
            for (int i = 0; i < list.Count; i++)
            {
                changed |= Add(list[i]);
            }
            if (changed)
            {
                Changed();
            }
        }

        public void Unselect(GameObject go)
        {
            if (Deselect(go))
            {
                Changed();
            }
        }

        /// <summary>
        /// Makes go the only selected object; a null go clears the selection, since Add ignores
        /// null.
        /// </summary>
        public void Reselect(GameObject go)
        {
            ChangeTo(new List<GameObject> { go });
        }

        public void ClearSelection()
        {
            // Pruned first, so a list of only destroyed objects raises no events.
            SelectedList.RemoveAll(go => go == null);
            if (SelectedList.Count > 0)
            {
                ChangeTo(new List<GameObject>());
            }
        }

        public bool IsSelected(GameObject go)
        {
            return go != null && SelectedList.Contains(go);
        }

        public bool IsSingleSelected()
        {
            return SelectedList.Count == 1;
        }

        /// <summary>
        /// Adding an object twice is harmless; its flags are just set again.
        /// </summary>
        public void AddCandidate(GameObject go)
        {
            if (go == null)
            {
                return;
            }
            candidates.Add(go);
            SetCandidateFlag(go, true);
        }

        public void AddCandidateList(List<GameObject> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                AddCandidate(list[i]);
            }
        }

        public void RemoveCandidate(GameObject go)
        {
            if (go != null && candidates.Remove(go))
            {
                SetCandidateFlag(go, false);
            }
        }

        /// <summary>
        /// Flags of destroyed objects are skipped before the set is emptied.
        /// </summary>
        public void ClearCandidate()
        {
            foreach (GameObject go in candidates)
            {
                if (go != null)
                {
                    SetCandidateFlag(go, false);
                }
            }
            candidates.Clear();
        }

        public bool IsCandidate(GameObject go)
        {
            return go != null && candidates.Contains(go);
        }

        /// <summary>
        /// Both flags are set together; objects without a BaseObject are tracked in the set only.
        /// </summary>
        private static void SetCandidateFlag(GameObject go, bool flag)
        {
            BaseObject bo = go.GetComponent<BaseObject>();
            if (bo != null)
            {
                bo.Candidate = flag;
                bo.IsInCandidate = flag;
            }
        }

        // SnapSelection keeps the selection as it was, for SelectState's undo record of a change
        public void Snapshot()
        {
            SelectedList.RemoveAll(go => go == null);
            SnapSelection = new List<GameObject>(SelectedList);
        }

        /// <summary>
        /// True when the selection differs from the snapshot as a set; destroyed objects are
        /// ignored on both sides.
        /// </summary>
        public bool CompareSnapshot()
        {
            SnapSelection.RemoveAll(go => go == null);
            SelectedList.RemoveAll(go => go == null);
            return !IsSameSet(SnapSelection, SelectedList);
        }

        public Bounds CalculateSelectedBounds()
        {
            return ObjectUtil.CalculateBounds(SelectedList);
        }

        public Vector3 CalculateSelectedCenter()
        {
            return ObjectUtil.CalculateObjectsCenter(SelectedList);
        }

        public Vector3 CalculateSelectedBoundsCenter()
        {
            return CalculateSelectedBounds().center;
        }
    }
}
