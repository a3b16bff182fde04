/*
 * Maps a request flag to a REST address built from the current scene ID; an unknown flag yields an
 * empty string.
 */
using UnityEngine;
namespace Dranonor
{
    public class SnapshotLoadTools
    {
        public static string GetURL(string flag)
        {
            string url = string.Empty;
            // The LoadFileByName and DelImg addresses end in a slash and carry no file or image
            // name themselves.
            switch (flag)
            {
			case "LoadSnapshotJson":
				url = string.Format ("http://www.scene-host.example/rest/web/application/string/get/{0}/{1}", UserInfo.sceneID, "snapshot");
				break;
			case "Animlist":
				url = string.Format ("http://www.scene-host.example/rest/web/application/string/get/{0}/{1}", UserInfo.sceneID, "animlist");
				break;
			case "LoadFileByName":
				url = string.Format ("http://www.scene-host.example/rest/web/application/string/get/{0}/", UserInfo.sceneID);
				break;
			case "DelImg":
				url = "http://www.scene-host.example/rest/web/image/delete/snapshot/";
				break;
			case "LoadImg":
				url = "http://www.scene-host.example/";
				break;
            default:
                break;
            }
            return url;
        }
    }
}
