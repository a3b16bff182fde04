/*
 * Creates a route from a path of points and a colour as an undoable command, under an ID generated
 * when the command is built. Execute creates the route under an optional parent, builds it and
 * keeps it for GetResult. UnExecute destroys the object with that ID and drops the reference.
 * ToJson stores the ID, parent ID, path and colour, and FromJson restores them, so a replay
 * creates the route under the same ID.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

namespace Dranonor
{
    class CmdCreateRoute : BaseCommand
    {
        public static string CmdName = "CreateRoute";


        LoftSection.SectionType mSectionType;
        /// <summary>
        /// The caller's list object itself is kept, not a copy, so later changes the caller makes
        /// to that list alter what Execute builds.
        /// </summary>
        List<Vector3> plPath;
        Color plColor;

        string mID;
        string mParentID;

        /// <summary>
        /// Set by Execute and cleared by UnExecute, so GetResult returns null before execution and
        /// after undo.
        /// </summary>
        Route mCreatedRoute;

        public CmdCreateRoute()
        {
            plPath = new List<Vector3>();
        }

        /// <summary>
        /// Leaves mParentID null, so Execute passes a null parent ID to FindObject.
        /// </summary>
        public CmdCreateRoute(LoftSection.SectionType sectionType, List<Vector3> path, Color color)
        {
            mID = ObjectManager.Instance.GenObjectID();
            mSectionType = sectionType;
            this.plPath = path;
            this.plColor = color;
        }

        public CmdCreateRoute(List<Vector3> path, Color color, BaseObject parent)
        {
            mID = ObjectManager.Instance.GenObjectID();
            this.plPath = path;
            this.plColor = color;
            // Only the parent's ID is stored, so Execute looks the parent up again each time it
            // runs.
            mParentID = parent.ID;
        }

        public Route GetResult()
        {
            return mCreatedRoute;
        }

        public override void Execute()
        {
            BaseObject parentObj = ObjectManager.Instance.FindObject(mParentID);
            Route pl = Route.Create(mID, plPath, DefaultResources.RouteDefaultTex, plColor, parentObj);
            pl.Build();
            mCreatedRoute = pl;
        }

        public override void UnExecute()
        {
            ObjectManager.Instance.DestroyObject(mID);
            mCreatedRoute = null;
        }

        public override string ToJson()
        {
            JsonWriter write = new JsonWriter();
            write.WriteObjectStart();

            write.WritePropertyName("id");
            write.Write(mID);

            write.WritePropertyName("pID");
            write.Write(mParentID);

            write.WritePropertyName("path");
            write.WriteArrayStart();
            for (int i = 0; i < plPath.Count; ++i)
            {
                write.Write(StringConverter.ToString(plPath[i]));
            }
            write.WriteArrayEnd();

            write.WritePropertyName("color");
            write.Write(StringConverter.ToString(plColor));

            write.WritePropertyName("cmd"); //指令类型
            write.Write(CmdName);

            write.WriteObjectEnd();
            return write.ToString();
        }

        public override void FromJson(JsonData jsonData)
        {
            // The path is cleared before filling so repeated loads do not append to an earlier
            // path. The parameterless constructor is what creates this list.
            plPath.Clear();

            base.FromJson(jsonData);

            mID = jsonData["id"].ToString();
            // The null check lets a route saved with no parent ID load with a null parent.
            mParentID = jsonData["pID"] != null ? jsonData["pID"].ToString() : null;

            JsonData pathData = jsonData["path"];
            for (int i = 0; i < pathData.Count; ++i)
            {
                // Each path point is stored as its own string element, and the elements are read
                // back in path order.
                plPath.Add(StringConverter.ParseVector3(pathData[i].ToString()));
            }

            plColor = StringConverter.ParseColor(jsonData["color"].ToString());
        }
    }
}
