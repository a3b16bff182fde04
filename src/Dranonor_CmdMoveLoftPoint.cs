/*
 * Moves one loft point by an offset as an undoable command, identifying the point by its loft's ID
 * and its index in that loft's point list. Execute adds the offset to the point's current position
 * and UnExecute subtracts it, each followed by a rebuild. Because the change is relative, undo
 * gets back the original position only if nothing else moved the point in between.
 */
using UnityEngine;
using System;
using LitJson;
namespace Dranonor
{
    class CmdMoveLoftPoint : BaseCommand
    {
        public static string CmdName = "MoveLoftPoint"; 

        Vector3 moveOffSet;
        int index;  // 控制点的下表
        String mID;

        public CmdMoveLoftPoint()
        {
        }

        /// <summary>
        /// The loft ID and the index are read from the point's parent at construction, so the order
        /// of the point list must not change before the command runs.
        /// </summary>
        public CmdMoveLoftPoint(LoftPoint pp, Vector3 offSet)
        {
            moveOffSet = offSet;
            mID = pp.Parent.ID;
            index = pp.Parent.PipePoints.IndexOf(pp);
        }

        public override void Execute()
        {
            Loft pl = ObjectManager.Instance.FindObject<Loft>(mID);
            LoftPoint pp = pl.PipePoints[index];

            // For example, a point at (1,0,2) with offset (0,3,0) moves to (1,3,2), and undo
            // subtracts back to (1,0,2).
            Vector3 finalPos = pp.GetPosition() + moveOffSet;

            pp.SetPosition(finalPos);
            pl.Build();
        }

        public override void UnExecute()
        {
            Loft pl = ObjectManager.Instance.FindObject<Loft>(mID);
            LoftPoint pp = pl.PipePoints[index];
            Vector3 finalPos = pp.GetPosition() - moveOffSet;
            pp.SetPosition(finalPos);
            pl.Build();
        }

        public override string ToJson()
        {
            JsonWriter write = new JsonWriter();

            write.WriteObjectStart();

            write.WritePropertyName("id");
            write.Write(mID);

            write.WritePropertyName("idx");
            write.Write(index);

            write.WritePropertyName("offset");
            write.Write(StringConverter.ToString(moveOffSet));

            write.WritePropertyName("cmd");
            write.Write(CmdName);

            write.WriteObjectEnd();

            return write.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            mID = jsonData["id"].ToString();
            index = int.Parse(jsonData["idx"].ToString());
            // Only the offset is stored, not the absolute positions, matching the relative Execute
            // and UnExecute.
            moveOffSet = StringConverter.ParseVector3(jsonData["offset"].ToString());
        }
    }
}
