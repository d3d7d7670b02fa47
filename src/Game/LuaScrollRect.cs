/*
 * Forwards a ScrollRect's scroll position changes to Lua callbacks as two floats. It also exposes
 * the ScrollRect's normalized positions for Lua to read or set.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;
using XLua;

namespace Game
{
    /// <summary>
    /// 滚动视图包装
    /// 将滚动回调转发给Lua函数
    /// </summary>
    [RequireComponent(typeof(ScrollRect))]
    public class LuaScrollRect : MonoBehaviour
    {
        public float verticalNormalizedPosition { get { return _scrollRect.verticalNormalizedPosition; } set { _scrollRect.verticalNormalizedPosition = value; } }
        public float horizontalNormalizedPosition { get { return _scrollRect.horizontalNormalizedPosition; } set { _scrollRect.horizontalNormalizedPosition = value; } }
        public LuaActionList onValueChanged = new LuaActionList();  //Lua滚动回调列表

        private ScrollRect _scrollRect;
        public void Awake()
        {
            // RequireComponent makes sure a ScrollRect is present, so GetComponent here finds one.
            _scrollRect = GetComponent<ScrollRect>();
            _scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
        }
        private void OnScrollValueChanged(Vector2 scrollPosition)
        {
            // The Vector2 is split into x and y, so Lua callbacks receive the horizontal value
            // first and the vertical value second.
            onValueChanged.Invoke(scrollPosition.x, scrollPosition.y);
        }
    }
}
