/*
 * Moves the view between the world, a building and one of the building's floor plans, choosing the
 * step from the class of the target object. The target comes from the base command's FindObject
 * and falls back to World.current when nothing is found. The branches work through StateManager,
 * the current state's BuildingState component, the static Building.current and FloorPlan.current,
 * and LevelController. These must already reflect where the view is, because each branch reads
 * them to decide what to do.
 */
using UnityEngine;

namespace Dranonor
{ 
    //内部命令
    class CmdChangeObjectLevel : ObjectCommand
    {
        public CmdChangeObjectLevel()
        {
        }

        public override void Execute()
        {
            // With no resolvable target the command acts as a request to return to the world
            // level.
            BaseObject obj = FindObject();
            if (obj == null)
            {
                obj = World.current;
            }
            
            LevelController ctrl = LevelController.Instance;
            
            // The switch has no case for other class ids, so any other object type leaves the view
            // unchanged.
            switch (obj.ClsID)
            {
                case (int)ClassID.World:
                {
                    // A World target does nothing unless a building is current. When the active
                    // state carries a BuildingState, that state is swapped for the one named by an
                    // empty string; otherwise the level controller moves the view from inside to
                    // outside.
                    if (Building.current != null) // 从 building 到 World
                    {
                        BuildingState bldState = StateManager.Instance.CurState.GetComponent<BuildingState>();
                        if (bldState != null)
                        {
                            StateManager.Instance.ChangeState("");
                        }
                        else
                        {
                            ctrl.FromInsideToOutside();
                        }
                    }
                }
                break;
                case (int)ClassID.Building:
                {
                    // When building mode is disabled, a Building target is ignored.
                    if (BuildingState.Enabled == false)
                    {
                        break;
                    }
                    Building bd = obj as Building;
                    // With no current building this enters the building's state using its ID. When
                    // a building is already current and a floor plan is open, the plan is left
                    // instead, which steps back to building level.
                    if (Building.current == null)
                    {
                        StateManager.Instance.ChangeState("BuildingState", bd.ID);
                    }
                    else
                    {
                        if (FloorPlan.current != null)
                        {
                            BuildingState bldState = StateManager.Instance.CurState.GetComponent<BuildingState>();
                            if (bldState != null)
                            {
                                bldState.LeaveFloorPlan();
                            }
                        }
                    }
                }
                break;
                case (int)ClassID.FloorPlan:
                {
                    FloorPlan fp = obj as FloorPlan;
                    Building bd = fp.ParentObject as Building;
                    // Building.current is assigned before ChangeState, so the building is already
                    // current when the new BuildingState is entered and receives the floor plan.
                    if (Building.current == null)
                    {
                        Building.current = bd;
                        StateManager.Instance.ChangeState("BuildingState", bd.ID);

                        BuildingState bldState = StateManager.Instance.CurState.GetComponent<BuildingState>();
                        if (bldState != null)
                        {
                            bldState.EnterFloorPlan(fp);
                        }
                    }
                    else
                    {
                        BuildingState bldState = StateManager.Instance.CurState.GetComponent<BuildingState>();
                        if (bldState != null)
                        {
                            bldState.EnterFloorPlan(fp);
                        }
                    }
                    // This runs on both branches, so the level controller always switches to the
                    // target floor plan, even when no BuildingState component was found.
                    ctrl.ChangeFloorPlan(fp);
                }
                break;
            }
        }
    }

}
