// Stand-in for the DragonBones Unity runtime's assets and components (stubs/DragonBones): UnityDragonBonesData and UnityArmatureComponent, no rendering.
using UnityEngine;

namespace DragonBones
{
    /// <summary>The data asset: its name and its JSON or binary file.</summary>
    public class UnityDragonBonesData : ScriptableObject
    {
        public string dataName;
        public TextAsset dragonBonesJSON;
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        public UnityDragonBonesData unityData;
        [SerializeField] private bool _flipX;
        [SerializeField] private bool _flipY;
        private Armature _armature;

        public Armature armature => _armature ?? (_armature = new Armature { flipX = _flipX, flipY = _flipY });

        public bool flipX
        {
            get => armature.flipX;
            set => armature.flipX = _flipX = value;
        }

        public bool flipY
        {
            get => armature.flipY;
            set => armature.flipY = _flipY = value;
        }
    }
}
