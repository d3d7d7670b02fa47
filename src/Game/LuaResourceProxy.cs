/*
 * Holds the Lua callbacks waiting on one URL and starts or cancels the load through ResManager,
 * with OnCompleted as the handler. On completion it passes the Resource to the callbacks, then
 * raises completeEvent so the owner can drop the proxy.
 */
using Framework;
using System;
using XLua;

namespace Game
{
    /// <summary>
    /// 一次资源加载代理 将对同一个地址的多次调用响应变为一次   然后调用LuaActionList来依次回调这多个响应
    /// </summary>
    class LuaResourceProxy
    {
        public string url { get { return _url; } }
        /// <summary>
        /// This stays null until Load has been called.
        /// </summary>
        public ResLoader resLoader { get { return _resLoader; } }
        public event Action<LuaResourceProxy> completeEvent;   //加载结束事件

        private string _url;                        //该对象针对的路径
        private ResLoader _resLoader;               //资源加载器
        private LuaActionList _luaActionList;      //存储回调列表

        public LuaResourceProxy(string url)
        {
            _url = url;
            _luaActionList = new LuaActionList();
        }

        /// <summary>
        /// 新增回调
        /// </summary>
        public void Add(LuaFunction function, LuaTable table)
        {
            _luaActionList.Add(function, table);
        }
        /// <summary>
        /// 移除回调
        /// </summary>
        public void Remove(LuaFunction function, LuaTable table)
        {
            _luaActionList.Remove(function, table);
        }

        /// <summary>
        /// LuaResManager.Cancel uses this to decide whether to stop the shared load.
        /// </summary>
        public bool IsUnused()
        {
            return _luaActionList.GetCount() <= 0;
        }

        /// <summary>
        /// 向资源管理器里  传递 url路径 和 这个对象的加载完成回调函数  以及某种加载方式
        /// </summary>
        public void Load(int loadType)
        {
            _resLoader = ResManager.Instance.Load(_url, OnCompleted, loadType);
        }
        /// <summary>
        /// 取消资源加载
        /// </summary>
        public void Cancel()
        {
            // Passes the same URL and OnCompleted handler that Load registered.
            ResManager.Instance.Cancel(_url, OnCompleted);
        }


        private void OnCompleted(Resource resource)
        {
            // Callbacks run before completeEvent, so they execute while the proxy is still in
            // LuaResManager's map.
            _luaActionList.Invoke<Resource>(resource);

            //通知加载结束
            CommonUtil.SafeInvoke<LuaResourceProxy>(completeEvent, this);
        }
    }
}
