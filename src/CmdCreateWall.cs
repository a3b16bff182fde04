/*
 * Defines four undoable wall-editing commands: create a wall, move a wall corner, destroy a wall,
 * and destroy a corner together with every wall attached to it. Each command records IDs and
 * snapshot data when it is built or in FromJson, works on live objects through ObjectManager in
 * Execute, and reverses that work in UnExecute. After each geometry change, the affected corners
 * call ReBuildAllWalls so the walls meeting there are rebuilt. ToJson and FromJson round-trip each
 * command through a JSON object whose "cmd" property holds its CmdName. Destroying a corner reuses
 * the destroy-wall command, one instance per attached wall.
 */
using System;
using UnityEngine;
using LitJson;
using System.Collections.Generic;

namespace Dranonor
{
/// <summary>
/// Cmd create wall.
/// </summary>
public class CmdCreateWall : BaseCommand
{
    /// <summary>
    /// ID of the wall to create. Execute passes it to CreateObject and UnExecute looks the wall up
    /// by it, so both refer to the same object on every redo.
    /// </summary>
    private string id;
    /// <summary>
    /// When a corner is given only as a position, a fresh ID is generated here at construction. A
    /// corner created in Execute then gets the same ID on every redo or JSON replay.
    /// </summary>
    private string startCornerID;
    private string endCornerID;
    /// <summary>
    /// Corner positions. Execute reads them only when a corner cannot be found by its stored ID.
    /// </summary>
    private Vector3 startCornerPos;
    private Vector3 endCornerPos;
    /// <summary>
    /// Set by Execute and returned by GetResult.
    /// </summary>
    private Wall wall;
    private string floorID;
    /// <summary>
    /// When true, Execute first tries to reuse an existing floor-plan corner at the stored position
    /// before creating a new corner.
    /// </summary>
    private bool mFindFitCorner;
    /// <summary>
    /// Execute uses only one source per run. A non-null decorate parameter builds a fresh wall;
    /// otherwise the wall is restored from mMem.
    /// </summary>
    private WallDecorateParam mDecoreteParam;
    /// <summary>
    /// Wall snapshot, set only by the memento constructor or by FromJson.
    /// </summary>
    private IMemento mMem;

    /// <summary>
    /// Written as the "cmd" property by ToJson.
    /// </summary>
    public static string CmdName = "CreateWall";

    /// <summary>
    /// Left empty for deserialization; FromJson fills the fields.
    /// </summary>
    public CmdCreateWall() {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Dranonor.CmdCreateWall"/> class.
    /// </summary>
    public CmdCreateWall(Vector3 startPos, Vector3 endPos, BaseObject floor, WallDecorateParam param) {
        // Both ends are free positions, so new IDs are generated for the wall and for both
        // corners.
        _CmdCreateWall(startPos, endPos, floor, param, true);
    }

    public CmdCreateWall(Vector3 startPos, Vector3 endPos, BaseObject floor, WallDecorateParam param, bool findFitCorner)
    {
        _CmdCreateWall(startPos, endPos, floor, param, findFitCorner);
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="Dranonor.CmdCreateWall"/> class.
    /// </summary>
    public CmdCreateWall(Vector3 startPos, WallCorner endCorner, BaseObject floor, WallDecorateParam param) {
        // Only the start corner is new; the end corner's ID is taken from the existing corner
        // object.
        _CmdCreateWall(ObjectManager.Instance.GenObjectID(), startPos, endCorner, floor, param, true);
    }

    public CmdCreateWall(Vector3 startPos, WallCorner endCorner, BaseObject floor, WallDecorateParam param, bool findFitCorner)
    {
        _CmdCreateWall(ObjectManager.Instance.GenObjectID(), startPos, endCorner, floor, param, findFitCorner);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Dranonor.CmdCreateWall"/> class.
    /// </summary>
    public CmdCreateWall(string newID, Vector3 startPos, WallCorner endCorner, BaseObject floor, WallDecorateParam param) {
        _CmdCreateWall(newID, startPos, endCorner, floor, param, true);
    }

    public CmdCreateWall(string newID, Vector3 startPos, WallCorner endCorner, BaseObject floor, WallDecorateParam param, bool findFitCorner)
    {
        _CmdCreateWall(newID, startPos, endCorner, floor, param, findFitCorner);
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="Dranonor.CmdCreateWall"/> class.
    /// </summary>
    public CmdCreateWall(WallCorner startCorner, Vector3 endPos, BaseObject floor, WallDecorateParam param) {
        _CmdCreateWall(ObjectManager.Instance.GenObjectID(), startCorner, endPos, floor, param, true);
    }

    public CmdCreateWall(string newID, WallCorner startCorner, Vector3 endPos, BaseObject floor, WallDecorateParam param) {
        _CmdCreateWall(newID, startCorner, endPos, floor, param, true);
    }
    public CmdCreateWall(WallCorner startCorner, Vector3 endPos, BaseObject floor,  WallDecorateParam param, bool findFitCorner)
    {
        _CmdCreateWall(ObjectManager.Instance.GenObjectID(), startCorner, endPos, floor, param, findFitCorner);
    }

    public CmdCreateWall(string newID, WallCorner startCorner, Vector3 endPos, BaseObject floor, WallDecorateParam param, bool findFitCorner)
    {
        _CmdCreateWall(newID, startCorner, endPos, floor, param, findFitCorner);
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="Dranonor.CmdCreateWall"/> class.
    /// </summary>
    public CmdCreateWall(WallCorner startCorner, WallCorner endCorner, BaseObject floor, WallDecorateParam param)
    {
        // Both corners already exist, so the fit-corner lookup is switched off. The positions are
        // copied so that ToJson can write them.
        id = ObjectManager.Instance.GenObjectID();
        startCornerID = startCorner.ID;
        endCornerID = endCorner.ID;
        startCornerPos = startCorner.Position;
        endCornerPos = endCorner.Position;
        floorID = floor.ID;
        mFindFitCorner = false;
        mDecoreteParam = param;
    }

    public CmdCreateWall(string newID, WallCorner startCorner, WallCorner endCorner, BaseObject floor, WallDecorateParam param)
    {
        id = newID;
        startCornerID = startCorner.ID;
        endCornerID = endCorner.ID;
        startCornerPos = startCorner.Position;
        endCornerPos = endCorner.Position;
        floorID = floor.ID;
        mFindFitCorner = false;
        mDecoreteParam = param;
    }

    /// <summary>
    /// Memento-based creation. mDecoreteParam stays null, so Execute restores the wall from mem,
    /// and the floor is the memento's parent.
    /// </summary>
    public CmdCreateWall(string newID, IMemento mem) {
        id = newID;
        mMem = mem;
        floorID = mMem.GetParentID();
    }

    /// <summary>
    /// Returns null until Execute has run.
    /// </summary>
    public Wall GetResult()
    {
        return wall;
    }

    /// <summary>
    /// Three IDs are generated here: one for the wall and one for each corner.
    /// </summary>
    public void _CmdCreateWall(Vector3 startPos, Vector3 endPos, BaseObject floor, WallDecorateParam param, bool findFitCorner)
    {
        id = ObjectManager.Instance.GenObjectID();
        floorID = floor.ID;
        startCornerPos = startPos;
        endCornerPos = endPos;
        startCornerID = ObjectManager.Instance.GenObjectID();
        endCornerID = ObjectManager.Instance.GenObjectID();
        mDecoreteParam = param;
        mFindFitCorner = findFitCorner;
    }
    public void _CmdCreateWall(string newID, Vector3 startPos, WallCorner endCorner, BaseObject floor, WallDecorateParam param, bool findFitCorner)
    {
        id = newID;
        floorID = floor.ID;
        startCornerPos = startPos;
        // endCornerPos is not set here and keeps its current value. Execute reads it only if no
        // corner is found under endCornerID.
        startCornerID = ObjectManager.Instance.GenObjectID();
        endCornerID = endCorner.ID;
        mDecoreteParam = param;
        mFindFitCorner = findFitCorner;
    }
    /// <summary>
    /// Mirror of the previous overload: the start corner is existing, the end corner gets a new ID,
    /// and startCornerPos is not set.
    /// </summary>
    public void _CmdCreateWall(string newID, WallCorner startCorner, Vector3 endPos, BaseObject floor, WallDecorateParam param, bool findFitCorner)
    {
        id = newID;
        floorID = floor.ID;
        startCornerID = startCorner.ID;
        endCornerPos = endPos;
        endCornerID = ObjectManager.Instance.GenObjectID();
        mFindFitCorner = findFitCorner;
        mDecoreteParam = param;
    }

    /// <summary>
    /// Execute this instance.
    /// </summary>
    public override void Execute()
    {
        BaseObject floor = ObjectManager.Instance.FindObject<BaseObject>(floorID);
        // Fresh-build branch. Each corner is first looked up by its stored ID. If missing and
        // mFindFitCorner is set, the floor plan is asked for a corner at the stored position. If
        // still missing, a corner is created with the stored ID. For example, a wall ending where
        // a corner already sits reuses that corner with fit on, but gets a second corner at the
        // same spot with fit off.
        if (mDecoreteParam != null)
        {
            wall = ObjectManager.Instance.CreateObject(id, floor, mDecoreteParam.Type) as Wall;
            // The GameObject is named after the decorate type.
            wall.name = mDecoreteParam.Type;
            FloorPlan fp = Util.GetFloorPlan(floor);
            WallCorner startCorner = ObjectManager.Instance.FindObject<WallCorner>(startCornerID);
            WallCorner endCorner = ObjectManager.Instance.FindObject<WallCorner>(endCornerID);
            if (startCorner == null)
            {
                if (mFindFitCorner)
                {
                    startCorner = fp.GetWallCornerByPos(startCornerPos);
                }
                if (startCorner == null)
                {
                    startCorner = WallCorner.Create(startCornerID, startCornerPos, floor);
                }
            }
            if (endCorner == null)
            {
                if (mFindFitCorner)
                {
                    endCorner = fp.GetWallCornerByPos(endCornerPos);
                }
                if (endCorner == null)
                {
                    endCorner = WallCorner.Create(endCornerID, endCornerPos, floor);
                }

            }
            wall.StartCorner = startCorner;
            wall.EndCorner = endCorner;
            wall.SetWallDecorateParam(mDecoreteParam);

            // Both corners rebuild the walls meeting at them. The length label is positioned
            // afterwards, once the geometry is final.
            endCorner.ReBuildAllWalls();
            startCorner.ReBuildAllWalls();
            wall.UpdateLenTextPos();

        }
        else
        {
            // Restore branch. The wall class comes from the memento type, and the rebuilds use the
            // corners the wall holds after RestoreMemento.
            wall = ObjectManager.Instance.CreateObject(id, floor, mMem.MementoType()) as Wall;
            wall.RestoreMemento(mMem);
            wall.StartCorner.ReBuildAllWalls();
            wall.EndCorner.ReBuildAllWalls();
            wall.UpdateLenTextPos();
        }
        
    }

    /// <summary>
    /// Uns the execute.
    /// </summary>
    public override void UnExecute()
    {
        // Corners are read before the wall is destroyed, since afterwards they can no longer be
        // reached through the wall.
        Wall targetWall = ObjectManager.Instance.FindObject<Wall>(id);
        WallCorner startCorner = targetWall.StartCorner;
        WallCorner endCorner = targetWall.EndCorner;
        ObjectManager.Instance.DestroyObject(id);
        // Corners tagged "Finish" are not rebuilt; every other corner rebuilds its remaining
        // walls.
        if (startCorner.CompareTag("Finish") == false)
        {
            startCorner.ReBuildAllWalls();
        }
        if (endCorner.CompareTag("Finish") == false)
        {
            endCorner.ReBuildAllWalls();
        }
    }

    /// <summary>
    /// To the json.
    /// </summary>
    /// <returns>The json.</returns>
    public override string ToJson()
    {
        JsonWriter jw = new JsonWriter();
        jw.WriteObjectStart();
        // Corner IDs are written only when non-empty. Positions, floor ID, wall ID and the fit
        // flag are written unconditionally.
        if (!string.IsNullOrEmpty(startCornerID))
        {
            jw.WritePropertyName("sID");
            jw.Write(startCornerID);
        }
        if (!string.IsNullOrEmpty(endCornerID))
        {
            jw.WritePropertyName("eID");
            jw.Write(endCornerID);
        }
        jw.WritePropertyName("sPos");
        // Vectors are stored as text through StringConverter.ToString and read back with
        // ParseVector3 in FromJson.
        jw.Write(StringConverter.ToString(startCornerPos));
        jw.WritePropertyName("ePos");
        jw.Write(StringConverter.ToString(endCornerPos));
        jw.WritePropertyName("pID");
        jw.Write(floorID);
        jw.WritePropertyName("id");
        jw.Write(id);
        jw.WritePropertyName("fit");
        jw.Write(mFindFitCorner);
        // Serializes whichever source Execute will use: the decorate parameter under "dcP",
        // otherwise the memento under "mem".
        if (mDecoreteParam != null)
        {
            jw.WritePropertyName("dcP");
            jw.WriteObjectStart();
            mDecoreteParam.SerializeToJson(jw);
            jw.WriteObjectEnd();
        }
        else
        {
            jw.WritePropertyName("mem");
            jw.WriteObjectStart();
            mMem.SerializeToJson(jw);
            jw.WriteObjectEnd();
        }
        jw.WritePropertyName("cmd");
        jw.Write(CmdName);
        jw.WriteObjectEnd();

        return jw.ToString();
    }

    /// <summary>
    /// Froms the json.
    /// </summary>
    /// <param name="jsonData">Json data.</param>
    public override void FromJson(JsonData jsonData)
    {
        base.FromJson(jsonData);
        // A missing "sID" or "eID" leaves the current corner ID unchanged.
        if (jsonData.ContainsKey("sID"))
        {
            startCornerID = jsonData["sID"].ToString();
        }
        if (jsonData.ContainsKey("eID"))
        {
            endCornerID = jsonData["eID"].ToString();
        }
        // These keys are read unconditionally, matching ToJson, which always writes them.
        startCornerPos = StringConverter.ParseVector3(jsonData["sPos"].ToString());
        endCornerPos = StringConverter.ParseVector3(jsonData["ePos"].ToString());
        floorID = jsonData["pID"].ToString();
        id = jsonData["id"].ToString();
        // The flag is parsed from its text form, and bool.Parse accepts either letter case.
        mFindFitCorner = bool.Parse(jsonData["fit"].ToString());
        if (jsonData.ContainsKey("dcP"))
        {
            JsonData decoreteDate = jsonData["dcP"];
            string type = decoreteDate["tp"].ToString();
            // The "tp" value picks the concrete class. "StraightManualWall" gives the straight
            // variant; any other value falls back to the prefab variant.
            if (type.Equals("StraightManualWall"))
            {
                mDecoreteParam = new StraightWallDecorateParam();
            }
            else
            {
                mDecoreteParam = new PrefabWallDecorateParam();
            }
            mDecoreteParam.DeseriallizeFromJson(decoreteDate);

        }
        else if(jsonData.ContainsKey("mem"))
        {
            JsonData memData = jsonData["mem"];
            string type = memData["tp"].ToString();
            if (type.Equals("StraightManualWall"))
            {
                mMem = new StraightManualWall.StraightWallMemento();
            }
            else
            {
                mMem = new PrefabWall.PrefabWallMemento();
            }
            mMem.DeseriallizeFromJson(memData);
        }
    }

}
/// <summary>
/// Cmd move wall point.
/// </summary>
public class CmdMoveWallCorner : BaseCommand
{
    /// <summary>
    /// Relative displacement: Execute adds it and UnExecute subtracts it. For example, a corner at
    /// (2,0,3) with offset (1,0,0) moves to (3,0,3), and undo returns it to (2,0,3).
    /// </summary>
    private Vector3 offSetMove;
    private string cornerID;
    /// <summary>
    /// Destroy commands for the doors and windows removed by the last Execute, kept so UnExecute
    /// can bring them back. They are not serialized, so a command loaded from JSON holds none until
    /// it executes.
    /// </summary>
    private List<BaseCommand> mDelDoorOrWinCmds = new List<BaseCommand>();

    public static string CmdName = "MoveWallCorner";

    public CmdMoveWallCorner() {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Dranonor.CmdMoveWallCorner"/> class.
    /// </summary>
    public CmdMoveWallCorner(WallCorner corner, Vector3 offset) {
        cornerID = corner.ID;
        offSetMove = offset;
    }
    /// <summary>
    /// 改变墙体交点后，检查门窗的位置是否需要改变
    /// </summary>
    private void CheckDoorOrWinCorrect(WallCorner corner)
    {
        // Cleared so that a redo tracks only the removals of the current run.
        mDelDoorOrWinCmds.Clear();
        List<Wall> walls = corner.Walls;
        // Doors and windows are collected first and destroyed afterwards, so a wall's child list
        // does not change while it is being walked.
        List<DoorOrWindow> delDoorWin = new List<DoorOrWindow>();

        foreach (Wall wall in walls)
        {
            int doorOrWindowCnt = wall.doorOrWindowRoot.childCount;
            for (int i = 0; i < doorOrWindowCnt; i++)
            {
                DoorOrWindow doorWin = wall.doorOrWindowRoot.GetChild(i).GetComponent<DoorOrWindow>();
                Vector3 doorWinSp = doorWin.GetStartPos();
                Vector3 doorWinEp = doorWin.GetEndPos();
                bool startOk = wall.IsPointOnWall(doorWinSp);
                bool endOk = wall.IsPointOnWall(doorWinEp);
                // An opening is removed when either its start or its end point no longer lies on
                // its wall, for example after the wall became shorter than the opening's span.
                if (startOk == false || endOk == false)
                {
                    delDoorWin.Add(doorWin);
                }
            }
        }
        for (int i = 0; i < delDoorWin.Count; i++)
        {
            // Each removal runs through its own command so it can be undone.
            BaseCommand cmd = new CmdDestroyDoorOrWin(delDoorWin[i]);
            mDelDoorOrWinCmds.Add(cmd);
            cmd.Execute();
        }
    }

    /// <summary>
    /// Execute this instance.
    /// </summary>
    public override void Execute()
    {
        // The corner is looked up by ID each run, so no object reference is held across undo and
        // redo.
        WallCorner corner = ObjectManager.Instance.FindObject<WallCorner>(cornerID);
        corner.Position += offSetMove;
        // The moved corner rebuilds its walls, then the far corner of each of those walls rebuilds
        // too, since those walls changed at both ends.
        corner.ReBuildAllWalls();
        for (int i = 0; i < corner.Walls.Count; ++i)
        {
            corner.Walls[i].GetAnothorCorner(corner).ReBuildAllWalls();
        }
        // Door and window checks run after all geometry is rebuilt, so IsPointOnWall tests against
        // the new wall shape. The per-wall opening info is rebuilt last, after any removals.
        CheckDoorOrWinCorrect(corner);
        for (int i = 0; i < corner.Walls.Count; ++i)
        {
            corner.Walls[i].BuildAboutDoorOrWinsInfo();
        }
    }

    /// <summary>
    /// Uns the execute.
    /// </summary>
    public override void UnExecute()
    {
        WallCorner corner = ObjectManager.Instance.FindObject<WallCorner>(cornerID);
        corner.Position -= offSetMove;
        corner.ReBuildAllWalls();
        for (int i = 0; i < corner.Walls.Count; ++i)
        {
            corner.Walls[i].GetAnothorCorner(corner).ReBuildAllWalls();
        }
        // Removed doors and windows are restored only after the corner is back in place and the
        // walls are rebuilt.
        for (int i = 0; i < mDelDoorOrWinCmds.Count; i++)
        {
            mDelDoorOrWinCmds[i].UnExecute();
        }
        for (int i = 0; i < corner.Walls.Count; ++i)
        {
            corner.Walls[i].BuildAboutDoorOrWinsInfo();
        }
    }

    /// <summary>
    /// To the json.
    /// </summary>
    /// <returns>The json.</returns>
    public override string ToJson()
    {
        JsonWriter jw = new JsonWriter();
        jw.WriteObjectStart();
        jw.WritePropertyName("offSet");
        jw.Write(StringConverter.ToString(offSetMove));
        jw.WritePropertyName("id");
        jw.Write(cornerID);
        jw.WritePropertyName("cmd");
        jw.Write(CmdName);
        jw.WriteObjectEnd();
        return jw.ToString();
    }

    /// <summary>
    /// Froms the json.
    /// </summary>
    /// <param name="jsonData">Json data.</param>
    public override void FromJson(JsonData jsonData)
    {
        base.FromJson(jsonData);
        offSetMove = StringConverter.ParseVector3(jsonData["offSet"].ToString());
        cornerID = jsonData["id"].ToString();
    }
}
/// <summary>
/// Destroy wall.
/// </summary>
public class CmdDestroyWall : BaseCommand
{
    /// <summary>
    /// IDs and mementos are captured when the command is built. UnExecute recreates the wall, and
    /// any missing corner, from these snapshots.
    /// </summary>
    private string mID;
    private string mStartCornerID;
    private string mEndCornerID;
    private IMemento mWallMemo;
    private IMemento mStartCornerMemo;
    private IMemento mEndCornerMemo;
    private string mParentID;

    public static string CmdName = "DestroyWall";

    /// <summary>
    /// Empty corner mementos are prepared so FromJson can deserialize into them. FromJson replaces
    /// the wall memento with one of the wall's own type.
    /// </summary>
    public CmdDestroyWall() {
        mStartCornerMemo = new WallCorner.WallCornerMemento();
        mEndCornerMemo = new WallCorner.WallCornerMemento();
        mWallMemo = new Wall.WallMemento();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Dranonor.CmdDestroyWall"/> class.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public CmdDestroyWall(string id) {

        Init(ObjectManager.Instance.FindObject<Wall>(id));
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="Dranonor.CmdDestroyWall"/> class.
    /// </summary>
    /// <param name="wall">Wall.</param>
    public CmdDestroyWall(Wall wall) {
        Init(wall);
    }

    /// <summary>
    /// Must run while the wall and both corners exist. It snapshots them and the parent ID at that
    /// moment, so later changes to them are not reflected in undo.
    /// </summary>
    private void Init(Wall wall)
    {
        mID = wall.ID;
        mStartCornerID = wall.StartCorner.ID;
        mEndCornerID = wall.EndCorner.ID;
        mWallMemo = wall.CreateMemento();
        mStartCornerMemo = wall.StartCorner.CreateMemento();
        mEndCornerMemo = wall.EndCorner.CreateMemento();
        mParentID = wall.ParentObject.ID;
    }
    /// <summary>
    /// Execute this instance.
    /// </summary>
    public override void Execute()
    {
        Wall wall = ObjectManager.Instance.FindObject<Wall>(mID);
        if (wall == null||wall.StartCorner==null)
        {
            Debug.Log("2222222222");
        }
        // Corners are read before the wall is destroyed. A corner left with no walls is not
        // rebuilt.
        WallCorner startCorner = wall.StartCorner;
        WallCorner endCorner = wall.EndCorner;
        ObjectManager.Instance.DestroyObject(wall);
        if (startCorner.Walls.Count != 0)
        {
            startCorner.ReBuildAllWalls();
        }
        if (endCorner.Walls.Count != 0)
        {
            endCorner.ReBuildAllWalls();
        }
    }

    /// <summary>
    /// Uns the execute.
    /// </summary>
    public override void UnExecute()
    {
        // Corners that still exist are reused. A missing corner is recreated under its original ID
        // and parent and restored from its snapshot, before the wall, so both corners exist when
        // the wall memento is restored.
        WallCorner startCorner = ObjectManager.Instance.FindObject<WallCorner>(mStartCornerID);
        WallCorner endCorner = ObjectManager.Instance.FindObject<WallCorner>(mEndCornerID); ;
        BaseObject parentObj = ObjectManager.Instance.FindObject<BaseObject>(mParentID);
        if (startCorner == null)
        {
            startCorner = ObjectManager.Instance.CreateObject<WallCorner>(mStartCornerID, parentObj);
            startCorner.RestoreMemento(mStartCornerMemo);
            startCorner.name = "WallCorner";
        }
        if (endCorner == null)
        {
            endCorner = ObjectManager.Instance.CreateObject<WallCorner>(mEndCornerID, parentObj);
            endCorner.RestoreMemento(mEndCornerMemo);
            endCorner.name = "WallCorner";
        }
        // The wall's concrete class comes from the memento type.
        Wall wall = ObjectManager.Instance.CreateObject(mID, parentObj, mWallMemo.MementoType()) as Wall;
        wall.RestoreMemento(mWallMemo);
        // Both corners rebuild their walls to include the restored wall, then the wall's door and
        // window info is rebuilt.
        startCorner.ReBuildAllWalls();
        endCorner.ReBuildAllWalls();
        wall.BuildAboutDoorOrWinsInfo();
    }

    /// <summary>
    /// To the json.
    /// </summary>
    /// <returns>The json.</returns>
    public override string ToJson()
    {
        JsonWriter jw = new JsonWriter();
        jw.WriteObjectStart();
        jw.WritePropertyName("id");
        jw.Write(mID);
        jw.WritePropertyName("sID");
        jw.Write(mStartCornerID);
        jw.WritePropertyName("eID");
        jw.Write(mEndCornerID);
        jw.WritePropertyName("pID");
        jw.Write(mParentID);
        // The three mementos are written as nested objects under "wMem", "sMem" and "eMem".
        jw.WritePropertyName("wMem");
        jw.WriteObjectStart();
        mWallMemo.SerializeToJson(jw);
        jw.WriteObjectEnd();
        jw.WritePropertyName("sMem");
        jw.WriteObjectStart();
        mStartCornerMemo.SerializeToJson(jw);
        jw.WriteObjectEnd();
        jw.WritePropertyName("eMem");
        jw.WriteObjectStart();
        mEndCornerMemo.SerializeToJson(jw);
        jw.WriteObjectEnd();
        jw.WritePropertyName("cmd");
        jw.Write(CmdName);
        jw.WriteObjectEnd();
        return jw.ToString();
    }

    /// <summary>
    /// Froms the json.
    /// </summary>
    /// <param name="jsonData">Json data.</param>
    public override void FromJson(JsonData jsonData)
    {
        base.FromJson(jsonData);
        mID = jsonData["id"].ToString();
        mStartCornerID = jsonData["sID"].ToString();
        mEndCornerID = jsonData["eID"].ToString();
        mParentID = jsonData["pID"].ToString();
        mWallMemo = ObjectFactory.CreateMemento(jsonData["wMem"]["type"].ToString()); // the wall's own class (a plain WallMemento is the abstract "Wall")
        mWallMemo.DeseriallizeFromJson(jsonData["wMem"]);
        // The corner mementos are filled in place, using the instances already held by the
        // command.
        mStartCornerMemo.DeseriallizeFromJson(jsonData["sMem"]);
        mEndCornerMemo.DeseriallizeFromJson(jsonData["eMem"]);

    }
}
/// <summary>
/// Cmd destroy corner.
/// </summary>
public class CmdDestroyWallCorner : BaseCommand
{
    private string mID;
    private IMemento mMemoCorner;
    /// <summary>
    /// One destroy-wall command per attached wall, each built at construction. Each one snapshots
    /// its wall and both corners before anything is removed.
    /// </summary>
    private List<BaseCommand> mDestroyWallsCmd = new List<BaseCommand>();

    public static string CmdName = "DestroyWallCorner";

    /// <summary>
    /// Initializes a new instance of the <see cref="Dranonor.CmdDestroyWallCorner"/> class.
    /// </summary>
    public CmdDestroyWallCorner() {
        // Empty memento so FromJson can deserialize into it.
        mMemoCorner = new WallCorner.WallCornerMemento();
    }

    public CmdDestroyWallCorner(string id) {
        mID = id;
        WallCorner corner = ObjectManager.Instance.FindObject<WallCorner>(id);
        mMemoCorner = corner.CreateMemento();
        // For example, a corner joining three walls yields three CmdDestroyWall entries.
        for (int i = 0; i < corner.Walls.Count; ++i)
        {
            mDestroyWallsCmd.Add(new CmdDestroyWall(corner.Walls[i]));
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Dranonor.CmdDestroyWallCorner"/> class.
    /// </summary>
    /// <param name="corner">Corner.</param>
    public CmdDestroyWallCorner(WallCorner corner)
    {
        mID = corner.ID;
        mMemoCorner = corner.CreateMemento();
        for (int i = 0; i < corner.Walls.Count; ++i)
        {
            mDestroyWallsCmd.Add(new CmdDestroyWall(corner.Walls[i]));
        }
    }

    /// <summary>
    /// Execute this instance.
    /// </summary>
    public override void Execute()
    {
        // Walls are destroyed first. The corner is then destroyed only if it can still be found.
        for (int i = 0; i < mDestroyWallsCmd.Count; ++i)
        {
            mDestroyWallsCmd[i].Execute();
        }
        WallCorner corner = ObjectManager.Instance.FindObject<WallCorner>(mID);
        if (corner != null)
        {
            ObjectManager.Instance.DestroyObject(corner);
        }
    }

    /// <summary>
    /// Uns the execute.
    /// </summary>
    public override void UnExecute()
    {
        // The corner is recreated from its memento before the walls are undone. Each
        // CmdDestroyWall.UnExecute then finds it by ID instead of creating it again.
        WallCorner corner = ObjectManager.Instance.FindObject<WallCorner>(mID);
        if (corner==null)
        {
            BaseObject parent = ObjectManager.Instance.FindObject<BaseObject>(mMemoCorner.GetParentID());
            corner = ObjectManager.Instance.CreateObject<WallCorner>(mMemoCorner.GetID(), parent);
            corner.RestoreMemento(mMemoCorner);
        }
        for (int i = 0; i < mDestroyWallsCmd.Count; ++i)
        {
            mDestroyWallsCmd[i].UnExecute();
        }
    }

    /// <summary>
    /// To the json.
    /// </summary>
    /// <returns>The json.</returns>
    public override string ToJson()
    {
        JsonWriter jw = new JsonWriter();
        jw.WriteObjectStart();
        jw.WritePropertyName("cmd");
        jw.Write(CmdName);
        jw.WritePropertyName("id");
        jw.Write(mID);
        jw.WritePropertyName("mem");
        jw.WriteObjectStart();
        mMemoCorner.SerializeToJson(jw);
        jw.WriteObjectEnd();
        jw.WritePropertyName("cmds");
        jw.WriteArrayStart();
        // Each sub-command is written as a JSON string element, not as a nested object. FromJson
        // parses each string back with JsonMapper.ToObject.
        for (int i = 0; i < mDestroyWallsCmd.Count; i++)
        {
            jw.Write(mDestroyWallsCmd[i].ToJson());
        }
        jw.WriteArrayEnd();
        jw.WriteObjectEnd();
        return jw.ToString();
    }

    /// <summary>
    /// Froms the json.
    /// </summary>
    /// <param name="jsonData">Json data.</param>
    public override void FromJson(JsonData jsonData)
    {
        // Cleared so that repeated loads do not accumulate sub-commands.
        mDestroyWallsCmd.Clear();
        mID = jsonData["id"].ToString();
        mMemoCorner.DeseriallizeFromJson(jsonData["mem"]);
        JsonData jd = jsonData["cmds"];
        for (int i = 0; i < jd.Count; ++i)
        {
            CmdDestroyWall cmd = new CmdDestroyWall();
            cmd.FromJson(JsonMapper.ToObject(jd[i].ToString()));
            mDestroyWallsCmd.Add(cmd);
        }
    }
}
}
