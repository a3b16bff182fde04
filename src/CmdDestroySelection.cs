/*
 * Deletes every selected object by building one destroy command per object, chosen by its tag or
 * class ID, and running them as a batch. The constructor walks the selection twice so that the
 * door and window commands sit at the front of mCmds and run before the wall and corner commands.
 * Execute clears the selection and runs each command in order. When a wall or corner was among the
 * objects, it also appends and runs a room regeneration command. UnExecute undoes the commands in
 * reverse and reselects the original objects; ToJson and FromJson store the IDs and the nested
 * commands by their cmd names.
 */
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    /// <summary>
    /// 删除当前场景中所有选中的对象
    /// </summary>
    class CmdDestroySelection : BaseCommand
    {
        /// <summary>
        /// IDs of every selected object, used only to reselect them after undo.
        /// </summary>
        private List<string> mIDList = new List<string>();

        private List<BaseCommand> mCmds = new List<BaseCommand>();

        /// <summary>
        /// Set when a wall or wall corner is deleted. It is not serialized, so a command rebuilt
        /// from JSON relies on the CmdGenerateAllRooms entry already stored in its list.
        /// </summary>
        private bool mGenerateRooms;

        public CmdDestroySelection()
        {
            for (int i = 0; i < Selector.Instance.SelectedList.Count; ++i)
            {
                BaseObject bo = Selector.Instance.SelectedList[i].GetComponent<BaseObject>();
                if(bo.CompareTag("DoorOrWindow"))
                {
                    mCmds.Add(new CmdDestroyDoorOrWin(bo.ID));
                }
            }

            for (int i = 0; i < Selector.Instance.SelectedList.Count; ++i)
            {
                BaseObject bo = Selector.Instance.SelectedList[i].GetComponent<BaseObject>();
                mIDList.Add(bo.ID);
                if (bo.CompareTag("Wall"))
                {
                    mCmds.Add(new CmdDestroyWall(bo.ID));
                    mGenerateRooms = true;
                }
                else if (bo.CompareTag("WallCorner"))
                {
                    mCmds.Add(new CmdDestroyWallCorner(bo.ID));
                    mGenerateRooms = true;
                }
                else if (bo.ClsID == ObjectFactory.CLSID_DOORORWINDOW)
                {
                    // doors and windows: already added by the first loop (a second command undid the door twice)
                }
                else if (bo.ClsID == ObjectFactory.CLSID_PIPELINE)  //燃气管道
                {
                    mCmds.Add(new CmdDestroyPipeLine(bo.ID));
                }
                else if (bo.ClsID == ObjectFactory.CLSID_LEAKWATERLINE)  //漏水管线
                {
                    mCmds.Add(new CmdDestroyLeakWaterLine(bo.ID));
                }
                else if (bo.ClsID == ObjectFactory.CLSID_ROUTE)  //风管线
                {
                    mCmds.Add(new CmdDestroyRoute(bo.ID));
                }
                else if (bo.ClsID == ObjectFactory.CLSID_LOFTPOINT) // Loft构成的管线
                {
                  // The parent must be a Loft, or the cast yields null and reading PipePoints
                  // throws.
                  Loft parentLoft = bo.ParentObject as Loft;
                  // With exactly two points, the command for the parent's class destroys the whole
                  // parent line instead of removing one point; a parent whose ClsID matches none
                  // of the three classes gets no command.
                  if (parentLoft.PipePoints.Count == 2)
                  {
                    if (parentLoft.ClsID == ObjectFactory.CLSID_ROUTE)
                    {
                      mCmds.Add(new CmdDestroyRoute(parentLoft.ID));
                    }
                    else if(parentLoft.ClsID == ObjectFactory.CLSID_PIPELINE)
                    {
                      mCmds.Add(new CmdDestroyPipeLine(parentLoft.ID));
                    }
                    else if(parentLoft.ClsID == ObjectFactory.CLSID_LEAKWATERLINE)
                    {
                      mCmds.Add(new CmdDestroyLeakWaterLine(parentLoft.ID));
                    }
                  }
                  else
                  {
                    mCmds.Add(new CmdDelLoftPoint(bo.ID));
                  }
                }
                else if (bo.ClsID == ObjectFactory.CLSID_TEXT3D) //说明是文字标识物体
                {
                    mCmds.Add(new CmdDestoryText3D(bo.ID));
                }
                else
                {
                    mCmds.Add(new CmdDestroyObject(bo));
                }
            }
        }

        public static string CmdName = "DestroySelection";

        public override void Execute()
        {
            //清除当前选择的所有物体
            Selector.Instance.ClearSelection();

            for (int i = 0; i < mCmds.Count; ++i)
            {
                mCmds[i].Execute();
            }

            // the rooms are found again once the walls are gone, as WallMenu's Delete does
            if (mGenerateRooms)
            {
                // The flag is reset and the command stays in mCmds, so a redo reruns it in the
                // loop above instead of appending a second one, and UnExecute undoes it first.
                mGenerateRooms = false;
                mCmds.Add(new CmdGenerateAllRooms(FloorPlan.current));
                mCmds[mCmds.Count - 1].Execute();
            }
        }

        public override void UnExecute()
        {
            // Reverse order undoes the room regeneration first and the door and window deletions
            // last, mirroring Execute.
            for (int i = mCmds.Count - 1; i > -1; --i)
            {
                mCmds[i].UnExecute();
            }

            for (int i = 0; i < mIDList.Count; ++i)
            {
                // Objects that do not come back after undo are skipped when reselecting.
                BaseObject bo = ObjectManager.Instance.FindObject<BaseObject>(mIDList[i]);
                if (bo != null)
                    Selector.Instance.Select(bo.gameObject);
            }
        }

        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();

            writer.WriteObjectStart();

            writer.WritePropertyName("cmd");
            writer.Write(CmdName);

            writer.WritePropertyName("mIDList");
            writer.WriteArrayStart();
            for (int i = 0; i < mIDList.Count; i++)
            {
                writer.Write(mIDList[i]);
            }
            writer.WriteArrayEnd();

            // The nested commands go under the "newObjList" key, and FromJson reads the same key.
            writer.WritePropertyName("newObjList");
            writer.WriteArrayStart();
            for (int i = 0; i < mCmds.Count; i++)
            {
                writer.Write(mCmds[i].ToJson());
            }
            writer.WriteArrayEnd();

            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            mIDList.Clear();
            mCmds.Clear();

            JsonData mIDJd = jsonData["mIDList"];
            for (int i = 0; i < mIDJd.Count; i++)
            {
                JsonData jd = mIDJd[i];
                mIDList.Add(jd.ToString());
            }

            JsonData newObjJd = jsonData["newObjList"];

            for (int i = 0; i < newObjJd.Count; i++)
            {
                // Each element is a JSON string holding one nested command; it is parsed again and
                // dispatched on its "cmd" value to an empty instance of the matching class.
                JsonData jd = JsonMapper.ToObject(newObjJd[i].ToString());
                BaseCommand avatar = null;
                string name = jd["cmd"].ToString();

                //反序列
                if (name == CmdDestroyWall.CmdName)
                {
                    avatar = new CmdDestroyWall();
                }
                else if (name == CmdDestroyDoorOrWin.CmdName)
                {
                    avatar = new CmdDestroyDoorOrWin();
                }
                else if (name == CmdGenerateAllRooms.CmdName)
                {
                    avatar = new CmdGenerateAllRooms();
                }
                else if (name == CmdDestroyWallCorner.CmdName)
                {
                    avatar = new CmdDestroyWallCorner();
                }
                else if (name == CmdDestroyRoute.CmdName)
                {
                    avatar = new CmdDestroyRoute();
                }
                else if (name == CmdDestroyPipeLine.CmdName)
                {
                    avatar = new CmdDestroyPipeLine();
                }
                else if (name == CmdDestroyLeakWaterLine.CmdName)
                {
                    avatar = new CmdDestroyLeakWaterLine();
                }
                else if (name == CmdDelLoftPoint.CmdName)
                {
                    avatar = new CmdDelLoftPoint();
                }
                else if (name == CmdDestoryText3D.CmdName)
                {
                    avatar = new CmdDestoryText3D();
                }
                else if (name == CmdDestroyObject.CmdName)
                {
                    avatar = new CmdDestroyObject();
                }
               
                avatar.FromJson(jd);

                mCmds.Add(avatar);
            }
        }
    }
}
