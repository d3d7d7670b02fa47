/*
 * Keeps every Resource in one linked list, so each url maps to at most one instance, and lookups
 * are linear scans by string equality. Removal disposes a resource and drops it from the list.
 * Except in RemoveAllResources, this happens only when the resource reports itself unused.
 */
using System.Collections.Generic;

namespace Framework
{
    public static class ResCache
    {
        public static Resource Get(string url, int loadType)
        {
            var resource = Find(url);
            if (resource == null)
            {
                // The loadType of the first request sticks; later Get calls for the same url
                // return the existing instance unchanged.
                resource = new Resource(url, loadType);
                _resourceList.AddLast(resource);
            }
            return resource;
        }

        public static void Remove(string url)
        {
            var resource = Find(url);
            // A resource that is still in use stays cached and undisposed.
            if (resource != null && (resource.IsUnused()))
            {
                resource.Dispose();
                _resourceList.Remove(resource);
            }
        }

        public static Resource Find(string url)
        {
            for (var it = _resourceList.First; it != null; it = it.Next) // 不建议使用foreach迭代, 垃圾回收问题
            {
                if (it.Value.url == url)
                {
                    return it.Value;
                }
            }
            return null;
        }

        public static void RemoveUnusedResources()
        {
            var it = _resourceList.First;
            while (it != null)
            {
                var prev = it;
                // Advancing before the removal keeps the walk valid after the current node is
                // deleted.
                it = it.Next;
                var resource = prev.Value;
                if (resource.IsUnused())
                {
                    resource.Dispose();
                    _resourceList.Remove(prev);
                }
            }
        }

        public static void RemoveAllResources()
        {
            for (var it = _resourceList.First; it != null; it = it.Next)
            {
                // Disposes every resource, even ones that are still referenced.
                it.Value.Dispose();
            }
            _resourceList.Clear();
        }

        private static LinkedList<Resource> _resourceList = new LinkedList<Resource>();
    }
}
