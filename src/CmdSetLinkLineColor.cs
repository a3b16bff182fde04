/*
 * Changes the colour of the link Line between two objects, keeping the previous colour for undo.
 * The line is found by ID each time through ObjectManager, using the two object IDs joined by an
 * underscore. The old colour is captured from the live line when the command is built, or when
 * FromJson is given only a new colour.
 */
using System;
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class CmdSetLinkLineColor : BaseCommand
    {
        public CmdSetLinkLineColor()
        {
        }
        /// <summary>
        /// The line must exist here, since its current colour is read to serve as the undo value.
        /// </summary>
        public CmdSetLinkLineColor(BaseObject objA, BaseObject objB, Color color)
        {
            id = objA.ID + "_" + objB.ID;
            Line line = ObjectManager.Instance.FindObject<Line>(id);
            oldColor = line.GetColor();
            newColor = color;
        }

        public static string CmdName = "SetLinkLineColor";

        public override void Execute()
        {
            Line line = ObjectManager.Instance.FindObject<Line>(id);
            line.SetColor(newColor);
        }

        public override void UnExecute()
        {
            Line line = ObjectManager.Instance.FindObject<Line>(id);
            line.SetColor(oldColor);
        }

        /// <summary>
        /// Both colours are written as "r g b a" strings separated by spaces, the format FromJson
        /// splits on.
        /// </summary>
        public override string ToJson()
        {
            JsonWriter writer = new JsonWriter();
            writer.WriteObjectStart();
            
            writer.WritePropertyName("cmd");
            writer.Write(CmdName);
            
            writer.WritePropertyName("id");
            writer.Write(id);
            
            writer.WritePropertyName("oColor");
            writer.Write(oldColor.r + " " + oldColor.g + " " + oldColor.b + " " + oldColor.a);
            
            writer.WritePropertyName("nColor");
            writer.Write(newColor.r + " " + newColor.g + " " + newColor.b + " " + newColor.a);
            
            writer.WriteObjectEnd();

            return writer.ToString();
        }

        /// <summary>
        /// The ID is taken as given, or rebuilt from two user IDs. The underscore key is tried in
        /// both orders, as lines keep the creator's argument order.
        /// </summary>
        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            if (jsonData.ContainsKey("id"))
            {
                id = jsonData["id"].ToString();
            }
            else if (jsonData.ContainsKey("sUId") && jsonData.ContainsKey("eUId"))
            {
                BaseObject objA = UserObjectManager.Instance.FindObject(jsonData["sUId"].ToString());
                BaseObject objB = UserObjectManager.Instance.FindObject(jsonData["eUId"].ToString());
                id = objA.ID + "_" + objB.ID;

                Line line = ObjectManager.Instance.FindObject<Line>(id);
                if (line == null)
                {
                    id = objB.ID + "_" + objA.ID;
                    line = ObjectManager.Instance.FindObject<Line>(id);
                }
            }

            // With both colours present, the command replays exactly. With only "color", the old
            // colour is read from the line now, so the line must exist when the JSON is loaded.
            if (jsonData.ContainsKey("oColor") && jsonData.ContainsKey("nColor"))
            {
                var strs = jsonData["oColor"].ToString().Split(' ');
                oldColor = new Color(float.Parse(strs[0]), float.Parse(strs[1]), float.Parse(strs[2]), float.Parse(strs[3]));

                strs = jsonData["nColor"].ToString().Split(' ');
                newColor = new Color(float.Parse(strs[0]), float.Parse(strs[1]), float.Parse(strs[2]), float.Parse(strs[3]));
            }
            else if (jsonData.ContainsKey("color"))
            {
                var strs = jsonData["color"].ToString().Split(' ');
                newColor = new Color(float.Parse(strs[0]), float.Parse(strs[1]), float.Parse(strs[2]), float.Parse(strs[3]));
                Line line = ObjectManager.Instance.FindObject<Line>(id);
                oldColor = line.GetColor();
            } 
        }

        string id;
        Color oldColor;
        Color newColor;
    }
}
