/*
 * Runs a paged banner carousel with only two banner objects, which are recycled as the container
 * scrolls. Lua calls InitData with the page count. Pages are then chosen through SetDisplayIndex,
 * dot presses, drags or the auto-scroll timer, each of which sets _targetPosition. LateUpdate
 * eases the container toward that target. When a banner leaves the view by a whole page,
 * LateUpdate moves it to the far end of the pair and raises onBannerHided and onBannerShowed with
 * page indices, so Lua can refill its content. With isLoop set, indices run without bound and are
 * wrapped to 0..count-1 for dots and show events; otherwise drags and flicks are held between the
 * first and last page.
 */
using System;
using System.Collections.Generic;
using Framework;
using TouchScript.Gestures;
using TouchScript.Gestures.TransformGestures;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// 无限循环Banner轮播
    /// </summary>
    public class BannerSlider : MonoBehaviour
    {
        /// <summary>
        /// Cloned twice in Awake; these two clones are the only banner objects the slider uses.
        /// </summary>
        public GameObject bannerPrefab;
        /// <summary>
        /// Cloned once per page for the dots under pointContainerTransform; it must have children
        /// named Select and Unselect, which BannerPointComponent looks up.
        /// </summary>
        public GameObject pointPrefab;
        public RectTransform pointContainerTransform;
        /// <summary>
        /// Parent of the banners. Its local position is what scrolls, and its rect, read in
        /// InitData, gives the page width and height.
        /// </summary>
        public RectTransform containerTransform;
        /// <summary>
        /// Horizontal pages run toward +x while the container moves toward -x; any other value
        /// pages downward, with banners at -y and the container moving toward +y.
        /// </summary>
        public GridLayoutGroup.Axis direction;

        // Banner移动速度 范围在 0-1之间最好
        [Range(0f, 1)] public float moveSpeed;

        // 翻页临界值
        public float pageThrehold;
        /// <summary>
        /// When set, page indices may go below 0 or past count-1 and are wrapped by
        /// GetOverflowIndex; when clear, drags are clamped to _maxSize and flicks stop at the end
        /// pages.
        /// </summary>
        public bool isLoop;
        /// <summary>
        /// Called with a banner object and the page index it now shows, so Lua can fill it; the
        /// call is skipped when no action is registered.
        /// </summary>
        public LuaActionList onBannerShowed = new LuaActionList();

        /// <summary>
        /// Called with a banner and the page index it showed, just before that banner is moved to
        /// the other end.
        /// </summary>
        public LuaActionList onBannerHided = new LuaActionList();
        /// <summary>
        /// Rect.zero marks the rect as not yet read; InitData reads it once and later calls reuse
        /// it.
        /// </summary>
        private Rect _containerRect = Rect.zero;
        /// <summary>
        /// -1 until the first SetDisplayIndex; that call wraps -1 to the last dot, and deselecting
        /// that dot changes nothing.
        /// </summary>
        private int _displayIndex = -1;

        /// <summary>
        /// Holds the two banners in scroll order, with First on the lower page.
        /// </summary>
        private LinkedList<GameObject> _bannerGOList;
        /// <summary>
        /// One dot per page, added in page order, so a dot's list position equals its page index.
        /// </summary>
        private List<BannerPointComponent> _pointComponentList;
        /// <summary>
        /// True between an accepted begin-drag and its end; OnDrag and OnEndDrag do nothing while
        /// it is false.
        /// </summary>
        private bool _isDraging;

        /// <summary>
        /// Container position as eased so far; LateUpdate writes it to containerTransform on each
        /// frame it moves.
        /// </summary>
        private Vector3 _localPosition;
        /// <summary>
        /// Where the container should end up; set by SetDisplayIndex and by dragging.
        /// </summary>
        private Vector3 _targetPosition;
        /// <summary>
        /// Largest scroll distance, (count-1) page sizes; drags are clamped to it only when isLoop
        /// is false.
        /// </summary>
        private float _maxSize;
        private int _bannerCount;

        /// <summary>
        /// Set by StartAutoScroll; OnEnable, OnDisable and the drag handlers read it to resume or
        /// pause the timer.
        /// </summary>
        private bool _isAutoScroll;
        private float _autoScrollInterval;
        private TransformGesture _transformGesture;

        /// <summary>
        /// Creates the collections and the gesture first, because AddBanner and the gesture
        /// handlers use them; the two banners are parented here but not placed or sized until
        /// InitData.
        /// </summary>
        public void Awake()
        {
            _bannerGOList = new LinkedList<GameObject>();
            _pointComponentList = new List<BannerPointComponent>();
            _transformGesture = gameObject.AddComponent<TransformGesture>();
            _transformGesture.TransformStarted += OnBeginDrag;
            _transformGesture.Transformed += OnDrag;
            _transformGesture.TransformCompleted += OnEndDrag;
            _isAutoScroll = false;
            // 默认实例化两个物体，由lua端操作
            AddBanner(Instantiate(bannerPrefab));
            AddBanner(Instantiate(bannerPrefab));
        }

        /// <summary>
        /// 每帧更新各个物体的位置，并且触发显示和隐藏事件
        /// </summary>
        public void LateUpdate()
        {
            // Nothing happens once the eased position is within Mathf.Epsilon of the target on
            // both axes, so recycling and events only occur while the container moves.
            if (Mathf.Abs(_targetPosition.x - _localPosition.x) > Mathf.Epsilon ||
                Mathf.Abs(_targetPosition.y - _localPosition.y) > Mathf.Epsilon)
            {
                // Each frame closes a moveSpeed fraction of the remaining gap, e.g. with 0.2 a
                // 100-unit gap becomes 80, then 64, so the easing speed follows the frame rate.
                _localPosition = Vector3.Lerp(_localPosition, _targetPosition, moveSpeed);
                containerTransform.localPosition = _localPosition;

                // Positions are read before any move. At most one banner is recycled per frame, so
                // a jump of several pages catches up over several frames.
                var firstPosition = _bannerGOList.First.Value.transform.localPosition;
                var lastPosition = _bannerGOList.Last.Value.transform.localPosition;
                if (direction == GridLayoutGroup.Axis.Horizontal)
                {
                    // The head banner is a whole page off the left edge. E.g. width 100 and
                    // banners at 0 and 100: when the container reaches -100, the banner at 0 moves
                    // to 200.
                    if (_localPosition.x + firstPosition.x <= -_containerRect.width)
                    {
                        var headNode = _bannerGOList.First;
                        // Page the head banner showed, taken from its position; Floor keeps
                        // negative positions in loop mode right, e.g. -100/100 gives -1.
                        var headPointIndex = Mathf.FloorToInt(firstPosition.x / _containerRect.width);
                        if (onBannerHided.GetCount() > 0)
                        {
                            onBannerHided.Invoke<GameObject, int>(headNode.Value, headPointIndex);
                        }

                        // The same node is moved rather than a new one made, so the list stays at
                        // two entries with First on the lower page.
                        _bannerGOList.RemoveFirst();
                        _bannerGOList.AddLast(headNode);
                        headNode.Value.transform.localPosition = new Vector3(lastPosition.x + _containerRect.width,
                            lastPosition.y, lastPosition.z);
                        // With two banners, the slot after the tail is two pages past the banner
                        // just hidden: hiding page 0 shows page 2.
                        int displayIndex = headPointIndex + 2;
                        if (isLoop)
                        {
                            if (onBannerShowed.GetCount() > 0)
                            {
                                // Looping wraps the page, e.g. page 3 of 3 pages shows the content
                                // of page 0.
                                onBannerShowed.Invoke<GameObject, int>(headNode.Value, GetOverflowIndex(displayIndex));
                            }
                        }
                        else
                        {
                            // Without looping, a slot past the last page gets no show event and
                            // keeps its old content.
                            if (displayIndex < _bannerCount && onBannerShowed.GetCount() > 0)
                            {
                                onBannerShowed.Invoke<GameObject, int>(headNode.Value, displayIndex);
                            }
                        }
                    }
                    else if (_localPosition.x + lastPosition.x > _containerRect.width)
                    {
                        // Mirror case, where the tail banner is fully past the right edge and
                        // moves in front of the head. E.g. banners at 100 and 200 with the
                        // container passing -100 toward 0: the banner at 200 (page 2) moves to 0
                        // and shows page 0.
                        var lastNode = _bannerGOList.Last;
                        var lastPointIndex = Mathf.FloorToInt(lastPosition.x / _containerRect.width);
                        if (onBannerHided.GetCount() > 0)
                        {
                            onBannerHided.Invoke<GameObject, int>(lastNode.Value, lastPointIndex);
                        }

                        _bannerGOList.RemoveLast();
                        _bannerGOList.AddFirst(lastNode);
                        lastNode.Value.transform.localPosition = new Vector3(firstPosition.x - _containerRect.width,
                            firstPosition.y, firstPosition.z);
                        // Two pages before the hidden one; in loop mode -1 is wrapped to count-1
                        // by GetOverflowIndex.
                        int displayIndex = lastPointIndex - 2;
                        if (isLoop)
                        {
                            if (onBannerShowed.GetCount() > 0)
                            {
                                onBannerShowed.Invoke<GameObject, int>(lastNode.Value, GetOverflowIndex(displayIndex));
                            }
                        }
                        else
                        {
                            // Without looping there is nothing below page 0, so no show event is
                            // raised.
                            if (displayIndex >= 0 && onBannerShowed.GetCount() > 0)
                            {
                                onBannerShowed.Invoke<GameObject, int>(lastNode.Value, displayIndex);
                            }
                        }
                    }
                }
                else
                {
                    // Vertical pages sit at -index*height and the container moves up. E.g. banners
                    // at 0 and -100 with the container reaching 100: the banner at 0 moves to
                    // -200.
                    if (_localPosition.y + firstPosition.y >= _containerRect.height)
                    {
                        var headNode = _bannerGOList.First;
                        // Negated because page positions are negative on y, e.g. -200/100 gives
                        // page 2.
                        var headPointIndex = Mathf.FloorToInt(-firstPosition.y / _containerRect.height);
                        if (onBannerHided.GetCount() > 0)
                        {
                            onBannerHided.Invoke<GameObject, int>(headNode.Value, headPointIndex);
                        }

                        _bannerGOList.RemoveFirst();
                        _bannerGOList.AddLast(headNode);
                        // Placed one page below the tail.
                        headNode.Value.transform.localPosition = new Vector3(lastPosition.x,
                            lastPosition.y - _containerRect.height, lastPosition.z);
                        int displayIndex = headPointIndex + 2;
                        if (isLoop)
                        {
                            if (onBannerShowed.GetCount() > 0)
                            {
                                onBannerShowed.Invoke<GameObject, int>(headNode.Value, GetOverflowIndex(displayIndex));
                            }
                        }
                        else
                        {
                            if (displayIndex < _bannerCount && onBannerShowed.GetCount() > 0)
                            {
                                onBannerShowed.Invoke<GameObject, int>(headNode.Value, displayIndex);
                            }
                        }
                    }
                    else if (_localPosition.y + lastPosition.y < -_containerRect.height)
                    {
                        // The tail is a whole page below the bottom edge, so it moves to one page
                        // above the head.
                        var lastNode = _bannerGOList.Last;
                        var lastPointIndex = Mathf.FloorToInt(-lastPosition.y / _containerRect.height);
                        if (onBannerHided.GetCount() > 0)
                        {
                            onBannerHided.Invoke<GameObject, int>(lastNode.Value, lastPointIndex);
                        }

                        _bannerGOList.RemoveLast();
                        _bannerGOList.AddFirst(lastNode);
                        lastNode.Value.transform.localPosition = new Vector3(firstPosition.x,
                            firstPosition.y + _containerRect.height, firstPosition.z);
                        int displayIndex = lastPointIndex - 2;
                        if (isLoop)
                        {
                            if (onBannerShowed.GetCount() > 0)
                            {
                                onBannerShowed.Invoke<GameObject, int>(lastNode.Value, GetOverflowIndex(displayIndex));
                            }
                        }
                        else
                        {
                            if (displayIndex >= 0 && onBannerShowed.GetCount() > 0)
                            {
                                onBannerShowed.Invoke<GameObject, int>(lastNode.Value, displayIndex);
                            }
                        }
                    }
                }
            }
        }

        public void OnEnable()
        {
            // Resumes the timer that OnDisable removed, but only after StartAutoScroll has been
            // called.
            if (_isAutoScroll)
            {
                StartAutoScrollSchedule();
            }
        }

        public void OnDisable()
        {
            if (_isAutoScroll)
            {
                StopAutoScrollSchedule();
            }
        }

        /// <summary>
        /// 初始化BannerSlider
        /// </summary>
        /// <param name="count">Banner个数</param>
        public void InitData(int count)
        {
            _bannerCount = count;
            // Only the first InitData reads the rect; later calls reuse the stored size.
            if (_containerRect == Rect.zero)
            {
                _containerRect = containerTransform.rect;
            }

            // Resets the two banners, in list order, to pages 0 and 1 and sizes them to the
            // container.
            var firstNode = _bannerGOList.First;
            for (int i = 0; i < 2; i++)
            {
                AdjustBanner(firstNode.Value, i);
                // A single banner has no page 1 to show.
                if (i < count && onBannerShowed.GetCount() > 0)
                {
                    onBannerShowed.Invoke<GameObject, int>(firstNode.Value, i);
                }

                firstNode = firstNode.Next;
            }

            // The dots of an earlier InitData are replaced.
            for (int i = 0; i < _pointComponentList.Count; i++)
            {
                _pointComponentList[i].Dispose();
            }
            _pointComponentList.Clear();

            // A single page gets no dots; SetDisplayIndex checks the same count before it touches
            // the dot list.
            if (_bannerCount > 1)
            {
                for (int i = 0; i < count; i++)
                {
                    AddPoint(i);
                }
            }

            if (direction == GridLayoutGroup.Axis.Horizontal)
            {
                // E.g. width 100 and 3 pages gives 200, so a non-looping drag stays within x from
                // -200 to 0.
                _maxSize = _containerRect.width * (count - 1);
            }
            else
            {
                _maxSize = _containerRect.height * (count - 1);
            }

            // Only the target changes; the container eases to page 0 from wherever it is.
            SetDisplayIndex(0);
        }

        /// <summary>
        /// 设置默认展示项索引
        /// </summary>
        /// <param name="index">索引值</param>
        public void SetDisplayIndex(int index)
        {
            // The old dot is deselected before the new one is selected. Indices are wrapped, so
            // with 3 pages, page 4 lights dot 1 and the initial -1 maps to dot 2.
            if (_bannerCount > 1)
            {
                _pointComponentList[GetOverflowIndex(_displayIndex)].SetIsSelected(false);
            }

            _displayIndex = index;
            if (_bannerCount > 1)
            {
                _pointComponentList[GetOverflowIndex(_displayIndex)].SetIsSelected(true);
            }

            if (direction == GridLayoutGroup.Axis.Horizontal)
            {
                // The unwrapped index sets the target, so in loop mode the container keeps moving
                // past the last page; e.g. page 4 at width 100 targets x = -400.
                _targetPosition.x = -_displayIndex * _containerRect.width;
            }
            else
            {
                // Vertically the container moves up, to +index*height.
                _targetPosition.y = _displayIndex * _containerRect.height;
            }
        }

        /// <summary>
        /// 开始自动滑动Banner
        /// </summary>
        /// <param name="interval">时间间隔</param>
        public void StartAutoScroll(float interval)
        {
            _isAutoScroll = true;
            // The interval is kept for every restart after a drag or a re-enable.
            _autoScrollInterval = interval;
            StartAutoScrollSchedule();
        }

        /// <summary>
        /// Appends to the list tail; SetParent with false keeps the prefab's local values rather
        /// than its world position.
        /// </summary>
        private void AddBanner(GameObject gameObject)
        {
            gameObject.SetActive(true);
            _bannerGOList.AddLast(gameObject);
            gameObject.transform.SetParent(containerTransform, false);
        }

        /// <summary>
        /// Places a banner at page index on the paging axis, at zero on the other axis, and sizes
        /// it to one page; the cast requires the banner's root to be a RectTransform.
        /// </summary>
        private void AdjustBanner(GameObject gameObject, int index)
        {
            var rectTransform = (RectTransform)gameObject.transform;
            var position = Vector3.zero;
            if (direction == GridLayoutGroup.Axis.Horizontal)
            {
                position.x = index * _containerRect.width;
            }
            else
            {
                position.y = -index * _containerRect.height;
            }

            rectTransform.localPosition = position;
            rectTransform.sizeDelta = new Vector2(_containerRect.width, _containerRect.height);
        }

        /// <summary>
        /// Creates the dot for page index; pressing it calls OnPointerTouch, which jumps to that
        /// page.
        /// </summary>
        private void AddPoint(int index)
        {
            var go = Instantiate(pointPrefab);
            go.SetActive(true);
            go.transform.SetParent(pointContainerTransform, false);
            var pointComponent = new BannerPointComponent(index, go);
            pointComponent.touchEvent += OnPointerTouch;
            _pointComponentList.Add(pointComponent);
        }

        private void OnPointerTouch(BannerPointComponent pointer)
        {
            SetDisplayIndex(pointer.index);
        }

        /// <summary>
        /// Wraps any index into 0..count-1. C# % keeps the sign of the left operand, so -1 % 3 is
        /// -1, and adding the count gives 2; 7 gives 1. _bannerCount must not be 0, because integer
        /// % 0 throws.
        /// </summary>
        private int GetOverflowIndex(int index)
        {
            int overflowIndex = index % _bannerCount;
            if (overflowIndex < 0)
            {
                return overflowIndex + _bannerCount;
            }

            return overflowIndex;
        }

        private void StartAutoScrollSchedule()
        {
            // Registers OnAutoScrollInterval with the shared Scheduler at _autoScrollInterval.
            Scheduler.Instance.AddTimeListener(_autoScrollInterval, OnAutoScrollInterval, 0);
        }

        private void StopAutoScrollSchedule()
        {
            // Removes the listener by its callback, pairing with StartAutoScrollSchedule.
            Scheduler.Instance.RemoveTimeListener(OnAutoScrollInterval);
        }

        private void OnAutoScrollInterval(float deltaTime)
        {
            // Looping goes on to the next page, which SetDisplayIndex wraps for the dots. Otherwise
            // the index is wrapped to 0..count-1, so after the last page the next tick slides back
            // to page 0.
            SetDisplayIndex(isLoop ? _displayIndex + 1 : GetOverflowIndex(_displayIndex + 1));
        }
        #region Gesture

        private void OnBeginDrag(object sender, EventArgs e)
        {
            // Single-page sliders ignore drags, and _isDraging stops a second begin from resyncing
            // in the middle of a drag.
            if (!_isDraging && _bannerCount > 1)
            {
                if (_isAutoScroll)
                {
                    StopAutoScrollSchedule();
                }

                _isDraging = true;
                // Takes the container's real position and sets the target to it, so easing halts
                // and the drag starts from where the slider is.
                _localPosition = containerTransform.localPosition;
                _targetPosition = _localPosition;
            }
        }

        private void OnDrag(object sender, EventArgs e)
        {
            if (_isDraging)
            {
                if (direction == GridLayoutGroup.Axis.Horizontal)
                {
                    // Drag deltas build up on the target, and LateUpdate eases the container after
                    // it.
                    _targetPosition.x += _transformGesture.LocalDeltaPosition.x;
                    if (!isLoop)
                    {
                        // Non-looping bounds: page 0 is at x = 0 and the last page at -_maxSize.
                        if (_targetPosition.x > 0)
                        {
                            _targetPosition.x = 0;
                        }
                        else if (_targetPosition.x < -_maxSize)
                        {
                            _targetPosition.x = -_maxSize;
                        }
                    }
                }
                else
                {
                    _targetPosition.y += _transformGesture.LocalDeltaPosition.y;
                    if (!isLoop)
                    {
                        // Vertically the allowed range is 0 to +_maxSize.
                        if (_targetPosition.y < 0)
                        {
                            _targetPosition.y = 0;
                        }
                        else if (_targetPosition.y > _maxSize)
                        {
                            _targetPosition.y = _maxSize;
                        }
                    }
                }
            }
        }

        private void OnEndDrag(object sender, EventArgs e)
        {
            if (_isDraging)
            {
                _isDraging = false;
                if (direction == GridLayoutGroup.Axis.Horizontal)
                {
                    int displayIndex;
                    // The flick test uses LocalDeltaPosition, the same per-update delta that
                    // OnDrag adds, not the total distance dragged.
                    if (Mathf.Abs(_transformGesture.LocalDeltaPosition.x) > pageThrehold)
                    {
                        // A rightward flick goes back one page from _displayIndex, which dragging
                        // never changes, so a long drag ending in a flick moves only one page from
                        // where it began.
                        if (_transformGesture.LocalDeltaPosition.x > 0)
                        {
                            displayIndex = _displayIndex - 1;
                            if (!isLoop && displayIndex < 0)
                            {
                                displayIndex = 0;
                            }
                        }
                        else
                        {
                            displayIndex = _displayIndex + 1;
                            if (!isLoop && displayIndex >= _bannerCount)
                            {
                                displayIndex = _bannerCount - 1;
                            }
                        }
                    }
                    else
                    {
                        // A slow release snaps to the nearest page, e.g. width 100 and target x
                        // -160 gives page 2.
                        displayIndex = Mathf.RoundToInt(-_targetPosition.x / _containerRect.width);
                    }

                    SetDisplayIndex(displayIndex);
                }
                else
                {
                    int displayIndex;
                    if (Mathf.Abs(_transformGesture.LocalDeltaPosition.y) > pageThrehold)
                    {
                        // Vertically a downward delta (negative y) means the previous page.
                        if (_transformGesture.LocalDeltaPosition.y < 0)
                        {
                            displayIndex = _displayIndex - 1;
                            if (!isLoop && displayIndex < 0)
                            {
                                displayIndex = 0;
                            }
                        }
                        else
                        {
                            displayIndex = _displayIndex + 1;
                            if (!isLoop && displayIndex >= _bannerCount)
                            {
                                displayIndex = _bannerCount - 1;
                            }
                        }
                    }
                    else
                    {
                        // Nearest page on y, e.g. height 100 and target 140 gives page 1.
                        displayIndex = Mathf.RoundToInt(_targetPosition.y / _containerRect.height);
                    }

                    SetDisplayIndex(displayIndex);
                }

                // Restarts the timer that OnBeginDrag stopped.
                if (_isAutoScroll)
                {
                    StartAutoScrollSchedule();
                }
            }
        }

        #endregion

        /// <summary>
        /// Wraps one dot object: it shows its Select or Unselect child and reports presses through
        /// touchEvent with its fixed page index.
        /// </summary>
        private class BannerPointComponent : Framework.IDisposable
        {
            public int index;
            private GameObject _gameObject;
            private RectTransform _transform;
            private GameObject _selectGO;
            private GameObject _unselectGO;
            private bool _isSelected;
            private PressGesture _pressGesture;

            public event Action<BannerPointComponent> touchEvent;

            public BannerPointComponent(int index, GameObject gameObject)
            {
                _gameObject = gameObject;
                _transform = (RectTransform)_gameObject.transform;
                this.index = index;
                // The dot must have children named Select and Unselect; if Find returns null,
                // reading .gameObject throws here.
                _selectGO = _transform.Find("Select").gameObject;
                _unselectGO = _transform.Find("Unselect").gameObject;
                // Starts deselected; Unselect is left as the prefab has it.
                _selectGO.SetActive(false);
                _isSelected = false;
                _pressGesture = _gameObject.AddComponent<PressGesture>();
                _pressGesture.Pressed += OnPointPress;
            }

            public void Dispose()
            {
                // Unhooks the press handler before destroying the dot.
                _pressGesture.Pressed -= OnPointPress;
                Destroy(_gameObject);
            }

            public void SetIsSelected(bool isSelected)
            {
                // The children are only changed when the state differs.
                if (_isSelected != isSelected)
                {
                    _isSelected = isSelected;
                    _selectGO.SetActive(_isSelected);
                    _unselectGO.SetActive(!_isSelected);
                }
            }

            private void OnPointPress(object sender, EventArgs e)
            {
                touchEvent?.Invoke(this);
            }
        }
    }
}
