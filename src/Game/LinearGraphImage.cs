/*
 * Draws a simple line chart as a UI Graphic in the graphic's color. It draws an x axis along the
 * bottom edge, a y axis along the left edge, and a polyline through the added points. AddPoint
 * also places two labels taken from a pool: one below the bottom edge at the point's x, and one
 * above the point. Clear hides every label in use and empties the points, and later AddPoint calls
 * reuse the hidden labels before creating new ones.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// 线段图
    /// </summary>
    public class LinearGraphImage : Graphic
    {
        /// <summary>
        /// Full thickness of the axes and of each polyline segment.
        /// </summary>
        public float lineWidth = 1f;
        public TextMeshProUGUI descTextPrefab;
        private List<Vector2> _pointList = new List<Vector2>(); // Stores the points that represent the lines in (0-1)*rectSize

        private List<TextMeshProUGUI> _xDescTextList = new List<TextMeshProUGUI>();
        /// <summary>
        /// Count of x labels in use; entries past it in _xDescTextList are hidden spares.
        /// </summary>
        private int _xDescTextIndex;
        private List<TextMeshProUGUI> _yDescTextList = new List<TextMeshProUGUI>();
        private int _yDescTextIndex;

        /// <summary>
        /// 添加点
        /// </summary>
        public void AddPoint(float x, float y, string xDesc, string yDesc)
        {
            // x and y are fractions of the rect size, as stored in _pointList. Labels are placed
            // now; SetVerticesDirty has the line mesh rebuilt in OnPopulateMesh.
            _pointList.Add(new Vector2(x, y));
            SetVerticesDirty();

            var rect = rectTransform.rect;
            var descTextRect = descTextPrefab.rectTransform.rect;

            // E.g. a 200 by 100 rect with xMin -100 and a point at x 0.5 puts the label at x 0.
            var posX = rect.xMin + x * rect.width;
            // One label height below the bottom edge, so the x label sits under the axis.
            var posY = rect.yMin - descTextRect.height;
            var position = new Vector2(posX, posY);
            AddXDescText(xDesc, position);

            posX = rect.xMin + x * rect.width;
            // One label height above the point itself.
            posY = rect.yMin + y * rect.height + descTextRect.height;
            position = new Vector2(posX, posY);
            AddYDescText(yDesc, position);
        }

        public void Clear()
        {
            // Only the labels in use are hidden; they stay in the lists for reuse.
            for (var i = _xDescTextIndex - 1; i >= 0; i--)
            {
                _xDescTextList[i].enabled = false;
            }

            for (var i = _yDescTextIndex - 1; i >= 0; i--)
            {
                _yDescTextList[i].enabled = false;
            }

            _xDescTextIndex = 0;
            _yDescTextIndex = 0;
            _pointList.Clear();
            SetVerticesDirty();
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // The mesh is rebuilt from scratch each time; with fewer than two points only the axes
            // are drawn.
            vh.Clear();

            Rect rect = rectTransform.rect;
            float halfWidth = lineWidth * 0.5f;

            // 绘制x轴与y轴线
            UIVertex vertex;
            vertex = new UIVertex();
            // Bottom axis: a band lineWidth tall starting at yMin and spanning the full width.
            vertex.position = new Vector3(rect.xMin, rect.yMin + lineWidth);
            vertex.color = color;
            UIVertex vertex1;
            vertex1 = new UIVertex();
            vertex1.position = new Vector3(rect.xMin, rect.yMin);
            vertex1.color = color;
            UIVertex vertex2;
            vertex2 = new UIVertex();
            vertex2.position = new Vector3(rect.xMax, rect.yMin + lineWidth);
            vertex2.color = color;
            UIVertex vertex3;
            vertex3 = new UIVertex();
            vertex3.position = new Vector3(rect.xMax, rect.yMin);
            vertex3.color = color;
            vh.AddUIVertexQuad(new[] {vertex, vertex2, vertex3, vertex1});

            UIVertex vertex4;
            vertex4 = new UIVertex();
            // Left axis: a band lineWidth wide starting at xMin and spanning the full height.
            vertex4.position = new Vector3(rect.xMin, rect.yMax);
            vertex4.color = color;
            UIVertex vertex5;
            vertex5 = new UIVertex();
            vertex5.position = new Vector3(rect.xMin, rect.yMin);
            vertex5.color = color;
            UIVertex vertex6;
            vertex6 = new UIVertex();
            vertex6.position = new Vector3(rect.xMin + lineWidth, rect.yMax);
            vertex6.color = color;
            UIVertex vertex7;
            vertex7 = new UIVertex();
            vertex7.position = new Vector3(rect.xMin + lineWidth, rect.yMin);
            vertex7.color = color;
            vh.AddUIVertexQuad(new[] {vertex4, vertex6, vertex7, vertex5});

            //绘制折线图
            for (int i = 0; i < _pointList.Count - 1; i++)
            {
                Vector2 point1 = _pointList[i];
                // Fractions become rect coordinates, e.g. (0.5, 0.2) in a 200 by 100 rect whose
                // corner is at (-100, -50) becomes (0, -30).
                point1.x = rect.xMin + point1.x * rect.width;
                point1.y = rect.yMin + point1.y * rect.height;
                Vector2 point2 = _pointList[i + 1];
                point2.x = rect.xMin + point2.x * rect.width;
                point2.y = rect.yMin + point2.y * rect.height;
                Vector2 dir = (point2 - point1).normalized;
                // Perpendicular to the segment; offsets of halfWidth along it give a band
                // lineWidth thick. Two equal consecutive points give a zero dir and a quad of zero
                // area.
                Vector2 normal = new Vector2(-dir.y, dir.x);

                UIVertex v1;
                v1 = new UIVertex();
                // Each end is pushed a quarter of lineWidth past its point, so neighbouring
                // segments overlap at the joints.
                v1.position = point1 + normal * halfWidth - dir * halfWidth * 0.5f;
                v1.color = color;
                UIVertex v2;
                v2 = new UIVertex();
                v2.position = point1 - normal * halfWidth - dir * halfWidth * 0.5f;
                v2.color = color;
                UIVertex v3;
                v3 = new UIVertex();
                v3.position = point2 + normal * halfWidth + dir * halfWidth * 0.5f;
                v3.color = color;
                UIVertex v4;
                v4 = new UIVertex();
                v4.position = point2 - normal * halfWidth + dir * halfWidth * 0.5f;
                v4.color = color;

                // The order runs around the band's outline: start and end on the +normal side,
                // then end and start on the other side.
                vh.AddUIVertexQuad(new[] {v1, v3, v4, v2});
            }
        }

        private void AddXDescText(string desc, Vector2 position)
        {
            TextMeshProUGUI descText;
            // Reuses a pooled label when one is free; otherwise it instantiates a new label as a
            // child of this graphic.
            if (_xDescTextList.Count <= _xDescTextIndex)
            {
                descText = Instantiate(descTextPrefab, transform);
                _xDescTextList.Add(descText);
            }
            else
            {
                descText = _xDescTextList[_xDescTextIndex];
                descText.enabled = true;
            }

            descText.transform.localPosition = position;
            descText.text = desc;
            _xDescTextIndex++;
        }

        private void AddYDescText(string desc, Vector2 position)
        {
            TextMeshProUGUI descText;
            if (_yDescTextList.Count <= _yDescTextIndex)
            {
                descText = Instantiate(descTextPrefab, transform);
                _yDescTextList.Add(descText);
            }
            else
            {
                descText = _yDescTextList[_yDescTextIndex];
                descText.enabled = true;
            }

            descText.transform.localPosition = position;
            descText.text = desc;
            _yDescTextIndex++;
        }
    }
}
