/*
 * Undoable editor commands for floor plans and placement groups: clearing a floor, swapping two
 * floors' offsets, grouping, ungrouping and cloning a group. The commands mainly keep IDs and
 * plain values, and look objects up through ObjectManager.Instance when Execute or UnExecute runs.
 * Most of them write themselves with ToJson and read back with FromJson; where the JSON holds only
 * IDs, the missing state is taken from the scene on the first Execute. CmdGroup.UnExecute and
 * CmdUngroup.Execute run the same steps, as do CmdGroup.Execute and CmdUngroup.UnExecute apart
 * from scale, and all four update Selector's selection and candidate lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dranonor
{
  // 清空楼层
  internal class CmdClearFloorPlan : BaseCommand
  {
    /// <summary>
    /// Tag written under the "cmd" key by ToJson.
    /// </summary>
    public static string CmdName = "ClearFloorPlan";
    private string planId;
    private bool savedCube = false;
    /// <summary>
    /// Child destroy commands, one per placement, wall and room of the plan. They are filled by the
    /// FloorPlan constructor, or on the first Execute when the command came from FromJson.
    /// </summary>
    private List<BaseCommand> cmdList = new List<BaseCommand>();

    public CmdClearFloorPlan()
    {
    }

    /// <summary>
    /// Queues destroy commands in this order: placements, then walls, then rooms. Execute and
    /// UnExecute both walk the list in that order. Example: a plan with 3 placements, 2 walls and 1
    /// room yields 6 child commands.
    /// </summary>
    public CmdClearFloorPlan(FloorPlan plan)
    {
      this.planId = plan.ID;

      {
        int cnt = plan.placementList.Count;
        for (int i = 0; i < cnt; ++i)
        {
          Placement placement = plan.placementList[i];
          cmdList.Add(new CmdDestroyObject(placement));
        }
      }
      {
        int cnt = plan.wallList.Count;
        for (int i = 0; i < cnt; ++i)
        {
          Wall wall = plan.wallList[i];
          cmdList.Add(new CmdDestroyWall(wall));
        }
      }
      {
        int cnt = plan.roomList.Count;
        for (int i = 0; i < cnt; ++i)
        {
          Room room = plan.roomList[i];
          cmdList.Add(new CmdDestroyRoom(room));
        }
      }
    }

    public override void Execute()
    {
      FloorPlan plan = ObjectManager.Instance.FindObject<FloorPlan>(this.planId);
      // When the list is empty, as after FromJson, which stores only the plan ID, it is filled now
      // from the plan's current contents by taking the list of a fresh instance. Once the list is
      // filled it is kept, so a redo after undo replays the same child commands. If the list is
      // empty and the plan is not found, nothing runs.
      if (this.cmdList.Count == 0 && plan != null) this.cmdList = new CmdClearFloorPlan(plan).cmdList;
      // 执行命令
      {
        for(int i=0; i<this.cmdList.Count; ++i)
          cmdList[i].Execute();
      }
    }

    public override void UnExecute()
    {
      FloorPlan plan = ObjectManager.Instance.FindObject<FloorPlan>(this.planId);
      // Undo goes through the children in the same order as Execute: placements, then walls, then
      // rooms.
      for (int i = 0; i < this.cmdList.Count; ++i)
        cmdList[i].UnExecute();
    }

    /// <summary>
    /// Only the command name and plan ID are written. After FromJson, the child commands are
    /// rebuilt from the plan on the first Execute.
    /// </summary>
    public override string ToJson()
    {
      LitJson.JsonWriter writer = new LitJson.JsonWriter();
      writer.WriteObjectStart();
      writer.WritePropertyName("cmd");
      writer.Write(CmdName);

      writer.WritePropertyName("id");
      writer.Write(this.planId);

      writer.WriteObjectEnd();
      return writer.ToString();
    }

    public override void FromJson(LitJson.JsonData jsonData)
    {
      base.FromJson(jsonData);
      this.planId = jsonData["id"].ToString();
    }
  }

  // 切换楼层
  internal class CmdSwitchFloorPlan : BaseCommand
  {
    string planId1;
    string planId2;
    /// <summary>
    /// Offsets of plan1 and plan2 before the swap. Execute assigns them crosswise, and UnExecute
    /// puts each one back on its own plan. NaN in offset1 means they have not been read yet.
    /// </summary>
    float offset1;
    float offset2;

    public CmdSwitchFloorPlan()
    {
    }

    /// <summary>
    /// Reads both offsets now, so the swap and its undo use the values from construction time.
    /// </summary>
    public CmdSwitchFloorPlan(FloorPlan plan1, FloorPlan plan2)
    {
      this.planId1 = plan1.ID;
      this.planId2 = plan2.ID;
      this.offset1 = plan1.Offset;
      this.offset2 = plan2.Offset;
    }

    public override void Execute()
    {
      FloorPlan plan1 = ObjectManager.Instance.FindObject<FloorPlan>(this.planId1);
      FloorPlan plan2 = ObjectManager.Instance.FindObject<FloorPlan>(this.planId2);
      // After FromJson, both offsets are read from the live plans on the first Execute and then
      // kept for undo. Example: plan1 at 0 and plan2 at 3 become 3 and 0, and UnExecute sets 0 and
      // 3 again.
      if (float.IsNaN(offset1)) { offset1 = plan1.Offset; offset2 = plan2.Offset; }
      plan1.Offset = offset2;
      plan2.Offset = offset1;
      // Only plan1's parent is re-sorted, so both plans are expected to belong to the same
      // Building. The as cast gives null for a parent that is not a Building.
      var building = plan1.ParentObject as Building;
      building.SortedPlanList();
    }

    public override void UnExecute()
    {
      FloorPlan plan1 = ObjectManager.Instance.FindObject<FloorPlan>(this.planId1);
      FloorPlan plan2 = ObjectManager.Instance.FindObject<FloorPlan>(this.planId2);
      plan1.Offset = offset1;
      plan2.Offset = offset2;
      var building = plan1.ParentObject as Building;
      building.SortedPlanList();
    }

    public override string ToJson()
    {
      LitJson.JsonWriter writer = new LitJson.JsonWriter();
      return writer.ToString();
    }

    public override void FromJson(LitJson.JsonData jsonData)
    {
      this.planId1 = jsonData["id1"].ToString(); this.planId2 = jsonData["id2"].ToString();
      this.offset1 = float.NaN; // the floors' offsets are taken when it runs: a floor made in the same array is not there yet
    }
  }

  public class CmdGroup : BaseCommand
  {
    public static string CmdName = "Group";
    /// <summary>
    /// ID of the group to create. It is generated once in the constructor, so each redo recreates
    /// the group under the same ID and the undo can find it.
    /// </summary>
    private string id;
    /// <summary>
    /// Parent of the selected objects; the group is created under it.
    /// </summary>
    private string parentID;
    private List<string> childs = new List<string>();
    /// <summary>
    /// Group position in the parent's local space, at the centre of the selected objects.
    /// </summary>
    private Vector3 pos;
    /// <summary>
    /// World rotation of the first selected object, used as the group's rotation.
    /// </summary>
    private Quaternion rot;

    public CmdGroup()
    {
    }

    /// <summary>
    /// Needs a non-empty list of objects that each carry a BaseObject with a parent. With an empty
    /// list, parent stays null and the InverseTransformPoint call throws.
    /// </summary>
    public CmdGroup(List<GameObject> placements)
    {
      this.id = ObjectManager.Instance.GenObjectID();
      BaseObject     parent = null;
      this.childs.Clear();
      foreach (var ele in placements)
      {
        var obj = ele.GetComponent<BaseObject>();
        this.childs.Add(obj.ID);
        // Each pass overwrites parentID, so the last object's parent is used; the objects are
        // expected to share one parent.
        this.parentID = obj.ParentObject.ID;
        parent = obj.ParentObject;
      }
      // 计算位置
      Vector3 worldPos = ObjectUtil.CalculateObjectsCenter(placements);
      // The world centre is turned into the parent's local space. This matches CmdUngroup, which
      // passes the group's localPosition to the same BuildParam.
      this.pos = parent.transform.InverseTransformPoint(worldPos);
      this.rot = placements[0].transform.rotation;
    }

    public override void Execute()
    {
      Selector.Instance.ClearSelection();
      // The parent is found by ID at run time, so a redo works even after the parent object was
      // recreated.
      var parent   = ObjectManager.Instance.FindObject(this.parentID);
      PlacementGroup placement = ObjectManager.Instance.CreateObject<PlacementGroup>(id, parent);

      // Scale is fixed at one here; only CmdUngroup keeps a group's own scale.
      placement.BuildParam(this.childs, this.pos, this.rot, Vector3.one);
      placement.name = "组";
      Selector.Instance.Reselect(placement.gameObject);
      // Children are taken off the selector's candidate list while they are grouped; UnExecute
      // adds them back.
      foreach (var ID in this.childs)
      {
        var candidate = ObjectManager.Instance.FindObject<BaseObject>(ID);
        Selector.Instance.RemoveCandidate(candidate.gameObject);
      }
    }

    public override void UnExecute()
    {
      Selector.Instance.ClearSelection();
      var backSelections = new List<GameObject>();

      // Undo moves each child back under the group's parent and empties the group's child list. It
      // then selects the children again, restores them as candidates and destroys the group.
      var group = ObjectManager.Instance.FindObject<PlacementGroup>(this.id);
      foreach (var ID in this.childs)
      {
        var obj = ObjectManager.Instance.FindObject(ID);
        obj.ParentObject = group.ParentObject;
        backSelections.Add(obj.gameObject);
      }

      group.childIDs.Clear();
      Selector.Instance.SelectList(backSelections);
      Selector.Instance.AddCandidateList(backSelections);
      ObjectManager.Instance.DestroyObject(this.id);
    }

    /// <summary>
    /// The keys written here ("id", "pID", "pos", "rot", "chr") are the ones FromJson reads.
    /// Vectors and rotations are stored as strings through StringConverter.
    /// </summary>
    public override string ToJson()
    {
      LitJson.JsonWriter writer = new LitJson.JsonWriter();
      writer.WriteObjectStart();
      writer.WritePropertyName("cmd");
      writer.Write(CmdName);
      writer.WritePropertyName("id");
      writer.Write(this.id);
      writer.WritePropertyName("pID");
      writer.Write(this.parentID);
      writer.WritePropertyName("pos");
      writer.Write(StringConverter.ToString(this.pos));
      writer.WritePropertyName("rot");
      writer.Write(StringConverter.ToString(this.rot));
      writer.WritePropertyName("chr");
      writer.WriteArrayStart();
      for(int i=0; i<this.childs.Count; ++i)
      {
        writer.Write(this.childs[i]);
      }
      writer.WriteArrayEnd();
      writer.WriteObjectEnd();

      return writer.ToString();
    }

    public override void FromJson(LitJson.JsonData jsonData)
    {
      base.FromJson(jsonData);
      this.id = jsonData["id"].ToString();
      this.parentID = jsonData["pID"].ToString();
      this.pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
      this.rot = StringConverter.ParseQuaternion(jsonData["rot"].ToString());

      var jchilds = jsonData["chr"];
      this.childs.Clear();
      for (int i=0; i<jchilds.Count; ++i)
      {
        this.childs.Add(jchilds[i].ToString());
      }
    }
  }

  public class CmdUngroup : BaseCommand
{
    public static string CmdName = "Ungroup";
    private string id;
    private string parentID;
    private List<string> childs = new List<string>();
    private Vector3 pos;
    private Quaternion rot;
    /// <summary>
    /// Local scale of the group, restored on undo so the recreated group matches the original.
    /// </summary>
    private Vector3 scl;

    public CmdUngroup()
    {
    }

    /// <summary>
    /// Captures the group's parent and local transform for undo. AddRange copies the child IDs into
    /// this command's own list, so clearing group.childIDs in Execute leaves them intact for
    /// UnExecute.
    /// </summary>
    public CmdUngroup(PlacementGroup group)
    {
      this.id = group.ID;
      this.parentID = group.ParentObject.ID;
      this.pos = group.transform.localPosition;
      this.rot = group.transform.localRotation;
      this.scl = group.transform.localScale;

      this.childs.Clear();
      this.childs.AddRange(group.childIDs);
    }

    public override void Execute()
    {
      Selector.Instance.ClearSelection();
      var backSelections = new List<GameObject>();

      var group = ObjectManager.Instance.FindObject<PlacementGroup>(this.id);
      foreach (var ID in this.childs)
      {
        var obj = ObjectManager.Instance.FindObject(ID);
        obj.ParentObject = group.ParentObject;
        backSelections.Add(obj.gameObject);
      }

      group.childIDs.Clear();
      Selector.Instance.SelectList(backSelections);
      Selector.Instance.AddCandidateList(backSelections);
      ObjectManager.Instance.DestroyObject(this.id);
    }

    public override void UnExecute()
    {
      Selector.Instance.ClearSelection();

      var parent   = ObjectManager.Instance.FindObject(this.parentID);
      // The group is recreated under its original ID and parent, with its original local position,
      // rotation and scale, so later commands that name it by ID still find it.
      var placement = ObjectManager.Instance.CreateObject<PlacementGroup>(this.id, parent);
      placement.BuildParam(this.childs, this.pos, this.rot, this.scl);
      Selector.Instance.Reselect(placement.gameObject);

      foreach (var ID in this.childs)
      {
        var candidate = ObjectManager.Instance.FindObject<BaseObject>(ID);
        Selector.Instance.RemoveCandidate(candidate.gameObject);
      }
    }

    public override string ToJson()
    {
      LitJson.JsonWriter writer = new LitJson.JsonWriter();
      writer.WriteObjectStart();
      writer.WritePropertyName("cmd");
      writer.Write(CmdName);
      writer.WritePropertyName("id");
      writer.Write(this.id);
      writer.WritePropertyName("pID");
      writer.Write(this.parentID);
      writer.WritePropertyName("pos");
      writer.Write(StringConverter.ToString(this.pos));
      writer.WritePropertyName("rot");
      writer.Write(StringConverter.ToString(this.rot));
      writer.WritePropertyName("scl");
      writer.Write(StringConverter.ToString(this.scl));
      writer.WritePropertyName("chr");
      writer.WriteArrayStart();
      for(int i=0; i<this.childs.Count; ++i)
      {
        writer.Write(this.childs[i]);
      }
      writer.WriteArrayEnd();
      writer.WriteObjectEnd();
      return writer.ToString();
    }

    public override void FromJson(LitJson.JsonData jsonData)
    {
      base.FromJson(jsonData);
      this.id = jsonData["id"].ToString();
      this.parentID = jsonData["pID"].ToString();
      this.pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
      this.rot = StringConverter.ParseQuaternion(jsonData["rot"].ToString());
      this.scl = StringConverter.ParseVector3(jsonData["scl"].ToString());

      var jchilds = jsonData["chr"];
      this.childs.Clear();
      for (int i = 0; i < jchilds.Count; ++i)
      {
        this.childs.Add(jchilds[i].ToString());
      }

      base.FromJson(jsonData);
    }
  }

  public class CmdCloneGroup : BaseCommand
  {
    public static string CmdName = "CloneGroup";
    string sourceID;
    /// <summary>
    /// ID of the copy. It is generated once, so every redo recreates the copy under the same ID.
    /// </summary>
    string cloneID;
    Vector3 pos = Vector3.zero;
    Quaternion rot = Quaternion.identity;
    Vector3 scl = Vector3.one;
    /// <summary>
    /// Memento of the copy, taken on the first Execute or read by FromJson. While it is null,
    /// Execute clones the source; once it is set, Execute rebuilds from the memento and the source
    /// is not needed.
    /// </summary>
    IMemento cloneMem = null;
    /// <summary>
    /// True when the copy is built with pos, rot and scl; false when Build is called without them.
    /// </summary>
    bool buildParam = false;
    /// <summary>
    /// Copy made by the latest Execute; it is null until the first Execute.
    /// </summary>
    BaseObject resultObj = null;

    public CmdCloneGroup()
    {
    }


    public CmdCloneGroup(PlacementGroup group)
    {
      this.sourceID = group.ID;
      this.cloneID = ObjectManager.Instance.GenObjectID();
      buildParam = false;
    }

    public CmdCloneGroup(PlacementGroup group, Vector3 _pos, Quaternion _rot, Vector3 _scl)
    {
      this.sourceID = group.ID;
      this.cloneID = ObjectManager.Instance.GenObjectID();
      buildParam = true;
      pos = _pos;
      rot = _rot;
      scl = _scl;
    }

    public BaseObject GetResult()
    {
      return this.resultObj;
    }

    public override void Execute()
    {
      // First run: clone the source under the source's parent, build it, and keep its memento for
      // redo.
      if (cloneMem == null)
      {
        PlacementGroup source       = ObjectManager.Instance.FindObject<PlacementGroup>(this.sourceID);
        var pg = source.Clone(cloneID, source.ParentObject) as PlacementGroup;
        if (this.buildParam)
        {
          pg.BuildParam(this.pos, this.rot, this.scl);
        }
        else
        {
          pg.Build();
        }
        cloneMem     = pg.CreateMemento();
        resultObj = pg;
      }
      else
      {
        // Redo: the copy's parent comes from the memento rather than from the source. The settings
        // are restored first, and then Build is called with no parameters.
        var parent   = ObjectManager.Instance.FindObject(cloneMem.GetParentID());
        var placement = ObjectManager.Instance.CreateObject<PlacementGroup>(cloneID, parent);
        placement.RestoreMemento(cloneMem);
        placement.Build();
        resultObj = placement as BaseObject;
      }
    }

    public override void UnExecute()
    {
      // Undo removes the copy but keeps the memento, so the next Execute takes the redo path.
      ObjectManager.Instance.DestroyObject(cloneID);
    }

    public override string ToJson()
    {
      LitJson.JsonWriter writer = new LitJson.JsonWriter();
      writer.WriteObjectStart();
      writer.WritePropertyName("cmd");
      writer.Write(CmdName);
      writer.WritePropertyName("sID");
      writer.Write(this.sourceID);
      writer.WritePropertyName("dID");
      writer.Write(this.cloneID);
      writer.WritePropertyName("mem");
      writer.WriteObjectStart();
      // cloneMem is set only by the first Execute or by FromJson, and it is dereferenced here.
      this.cloneMem.SerializeToJson(writer);
      writer.WriteObjectEnd();
      // The "build" key is written only together with build parameters. FromJson checks whether
      // the key is present, not what its value is.
      if (this.buildParam)
      {
        writer.WritePropertyName("build");
        writer.Write("1");
        writer.WritePropertyName("pos");
        writer.Write(StringConverter.ToString(this.pos));
        writer.WritePropertyName("rot");
        writer.Write(StringConverter.ToString(this.rot));
        writer.WritePropertyName("scl");
        writer.Write(StringConverter.ToString(this.scl));
      }
      writer.WriteObjectEnd();
      return writer.ToString();
    }

    public override void FromJson(LitJson.JsonData jsonData)
    {
      base.FromJson(jsonData);
      this.sourceID = jsonData["sID"].ToString();
      this.cloneID = jsonData["dID"].ToString();
      // The memento's concrete type is chosen from its "type" field before its contents are read.
      this.cloneMem = ObjectFactory.CreateMemento(jsonData["mem"]["type"].ToString());
      this.cloneMem.DeseriallizeFromJson(jsonData["mem"]);
      if (jsonData.ContainsKey("build"))
      {
        this.buildParam = true;
        this.pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
        this.rot = StringConverter.ParseQuaternion(jsonData["rot"].ToString());
        this.scl = StringConverter.ParseVector3(jsonData["scl"].ToString());
      }
    }
  }
}
