/*
 * Ticks registered behavior trees once per frame and disposes each one when its Tick stops
 * returning Running or when it is stopped. While Update is ticking, removals are only queued by
 * index. They are carried out after the loop from the highest index down, so the indices still to
 * be visited never shift.
 */
using System.Collections.Generic;

namespace Framework
{
    public class BTreeScheduler : MonoSingleton<BTreeScheduler>
    {
        /// <summary>
        /// Run appends here, and the Update loop bound is read once, so a tree added during Update
        /// is first ticked on the next frame.
        /// </summary>
        private List<IBehaviorTree> _treeList = new List<IBehaviorTree>();

        /// <summary>
        /// Indices queued for removal while _isLock is set.
        /// </summary>
        private List<int> _toRemoveIndexList = new List<int>();

        private bool _isLock;

        public virtual void Run(IBehaviorTree tree)
        {
            _treeList.Add(tree);
        }

        public void Stop(IBehaviorTree tree)
        {
            var i = _treeList.IndexOf(tree);
            if (i > -1)
            {
                StopByIndex(i);
            }
        }

        public void StopAll()
        {
            // Inside Update every tree is queued as by Stop, so the loop there keeps valid indices.
            for (int i = _treeList.Count - 1; i >= 0; i--)
            {
                StopByIndex(i);
            }
        }

        public void Update()
        {
            int count = _treeList.Count;
            if (count > 0)
            {
                _isLock = true;
                for (int i = 0; i < count; i++)
                {
                    // Skipping queued indices keeps a tree that was stopped earlier in this pass
                    // from being ticked again.
                    if (_toRemoveIndexList.IndexOf(i) == -1 && _treeList[i].Tick() != TaskStatus.Running)
                    {
                        StopByIndex(i);
                    }
                }

                _isLock = false;
                count = _toRemoveIndexList.Count;
                if (count > 0)
                {
                    // Sorting and walking backward removes larger indices first; with indices 1
                    // and 3 queued, removing 3 first keeps index 1 pointing at the same tree.
                    _toRemoveIndexList.Sort();
                    for (int i = count - 1; i >= 0; i--)
                    {
                        StopByIndex(_toRemoveIndexList[i]);
                    }

                    _toRemoveIndexList.Clear();
                }
            }
        }

        private void StopByIndex(int index)
        {
            if (_isLock)
            {
                // Queued once, even for a tree that stops itself and then ends in the same tick.
                if (_toRemoveIndexList.IndexOf(index) == -1)
                {
                    _toRemoveIndexList.Add(index);
                }
                return;
            }

            var tree = _treeList[index];
            _treeList.RemoveAt(index);
            tree.Dispose();
        }
    }
}
