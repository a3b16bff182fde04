/*
 * Asks SnapshotManager to take a snapshot under a name, with flags for saving to a server and
 * showing it in 3D. FromJson requires name, and both flags stay false when their keys are absent.
 */
using UnityEngine;

using LitJson;

namespace Dranonor
{
    class CmdSnapshot : BaseCommand
    {
        public CmdSnapshot()
            : base()
        {

        }

        public static string CmdName = "Snapshot";

        private string name;
        private bool isSaveToServer;
        private bool isShowIn3D;

        public override void Execute()
        {
            // name must already be set by FromJson, and UnExecute does nothing to reverse the
            // snapshot.
            SnapshotManager.Instance.Snapshot(name, isSaveToServer, isShowIn3D);
        }

        public override void UnExecute()
        {

        }

        #region Parse Data
        public override string ToJson()
        {
            return string.Empty;
        }

        public override void FromJson(JsonData jsonData)
        {
            base.FromJson(jsonData);

            name = jsonData["name"].ToString();
            if (jsonData.ContainsKey("isSaveToServer"))
            {
                isSaveToServer = (bool)jsonData["isSaveToServer"];
            }
            if (jsonData.ContainsKey("isShowIn3D"))
            {
                isShowIn3D = (bool)jsonData["isShowIn3D"];
            }
        }

        #endregion
    }
}
