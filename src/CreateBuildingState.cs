/*
 * Places a new building by clicking on the ground. A translucent green box the size of a default
 * building follows the mouse across the y = 0 plane. A left-button release outside the GUI creates
 * the building and its first floor and selects it, all in one command group. While the state is
 * active, the selector is disabled and newly created Building objects become selection candidates;
 * a right-click, or an attempt to create a building while inside one, returns to SelectState.
 */
using UnityEngine;

namespace Dranonor
{
	public class CreateBuildingState : MonoBehaviour 
	{
        private GameObject puttingBuilding;
        private Vector3 putPos = Vector3.zero;
        /// <summary>
        /// Footprint of 20 by 20 at the floor plan's default height, used for both the preview and
        /// the created building.
        /// </summary>
        private Vector3 buildingSize = new Vector3(20, FloorPlan.DefaultHeight, 20);

        public GameObject PuttingBuilding
        {
            get { return puttingBuilding; }
        }
        Vector3 mouseDownPos = Vector3.zero;

        void Awake()
        {
            // Instance is set in Awake, so it exists before the state is first enabled.
            Instance = this;
            puttingBuilding = GameObject.CreatePrimitive(PrimitiveType.Cube);
            puttingBuilding.name = "Putting Building";
            // The preview sits on the Ignore Raycast layer, so physics raycasts skip it, and uses
            // a green material at 0.65 alpha.
            puttingBuilding.layer = LayerMask.NameToLayer("Ignore Raycast");
            Material mat = new Material(Shader.Find("Transparent/Diffuse"));
            Color col = Color.green;
            col.a = 0.65f;
            mat.color = col;
            
            puttingBuilding.GetComponent<Renderer>().material = mat;
            puttingBuilding.SetActive(false);
            puttingBuilding.transform.localScale = buildingSize;
            puttingBuilding.transform.parent = transform;
        }

        public static CreateBuildingState Instance { get; private set; }

        void OnEnable()
        {
            Selector.Instance.enabled = false;
            puttingBuilding.SetActive(true);
            // The handler is removed in OnDisable, so it only runs while this state is active.
            ObjectManager.Instance.OnCreateObject += OnCreateObject;
        }
        void OnCreateObject(BaseObject bo)
        {
            if (bo.CompareTag(typeof(Building).Name))
            {
                Selector.Instance.AddCandidate(bo.gameObject);
            }
        }
        void OnDisable()
        {
            Selector.Instance.enabled = true;
            puttingBuilding.SetActive(false);
            ObjectManager.Instance.OnCreateObject -= OnCreateObject;
        }

		void Update () 
		{
			bool overGUI = GUIManager.Instance.isMouseOverAny();
			// The preview is hidden while the pointer is over the GUI and shown again when the
			// pointer leaves it.
			if( overGUI && puttingBuilding.activeSelf )
			{
				puttingBuilding.SetActive(false);
			}
			else if( !overGUI && !puttingBuilding.activeSelf )
			{
				puttingBuilding.SetActive(true);
			}
            Pick();

            if (!overGUI && Input.GetMouseButtonUp(0))
            {
                // A non-null Building.current means the user is inside a building, so creation is
                // refused with a prompt to build outdoors.
                if (Building.current != null)
                {
                    PromptPanel.Instance.ShowInfo("请在室外创建建筑", string.Empty, 2f);
                    StateManager.Instance.ChangeState(typeof(SelectState).Name);
                }
                else
                {
                    CreateBuilding();
                }
            }

            if (Input.GetMouseButtonDown(1))
            {
                mouseDownPos = Input.mousePosition;
            }

            // The right button ends the state only when it is released within 100 pixels of where
            // it was pressed.
            if (Input.GetMouseButtonUp(1) && Vector3.Distance(mouseDownPos, Input.mousePosition) < 100)
            {
                StateManager.Instance.ChangeState(typeof(SelectState).Name);
            }
		}

        /// <summary>
        /// Uses a fixed ground plane at y = 0 whatever the current floor; when the ray misses the
        /// plane, the last position is kept.
        /// </summary>
        private void Pick()
        {
            Vector3 pos = Input.mousePosition;
            pos.z = 0;
            Ray ray = Camera.main.ScreenPointToRay(pos);
            Plane pickPlane = new Plane(Vector3.up, 0.0f);

            float enter = 0.0f;
            if (pickPlane.Raycast(ray, out enter))
            {
                this.putPos = ray.GetPoint(enter);
                puttingBuilding.transform.position = putPos;
            }
            else
            {

            }
        }
        
        private void CreateBuilding()
        {
            string id = Language.get("建筑");
            CommandManager.Instance.Begin("Create Building And First Floor");
            CmdCreateBuilding cmdCreateBuilding = new CmdCreateBuilding(id, putPos, Quaternion.identity, buildingSize);
            
            CommandManager.Instance.Execute(cmdCreateBuilding);
            Building building = cmdCreateBuilding.GetResult();
            //select create building
            CommandManager.Instance.Execute(new CmdChangeSelection(Selector.Instance.SelectedList,building.gameObject));

            // The first floor is created at height 0 inside the new building, in the same command
            // group.
            CommandManager.Instance.Execute(new CmdCreateFloorPlan(Language.get("新楼层"), 0.0f, building));
            CommandManager.Instance.Commit();

            StateManager.Instance.ChangeState(typeof(SelectState).Name);
        }
	}
}
