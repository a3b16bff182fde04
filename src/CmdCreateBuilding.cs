/*
 * Creates a Building under World.current as an undoable command with JSON round-tripping. The
 * building ID is generated once in the parameterised constructor or read from JSON. Execute and
 * UnExecute create and destroy the same object by that ID. ToJson leaves out values equal to the
 * defaults that FromJson substitutes, so a round trip restores the same building.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    //创建建筑命令
    class CmdCreateBuilding : BaseCommand
    {
        public CmdCreateBuilding()
        {
        }

        /// <summary>
        /// The ID is generated here rather than in Execute, so redo after undo recreates the
        /// building under the same ID.
        /// </summary>
        public CmdCreateBuilding(string bdName, Vector3 p, Quaternion r, Vector3 vol)
        {
            id = ObjectManager.Instance.GenObjectID();
            name = bdName;
            volume = vol;
            pos = p;
            rot = r;
        }
        
        public static string CmdName = "CreateBuilding";

        public Building GetResult()
        {
            return building;
        }

        /// <summary>
        /// Each Execute creates a new Building object, sizes it with BuildParam, then places it.
        /// Position and rotation are set after BuildParam.
        /// </summary>
        public override void Execute()
        {
            building = ObjectManager.Instance.CreateObject<Building>(id, World.current);
            building.BuildParam(name, volume);
            building.transform.position = pos;
            building.transform.rotation = rot;
        }

        public override void UnExecute()
        {
            ObjectManager.Instance.DestroyObject(id);
        }

        /// <summary>
        /// Fields equal to their defaults are skipped: the localized default name from
        /// Language.get, Building.DefaultVolume, zero position and identity rotation.
        /// </summary>
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            writer.WritePropertyName("id");
            writer.Write(id);
            if (name != Language.get("建筑"))
            {
                writer.WritePropertyName("name");
                writer.Write(name);
            }
            if (volume != Building.DefaultVolume)
            {
                writer.WritePropertyName("vol");
                writer.Write(StringConverter.ToString(volume));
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
            writer.WriteObjectEnd();
            return writer.ToString();
        }

        /// <summary>
        /// A missing "id" logs an error and returns, leaving every other field at its previous
        /// value.
        /// </summary>
        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            if(!jsonData.ContainsKey("id"))
            {
                Debug.LogError(CmdName + " : 找不到 id. ");
                return;
            }
            id = jsonData["id"].ToString();
            name = Language.get("建筑");
            if(jsonData.ContainsKey("name"))
            {
                name = jsonData["name"].ToString();
            }
			// Each optional field starts at the same default that ToJson compares against, so
			// omitted keys come back unchanged.
			volume = Building.DefaultVolume;
			if (jsonData.ContainsKey("vol"))
			{
				volume = StringConverter.ParseVector3(jsonData["vol"].ToString());
			}
            pos = Vector3.zero;
            if (jsonData.ContainsKey("pos"))
            {
                pos = StringConverter.ParseVector3(jsonData["pos"].ToString());
            }
            rot = Quaternion.identity;
            if (jsonData.ContainsKey("rot"))
            {
                rot = StringConverter.ParseQuaternion(jsonData["rot"].ToString());
            }
        }

        string name;
        string id;
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;
        Vector3 volume;
        Building building;
		Transform root;
    }
}
