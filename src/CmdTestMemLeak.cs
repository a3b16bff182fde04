/*
 * Tears the session down: it destroys all objects, clears the app, reloads scene 0, changes to the
 * empty-named state, clears the bundle library and unloads unused assets. Undo does nothing.
 */
using UnityEngine;

namespace Dranonor {
	public class CmdTestMemLeak : ObjectCommand {
		
		public CmdTestMemLeak() {
		
		}

        public override void Execute()
        {
            ObjectManager.Instance.DestroyAllObjects();
            BaseApp.Instance.Clear();
            Application.LoadLevel(0);

            StateManager.Instance.ChangeState("");
            BundleLibrary.Instance.Clear();

            Resources.UnloadUnusedAssets();
        }


        public override void UnExecute()
        {
        }
		
	}
}
