/*
 * Returns the component of type T on a game object, adding one first when none is present; the
 * Transform overloads use the transform's game object.
 */
using UnityEngine;

namespace Framework
{
    public class MonoBehaviourGetter<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Get(Transform transform)
        {
            return Get(transform.gameObject);
        }

        public static T Get(GameObject gameObject)
        {
            var mono = gameObject.GetComponent<T>();
            if (mono == null)
            {
                mono = gameObject.AddComponent<T>();
            }

            return mono;
        }

        public static T Get(Transform transform, out bool isNew)
        {
            return Get(transform.gameObject, out isNew);
        }

        /// <summary>
        /// isNew reports whether the component was just added, letting callers run first-time setup
        /// only once.
        /// </summary>
        public static T Get(GameObject gameObject, out bool isNew)
        {
            var mono = gameObject.GetComponent<T>();
            if (mono == null)
            {
                isNew = true;
                mono = gameObject.AddComponent<T>();
            }
            else
            {
                isNew = false;
            }

            return mono;
        }
    }
}
