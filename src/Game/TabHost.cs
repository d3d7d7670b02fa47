/*
 * Keeps one selected tab among the tabs array and moves an optional marker onto it. Awake numbers
 * the tabs by array position, shows currentIndex as selected and subscribes TryChangeTab to each
 * tab's press. A press on a different tab asks the onPreTabChanged functions in order and stops at
 * the first one that returns false. Otherwise ChangeTab swaps the selection, moves moveTab and
 * raises onTabChanged with the new index.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// 页签容器
    /// </summary>
    public class TabHost : MonoBehaviour
    {
        public delegate bool PreTabChangeAction(int index);

        private static readonly float TWEEN_DURATION = 0.2f;

        public LuaActionList onPreTabChanged = new LuaActionList();
        public LuaActionList onTabChanged = new LuaActionList();

        public int currentIndex;
        public Tab[] tabs;
        public Transform moveTab;

        private int _total;

        public int total
        {
            get => _total;
        }

        protected void Awake()
        {
            _total = tabs.Length;
            for (var i = 0; i < total; i++)
            {
                var tab = tabs[i];
                // A tab whose own Awake has not run yet is set up here, so its PressGesture is in
                // place whichever Awake Unity calls first.
                if (!tab.isInited)
                {
                    tab.Awake();
                }

                tab.index = i;
                tab.isSelect = i == currentIndex;
                tab.pressEvent += TryChangeTab;
                if (i == currentIndex && moveTab != null)
                {
                    moveTab.localPosition = tab.transform.localPosition;
                }
            }
        }

        public void OnDestroy()
        {
            onPreTabChanged.Dispose();
            onTabChanged.Dispose();
        }

        public void TryChangeTab(int index)
        {
            if (currentIndex != index && CanChange(index))
            {
                ChangeTab(index);
            }
        }

        private bool CanChange(int index)
        {
            // With no registered functions, the change is allowed.
            var actions = onPreTabChanged.GetActionList();
            int count = actions.Count;
            for (var i = 0; i < count; i++)
            {
                if (!actions[i].FuncInvoke<int, bool>(index))
                {
                    return false;
                }
            }

            return true;
        }

        private void ChangeTab(int index)
        {
            // A currentIndex of -1 means nothing is selected, so there is no tab to clear.
            if (currentIndex > -1)
            {
                tabs[currentIndex].isSelect = false;
            }

            currentIndex = index;
            tabs[currentIndex].isSelect = true;
            if (moveTab != null)
            {
                moveTab.transform.localPosition = tabs[currentIndex].transform.localPosition;
            }

            if (onTabChanged.GetCount() > 0)
            {
                onTabChanged.Invoke(index);
            }
        }
    }
}
