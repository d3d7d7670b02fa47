using System.Collections.Generic;
using XLua;

namespace Game
{
    /// <summary>
    /// Lua回调列表: Lua functions each with its table (the Lua self), called with the table first
    /// </summary>
    public class LuaActionList
    {
        public class LuaAction
        {
            public readonly LuaFunction function;
            public readonly LuaTable table;

            public LuaAction(LuaFunction function, LuaTable table)
            {
                this.function = function;
                this.table = table;
            }

            public void Invoke(params object[] args)
            {
                var all = new object[args.Length + 1];
                all[0] = table;
                args.CopyTo(all, 1);
                function.Call(all);
            }

            public TResult FuncInvoke<T, TResult>(T arg)
            {
                return function.Func<LuaTable, T, TResult>(table, arg);
            }
        }

        private readonly List<LuaAction> _actions = new List<LuaAction>();

        public void Add(LuaFunction function, LuaTable table)
        {
            _actions.Add(new LuaAction(function, table));
        }

        /// <summary>
        /// Removes the first entry holding the same function and table.
        /// </summary>
        public void Remove(LuaFunction function, LuaTable table)
        {
            int index = _actions.FindIndex(a => Equals(a.function, function) && Equals(a.table, table));
            if (index >= 0)
            {
                _actions.RemoveAt(index);
            }
        }

        public int GetCount()
        {
            return _actions.Count;
        }

        public IList<LuaAction> GetActionList()
        {
            return _actions;
        }

        /// <summary>
        /// Drops every entry; the list stays usable.
        /// </summary>
        public void Dispose()
        {
            foreach (var action in _actions)
            {
                action.function?.Dispose();
                action.table?.Dispose();
            }
            _actions.Clear();
        }

        // Each call walks a copy, so a callback may add or remove entries.
        public void Invoke(object arg)
        {
            foreach (var action in _actions.ToArray())
            {
                action.Invoke(arg);
            }
        }

        public void Invoke(object arg1, object arg2)
        {
            foreach (var action in _actions.ToArray())
            {
                action.Invoke(arg1, arg2);
            }
        }

        public void Invoke<T>(T arg)
        {
            Invoke((object)arg);
        }

        public void Invoke<T1, T2>(T1 arg1, T2 arg2)
        {
            Invoke((object)arg1, (object)arg2);
        }
    }
}
