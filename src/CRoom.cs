/*
 * Holds a room outline read from the "vertices" array, with each entry parsed into a Vector3 in
 * order. Export writes the points list, a zero position and three fixed child entries, floor,
 * ceiling and roof, each holding only a name and a cls.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    public class CRoom : CBase
    {
        private List<Vector3> mVertices = new List<Vector3>();
        public CRoom(string id, JsonData data, CBase parent)
            :base(id,data,parent)
        {
            mCls = "Room";
            mName = "Room";
            JsonData vertices = mData["vertices"];
            for (int i =0 ; i < vertices.Count; i++)
            {
                Vector3 pos = StringConverter.ParseVector3(vertices[i].ToString());
                mVertices.Add(pos);
            }

            
        }
        public override void GetConvertData(ref System.Collections.Generic.Dictionary<string, System.Collections.IEnumerable> data)
        {
            base.GetConvertData(ref data);
            // The Vector3 list itself goes into the dictionary rather than a string form, unlike
            // most fields elsewhere.
            data.Add("points", mVertices);
            // Position is always written as the origin, whatever the JSON holds.
            data.Add("pos", StringConverter.ToString(Vector3.zero));

            Dictionary<string, System.Collections.IEnumerable> floor = new Dictionary<string, System.Collections.IEnumerable>();
            floor.Add("name", "floor");
            floor.Add("cls", "Floor");

            Dictionary<string, System.Collections.IEnumerable> ceiling = new Dictionary<string, System.Collections.IEnumerable>();
            ceiling.Add("name", "ceiling");
            ceiling.Add("cls", "Ceiling");

            Dictionary<string, System.Collections.IEnumerable> roof= new Dictionary<string, System.Collections.IEnumerable>();
            roof.Add("name", "roof");
            roof.Add("cls", "Roof");


            data.Add("floor", floor);
            data.Add("ceiling", ceiling);
            data.Add("roof", roof);

        }

    }
}
