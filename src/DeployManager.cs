// Deploy mode of the viewer (added by ViewApp): while it is on, the viewer's user may place and move models (CmdDeploy turns it on and off).
using UnityEngine;

namespace Dranonor
{
    public class DeployManager : MonoBehaviour
    {
        public static DeployManager Instance { get; private set; }

        /// <summary>
        /// False until StartDeploy. Only StartDeploy and StopDeploy change it.
        /// </summary>
        public bool IsDeploying { get; private set; }

        void Awake()
        {
            // Instance refers to whichever DeployManager woke last.
            Instance = this;
        }

        public void StartDeploy()
        {
            IsDeploying = true;
        }

        public void StopDeploy()
        {
            IsDeploying = false;
        }
    }
}
