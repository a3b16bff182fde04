/*
 * Sets a layer on a GameObject and all its descendants by recursing depth first through the
 * transform hierarchy, taking the layer either by name or by index.
 */
using UnityEngine;

public class GameObjectUtil
{
    public static void SetLayerRecursively(GameObject obj, string newLayer)
    {
        // The name is converted to an index with LayerMask.NameToLayer, which returns -1 for an
        // unknown name.
        SetLayerRecursively(obj, LayerMask.NameToLayer(newLayer));
    }

    public static void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }

        obj.layer = newLayer;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
}
