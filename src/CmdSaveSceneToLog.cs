/*
 * Writes the scene JSON from SceneLoader.SaveJson to the Unity log. Undo does nothing.
 */
using UnityEngine;

namespace Dranonor {
	public class CmdSaveSceneToLog : ObjectCommand {
		
		public CmdSaveSceneToLog()
        {
		}

        public override void Execute()
        {
            Debug.Log(SceneLoader.Instance.SaveJson());
        }

        public override void UnExecute()
        {
        }

	}

}
