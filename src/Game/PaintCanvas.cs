using UnityEngine;
using PaintCraft.Canvas.Configs;
using PaintCraft.Controllers;
using PaintCraft.Tools;

namespace Game
{
    public class PaintCanvas : MonoBehaviour
    {
        /// <summary>
        /// Controller for Canvas editing
        /// </summary>
        public CanvasController Canvas;

        /// <summary>
        /// Line configuration
        /// </summary>
        public LineConfig LineConfig;

        /// <summary>
        /// Input for Canvas interaction
        /// </summary>
        [HideInInspector] public PaintCanvasInput Input;

        /// <summary>
        /// <see cref="UnityEngine.RenderTexture"/> of the Canvas
        /// </summary>
        public RenderTexture PaintTexture
        {
            // Read through Canvas on every access, so Canvas must be assigned.
            get => Canvas.BackLayerController.RenderTexture;
        }

        /// <summary>
        /// Page configuration
        /// </summary>
        [HideInInspector] public PageConfig PageConfig;

        public void Awake()
        {
            // The input component is added at runtime, which is why it is hidden in the inspector.
            // LineConfig and Canvas are copied once, so they must be set before Awake.
            Input = this.gameObject.AddComponent<PaintCanvasInput>();
            Input.LineConfig = LineConfig;
            Input.Canvas = Canvas;
            PageConfig = Canvas.PageConfig;
        }
    }
}
