/*
 * Clones a Placement as an undoable command that can be written to JSON and replayed. The first
 * Execute copies the source under a new ID, builds the clone and stores a memento of it. Later
 * Executes, and any Execute after FromJson, rebuild the clone from that memento under the same ID.
 * UnExecute destroys the clone by that ID. Because the clone ID is fixed when the command is
 * created, undo and redo always touch the same object.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    //克隆物体命令
    public class CmdClonePlacement : BaseCommand
    {
        public CmdClonePlacement()
        {
        }

        //克隆
        public CmdClonePlacement(Placement pm)
        {
            sourceID = pm.ID;
            cloneID = ObjectManager.Instance.GenObjectID();
            buildParam = false;
        }

        //建筑并克隆
        public CmdClonePlacement(Placement pm, Vector3 _pos, Quaternion _rot, Vector3 _scl, FloorPlan plan)
        {
            sourceID = pm.ID;
            cloneID = ObjectManager.Instance.GenObjectID();
            buildParam = true;
            pos = _pos;
            rot = _rot;
            scl = _scl;
            name = pm.name;
            bundleId = pm.BundleId;
            planId = plan.ID;
        }
        
        public static string CmdName = "ClonePlacement";

        /// <summary>
        /// Returns null until Execute has run.
        /// </summary>
        public Placement GetResult()
        {
            return resultObj;
        }

        /// <summary>
        /// A null cloneMem marks the first run. A memento loaded by FromJson also sends execution
        /// down the redo branch, so a replayed command never reads the source object.
        /// </summary>
        public override void Execute()
        {
            if (cloneMem == null) //克隆
            {
                Placement source = ObjectManager.Instance.FindObject<Placement>(sourceID);
				        // The clone is created under the source's parent and receives the
				        // preassigned cloneID.
				        Placement clone = source.Clone(cloneID, source.ParentObject) as Placement;
                if (buildParam)
                {
                    clone.BuildParam(name, bundleId, pos, rot, scl);
                }
                else
                {
                    clone.Build();
                }
                // The memento is taken after building, so redo and ToJson reproduce the built
                // state and not the raw copy.
                cloneMem = clone.CreateMemento();
                resultObj = clone;
            }
            else //重做
            {
                // The redo branch looks the parent up by the ID recorded in the memento, so it
                // does not depend on the source still existing.
                BaseObject parentObj = ObjectManager.Instance.FindObject(cloneMem.GetParentID());
                Placement clone = ObjectManager.Instance.CreateObject<Placement>(cloneID, parentObj);
                clone.RestoreMemento(cloneMem);
                clone.Build();
                resultObj = clone;
            }
        }

        /// <summary>
        /// Only the clone is destroyed; the source is untouched.
        /// </summary>
        public override void UnExecute()
        {
            ObjectManager.Instance.DestroyObject(cloneID);
        }

        /// <summary>
        /// cloneMem is serialized directly, so this works only after Execute or FromJson has filled
        /// it.
        /// </summary>
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("sID");
            writer.Write(sourceID);
            writer.WritePropertyName("dID");
            writer.Write(cloneID);
            writer.WritePropertyName("pID");
            writer.Write(planId);
            writer.WritePropertyName("bID");
            writer.Write(bundleId);
            writer.WritePropertyName("name");
            writer.Write(name);
            writer.WritePropertyName("mem");
            writer.WriteObjectStart();
            cloneMem.SerializeToJson(writer);
            writer.WriteObjectEnd();
            // The build flag is stored as the string "1"; FromJson only checks that the key
            // exists. Values equal to the defaults are omitted. For example, a clone at
            // Vector3.zero writes no "pos", and FromJson restores zero.
            if (buildParam)
            {
                writer.WritePropertyName("build");
                writer.Write("1");
                if (pos != Vector3.zero)
                {
                    writer.WritePropertyName("pos");
                    writer.Write(StringConverter.ToString(pos));
                }
                if (rot != Quaternion.identity)
                {
                    writer.WritePropertyName("rot");
                    writer.Write(StringConverter.ToString(rot));
                }
                if (scl != Vector3.one)
                {
                    writer.WritePropertyName("scl");
                    writer.Write(StringConverter.ToString(scl));
                }
            }
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        /// <summary>
        /// sID, dID and mem are read without checks. pID, bID and name become null when the
        /// looked-up value is null.
        /// </summary>
        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            sourceID = jsonData["sID"].ToString();
            cloneID = jsonData["dID"].ToString();
            planId = jsonData["pID"] != null ? jsonData["pID"].ToString() : null;
            bundleId = jsonData["bID"] != null ? jsonData["bID"].ToString() : null;
            name = jsonData["name"] != null ? jsonData["name"].ToString() : null;
            // The memento class is chosen from the "type" field inside "mem" before that object's
            // data is read into it.
            cloneMem = ObjectFactory.CreateMemento(jsonData["mem"]["type"].ToString());
            cloneMem.DeseriallizeFromJson(jsonData["mem"]);
            // Transform values are reset to their defaults first, so keys left out by ToJson come
            // back as zero position, identity rotation and unit scale.
            buildParam = false;
            pos = Vector3.zero;
            rot = Quaternion.identity;
            scl = Vector3.one;
            if (jsonData.ContainsKey("build"))
            {
                buildParam = true;
                if (jsonData.ContainsKey("pos"))
                {
                    pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
                }
                if (jsonData.ContainsKey("rot"))
                {
                    rot = StringConverter.ParseQuaternion(jsonData["rot"].ToString());
                }
                if (jsonData.ContainsKey("scl"))
                {
                    scl = StringConverter.ParseVector3(jsonData["scl"].ToString());
                }
            }
        }

        string sourceID;
        string cloneID;
        IMemento cloneMem;
        bool buildParam;
        string name;
        string bundleId;
        string planId;
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;
        Vector3 scl = Vector3.one;
        Placement resultObj;
    }

}
