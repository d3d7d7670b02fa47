/*
 * Loads resources by url through the shared cache. A resource that already loaded is reported at
 * once. Otherwise the callback is subscribed to the resource, and a loader shared per resource is
 * started or joined. Cancel removes one callback and stops the loader only when no callbacks
 * remain. A loader is handed back to LoaderCache when it completes or is cancelled.
 */
using System;

namespace Framework
{
    public class ResManager : Singleton<ResManager>
    {
        public AssetPathData assetPathData;
        public ABDependenceData abDependenceData;

        public ResLoader Load(string url, Action<Resource> completeCallback)
        {
            return this.Load(url, completeCallback, ResLoadType.Asynchronize);
        }

        public ResLoader Load(string url, Action<Resource> completeCallback, int loadType)
        {
            var resource = ResCache.Get(url, loadType);
            if (resource.isDone)
            {
                if (string.IsNullOrEmpty(resource.error)) // 是否加载失败
                {
                    // The callback runs synchronously before Load returns and is never added to
                    // completeEvent, so the caller must accept a null loader.
                    completeCallback(resource);
                    return null; // 已经加载成功, 则调用加载完成
                }
                else
                {
                    resource.ResetWhenError(); // 上次加载失败需要重置, 重新使用新的回调
                }
            }
            resource.completeEvent += completeCallback; // 添加加载完成监听
            return this.LoadResource(resource); // 开始加载
        }

        public void Cancel(string url, Action<Resource> completeCallback)
        {
            var resource = ResCache.Find(url);
            if (resource != null)
            {
                resource.completeEvent -= completeCallback; // 移除加载完成监听
                if (!resource.isDone)
                {
                    this.CancelLoadResource(resource); // 处理取消加载
                }
            }
        }

        private ResLoader LoadResource(Resource resource)
        {
            var loader = LoaderCache.Get(resource); // 获取读取器
            // A loader that is already running for this resource is shared: it is not restarted,
            // and OnLoaderCompleted is not subscribed twice.
            if (!loader.isLoading)
            {
                loader.completeEvent += this.OnLoaderCompleted; // 添加completeEvent等待加载完成通知
                loader.Start(); // 开始加载
            }
            return loader;
        }

        private void CancelLoadResource(Resource resource)
        {
            // Example: callers A and B load one url. A cancelling leaves the loader running for B;
            // only B's cancel stops it.
            if (!resource.HasCompleteEvent()) // 已经没有等待加载完成的监听器
            {
                var loader = LoaderCache.Find(resource); // 查找读取器
                if (loader != null)
                {
                    loader.Cancel();
                    // Cancel raises no completeEvent, so the release step is called directly here.
                    this.OnLoaderCompleted(loader);
                }
            }
        }

        private void OnLoaderCompleted(ResLoader loader)
        {
            loader.completeEvent -= this.OnLoaderCompleted;
            LoaderCache.Release(loader); // 释放读取器
        }
    }
}
