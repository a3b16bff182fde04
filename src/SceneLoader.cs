/*
 * Turns the scene into a JSON string and rebuilds it from one. SaveJson writes the version, the id
 * counter, the camera placement, the world tree in the compact layout and a table of bundle ids.
 * DelayLoadJson is a coroutine that parses SceneData.jsonString and creates the world, its
 * buildings and their floor plans through ObjectManager. It then loads each plan's content,
 * reading either the compact layout or the older one and reporting progress through BaseApp.
 * DelayBuild runs after loading: it gathers every loaded object into one list and builds each,
 * yielding now and then. The bundle id list is shared state: GetUsedIndexByBundleId and
 * GetBundleIdByUsedIndex convert between ids and positions in it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class SceneLoader : MonoBehaviour
    {
        /// <summary>
        /// Written to "version" on every save; a load stores the file's own value in FileVersion
        /// instead.
        /// </summary>
        public string CurVersion = "0.3.3";

        public string FileVersion;

        //摄像机位置
        public Vector3 camFitPos = Vector3.zero;
        /// <summary>
        /// Filled by LoadCameraFromJson; they stay identity and zero when the file has no camera
        /// keys.
        /// </summary>
        public Quaternion camFitRot = Quaternion.identity;
        public Vector3 camTarget = Vector3.zero;

        //生成、加载进度
        public static float BuildProg = 1.0f;
        /// <summary>
        /// Progress from 0 to 1. Each coroutine sets its value to 0 when it starts and back to 1
        /// when it ends, so 1 also means idle.
        /// </summary>
        public static float LoadProg = 1.0f;

        //标记第一次进入
        public static bool FirstInside = false;

        // 标记是否读取RMK
        public static bool LoadFromRMK = false;

        // 进入楼宇
        public static bool EnterBuilding = false;

        /// <summary>
        /// Set in Awake; the last SceneLoader to awake is the one returned.
        /// </summary>
        public static SceneLoader Instance { get; private set; }
        private void Awake()
        {
            Instance = this;
        }

        //搜集到的bundle即bundleid

        List<string> bundleIdUsedList = new List<string>();

        //保存json文件
        public string SaveJson()
        {
            // Each object or array start below is paired with its end call, so the string returned
            // is one complete JSON object.
            JsonWriter jsonWriter = new JsonWriter();
            jsonWriter.PrettyPrint = false;
            jsonWriter.WriteObjectStart();

            //版本和发布情况
            jsonWriter.WritePropertyName("version");
            jsonWriter.Write(CurVersion);

            //尝试生成id
            jsonWriter.WritePropertyName("baseObjIdx");
            // Reading the counter back on load lets new objects keep numbering after the saved
            // ones.
            jsonWriter.Write(ObjectManager.Instance.GenBaseIdx);

            //定位信息
            SaveCameraToJson(jsonWriter);

            //objects
            BaseObject rootWorld = World.current;
            jsonWriter.WritePropertyName("objects");
            jsonWriter.WriteObjectStart();
            //根对象
            jsonWriter.WritePropertyName(rootWorld.ID);
            jsonWriter.WriteObjectStart();
            // The world writes its fields and children inside an object keyed by its ID under
            // "objects".
            rootWorld.SaveJson_Simplify(jsonWriter);
            jsonWriter.WriteObjectEnd();
            jsonWriter.WriteObjectEnd();

            // Written after the world, so any bundle ids registered through GetUsedIndexByBundleId
            // while the world was written end up in the table.
            jsonWriter.WritePropertyName("bIdList");
            jsonWriter.WriteArrayStart();
            for (int i = 0; i < this.bundleIdUsedList.Count; i++)
            {
                jsonWriter.Write(bundleIdUsedList[i]);
            }
            jsonWriter.WriteArrayEnd();
            // Cleared after writing, so the next save builds a fresh table.
            bundleIdUsedList.Clear();

            jsonWriter.WritePropertyName("simplify");
            // Written as the string "true"; the loader checks only that the key exists.
            jsonWriter.Write("true");
            // A scene that came from an rmk source is saved with enterBuilding, so reopening it
            // selects its first building and floor.
            if (LoadFromRMK)
            {
                jsonWriter.WritePropertyName("enterBuilding");
                jsonWriter.Write("true");
            }
            jsonWriter.WriteObjectEnd();

            return jsonWriter.ToString();
        }

        //加载json文件
        public IEnumerator DelayLoadJson()
        {
            // If no JSON has been set yet, this waits one fixed-update step. It waits only once
            // before parsing.
            if (string.IsNullOrEmpty(SceneData.jsonString))
            {
                yield return new WaitForFixedUpdate();
            }
            LoadProg = 0f;
            // The current init step supplies the base percent and the span that plan-loading
            // progress is mapped into.
            BaseApp.StepInfo stepInfo = BaseApp.Instance.initSteps[BaseApp.Instance.curStepIdx];
            LoadProg = 0f;
            JsonData jsonData = JsonMapper.ToObject(SceneData.jsonString);
            FileVersion = jsonData.Inst_Object["version"].ToString();

            string baseObjIdxString = jsonData.Inst_Object["baseObjIdx"].ToString();
            // Restores the id counter written by SaveJson.
            ObjectManager.Instance.GenBaseIdx = int.Parse(baseObjIdxString.ToString());

            //导入定位信息
            LoadCameraFromJson(jsonData);
            // Only the value "rmk" sets LoadFromRMK, and nothing in this class sets it back to
            // false.
            if (jsonData.Inst_Object.ContainsKey("fileSource"))
            {
                string value = jsonData["fileSource"].ToString();
                if (value.Equals("rmk"))
                {
                    LoadFromRMK = true;
                }
            }

            // bool.Parse accepts the "true" or "false" text that SaveJson writes.
            if (jsonData.Inst_Object.ContainsKey("enterBuilding"))
            {
                string value = jsonData["enterBuilding"].ToString();
                EnterBuilding = bool.Parse(value);
            }


            // plans and jDatas are parallel lists: jDatas[i] is the JSON for plans[i]. All objects
            // are created first, and their content is loaded in a second pass.
            List<FloorPlan> plans = new List<FloorPlan>();
            List<JsonData> jDatas = new List<JsonData>();

            //world
            JsonData worldObjectData = jsonData.Inst_Object["objects"];

            // Files with "simplify" use short keys (bds, plans, plan) plus a bundle table. Other
            // files use "cls", "buildings", "floorPlans" and "floorPlan".
            if (jsonData.ContainsKey("simplify"))
            {
                // The table is rebuilt in saved order, so indexes stored in the file resolve
                // through GetBundleIdByUsedIndex.
                this.bundleIdUsedList.Clear();
                JsonData bIdListJData = jsonData.Inst_Object["bIdList"];
                for (int i = 0; i < bIdListJData.Count; i++)
                {
                    this.bundleIdUsedList.Add(bIdListJData[i].ToString());
                }


                //世界
                foreach (KeyValuePair<string, JsonData> worldJsonData in worldObjectData.Inst_Object)
                {
                    var worldId = worldJsonData.Key;
                    var worldValue = worldJsonData.Value;
                    // In the compact layout the root is always a World; the older layout picks the
                    // class from its "cls" string.
                    BaseObject bo = ObjectManager.Instance.CreateObject<World>(worldId, null);
                    World world = bo as World;
                    world.LoadSelfJson_Simplify(worldValue);


                    //楼列表
                    if (worldValue.Inst_Object.ContainsKey("bds"))
                    {
                        foreach (KeyValuePair<string, JsonData> bdJsonData in worldValue["bds"].Inst_Object)
                        {
                            var bdId = bdJsonData.Key.ToString();
                            var bdValue = bdJsonData.Value;

                            Building bd = ObjectManager.Instance.CreateObject<Building>(bdId, bo);
                            bd.LoadSelfJson_Simplify(bdValue);

                            //楼层列表
                            foreach (KeyValuePair<string, JsonData> planData in bdValue["plans"].Inst_Object)
                            {
                                var floorId = planData.Key.ToString();
                                var floorValue = planData.Value;

                                FloorPlan plan = ObjectManager.Instance.CreateObject<FloorPlan>(floorId, bd);
                                // At this point a plan is only created; its content is loaded
                                // later, in the progress loop.
                                plans.Add(plan);
                                jDatas.Add(floorValue);
                            }
                        }
                    }

                    // Only the first entry under "plan" is used, because of the break. It becomes
                    // world.plan, marked as an outer plan with offset 0.
                    if (worldValue.Inst_Object.ContainsKey("plan"))
                    {
                        foreach (KeyValuePair<string, JsonData> data in worldValue["plan"].Inst_Object)
                        {
                            var floorId = data.Key.ToString();
                            var floorData = data.Value;
                            FloorPlan pl = ObjectManager.Instance.CreateObject<FloorPlan>(floorId, bo);
                            pl.IsInner = false;
                            pl.Offset = 0;
                            plans.Add(pl);
                            jDatas.Add(floorData);
                            world.plan = pl;
                            break;
                        }
                    }
                }


                // The timer adds fixedDeltaTime per plan rather than measuring real time. With
                // fixedDeltaTime 0.03 it reaches 0.12 on the fourth plan, shows progress and waits
                // 0.1 s.
                float elapseTime = 0f;
                for (int i = 0; i < plans.Count; i++)
                {
                    plans[i].LoadJson_Simplify(jDatas[i]);

                    elapseTime += Time.fixedDeltaTime;
                    // Progress is taken before the plan counts as done: with 4 plans it goes 0,
                    // 0.25, 0.5, 0.75, and becomes 1 only after the loop.
                    LoadProg = i / (float)plans.Count;
                    if (elapseTime > 0.1f)
                    {
                        elapseTime = 0f;
                        // For example, basePercent 40, spacingPercent 20 and LoadProg 0.5 give 50.
                        float percent = stepInfo.basePercent + LoadProg * stepInfo.spacingPercent;
                        BaseApp.Instance.ShowProgress(stepInfo.descript, percent); ;
                        yield return new WaitForSeconds(0.1f);
                    }
                }

                LoadProg = 1f;
                yield return new WaitForFixedUpdate();
            }
            //兼容之前的格式
            else
            {

                //世界
                foreach (KeyValuePair<string, JsonData> worldJsonData in worldObjectData.Inst_Object)
                {
                    var worldId = worldJsonData.Key;
                    var worldValue = worldJsonData.Value;
                    // Files in the older layout name the world's class explicitly, and
                    // ObjectManager creates the object from that name.
                    string cls = worldValue["cls"].ToString();

                    BaseObject bo = ObjectManager.Instance.CreateObject(worldId, null, cls);
                    World world = bo as World;
                    world.LoadSelfJson(worldValue);


                    //楼列表
                    if (worldValue.Inst_Object.ContainsKey("buildings"))
                    {
                        foreach (KeyValuePair<string, JsonData> bdJsonData in worldValue["buildings"].Inst_Object)
                        {
                            var bdId = bdJsonData.Key.ToString();
                            var bdValue = bdJsonData.Value;

                            Building bd = ObjectManager.Instance.CreateObject<Building>(bdId, bo);
                            bd.LoadSelfJson(bdValue);

                            //楼层列表
                            foreach (KeyValuePair<string, JsonData> planData in bdValue["floorPlans"].Inst_Object)
                            {
                                var floorId = planData.Key.ToString();
                                var floorValue = planData.Value;

                                FloorPlan plan = ObjectManager.Instance.CreateObject<FloorPlan>(floorId, bd);
                                plans.Add(plan);
                                jDatas.Add(floorValue);
                            }
                        }
                    }

                    if (worldValue.Inst_Object.ContainsKey("floorPlan"))
                    {
                        foreach (KeyValuePair<string, JsonData> data in worldValue["floorPlan"].Inst_Object)
                        {
                            var floorId = data.Key.ToString();
                            var floorData = data.Value;
                            FloorPlan pl = ObjectManager.Instance.CreateObject<FloorPlan>(floorId, bo);
                            pl.IsInner = false;
                            pl.Offset = 0;
                            plans.Add(pl);
                            jDatas.Add(floorData);
                            world.plan = pl;
                            break;
                        }
                    }
                }


                float elapseTime = 0f;
                for (int i = 0; i < plans.Count; i++)
                {
                    // Same pacing as the compact branch, using the older per-plan loader.
                    plans[i].LoadJson(jDatas[i]);

                    elapseTime += Time.fixedDeltaTime;
                    LoadProg = i / (float)plans.Count;
                    if (elapseTime > 0.1f)
                    {
                        elapseTime = 0f;
                        float percent = stepInfo.basePercent + LoadProg * stepInfo.spacingPercent;
                        BaseApp.Instance.ShowProgress(stepInfo.descript, percent); ;
                        yield return new WaitForSeconds(0.1f);
                    }
                }

                LoadProg = 1f;
                yield return new WaitForFixedUpdate();
            } 

            // Makes the first building and its first plan current; the scene needs at least one
            // building with one plan, or the indexing throws.
            if (LoadFromRMK || EnterBuilding)
            {
                Building.current = World.current.buildingList[0];
                FloorPlan.current = Building.current.planList[0];
            }
        }

        /// <summary>
        /// Returns the position of bundleId, appending it if it is new. With the list [x, y], "y"
        /// returns 1 and "z" is appended and returns 2. Positions stay fixed until the list is
        /// cleared.
        /// </summary>
        public int GetUsedIndexByBundleId(string bundleId)
        {
            if (this.bundleIdUsedList.Contains(bundleId))
            {
                return this.bundleIdUsedList.IndexOf(bundleId);
            }
            else
            {
                bundleIdUsedList.Add(bundleId);
                return bundleIdUsedList.Count - 1;
            }
        }

        /// <summary>
        /// The index must lie within the current table; it is the inverse of
        /// GetUsedIndexByBundleId.
        /// </summary>
        public string GetBundleIdByUsedIndex(int index)
        {
            return this.bundleIdUsedList[index];
        }

        /// <summary>
        /// Collects in a fixed order: groups, placements, corners, walls, routes, pipelines,
        /// leak-water lines, 3D texts, waypoints, rooms. DelayBuild builds them in that order.
        /// </summary>
        List<BaseObject> GetFloorPlanChildren(FloorPlan plan)
        {
            List < BaseObject > objList = new List<BaseObject>();
            for (int i = 0; i < plan.groupList.Count; i++)
            {
                PlacementGroup group = plan.groupList[i];
                objList.Add(group);
            }

            for (int i = 0; i < plan.placementList.Count; i++)
            {
                Placement placement = plan.placementList[i];
                objList.Add(placement);    //可能不需要添加到集合中去
            }

            for (int i = 0; i < plan.cornerList.Count; i++)
            {
                WallCorner wallCorner = plan.cornerList[i];
                objList.Add(wallCorner);
            }

            for (int i = 0; i < plan.wallList.Count; i++)
            {
                Wall wall = plan.wallList[i];
                objList.Add(wall);
            }

            for (int i = 0; i < plan.routeList.Count; i++)
            {
                Route route = plan.routeList[i];
                objList.Add(route);
            }

            for (int i = 0; i < plan.pipeLineList.Count; i++)
            {
                PipeLine pipeLine = plan.pipeLineList[i];
                objList.Add(pipeLine);
            }

            for (int i = 0; i < plan.leakWaterLineList.Count; i++)
            {
                LeakWaterLine leakWater = plan.leakWaterLineList[i];
                objList.Add(leakWater);
            }

            for (int i = 0; i < plan.text3DList.Count; i++)
            {
                Text3D text3D = plan.text3DList[i];
                objList.Add(text3D);
            }

            for (int i = 0; i < plan.wayPointList.Count; i++)
            {
                WayPoint wayPoint = plan.wayPointList[i];
                objList.Add(wayPoint);
            }

            // Rooms are left out when loadVersion02 is set; for such plans DelayBuild generates
            // rooms right after the plan's BuildSelf.
            if (!plan.loadVersion02)
            {
                for (int i = 0; i < plan.roomList.Count; i++)
                {
                    Room room = plan.roomList[i];
                    objList.Add(room);
                }
            }

            return objList;
        }

        //创建实体
        public IEnumerator DelayBuild()
        {
            // For rmk loads, rooms on every plan of the first building are regenerated before any
            // object is collected or built.
            if (LoadFromRMK && World.current.buildingList.Count > 0)
            {
                Building building = World.current.buildingList[0];
                int childCount = building.planList.Count;
                for (int i = 0; i < childCount; i++)  //重新生成房间
                {
                    FloorPlan floorPlan = building.planList[i];
                    ReGenerateAllRooms.GenerateAllRooms(floorPlan);
                }
            }

            // Progress for this step is mapped into the current init step's range, as in
            // DelayLoadJson.
            BaseApp.StepInfo stepInfo = BaseApp.Instance.initSteps[BaseApp.Instance.curStepIdx];
            BuildProg = 0;
            //创建实体
            List<BaseObject> objs = new List<BaseObject>();
            //添加 并且得到加载总体数量
            objs.Add(World.current);
            // The world's own plan comes right after the world and before any building.
            objs.Add(World.current.plan);
            for (int i = 0; i < World.current.buildingList.Count; i++)
            {
                Building building = World.current.buildingList[i];
                objs.Add(building);
                for (int j = 0; j < building.planList.Count; j++)
                {
                    FloorPlan plan = building.planList[j];
                    objs.Add(plan);

                    //楼层内的对象

                    objs.AddRange(GetFloorPlanChildren(plan));

                }
            }
            float allElapseTime = 0;
            float elapseTime = 0;
            //开始 build
            for (int i = 0; i < objs.Count; i++)
            {
                // Taken before object i is built, so the value reaches 1 only after the loop.
                BuildProg = i / (float)objs.Count;
                BaseObject obj = objs[i];
                // Worlds, buildings and floor plans build through BuildSelf; walls, matched by
                // tag, build and then their door and window info; everything else uses Build.
                if (obj.ClsID == (int)E_BaseObjClsID.Building)
                {
                    Building building = obj as Building;
                    building.BuildSelf();
                }
                else if (obj.ClsID == (int)E_BaseObjClsID.World)
                {
                    World world = obj as World;
                    world.BuildSelf();
                }
                else if (obj.ClsID == (int)E_BaseObjClsID.FloorPlan)
                {
                    FloorPlan plan = obj as FloorPlan;
                    plan.BuildSelf();
                    if (plan.loadVersion02) { ReGenerateAllRooms.GenerateAllRooms(plan); plan.loadVersion02 = false; } // old files (0.1-0.3): rooms from the walls, as FloorPlan.Build does
                }
                else if (obj.CompareTag("Wall"))   //墙壁需要特殊处理
                {
                    obj.Build();
                    Wall wall = obj as Wall;
                    // Door and window info is built only after the wall itself has been built.
                    wall.BuildAboutDoorOrWinsInfo();
                }
                else
                {
                    obj.Build();
                }

                allElapseTime += Time.fixedDeltaTime;
                elapseTime += Time.fixedDeltaTime;
                // Pacing uses a 0.5 threshold and yields only one fixed update. With
                // fixedDeltaTime 0.03 it pauses on every 17th object.
                if (elapseTime > 0.5f)
                {
                    elapseTime = 0;
                    float percent = stepInfo.basePercent + BuildProg * stepInfo.spacingPercent;
                    BaseApp.Instance.ShowProgress(stepInfo.descript, percent); ;
                    yield return new WaitForFixedUpdate();
                }
            }

            BuildProg = 1f;
            yield return new WaitForFixedUpdate();
        }

        /// <summary>
        /// Camera keys are written only when no building is current. Otherwise the save has no
        /// CamPos, CamRot or Target, and a load falls back to defaults.
        /// </summary>
        private void SaveCameraToJson(JsonWriter jsonWriter)
        {
            //保存定位信息
            if(Building.current == null)
            {
                jsonWriter.WritePropertyName("CamPos");
                jsonWriter.Write(StringConverter.ToString(Camera.main.transform.position));

                jsonWriter.WritePropertyName("CamRot");
                jsonWriter.Write(StringConverter.ToString(Camera.main.transform.rotation));

                jsonWriter.WritePropertyName("Target");
                jsonWriter.Write(StringConverter.ToString(OrbitCamera.Instance.target.transform.position));
            }
        }

        private void LoadCameraFromJson(JsonData jsonData)
        {
            //兼容老的数据
            camFitPos = Vector3.zero;
            // Values are reset first, so a file without camera keys does not inherit the previous
            // load's camera.
            camFitRot = Quaternion.identity;
            camTarget = Vector3.zero;

            //读取定位信息
            if (jsonData.Inst_Object.ContainsKey("CamPos"))
            {
                camFitPos = StringConverter.ParseVector3(jsonData.Inst_Object["CamPos"].ToString());
            }

            if (jsonData.Inst_Object.ContainsKey("CamRot"))
            {
                camFitRot = StringConverter.ParseQuaternion(jsonData.Inst_Object["CamRot"].ToString());
            }

            if (jsonData.Inst_Object.ContainsKey("Target"))
            {
                camTarget = StringConverter.ParseVector3(jsonData.Inst_Object["Target"].ToString());
            }
        }
    }

}
