/*
 * Holds one saved viewpoint: a name, a small screenshot, an image reference string and a JSON blob
 * of scene parameters. A new viewpoint takes its name from ViewPointPanel and captures both the
 * image and the parameters from SnapshotManager. One built from JSON restores the name, image
 * reference and parameters, but not a screenshot. Apply hands the parameters back to
 * SnapshotManager.Recover, and ToJson writes the same three keys the JSON constructor reads.
 */
using UnityEngine;
using UnityEngine.Rendering;
using LitJson;

namespace Dranonor
{
    public class ViewPoint 
    {
        public string viewName;
        public bool showIn3D;
        public Texture2D screenShot;
        public string imgURL;

        protected JsonData imgJsonData = new JsonData();

        public ViewPoint()
        {
            // 赋个视点名称
            viewName = ViewPointPanel.Instance.GetViewPointName();
            Snapshot();
        }

        /// <summary>
        /// screenShot stays null on this path; only the imgURL string is kept.
        /// </summary>
        public ViewPoint( JsonData jd )
        {
            viewName = jd["name"].ToString();

            imgURL = jd["img"].ToString();
            imgJsonData = jd["data"];
        }

        public virtual void Snapshot()
        {
            // 截图 
            screenShot = ScreenShot( new Rect( 0, 0, 480, 320 ) );

            // 保存参数
            imgJsonData = SnapshotManager.Instance.Snapshot();

            // 标记尚未存图
            imgURL = "screenshot";
        }

        public void Apply()
        {
            if( imgJsonData != null )
            {
                Debug.Log( "begin:" + imgJsonData );

                SnapshotManager.Instance.Recover( imgJsonData );
            }
        }

        public JsonData ToJson()
        {
            JsonData jd = new JsonData();
            jd["name"] = viewName;
            jd["img"] = imgURL;
            jd["data"] = imgJsonData;
            return jd;
        }

        /// <summary>
        /// Renders Camera.main once into a temporary render texture of rect's size, with the
        /// viewport forced to full screen, and copies rect into a new RGB24 texture without
        /// mipmaps. It then restores the camera's target texture, viewport and aspect.
        /// </summary>
        public Texture2D ScreenShot( Rect rect )
        {
            Rect srcRect = Camera.main.rect;
            float srcAspect = Camera.main.aspect;

            // Uses the full viewport so the whole render texture is filled; the caller's viewport
            // rect and aspect were saved just above and are restored at the end.
            Camera.main.rect = new Rect( 0, 0, 1, 1 );

            RenderTexture rt = new RenderTexture( (int)rect.width, (int)rect.height, 24 );
            Camera.main.targetTexture = rt;
            Camera.main.Render();
            RenderTexture.active = rt;

            Texture2D screenShot = new Texture2D( (int)rect.width, (int)rect.height, TextureFormat.RGB24, false );
            // ReadPixels reads from RenderTexture.active, which is set just above; with rect
            // (0,0,480,320) it copies the whole texture, and Apply uploads it.
            screenShot.ReadPixels( rect, 0, 0 );
            screenShot.Apply();

            Camera.main.targetTexture = null;
            RenderTexture.active = null;
            rt.Release();
            Object.Destroy( rt );

            Camera.main.rect = srcRect;
            Camera.main.aspect = srcAspect;

            return screenShot;
        }
    }
}
