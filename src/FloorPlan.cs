/*
 * Models one floor of a building, or the single floor held by a World, in a Unity scene. It owns
 * typed lists of child objects such as placements, groups, wall corners, walls, rooms, routes,
 * text labels, waypoints, pipe lines, leak-water lines, lines and heatmap objects, and Awake
 * creates a named root transform for each category under the floor. Content arrives through
 * LoadJson or LoadJson_Simplify, which create children through the object manager in a fixed
 * order, or through FloorPlanMemento.Restore. Build then builds the floor and each child, and
 * regenerates rooms from walls for old file versions. SaveJson and SaveJson_Simplify write the
 * same lists under long or short keys after pruning invalid walls, while Clone, SetShowMode and
 * the wall and corner queries read the lists directly.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using LitJson;
using System;

namespace Dranonor
{   
    /// <summary>
    /// The inherited inited flag is the gate for this class: BuildSelf sets it, Clear resets it,
    /// and SetShowMode and Clear do nothing while it is false, so a floor must be built before it
    /// can be shown or torn down.
    /// </summary>
    public class FloorPlan : BaseObject
    {
        /// <summary>
        /// 楼层的显示模式
        /// </summary>
        public enum ShowMode
        {
            /// <summary>
            /// 啥也不显示
            /// </summary>
            None = 0,
            /// <summary>
            /// 全显示
            /// </summary>
            Full = 1,
            /// <summary>
            /// 主要用于参考 眼睛图标显示
            /// </summary>
            Reference = 2,
            /// <summary>
            /// 楼层面显示
            /// </summary>
            Simple = 3,
            /// <summary>
            /// 楼层隐藏
            /// </summary>
            Hide = 4,
        }

        /// <summary>
        /// Snapshot of a floor's scalar settings plus one child memento per object in eleven of its
        /// lists, used by CreateMemento and RestoreMemento and convertible to and from JSON.
        /// Heatmap objects have no list here, so they are not part of the snapshot.
        /// </summary>
        public class FloorPlanMemento : IMemento
        {
            /// <summary>
            /// The parent's ID is kept so that Restore can reattach a floor that has no parent yet.
            /// </summary>
            string _id;
            string _parentId;
            string _name;
            /// <summary>
            /// Offset and height are floats in memory but are written to JSON as strings and read
            /// back with float.Parse.
            /// </summary>
            float _offset;
            float _height;
            /// <summary>
            /// The base-map settings are opaque strings that are copied as they are; nothing in
            /// this class parses them.
            /// </summary>
            string _baseMapUrl;
            string _baseMapAlpha;
            string _baseMapScale;
            string _baseMapCenter;

            /// <summary>
            /// Child snapshots in capture order. Restore walks them in its own fixed order: groups,
            /// placements, corners, walls, rooms, routes, pipe lines, leak-water lines, lines, text
            /// labels, waypoints.
            /// </summary>
            List<IMemento> _groupMemList = new List<IMemento>();
            List<IMemento> _placeMemList = new List<IMemento>();
            List<IMemento> _cornerMemList = new List<IMemento>();
            List<IMemento> _wallMemList = new List<IMemento>();
            List<IMemento> _roomMemList = new List<IMemento>();
            List<IMemento> _routeMemList = new List<IMemento>();
            List<IMemento> _text3DMemList = new List<IMemento>();
            List<IMemento> _wayPointMemList = new List<IMemento>();
            List<IMemento> _pipeLineMemList = new List<IMemento>();
            List<IMemento> _leakWaterLineMemList = new List<IMemento>();
            List<IMemento> _lineMemList = new List<IMemento>();

            /// <summary>
            /// An empty instance for DeseriallizeFromJson to fill; every child list starts empty.
            /// </summary>
            public FloorPlanMemento()
            {

            }

            /// <summary>
            /// Captures the floor's current values. pl.ParentObject must not be null, because its
            /// ID is read directly. Each child is asked for its own memento, so the snapshot goes
            /// only as deep as each child's CreateMemento goes.
            /// </summary>
            public FloorPlanMemento(FloorPlan pl)
            {
                _id = pl.ID;
                _parentId = pl.ParentObject.ID;
                _name = pl.name;
                _offset = pl.offset;
                _height = pl.Height;
                _baseMapUrl = pl.baseMapUrl;
                _baseMapAlpha = pl.baseMapAlpha;
                _baseMapScale = pl.baseMapScale;
                _baseMapCenter = pl.baseMapCenter;

                // Each list is walked by index in its current order. That order becomes the order
                // of the elements in the serialized arrays and the order in which Restore
                // recreates the children.
                for (int i = 0; i < pl.groupList.Count; i++)
                {
                    _groupMemList.Add(pl.groupList[i].CreateMemento());
                }

                for (int i = 0; i < pl.placementList.Count; i++)
                {
                    _placeMemList.Add(pl.placementList[i].CreateMemento());
                }

                for (int i = 0; i < pl.cornerList.Count; i++)
                {
                    _cornerMemList.Add(pl.cornerList[i].CreateMemento());
                }

                for (int i = 0; i < pl.wallList.Count; i++)
                {
                    _wallMemList.Add(pl.wallList[i].CreateMemento());
                }

                for (int i = 0; i < pl.roomList.Count; i++)
                {
                    _roomMemList.Add(pl.roomList[i].CreateMemento());
                }

                for (int i = 0; i < pl.routeList.Count; i++)
                {
                    _routeMemList.Add(pl.routeList[i].CreateMemento());
                }

                for (int i = 0; i < pl.pipeLineList.Count; i++)
                {
                    _pipeLineMemList.Add(pl.pipeLineList[i].CreateMemento());
                }

                for (int i = 0; i < pl.leakWaterLineList.Count; i++)
                {
                    _leakWaterLineMemList.Add(pl.leakWaterLineList[i].CreateMemento());
                }

                for (int i = 0; i < pl.lineList.Count; i++)
                {
                    _lineMemList.Add(pl.lineList[i].CreateMemento());
                }

                for (int i = 0; i < pl.text3DList.Count; i++)
                {
                    _text3DMemList.Add(pl.text3DList[i].CreateMemento());
                }

                for (int i = 0; i < pl.wayPointList.Count; i++)
                {
                    _wayPointMemList.Add(pl.wayPointList[i].CreateMemento());
                }
            }

            public string GetID()
            {
                return _id;
            }

            public string GetParentID()
            {
                return _parentId;
            }

            /// <summary>
            /// Returns the FloorPlan class name. Restore in this file calls the same method on wall
            /// mementos to choose which class to instantiate.
            /// </summary>
            public string MementoType()
            {
                return typeof(FloorPlan).Name;
            }

            /// <summary>
            /// Writes properties into a JSON object that the caller has already opened and will
            /// close. The 'type' value is the integer ClassIndex.Floor; DeseriallizeFromJson loops
            /// pass that key to ObjectFactory.CreateMemento to pick a memento class.
            /// </summary>
            public void SerializeToJson(JsonWriter jsonWriter)
            {
                // 'type' comes first, then identity, scalars and the eleven child arrays. The
                // reader looks each one up by key, so the order of properties is not relied on.
                jsonWriter.WritePropertyName("type");
                jsonWriter.Write((int)BaseObject.ClassIndex.Floor);

                jsonWriter.WritePropertyName("id");
                jsonWriter.Write(_id);

                jsonWriter.WritePropertyName("pID");
                jsonWriter.Write(_parentId);

                jsonWriter.WritePropertyName("name");
                jsonWriter.Write(_name);

                // Written as strings from ToString(), which is why DeseriallizeFromJson parses
                // them back with float.Parse rather than reading a JSON number.
                jsonWriter.WritePropertyName("_offset");
                jsonWriter.Write(_offset.ToString());

                jsonWriter.WritePropertyName("_height");
                jsonWriter.Write(_height.ToString());

                jsonWriter.WritePropertyName("_baseMapUrl");
                jsonWriter.Write(_baseMapUrl);

                jsonWriter.WritePropertyName("_baseMapAlpha");
                jsonWriter.Write(_baseMapAlpha);

                jsonWriter.WritePropertyName("_baseMapScale");
                jsonWriter.Write(_baseMapScale);

                jsonWriter.WritePropertyName("_baseMapCenter");
                jsonWriter.Write(_baseMapCenter);

                // Each array element is an object wrapper opened and closed here, and the child
                // memento writes its fields inside it. The reader expects every element to carry a
                // 'type' key.
                jsonWriter.WritePropertyName("_groupMemList");
                jsonWriter.WriteArrayStart();
                for (int i = 0; i < _groupMemList.Count; i++)
                {
                    jsonWriter.WriteObjectStart(); _groupMemList[i].SerializeToJson(jsonWriter); jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteArrayEnd();

                jsonWriter.WritePropertyName("_placeMemList");
                jsonWriter.WriteArrayStart();
                for (int i = 0; i < _placeMemList.Count; i++)
                {
                    jsonWriter.WriteObjectStart(); _placeMemList[i].SerializeToJson(jsonWriter); jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteArrayEnd();

                jsonWriter.WritePropertyName("_cornerMemList");
                jsonWriter.WriteArrayStart();
                for (int i = 0; i < _cornerMemList.Count; i++)
                {
                    jsonWriter.WriteObjectStart(); _cornerMemList[i].SerializeToJson(jsonWriter); jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteArrayEnd();

                jsonWriter.WritePropertyName("_wallMemList");
                jsonWriter.WriteArrayStart();
                for (int i = 0; i < _wallMemList.Count; i++)
                {
                    jsonWriter.WriteObjectStart(); _wallMemList[i].SerializeToJson(jsonWriter); jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteArrayEnd();

                jsonWriter.WritePropertyName("_roomMemList");
                jsonWriter.WriteArrayStart();
                for (int i = 0; i < _roomMemList.Count; i++)
                {
                    jsonWriter.WriteObjectStart(); _roomMemList[i].SerializeToJson(jsonWriter); jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteArrayEnd();

                jsonWriter.WritePropertyName("_routeMemList");
                jsonWriter.WriteArrayStart();
                for (int i = 0; i < _routeMemList.Count; i++)
                {
                    jsonWriter.WriteObjectStart(); _routeMemList[i].SerializeToJson(jsonWriter); jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteArrayEnd();

                jsonWriter.WritePropertyName("_pipeLineMemList");
                jsonWriter.WriteArrayStart();
                for (int i = 0; i < _pipeLineMemList.Count; i++)
                {
                    jsonWriter.WriteObjectStart(); _pipeLineMemList[i].SerializeToJson(jsonWriter); jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteArrayEnd();

                jsonWriter.WritePropertyName("_leakWaterLineMemList");
                jsonWriter.WriteArrayStart();
                for (int i = 0; i < _leakWaterLineMemList.Count; i++)
                {
                    jsonWriter.WriteObjectStart(); _leakWaterLineMemList[i].SerializeToJson(jsonWriter); jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteArrayEnd();

                jsonWriter.WritePropertyName("_lineMemList");
                jsonWriter.WriteArrayStart();
                for (int i = 0; i < _lineMemList.Count; i++)
                {
                    jsonWriter.WriteObjectStart(); _lineMemList[i].SerializeToJson(jsonWriter); jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteArrayEnd();

                jsonWriter.WritePropertyName("_text3DMemList");
                jsonWriter.WriteArrayStart();
                for (int i = 0; i < _text3DMemList.Count; i++)
                {
                    jsonWriter.WriteObjectStart(); _text3DMemList[i].SerializeToJson(jsonWriter); jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteArrayEnd();

                jsonWriter.WritePropertyName("_wayPointMemList");
                jsonWriter.WriteArrayStart();
                for (int i = 0; i < _wayPointMemList.Count; i++)
                {
                    jsonWriter.WriteObjectStart(); _wayPointMemList[i].SerializeToJson(jsonWriter); jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteArrayEnd();
            }

            /// <summary>
            /// Reads back what SerializeToJson wrote. Every key is read through the indexer with no
            /// ContainsKey check, unlike LoadJson, so each property must be present.
            /// </summary>
            public void DeseriallizeFromJson(JsonData jsonData)
            {
                // The floor's own 'type' property is not read here. In this file's loops that key
                // is used by ObjectFactory.CreateMemento before DeseriallizeFromJson runs.
                _id = jsonData["id"].ToString();
                _parentId = jsonData["pID"].ToString();
                _name = jsonData["name"].ToString();
                _offset = float.Parse(jsonData["_offset"].ToString());
                _height = float.Parse(jsonData["_height"].ToString());
                _baseMapUrl = jsonData["_baseMapUrl"].ToString();
                _baseMapAlpha = jsonData["_baseMapAlpha"].ToString();
                _baseMapScale = jsonData["_baseMapScale"].ToString();
                _baseMapCenter = jsonData["_baseMapCenter"].ToString();

                // A list is cleared before it is refilled. Each element's concrete memento class
                // comes from its 'type' string through ObjectFactory, and the element then
                // deserializes its own fields.
                _groupMemList.Clear();
                JsonData jsonListGroup = jsonData["_groupMemList"];
                for (int i = 0; i < jsonListGroup.Count; ++i)
                {
                    JsonData temp = jsonListGroup[i];
                    IMemento groupMem = ObjectFactory.CreateMemento(temp["type"].ToString());
                    groupMem.DeseriallizeFromJson(temp);
                    _groupMemList.Add(groupMem);
                }

                _placeMemList.Clear();
                JsonData jsonList = jsonData["_placeMemList"];
                for (int i = 0; i < jsonList.Count; ++i)
                {
                    JsonData temp = jsonList[i];
                    IMemento placeMem = ObjectFactory.CreateMemento(temp["type"].ToString());
                    placeMem.DeseriallizeFromJson(temp);
                    _placeMemList.Add(placeMem);
                }

                _cornerMemList.Clear();
                JsonData cornerjsonList = jsonData["_cornerMemList"];
                for (int i = 0; i < cornerjsonList.Count; ++i)
                {
                    JsonData temp = cornerjsonList[i];
                    IMemento cornerMem = ObjectFactory.CreateMemento(temp["type"].ToString());
                    cornerMem.DeseriallizeFromJson(temp);
                    _cornerMemList.Add(cornerMem);
                }

                _wallMemList.Clear();
                JsonData walljsonList = jsonData["_wallMemList"];
                for (int i = 0; i < walljsonList.Count; ++i)
                {
                    JsonData temp = walljsonList[i];
                    IMemento wallMem = ObjectFactory.CreateMemento(temp["type"].ToString());
                    wallMem.DeseriallizeFromJson(temp);
                    _wallMemList.Add(wallMem);
                }

                _roomMemList.Clear();
                JsonData roomjsonList = jsonData["_roomMemList"];
                for (int i = 0; i < roomjsonList.Count; ++i)
                {
                    JsonData temp = roomjsonList[i];
                    IMemento roomMem = ObjectFactory.CreateMemento(temp["type"].ToString());
                    roomMem.DeseriallizeFromJson(temp);
                    _roomMemList.Add(roomMem);
                }

                _routeMemList.Clear();
                JsonData routejsonList = jsonData["_routeMemList"];
                for (int i = 0; i < routejsonList.Count; ++i)
                {
                    JsonData temp = routejsonList[i];
                    IMemento routeMem = ObjectFactory.CreateMemento(temp["type"].ToString());
                    routeMem.DeseriallizeFromJson(temp);
                    _routeMemList.Add(routeMem);
                }

                _pipeLineMemList.Clear();
                JsonData pipeLinejsonList = jsonData["_pipeLineMemList"];
                for (int i = 0; i < pipeLinejsonList.Count; ++i)
                {
                    JsonData temp = pipeLinejsonList[i];
                    IMemento pipeLineMem = ObjectFactory.CreateMemento(temp["type"].ToString());
                    pipeLineMem.DeseriallizeFromJson(temp);
                    _pipeLineMemList.Add(pipeLineMem);
                }

                _leakWaterLineMemList.Clear();
                JsonData leakWaterLinejsonList = jsonData["_leakWaterLineMemList"];
                for (int i = 0; i < leakWaterLinejsonList.Count; ++i)
                {
                    JsonData temp = leakWaterLinejsonList[i];
                    IMemento leakWaterLineMem = ObjectFactory.CreateMemento(temp["type"].ToString());
                    leakWaterLineMem.DeseriallizeFromJson(temp);
                    _leakWaterLineMemList.Add(leakWaterLineMem);
                }

                JsonData linejsonList = jsonData["_lineMemList"];
                for (int i = 0; i < linejsonList.Count; ++i)
                {
                    JsonData temp = linejsonList[i];
                    IMemento lineMem = ObjectFactory.CreateMemento(temp["type"].ToString());
                    lineMem.DeseriallizeFromJson(temp);
                    _lineMemList.Add(lineMem);
                }

                _text3DMemList.Clear();
                JsonData text3DjsonList = jsonData["_text3DMemList"];
                for (int i = 0; i < text3DjsonList.Count; ++i)
                {
                    JsonData temp = text3DjsonList[i];
                    IMemento text3DMem = ObjectFactory.CreateMemento(temp["type"].ToString());
                    text3DMem.DeseriallizeFromJson(temp);
                    _text3DMemList.Add(text3DMem);
                }

                _wayPointMemList.Clear();
                JsonData wayPointjsonList = jsonData["_wayPointMemList"];
                for (int i = 0; i < wayPointjsonList.Count; ++i)
                {
                    JsonData temp = wayPointjsonList[i];
                    IMemento wayPointMem = ObjectFactory.CreateMemento(temp["type"].ToString());
                    wayPointMem.DeseriallizeFromJson(temp);
                    _wayPointMemList.Add(wayPointMem);
                }
            }

            /// <summary>
            /// Applies the snapshot to an existing floor: scalar fields first, then the parent,
            /// then every child. Each child is created with its saved ID and pl as parent through
            /// ObjectManager.CreateObject, and then receives its own memento.
            /// </summary>
            public void Restore(FloorPlan pl)
            {
                // Writing the offset field instead of the Offset property leaves the transform
                // where it is. BuildSelf positions the floor from this field the next time it runs
                // while the floor is not inited.
                pl.offset = _offset;
                pl.name = _name;
                pl.Height = _height;
                pl.baseMapUrl = _baseMapUrl;
                pl.baseMapAlpha = _baseMapAlpha;
                pl.baseMapScale = _baseMapScale;
                pl.baseMapCenter = _baseMapCenter;

                // The parent is looked up by its saved ID only when the floor has none, so a floor
                // that is already attached keeps its current parent.
                if (pl.ParentObject == null)
                {
                    pl.ParentObject = ObjectManager.Instance.FindObject<BaseObject>(_parentId);
                }

                // Groups come before placements and corners before walls, the same relative order
                // that the JSON loaders use.
                for (int i = 0; i < _groupMemList.Count; i++)
                {
                    IMemento groupMem = _groupMemList[i];
                    PlacementGroup group = ObjectManager.Instance.CreateObject<PlacementGroup>(groupMem.GetID(), pl);
                    group.RestoreMemento(groupMem);
                }

                for (int i = 0; i < _placeMemList.Count; i++)
                {
                    IMemento placeMem = _placeMemList[i];
                    Placement placement = ObjectManager.Instance.CreateObject<Placement>(placeMem.GetID(), pl);
                    placement.RestoreMemento(placeMem);
                }

                for (int i = 0; i < _cornerMemList.Count; i++)
                {
                    IMemento cornerMem = _cornerMemList[i];
                    WallCorner corner = ObjectManager.Instance.CreateObject<WallCorner>(cornerMem.GetID(), pl);
                    corner.RestoreMemento(cornerMem);
                }

                // Walls use the name-based CreateObject overload with MementoType(), so a wall
                // snapshot recreates the same wall class instead of one fixed type.
                for (int i = 0; i < _wallMemList.Count; i++)
                {
                    IMemento wallMem = _wallMemList[i];
                    BaseObject wall = ObjectManager.Instance.CreateObject(wallMem.GetID(), pl, wallMem.MementoType());
                    wall.RestoreMemento(wallMem);
                }

                for (int i = 0; i < _roomMemList.Count; i++)
                {
                    IMemento roomMem = _roomMemList[i];
                    Room room = ObjectManager.Instance.CreateObject<Room>(roomMem.GetID(), pl);
                    room.RestoreMemento(roomMem);
                }

                for (int i = 0; i < _routeMemList.Count; i++)
                {
                    IMemento routeMem = _routeMemList[i];
                    Route route = ObjectManager.Instance.CreateObject<Route>(routeMem.GetID(), pl);
                    route.RestoreMemento(routeMem);
                }

                for (int i = 0; i < _pipeLineMemList.Count; i++)
                {
                    IMemento pipeLineMem = _pipeLineMemList[i];
                    PipeLine pipeLine = ObjectManager.Instance.CreateObject<PipeLine>(pipeLineMem.GetID(), pl);
                    pipeLine.RestoreMemento(pipeLineMem);
                }

                for (int i = 0; i < _leakWaterLineMemList.Count; i++)
                {
                    IMemento leakWaterLineMem = _leakWaterLineMemList[i];
                    LeakWaterLine leakWaterLine = ObjectManager.Instance.CreateObject<LeakWaterLine>(leakWaterLineMem.GetID(), pl);
                    leakWaterLine.RestoreMemento(leakWaterLineMem);
                }

                for (int i = 0; i < _lineMemList.Count; i++)
                {
                    IMemento lineMem = _lineMemList[i];
                    Line line = ObjectManager.Instance.CreateObject<Line>(lineMem.GetID(), pl);
                    line.RestoreMemento(lineMem);
                }

                for (int i = 0; i < _text3DMemList.Count; i++)
                {
                    IMemento text3DMem = _text3DMemList[i];
                    Text3D text3D = ObjectManager.Instance.CreateObject<Text3D>(text3DMem.GetID(), pl);
                    text3D.RestoreMemento(text3DMem);
                }

                for (int i = 0; i < _wayPointMemList.Count; i++)
                {
                    IMemento wayPointMem = _wayPointMemList[i];
                    WayPoint wayPoint = ObjectManager.Instance.CreateObject<WayPoint>(wayPointMem.GetID(), pl);
                    wayPoint.RestoreMemento(wayPointMem);
                }
            }
        }

        /// <summary>
        /// Shared default floor height. SaveJson writes height only when it differs from this
        /// value, and a file without a height key leaves a new floor at this value.
        /// </summary>
        public static float DefaultHeight = 3f;

        /// <summary>
        /// Cls, ClsID and TagString identify floors to the object system. ClsID equals the integer
        /// that the memento writes as 'type'.
        /// </summary>
        public override string Cls
        {
            get { return "FloorPlan"; }
        }

        public override int ClsID
        {
            get { return (int)ClassIndex.Floor; }
        }

        public override string TagString
        {
            get { return "FloorPlan"; }
        }

        /// <summary>
        /// Category roots created in Awake and parented under the floor at local origin. They exist
        /// from Awake onward, before any load or build, and RecalcBounds measures cornerRoot.
        /// </summary>
        public Transform placementRoot;
        public Transform cornerRoot;
        public Transform wallRoot;
        public Transform roomRoot;
        public Transform routeRoot;
        public Transform text3DRoot;
        public Transform wayPointRoot;
        public Transform heatmapObjRoot;
        public Transform pipeLineRoot;
        public Transform leakWaterLineRoot;
        public Transform lineRoot;

        /// <summary>
        /// Children of each category. Build, SetShowMode, Clear and SaveJson find a floor's
        /// children only through these lists.
        /// </summary>
        public List<PlacementGroup> groupList = new List<PlacementGroup>();
        public List<Placement> placementList = new List<Placement>();
        public List<WallCorner> cornerList = new List<WallCorner>();
        public List<Wall> wallList = new List<Wall>();
        public List<Room> roomList = new List<Room>();
        public List<Route> routeList = new List<Route>();
        public List<Text3D> text3DList = new List<Text3D>();
        public List<WayPoint> wayPointList = new List<WayPoint>();
        /// <summary>
        /// Heatmap objects are built, shown and cleared with the floor, but this class does not
        /// save, snapshot or clone them.
        /// </summary>
        public List<HeatmapObj> heatmapObjList = new List<HeatmapObj>();
        public List<PipeLine> pipeLineList = new List<PipeLine>();
        public List<LeakWaterLine> leakWaterLineList = new List<LeakWaterLine>();
        public List<Line> lineList = new List<Line>();

        /// <summary>
        /// body is the container that SetupDumpBody creates. dumpPlane is its wire-plane child and
        /// exists only when the body was built in edit mode.
        /// </summary>
        GameObject body;
        GameObject dumpPlane;

        /// <summary>
        /// Vertical position relative to the parent. Only the Offset setter and BuildSelf copy it
        /// into transform.localPosition; every other write changes only the field.
        /// </summary>
        float offset = 0;
        public float Offset
        {
            get { return offset; }
            set { SetOffset(value); }
        }

        //共通功能

        private float height = DefaultHeight;
        /// <summary>
        /// Setting the height changes no geometry in this class; the value is only stored, saved
        /// and cloned.
        /// </summary>
        public float Height
        {
            get { return height; }
            set { this.height = value; }
        }

        /// <summary>
        /// SaveJson writes all four base-map fields only when the URL is non-empty. The loaders
        /// accept data without a center, and the center then keeps its current value, '0,0,0' on a
        /// new floor.
        /// </summary>
        public string baseMapUrl = string.Empty;

        public string baseMapAlpha = "0";

        public string baseMapScale = "0";

        public string baseMapCenter = "0,0,0";


        /// <summary>
        /// Controls two things: SetupDumpBody creates a body only when this is true, and Clear uses
        /// it to choose between removing the floor from building.planList and clearing world.plan.
        /// </summary>
        private bool isInner = true;
        public bool IsInner
        {
            get { return isInner; }
            set { this.isInner = value; }
        }
        public GameObject Body
        {
            get { return body; }
        }


        /// <summary>
        /// Static, so one value is shared by all floors.
        /// </summary>
        public static FloorPlan current;
        /// <summary>
        /// Bounds of the contents of cornerRoot, refreshed only when RecalcBounds is called.
        /// </summary>
        private Bounds validBounds;
        public Bounds ValidBounds { get { return validBounds; } }

        /// <summary>
        /// The last mode passed to SetShowMode on an inited floor, stored even for None, where
        /// nothing else changes.
        /// </summary>
        private ShowMode showMode;   
        /// <summary>
        /// Set by the loaders for file versions 0.1, 0.2 and 0.3. Build then regenerates rooms from
        /// walls instead of building saved rooms, and clears the flag so later builds use roomList.
        /// </summary>
        public bool loadVersion02 = false; //是否是0.2的版本，特殊处理

        /// <summary>
        /// The memento constructor reads ParentObject.ID, so the floor must have a parent when this
        /// is called.
        /// </summary>
        public override IMemento CreateMemento()
        {
            return new FloorPlanMemento(this);
        }

        /// <summary>
        /// mem must be a FloorPlanMemento. Any other type turns the as-cast into null, and the
        /// Restore call then throws.
        /// </summary>
        public override void RestoreMemento(IMemento mem)
        {
            FloorPlanMemento pMem = mem as FloorPlanMemento;
            pMem.Restore(this);
        }

        // Use this for initialization
        void Awake()
        {
            // Creates one empty root for each child category, parents it to this floor and zeroes
            // its local position, then subscribes to 2D/3D switching. Clear removes that
            // subscription.
            this.placementRoot = new GameObject("Placements").transform;
            this.wallRoot = new GameObject("Walls").transform;
            this.cornerRoot = new GameObject("Corners").transform;
            this.roomRoot = new GameObject("Rooms").transform;
            this.routeRoot = new GameObject("Routes").transform;
            this.text3DRoot = new GameObject("Text3Ds").transform;
            this.wayPointRoot = new GameObject("WayPoints").transform;
            this.heatmapObjRoot = new GameObject("HeatmapObjs").transform;
            this.pipeLineRoot = new GameObject("PipeLines").transform;
            this.leakWaterLineRoot = new GameObject("LeakWaterLines").transform;
            this.lineRoot = new GameObject("lines").transform;
            
            Transform parentTransform = this.transform;
            this.placementRoot.parent = parentTransform;
            this.wallRoot.parent = parentTransform;
            this.cornerRoot.parent = parentTransform;
            this.roomRoot.parent = parentTransform;
            this.routeRoot.parent = parentTransform;
            this.text3DRoot.parent = parentTransform;
            this.wayPointRoot.parent = parentTransform;
            this.heatmapObjRoot.parent = parentTransform;
            this.pipeLineRoot.parent = parentTransform;
            this.leakWaterLineRoot.parent = parentTransform;
            this.lineRoot.parent = parentTransform;

            this.placementRoot.localPosition = Vector3.zero;
            this.wallRoot.localPosition = Vector3.zero;
            this.cornerRoot.localPosition = Vector3.zero;
            this.roomRoot.localPosition = Vector3.zero;
            this.routeRoot.localPosition = Vector3.zero;
            this.text3DRoot.localPosition = Vector3.zero;
            this.wayPointRoot.localPosition = Vector3.zero;
            this.heatmapObjRoot.localPosition = Vector3.zero;
            this.pipeLineRoot.localPosition = Vector3.zero;
            this.leakWaterLineRoot.localPosition = Vector3.zero;
            this.lineRoot.localPosition = Vector3.zero;

            // Clear unsubscribes with a new delegate instance. That works because delegate
            // equality compares the target and the method.
            Switch3DPanel.Instance.OnChanged += new Switch3DPanel.Change3DDelegate(Switch3D_CallBack);
        }

        /// <summary>
        /// Called when the parent changes. A World parent gets this floor as its single plan. Any
        /// other parent is cast to Building, so a parent that is not a building gives null, and the
        /// next line throws.
        /// </summary>
        protected override void NotifyParentChanged()
        {
            if (this.parentObject.ClsID == (int)ClassIndex.World)
            {
                this.transform.parent = parentObject.transform;
                World world = parentObject as World;
                world.plan = this;
            }
            else
            {
                Building b = parentObject as Building;
                // A building floor is both added to planList and parented under planRoot; Clear
                // undoes the planList entry.
                b.planList.Add(this);
                this.transform.parent = b.planRoot;
            }
        }

        /// <summary>
        /// Returns the local scale of the body's first child. In edit mode that child is the dump
        /// plane, scaled to (building x, 1, building z). Outside edit mode the body has no child,
        /// so GetChild(0) throws, and with isInner false the body is null.
        /// </summary>
        public Vector3 GetSize()
        {
            return this.body.transform.GetChild(0).localScale;
        }


        /// <summary>
        /// Stores the offset and moves the floor to (0, offset, 0) locally, so x and z are always
        /// reset to zero.
        /// </summary>
        void SetOffset(float poffset)
        {
            offset = poffset;
            this.transform.localPosition = new Vector3(0, poffset, 0);
        }

        /// <summary>
        /// Returns false as soon as any rooms, walls, groups, placements, routes, pipe lines or
        /// leak-water lines exist. A floor holding only corners, text labels, waypoints, lines or
        /// heatmap objects still counts as empty.
        /// </summary>
        public bool IsEmpty()
        {
            bool empty = true;
            if (this.roomList.Count > 0)
            {
                empty = false;
            }
            else if (this.wallList.Count > 0)
            {
                empty = false;
            }
            else if (this.groupList.Count > 0)
            {
                empty = false;
            }
            else if (this.placementList.Count > 0)
            {
                empty = false;
            }
            else if (this.routeList.Count > 0)
            {
                empty = false;
            }
            else if (this.pipeLineList.Count > 0)
            {
                empty = false;
            }
            else if (this.leakWaterLineList.Count > 0)
            {
                empty = false;
            }
            
            return empty;
        }

        /// <summary>
        /// Only rooms and walls count, so a floor holding just placements or corners is empty by
        /// this test.
        /// </summary>
        public bool IsEmptyWalls()
        {
            bool empty = true;
            if (this.roomList.Count > 0)
            {
                empty = false;
            }
            else if (this.wallList.Count > 0)
            {
                empty = false;
            }
            return empty;
        }

        /// <summary>
        /// Sets the name and the offset field, then runs a full Build. The transform is moved to
        /// the new offset only if the floor was not inited yet, because BuildSelf returns early
        /// otherwise.
        /// </summary>
        public void BuildParam(string _name, float _offset)
        {
            this.name = _name;
            this.offset = _offset;
            this.Build();
        }

        /// <summary>
        /// Runs once per init cycle. It positions the floor from offset, creates the body and sets
        /// inited, so later calls return at once until Clear resets the flag.
        /// </summary>
        public void BuildSelf()
        {
            if (this.inited)
            {
                return;
            }
            this.transform.localPosition = new Vector3(0, offset, 0);

            this.SetupDumpBody();
            this.inited = true;
        }

        /// <summary>
        /// Builds the floor itself, then its children by category. Corners are built before walls,
        /// and rooms come last so they see the finished walls, or they are regenerated from walls
        /// when loadVersion02 is set.
        /// </summary>
        public override void Build()
        {
            this.BuildSelf();

            for (int i = 0; i < groupList.Count; i++)
            {
                groupList[i].Build();
            }
            for (int i = 0; i < placementList.Count; i++)
            {
                BaseObject bo = placementList[i];
                bo.Build();
            }
            for (int i = 0; i < cornerList.Count; i++)
            {
                WallCorner u = cornerList[i];
                u.Build();
            }
            // Each wall builds its door and window information right after its own geometry,
            // before the next wall is built.
            for (int i = 0; i < wallList.Count; i++)
            {
                Wall u = wallList[i];
                u.Build();
                u.BuildAboutDoorOrWinsInfo();
            }
            for (int i = 0; i < routeList.Count; i++)
            {
                Route u = routeList[i];
                u.Build();
            }
            for (int i = 0; i < text3DList.Count; i++)
            {
                Text3D u = text3DList[i];
                u.Build();
            }
            for (int i = 0; i < wayPointList.Count; i++)
            {
                WayPoint u = wayPointList[i];
                u.Build();
            }
            for (int i = 0; i < heatmapObjList.Count; i++)
            {
                HeatmapObj u = heatmapObjList[i];
                u.Build();
            }
            for (int i = 0; i < pipeLineList.Count; i++)
            {
                PipeLine u = pipeLineList[i];
                u.Build();
            }
            for (int i = 0; i < leakWaterLineList.Count; i++)
            {
                LeakWaterLine u = leakWaterLineList[i];
                u.Build();
            }

            for (int i = 0; i < lineList.Count; i++)
            {
                Line u = lineList[i];
                u.Build();
            }

            if (loadVersion02) //以前的0.2版本需要重新生成，根据墙的生成新的Room
            {
                ReGenerateAllRooms.GenerateAllRooms(this);
                loadVersion02 = false;
            }
            else
            {
                // Normal path: rooms loaded from the file are built only after every wall exists.
                for (int i = 0; i < roomList.Count; i++)
                {
                    Room u = roomList[i];
                    u.Build();
                }
            }
             
            this.inited = true;
        }

        /// <summary>
        /// Rebuilds the body. Any earlier body is destroyed first; with isInner false the method
        /// returns and leaves body null. Otherwise the parent must be a Building, because its size
        /// supplies the plane's footprint.
        /// </summary>
        public void SetupDumpBody()
        {
            if (this.body != null)
            {
                GameObject.Destroy(this.body); this.body = null;
            }

            if (!isInner)
            {
                //标志点等请求不要创建灰色平面
                return;
            }

            Vector3 scale = new Vector3(10, 1, 10);

            Building building = this.parentObject as Building;
            // Only the x and z of the building size are used below, for the plane's horizontal
            // scale.
            scale = building.GetSize();

            this.body = new GameObject("Body");
            this.body.transform.parent = this.transform;
            this.body.transform.localPosition = Vector3.zero;
            // The wire plane exists only in edit mode; outside it the body is an empty container.
            if (BaseApp.Instance.IsEditing)
            {
                this.dumpPlane = ObjectUtil.CreateWirePlane();
                BoxCollider boxCollider = dumpPlane.AddComponent<BoxCollider>();
                // The collider is 100 by 0.001 by 100 in local space and is scaled with the
                // plane's x and z. For a footprint of 20 by 30 it spans 2000 by 3000 units before
                // any parent scaling.
                boxCollider.size = new Vector3(100, 0.001f, 100);
                dumpPlane.transform.parent = this.body.transform;
                dumpPlane.transform.localPosition = Vector3.zero;
                dumpPlane.transform.localScale = new Vector3(scale.x, 1, scale.z);
                Renderer renderer = dumpPlane.GetComponent<Renderer>();
                renderer.material = new Material(Shader.Find("Diffuse"));
                // Green at alpha 25/256, about 0.098, so the plane stays faint.
                renderer.material.color = new Color(0, 1, 0, 25f / 256f);
                // Starts hidden. SetShowMode(Full) turns it on, and every other mode as well as
                // DisplayAllObjs turns it off.
                dumpPlane.SetActive(false);
            }
        }
         

        /// <summary>
        /// Creates a new floor under parentObj with cloneId. It copies offset, height and the
        /// base-map URL, alpha and scale, and takes the localized default name from Language.get.
        /// Every child gets a fresh ID from GenObjectID, and corner and waypoint references are
        /// then rewired so that clones point at clones.
        /// </summary>
        public override BaseObject Clone(string cloneId, BaseObject parentObj)
        {
            FloorPlan plan = manager.CreateObject<FloorPlan>(cloneId, parentObj);
            // The offset field is copied directly, so the clone's transform is placed only when
            // the clone is built.
            plan.offset = this.offset;
            plan.Height = this.height;

            plan.name = Language.get("新楼层");
            plan.baseMapUrl = this.baseMapUrl;
            plan.baseMapAlpha = this.baseMapAlpha;
            plan.baseMapScale = this.baseMapScale;
            for (int i = 0; i < this.groupList.Count; i++)
            {
                PlacementGroup group = this.groupList[i];
                group.Clone(manager.GenObjectID(), plan);
            }
            for (int i = 0; i < this.placementList.Count; i++)
            {
                Placement p = this.placementList[i];
                p.Clone(manager.GenObjectID(), plan);
            }


            // Maps each original corner ID to its clone, so the cloned walls can be reattached
            // below.
            Dictionary<string, WallCorner> cornerDic = new Dictionary<string, WallCorner>();
            //复制墙角
            for (int i = 0; i < this.cornerList.Count; i++)
            {
                WallCorner corner = this.cornerList[i];
                var corner_temp = corner.Clone(manager.GenObjectID(),plan) as WallCorner;
                cornerDic[corner.ID] = corner_temp;
            }

            //复制墙, 双重循环,是需要找到相同数据结构的墙，附上墙角的指向
            List<Wall> walls = new List<Wall>();
            // Keyed by the clone's ID and holding the original wall, so the loop below can find
            // which corners the original used.
            Dictionary<string, Wall> orignWalls = new Dictionary<string, Wall>();
            for (int i = 0; i < this.wallList.Count; i++)
            {
                Wall wall = this.wallList[i];

                Wall wall_temp = wall.Clone(manager.GenObjectID(), plan) as Wall;

                walls.Add(wall_temp);

                orignWalls[wall_temp.ID] = wall;
            }
            // Gives each cloned wall the clones of its original's start and end corners. Every
            // corner a wall uses must be in this floor's cornerList; otherwise the dictionary
            // lookup throws KeyNotFoundException.
            for (int i = 0; i < walls.Count; i++)
            {
                Wall wall = walls[i];
                Wall org = orignWalls[wall.ID];
                wall.StartCorner = cornerDic[org.StartCorner.ID];
                wall.EndCorner = cornerDic[org.EndCorner.ID];
                 
            }

            //复制房间
            for (int i = 0; i < this.roomList.Count; i++)
            {
                Room room = this.roomList[i];

                room.Clone(manager.GenObjectID(),plan);
            }

            for (int i = 0; i < this.routeList.Count; i++)
            {
                Route route = this.routeList[i];

                route.Clone(manager.GenObjectID(), plan);
            }

            for (int i = 0;i < this.pipeLineList.Count; i++)
            {
                PipeLine rp = this.pipeLineList[i];
                rp.Clone(manager.GenObjectID(), plan);
            }

            for(int i = 0; i < this.leakWaterLineList.Count; i ++)
            {
                LeakWaterLine rp = this.leakWaterLineList[i];
                rp.Clone(manager.GenObjectID(), plan);
            }
            
            for(int i=0;i<this.lineList.Count;i++)
            {
                Line line = this.lineList[i];
                line.Clone(manager.GenObjectID(), plan);
            }

            for (int i = 0; i < this.text3DList.Count; i++)
            {
                Text3D route = this.text3DList[i];

                route.Clone(manager.GenObjectID(), plan);
            }

            // Maps each original waypoint object to its clone, for rewiring the in and out links
            // below.
            Dictionary<WayPoint, WayPoint> dic = new Dictionary<WayPoint, WayPoint>();
            for (int i = 0; i < this.wayPointList.Count; i++)
            {
                WayPoint route = this.wayPointList[i];

                var wp=route.Clone(manager.GenObjectID(), plan) as WayPoint;
                dic.Add(route, wp);
            }

            //设置复制后的wayPoint连线关系  
            foreach (var kvp in dic)
            {
                var org = kvp.Key;
                var clone = kvp.Value;

                // Links are lists of ID strings, so the clone's lists are emptied and rebuilt.
                // Example: original A with outPts [B's ID] and clones A2 and B2 gives A2.outPts =
                // [B2's ID]. A link to a waypoint that is not on this floor finds no dictionary
                // entry and throws.
                clone.inPts.Clear();
                clone.outPts.Clear();

                for (int i = 0; i < org.inPts.Count; i++)
                {
                    WayPoint tmp = ObjectManager.Instance.FindObject<WayPoint>(org.inPts[i]);
                    clone.inPts.Add(dic[tmp].ID);
                }

                for (int i = 0; i < org.outPts.Count; i++)
                {
                    WayPoint tmp = ObjectManager.Instance.FindObject<WayPoint>(org.outPts[i]);
                    clone.outPts.Add(dic[tmp].ID);
                }
            }
            return plan;
        }

        /// <summary>
        /// Tears the floor down only if it was inited. It unsubscribes from 2D/3D switching,
        /// destroys the children category by category, detaches the floor from its parent, destroys
        /// the body and clears inited so BuildSelf can run again.
        /// </summary>
        public override void Clear()
        {
            if (!this.inited)
            {
                return;
            }
            Switch3DPanel.Instance.OnChanged -= new Switch3DPanel.Change3DDelegate(Switch3D_CallBack);
            //destroy all my children objects.
            for (int i = groupList.Count - 1; i >= 0; i--)
            {
                // Each child is unparented before DestroyObject. Iterating from the end keeps the
                // remaining indices valid even if destroying a child also removes it from its
                // list.
                PlacementGroup group = groupList[i];
                group.transform.parent = null;
                manager.DestroyObject(group.ID);

            }
            groupList.Clear();

            for (int i = placementList.Count - 1; i >= 0; i--)
            {
                Placement obj = placementList[i];
                obj.transform.parent = null;
                manager.DestroyObject(obj.ID);
            }
            placementList.Clear();

            for (int i = wallList.Count - 1; i > -1; i--)
            {
                Wall u = wallList[i];
                u.transform.parent = null;
                manager.DestroyObject(u.ID);
            }

            wallList.Clear();
            cornerList.Clear();

            for (int i = roomList.Count - 1; i > -1; i--)
            {
                Room u = roomList[i];
                u.transform.parent = null;
                manager.DestroyObject(u.ID);
            }
            roomList.Clear();

            for (int i = routeList.Count - 1; i > -1; i--)
            {
                Route u = routeList[i];
                u.transform.parent = null;
                manager.DestroyObject(u.ID);
            }
            routeList.Clear();

            for (int i = pipeLineList.Count - 1; i > -1; i--)
            {
                PipeLine rp = pipeLineList[i];
                rp.transform.parent = null;
                manager.DestroyObject(rp.ID);
            }
            pipeLineList.Clear();

            for (int i = leakWaterLineList.Count - 1; i > -1; i--)
            {
                LeakWaterLine rp = leakWaterLineList[i];
                rp.transform.parent = null;
                manager.DestroyObject(rp.ID);
            }
            leakWaterLineList.Clear();

            for (int i = text3DList.Count - 1; i > -1; i--)
            {
                Text3D u = text3DList[i];
                u.transform.parent = null;
                manager.DestroyObject(u.ID);
            }
            text3DList.Clear();

            for (int i = lineList.Count - 1; i > -1; i--)
            {
                Line u = lineList[i];
                u.transform.parent = null;
                manager.DestroyObject(u.ID);
            }
            lineList.Clear();

            for (int i = wayPointList.Count - 1; i > -1; i--)
            {
                WayPoint u = wayPointList[i];
                u.transform.parent = null;
                manager.DestroyObject(u.ID);
            }
            wayPointList.Clear();

            for (int i = heatmapObjList.Count - 1; i > -1; i--)
            {
                HeatmapObj u = heatmapObjList[i];
                u.transform.parent = null;
                manager.DestroyObject(u.ID);
            }
            heatmapObjList.Clear();

            // The parent link to undo is chosen by isInner, not by the parent's class: true
            // removes the floor from building.planList, false clears world.plan.
            if (isInner)
            {
                Building building = this.parentObject as Building;
                building.planList.Remove(this);
            }
            else
            {
                World world = this.parentObject as World;
                world.plan = null;
            }
            this.transform.parent = null;

            GameObject.Destroy(this.body);
            this.body = null;

            // Resetting inited lets BuildSelf run again. Until then, SetShowMode and a second
            // Clear return at once.
            this.inited = false;

        }

        /// <summary>
        /// Recomputes validBounds from the contents of cornerRoot through
        /// ObjectUtil.CalculateBounds.
        /// </summary>
        public void RecalcBounds()
        {
            validBounds = ObjectUtil.CalculateBounds(cornerRoot);
        }

        /// <summary>
        /// Collects the DoorOrWindow component of each direct child of every wall's
        /// doorOrWindowRoot, wall by wall in list order. A child without that component adds null
        /// to the result.
        /// </summary>
        public List<DoorOrWindow> GetAllDoorOrWins()
        {
            List<DoorOrWindow> doorOrWinList = new List<DoorOrWindow>();

            for(int i = 0 , max = this.wallList.Count ; i < max ; ++i)
            {
                Wall wall = wallList[i];
                Transform doorOrWinRoot = wall.doorOrWindowRoot;
                for(int doorIdx = 0 , doorMax = doorOrWinRoot.childCount ; doorIdx < doorMax ; ++doorIdx)
                {
                    DoorOrWindow doorOrWin = doorOrWinRoot.GetChild(doorIdx).GetComponent<DoorOrWindow>();
                    doorOrWinList.Add(doorOrWin);
                }
            }

            return doorOrWinList;
        }

        /// <summary>
        /// Broad-phase filter: returns the walls whose Bound rect overlaps rect, with no exact
        /// geometry test. The output list is always new, and empty when nothing overlaps.
        /// </summary>
        public void GetPossibleIntersectedWall(Rect rect, out List<Wall> walls)
        {
            walls = new List<Wall>();
            for (int i = 0; i < wallList.Count; i++)
            {
                if (wallList[i].Bound.Overlaps(rect))
                {
                    walls.Add(wallList[i]);
                }
            }
        }

        /// <summary>
        /// 获取与墙相交的墙
        /// </summary>
        /// <param name="wall"></param>
        /// <param name="intersectWalls"></param>
        public void GetIntersectWalls(Wall wall, out List<Wall> intersectWalls)
        {
            // Runs an exact segment test on every other wall's path points, with no bounding-rect
            // prefilter. The wall itself is skipped through Equals.
            intersectWalls = new List<Wall>();
            for (int i = 0; i < wallList.Count; i++)
            {
                if (wall.Equals(wallList[i]))
                {
                    continue;
                }
                if (GraphicAlgorithm.IsLineSegmentIntersected(wall.PathPoints, wallList[i].PathPoints))
                {
                    intersectWalls.Add(wallList[i]);
                }
            }
        }

        /// <summary>
        /// 检测与墙是否相交
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public bool IsIntersectWall(Wall wall) //传入新增加墙或者移动墙 找出与该墙相交的墙
        {
            // Two-stage test: bounding-rect overlap narrows the candidates, then
            // WallsAlgorithm.IsWallsIntersect decides. The method returns true on the first hit.
            List<Wall> possibleIntersectedWalls;
            this.GetPossibleIntersectedWall(wall.Bound, out possibleIntersectedWalls);
            for (int i = 0, max = possibleIntersectedWalls.Count; i < max; i++)
            {
                Wall w = possibleIntersectedWalls[i];
                if (w.Equals(wall))
                {
                    continue;
                }
                if (WallsAlgorithm.IsWallsIntersect(w, wall))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 获取落在线段上的墙
        /// </summary>
        /// <param name="points"></param>
        /// <returns></returns>
        public List<Wall> GetWallsBySegment(Vector3[] points)
        {
            // Accepts only a two-point segment; any other length throws. A wall matches only when
            // its first two path points both lie on the segment, so walls that merely cross it or
            // stick out past an end are left out.
            if (points.Length != 2)
                throw new System.Exception("points length is not 2");
            List<Wall> walls = new List<Wall>();

            for (int i = 0; i < wallList.Count; i++)
            {
                Vector3[] wallPoints = wallList[i].PathPoints;
                if (GraphicAlgorithm.IsPointOnSegment(wallPoints[0], points) && GraphicAlgorithm.IsPointOnSegment(wallPoints[1], points)) 
                {
                    walls.Add(wallList[i]);
                }
            }
            return walls;
        }

        public List<Wall> GetWallsBySegment(Vector3 posA, Vector3 posB)
        { 
            // The same containment test with the segment given as two points; there is no length
            // check to fail.
            List<Wall> walls = new List<Wall>();
            for (int i = 0; i < wallList.Count; i++)
            {
                Vector3[] wallPoints = wallList[i].PathPoints;
                if (GraphicAlgorithm.IsPointOnSegment(wallPoints[0], posA, posB) && GraphicAlgorithm.IsPointOnSegment(wallPoints[1], posA, posB))
                {
                    walls.Add(wallList[i]);
                }
            }
            return walls;
        }

        /// <summary>
        /// 根据点position获取附近的角
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public WallCorner GetWallCornerByPos(Vector3 pos)
        {
            // Finds the closest corner within 0.01 units of pos, or returns null. Example: corners
            // at distances 0.004 and 0.008 return the first one, and a corner at 0.02 is ignored.
            // distance starts at -1 but is compared only after the first hit has set it.
            WallCorner nearest = null;
            float distance = -1;
            for (int i = 0; i < cornerList.Count; i++)
            {
                float dist = Vector3.Distance(pos, cornerList[i].Position);
                if (dist < 0.01f) //非常近的距离
                {
                    if (nearest == null)
                    {
                        nearest = cornerList[i];
                        distance = dist;
                    }
                    else if (dist < distance)
                    {
                        distance = dist;
                        nearest = cornerList[i];
                    }
                }
            }
            return nearest;
        }
        /// <summary>
        /// 获取重叠的墙
        /// </summary>
        /// <param name="wall"></param>
        /// <returns></returns>
        public Wall GetOverlapWall(Wall wall)
        {
            // Returns the first other wall, in list order, that WallsAlgorithm.IsWallOverlap
            // reports, or null.
            for (int i = 0; i < wallList.Count; i++)
            {
                if (wallList[i].Equals(wall))
                {
                    continue;
                }
                if (WallsAlgorithm.IsWallOverlap(wallList[i], wall))
                {
                    return wallList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 根据点position获取附近的角
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public WallCorner GetWallCornerByPos(Vector3 pos, WallCorner corner)
        {
            // The same nearest-within-0.01 search as the other overload, except that corner itself
            // is never returned.
            WallCorner nearest = null;
            float distance = -1;
            for (int i = 0; i < cornerList.Count; i++)
            {
                if (cornerList[i].Equals(corner))
                {
                    continue;
                }
                float dist = Vector3.Distance(pos, cornerList[i].Position);
                if (dist < 0.01f) //非常近的距离
                {
                    if (nearest == null)
                    {
                        nearest = cornerList[i];
                        distance = dist;
                    }
                    else if (dist < distance)
                    {
                        distance = dist;
                        nearest = cornerList[i];
                    }
                }
            }
            return nearest;
        }

        /// <summary>
        /// 获取所有天花板
        /// </summary>
        public List<Ceiling> GetAllCeiling()
        {
            // One entry per room in list order, taken from room.GetCeiling(), including rooms
            // whose ShouldBuild is false.
            List<Ceiling> ceilingList = new List<Ceiling>();

            for (int i = 0; i < roomList.Count; i++)
            {
                Room room = roomList[i];

                Ceiling ceiling = room.GetCeiling();

                ceilingList.Add(ceiling);
            }
            return ceilingList;

        }
        /// <summary>
        /// 获取上一层楼层
        /// </summary>
        /// <returns></returns>
        public FloorPlan GetUpperPlan()
        {
            // Scans the parent building's sorted list, skipping this floor by ID, and returns the
            // first plan whose Offset is strictly greater than this one's. It returns null when
            // there is none, and a floor at the same offset is never returned. The parent must be
            // a Building.
            FloorPlan plan = null;
            Building bu = this.ParentObject as Building;
            List<FloorPlan> planList = bu.GetSortedPlanList();
            for (int i = 0; i < planList.Count; i++)
            {
                FloorPlan p = planList[i];
                if (p.ID == ID)
                {
                    continue;
                }
                if (p.Offset > this.Offset)
                {
                    plan = p;
                    break;
                }
            }
            return plan;
        }
        /// <summary>
        /// 找出所有参考状态下的房间
        /// </summary>
        public List<Room> GetOutsideRooms()
        {
            // Rooms whose ShouldBuild is false. GetOutSideWalls walks their edges, while
            // FindSimilarRoom and IsInnerWall skip them.
            List<Room> outsideRooms = new List<Room>();
            for (int i = 0; i < roomList.Count; i++)
            {
                if (!roomList[i].ShouldBuild)
                {
                    outsideRooms.Add(roomList[i]);
                }
            }
            return outsideRooms;
        }

        /// <summary>
        /// 所有角显示
        /// </summary>
        /// <param name="flag"></param>
        public void ShowAllCorners(bool flag)
        {
            for (int i = 0; i < this.cornerList.Count; i++)
            {
                this.cornerList[i].Show(flag);
            }
        }
        /// <summary>
        /// 查找数据相同的房间
        /// </summary>
        /// <param name="roomData"></param>
        /// <returns>
        /// 返回值 
        ///  -1 数据不正确
        ///  0 没有找到
        ///  1 找到相同房间
        ///  2 找到相同多块数据房间
        ///  3 找到相同墙角数据房间
        /// </returns>
        public int FindSimilarRoom(RoomAlgoritmData roomData, out Room findRoom)
        {
            // Checks only rooms whose ShouldBuild is set and returns for the first match in list
            // order. -1 means roomData's polygon has an area_of_polygon of zero or less, and
            // findRoom is then null, as it is for 0.
            findRoom = null;
            if (GeometricAlgorithm.area_of_polygon(roomData.mSurroundPoints) <= 0)
            {
                return -1;
            }
            for (int i = 0; i < this.roomList.Count; i++)
            {
                Room u = roomList[i];
                if (!u.ShouldBuild)
                {
                    continue;
                }
                // When IsTheSamePoly sees the same shape, IsSameList decides whether the raw point
                // lists are also identical: 1 if they are, 2 if only the shapes agree.
                if (GeometricAlgorithm.IsTheSamePoly(roomData.mSurroundPoints, u.room_algorithm_data.mSurroundPoints))
                {
                    findRoom = u;
                    if (Util.IsSameList(roomData.mSurroundPoints, u.room_algorithm_data.mSurroundPoints))
                    {
                        return 1;
                    }
                    else
                    {
                        return 2;
                    }
                }
                else
                {
                    // Checked only when the shapes differ: identical corner lists still count as
                    // the same room and give 3.
                    if (Util.IsSameList(roomData.mSurroundCorners, u.room_algorithm_data.mSurroundCorners))
                    {
                        findRoom = u;
                        return 3;
                    }
                }
            }
            return 0;
        }
        /// <summary>
        /// 切换3D 2D模式回调
        /// </summary>
        /// <param name="flag">True代表3D</param>
        void Switch3D_CallBack(bool flag)
        {
            // Passes the 2D/3D flag to walls and corners only; no other child category reacts
            // here.
            int count = wallList.Count;
            for (int i = 0; i < count; i++)
            {
                Wall u = wallList[i];
                u.Switch3D(flag);
            }

            count = cornerList.Count;
            for (int i = 0; i < count; i++)
            {
                WallCorner u = cornerList[i];
                u.Switch3D(flag);
            }
        }
        /// <summary>
        /// 同步前，目前只有墙才用到。
        /// </summary>
        private void CheckWallValid()
        {
            // Destroys walls that report IsExpection or whose parent ID is not this floor's, so
            // they are left out of the save that follows. A destroy that throws is logged as a
            // warning and the scan goes on.
            for (int i = 0; i < this.wallList.Count; i++)
            {
                Wall wall = this.wallList[i];
                bool isExpection = wall.IsExpection();
                if (!isExpection)
                {
                    // Also catches walls that are still listed here but belong to another parent.
                    if (!this.ID.Equals(wall.ParentObject.ID))
                    {
                        isExpection = true;
                    }
                }
                if (isExpection)
                {
                    try
                    {
                        this.manager.DestroyObject(wall);

                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning("destroy expectionObj error :" + ex.Message);
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// Writes the floor after pruning invalid walls. Optional values are left out when they
        /// equal their defaults, and LoadJson checks every optional key with ContainsKey. Each
        /// child category becomes a JSON object keyed by child ID and is written only when its list
        /// is non-empty.
        /// </summary>
        public override void SaveJson(JsonWriter jsonWriter)
        {
            this.CheckWallValid();
            base.SaveJson(jsonWriter);

            // The base-map keys appear only with a non-empty URL; an empty URL drops all four.
            if (!string.IsNullOrEmpty(this.baseMapUrl))
            {
                jsonWriter.WritePropertyName("baseMapUrl");
                jsonWriter.Write(this.baseMapUrl);

                jsonWriter.WritePropertyName("baseMapAlpha");
                jsonWriter.Write(this.baseMapAlpha);

                jsonWriter.WritePropertyName("baseMapScale");
                jsonWriter.Write(this.baseMapScale);

                jsonWriter.WritePropertyName("baseMapCenter");
                jsonWriter.Write(this.baseMapCenter);
            }

            // Written with three decimals, so 2.5 becomes '2.500'. Omitted when
            // Mathf.Approximately treats it as zero.
            if (!Mathf.Approximately(this.offset, 0))
            {
                jsonWriter.WritePropertyName("offset");
                jsonWriter.Write(this.offset.ToString("F3"));
            }

            // Compared exactly with DefaultHeight: 3.0 is omitted, while 3.0001 is written as
            // '3.000'.
            if (this.height != DefaultHeight)
            {
                jsonWriter.WritePropertyName("height");
                jsonWriter.Write(this.height.ToString("F3"));
            }

            // Placements more than 5000 units from the world origin on any axis are skipped, as
            // are placements with no bundle object; both cases only log a message.
            float POS_MAX = 5000f;
            //placements
            if ((this.placementList.Count) + groupList.Count > 0)
            {
                // Placements and groups share one 'placements' object, and the loader tells them
                // apart by each entry's 'cls'. The object can end up empty when every placement is
                // skipped.
                jsonWriter.WritePropertyName("placements");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.placementList.Count; i++)
                {
                    Placement u = this.placementList[i];

                    Vector3 pos = u.transform.position;

                    if (Mathf.Abs(pos.y) > POS_MAX || Mathf.Abs(pos.x) > POS_MAX
                        || Mathf.Abs(pos.z) > POS_MAX)
                    {
                        Debug.Log("Skip Save Placement: " + (u.GetBundleObj() != null ? u.GetBundleObj().prefabName : u.ID));
                        continue;
                    }
                    if (u.GetBundleObj() == null)
                    {
                        Debug.LogWarning("Placement Skip " + u.ID + "Saving ");
                        continue;
                    }

                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                // Groups are written without the range or bundle-object checks that placements
                // get.
                for (int i = 0; i < groupList.Count; i++)
                {
                    PlacementGroup u = groupList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
                
            }

            //corners
            if (cornerList.Count > 0)
            {
                jsonWriter.WritePropertyName("corners");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.cornerList.Count; i++)
                {
                    WallCorner u = this.cornerList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }


            //walls
            if (wallList.Count > 0)
            {
                jsonWriter.WritePropertyName("walls");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.wallList.Count; i++)
                {
                    Wall u = this.wallList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

            //rooms
            if (roomList.Count > 0)
            {
                jsonWriter.WritePropertyName("rooms");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.roomList.Count; i++)
                {
                    Room u = this.roomList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

            //routes
            if (routeList.Count > 0)
            {
                jsonWriter.WritePropertyName("routes");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.routeList.Count; i++)
                {
                    Route u = this.routeList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

            //text3Ds
            if (text3DList.Count > 0)
            {
                jsonWriter.WritePropertyName("text3Ds");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.text3DList.Count; i++)
                {
                    Text3D u = this.text3DList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

            //wayPoint
            if (wayPointList.Count > 0)
            {
                jsonWriter.WritePropertyName("wayPoints");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.wayPointList.Count; i++)
                {
                    WayPoint u = this.wayPointList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

            //pipeLine
            if (pipeLineList.Count > 0)
            {
                jsonWriter.WritePropertyName("pipeLines");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.pipeLineList.Count; i++)
                {
                    PipeLine u = this.pipeLineList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

            //LeakWaterLine
            if (leakWaterLineList.Count > 0)
            {
                jsonWriter.WritePropertyName("leakWaterLines");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.leakWaterLineList.Count; i++)
                {
                    LeakWaterLine u = this.leakWaterLineList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }
        }

        /// <summary>
        /// Reads the floor's own values first, then creates children through the manager with this
        /// floor as parent: placements and groups, corners, walls, routes, text labels, waypoints,
        /// pipe lines, leak-water lines, and rooms last. Absent keys leave the current values in
        /// place, so a new floor keeps its defaults.
        /// </summary>
        public override void LoadJson(JsonData jsonData)
        {
            base.LoadJson(jsonData);

            // Once baseMapUrl is present, baseMapAlpha and baseMapScale are read with no key
            // check; baseMapCenter is optional and otherwise keeps its current value.
            if (jsonData.Inst_Object.ContainsKey("baseMapUrl"))
            {
                this.baseMapUrl = jsonData["baseMapUrl"].ToString();
                this.baseMapAlpha = jsonData["baseMapAlpha"].ToString();
                this.baseMapScale = jsonData["baseMapScale"].ToString();
                if (jsonData.Inst_Object.ContainsKey("baseMapCenter"))
                {
                    this.baseMapCenter = jsonData["baseMapCenter"].ToString();
                }
            }
            if (jsonData.Inst_Object.ContainsKey("offset"))
            {
                // Assigned to the field, so the transform moves only when BuildSelf runs.
                this.offset = float.Parse(jsonData["offset"].ToString());
            }
            if (jsonData.Inst_Object.ContainsKey("height"))
            {
                this.height = float.Parse(jsonData["height"].ToString());
            }

            //先placement再corner
            if (jsonData.Inst_Object.ContainsKey("placements"))
            {
                // Each key is the child's ID and becomes the ID of the created object.
                foreach (KeyValuePair<string, JsonData> kvp in jsonData["placements"].Inst_Object)
                {

                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    // Entries whose 'cls' is neither Placement nor PlacementGroup are skipped
                    // without a message.
                    if (child["cls"].ToString() == "Placement")
                    {
                        Placement u = this.manager.CreateObject<Placement>(objSID, this);
                        u.LoadJson(child);
                    }
                    else if (child["cls"].ToString() == "PlacementGroup")
                    {
                        PlacementGroup g = this.manager.CreateObject<PlacementGroup >(objSID, this);
                        g.LoadJson(child);
                    }

                }
            }

            //corners
            if (jsonData.Inst_Object.ContainsKey("corners"))
            {
                // Corners load before walls, so every corner already exists when the walls are
                // loaded.
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["corners"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    WallCorner c = this.manager.CreateObject<WallCorner>(objSID, this);
                    c.LoadJson(child);

                }
            }

            //walls
            if (jsonData.Inst_Object.ContainsKey("walls"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["walls"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    // The wall class is created from its 'cls' name and placed at the floor's
                    // world position before loading. If LoadJson throws, the wall is logged and
                    // destroyed, and the remaining walls still load.
                    var u = this.manager.CreateObject(objSID,this,child["cls"].ToString());
                    u.transform.position = this.transform.position;

                    try
                    {
                        u.LoadJson(child);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning("loading wall " + objSID + " expection + ="+ex.Message);
                        this.manager.DestroyObject(u);
                    }
                }
            }

            //routes
            if (jsonData.Inst_Object.ContainsKey("routes"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["routes"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    var u = this.manager.CreateObject<Route>(objSID, this);
                    u.LoadJson(child);
                }
            }

            //text3Ds
            if (jsonData.Inst_Object.ContainsKey("text3Ds"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["text3Ds"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    var u = this.manager.CreateObject<Text3D>(objSID, this);
                    u.LoadJson(child);
                }
            }

            //wayPoints
            if (jsonData.Inst_Object.ContainsKey("wayPoints"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["wayPoints"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    var u = this.manager.CreateObject<WayPoint>(objSID, this);
                    u.LoadJson(child);
                }
            }

            //pipeLine
            if (jsonData.Inst_Object.ContainsKey("pipeLines"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["pipeLines"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    var rp = this.manager.CreateObject<PipeLine>(objSID, this);
                    rp.LoadJson(child);
                }
            }

            //LeakWaterLine
            if (jsonData.Inst_Object.ContainsKey("leakWaterLines"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["leakWaterLines"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    var rp = this.manager.CreateObject<LeakWaterLine>(objSID, this);
                    rp.LoadJson(child);
                }
            }

            // Files of version 0.1, 0.2 or 0.3 skip the saved rooms and set loadVersion02, so the
            // next Build regenerates every room from the loaded walls.
            string version = SceneLoader.Instance.FileVersion;
            if (version == "0.2" || version == "0.3" || version == "0.1") //当打开旧版文件时，需要重新生成Room
            {
                loadVersion02 = true;
            }
            else
            {
                //rooms
                if (jsonData.Inst_Object.ContainsKey("rooms"))
                {
                    foreach (KeyValuePair<string, JsonData> kvp in
                        jsonData["rooms"].Inst_Object)
                    {
                        string objSID = kvp.Key.ToString();
                        JsonData child = kvp.Value;

                        var u = this.manager.CreateObject<Room>(objSID, this);
                        u.LoadJson(child);
                    }
                }
            }
        }
        /// <summary>
        /// 精简存储：用以大规模建筑
        /// </summary>
        /// <param name="jsonWriter"></param>
        public override void SaveJson_Simplify(JsonWriter jsonWriter)
        {

            // Same structure as SaveJson under shorter keys, with every child written through
            // SaveJson_Simplify. Here the base fields are written before CheckWallValid runs, but
            // invalid walls are still pruned before any wall is written.
            base.SaveJson_Simplify(jsonWriter);

            this.CheckWallValid();

            if (!string.IsNullOrEmpty(this.baseMapUrl))
            {
                // The short keys bmUrl, bmAlpha, bmScale, bmCenter, ht and plcs are read only by
                // LoadJson_Simplify. offset keeps the same name in both formats.
                jsonWriter.WritePropertyName("bmUrl");
                jsonWriter.Write(this.baseMapUrl);

                jsonWriter.WritePropertyName("bmAlpha");
                jsonWriter.Write(this.baseMapAlpha);

                jsonWriter.WritePropertyName("bmScale");
                jsonWriter.Write(this.baseMapScale);

                jsonWriter.WritePropertyName("bmCenter");
                jsonWriter.Write(this.baseMapCenter);
            }

            if (!Mathf.Approximately(this.offset, 0))
            {
                jsonWriter.WritePropertyName("offset");
                jsonWriter.Write(this.offset.ToString("F3"));
            }

            if (this.height != DefaultHeight)
            {
                jsonWriter.WritePropertyName("ht");
                jsonWriter.Write(this.height.ToString("F3"));
            }

            // The same 5000-unit range limit and bundle-object check as in SaveJson.
            float POS_MAX = 5000f;
            //placements
            if ((this.placementList.Count) + groupList.Count > 0)
            {
                jsonWriter.WritePropertyName("plcs");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.placementList.Count; i++)
                {
                    Placement u = this.placementList[i];

                    Vector3 pos = u.transform.position;

                    if (Mathf.Abs(pos.y) > POS_MAX || Mathf.Abs(pos.x) > POS_MAX
                        || Mathf.Abs(pos.z) > POS_MAX)
                    {
                        Debug.Log("Skip Save Placement: " + (u.GetBundleObj() != null ? u.GetBundleObj().prefabName : u.ID));
                        continue;
                    }
                    if (u.GetBundleObj() == null)
                    {
                        Debug.LogWarning("Placement Skip " + u.ID + "Saving ");
                        continue;
                    }

                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson_Simplify(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                for (int i = 0; i < groupList.Count; i++)
                {
                    PlacementGroup u = groupList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson_Simplify(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

            //corners
            if (cornerList.Count > 0)
            {
                jsonWriter.WritePropertyName("corners");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.cornerList.Count; i++)
                {
                    WallCorner u = this.cornerList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson_Simplify(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }


            //walls
            if (wallList.Count > 0)
            {
                jsonWriter.WritePropertyName("walls");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.wallList.Count; i++)
                {
                    Wall u = this.wallList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson_Simplify(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

            //rooms
            if (roomList.Count > 0)
            {
                jsonWriter.WritePropertyName("rooms");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.roomList.Count; i++)
                {
                    Room u = this.roomList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson_Simplify(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

            //routes
            if (routeList.Count > 0)
            {
                jsonWriter.WritePropertyName("routes");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.routeList.Count; i++)
                {
                    Route u = this.routeList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson_Simplify(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

            //text3Ds
            if (text3DList.Count > 0)
            {
                jsonWriter.WritePropertyName("text3Ds");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.text3DList.Count; i++)
                {
                    Text3D u = this.text3DList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson_Simplify(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

            //wayPoint
            if (wayPointList.Count > 0)
            {
                jsonWriter.WritePropertyName("wayPoints");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.wayPointList.Count; i++)
                {
                    WayPoint u = this.wayPointList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson_Simplify(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

            //pipeLine
            if (pipeLineList.Count > 0)
            {
                jsonWriter.WritePropertyName("pipeLines");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.pipeLineList.Count; i++)
                {
                    PipeLine u = this.pipeLineList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson_Simplify(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

            //LeakWaterLine
            if (leakWaterLineList.Count > 0)
            {
                jsonWriter.WritePropertyName("leakWaterLines");
                jsonWriter.WriteObjectStart();
                for (int i = 0; i < this.leakWaterLineList.Count; i++)
                {
                    LeakWaterLine u = this.leakWaterLineList[i];
                    jsonWriter.WritePropertyName(u.ID);
                    jsonWriter.WriteObjectStart();
                    u.SaveJson_Simplify(jsonWriter);
                    jsonWriter.WriteObjectEnd();
                }
                jsonWriter.WriteObjectEnd();
            }

        }
        /// <summary>
        /// 轻量化加载：用以大规模建筑
        /// </summary>
        /// <param name="jsonData"></param>
        public override void LoadJson_Simplify(JsonData jsonData)
        {
            // Counterpart of SaveJson_Simplify. Unlike LoadJson it sets the name itself, picks
            // child classes by the integer 'clsId' instead of 'cls' names, and also accepts
            // VideoProbe entries in the placement section.
            base.LoadJson_Simplify(jsonData);

            // A missing name, or the literal 'FloorPlan', is replaced with the localized default
            // floor name from Language.get.
            if (jsonData.Inst_Object.ContainsKey("name"))
            {
                this.name = jsonData["name"].ToString();
                if (name.Equals("FloorPlan"))
                    name = Language.get("新楼层");
            }
            else
            {
                name = Language.get("新楼层");
            }

            if (jsonData.Inst_Object.ContainsKey("bmUrl"))
            {
                this.baseMapUrl = jsonData["bmUrl"].ToString();
                this.baseMapAlpha = jsonData["bmAlpha"].ToString();
                this.baseMapScale = jsonData["bmScale"].ToString();
                if (jsonData.Inst_Object.ContainsKey("bmCenter"))
                {
                    this.baseMapCenter = jsonData["bmCenter"].ToString();
                }
            }
            if (jsonData.Inst_Object.ContainsKey("offset"))
            {
                this.offset = float.Parse(jsonData["offset"].ToString());
            }
            if (jsonData.Inst_Object.ContainsKey("ht"))
            {
                this.height = float.Parse(jsonData["ht"].ToString());
            }

            //先placement再corner
            if (jsonData.Inst_Object.ContainsKey("plcs"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in jsonData["plcs"].Inst_Object)
                {

                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    // An entry whose clsId matches none of Placement, PlacementGroup and
                    // VideoProbe is skipped without a message.
                    if (int.Parse(child["clsId"].ToString()) == (int)BaseObject.ClassIndex.Placement)
                    {
                        Placement u = this.manager.CreateObject<Placement>(objSID, this);
                        u.LoadJson_Simplify(child);
                    }
                    else if (int.Parse(child["clsId"].ToString()) == (int)BaseObject.ClassIndex.PlacementGroup)
                    {
                        PlacementGroup g = this.manager.CreateObject<PlacementGroup>(objSID, this);
                        g.LoadJson_Simplify(child);
                    }
                    else if(int.Parse(child["clsId"].ToString()) == (int)BaseObject.ClassIndex.VideoProbe)
                    {
                        // VideoProbe entries are recognised only by this simplified loader, not by
                        // LoadJson.
                        VideoProbe videoProbe = this.manager.CreateObject<VideoProbe>(objSID, this);
                        videoProbe.LoadJson_Simplify(child);
                    }
                }
            }

            //corners
            if (jsonData.Inst_Object.ContainsKey("corners"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["corners"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    WallCorner c = this.manager.CreateObject<WallCorner>(objSID, this);
                    
                    c.LoadJson_Simplify(child);
                }
            }

            //walls
            if (jsonData.Inst_Object.ContainsKey("walls"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["walls"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    // Walls carry an integer clsId here and are created through the int overload
                    // of CreateObject. A failed load is logged and the wall destroyed, as in
                    // LoadJson.
                    int clsId = int.Parse(child["clsId"].ToString());
                    var u = this.manager.CreateObject(objSID, this, clsId);
                    u.transform.position = this.transform.position;

                    try
                    {
                        u.LoadJson_Simplify(child);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning("loading wall " + objSID + " expection + =" + ex.Message);
                        this.manager.DestroyObject(u);
                    }
                }
            }

            //routes
            if (jsonData.Inst_Object.ContainsKey("routes"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["routes"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    var u = this.manager.CreateObject<Route>(objSID, this);
                    u.LoadJson_Simplify(child);
                }
            }

            //text3Ds
            if (jsonData.Inst_Object.ContainsKey("text3Ds"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["text3Ds"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    var u = this.manager.CreateObject<Text3D>(objSID, this);
                    u.LoadJson_Simplify(child);
                }
            }

            //wayPoints
            if (jsonData.Inst_Object.ContainsKey("wayPoints"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["wayPoints"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    var u = this.manager.CreateObject<WayPoint>(objSID, this);
                    u.LoadJson_Simplify(child);
                }
            }

            //pipeLine
            if (jsonData.Inst_Object.ContainsKey("pipeLines"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["pipeLines"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    var rp = this.manager.CreateObject<PipeLine>(objSID, this);
                    rp.LoadJson_Simplify(child);
                }
            }

            //LeakWaterLine
            if (jsonData.Inst_Object.ContainsKey("leakWaterLines"))
            {
                foreach (KeyValuePair<string, JsonData> kvp in
                    jsonData["leakWaterLines"].Inst_Object)
                {
                    string objSID = kvp.Key.ToString();
                    JsonData child = kvp.Value;

                    var rp = this.manager.CreateObject<LeakWaterLine>(objSID, this);
                    rp.LoadJson_Simplify(child);
                }
            }
            

            // Same version rule as LoadJson: versions 0.1, 0.2 and 0.3 set loadVersion02 and skip
            // the saved rooms.
            string version = SceneLoader.Instance.FileVersion;
            if (version == "0.2" || version == "0.3" || version == "0.1") //0.2 0.3 0.1 (不开放SaveAs) 需要重新生成Room对象
            {
                loadVersion02 = true;
            }
            else
            {
                //rooms
                if (jsonData.Inst_Object.ContainsKey("rooms"))
                {
                    foreach (KeyValuePair<string, JsonData> kvp in
                        jsonData["rooms"].Inst_Object)
                    {
                        string objSID = kvp.Key.ToString();
                        JsonData child = kvp.Value;

                        var u = this.manager.CreateObject<Room>(objSID, this);
                        u.LoadJson_Simplify(child);
                    }
                }
            }
        }

        /// <summary>
        /// 显示所有的Room上的Items
        /// </summary>
        public void ShowAllRoomsItems()
        {
            // Calls ShowRoomItems on every room, whatever its ShouldBuild value.
            for (int i = 0; i < this.roomList.Count; i++)
            {
                Room r = roomList[i];
                r.ShowRoomItems();
            }
        }

        /// <summary>
        /// 设置包括切换楼层的显示等级
        /// </summary>
        /// <param name="sm"></param>
        public void SetShowMode(ShowMode sm)
        {
            // Applies a display mode to every child category, where Show sets visibility and
            // PickEnabled sets selectability. A floor that is not inited ignores the call.
            // ShowMode.None matches no branch, so for None only the stored mode changes.
            if (!this.inited)
            {
                return;
            }
            // Hide: dump plane off, room objects deactivated, and every other child hidden and
            // made unpickable. Lines are only hidden; their pick flag is not touched.
            if (sm == ShowMode.Hide)
            {
                if (this.dumpPlane)
                {
                    this.dumpPlane.SetActive(false);
                }

                for (int i = 0; i < groupList.Count; i++)
                {
                    PlacementGroup g = groupList[i];
                    g.Show(false);
                    g.PickEnabled = false;
                }

                int count = placementList.Count;
                for (int i = 0; i < count; i++)
                {
                    Placement u = placementList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }
                count = roomList.Count;
                for (int i = 0; i < count; i++)
                {
                    var u = roomList[i];
                    u.gameObject.SetActive(false);
                }
                count = wallList.Count;
                for (int i = 0; i < count; i++)
                {
                    Wall u = wallList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                    // Wall length labels are changed only when Wall.EnableAllLengthText is on.
                    if (Wall.EnableAllLengthText)
                    {
                        u.ShowWallLengthTxt(false);
                    }
                }
                count = cornerList.Count;
                for (int i = 0; i < count; i++)
                {
                    WallCorner u = cornerList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }

                count = pipeLineList.Count;
                for (int i = 0; i < count; i++)
                {
                    PipeLine rp = pipeLineList[i];
                    rp.Show(false);
                    rp.PickEnabled = false;
                }

                count = leakWaterLineList.Count;
                for (int i = 0; i < count; i++)
                {
                    LeakWaterLine rp = leakWaterLineList[i];
                    rp.Show(false);
                    rp.PickEnabled = false;
                }

                count = routeList.Count;
                for (int i = 0; i < count; i++)
                {
                    Route u = routeList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }
                count = text3DList.Count;
                for (int i = 0; i < count; i++)
                {
                    Text3D u = text3DList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }
                for (int i = 0; i < lineList.Count; i++)
                {
                    Line u = lineList[i];
                    u.Show(false);
                }

                for (int i = 0; i < wayPointList.Count; i++)
                {
                    WayPoint u = wayPointList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }
                for (int i = 0; i < heatmapObjList.Count; i++)
                {
                    HeatmapObj u = heatmapObjList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }

            }
            else if (sm == ShowMode.Full)
            {
                // Full: dump plane on, rooms active with their items shown, walls and corners
                // taken out of reference mode, and every child shown and pickable. Walls go back
                // to their saved show status instead of being forced visible, and length labels
                // appear only with an orthographic main camera.
                if (this.dumpPlane)
                {
                    this.dumpPlane.SetActive(true);
                }
                for (int i = 0; i < groupList.Count; i++)
                {
                    PlacementGroup g = groupList[i];
                    g.Show(true);
                    g.PickEnabled = true;
                }
                int count = placementList.Count;
                for (int i = 0; i < count; i++)
                {
                    Placement u = placementList[i];
                    u.Show(true);
                    u.PickEnabled = true;
                }
                count = roomList.Count;
                for (int i = 0; i < count; i++)
                {
                    var u = roomList[i];
                    u.gameObject.SetActive(true);
                    u.ShowRoomItems();
                }
                count = wallList.Count;
                for (int i = 0; i < count; i++)
                {
                    Wall u = wallList[i];
                    if (u.EnableReferenceMode)
                    {
                        u.EnableReferenceMode = false;
                    }
                    u.ShowWithSaveStatus(u.IsShowStatus);
                    u.PickEnabled = true;

                    if (Global.mainCamera.orthographic && Wall.EnableAllLengthText)
                    {
                        u.ShowWallLengthTxt(true);
                    }
                }
                count = cornerList.Count;
                for (int i = 0; i < count; i++)
                {
                    WallCorner u = cornerList[i];
                    if (u.EnableReferenceMode)
                    {
                        u.EnableReferenceMode = false;
                    }
                    u.Show(true);
                    u.PickEnabled = true;
                }

                count = routeList.Count;
                for (int i = 0; i < count; i++)
                {
                    Route u = routeList[i];
                    u.Show(true);
                    u.PickEnabled = true;
                }

                count = pipeLineList.Count;
                for (int i = 0; i < count; i++)
                {
                    PipeLine rp = pipeLineList[i];
                    rp.Show(true);
                    rp.PickEnabled = true;
                }

                count = leakWaterLineList.Count;
                for (int i = 0; i < count; i++)
                {
                    LeakWaterLine rp = leakWaterLineList[i];
                    rp.Show(true);
                    rp.PickEnabled = true;
                }

                count = text3DList.Count;
                for (int i = 0; i < count; i++)
                {
                    Text3D u = text3DList[i];
                    u.Show(true);
                    u.PickEnabled = true;
                }
                for (int i = 0; i < lineList.Count; i++)
                {
                    Line u = lineList[i];
                    u.Show(true);
                }

                for (int i = 0; i < wayPointList.Count; i++)
                {
                    WayPoint u = wayPointList[i];
                    u.Show(true);
                    u.PickEnabled = true;
                }
                for (int i = 0; i < heatmapObjList.Count; i++)
                {
                    HeatmapObj u = heatmapObjList[i];
                    u.Show(true);
                    u.PickEnabled = true;
                }
            }
            else if (sm == ShowMode.Simple)
            {
                // Simple: rooms stay active with their items, and walls return to their saved show
                // status with length labels off. Corners and every other child are hidden. The
                // pick flags of walls and corners are left unchanged.
                if (this.dumpPlane)
                {
                    this.dumpPlane.SetActive(false);
                }
                for (int i = 0; i < groupList.Count; i++)
                {
                    PlacementGroup g = groupList[i];
                    g.Show(false);
                    g.PickEnabled = false;
                }
                int count = placementList.Count;
                for (int i = 0; i < count; i++)
                {
                    Placement u = placementList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }
                count = roomList.Count;
                for (int i = 0; i < count; i++)
                {
                    var u = roomList[i];
                    u.gameObject.SetActive(true);
                    u.ShowRoomItems();
                }
                count = wallList.Count;
                for (int i = 0; i < count; i++)
                {
                    Wall u = wallList[i];
                    if (u.EnableReferenceMode)
                    {
                        u.EnableReferenceMode = false;
                    }
                    u.ShowWithSaveStatus(u.IsShowStatus);
                    if (Wall.EnableAllLengthText)
                    {
                        u.ShowWallLengthTxt(false);
                    }
                }
                count = cornerList.Count;
                for (int i = 0; i < count; i++)
                {
                    WallCorner u = cornerList[i];
                    if (u.EnableReferenceMode)
                    {
                        u.EnableReferenceMode = false;
                    }
                    u.Show(false);
                }
                count = routeList.Count;
                for (int i = 0; i < count; i++)
                {
                    Route u = routeList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }

                count = pipeLineList.Count;
                for (int i = 0; i < count; i++)
                {
                    PipeLine rp = pipeLineList[i];
                    rp.Show(false);
                    rp.PickEnabled = false;
                }

                count = leakWaterLineList.Count;
                for (int i = 0; i < count; i++)
                {
                    LeakWaterLine rp = leakWaterLineList[i];
                    rp.Show(false);
                    rp.PickEnabled = false;
                }

                count = text3DList.Count;
                for (int i = 0; i < count; i++)
                {
                    Text3D u = text3DList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }
                for (int i = 0; i < lineList.Count; i++)
                {
                    Line u = lineList[i];
                    u.Show(false);
                }

                for (int i = 0; i < wayPointList.Count; i++)
                {
                    WayPoint u = wayPointList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }
                for (int i = 0; i < heatmapObjList.Count; i++)
                {
                    HeatmapObj u = heatmapObjList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }
            }
            else if (sm == ShowMode.Reference)
            {
                // Reference: walls and corners are forced visible in reference mode, rooms are
                // deactivated and every other child is hidden. Routes and text labels are hidden
                // without changing their pick flags.
                if (this.dumpPlane)
                {
                    this.dumpPlane.SetActive(false);
                }
                for (int i = 0; i < groupList.Count; i++)
                {
                    PlacementGroup g = groupList[i];
                    g.Show(false);
                    g.PickEnabled = false;
                }
                int count = placementList.Count;
                for (int i = 0; i < count; i++)
                {
                    Placement u = placementList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }
                count = roomList.Count;
                for (int i = 0; i < count; i++)
                {
                    var u = roomList[i];
                    u.gameObject.SetActive(false);
                }
                count = wallList.Count;
                for (int i = 0; i < count; i++)
                {
                    Wall u = wallList[i];
                    u.Show(true);
                    u.EnableReferenceMode = true;
                    if (Wall.EnableAllLengthText)
                    {
                        u.ShowWallLengthTxt(false);
                    }
                }
                count = cornerList.Count;
                for (int i = 0; i < count; i++)
                {
                    WallCorner u = cornerList[i];
                    u.Show(true);
                    u.EnableReferenceMode = true;
                }
                count = routeList.Count;
                for (int i = 0; i < count; i++)
                {
                    Route u = routeList[i];
                    u.Show(false);
                }

                count = pipeLineList.Count;
                for (int i = 0; i < count; i++)
                {
                    PipeLine rp = pipeLineList[i];
                    rp.Show(false);
                    rp.PickEnabled = false;
                }

                count = leakWaterLineList.Count;
                for (int i = 0; i < count; i++)
                {
                    LeakWaterLine rp = leakWaterLineList[i];
                    rp.Show(false);
                    rp.PickEnabled = false;
                }

                for (int i = 0; i < lineList.Count; i++)
                {
                    Line u = lineList[i];
                    u.Show(false);
                }

                count = text3DList.Count;
                for (int i = 0; i < count; i++)
                {
                    Text3D u = text3DList[i];
                    u.Show(false);
                }

                for (int i = 0; i < wayPointList.Count; i++)
                {
                    WayPoint u = wayPointList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }

                for (int i = 0; i < heatmapObjList.Count; i++)
                {
                    HeatmapObj u = heatmapObjList[i];
                    u.Show(false);
                    u.PickEnabled = false;
                }
            }

            // Stored after the branches have run, including for None.
            showMode = sm;
        }

        /// <summary>
        /// 显示所有物体
        /// </summary>
        public void DisplayAllObjs()
        {
            // Shows every child and enables picking, like ShowMode.Full, but keeps the dump plane
            // off. Each room shows only its floor, with ceiling and roof hidden and unpickable.
            // showMode is not updated here.
            if (this.dumpPlane)
            {
                this.dumpPlane.SetActive(false);
            }
            for (int i = 0; i < groupList.Count; i++)
            {
                PlacementGroup g = groupList[i];
                g.Show(true);
                g.PickEnabled = true;
            }
            int count = placementList.Count;
            for (int i = 0; i < count; i++)
            {
                Placement u = placementList[i];
                u.Show(true);
                u.PickEnabled = true;
            }

            count = roomList.Count;
            for (int i = 0; i < count; i++)
            {
                var u = roomList[i];
                u.gameObject.SetActive(true);
                u.GetFloor().SimpleShow(true);
                u.GetCeiling().SimpleShow(false);
                u.GetRoof().SimpleShow(false);
                u.GetCeiling().PickEnabled = false;
                u.GetRoof().PickEnabled = false;
            }

            count = wallList.Count;
            for (int i = 0; i < count; i++)
            {
                Wall u = wallList[i];
                if (u.EnableReferenceMode)
                {
                    u.EnableReferenceMode = false;
                }
                u.ShowWithSaveStatus(u.IsShowStatus);
                u.PickEnabled = true;
                if (Global.mainCamera.orthographic && Wall.EnableAllLengthText)
                {
                    u.ShowWallLengthTxt(true);
                }
            }
            count = cornerList.Count;
            for (int i = 0; i < count; i++)
            {
                WallCorner u = cornerList[i];
                if (u.EnableReferenceMode)
                {
                    u.EnableReferenceMode = false;
                }
                u.Show(true);
                u.PickEnabled = true;
            }
            count = routeList.Count;
            for (int i = 0; i < count; i++)
            {
                Route u = routeList[i];
                u.Show(true);
                u.PickEnabled = true;
            }

            count = pipeLineList.Count;
            for (int i = 0; i < count; i++)
            {
                PipeLine rp = pipeLineList[i];
                rp.Show(true);
                rp.PickEnabled = true;
            }

            count = leakWaterLineList.Count;
            for (int i = 0; i < count; i++)
            {
                LeakWaterLine rp = leakWaterLineList[i];
                rp.Show(true);
                rp.PickEnabled = true;
            }

            count = text3DList.Count;
            for (int i = 0; i < count; i++)
            {
                Text3D u = text3DList[i];
                u.Show(true);
                u.PickEnabled = true;
            }
            for (int i = 0; i < lineList.Count; i++)
            {
                Line u = lineList[i];
                u.Show(true);
            }

            for (int i = 0; i < wayPointList.Count; i++)
            {
                WayPoint u = wayPointList[i];
                u.Show(true);
                u.PickEnabled = true;
            }

            for (int i = 0; i < heatmapObjList.Count; i++)
            {
                HeatmapObj u = heatmapObjList[i];
                u.Show(true);
                u.PickEnabled = true;
            }
        }

        /// <summary>
        /// 获取外墙体
        /// </summary>
        /// <returns></returns>
        List<Wall> GetOutSideWalls()
        {
            // Collects the walls that lie along the edges of rooms whose ShouldBuild is false.
            // Room points are local, so the room's world position is added, and the last point
            // joins back to the first. Example: points p0 to p3 give segments p0-p1, p1-p2, p2-p3
            // and p3-p0. A wall that matches several edges is added once for each.
            List<Wall> walls = new List<Wall>();
            List<Room> references = GetOutsideRooms();
            if (references.Count == 0)
            {
                return walls;
            }
            for (int i = 0; i < references.Count; i++)
            {
                Room room = references[i];
                List<Vector3> points = room.SurroundPointsV3;
                Vector3 pos = room.transform.position;

                for (int j = 0; j < points.Count; j++)
                {
                    Vector3 a = points[j] + pos;
                    Vector3 b;
                    if (j == points.Count - 1)
                    {
                        b = points[0] + pos;
                    }
                    else
                    {
                        b = points[j + 1] + pos;
                    }
                    walls.AddRange(GetWallsBySegment(a, b));
                }
            }
            return walls;
        }
        /// <summary>
        /// 是否是内墙
        /// </summary>
        /// <returns></returns>
        bool IsInnerWall(Wall wall)
        {
            // True when at least two rooms whose ShouldBuild is set both contain both end corners
            // of the wall. The first containing room starts a search of later rooms only, which is
            // enough because any other containing room must come after it; if none is found, the
            // method returns false at once.
            for (int i = 0; i < roomList.Count; i++)
            {
                Room r = roomList[i];
                if (!r.ShouldBuild)
                {
                    continue;
                }
                if (r.ContainPoint(wall.StartCorner.Position) && r.ContainPoint(wall.EndCorner.Position))
                {
                    for (int j = i + 1; j < roomList.Count; j++)
                    {
                        Room k = roomList[j];
                        if (!k.ShouldBuild)
                        {
                            continue;
                        }
                        if (k.ContainPoint(wall.StartCorner.Position) && k.ContainPoint(wall.EndCorner.Position))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return false;
        }
    }
}
