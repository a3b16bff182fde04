/*
 * Caches the main camera and two layer indices in static fields that init fills, so they keep
 * their default values until init is called.
 */
using UnityEngine;
namespace Dranonor
{
    public class Global
    {
        public static Camera mainCamera;
        public static int LayerMaskIgnoreRaycast;
        public static int LayerMaskDefault;

        public static float DEVIATION = 0.01f;


        public static void init()
        {
            // Camera.main is read once here, so a later change of the main camera is not reflected
            // in this field.
            mainCamera = Camera.main;
            LayerMaskIgnoreRaycast = LayerMask.NameToLayer("Ignore Raycast");
            LayerMaskDefault = LayerMask.NameToLayer("Default");

        }

    }
}
