/*
 * Creates a Line object that links two scene objects, as an undoable command with JSON
 * round-tripping. The line's ID is the two object IDs joined by an underscore. The other link-line
 * commands rebuild this same key to find the line again. Execute builds the line's path from the
 * lower object to the higher one and applies the stored colour. UnExecute destroys the line by ID.
 */
using System;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class CmdCreateLinkLine : BaseCommand
    {
        public CmdCreateLinkLine()
        {
        }
        
        /// <summary>
        /// The key follows argument order. For objA "12" and objB "34" the line ID is "12_34".
        /// </summary>
        public CmdCreateLinkLine(BaseObject objA, BaseObject objB)
        {
            id = objA.ID + "_" + objB.ID;
            objAId = objA.ID;
            objBId = objB.ID;
        }

        public CmdCreateLinkLine(BaseObject objA, BaseObject objB, Color col)
        {
            id = objA.ID + "_" + objB.ID;
            objAId = objA.ID;
            objBId = objB.ID;
            color = col;
        }

        public static string CmdName = "CreateLinkLine";

        public override void Execute()
        {
            BaseObject objA = ObjectManager.Instance.FindObject<BaseObject>(objAId);
            BaseObject objB = ObjectManager.Instance.FindObject<BaseObject>(objBId);

            Line line;
            // The line is parented under the lower object's parent and its path runs from lower to
            // higher, but the ID keeps argument order. For example, A at y=5 and B at y=2 gives
            // parent B.ParentObject, the path GenerateLinePath(B, A), and the ID A_B. Equal
            // heights take the else branch.
            if (objA.transform.position.y > objB.transform.position.y)
            {
                line = ObjectManager.Instance.CreateObject<Line>(id, objB.ParentObject);
                line.Path = GraphicAlgorithm.GenerateLinePath(objB, objA);
            }
            else
            {
                line = ObjectManager.Instance.CreateObject<Line>(id, objA.ParentObject);
                line.Path = GraphicAlgorithm.GenerateLinePath(objA, objB);
            }

            // The colour is applied before Build, so the built line uses it.
            line.SetColor(color);
            line.Build();
        }

        public override void UnExecute()
        {
            ObjectManager.Instance.DestroyObject(id);
        }

        /// <summary>
        /// The ID is not written; FromJson recomputes it from sId and eId. The colour is written as
        /// "r g b a" separated by spaces.
        /// </summary>
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();

            writer.WritePropertyName("cmd");
            writer.Write(CmdName);

            writer.WritePropertyName("sId");
            writer.Write(objAId);

            writer.WritePropertyName("eId");
            writer.Write(objBId);

            writer.WritePropertyName("color");
            writer.Write(color.r + " " + color.g + " " + color.b + " " + color.a);

            writer.WriteObjectEnd();

            return writer.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            // Each endpoint may be given either as an object ID or as a user ID, which is resolved
            // to an object ID through UserObjectManager.
            if (jsonData.ContainsKey("sId"))
            {
                objAId = jsonData["sId"].ToString();
            }
            else if (jsonData.ContainsKey("sUId"))
            {
                string objUId =  jsonData["sUId"].ToString();
                BaseObject obj = UserObjectManager.Instance.FindObject(objUId);
                objAId = obj.ID;
            }

            if (jsonData.ContainsKey("eId"))
            {
                objBId = jsonData["eId"].ToString();
            }
            else if (jsonData.ContainsKey("eUId"))
            {
                string objUId = jsonData["eUId"].ToString();
                BaseObject obj = UserObjectManager.Instance.FindObject(objUId);
                objBId = obj.ID;
            }

            // The colour may be a four-element JSON array or a space-separated "r g b a" string.
            // Without the key, the default green is kept.
            if (jsonData.ContainsKey("color"))
            {
                JsonData color_arr = jsonData["color"];
                if (color_arr.IsArray)
                {
                    color = new Color(float.Parse(color_arr[0].ToString()),
                                              float.Parse(color_arr[1].ToString()),
                                              float.Parse(color_arr[2].ToString()),
                                              float.Parse(color_arr[3].ToString()));
                }
                else
                {
                    string[] strs = jsonData["color"].ToString().Split(' ');
                    color = new Color(float.Parse(strs[0]), float.Parse(strs[1]), float.Parse(strs[2]), float.Parse(strs[3]));
                }
            }

            // Missing endpoints throw here, before an ID like "_34" could be formed.
            if (string.IsNullOrEmpty(objAId) || string.IsNullOrEmpty(objBId))
            {
                throw new Exception("param is null");
            }

            id = objAId + "_" + objBId;
        }

        string id;
        string objAId;
        string objBId;
        /// <summary>
        /// Green is used for lines created with the two-argument constructor and for JSON without a
        /// colour.
        /// </summary>
        Color color = Color.green;
    }
}
