/*
 * Holds an inspector-set list of Transforms and returns one by list position; an out-of-range
 * index throws.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Transform注册表
    /// </summary>
    public class TransformRegister : MonoBehaviour
    {
        public List<Transform> transformList;

        public Transform Get(int index)
        {
            return transformList[index];
        }
    }
}
