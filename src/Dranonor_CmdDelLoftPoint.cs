/*
 * Removes one point from a loft as an undoable command, remembering the point's index, position
 * and ID. Both constructors resolve the loft and the point and pass them to Init, which records
 * what is needed to put the point back. Execute deletes the point by index and rebuilds the loft.
 * UnExecute adds a point at the saved index and position, under the saved ID, and rebuilds.
 */
using UnityEngine;
using System;
using LitJson;

namespace Dranonor
{
    class CmdDelLoftPoint : BaseCommand
    {
        public static string CmdName = "DelLoftPoint";
        
        Vector3 delPos;
        int index;    // 控制点的下表
        string mRouteID;
        string mLoftPointID;

        public CmdDelLoftPoint()
        {
        }


        /// <summary>
        /// The loft is found by ID while the point is given directly, so the point passed in should
        /// belong to that loft.
        /// </summary>
        public CmdDelLoftPoint(string id, LoftPoint pp)
        {
            Loft pl = ObjectManager.Instance.FindObject<Loft>(id);

            Init(pl, pp);

        }

        /// <summary>
        /// Finds the point by ID and takes its parent object as the loft, so that parent must be a
        /// Loft.
        /// </summary>
        public CmdDelLoftPoint(string LoftPointID)
        {
            LoftPoint pp =  ObjectManager.Instance.FindObject<LoftPoint>(LoftPointID);

            Loft pl = pp.ParentObject as Loft; 

            Init(pl, pp);
        }

        /// <summary>
        /// Must run while the point is still in the loft, because the index and the position are
        /// read from the live objects.
        /// </summary>
        private void Init(Loft route, LoftPoint LoftPoint)
        {
            mRouteID = route.ID;
            mLoftPointID = LoftPoint.ID;
            index = route.PipePoints.IndexOf(LoftPoint);
            delPos = LoftPoint.GetPosition();
        }


        public override void Execute()
        {
            Loft pl = ObjectManager.Instance.FindObject<Loft>(mRouteID);
            if (pl == null)
            {
                Debug.LogError("not find Route " + mRouteID);
            }

            // Deletes by index, so the point must still be at the position Init recorded.
            pl.delPoint(index);
            pl.Build();
        }

        public override void UnExecute()
        {
            Loft pl = ObjectManager.Instance.FindObject<Loft>(mRouteID);
            if (pl == null)
            {
                Debug.LogError("not find Route " + mRouteID);
            }

            // Uses the same index, position and ID that were recorded before deletion.
            LoftPoint pp = pl.AddPoint(delPos, index, mLoftPointID);
            pl.Build();
        }

        public override string ToJson()
        {
            JsonWriter write = new JsonWriter();

            write.WriteObjectStart();
            write.WritePropertyName("id");
            write.Write(mRouteID);

            write.WritePropertyName("rpID");
            write.Write(mLoftPointID);

            write.WritePropertyName("idx");
            write.Write(index);

            write.WritePropertyName("pos");
            write.Write(StringConverter.ToString(delPos));

            write.WritePropertyName("cmd"); //指令类型
            write.Write(CmdName);

            write.WriteObjectEnd();

            return write.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            mRouteID = jsonData["id"].ToString();
            mLoftPointID = jsonData["rpID"].ToString();
            // The index is read back from its JSON number through a string parse.
            index = int.Parse(jsonData["idx"].ToString());
            delPos = StringConverter.ParseVector3(jsonData["pos"].ToString());
        }

    }
}
