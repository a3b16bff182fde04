/*
 * Builds a tree from LitJson data (a world holding one building, which holds floor plans) and
 * flattens it back into nested string-keyed dictionaries. Construction walks downward: the world
 * passes its whole data to a single building, which parses each entry's "json" string into a floor
 * plan. GetConvertData walks the same tree: each node adds its own fields, then a child dictionary
 * keyed by each child's ID. ID-repeat checks go upward through parents until a node that overrides
 * the check, such as a building, answers from its floors.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CBase
    {
        protected string mID;
        protected string mName;
        protected string mCls;
        protected CBase mParent;
        protected JsonData mData;

        public CBase() { }
        public CBase(string id, JsonData data, CBase parent)
        {
            mID = id;
            // The name key is optional; without it mName stays null and GetConvertData leaves
            // "name" out.
            if (data.Inst_Object.ContainsKey("name"))
            {
                mName = data["name"].ToString();
            }
            mParent = parent;
            mData = data;
        }
        public string ID
        {
            get { return mID; }
        }
        /// <summary>
        /// 将一些基本数据转化为字典，内部接口
        /// </summary>
        /// <param name="data"></param>
        public virtual void GetConvertData(ref Dictionary<string, System.Collections.IEnumerable> data)
        {
            // Dictionary.Add throws on an existing key, so each node needs a fresh target
            // dictionary; the callers below create a new one per child.
            if(!string.IsNullOrEmpty(mName)){
                data.Add("name", mName);
            }
            data.Add("cls", mCls);
        }
        /// <summary>
        /// 递归判断，避免给下级子节点赋值与上级重复的id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual bool IsIDRepeat(string id)
        {
            // Base nodes defer to their parent, so the recursion ends only at a node that
            // overrides this method, such as CBuilding.
            return mParent.IsIDRepeat(id);
        }
    }
    public class CWorld : CBase
    {
         List<CBuilding> mBuildings = new List<CBuilding>();

        public CWorld(string id, JsonData data)
        {
            mCls = "World";
            mName = "World";
            mID = ObjectManager.Instance.GenObjectID();
            mData = data;
            // The whole world data goes to one building, which treats every top-level entry as a
            // floor.
            mBuildings.Add(new CBuilding(ObjectManager.Instance.GenObjectID(), mData, this));
        }
        public override void GetConvertData(ref  Dictionary<string, System.Collections.IEnumerable> data)
        {
            base.GetConvertData(ref data);
            // Each building is written under "buildings" with its ID as key and its own fresh
            // dictionary as value.
            if (mBuildings.Count > 0)
            {
                Dictionary<string, System.Collections.IEnumerable> buildingsDic = new Dictionary<string, System.Collections.IEnumerable>();
                for (int i = 0; i < mBuildings.Count; i++)
                {
                    Dictionary<string, System.Collections.IEnumerable> dic = new Dictionary<string, System.Collections.IEnumerable>();
                    mBuildings[i].GetConvertData(ref  dic);
                    buildingsDic.Add(mBuildings[i].ID, dic);
                }
                data.Add("buildings", buildingsDic);
            }

            // A fixed floor-plan entry is added on every call under a newly generated ID, so two
            // calls give different keys.
            Dictionary<string, System.Collections.IEnumerable> floorPlan = new Dictionary<string, System.Collections.IEnumerable>();
            Dictionary<string, System.Collections.IEnumerable> floorPlanDic = new Dictionary<string, System.Collections.IEnumerable>();
            floorPlan.Add("name", "FloorPlan");
            floorPlan.Add("cls", "FloorPlan");
            floorPlan.Add("offset", "-0.2");
            floorPlanDic.Add(ObjectManager.Instance.GenObjectID(),floorPlan);
            data.Add("floorPlan", floorPlanDic);
        }
    }
    /// <summary>
    /// 建筑区域
    /// </summary>
    public class CBuilding : CBase
    {
        private List<CFloorPlan> mFloorPlanList = new List<CFloorPlan>();
        public CBuilding(string id, JsonData data, CBase parent)
        {
            mID = id;
            mName = "建筑";
            mCls = "Building";
            mData = data;
            mParent = parent;
            //解析所有楼层
            float offset = 0;
            // Each top-level entry must hold a "json" field whose text is parsed again as JSON; an
            // entry that parses to an object with no keys creates no floor and takes no generated
            // ID.
            foreach (KeyValuePair<string, JsonData> item in mData.Inst_Object)
            {
                JsonData floorData = JsonMapper.ToObject(item.Value["json"].ToString());
                if (floorData.Inst_Object != null && floorData.Inst_Object.Keys.Count > 0)
                {
                    CFloorPlan floor = new CFloorPlan(ObjectManager.Instance.GenObjectID(), floorData, this);
                    mFloorPlanList.Add(floor);
                    // Parse runs before Height is read, and offset adds up each added floor's
                    // Height so floors stack: heights 3 and 3.5 give offsets 0 and 3, leaving 6.5
                    // for a next floor.
                    floor.Parse();
                    floor.Offset = offset;
                    offset += floor.Height;
                }
            }
        }

        //默认体积值
        private static string DefaultVolume = "20.000 3.000 20.000";
        //中心位置
        private static string DefaultPos = "0 0 0";
        public override void GetConvertData(ref Dictionary<string, IEnumerable> data)
        {
            base.GetConvertData(ref data);
            // Volume and position are always the fixed defaults above, whatever the parsed floors
            // contain.
            data.Add("volume", DefaultVolume);
            data.Add("pos", DefaultPos);
            if (mFloorPlanList.Count > 0)
            {
                Dictionary<string, System.Collections.IEnumerable> floorDic = new Dictionary<string, System.Collections.IEnumerable>();
                for (int i = 0; i < mFloorPlanList.Count; i++)
                {
                    CFloorPlan floor = mFloorPlanList[i];
                    Dictionary<string, System.Collections.IEnumerable> dic = new Dictionary<string, System.Collections.IEnumerable>();
                    floor.GetConvertData(ref  dic);
                    floorDic.Add(floor.ID, dic);
                }
                data.Add("floorPlans", floorDic);
            }
        }
        /// <summary>
        /// Ends the upward recursion without asking the parent: returns true as soon as any floor
        /// finds the ID, and false when none does or there are no floors.
        /// </summary>
        public override bool IsIDRepeat(string id)
        {
            for (int i = 0; i < mFloorPlanList.Count; i++)
            {
                CFloorPlan floor = mFloorPlanList[i];
                if (floor.GetObjByID(id) != null)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
