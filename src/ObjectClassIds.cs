namespace Dranonor
{
    // Views of ObjectFactory.CLSID_* and TAG_* under the names that parts of the code use.
    public enum ClassID
    {
        /// <summary>
        /// ClassID and E_BaseObjClsID hold the same three values. Enum members copy the constants
        /// at compile time, so these follow ObjectFactory only after a rebuild.
        /// </summary>
        World = ObjectFactory.CLSID_WORLD,
        Building = ObjectFactory.CLSID_BUILDING,
        FloorPlan = ObjectFactory.CLSID_FLOORPLAN,
    }

    public enum E_BaseObjClsID
    {
        World = ObjectFactory.CLSID_WORLD,
        Building = ObjectFactory.CLSID_BUILDING,
        FloorPlan = ObjectFactory.CLSID_FLOORPLAN,
    }

    // Compared with int ClsID without a cast, so int constants.
    public static class BaseObjectType
    {
        public const int Building = ObjectFactory.CLSID_BUILDING;
        public const int BOT_Placement = ObjectFactory.CLSID_PLACEMENT;
        public const int BOT_VideoProbe = ObjectFactory.CLSID_VIDEOPROBE;
    }

    public enum EObjectType
    {
        OBJ_VIDEOPROBE = ObjectFactory.CLSID_VIDEOPROBE,
    }

    public enum ObjectType
    {
        WALLCORNER = ObjectFactory.CLSID_WALLCORNER,
        SUBPREFABWALL = ObjectFactory.CLSID_SUBPREFABWALL,
        /// <summary>
        /// SUBWALL takes the sub straight manual wall id, not the id of the plain straight wall.
        /// </summary>
        SUBWALL = ObjectFactory.CLSID_SUBSTRAIGHTMANUALWALL,
        WAYPOINT = ObjectFactory.CLSID_WAYPOINT,
    }

    public enum E_ClassType
    {
        FLOOR_PLAN = ObjectFactory.CLSID_FLOORPLAN,
        PLACEMENT_GROUP = ObjectFactory.CLSID_PLACEMENTGROUP,
        CEILING = ObjectFactory.CLSID_CEILING,
    }

    public enum Tag
    {
        /// <summary>
        /// The value is a class id from ObjectFactory, not a tag string.
        /// </summary>
        Room = ObjectFactory.CLSID_ROOM,
    }

    // The sub-walls that a door or a window cuts its wall into; their ParentObject is the wall.
    public enum Identify
    {
        DOOR = ObjectFactory.CLSID_SUBPREFABWALL,
        WINDOW = ObjectFactory.CLSID_SUBSTRAIGHTMANUALWALL,
    }

    public static class FindObjectWithTag
    {
        /// <summary>
        /// "Finish" and "Untagged" are Unity's built-in tags. The others come from the
        /// ObjectFactory tag strings.
        /// </summary>
        public const string FINISH = "Finish";
        public const string WALL = ObjectFactory.TAG_WALL;
        public const string PLACEMENT = ObjectFactory.TAG_PLACEMENT;
        public const string PLACEMENT_GROUP = ObjectFactory.TAG_PLACEMENTGROUP;
        public const string UNTAGGED = "Untagged";
    }
}
