/*
 * Creates a door or window on a wall and can undo it. There are three constructors: one generates
 * a fresh ID and takes a name, one takes the caller's ID, and one copies the bundle, window flag,
 * closed state and opening direction from a decoration parameter set. Execute creates the object
 * under the wall, sets its flags, builds it from the bundle, places it, refreshes the wall's door
 * and window info, and turns collision on only when the wall belongs to the current floor plan.
 * UnExecute destroys the object if it still exists and refreshes the wall. In JSON, the optional
 * fields are written only when they differ from their defaults.
 */
using UnityEngine;
using System;

namespace Dranonor
{
	public class CmdCreateDoorOrWin : BaseCommand
	{
		public static string CmdName = "CreateDoorOrWin";
		private string mName;
		private string mID;
		private Vector3 mPosition;
		/// <summary>
		/// Defaults to closed, and only the constructor that takes a parameter set changes it.
		/// </summary>
		private bool mIsClosed = true; 
        private string mBundleID;
        private string mWallID;
        private bool mIsWin;
        private int mOpenDirIndex;
		private DoorOrWindow mDoorOrWin;

		public CmdCreateDoorOrWin()
		{
		}
        public CmdCreateDoorOrWin(string name,string bundleID,Vector3 pos, bool isWin, Wall wall)
        {
            mID = ObjectManager.Instance.GenObjectID();
            mName = name;
            mBundleID = bundleID;
            mPosition = pos;
            mWallID = wall.ID;
            mIsWin = isWin;
        }
        /// <summary>
        /// This constructor does not set a name, so mName stays null and is written to JSON as
        /// null.
        /// </summary>
        public CmdCreateDoorOrWin(string id, string bundleID, Vector3 pos, bool isWin, string wallID)
        {
            mID = id;
            mBundleID = bundleID;
            mPosition = pos;
            mWallID = wallID;
            mIsWin = isWin;
        }

        public CmdCreateDoorOrWin(string id, Vector3 pos, string wallID, DoorOrWinDecorateParam param)
        {
            mID = id;
            mBundleID = param.BundleID;
            mPosition = pos;
            mWallID = wallID;
            mIsWin = param.IsWindow;
            mIsClosed = param.IsClosed;
            mOpenDirIndex = param.OpenDirIndex;
        }
		
		public DoorOrWindow GetResult()
		{
			return mDoorOrWin;
		}

		public override void Execute() {
            Wall wall = ObjectManager.Instance.FindObject<Wall>(mWallID);
            DoorOrWindow doorOrwin = ObjectManager.Instance.CreateObject<DoorOrWindow>(mID, wall);
            // The flags are set before BuildParam, so BuildParam runs with them already in place.
            doorOrwin.IsWindow = mIsWin;
            doorOrwin.IsClosed = mIsClosed;
            doorOrwin.CurOpenDirIndex = mOpenDirIndex;

            doorOrwin.BuildParam(mName, mBundleID);
            doorOrwin.Position = mPosition;
            wall.BuildAboutDoorOrWinsInfo();

			mDoorOrWin = doorOrwin;
            // Compares the wall's parent with the current floor plan. Both must exist, or this
            // line fails.
            if(FloorPlan.current.ID.Equals(wall.ParentObject.ID))
            {
                doorOrwin.EnableCollide = true;
            }
            else
            {
                doorOrwin.EnableCollide = false;
            }
		}

        public override void UnExecute()
        {
            Wall wall = ObjectManager.Instance.FindObject<Wall>(mWallID);
            // The existence check lets undo run even if the object is already gone. The wall is
            // refreshed either way.
            if(ObjectManager.Instance.FindObject<DoorOrWindow>(mID))
            {
                ObjectManager.Instance.DestroyObject(mID);
            }
            wall.BuildAboutDoorOrWinsInfo();
        }

		public override string ToJson()
		{
            LitJson.JsonWriter jsonWriter = new LitJson.JsonWriter();
            jsonWriter.WriteObjectStart();
            jsonWriter.WritePropertyName("id");
            jsonWriter.Write(mID);
            jsonWriter.WritePropertyName("name");
            jsonWriter.Write(mName);
            jsonWriter.WritePropertyName("bID");
            jsonWriter.Write(mBundleID);
            jsonWriter.WritePropertyName("pos");
            // The position is stored as text through StringConverter, and FromJson turns it back
            // into a vector with ParseVector3.
            jsonWriter.Write(StringConverter.ToString(mPosition));
            jsonWriter.WritePropertyName("wID");
            jsonWriter.Write(mWallID);

            // The window flag and the closed flag are written as bool strings such as "True",
            // which bool.Parse in FromJson accepts.
            if(mIsWin)
            {
                jsonWriter.WritePropertyName("isWin");
                jsonWriter.Write(mIsWin.ToString());
            }
            if(!mIsClosed)
            {
                jsonWriter.WritePropertyName("closed");
                jsonWriter.Write(mIsClosed.ToString());
            }
            if(mOpenDirIndex != 0)
            {
                jsonWriter.WritePropertyName("dirIdx");
                jsonWriter.Write(mOpenDirIndex);
            }

            jsonWriter.WritePropertyName("cmd");
            jsonWriter.Write(CmdName);
            jsonWriter.WriteObjectEnd();

            return jsonWriter.ToString();
		}
		
		public override void FromJson(LitJson.JsonData jsonData)
		{
            //默认值，保证之前的用例通过
            mIsWin = false;
            // Each default here is the value that ToJson leaves out, so a missing key restores
            // exactly the state that was left unwritten.
            mIsClosed = true;
            mOpenDirIndex = 0;

			base.FromJson(jsonData);
			mID = jsonData["id"].ToString();
            // A name written as null is read back as null rather than being turned into text.
            mName = jsonData["name"] != null ? jsonData["name"].ToString() : null;
            mBundleID = jsonData["bID"].ToString();
            mPosition = StringConverter.ParseVector3(jsonData["pos"].ToString());
            mWallID = jsonData["wID"].ToString();

            if (jsonData.ContainsKey("isWin"))
            {
                mIsWin = bool.Parse(jsonData["isWin"].ToString());
            }
            if (jsonData.ContainsKey("closed"))
            {
                mIsClosed = bool.Parse(jsonData["closed"].ToString());
            }
            if (jsonData.ContainsKey("dirIdx"))
            {
                mOpenDirIndex = int.Parse(jsonData["dirIdx"].ToString());
            }
		}
	}
}
