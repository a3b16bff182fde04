/*
 * Shows or hides the playback controls: playMenu starts hidden, ShowPlayMenu toggles it, and
 * OnClickStop forwards to SnapshotAnimTools.
 */
using UnityEngine;
using LitJson;

namespace Dranonor
{
    public class ViewPointAnimMenu : MonoBehaviour
    {
        public static ViewPointAnimMenu Instance { get; private set; }

        public GameObject playMenu;

        void Awake()
        {
            Instance = this;
            // playMenu must be assigned in the scene, because it is dereferenced here.
            playMenu.SetActive( false );
        }

        public void ShowPlayMenu( bool show )
        {
            playMenu.SetActive( show );
        }

        public void OnClickPlay()
        {

        }

        public void OnClickStop()
        {
            SnapshotAnimTools.Instance.Stop();
        }
    }
}
