/*
 * Leaf node that writes its fixed text to the Unity log on each update and always succeeds.
 */
using UnityEngine;
namespace Framework {
    /// <summary>
    /// 日志输出
    /// </summary>
    public class LogAction<T> : Behavior<T> {

        private string _text;

        public LogAction(string text) {
            _text = text;
        }

        public override TaskStatus Update(T context) {
            Debug.Log(_text);            
            return TaskStatus.Success;
        }
    }
}
