// Stand-in for PaintCraft (stubs/PaintCraft): a canvas whose back layer is a RenderTexture the size of the page,
// and input that draws lines, each by its id, with a round brush into that texture's pixels. No undo, no filters.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PaintCraft.Canvas.Configs
{
    [Serializable]
    public class PageConfig
    {
        /// <summary>Page size in pixels.</summary>
        public Vector2 Size = new Vector2(512, 512);
    }
}

namespace PaintCraft.Tools
{
    [Serializable]
    public class LineConfig
    {
        public Color Color = Color.black;

        /// <summary>Brush diameter in pixels.</summary>
        public float Width = 4f;
    }
}

namespace PaintCraft.Controllers
{
    using PaintCraft.Canvas.Configs;
    using PaintCraft.Tools;

    public class BackLayerController
    {
        public RenderTexture RenderTexture { get; }

        public BackLayerController(PageConfig page)
        {
            RenderTexture = new RenderTexture((int)page.Size.x, (int)page.Size.y, 0);
        }
    }

    public class CanvasController : MonoBehaviour
    {
        public PageConfig PageConfig = new PageConfig();

        private BackLayerController _backLayer;

        /// <summary>Made from PageConfig on first use.</summary>
        public BackLayerController BackLayerController => _backLayer ?? (_backLayer = new BackLayerController(PageConfig));
    }

    public class InputController : MonoBehaviour
    {
        public CanvasController Canvas;

        private class Line
        {
            public LineConfig Config;
            public Vector2 Last;
        }

        private readonly Dictionary<int, Line> _lines = new Dictionary<int, Line>();

        /// <summary>Whether a line may not begin at this position; asked by BeginLine when its check is on.</summary>
        public virtual bool DontAllowInteraction(Vector2 worldPosition) => false;

        /// <summary>Begins line lineId with a dot at position (page pixels, origin bottom-left); false when not allowed.</summary>
        public bool BeginLine(LineConfig config, int lineId, Vector2 position, bool interactionAllowCheck)
        {
            if (interactionAllowCheck && DontAllowInteraction(position))
            {
                return false;
            }
            _lines[lineId] = new Line { Config = config, Last = position };
            Draw(config, position, position);
            return true;
        }

        /// <summary>Draws from the line's last point to position; with checkCoordInRect a point off the page is skipped.</summary>
        public void ContinueLine(int lineId, Vector2 position, bool checkCoordInRect)
        {
            if (!_lines.TryGetValue(lineId, out var line))
            {
                return;
            }
            var page = Canvas.BackLayerController.RenderTexture;
            if (checkCoordInRect && !new Rect(0, 0, page.width, page.height).Contains(position))
            {
                return;
            }
            Draw(line.Config, line.Last, position);
            line.Last = position;
        }

        public void EndLine(int lineId, Vector2 position)
        {
            ContinueLine(lineId, position, true);
            _lines.Remove(lineId);
        }

        /// <summary>Paints every pixel whose centre lies within half the brush width of segment a-b.</summary>
        private void Draw(LineConfig config, Vector2 a, Vector2 b)
        {
            var texture = Canvas.BackLayerController.RenderTexture;
            var r = config.Width / 2f;
            var ab = b - a;
            var x0 = Math.Max(0, (int)Math.Floor(Math.Min(a.x, b.x) - r));
            var x1 = Math.Min(texture.width - 1, (int)Math.Ceiling(Math.Max(a.x, b.x) + r));
            var y0 = Math.Max(0, (int)Math.Floor(Math.Min(a.y, b.y) - r));
            var y1 = Math.Min(texture.height - 1, (int)Math.Ceiling(Math.Max(a.y, b.y) + r));
            for (var y = y0; y <= y1; y++)
            {
                for (var x = x0; x <= x1; x++)
                {
                    var p = new Vector2(x + 0.5f, y + 0.5f);
                    var t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / ab.sqrMagnitude) : 0;
                    if ((p - (a + ab * t)).sqrMagnitude <= r * r)
                    {
                        texture.SetPixel(x, y, config.Color);
                    }
                }
            }
        }
    }
}
