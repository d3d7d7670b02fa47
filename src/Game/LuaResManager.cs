/*
 * Coalesces Lua resource requests by URL. The first Load for a URL creates a LuaResourceProxy and
 * starts the load. Later Loads for that URL only add their callback to the same proxy and share
 * its ResLoader. The entry leaves the map either when the load completes or when Cancel removes
 * the last callback.
 */
using Framework;
using System.Collections.Generic;
using XLua;

namespace Game
{
    public static class LuaResManager
    {
        //缓存 路径和对应代理  
        private static Dictionary<string, LuaResourceProxy> _urlToProxyMap = new Dictionary<string, LuaResourceProxy>();

        //保存路径数据
        public static void SetAssetPathData(AssetPathData data)
        {
            ResManager.Instance.assetPathData = data;
        }
        /// <summary>
        /// 存储资源依赖关系
        /// </summary>
        public static void SetDependenceData(ABDependenceData data)
        {
            ResManager.Instance.abDependenceData = data;
        }
        /// <summary>
        /// 调用资源管理器进行资源加载
        /// </summary>
        public static ResLoader Load(string url, LuaFunction function, LuaTable table)
        {
            return Load(url, function, table, ResLoadType.Asynchronize);
        }
        public static ResLoader Load(string url, LuaFunction function, LuaTable table, int loadType)
        {
            LuaResourceProxy proxy;
            bool isNew = false;
            if (!_urlToProxyMap.TryGetValue(url, out proxy))    //url与代理的集合  流程控制就在这里  将对同一个地址的多次调用响应变为一次,然后调用luaActionList来依次回调这多个响应
            {
                proxy = new LuaResourceProxy(url);          //传的三个参数就在这个proxy对象里  相当于实例化了一个下载路径对应的类
                proxy.completeEvent += OnProxyCompleted;
                _urlToProxyMap.Add(url, proxy);
                isNew = true;
            }

            // The callback is added before Load starts, so a load that completes inside proxy.Load
            // still reaches it.
            proxy.Add(function, table);
            if (isNew)
            {
                proxy.Load(loadType);   //当为新对象的时候才进行下载 然后进行缓存
            }

            return proxy.resLoader;
        }

        //移除一个Handler回调事件
        public static void Cancel(string url, LuaFunction function, LuaTable table)
        {
            LuaResourceProxy proxy;
            if(_urlToProxyMap.TryGetValue(url,out proxy))
            {
                proxy.Remove(function, table);      //从回调列表中移除

                // The shared load is cancelled only once no callbacks remain, so other callers
                // waiting on the same URL keep theirs.
                if (proxy.IsUnused())
                {
                    proxy.completeEvent -= OnProxyCompleted;
                    proxy.Cancel();     //取消资源加载
                    _urlToProxyMap.Remove(url);     //从缓存字典中删除路径
                }
            }
        }

        private static void OnProxyCompleted(LuaResourceProxy proxy)
        {
            // After completion, the next Load for this URL creates a fresh proxy and loads again.
            _urlToProxyMap.Remove(proxy.url);
        }
    }
}
