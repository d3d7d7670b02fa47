using System;

namespace DragonBones
{
    public enum TimelineType
    {
        /// <summary>
        /// Values are grouped in tens by component kind, and the gaps leave room inside each group.
        /// </summary>
        Action = 0, // Cannot change.
        ZOrder = 1,

        BoneAll = 10, // Bone components.
        BoneTranslate = 11,
        BoneRotate = 12,
        BoneScale = 13,

        SlotDisplay = 20, // Slot components.
        SlotColor = 21,
        SlotDeform = 22,

        IKConstraint = 30, // Constraint 

        AnimationTime = 40, // Action components.
        AnimationWeight = 41
    }
}
