/*
 * Attaches a scene-object component to a GameObject, choosing the class by a class-name string or
 * by a numeric class id, and builds a memento instance from a numeric id given as text.
 * ObjectManager's CreateObject overloads call the two AddComponent methods on a new, inactive
 * GameObject and then set the component's ID, manager and parent. The three lookups are separate
 * switches over the same constant tables, so a new class needs a name constant, an id constant and
 * a case in each switch that should know it. A lookup that matches no case logs an error and
 * returns null.
 */
using UnityEngine;

namespace Dranonor
{
    ///<summary>
    /// 对象工厂，用于生成Component
    ///</summary>
    public class ObjectFactory 
    {
        /// <summary>
        /// Class-name keys for AddComponent(GameObject, string). Matching is exact and
        /// case-sensitive, because a C# switch on string uses ordinal equality: "world" misses
        /// CLS_WORLD and falls through to the default branch.
        /// </summary>
        public const string CLS_WORLD = "World";
        public const string CLS_BUILDING = "Building";
        public const string CLS_FLOORPLAN = "FloorPlan";
        public const string CLS_PLACEMENT = "Placement";
        public const string CLS_PLACEMENTGROUP = "PlacementGroup";
        public const string CLS_WALLCORNER = "WallCorner";
        public const string CLS_STRAIGHTMANUALWALL = "StraightManualWall";
        public const string CLS_PREFABWALL = "PrefabWall";
        public const string CLS_SUBPREFABWALL = "SubPrefabWall";
        public const string CLS_SUBSTRAIGHTMANUALWALL = "SubStraightManualWall";
        public const string CLS_DOORORWINDOW = "DoorOrWindow";
        public const string CLS_FLOOR = "Floor";
        public const string CLS_ROOF = "Roof";
        public const string CLS_CEILING = "Ceiling";
        public const string CLS_ROOM = "Room";
        public const string CLS_ROUTE = "Route";
        public const string CLS_ROUTEPOINT = "RoutePoint";
        public const string CLS_TEXT3D = "Text3D";
        public const string CLS_WAYPOINT = "WayPoint";
        public const string CLS_POSPOINT = "PosPoint";
        public const string CLS_HEATMAPOBJ = "HeatmapObj";
        public const string CLS_PIPELINE = "PipeLine";
        public const string CLS_LOFT = "Loft";
        public const string CLS_LOFTPOINT = "LoftPoint";
        public const string CLS_LINE = "Line";
        public const string CLS_LEAKWATERLINE = "LeakWaterLine";
        public const string CLS_VIDEOPROBE = "VideoProbe";
        public const string CLS_TIMER = "Timer";
		
        /// <summary>
        /// Numeric class ids for AddComponent(GameObject, int) and CreateMemento, also compared
        /// with Wall.ClsID in PickManager.FindTopObjectTransform. The values run 0 to 27 with no
        /// gaps, but the order differs from the name list in places: CLS_LINE is declared before
        /// CLS_LEAKWATERLINE, yet CLSID_LEAKWATERLINE is 24 and CLSID_LINE is 26. CreateMemento
        /// receives these ids as decimal text, so renumbering a constant changes which memento a
        /// given string produces.
        /// </summary>
        public const int CLSID_WORLD = 0;
        public const int CLSID_BUILDING = 1;
        public const int CLSID_FLOORPLAN = 2;
        public const int CLSID_PLACEMENT = 3;
        public const int CLSID_PLACEMENTGROUP = 4;
        public const int CLSID_WALLCORNER = 5;
        public const int CLSID_STRAIGHTMANUALWALL = 6;
        public const int CLSID_PREFABWALL = 7;
        public const int CLSID_SUBPREFABWALL = 8;
        public const int CLSID_SUBSTRAIGHTMANUALWALL = 9;
        public const int CLSID_DOORORWINDOW = 10;
        public const int CLSID_FLOOR = 11;
        public const int CLSID_ROOF = 12;
        public const int CLSID_CEILING = 13;
        public const int CLSID_ROOM = 14;
        public const int CLSID_ROUTE = 15;
        public const int CLSID_ROUTEPOINT = 16;
        public const int CLSID_TEXT3D = 17;
        public const int CLSID_WAYPOINT = 18;
        public const int CLSID_POSPOINT = 19;
        public const int CLSID_HEATMAPOBJ = 20;
        public const int CLSID_PIPELINE = 21;
        public const int CLSID_LOFT = 22;
        public const int CLSID_LOFTPOINT = 23;
        public const int CLSID_LEAKWATERLINE = 24;
        public const int CLSID_VIDEOPROBE = 25;
        public const int CLSID_LINE = 26;
        public const int CLSID_TIMER = 27;
        //tag
        public const string TAG_WORLD = "World";
        public const string TAG_BUILDING = "Building";
        public const string TAG_FLOORPLAN = "FloorPlan";
        public const string TAG_PLACEMENT = "Placement"; 
        public const string TAG_PLACEMENTGROUP = "PlacementGroup";
        public const string TAG_WALLCORNER = "WallCorner";
        public const string TAG_WALL = "Wall";
        public const string TAG_DOORORWINDOW = "DoorOrWindow";
        public const string TAG_FLOOR = "Floor";
        public const string TAG_ROOF = "Roof";
        public const string TAG_CEILING = "Ceiling";
        public const string TAG_ROOM = "Room"; 
        public const string TAG_ROUTEPOINT = "RoutePoint";
        public const string TAG_TEXT3D = "Text3D";
        public const string TAG_WAYPOINT = "WayPoint";
        public const string TAG_POSPOINT = "PosPoint";
        public const string TAG_HEATMAPOBJ = "HeatmapObj";
        public const string TAG_LOFT = "Loft";
        public const string TAG_LOFTPOINT = "LoftPoint";
        public const string TAG_LINE = "Line";
		
        /// <summary>
        /// Adds the component named by cls to obj and returns it as its BaseObject base. Names with
        /// no case, such as CLS_ROUTEPOINT, CLS_POSPOINT, CLS_TIMER or an unknown string, log an
        /// error, leave obj unchanged and return null; CreateObject treats null as failure. A null
        /// cls also reaches the default branch, because a string switch does not throw on null. obj
        /// itself must be non-null, since AddComponent is called on it directly.
        /// </summary>
        public static BaseObject AddComponent(GameObject obj, string cls)
        {
            // Stays null unless a case matches, so the single return below hands back either the
            // new component or null.
            BaseObject baseObj = null;

            switch (cls) {
                case CLS_WORLD:
                    baseObj = obj.AddComponent<World>();
                    break;
                case CLS_BUILDING:
                    baseObj = obj.AddComponent<Building>();
                    break;
                case CLS_FLOORPLAN:
                    baseObj = obj.AddComponent<FloorPlan>();
                    break;
                case CLS_PLACEMENT:
                    baseObj = obj.AddComponent<Placement>();
                    break;
                case CLS_PLACEMENTGROUP:
                    baseObj = obj.AddComponent<PlacementGroup>();
                    break;
                case CLS_WALLCORNER:
                    baseObj = obj.AddComponent<WallCorner>();
                    break;
                case CLS_STRAIGHTMANUALWALL:
                    baseObj = obj.AddComponent<StraightManualWall>();
                    break;
                case CLS_PREFABWALL:
                    baseObj = obj.AddComponent<PrefabWall>();
                    break;
                case CLS_SUBSTRAIGHTMANUALWALL:
                    baseObj = obj.AddComponent<SubStraightManualWall>();
                    break;
                case CLS_SUBPREFABWALL:
                    baseObj = obj.AddComponent<SubPrefabWall>();
                    break;
                case CLS_DOORORWINDOW:
                    baseObj = obj.AddComponent<DoorOrWindow>();
                    break;
                case CLS_ROOM:
                    baseObj = obj.AddComponent<Room>();
                    break;
                case CLS_FLOOR:
                    baseObj = obj.AddComponent<Floor>();
                    break;
                case CLS_CEILING:
                    baseObj = obj.AddComponent<Ceiling>();
                    break;
                case CLS_ROOF:
                    baseObj = obj.AddComponent<Roof>();
                    break;
                case CLS_ROUTE:
                    baseObj = obj.AddComponent<Route>();
                    break;
                case CLS_TEXT3D:
                    baseObj = obj.AddComponent<Text3D>();
                    break;
                case CLS_WAYPOINT:
                    baseObj = obj.AddComponent<WayPoint>();
                    break;
                case CLS_HEATMAPOBJ:
                    baseObj = obj.AddComponent<HeatmapObj>();
                    break;
                case CLS_LOFT:
                    baseObj = obj.AddComponent<Loft>();
                    break;
                case CLS_LOFTPOINT:
                    baseObj = obj.AddComponent<LoftPoint>();
                    break;
                case CLS_LEAKWATERLINE:
                    baseObj = obj.AddComponent<LeakWaterLine>();
                    break;
                case CLS_PIPELINE:
                    baseObj = obj.AddComponent<PipeLine>();
                    break;
                case CLS_LINE:
                    baseObj = obj.AddComponent<Line>();
                    break;
                case CLS_VIDEOPROBE:
                    baseObj = obj.AddComponent<VideoProbe>();
                    break;
                default:
                    // The rejected key is included in the log so an unknown name can be traced
                    // back to its caller's data.
                    Debug.LogError("ObjectFactory class Not found: " + cls);
                    break;
            }
            return baseObj;
        }

        /// <summary>
        /// Same mapping keyed by numeric class id, covering the same 25 classes as the string
        /// overload. For example, clsId 14 matches CLSID_ROOM and adds a Room, while 16
        /// (CLSID_ROUTEPOINT), 27 (CLSID_TIMER) or -1 has no case, logs the id and returns null.
        /// </summary>
        public static BaseObject AddComponent(GameObject obj, int clsId)
        {
            BaseObject baseObj = null;

            // The case order here does not follow the numeric order (CLSID_VIDEOPROBE comes
            // early). A switch's result does not depend on case order, so cases can be regrouped
            // freely.
            switch (clsId) {
                case CLSID_WORLD:
                    baseObj = obj.AddComponent<World>();
                    break;
                case CLSID_BUILDING:
                    baseObj = obj.AddComponent<Building>();
                    break;
                case CLSID_FLOORPLAN:
                    baseObj = obj.AddComponent<FloorPlan>();
                    break;
                case CLSID_PLACEMENT:
                    baseObj = obj.AddComponent<Placement>();
                    break;
                case CLSID_VIDEOPROBE:
                    baseObj = obj.AddComponent<VideoProbe>();
                    break;
                case CLSID_PLACEMENTGROUP:
                    baseObj = obj.AddComponent<PlacementGroup>();
                    break;
                case CLSID_WALLCORNER:
                    baseObj = obj.AddComponent<WallCorner>();
                    break;
                case CLSID_STRAIGHTMANUALWALL:
                    baseObj = obj.AddComponent<StraightManualWall>();
                    break;
                case CLSID_PREFABWALL:
                    baseObj = obj.AddComponent<PrefabWall>();
                    break;
                case CLSID_SUBSTRAIGHTMANUALWALL:
                    baseObj = obj.AddComponent<SubStraightManualWall>();
                    break;
                case CLSID_SUBPREFABWALL:
                    baseObj = obj.AddComponent<SubPrefabWall>();
                    break;
                case CLSID_DOORORWINDOW:
                    baseObj = obj.AddComponent<DoorOrWindow>();
                    break;
                case CLSID_ROOM:
                    baseObj = obj.AddComponent<Room>();
                    break;
                case CLSID_FLOOR:
                    baseObj = obj.AddComponent<Floor>();
                    break;
                case CLSID_CEILING:
                    baseObj = obj.AddComponent<Ceiling>();
                    break;
                case CLSID_ROOF:
                    baseObj = obj.AddComponent<Roof>();
                    break;
                case CLSID_ROUTE:
                    baseObj = obj.AddComponent<Route>();
                    break;
                case CLSID_TEXT3D:
                    baseObj = obj.AddComponent<Text3D>();
                    break;
                case CLSID_WAYPOINT:
                    baseObj = obj.AddComponent<WayPoint>();
                    break;
                case CLSID_HEATMAPOBJ:
                    baseObj = obj.AddComponent<HeatmapObj>();
                    break;
                case CLSID_LOFT:
                    baseObj = obj.AddComponent<Loft>();
                    break;
                case CLSID_LOFTPOINT:
                    baseObj = obj.AddComponent<LoftPoint>();
                    break;
                case CLSID_LEAKWATERLINE:
                    baseObj = obj.AddComponent<LeakWaterLine>();
                    break;
                case CLSID_PIPELINE:
                    baseObj = obj.AddComponent<PipeLine>();
                    break;
                case CLSID_LINE:
                    baseObj = obj.AddComponent<Line>();
                    break;
                default:
                    Debug.LogError("ObjectFactory class Not found: " + clsId);
                    break;
            }
            return baseObj;
        }

        /// <summary>
        /// Returns a new memento instance for the class whose numeric id is passed as decimal text.
        /// int.Parse throws FormatException for non-numeric text ("Room" instead of "14"),
        /// ArgumentNullException for null and OverflowException beyond the Int32 range. Only ids
        /// written as numbers belong here.
        /// </summary>
        public static IMemento CreateMemento(string memType)
        {
            int type = int.Parse(memType);
            // The subwall ids (8 and 9), CLSID_ROUTEPOINT, CLSID_POSPOINT and CLSID_TIMER have no
            // memento case and take the default branch.
            switch (type) {
                case CLSID_WORLD:
                    return new World.WorldMemento();
                case CLSID_BUILDING:
                    return new Building.BuildingMemento();
                case CLSID_FLOORPLAN:
                    return new FloorPlan.FloorPlanMemento();
                case CLSID_PLACEMENT:
                    return new Placement.PlacementMemento();
                case CLSID_VIDEOPROBE:
                    return new VideoProbe.VideoProbeMemento();
                case CLSID_PLACEMENTGROUP:
                    return new PlacementGroup.PlacementGroupMemento();
                case CLSID_WALLCORNER:
                    return new WallCorner.WallCornerMemento();
                case CLSID_STRAIGHTMANUALWALL:
                    // The nested type for straight manual walls is StraightWallMemento; it does
                    // not follow the ClassNameMemento pattern used by the other cases.
                    return new StraightManualWall.StraightWallMemento();
                case CLSID_PREFABWALL:
                    return new PrefabWall.PrefabWallMemento();
                case CLSID_DOORORWINDOW:
                    return new DoorOrWindow.DoorOrWindowMemento();
                case CLSID_ROOM:
                    return new Room.RoomMemento();
                case CLSID_FLOOR:
                    return new Floor.FloorMemento();
                // The ceiling and roof ids both produce Floor.FloorMemento, the same type as
                // CLSID_FLOOR. Code that reads the memento therefore cannot tell these three
                // classes apart by its type alone.
                case CLSID_CEILING:
                    return new Floor.FloorMemento();
                case CLSID_ROOF:
                    return new Floor.FloorMemento();
                case CLSID_ROUTE:
                    return new Route.RouteMemento();
                case CLSID_TEXT3D:
                    return new Text3D.Text3DMemento();
                case CLSID_WAYPOINT:
                    return new WayPoint.WayPointMemento();
                case CLSID_LOFT:
                    return new Loft.LoftMemento();
                case CLSID_LOFTPOINT:
                    return new LoftPoint.LoftPointMemento();
                case CLSID_LEAKWATERLINE:
                    return new LeakWaterLine.LeakWaterLineMemento();
                case CLSID_PIPELINE:
                    return new PipeLine.PipeLineMemento();
                case CLSID_HEATMAPOBJ:
                    return new HeatmapObj.HeatmapObjMemento();
                case CLSID_LINE:
                    return new Line.LineMemento();
                default:
                    // The original text, not the parsed number, is logged. Returning null instead
                    // of throwing means callers must check the result.
                    Debug.LogError("MementoType Not found: " + memType);
                    return null;
            }
        }
    }
}
