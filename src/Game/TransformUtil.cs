/*
 * Static helpers that write a Transform's position or scale one axis at a time: each reads the
 * current value, edits the Vector3 copy and assigns it back. All scale writes end in SetScale,
 * which moves a negative x or y into the flip flags of a SpriteRenderer or DragonBones armature
 * component and keeps the stored scale positive. The multiply and reverse helpers first call
 * CheckFlipXY to turn those flags back into signs. ReorderPositionZByY spreads the children's z
 * between two bounds according to their local y.
 */
using UnityEngine;


namespace Game
{
    /// <summary>
    /// 对transform的修改限制在该类中，防止频繁产生垃圾
    /// </summary>
    public class TransformUtil
    {
        /* -------------- Position -------------*/
        /// <summary>
        /// 设置世界空间下transform的位置
        /// </summary>
        public static void SetPosition(Transform transform, float x, float y, float z)
        {
            // Vector3 is a struct, so v3 is a copy of Global.Vector3. All three components are
            // overwritten, so its earlier contents never reach the transform.
            Vector3 v3 = Global.Vector3;
            v3.x = x;
            v3.y = y;
            v3.z = z;
            transform.position = v3;
        }

        /// <summary>
        /// 设置世界空间下transform的位置
        /// </summary>
        public static void SetPositionXY(Transform transform, float x, float y)
        {
            // The axis helpers keep every component they do not set from the current position.
            Vector3 pos = transform.position;
            pos.x = x;
            pos.y = y;
            transform.position = pos;
        }

        /// <summary>
        /// 设置世界空间下transform的位置
        /// </summary>
        public static void SetPositionX(Transform transform, float x)
        {
            Vector3 pos = transform.position;
            pos.x = x;
            transform.position = pos;
        }

        /// <summary>
        /// 设置世界空间下transform的位置
        /// </summary>
        public static void SetPositionY(Transform transform, float y)
        {
            Vector3 pos = transform.position;
            pos.y = y;
            transform.position = pos;
        }

        /// <summary>
        /// 设置世界空间下transform的位置
        /// </summary>
        public static void SetPositionZ(Transform transform, float z)
        {
            Vector3 pos = transform.position;
            pos.z = z;
            transform.position = pos;
        }

        /// <summary>
        /// 设置本地相对坐标系下transform的位置
        /// </summary>
        public static void SetLocalPosition(Transform transform, float x, float y, float z)
        {
            Vector3 v3 = Global.Vector3;
            v3.x = x;
            v3.y = y;
            v3.z = z;
            transform.localPosition = v3;
        }

        /// <summary>
        /// 设置本地相对坐标系下transform的位置
        /// </summary>
        public static void SetLocalPositionXY(Transform transform, float x, float y)
        {
            Vector3 pos = transform.localPosition;
            pos.x = x;
            pos.y = y;
            transform.localPosition = pos;
        }

        /// <summary>
        /// 设置本地相对坐标系下transform的位置
        /// </summary>
        public static void SetLocalPositionX(Transform transform, float x)
        {
            Vector3 pos = transform.localPosition;
            pos.x = x;
            transform.localPosition = pos;
        }

        /// <summary>
        /// 设置本地相对坐标系下transform的位置
        /// </summary>
        public static void SetLocalPositionY(Transform transform, float y)
        {
            Vector3 pos = transform.localPosition;
            pos.y = y;
            transform.localPosition = pos;
        }

        /// <summary>
        /// 设置本地相对坐标系下transform的位置
        /// </summary>
        public static void SetLocalPositionZ(Transform transform, float z)
        {
            Vector3 pos = transform.localPosition;
            pos.z = z;
            transform.localPosition = pos;
        }

        /* -------------- Scale -------------*/
        /// <summary>
        /// 设置本地相对坐标系下transform的缩放
        /// </summary>
        public static void SetScale(Transform transform, float x, float y, float z)
        {
            Vector3 scale = Vector3.zero;
            scale.x = x;
            scale.y = y;
            scale.z = z;
            // 如果scale有负数，设置scale为对应数值的正数，设置flipx为true
            var renderer = transform.GetComponent<SpriteRenderer>();
            // With a SpriteRenderer, the sign of x and y becomes flipX and flipY and the stored
            // scale is made positive. For example, (-2, 1, 1) gives flipX true and localScale (2,
            // 1, 1).
            if (renderer != null)
            {
                renderer.flipX = scale.x < 0;
                scale.x = Mathf.Abs(scale.x);
                renderer.flipY = scale.y < 0;
                scale.y = Mathf.Abs(scale.y);
            }
            var dragonBones = transform.GetComponent<DragonBones.UnityArmatureComponent>();
            // The same sign-to-flip rule is applied for a DragonBones armature component.
            if (dragonBones != null)
            {
                dragonBones.flipX = scale.x < 0;
                scale.x = Mathf.Abs(scale.x);
                dragonBones.flipY = scale.y < 0;
                scale.y = Mathf.Abs(scale.y);
            }

            // Without either component, a negative value is written as it is.
            transform.localScale = scale;
        }

        /// <summary>
        /// 设置本地相对坐标系下transform的缩放
        /// </summary>
        public static void SetScaleXY(Transform transform, float x, float y)
        {
            Vector3 scale = transform.localScale;
            scale.x = x;
            scale.y = y;
            SetScale(transform, scale.x, scale.y, scale.z);
        }

        /// <summary>
        /// 设置本地相对坐标系下transform的缩放
        /// </summary>
        public static void SetScaleX(Transform transform, float x)
        {
            // The other axes are read from localScale, which stays positive when a flip component
            // is present. SetScale will therefore set their flip flags to false, and the sign of
            // the argument alone decides the flag of the axis given.
            Vector3 scale = transform.localScale;
            scale.x = x;
            SetScale(transform, scale.x, scale.y, scale.z);
        }

        /// <summary>
        /// 设置本地相对坐标系下transform的缩放
        /// </summary>
        public static void SetScaleY(Transform transform, float y)
        {
            Vector3 scale = transform.localScale;
            scale.y = y;
            SetScale(transform, scale.x, scale.y, scale.z);
        }

        /// <summary>
        /// 设置本地相对坐标系下transform的缩放
        /// </summary>
        public static void SetScaleZ(Transform transform, float z)
        {
            Vector3 scale = transform.localScale;
            scale.z = z;
            SetScale(transform, scale.x, scale.y, scale.z);
        }

        /// <summary>
        /// 相对比例设置本地坐标系下的transform的缩放
        /// </summary>
        public static void MulScale(Transform transform, float rate)
        {
            // CheckFlipXY puts the flip flags back as signs before SetScale, so an existing flip
            // survives the multiply, and a negative rate toggles it.
            Vector3 scale = transform.localScale * rate;
            CheckFlipXY(transform, ref scale);
            SetScale(transform, scale.x, scale.y, scale.z);
        }

        /// <summary>
        /// 相对比例设置本地坐标系下的transform的缩放
        /// </summary>
        public static void MulScaleXY(Transform transform, float rate)
        {
            Vector3 scale = transform.localScale;
            scale.x *= rate;
            scale.y *= rate;
            CheckFlipXY(transform, ref scale);
            SetScale(transform, scale.x, scale.y, scale.z);
        }

        /// <summary>
        /// 相对比例设置本地坐标系下的transform的缩放
        /// </summary>
        public static void MulScaleX(Transform transform, float rate)
        {
            Vector3 scale = transform.localScale;
            scale.x *= rate;
            CheckFlipXY(transform, ref scale);
            SetScale(transform, scale.x, scale.y, scale.z);
        }

        /// <summary>
        /// 相对比例设置本地坐标系下的transform的缩放
        /// </summary>
        public static void MulScaleY(Transform transform, float rate)
        {
            Vector3 scale = transform.localScale;
            scale.y *= rate;
            CheckFlipXY(transform, ref scale);
            SetScale(transform, scale.x, scale.y, scale.z);
        }

        /// <summary>
        /// 相对比例设置本地坐标系下的transform的缩放
        /// </summary>
        public static void MulScaleZ(Transform transform, float rate)
        {
            Vector3 scale = transform.localScale;
            scale.z *= rate;
            CheckFlipXY(transform, ref scale);
            SetScale(transform, scale.x, scale.y, scale.z);
        }

        /// <summary>
        /// 对比反转设置本地坐标系下的transform的缩放
        /// </summary>
        public static void ReverseScaleX(Transform transform)
        {
            Vector3 scale = transform.localScale;
            // Worked case with a flipped sprite: localScale.x 2 becomes -2, CheckFlipXY multiplies
            // it by -1 to give 2, and SetScale sets flipX false. Without a flip, -2 stays and
            // flipX becomes true.
            scale.x *= -1;
            CheckFlipXY(transform, ref scale);
            SetScale(transform, scale.x, scale.y, scale.z);
        }

        /// <summary>
        /// 对比反转设置本地坐标系下的transform的缩放
        /// </summary>
        public static void ReverseScaleY(Transform transform)
        {
            Vector3 scale = transform.localScale;
            scale.y *= -1;
            CheckFlipXY(transform, ref scale);
            SetScale(transform, scale.x, scale.y, scale.z);
        }

        /// <summary>
        /// 对比反转设置本地坐标系下的transform的缩放
        /// </summary>
        public static void ReverseScaleZ(Transform transform)
        {
            Vector3 scale = transform.localScale;
            scale.z *= -1;
            CheckFlipXY(transform, ref scale);
            SetScale(transform, scale.x, scale.y, scale.z);
        }

        /// 将position.z的坐标根据y的大小进行排列，y越小，z越大，position的顺序不会改变
        public static void ReorderPositionZByY(Transform transform, float minZ, float maxZ)
        {
            // The children are first copied into an array and sorted by local y, highest first,
            // then given evenly spaced z from minZ upward. Sibling order is not touched.
            var count = transform.childCount;
            // 先冒泡根据Y大小排列
            Transform[] children = new Transform[count];
            for (var i = 0; i < count; i++)
            {
                children[i] = transform.GetChild(i);
            }
            for (var i = 0; i < count; i++)
            {
                Transform p = children[i];
                // c starts at i, so each pass swaps the largest remaining y into slot i. Equal y
                // values are not swapped.
                for (var c = i; c < count; c++)
                {
                    Transform t = children[c];
                    if (t.localPosition.y > p.localPosition.y)
                    {
                        children[i] = t;
                        children[c] = p;
                        p = t;
                    }
                }
            }
            // For example, minZ 0, maxZ 3 and children at y 5, 1, 3 sort to 5, 3, 1 and get z 0,
            // 1, 2, so maxZ itself is never reached. With no children, no position is written.
            var reorderInterval = (maxZ - minZ) / count;
            for (var i = 0; i < count; i++)
            {
                var child = children[i];
                Vector3 pos = child.localPosition;
                pos.z = minZ + reorderInterval * i;
                child.localPosition = pos;
            }
        }

        /// <summary>
        /// 检查翻转
        /// </summary>
        private static void CheckFlipXY(Transform transform, ref Vector3 v3)
        {
            // flip starts from Global.Vector2, whose values are kept for both axes when neither
            // component is present.
            Vector2 flip = Global.Vector2;
            var spriteRenderer = transform.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                // A set flip flag negates the axis; a clear flag leaves its sign as is.
                flip.x = spriteRenderer.flipX ? -1f : 1f;
                flip.y = spriteRenderer.flipY ? -1f : 1f;
            }
            var unityArmature = transform.GetComponent<DragonBones.UnityArmatureComponent>();
            if (unityArmature != null)
            {
                // The armature check comes second, so when both components are present its flags
                // decide.
                flip.x = unityArmature.armature.flipX ? -1f : 1f;
                flip.y = unityArmature.armature.flipY ? -1f : 1f;
            }
            // Multiplying by -1 turns the positive stored value into the signed value that
            // SetScale expects.
            v3.x *= flip.x;
            v3.y *= flip.y;
        }
    }
}
