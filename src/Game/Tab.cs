/*
 * Presents one tab with separate selected and unselected objects, and turns a TouchScript press
 * into pressEvent carrying the tab's index, which TabHost assigns.
 */
using System;
using Framework;
using TouchScript.Gestures;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// 页签
    /// </summary>
    public class Tab : MonoBehaviour
    {
        public event Action<int> pressEvent;

        public GameObject select;
        public GameObject unSelect;
        public int index;

        private bool _isSelect;

        public bool isSelect
        {
            get => _isSelect;
            // The setter writes both objects even when the value is unchanged, so each set
            // re-applies the shown state.
            set
            {
                _isSelect = value;
                select.SetActive(_isSelect);
                unSelect.SetActive(!_isSelect);
            }
        }

        private PressGesture _pressGesture;
        private bool _isInited;

        public bool isInited
        {
            get => _isInited;
        }

        public void Awake()
        {
            if (_isInited)
            {
                return;
            }
            _pressGesture = gameObject.AddComponent<PressGesture>();
            _pressGesture.Pressed += OnTabPressed;
            // Awake and TabHost check this flag so that Awake is not run twice, which would add a
            // second PressGesture.
            _isInited = true;
        }

        private void OnTabPressed(object sender, EventArgs e)
        {
            // The index is read when the press happens, so a renumbering by TabHost takes effect
            // on the next press.
            CommonUtil.SafeInvoke(pressEvent, index);
        }
    }
}
