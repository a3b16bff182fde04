/*
 * Restores a stored snapshot by name through SnapshotManager.RecoverByName, with the name taken
 * from the required name key in FromJson. UnExecute undoes nothing.
 */
using UnityEngine;

using LitJson;

namespace Dranonor
{
    class CmdSnapshotRecoverByName : BaseCommand
    {
        public CmdSnapshotRecoverByName()
            : base()
        {

        }

        public static string CmdName = "SnapshotRecoverByName";

        private string name;

        public override void Execute()
        {
            SnapshotManager.Instance.RecoverByName(name);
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

            // ToString is applied, so a non-string name value is used in its text form.
            name = jsonData["name"].ToString();
        }

        #endregion
    }
}
