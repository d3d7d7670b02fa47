/*
 * Helpers for GameObjects: setting a layer on one object, or depth-first on all its descendants,
 * and adding a component only when GetComponent finds none of that type.
 */
using UnityEngine;

namespace Framework
{
    public static class GameObjectUtil
    {
        public static void SetLayer(GameObject gameObject, int layer, bool recursive)
        {
            gameObject.layer = layer;
            if (recursive)
            {
                var transform = gameObject.transform;
                for (int i = transform.childCount - 1; i >= 0; --i)
                {
                    SetLayer(transform.GetChild(i).gameObject, layer, true);
                }
            }
        }

        public static void AddComponent(GameObject gameObject, System.Type type)
        {
            if (gameObject.GetComponent(type) == null)
            {
                gameObject.AddComponent(type);
            }
        }
    }
}
