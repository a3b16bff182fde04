/*
 * Menu for a previewed item. Show caches the shown object's Placement, and OnGotoScene passes its
 * scene ID to the hosting page by calling the named JavaScript function through
 * Application.ExternalCall, with "scene" and the ID as arguments.
 */
using UnityEngine;

namespace Dranonor
{
    public class Preview_ItemMenu : BaseMenu
    {
        Placement placement;

        protected override void Init()
        {
            base.Init();

            menuTag = "Preview_Item";
        }

        public override bool Show(bool show, GameObject obj)
        {
            base.Show(show, obj);

            if (show)
            {
                placement = obj.GetComponent<Placement>();
                if (placement == null)
                {
                    Debug.LogError("placement == null");
                }
            }
            else
            {
                placement = null;
            }

            return show;
        }

        public void OnGotoScene()
        {
            if (placement != null)
            {
                // Nothing is sent when no placement is shown or its SceneID is empty.
                if (!string.IsNullOrEmpty(placement.SceneID))
                {
                    Application.ExternalCall("uModel.externalInterface", "scene", placement.SceneID);
                }
            }
        }
    }
}
