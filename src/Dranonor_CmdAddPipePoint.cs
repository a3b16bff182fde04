/*
 * Inserts a point into a loft as an undoable command. The loft and the new point are both
 * identified by string IDs, so the command can be replayed from JSON. The constructors record the
 * loft ID, the position, the insertion index and a freshly generated point ID. Execute inserts the
 * point and rebuilds the loft. UnExecute deletes the point at that same index and rebuilds. The
 * point ID is generated once and serialized, so redoing or replaying recreates the point under the
 * same ID.
 */
using UnityEngine;
using LitJson;
namespace Dranonor
{
    class CmdAddPipePoint : BaseCommand
    {
        public static string CmdName = "AddPipePoint";
        
        Vector3 addPos;
        /// <summary>
        /// Used both as the insertion index passed to AddPoint and as the index that UnExecute
        /// deletes, so both steps act on the same list slot.
        /// </summary>
        int index = -1;
        string mID;
        string mLoftPointID;


        public CmdAddPipePoint()
        {
        }

        /// <summary>
        /// Looks the loft up immediately, so the loft must already exist. The index is taken as the
        /// current point count minus one: for example, a loft with 4 points gives index 3.
        /// </summary>
        public CmdAddPipePoint(string id, Vector3 pos)
        {
            Loft pl = ObjectManager.Instance.FindObject<Loft>(id);
            mID = id;
            addPos = pos;
            index = pl.PipePoints.Count - 1;

            // The point ID is generated here rather than in Execute, so every re-execution of this
            // command reuses one ID.
            mLoftPointID = ObjectManager.Instance.GenObjectID();
        }

        public CmdAddPipePoint(string id, Vector3 pos, int ppIndex)
        {
            mID = id;
            addPos = pos;
            index = ppIndex;

            mLoftPointID = ObjectManager.Instance.GenObjectID();
        }

        public override void Execute()
        {
            Loft pl = ObjectManager.Instance.FindObject<Loft>(mID);
            if (pl == null)
            {
                Debug.LogError("not find Route " + mID);
            }
            LoftPoint pp = pl.AddPoint(addPos, index, mLoftPointID);
            pl.Build();
        }

        public override void UnExecute()
        {
            Loft pl = ObjectManager.Instance.FindObject<Loft>(mID);
            if (pl == null)
            {
                Debug.LogError("not find Route " + mID);
            }

            // Removes by index, not by mLoftPointID, so the inserted point must still sit at the
            // index it was added at.
            pl.delPoint(index);
            pl.Build();
        }

        public override string ToJson()
        {
            JsonWriter write = new JsonWriter();

            write.WriteObjectStart();
            write.WritePropertyName("id");
            write.Write(mID);

            write.WritePropertyName("rpID");
            write.Write(mLoftPointID);

            write.WritePropertyName("idx");
            write.Write(index);

            write.WritePropertyName("pos");
            write.Write(StringConverter.ToString(addPos));

            write.WritePropertyName("cmd"); //指令类型
            write.Write(CmdName);

            write.WriteObjectEnd();

            return write.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            mID = jsonData["id"].ToString();
            mLoftPointID = jsonData["rpID"].ToString();
            // The index is written as a JSON number and read back through its string form.
            index = int.Parse(jsonData["idx"].ToString());
            addPos = StringConverter.ParseVector3(jsonData["pos"].ToString());
        }

    }
}
