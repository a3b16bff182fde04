/*
 * Splits a wall at several positions into consecutive pieces. The constructor sorts the positions
 * along the wall and turns each gap between the wall's ends and the sorted points into a
 * CmdCreateWall. Execute runs those commands and recreates each opening of the old wall on the
 * piece that contains it. It then builds the pieces and their corners and destroys the old wall
 * last. A command restored by FromJson has no destroy command yet, so Execute first completes it
 * the way the constructor would.
 */
using UnityEngine;
using LitJson;

using System.Collections.Generic;

namespace Dranonor
{
    /// <summary>
    /// Cmd split wall by position list.CS
    /// </summary>
    public class CmdSplitWallByPosList : BaseCommand
    {
        private string mWallID;
        //删除命令
        private CmdDestroyWall mDesWallCmd;
        //实际创建墙壁的点
        private List<Vector3> mPosList = new List<Vector3>();
        //生成墙壁命令
        private List<CmdCreateWall> mCmds = new List<CmdCreateWall>();
        //生成墙壁的结果
        private List<Wall> mNewWalls = new List<Wall>();
        public static string CmdName = "SplitWallByPosList";

        public CmdSplitWallByPosList() { }
        /// <summary>
        /// Initializes a new instance of the <see cref="Dranonor.CmdSplitWallByPosList"/> class.
        /// </summary>
        /// <param name="wall">Wall.</param>
        /// <param name="posList">Position list.</param>
        public CmdSplitWallByPosList(Wall wall, List<Vector3> posList)
        {
            mWallID = wall.ID;
            //按照方向排序方向排序
            mPosList = SortPosByWall(wall, posList);
            // Pieces are planned here from the sorted list, so mCmds already holds them before any
            // Execute.
            SplitWall(wall, mPosList);
            mDesWallCmd = new CmdDestroyWall(wall.ID);
        }




        public List<Wall> GetResult() { return mNewWalls; }

        public override void Execute()
        {
            // mDesWallCmd is null only after the parameterless constructor and FromJson. Pieces
            // are planned again only when the JSON carried no cWCmds.
            if (mDesWallCmd == null) //from JSON: as the constructor
            {
                Wall wall = ObjectManager.Instance.FindObject<Wall>(mWallID);
                if (mCmds.Count == 0) SplitWall(wall, mPosList = SortPosByWall(wall, mPosList));
                mDesWallCmd = new CmdDestroyWall(wall);
            }
            //创建命令
            for (int i = 0; i < mCmds.Count; i++)
            {
                mCmds[i].Execute();
                // mNewWalls grows on each Execute and is emptied by UnExecute.
                mNewWalls.Add(mCmds[i].GetResult());
            }
            // The old wall is still present here, because it is destroyed only at the end of
            // Execute.
            Wall oldWall = ObjectManager.Instance.FindObject<Wall>(mWallID);
            //原始墙壁的洞口  

            int count = oldWall.doorOrWindowRoot.childCount;
            //创建洞口
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    DoorOrWindow one = oldWall.doorOrWindowRoot.GetChild(i).GetComponent<DoorOrWindow>();
                    //该洞口应该属于一个新的墙壁
                    for (int j = 0; j < mNewWalls.Count; j++)
                    {
                        Wall w = mNewWalls[j];
                        // Each opening is recreated with a fresh ID and the old opening's
                        // decoration on the first piece that contains its position. These create
                        // commands are executed directly and not stored in mCmds.
                        if (w.IsPointOnWall(one.transform.position))
                        {
                            //创建在该墙上创建DW 
                            BaseCommand createDwcmd = new CmdCreateDoorOrWin(ObjectManager.Instance.GenObjectID(),
                                one.Position, w.ID, one.GetDecorateParam());
                            createDwcmd.Execute();
                            break;
                        }
                    }

                }
            }
            //创建完墙洞口之后再构造角点 
            for (int i = 0; i < mNewWalls.Count; i++)
            {
                Wall one = mNewWalls[i];
                // Corners, opening data and wall geometry are built only after the openings exist
                // on the pieces.
                one.StartCorner.Build();
                one.EndCorner.Build();
                one.BuildAboutDoorOrWinsInfo();
                one.Build();
            }
            //最后删除原始墙壁 
            mDesWallCmd.Execute();
        }

        public override void UnExecute()
        {
            //1.所有墙壁的删除
            for (int i = 0; i < mCmds.Count; i++)
            {
                // Pieces are removed before the original wall is restored.
                mCmds[i].UnExecute();
            }
            //2.创建原始墙壁 
            mDesWallCmd.UnExecute();
            mNewWalls.Clear();
        }

        //////////////////////////////////////////////////////////////////////////////////
        //根据墙的方向对点排序
        private List<Vector3> SortPosByWall(Wall wall, List<Vector3> posList)
        {
            //只有一个点的情况 
            if (posList.Count < 2) return posList;
            // Reached only with two or more points; with fewer, the input list itself is returned
            // unchanged. Only straight or prefab walls are accepted, and any other type throws.
            List<Vector3> posSortList = new List<Vector3>();
            //直线墙 
            if (wall is StraightManualWall || wall is PrefabWall)
            {

                // Insertion sort along the wall direction: each point goes before the first sorted
                // point it lies behind (negative dot product), or at the end. Example with
                // direction +x and x-values 3, 1, 2: [3], then 1−3 < 0 gives [1, 3], then 2−1 ≥ 0
                // and 2−3 < 0 gives [1, 2, 3].
                Vector3 wallDir = wall.GetDirection();
                //排入第一个点
                posSortList.Add(posList[0]);
                for (int i = 1; i < posList.Count; i++)
                {
                    int index = -1;
                    for (int j = 0; j < posSortList.Count; j++)
                    {
                        Vector3 p = posList[i] - posSortList[j];
                        //表示p方向和wall方向不一致，需要插入j前 
                        if (Vector3.Dot(p, wallDir) < 0)
                        {
                            index = j;
                            break;
                        }
                    }
                    if (index != -1)
                    {
                        posSortList.Insert(index, posList[i]);
                    }
                    else
                    {
                        posSortList.Add(posList[i]);
                    }
                }
            }
            else
            {
                throw new System.Exception(wall.name + "is not wall type!");
            }
            return posSortList;
        }

        private void SplitWall(Wall wall, List<Vector3> posList)
        {
            // Every piece is planned with the decoration read once from the old wall.
            WallDecorateParam param = wall.GetDecorateParam();
            for (int i = 0; i < posList.Count; i++)
            {
                // Example: a wall from x=0 to x=10 split at 3 and 7 gives 0–3 (from the start
                // corner), 3–7, and 7–10 (to the end corner's position). Any piece of length 0.01
                // or less is skipped, such as one next to a point lying on an end.
                Vector3 start = posList[i];
                if (i == 0)
                {
                    //说明起点和第一个点不同
                    if (Vector3.Distance(wall.PathPoints[0], start) > 0.01f)
                    {
                        //创建一段 
                        mCmds.Add(new CmdCreateWall(wall.StartCorner, posList[i], wall.ParentObject, param, true));
                    }
                }
                Vector3 s = start;
                Vector3 e;
                if (i == posList.Count - 1)
                {
                    //要么创建一段到最后 
                    e = wall.EndCorner.Position;
                }
                else
                {
                    e = posList[i + 1];
                }
                if (Vector3.Distance(s, e) > 0.01f)
                {
                    mCmds.Add(new CmdCreateWall(s, e, wall.ParentObject, param, true));
                }

            }
        }

        /// <summary>
        /// The sorted positions are always written, and the piece commands only when there are any.
        /// FromJson reads both back the same way.
        /// </summary>
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("id");
            writer.Write(mWallID);
            writer.WritePropertyName("posList");
            writer.WriteArrayStart();
            for (int i = 0; i < mPosList.Count; i++)
            {
                writer.Write(StringConverter.ToString(mPosList[i]));
            }
            writer.WriteArrayEnd();
            if (mCmds.Count > 0)
            {
                writer.WritePropertyName("cWCmds");
                writer.WriteArrayStart();
                for (int i = 0; i < mCmds.Count; i++)
                {
                    writer.Write(mCmds[i].ToJson());
                }
                writer.WriteArrayEnd();
            }

            writer.WriteObjectEnd();
            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            mCmds.Clear();
            mPosList.Clear();
            mWallID = jsonData["id"].ToString();
            mNewWalls.Clear();
            JsonData posList = jsonData["posList"];
            for (int i = 0; i < posList.Count; i++)
            {
                JsonData p = posList[i];
                mPosList.Add(StringConverter.ParseVector3(p.ToString()));
            }
            // Without cWCmds, mCmds stays empty and Execute plans the pieces again from the stored
            // positions.
            if (jsonData.ContainsKey("cWCmds"))
            {
                JsonData newcmds = jsonData["cWCmds"];
                for (int i = 0; i < newcmds.Count; i++)
                {
                    CmdCreateWall createWall = new CmdCreateWall();
                    createWall.FromJson(JsonMapper.ToObject(newcmds[i].ToString()));
                    mCmds.Add(createWall);
                }
            }
        }
    }
}
