/*
 * Keeps at most one listed loader per resource. Get returns the loader already listed for a
 * resource, or builds one for the resource's storage type and lists it. Release and
 * RemoveAllLoaders take loaders out of the list and dispose them, and RemoveAllLoaders also
 * cancels any that are still loading.
 */
using System;
using System.Collections.Generic;

namespace Framework
{
    public static class LoaderCache
    {
        private static LinkedList<ResLoader> _loaderList = new LinkedList<ResLoader>();

        public static ResLoader Get(Resource resource)
        {
            ResLoader loader = Find(resource);
            if (loader == null)
            {
                // An unmapped storage type makes the dictionary indexer throw
                // KeyNotFoundException.
                loader = StorageTypeToLoaderMap[resource.storageType](resource);
                _loaderList.AddLast(loader);
            }

            return loader;
        }

        public static void Release(ResLoader loader)
        {
            _loaderList.Remove(loader);
            loader.Dispose();
        }

        public static ResLoader Find(Resource resource)
        {
            for (var current = _loaderList.First; current != null; current = current.Next)
            {
                // Matches with ==, which is reference equality unless Resource overloads the
                // operator; the search is linear.
                if (current.Value.resource == resource)
                {
                    return current.Value;
                }
            }

            return null;
        }

        public static void RemoveAllLoaders()
        {
            for (var current = _loaderList.First; current != null; current = current.Next)
            {
                var loader = current.Value;
                if (loader.isLoading)
                {
                    loader.Cancel();
                }

                loader.Dispose();
            }

            _loaderList.Clear();
        }

        /// <summary>
        /// Local asset bundles get the dependency-aware bundle loader, while every other local
        /// asset goes through LocalResLoader, which loads it from its bundle.
        /// </summary>
        private static ResLoader CreateLocalLoader(Resource resource)
        {
            if (resource.assetType == AssetType.AssetBundle)
            {
                return new LocalAssetBundleLoader(resource);
            }

            return new LocalResLoader(resource);
        }

        private static ResLoader CreateRemoteLoader(Resource resource)
        {
            return new RemoteResLoader(resource);
        }

        private static readonly Dictionary<ResStorageType, Func<Resource, ResLoader>> StorageTypeToLoaderMap =
            new Dictionary<ResStorageType, Func<Resource, ResLoader>>
            {
                {ResStorageType.Local, CreateLocalLoader},
                {ResStorageType.Remote, CreateRemoteLoader},
            };
    }
}
