/*
 * Moves a whole loft by an offset as an undoable command, shifting the transform position of the
 * loft found by ID. Execute adds the offset and UnExecute subtracts it, so undo relies on nothing
 * else having moved the loft in between. The loft is not rebuilt.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    class CmdMoveRoute : BaseCommand
    {
        public static string CmdName = "MoveRoute";

        private string mID;
        private Vector3 mOffset;

        public CmdMoveRoute()
        {
        }

        public CmdMoveRoute(Loft route, Vector3 p_offset)
        {
            this.mID = route.ID;
            this.mOffset = p_offset;
        }

        public override void Execute()
        {
            Loft Route = ObjectManager.Instance.FindObject<Loft>(mID);
            // For example, a position of (5,0,0) with offset (-2,0,1) becomes (3,0,1).
            Route.transform.position = Route.transform.position + mOffset;
        }

        public override void UnExecute()
        {
            Loft Route = ObjectManager.Instance.FindObject<Loft>(mID);
            // Subtracting the same offset reverses the move, for example (3,0,1) back to (5,0,0).
            Route.transform.position = Route.transform.position - mOffset;
        }

        public override string ToJson()
        {

            JsonWriter write = new JsonWriter();

            write.WriteObjectStart();

            write.WritePropertyName("id");
            write.Write(mID);

            write.WritePropertyName("offset");
            write.Write(StringConverter.ToString(mOffset));

            write.WritePropertyName("cmd");
            write.Write(CmdName);

            write.WriteObjectEnd();

            return write.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            mID = jsonData["id"].ToString();
            // The offset is stored as a string from StringConverter and parsed back into a
            // Vector3.
            mOffset = StringConverter.ParseVector3(jsonData["offset"].ToString());
        }
    }
}
