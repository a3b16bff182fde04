/*
 * Drags a bundle item from its icon into the scene and places it on the current floor plan.
 * OnEnable takes the BundleObj from the state manager's Param, clears the selection, shows the
 * drag icon and listens for newly created objects. When the mouse first leaves the GUI, Update
 * creates a preview placement. It then raycasts onto the floor plane each frame and keeps the
 * preview at the hit, raised by the bundle's offset. A left release creates the real placement
 * through commands, selects it and moves to the next state. A right click without much mouse
 * travel also moves on, without placing anything.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
	public class DragPlacementState : MonoBehaviour
	{
		GameObject puttingObject;
		private BundleObj bundleObj;
		private bool picked;
		private Vector3 pickedPos = Vector3.zero;
        /// <summary>
        /// Screen position of the last right-button press, compared on release to tell a click from
        /// a drag.
        /// </summary>
        private Vector3 mouseDownPos = Vector3.zero;
		/// <summary>
		/// Placement made by CreateFinalObject; ChangeNextState passes its ID to the batch state.
		/// Reset to null on each enable.
		/// </summary>
		private Placement resultPlacement;

		void OnEnable()
		{
			Selector.Instance.ClearSelection();

			object param = StateManager.Instance.Param;
			this.bundleObj = param as BundleObj;
			this.resultPlacement = null;

			DragIcon.Instance.AllowedIconOutside = false;
			DragIcon.Instance.ShowIcon(true, this.bundleObj);

			ObjectManager.Instance.OnCreateObject += OnCreateObject;
			PromptPanel.Instance.ShowInfo(Language.get("松开左键放置物体"),2);
		}

		/// <summary>
		/// Every created object tagged with the Placement type name becomes a selection candidate
		/// for as long as this state is enabled.
		/// </summary>
		private void OnCreateObject(BaseObject bo)
		{
			if (bo.CompareTag(typeof(Placement).Name))
			{
				Selector.Instance.AddCandidate(bo.gameObject);
			}
		}

		/// <summary>
		/// The preview is destroyed on every exit, whether or not a placement was made.
		/// </summary>
		void OnDisable()
		{
			DragIcon.Instance.ShowIcon(false);
			ObjectManager.Instance.OnCreateObject -= OnCreateObject;

			// delete putting object;
			if (puttingObject)
			{
				ObjectManager.Instance.DestroyObject(puttingObject.GetComponent<BaseObject>());
				puttingObject = null;
			}

			if (MiniMenu.Instance != null)
				MiniMenu.Instance.UpdateWorldPos();

		}

		/// <summary>
		/// Saves and restores ObjectManager.enableFireEvent so the preview is created with events
		/// off while the caller's setting survives. The preview is turned 180 degrees about Y and
		/// is not pickable.
		/// </summary>
		void CreatePuttingObject()
		{
			bool enableFireBack = ObjectManager.Instance.enableFireEvent;
			ObjectManager.Instance.enableFireEvent = false;
			string guid = ObjectManager.Instance.GenObjectGUID();
			Placement p = ObjectManager.Instance.CreateObject<Placement>(guid, FloorPlan.current);
			ObjectManager.Instance.enableFireEvent = enableFireBack;
			Vector3 pos = Vector3.zero;
			Quaternion rot = Quaternion.AngleAxis(180, Vector3.up);
			p.SetPickEnabled(false);
			p.BuildParam("PuttingPlacement", this.bundleObj.id, pos, rot);
			puttingObject = p.gameObject;

		}

		private void UpdatePuttingObject()
		{

			if (puttingObject == null) return;
			if (picked)
			{
				puttingObject.SetActive(true);
			}
			else
			{
				puttingObject.SetActive(false);
			}
			Vector3 pos = this.pickedPos;
			// Raises the preview by the bundle's above value: a hit at y = 0 with above = 0.5
			// gives y = 0.5. CreateFinalObject stores this raised position.
			pos.y += this.bundleObj.above;
			puttingObject.transform.position = pos;
		}
		/// <summary>
		/// Runs in one transaction: a selection snapshot, the creation, and a selection change to
		/// the new placement, so that one undo step covers them all. Returns early without creating
		/// anything when the last pick missed or no preview exists.
		/// </summary>
		private void CreateFinalObject()
		{
			if (picked == false || puttingObject == null) return;
			CommandManager.Instance.Begin("CreatePlacement");
			Selector.Instance.Snapshot();
			// Offset from the floor plan if present, else from the world: a preview at (4, 1, 2)
			// with the floor plan at (0, 1, 0) stores (4, 0, 2).
			Vector3 pos = puttingObject.transform.position - World.current.transform.position;
			if (FloorPlan.current)
			{
				pos = puttingObject.transform.position - FloorPlan.current.transform.position;
			}

			CmdCreatePlacement cmdCreate = new CmdCreatePlacement(Placement.DefaultName, bundleObj.id, pos, puttingObject.transform.rotation, Vector3.one, FloorPlan.current);

			CommandManager.Instance.Execute(cmdCreate);

			Placement placementResult = cmdCreate.GetResult();

			CommandManager.Instance.Execute(new CmdChangeSelection(Selector.Instance.SelectedList, placementResult.gameObject));
            resultPlacement = placementResult;
			// In deploy mode, a DeployObjects event carrying the new placement is fired before the
			// commit.
			if(DeployManager.Instance && DeployManager.Instance.IsDeploying)  //  处于部署模式，通知chec
			{
				List<BaseObject> list = new List<BaseObject>();
				list.Add(placementResult);
				EventManager.Instance.FireEvent(null, EventType.DeployObjects, new EventParamsDeployObjects(list));
			}
			CommandManager.Instance.Commit();
		}

		void Update()
		{
			bool _isMouseOverAny = GUIManager.Instance.isMouseOverAny();
            // The right-button press is recorded before any other handling so the release check
            // below can measure mouse travel.
            if (Input.GetMouseButtonDown(1))
            {
                mouseDownPos = Input.mousePosition;
            }

			if (_isMouseOverAny)
			{
				if (puttingObject && puttingObject.activeSelf)
				{
					puttingObject.SetActive(false);
				}
			}
			else
			{
				if (puttingObject == null)
				{
					CreatePuttingObject();
				}
				else
				{
					if (!puttingObject.activeSelf)
					{
						puttingObject.SetActive(true);
					}
				}

				Pick();
				UpdatePuttingObject();
				// Left release always moves to the next state, even when CreateFinalObject
				// returned early because nothing was hit.
				if (Input.GetMouseButtonUp(0))
				{
					CreateFinalObject();
                    ChangeNextState();
                }

            }

            if(Input.GetMouseButtonUp(1) )
            {
                // A right release within 100 pixels of its press counts as a click and leaves the
                // state; a longer drag keeps the state active.
                if (Vector3.Distance(mouseDownPos, Input.mousePosition) < 100)
                {
                    ChangeNextState();
                }
            }

        }
        /// <summary>
        /// Goes to BatchObjectState with the new placement's ID only when the bundle needs batching
        /// and a placement was actually created; otherwise it goes to SelectState.
        /// </summary>
        void ChangeNextState()
        {
            if (this.bundleObj.needBatch && resultPlacement != null)
            {
                StateManager.Instance.ChangeState(typeof(BatchObjectState).Name, resultPlacement.ID);
            }
            else
            {
                StateManager.Instance.ChangeState(typeof(SelectState).Name);
            }
        }
		

		/// <summary>
		/// A plane built as (up, d) holds the points with y = -d, so passing minus the floor plan's
		/// height puts the plane at the floor's level. With the floor at y = 3, Plane(up, -3)
		/// yields hits at y = 3; without a floor plan the plane is at y = 0.
		/// </summary>
		private bool Pick()
		{
			Vector3 point = Input.mousePosition;
			point.z = 0;
			Ray ray = Camera.main.ScreenPointToRay(point);
			Plane plane = new Plane(Vector3.up, 0);

			if (FloorPlan.current)
			{
				plane = new Plane(Vector3.up, -FloorPlan.current.transform.position.y);
			}

			float distance = 0F;

			if (plane.Raycast(ray, out distance))
			{
				pickedPos = ray.GetPoint(distance);
				picked = true;
			}
			else
			{
				picked = false;
			}
			return picked;

		}
	}
}
