/*
 * Changes a loft's colour as an undoable command. It records the colour the loft had when the
 * command was built alongside the requested colour. Execute and UnExecute set one colour or the
 * other directly, without rebuilding the loft. Both colours travel through JSON as strings
 * produced by StringConverter.
 */
using UnityEngine;
using LitJson;
namespace Dranonor
{
    class CmdChangeRouteColor : BaseCommand
    {
        public static string CmdName = "ChangeRouteColor"; 

        Color oldColor;
        Color newColor;
        string mID;
        public CmdChangeRouteColor()
        {
        }

        /// <summary>
        /// The old colour is captured here, so construction must come before the colour changes. If
        /// the loft is missing, both colours keep the Color struct's default value.
        /// </summary>
        public CmdChangeRouteColor(string id, Color color)
        {
            mID = id;
            Loft pl = ObjectManager.Instance.FindObject<Loft>(mID);
            if (pl == null)
            {
                Debug.LogError("not find Route " + id);
            }
            else
            {
                oldColor = pl.GetColor();
                newColor = color;
            }
        }

        public override void Execute()
        {
            Loft pl = ObjectManager.Instance.FindObject<Loft>(mID);
            // The colour is applied without calling Build, unlike the point and parameter
            // commands.
            pl.SetColor(this.newColor);
        }

        public override void UnExecute()
        {
            Loft pl = ObjectManager.Instance.FindObject<Loft>(mID);
            pl.SetColor(this.oldColor);
        }

        public override string ToJson()
        {
            JsonWriter write = new JsonWriter();

            write.WriteObjectStart();

            write.WritePropertyName("id");
            write.Write(mID);

            write.WritePropertyName("oldCol");
            write.Write(StringConverter.ToString(oldColor));

            write.WritePropertyName("newCol");
            write.Write(StringConverter.ToString(newColor));

            write.WritePropertyName("cmd");
            write.Write(CmdName);

            write.WriteObjectEnd();

            return write.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);
            mID = jsonData["id"].ToString();
            // Both colours are restored, so a command loaded from JSON can undo as well as redo.
            oldColor = StringConverter.ParseColor(jsonData["oldCol"].ToString());
            newColor = StringConverter.ParseColor(jsonData["newCol"].ToString());
        }
    }
}
