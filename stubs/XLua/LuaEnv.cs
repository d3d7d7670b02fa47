// Stand-in for XLua's LuaEnv, LuaTable and LuaFunction (stubs/XLua): the Lua language is MoonSharp's (Lua 5.2), no native Lua.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text;
using MoonSharp.Interpreter;

namespace XLua
{
    public partial class LuaEnv : IDisposable
    {
        public delegate byte[] CustomLoader(ref string filepath);

        static readonly ConditionalWeakTable<Script, LuaEnv> envs = new ConditionalWeakTable<Script, LuaEnv>();
        internal static LuaEnv latest;
        internal readonly Script script;
        internal readonly ObjectTranslator translator;
        readonly List<CustomLoader> loaders = new List<CustomLoader>();
        readonly Table loaded;
        DynValue indexer, protect;

        public LuaTable Global { get; }

        public LuaEnv()
        {
            ObjectTranslator.Setup();
            script = new Script(CoreModules.Preset_Complete);
            envs.Add(script, this);
            latest = this;
            translator = new ObjectTranslator(this);
            Global = new LuaTable(this, DynValue.NewTable(script.Globals));
            var package = script.Globals.Get("package");
            if (package.Type != DataType.Table)
            {
                package = DynValue.NewTable(script);
                script.Globals["package"] = package;
            }
            loaded = new Table(script);
            package.Table["loaded"] = loaded;
            script.Globals["require"] = DynValue.NewCallback(Require, "require");
            script.Globals["CS"] = translator.Namespace("");
            // typeof(CS.X) is the System.Type of a class value.
            script.Globals["typeof"] = DynValue.NewCallback((ctx, args) =>
                UserData.Create(args[0].UserData?.Descriptor.Type ?? throw new ScriptRuntimeException("typeof: not a C# type")), "typeof");
            RegisterWraps(new RealStatePtr(this));
        }

        // The generated registration beside the wraps (src/XLua/CSObjectWrap) fills this in.
        partial void RegisterWraps(RealStatePtr L);

        internal static LuaEnv Of(Script script)
        {
            return script != null && envs.TryGetValue(script, out var env) ? env : null;
        }

        public void AddLoader(CustomLoader loader)
        {
            loaders.Add(loader);
        }

        public LuaTable NewTable()
        {
            return new LuaTable(this, DynValue.NewTable(script));
        }

        /// <summary>Runs the chunk; with an env table the chunk's globals live there.</summary>
        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            return translator.Unpack(script.DoString(chunk, env?.table, chunkName));
        }

        // require: the cached module, else the first loader that returns bytes (it may rename the file).
        DynValue Require(ScriptExecutionContext ctx, CallbackArguments args)
        {
            string name = args.AsType(0, "require", DataType.String, false).String;
            var cached = loaded.RawGet(name);
            if (cached != null && !cached.IsNil())
            {
                return cached;
            }
            foreach (var loader in loaders)
            {
                string path = name;
                byte[] bytes = loader(ref path);
                if (bytes == null)
                {
                    continue;
                }
                DynValue result;
                try
                {
                    result = Call(script.LoadString(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'), null, path), DynValue.NewString(name)).ToScalar();
                }
                catch (InterpreterException e)
                {
                    // The module's own position stays in the message that pcall or the caller sees.
                    throw new ScriptRuntimeException(e.DecoratedMessage ?? e.Message) { DoNotDecorateMessage = true };
                }
                if (result.IsNil())
                {
                    result = loaded.RawGet(name) ?? DynValue.True;
                    if (result.IsNil()) result = DynValue.True;
                }
                loaded[name] = result;
                return result;
            }
            throw new ScriptRuntimeException("module '" + name + "' not found");
        }

        // t[k] as Lua reads it, so __index metatables are honoured.
        internal DynValue Index(Table t, DynValue key)
        {
            if (indexer == null)
            {
                indexer = script.LoadFunction("function(t, k) return t[k] end", null, "index");
            }
            return Call(indexer, DynValue.NewTable(t), key).ToScalar();
        }

        // A call from C# that may run inside a call from Lua: its errors are caught by a pcall within it, since
        // one that escapes a nested script.Call leaves that call's values on the Lua stack of the code around it.
        internal DynValue Call(DynValue function, params DynValue[] args)
        {
            if (protect == null)
            {
                protect = script.LoadFunction("function(f, ...) return pcall(f, ...) end", null, "call");
            }
            var r = script.Call(protect, new[] { function }.Concat(args).ToArray());
            var results = r.Type == DataType.Tuple ? r.Tuple : new[] { r };
            if (!results[0].Boolean)
            {
                throw new ScriptRuntimeException(results[1].CastToString() ?? results[1].ToPrintString()) { DoNotDecorateMessage = true };
            }
            return DynValue.NewTuple(results.Skip(1).ToArray());
        }

        public void Dispose()
        {
            envs.Remove(script);
        }
    }

    /// <summary>A C# handle on a Lua value; two handles are equal when they hold the same Lua value.</summary>
    public abstract class LuaBase : IDisposable
    {
        internal readonly LuaEnv env;
        internal readonly DynValue value;

        internal LuaBase(LuaEnv env, DynValue value)
        {
            this.env = env;
            this.value = value;
        }

        internal object Ref => (object)value.Table ?? (object)value.Function ?? value.Callback;

        public override bool Equals(object obj)
        {
            return obj is LuaBase other && ReferenceEquals(Ref, other.Ref);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(Ref);
        }

        public virtual void Dispose()
        {
        }
    }

    public class LuaTable : LuaBase
    {
        internal Table table => value.Table;

        internal LuaTable(LuaEnv env, DynValue value) : base(env, value)
        {
        }

        public T Get<T>(string key)
        {
            return Get<string, T>(key);
        }

        public TValue Get<TKey, TValue>(TKey key)
        {
            return (TValue)env.translator.ToClr(env.Index(table, env.translator.ToLua(key)), typeof(TValue));
        }

        public void Set<TKey, TValue>(TKey key, TValue value)
        {
            table.Set(env.translator.ToLua(key), env.translator.ToLua(value));
        }

        public void SetMetaTable(LuaTable metaTable)
        {
            table.MetaTable = metaTable?.table;
        }

        public override string ToString()
        {
            return "table :" + table.ReferenceID;
        }
    }

    public class LuaFunction : LuaBase
    {
        // The delegates made from each Lua function, by delegate type.
        static readonly ConditionalWeakTable<object, Dictionary<Type, Delegate>> delegates =
            new ConditionalWeakTable<object, Dictionary<Type, Delegate>>();

        internal LuaFunction(LuaEnv env, DynValue value) : base(env, value)
        {
        }

        public void Action()
        {
            Call();
        }

        public void Action<T>(T a)
        {
            Call(a);
        }

        public void Action<T1, T2>(T1 a, T2 b)
        {
            Call(a, b);
        }

        public TResult Func<T1, T2, TResult>(T1 a, T2 b)
        {
            return (TResult)CallAs(new object[] { a, b }, typeof(TResult));
        }

        public object[] Call(params object[] args)
        {
            return env.translator.Unpack(Run(args));
        }

        DynValue Run(object[] args)
        {
            return env.Call(value, args.Select(env.translator.ToLua).ToArray());
        }

        // The first result converted to the type asked for; used by the delegates made from this function.
        internal object CallAs(object[] args, Type type)
        {
            var result = Run(args).ToScalar();
            return type == typeof(void) ? null : env.translator.ToClr(result, type);
        }

        /// <summary>A delegate of the given type that calls this function and converts its first result; the same one
        /// each time, so C# that compares delegates finds it again.</summary>
        internal Delegate ToDelegate(Type type)
        {
            var made = delegates.GetOrCreateValue(Ref);
            if (made.TryGetValue(type, out var d))
            {
                return d;
            }
            var invoke = type.GetMethod("Invoke");
            var ps = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var args = Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))));
            Expression body = Expression.Call(Expression.Constant(this), typeof(LuaFunction).GetMethod(nameof(CallAs),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic), args, Expression.Constant(invoke.ReturnType));
            if (invoke.ReturnType != typeof(void))
            {
                body = Expression.Convert(body, invoke.ReturnType);
            }
            return made[type] = Expression.Lambda(type, body, ps).Compile();
        }

        public override string ToString()
        {
            return "function :" + value.Function.ReferenceID;
        }
    }
}
