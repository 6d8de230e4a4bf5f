/*
 * Assigns a layer to a GameObject and its descendants, by layer name or by layer index.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static void SetLayerRecursivly(this GameObject gameObject, string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);
        SetLayerRecursivly(gameObject, layer);
    }

    public static void SetLayerRecursivly(this GameObject gameObject, int layer)
    {
        // The result includes the root's own Transform, and inactive children are left out.
        Transform[] children = gameObject.GetComponentsInChildren<Transform>();

        for(int i = 0;i < children.Length;i++)
        {
            children[i].gameObject.layer = layer;
        }
    }
}
