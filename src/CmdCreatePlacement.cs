/*
 * Creates a Placement, or a VideoProbe when the bundle's type says so, inside a floor plan as an
 * undoable, JSON-serializable command. The constructor or FromJson fixes the ID, the plan ID, the
 * bundle and the transform. Execute resolves the floor plan and the bundle by ID, creates and
 * builds the object, and keeps it for GetResult. ToJson omits default values that FromJson fills
 * back in.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    //创建方块命令
    class CmdCreatePlacement : BaseCommand
    {
        public CmdCreatePlacement()
        {
        }

        /// <summary>
        /// The ID is generated here and only the plan's ID is kept, so Execute can be replayed
        /// after undo with the same ID.
        /// </summary>
        public CmdCreatePlacement(string pmName, string bdId, Vector3 p, Quaternion r, Vector3 s, FloorPlan plan)
        {
            id = ObjectManager.Instance.GenObjectID();
            name = pmName;
            bundleId = bdId;
            pos = p;
            rot = r;
            scl = s;
            planId = plan.ID;
        }

        public static string CmdName = "CreatePlacement";

        public Placement GetResult()
        {
            return result;
        }

        /// <summary>
        /// The bundle is looked up in BundleLibrary to pick the object class. A VideoProbe is built
        /// with a fixed name, not the stored one.
        /// </summary>
        public override void Execute()
        {
            FloorPlan floorPlan = ObjectManager.Instance.FindObject<FloorPlan>(planId);
            Placement pm = null;
            BundleObj bundle = BundleLibrary.Instance.FindBundleObj(bundleId);
            if (bundle.type == BundleType.VideoProbe)
            {
                pm = ObjectManager.Instance.CreateObject<VideoProbe>(id, floorPlan);
                pm.BuildParam("监控摄像头", bundleId, pos, rot, scl);
            }
            else
            {
                pm = ObjectManager.Instance.CreateObject<Placement>(id, floorPlan);
                // The Unity object truth test skips BuildParam when the created object is null or
                // destroyed.
                if (pm)
                {
                    pm.BuildParam(name, bundleId, pos, rot, scl);
                }
            }

            // A user ID is attached only when one came from JSON. The constructor path leaves it
            // null, so nothing is set.
            if (!string.IsNullOrEmpty(userId))
            {
                pm.UserID = userId;
            }
            result = pm;
        }

        public override void UnExecute()
        {
            ObjectManager.Instance.DestroyObject(id);
        }

        /// <summary>
        /// ID, parent and bundle are always written. The name "Placement", an empty user ID, zero
        /// position, identity rotation and unit scale are omitted to match FromJson's defaults.
        /// </summary>
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("id");
            writer.Write(id);
            writer.WritePropertyName("parentId");
            writer.Write(planId);
            writer.WritePropertyName("bundleId");
            writer.Write(bundleId);
            if (name != "Placement")
            {
                writer.WritePropertyName("name");
                writer.Write(name);
            }
            if (string.IsNullOrEmpty(userId) == false)
            {
                writer.WritePropertyName("uid");
                writer.Write(userId);
            }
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
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        /// <summary>
        /// A missing "id" gets a fresh ID. A missing "parentId" falls back to FloorPlan.current,
        /// which must then be set. "bundleId" is required.
        /// </summary>
        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            id = null;
            if (jsonData.ContainsKey("id"))
            {
                id = jsonData["id"].ToString();
            }
            else
            {
                id = ObjectManager.Instance.GenObjectID();
            }
            userId = null;
            if(jsonData.ContainsKey("uid"))
            {
                userId = jsonData["uid"].ToString();
            }
            if (jsonData.ContainsKey("parentId"))
            {
                planId = jsonData["parentId"].ToString();
            }
            else
            {
                planId = FloorPlan.current.ID;
            }
            bundleId = jsonData["bundleId"].ToString();
            name = "Placement";
            if (jsonData.ContainsKey("name"))
            {
                name = jsonData["name"].ToString();
            }
            // The user ID ends up as the "uid" value or an empty string.
            userId = string.Empty;
            if(jsonData.ContainsKey("uid"))
            {
                userId = jsonData["uid"].ToString();
            }
            pos = Vector3.zero;
            if (jsonData.ContainsKey("pos"))
            {
                // Position and scale are parsed from the raw JSON value with JsonConverter;
                // rotation is parsed from its string form.
                pos = JsonConverter.ParseVector3(jsonData["pos"]);
            }
            rot = Quaternion.identity;
            if (jsonData.ContainsKey("rot"))
            {
                rot = StringConverter.ParseQuaternion(jsonData["rot"].ToString());
            }
            scl = Vector3.one;
            if (jsonData.ContainsKey("scl"))
            {
                scl = JsonConverter.ParseVector3(jsonData["scl"]);
            }
        }

        string name;
        string id;
        string userId;
        string planId;
        string bundleId;
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;
        Vector3 scl = Vector3.one;
        Placement result;
    }

}
