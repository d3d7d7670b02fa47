/*
 * Adapts the PaintCraft InputController to calls made with plain float coordinates, packing each x
 * and y into a Vector2 and drawing new lines with the stored LineConfig.
 */
using PaintCraft.Controllers;
using PaintCraft.Tools;
using UnityEngine;

namespace Game
{
    public class PaintCanvasInput : InputController
    {
        /// <summary>
        /// The configs for lines
        /// </summary>
        public LineConfig LineConfig;

        /// <summary>
        /// Determines whether not allowed to execute interactions
        /// </summary>
        public override bool DontAllowInteraction(Vector2 worldPosition)
        {
            // No position is blocked, so every interaction is let through.
            return false;
        }

        public void BeginLine(int lineId,float positionX , float positionY, bool interactionAllowCheck = false)
        {
            // Unlike the other calls, this one takes the line's settings from the LineConfig
            // field.
            BeginLine(LineConfig, lineId , new Vector2(positionX, positionY), interactionAllowCheck);
        }

        public void ContinueLine(int lineId, float positionX, float positionY, bool checkCoordInRect = true)
        {
            base.ContinueLine(lineId , new Vector2(positionX , positionY) , checkCoordInRect);
        }

        public void EndLine(int lineId, float positionX, float positionY)
        {
            EndLine(lineId, new Vector2(positionX , positionY));
        }
    }
}
