/*
 * Undoable editing commands on scene objects: deleting one or many objects, cloning, moving,
 * rotating, and deleting the selected walls or wall corners. Each command records what it needs in
 * its constructor (object IDs, parent IDs, mementos of object state, offsets or angles). Execute
 * applies the change through ObjectManager, and UnExecute reverses it; the delete commands do this
 * by recreating each object under its recorded parent from its memento and rebuilding it. Most
 * commands also write themselves to a LitJson object tagged with their CmdName and refill their
 * fields in FromJson, so they can be replayed after being read back. The selection commands wrap
 * one sub-command per item and read the current Selector selection when they are constructed.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
	/// <summary>
	/// 删除单个模型物体
	/// </summary>
	internal class CmdDestroyObject : ObjectCommand
	{
		/// <summary>
		/// This form leaves every field unset, so FromJson must fill parentId and mem before
		/// UnExecute is used.
		/// </summary>
		public CmdDestroyObject()
		{

		}

		/// <summary>
		/// Records the object's ID, its parent's ID and a memento of its state before deletion, so
		/// that UnExecute can rebuild it; bo must have a ParentObject.
		/// </summary>
		public CmdDestroyObject(BaseObject bo)
		{
			sceneObjectId = bo.ID;
			parentId = bo.ParentObject.ID;
			mem = bo.CreateMemento();
		}

		public static string CmdName = "DestroyObject";

		private string parentId;
		/// <summary>
		/// Snapshot taken at construction or read by FromJson; its MementoType names the kind of
		/// object that is recreated on undo.
		/// </summary>
		private IMemento mem;

		public override void Execute()
		{
			// FindObjects is inherited from ObjectCommand and yields the targets; a null result
			// makes Execute do nothing.
			List<BaseObject> boList = this.FindObjects();
			if (boList == null)
				return;
			for(int i = 0; i < boList.Count; i++)
			{
				ObjectManager.Instance.DestroyObject(boList[i].ID);
				// sceneObjectId ends up holding the ID of the last object destroyed, and that is
				// the one ID UnExecute recreates.
				sceneObjectId = boList[i].ID;
			}
		}

		public override void UnExecute()
		{
			// Undo recreates the object with its old ID under the parent found by parentId, using
			// the memento's type name to choose what to create. It restores the saved state before
			// calling Build.
			string ctype = mem.MementoType();
			BaseObject par = ObjectManager.Instance.FindObject(parentId);
			BaseObject bo = ObjectManager.Instance.CreateObject(sceneObjectId, par, ctype);
			bo.RestoreMemento(mem);
			bo.Build();
		}

		public override string ToJson()
		{
			// Writes cmd, id, pID and a nested mem object whose properties the memento writes
			// itself; FromJson reads the same pID and mem keys back.
			JsonWriter writer = new JsonWriter();
			writer.WriteObjectStart();
			writer.WritePropertyName("cmd");
			writer.Write(CmdName);
			writer.WritePropertyName("id");
			writer.Write(sceneObjectId);
			writer.WritePropertyName("pID");
			writer.Write(parentId);
			writer.WritePropertyName("mem");
			writer.WriteObjectStart();
			mem.SerializeToJson(writer);
			writer.WriteObjectEnd();
			writer.WriteObjectEnd();
			return writer.ToString();
		}

		public override void FromJson(JsonData jsonData)
		{
			base.FromJson(jsonData);
			// pID and mem are optional on read; if either is absent, that field keeps its current
			// value.
			if (jsonData.ContainsKey("pID"))
				parentId = jsonData["pID"].ToString();
			if (jsonData.ContainsKey("mem"))
			{
				JsonData jd = jsonData["mem"];
				// The memento's own "type" property selects the memento class through
				// ObjectFactory before the memento's fields are filled.
				mem = ObjectFactory.CreateMemento(jd["type"].ToString());
				mem.DeseriallizeFromJson(jd);
			}
		}
	}

	/// <summary>
	/// 批量删除物体
	/// </summary>
	internal class CmdDestroyObjectList : BaseCommand
	{
		public CmdDestroyObjectList()
		{

		}

		/// <summary>
		/// Builds three parallel lists holding one entry per object at the same index: ID, parent
		/// ID and memento. Every object needs a ParentObject, and an empty input gives a command
		/// that does nothing.
		/// </summary>
		public CmdDestroyObjectList(List<BaseObject> boList)
		{
			for(int i = 0; i < boList.Count; i++)
			{
				BaseObject bo = boList[i];
				IMemento mem = bo.CreateMemento();

				idList.Add(bo.ID);
				parentIdList.Add(bo.ParentObject.ID);
				memList.Add(mem);
			}
		}

		public static string CmdName = "DestroyObjectList";

		private List<string> idList = new List<string>();
		private List<string> parentIdList = new List<string>();
		private List<IMemento> memList = new List<IMemento>();

		public override void Execute()
		{
			// Destroys the objects by ID in the order they were recorded.
			for (int i = 0; i < idList.Count; i++)
			{
				string id = idList[i];
				ObjectManager.Instance.DestroyObject(id);
			}
		}

		public override void UnExecute()
		{
			// Recreates the objects in recorded order, each under the parent looked up by its
			// stored parent ID, then restores and builds each one as CmdDestroyObject.UnExecute
			// does.
			for(int i= 0; i < idList.Count;i++)
			{
				string id = idList[i];
				string parentId = parentIdList[i];
				IMemento mem = memList[i];
				string type = mem.MementoType();
				BaseObject par = ObjectManager.Instance.FindObject(parentId);
				BaseObject bo = ObjectManager.Instance.CreateObject(id, par, type);
				bo.RestoreMemento(mem);
				bo.Build();
			}
		}

		public override string ToJson()
		{
			JsonWriter writer = new JsonWriter();
			writer.WriteObjectStart();
			writer.WritePropertyName("cmd");
			writer.Write(CmdName);
			// Each object becomes its own property, not an array element: two objects give keys
			// idx0 and idx1, each holding id, pID and mem.
			for(int i = 0; i < idList.Count; i++)
			{
				writer.WritePropertyName("idx"+i);
				writer.WriteObjectStart();

				string id = idList[i];
				string pId = parentIdList[i];
				IMemento mem = memList[i];
				writer.WritePropertyName("id");
				writer.Write(id);
				writer.WritePropertyName("pID");
				writer.Write(pId);
				writer.WritePropertyName("mem");
				writer.WriteObjectStart();
				mem.SerializeToJson(writer);
				writer.WriteObjectEnd();

				writer.WriteObjectEnd();
			}
			writer.WriteObjectEnd();
			return writer.ToString();
		}

		public override void FromJson(JsonData jsonData)
		{
			base.FromJson(jsonData);
			// The lists are replaced rather than appended to, so reading into a constructed
			// command discards what it held.
			idList = new List<string>();
			parentIdList = new List<string>();
			memList = new List<IMemento>();
			int i = 0;
			string key = "idx" + i;
			// Reading stops at the first missing index: if idx0, idx1 and idx3 are present, only
			// two objects are loaded. Each entry must have id, pID and a mem carrying type.
			while(jsonData.ContainsKey(key))
			{
				JsonData idx = jsonData[key];
				idList.Add(idx["id"].ToString());
				parentIdList.Add(idx["pID"].ToString());
				IMemento mem = ObjectFactory.CreateMemento(idx["mem"]["type"].ToString());
				mem.DeseriallizeFromJson(idx["mem"]);
				memList.Add(mem);
				i++;
				key = "idx" + i;
			}			
		}
	}

	/// <summary>
	/// 克隆物体
	/// </summary>
	internal class CmdCloneObjectList : BaseCommand
	{
		public CmdCloneObjectList()
		{
			// firstExecute is true here as well, so a command filled by FromJson clones from live
			// originals, found by the memento IDs, on its first Execute.
			firstExecute = true;
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="objs">对象数组是原对象数组，并不一定是顺序的</param>
		public CmdCloneObjectList(List<GameObject> objs)
		{
			// 先获取克隆物体的创建信息
			string boName = string.Empty;
			// GameObjects without a BaseObject are skipped. Each kept object gets a newly
			// generated ID as its dictionary key, paired with a memento of the source object.
			for (int i =0; i< objs.Count; i++)
			{
				BaseObject bo = objs[i].GetComponent<BaseObject>();
				if (bo == null)
					continue;
				string id = Dranonor.ObjectManager.Instance.GenObjectID();
				cloneMems.Add(id, bo.CreateMemento());
				// boName ends as the type of the last source handled, and the parent for the whole
				// batch is chosen from it: Building selects World.current, and anything else,
				// including an empty input where boName stays empty, selects FloorPlan.current.
				boName = bo.GetType().Name;
			}
			//-----获取克隆物体的逻辑父物体
			if(boName == typeof(Building).Name)
			{
				parentID = World.current.ID;
			}
			else
			{
				parentID = FloorPlan.current.ID;
			}
			firstExecute = true;
		}

		/// <summary>
		/// Same as the GameObject form, but without the component lookup, so every entry is used.
		/// </summary>
		public CmdCloneObjectList(List<BaseObject> boList)
		{
			// 先获取克隆物体的创建信息
			string boName = string.Empty;
			for (int i = 0; i < boList.Count; i++)
			{
				BaseObject bo = boList[i];
				string id = Dranonor.ObjectManager.Instance.GenObjectID();
				cloneMems.Add(id, bo.CreateMemento());
				boName = bo.GetType().Name;
			}
			//-----获取克隆物体的逻辑父物体
			if (boName == typeof(Building).Name)
			{
				parentID = World.current.ID;
			}
			else
			{
				parentID = FloorPlan.current.ID;
			}
			firstExecute = true;
		}

		/// <summary>
		/// Uses the given mementos directly; the parent choice reads only the first memento's type,
		/// so memList must not be empty.
		/// </summary>
		public CmdCloneObjectList(List<IMemento> memList)
		{
			foreach (var mem in memList)
			{
				string id = Dranonor.ObjectManager.Instance.GenObjectID();
				cloneMems.Add(id, mem);
			}
			//-----获取克隆物体的逻辑父物体
			if (memList[0].MementoType() == typeof(Building).Name)
			{
				parentID = World.current.ID;
			}
			else
			{
				parentID = FloorPlan.current.ID;
			}
			firstExecute = true;
		}

		// Cmd名称
		public static string CmdName = "CloneObjectList";

		/// <summary>
		/// 新复制出的物体ID  = 原生物体状态信息
		/// </summary>
		Dictionary<string, IMemento> cloneMems = new Dictionary<string, IMemento>();

		/// <summary>
		/// 克隆物体数组的父节点
		/// </summary>
		string parentID;

		/// <summary>
		/// Chooses in Execute between cloning live originals and recreating from the stored
		/// mementos.
		/// </summary>
		bool firstExecute = true;

		/// <summary>
		/// 存储克隆生成出来的物体
		/// </summary>
		public List<BaseObject> result = new List<BaseObject>();

		/// <summary>
		/// 暴露出克隆生成出来的物体
		/// </summary>
		/// <returns></returns>
		public List<BaseObject> GetResultList()
		{
			return result;
		}

		public override void Execute()
		{
			// result is cleared on every run, so it lists only the objects made by this execution.
			result.Clear();
			if(firstExecute)
			{
				//如果首次执行，则从原始物体克隆而来
				foreach (KeyValuePair<string, IMemento> pair in cloneMems)
				{
					string newID = pair.Key;
					IMemento curMem = pair.Value;
					// The memento's own ID names the source object. A source or parent that cannot
					// be found is skipped silently, so result can be shorter than cloneMems.
					string oriObjectID = curMem.GetID();

					BaseObject original = ObjectManager.Instance.FindObject(oriObjectID);
					BaseObject par = ObjectManager.Instance.FindObject(parentID);

					if (original != null && par != null)
					{
						BaseObject cloneInstance = original.Clone(newID, par);
						cloneInstance.Build();
						result.Add(cloneInstance);
						// Only Building clones are explicitly shown after Build.
						if (curMem.MementoType() == "Building")
						{
							cloneInstance.Show(true);
						}
					}
				}
				firstExecute = false;
			}
			else
			{
				//否则（再次Redo或者执行ToJson之后执行该方法），从快照中恢复物体
				foreach (KeyValuePair<string, IMemento> pair in cloneMems)
				{
					string newID = pair.Key;
					IMemento curMem = pair.Value;
					// On later runs each clone goes under the parent that the memento reports
					// through GetParentID, not under parentID, and receives the source's stored
					// state.
					string parID = curMem.GetParentID();
					BaseObject par = ObjectManager.Instance.FindObject(parID);

					BaseObject cloneInstance = ObjectManager.Instance.CreateObject(newID, par, curMem.MementoType());
					// An entry is skipped if CreateObject returns null.
					if(cloneInstance == null)
					{
						continue;
					}
					cloneInstance.RestoreMemento(pair.Value);
					cloneInstance.Build();
					result.Add(cloneInstance);
				}
			}
		}

		public override void UnExecute()
		{
			// Undo destroys every generated ID in cloneMems, whether or not that clone was
			// actually created.
			foreach (KeyValuePair<string, IMemento> pair in cloneMems)
			{
				ObjectManager.Instance.DestroyObject(pair.Key);
			}
		}

		public override string ToJson()
		{
			JsonWriter writer = new JsonWriter();
			writer.WriteObjectStart();
			writer.WritePropertyName("cmd");
			writer.Write(CmdName);
			writer.WritePropertyName("pID");
			writer.Write(parentID);
			// Dictionary enumeration order decides which clone gets idx0, idx1 and so on, and
			// FromJson rebuilds the entries in that index order.
			int i = 0;
			foreach (KeyValuePair<string, IMemento> pair in cloneMems)
			{
				//复制所有物体的信息 包括物体ID及物体状态
				writer.WritePropertyName("idx" + i);
				writer.WriteObjectStart();

				writer.WritePropertyName("id");
				writer.Write(pair.Key);
				writer.WritePropertyName("mem");
				writer.WriteObjectStart();
				pair.Value.SerializeToJson(writer);
				writer.WriteObjectEnd();

				writer.WriteObjectEnd();
				i++;

			}

			writer.WriteObjectEnd();
			return writer.ToString();
		}

		public override void FromJson(JsonData jsonData)
		{
			base.FromJson(jsonData);
			// pID is required here, unlike in the delete commands.
			parentID = jsonData["pID"].ToString();
			cloneMems.Clear();
			int i = 0;
			string key = "idx" + i;
			// As in CmdDestroyObjectList, reading stops at the first missing idx key.
			while (jsonData.ContainsKey(key))
			{
				JsonData idx = jsonData[key];
				//根据物体状态信息生成相关的物体属性
				IMemento mem = ObjectFactory.CreateMemento(idx["mem"]["type"].ToString());
				mem.DeseriallizeFromJson(idx["mem"]);
				cloneMems.Add(idx["id"].ToString(), mem);
				i++;
				key = "idx" + i;
			}
		}
	}


	/// <summary>
	/// 移动一批物体
	/// </summary>
	internal class CmdMoveObjects : BaseCommand
	{
		/// <summary>
		/// Holds object IDs, which Execute and UnExecute look up again on every call.
		/// </summary>
		private List<string> nameList = new List<string>();
		private Vector3 offset;

		public CmdMoveObjects()
		{

		}

		/// <summary>
		/// Stores only the IDs and the offset; nothing moves until Execute.
		/// </summary>
		public CmdMoveObjects(List<BaseObject> objs, Vector3 p_offset)
		{
			for (int i = 0; i < objs.Count; i++)
			{
				BaseObject obj = objs[i];
				nameList.Add(obj.ID);
			}
			offset = p_offset;
		}

		public CmdMoveObjects(List<GameObject> objs, Vector3 p_offset)
		{
			for (int i = 0; i < objs.Count; i++)
			{
				var obj = objs[i];
				// Each GameObject must carry a BaseObject.
				var curObjID = obj.GetComponent<BaseObject>().ID;
				nameList.Add(curObjID);
			}
			offset = p_offset;
		}

		public static string CmdName = "MoveObjects";

		public override void Execute()
		{
			// Adds offset to the world position of each object that can still be found, and skips
			// the rest. For example, offset (1,0,-2) moves (3,0,3) to (4,0,1), and UnExecute
			// subtracts the offset again.
			for (int i = 0; i < nameList.Count; i++)
			{
				string name = nameList[i];
				BaseObject obj = Dranonor.ObjectManager.Instance.FindObject<BaseObject>(name);
				if (!obj)
					continue;
				obj.transform.position += offset;
			}
		}

		public override void UnExecute()
		{
			for (int i = 0; i < nameList.Count; i++)
			{
				string name = nameList[i];
				BaseObject obj = Dranonor.ObjectManager.Instance.FindObject<BaseObject>(name);
				if (!obj)
					continue;
				obj.transform.position -= offset;
			}
		}

		public override string ToJson()
		{
			JsonWriter writer = new JsonWriter();
			writer.WriteObjectStart();
			writer.WritePropertyName("cmd");
			writer.Write(CmdName);
			writer.WritePropertyName("offset");
			// offset is written as a string through StringConverter, and FromJson parses it back
			// with StringConverter.ParseVector3, so the two must use the same format.
			writer.Write(StringConverter.ToString(offset));
			writer.WritePropertyName("list");
			writer.WriteArrayStart();
			for (int i = 0; i < nameList.Count; i++)
				writer.Write(nameList[i]);
			writer.WriteArrayEnd();
			writer.WriteObjectEnd();
			return writer.ToString();
		}

		public override void FromJson(JsonData jsonData)
		{
			base.FromJson(jsonData);
			offset = StringConverter.ParseVector3(jsonData["offset"].ToString());
			nameList.Clear();
			JsonData jd = jsonData["list"];
			for (int i = 0; i < jd.Count; i++)
				nameList.Add(jd[i].ToString());
		}
	}

	/// <summary>
	/// 删除选中的墙体
	/// </summary>
	internal class CmdDestroyWallSelection : BaseCommand
	{
		/// <summary>
		/// Reads the selection at construction time: each selected object with a Wall component
		/// gets a CmdDestroyWall sub-command, and its ID is recorded. Every selected GameObject is
		/// expected to have a BaseObject.
		/// </summary>
		public CmdDestroyWallSelection()
		{
			for (int i = 0; i < Selector.Instance.SelectedList.Count; i++)
			{
				var go = Selector.Instance.SelectedList[i];
				var bo = go.GetComponent<BaseObject>();
				Wall wall = bo.GetComponent<Wall>();
				if (wall != null)
				{
					destroyCmds.Add(new CmdDestroyWall(wall));
					idList.Add(wall.ID);
				}
			}
		}

		private List<string> idList = new List<string>();
		private List<BaseCommand> destroyCmds = new List<BaseCommand>();

		public override void Execute()
		{
			Selector.Instance.ClearSelection();
			for (int i = 0; i < destroyCmds.Count; i++)
				destroyCmds[i].Execute();
		}

		/// <summary>
		/// The sub-commands are undone in the order they ran. Each restored wall is then found by
		/// ID and selected again, so only the walls return to the selection.
		/// </summary>
		public override void UnExecute()
		{
			for (int i = 0; i < destroyCmds.Count; i++)
				destroyCmds[i].UnExecute();

			for (int i = 0; i < idList.Count; i++)
			{
				Wall wall = Dranonor.ObjectManager.Instance.FindObject<Wall>(idList[i]);
				Selector.Instance.Select(wall.gameObject);
			}
		}
	}

	/// <summary>
	/// 删除选中的墙体拐角
	/// </summary>
	internal class CmdDestroyWallCornerSelection : BaseCommand
	{
		/// <summary>
		/// Same pattern as CmdDestroyWallSelection, except that a selected object qualifies by
		/// carrying the WallCorner tag rather than by having a component.
		/// </summary>
		public CmdDestroyWallCornerSelection()
		{
			for (int i = 0; i < Selector.Instance.SelectedList.Count; i++)
			{
				var go = Selector.Instance.SelectedList[i];
				var bo = go.GetComponent<BaseObject>();
				if (bo.gameObject.CompareTag(Dranonor.WallCorner.TAG))
				{
					var wallOrner = go.GetComponent<Dranonor.WallCorner>();
					destroyCmds.Add(new CmdDestroyWallCorner(wallOrner));
					mIDList.Add(bo.ID);
				}
			}
		}

		private List<BaseCommand> destroyCmds = new List<BaseCommand>();
		private List<string> mIDList = new List<string>();

		public override void Execute()
		{
			Selector.Instance.ClearSelection();
			for (int i = 0; i < destroyCmds.Count; i++)
				destroyCmds[i].Execute();
		}

		public override void UnExecute()
		{
			for (int i = 0; i < destroyCmds.Count; i++)
				destroyCmds[i].UnExecute();

			for (int i = 0; i < mIDList.Count; i++)
			{
				var wallOrner = Dranonor.ObjectManager.Instance.FindObject<Dranonor.WallCorner>(mIDList[i]);
				Selector.Instance.Select(wallOrner.gameObject);
			}
		}
	}

	/// <summary>
	/// 旋转摆设位置
	/// </summary>
	internal class CmdRotatePlacements : BaseCommand
	{
		private List<string> nameList = new List<string>();
		private float deltaAngle;
		private Vector3 center = Vector3.zero;
		/// <summary>
		/// When true, all objects turn together around their shared center; when false, each object
		/// turns in place about its own up axis.
		/// </summary>
		private bool commonSelfAxis;
		public CmdRotatePlacements()
		{

		}

		/// <summary>
		/// center is the mean of the positions at construction and is never recomputed: positions
		/// (0,0,0) and (2,0,4) give (1,0,2).
		/// </summary>
		public CmdRotatePlacements(List<GameObject> objs, float d, bool csa)
		{
			foreach (GameObject obj in objs)
			{
				nameList.Add(obj.GetComponent<BaseObject>().ID);
				center += obj.transform.position;
			}
			center /= (float)objs.Count;
			deltaAngle = d;
			commonSelfAxis = csa;
		}

		public static string CmdName = "RotatePlacements";

		public override void Execute()
		{
			if (commonSelfAxis)
			{
				foreach (var name in nameList)
				{
					Placement placement = Dranonor.ObjectManager.Instance.FindObject<Placement>(name);
					if (!placement)
					{
					}
					else
					{
						// Shifting by -center, rotating about the world origin and shifting back
						// amounts to rotating about center on the Y axis by deltaAngle degrees.
						Vector3 pos = placement.transform.position - center;
						placement.transform.position = pos;
						placement.transform.RotateAround(Vector3.zero, Vector3.up, deltaAngle);
						placement.transform.position += center;
					}
				}
			}
			else
			{
				foreach (var name in nameList)
				{
					Placement placement = Dranonor.ObjectManager.Instance.FindObject<Placement>(name);
					if (!placement)
					{
					}
					else
					{
						// Rotates about the object's own up axis (Space.Self is the default for
						// Transform.Rotate) and leaves its position unchanged.
						placement.transform.Rotate(Vector3.up, deltaAngle);
					}
				}
			}
		}

		public override void UnExecute()
		{
			if (commonSelfAxis)
			{
				foreach (var name in nameList)
				{
					Placement placement = Dranonor.ObjectManager.Instance.FindObject<Placement>(name);
					if (!placement)
					{
					}
					else
					{
						// Same shift-rotate-shift as in Execute, with the angle negated.
						Vector3 pos = placement.transform.position - center;
						placement.transform.position = pos;
						placement.transform.RotateAround(Vector3.zero, Vector3.up, -deltaAngle);
						placement.transform.position += center;
					}
				}
			}
			else
			{
				foreach (var name in nameList)
				{
					Placement placement = Dranonor.ObjectManager.Instance.FindObject<Placement>(name);
					if (!placement)
					{
					}
					else
					{
						placement.transform.Rotate(Vector3.up, -deltaAngle);
					}
				}
			}
		}

		public override string ToJson()
		{
			JsonWriter writer = new JsonWriter();
			writer.WriteObjectStart();
			writer.WritePropertyName("cmd");
			writer.Write(CmdName);
			writer.WritePropertyName("center");
			writer.Write(StringConverter.ToString(center));
			writer.WritePropertyName("angle");
			// The angle is written with float.ToString and read back with float.Parse, both using
			// the current culture.
			writer.Write(deltaAngle.ToString());
			// local is written only when commonSelfAxis is true, and FromJson treats the mere
			// presence of the key as true.
			if(commonSelfAxis)
			{
				writer.WritePropertyName("local");
				writer.Write("1");
			}
			writer.WritePropertyName("list");
			writer.WriteArrayStart();
			for (int i = 0; i < nameList.Count; i++)
				writer.Write(nameList[i]);
			writer.WriteArrayEnd();
			writer.WriteObjectEnd();
			return writer.ToString();
		}

		public override void FromJson(JsonData jsonData)
		{
			base.FromJson(jsonData);
			center = StringConverter.ParseVector3(jsonData["center"].ToString());
			deltaAngle = float.Parse(jsonData["angle"].ToString());
			commonSelfAxis = false;
			if(jsonData.ContainsKey("local"))
			{
				commonSelfAxis = true;
			}
			nameList.Clear();
			JsonData jd = jsonData["list"];
			for (int i = 0; i < jd.Count; i++)
				nameList.Add(jd[i].ToString());
		}
	}
}
