// Stand-in for XLua's C# side of the Lua stack (stubs/XLua): RealStatePtr, LuaAPI, ObjectTranslator, Utils and the
// CS.<namespace>.<type> access, built on MoonSharp userdata; a wrap's "stack" is the current call's arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Interop.RegistrationPolicies;

namespace XLua
{
    public static class LuaDLL
    {
        public delegate int lua_CSFunction(RealStatePtr L);
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }

    /// <summary>One call of a C# function from Lua: its arguments (index 1 up), the values it pushes, its error.</summary>
    public class RealStatePtr
    {
        internal readonly LuaEnv env;
        internal readonly List<DynValue> stack;
        internal string error;
        internal Wrap wrap;

        internal RealStatePtr(LuaEnv env, params DynValue[] args)
        {
            this.env = env;
            stack = new List<DynValue>(args);
        }

        internal DynValue this[int index]
        {
            get
            {
                int i = index < 0 ? stack.Count + index : index - 1;
                return i >= 0 && i < stack.Count ? stack[i] : DynValue.Nil;
            }
        }
    }

    public static class LuaAPI
    {
        public static int lua_gettop(RealStatePtr L)
        {
            return L.stack.Count;
        }

        public static string lua_tostring(RealStatePtr L, int index)
        {
            var v = L[index];
            return v.Type == DataType.String || v.Type == DataType.Number ? v.CastToString() : null;
        }

        public static double lua_tonumber(RealStatePtr L, int index)
        {
            return L[index].CastToNumber() ?? 0;
        }

        public static bool lua_toboolean(RealStatePtr L, int index)
        {
            return L[index].CastToBool();
        }

        /// <summary>Raises a Lua error with the message once the C# function returns.</summary>
        public static int luaL_error(RealStatePtr L, string message)
        {
            L.error = message;
            return 0;
        }
    }

    public class ObjectTranslatorPool
    {
        public static ObjectTranslatorPool Instance { get; } = new ObjectTranslatorPool();

        public ObjectTranslator Find(RealStatePtr L)
        {
            return L.env.translator;
        }
    }

    /// <summary>The functions one generated wrap registered for its type.</summary>
    internal class Wrap
    {
        internal readonly Dictionary<string, LuaDLL.lua_CSFunction>[] funcs =
            Enumerable.Range(0, 4).Select(i => new Dictionary<string, LuaDLL.lua_CSFunction>()).ToArray();
        internal LuaDLL.lua_CSFunction ctor;

        internal LuaDLL.lua_CSFunction Find(int idx, string name)
        {
            return name != null && funcs[idx].TryGetValue(name, out var f) ? f : null;
        }

        // Runs f with the given stack; what it pushed last is the result, its luaL_error a Lua error.
        internal static DynValue Call(Script script, LuaDLL.lua_CSFunction f, params DynValue[] args)
        {
            var L = new RealStatePtr(LuaEnv.Of(script), args);
            int n = f(L);
            if (L.error != null)
            {
                throw new ScriptRuntimeException(L.error);
            }
            n = Math.Min(n, L.stack.Count);
            return n <= 0 ? DynValue.Nil : n == 1 ? L.stack[L.stack.Count - 1] : DynValue.NewTuple(L.stack.Skip(L.stack.Count - n).ToArray());
        }

        internal static DynValue Callback(LuaDLL.lua_CSFunction f)
        {
            return DynValue.NewCallback((ctx, args) => Call(ctx.GetScript(), f, args.GetArray(0)), f.Method.Name);
        }
    }

    public static class Utils
    {
        /// <summary>
        /// Here each constant picks one of a Wrap's four dictionaries (0 to 3) for RegisterFunc and
        /// Wrap.Find; XLua's constants are negative Lua stack indices instead.
        /// </summary>
        public const int OBJ_META_IDX = 0;
        public const int GETTER_IDX = 1;
        public const int SETTER_IDX = 2;
        public const int CLS_IDX = 3;

        public static void BeginObjectRegister(Type type, RealStatePtr L, ObjectTranslator translator, int metaCount,
            int methodCount, int getterCount, int setterCount, int typeId = -1)
        {
            if (!translator.wraps.TryGetValue(type, out L.wrap))
            {
                translator.wraps[type] = L.wrap = new Wrap();
            }
        }

        public static void EndObjectRegister(Type type, RealStatePtr L, ObjectTranslator translator,
            LuaDLL.lua_CSFunction csIndexer, LuaDLL.lua_CSFunction csNewIndexer, Type baseType,
            LuaDLL.lua_CSFunction arrayIndexer, LuaDLL.lua_CSFunction arrayNewIndexer)
        {
            // Only registers the type's TypeDesc: the indexers and baseType go unused here, while
            // XLua builds the object's metatable from them. Any name the wrap did not register
            // falls back to MoonSharp's reflection in TypeDesc.
            TypeDesc.Get(type);
        }

        public static void BeginClassRegister(Type type, RealStatePtr L, LuaDLL.lua_CSFunction creator, int classFieldCount,
            int staticGetterCount, int staticSetterCount)
        {
            // Stores creator in the wrap that BeginObjectRegister put on L, so without that call
            // first L.wrap is null and this throws; XLua's BeginClassRegister builds the class
            // table on its own. The counts are ignored.
            L.wrap.ctor = creator;
        }

        public static void EndClassRegister(Type type, RealStatePtr L, ObjectTranslator translator)
        {
            L.wrap = null;
        }

        public static void RegisterFunc(RealStatePtr L, int idx, string name, LuaDLL.lua_CSFunction func)
        {
            L.wrap.funcs[idx][name] = func;
        }
    }

    /// <summary>How a C# type looks from Lua: its wrap's functions when the LuaEnv has one, else MoonSharp's
    /// reflection, whose C# exceptions become Lua errors. Calling the type (the class value) constructs.</summary>
    internal class TypeDesc : IUserDataDescriptor
    {
        readonly IUserDataDescriptor std;

        public Type Type => std.Type;
        public string Name => std.Name;

        TypeDesc(IUserDataDescriptor std)
        {
            this.std = std;
            ObjectTranslator.ConvertFunctionsFor(Type);
        }

        internal static TypeDesc Get(Type type)
        {
            return (TypeDesc)UserData.RegisterType(type, InteropAccessMode.Default, null);
        }

        // Registration policy: every type that reaches Lua is described through a TypeDesc.
        internal class Policy : IRegistrationPolicy
        {
            public bool AllowTypeAutoRegistration(Type type)
            {
                return true;
            }

            public IUserDataDescriptor HandleRegistration(IUserDataDescriptor newDescriptor, IUserDataDescriptor oldDescriptor)
            {
                return newDescriptor == null ? null : oldDescriptor ?? newDescriptor as TypeDesc ?? new TypeDesc(newDescriptor);
            }
        }

        Wrap WrapIn(Script script)
        {
            var env = LuaEnv.Of(script);
            return env != null && env.translator.wraps.TryGetValue(Type, out var w) ? w : null;
        }

        static DynValue Guard(Func<DynValue> f)
        {
            try
            {
                return f();
            }
            catch (Exception e) when (!(e is InterpreterException))
            {
                throw new ScriptRuntimeException("c# exception:" + ((e as TargetInvocationException)?.InnerException ?? e).Message);
            }
        }

        static DynValue Guarded(DynValue v)
        {
            if (v?.Type != DataType.ClrFunction)
            {
                return v;
            }
            var call = v.Callback.ClrCallback;
            return DynValue.NewCallback((ctx, args) => Guard(() => call(ctx, args)), v.Callback.Name);
        }

        public DynValue Index(Script script, object obj, DynValue index, bool isDirectIndexing)
        {
            var w = WrapIn(script);
            string name = index.Type == DataType.String ? index.String : null;
            if (w != null)
            {
                var f = w.Find(obj == null ? Utils.CLS_IDX : Utils.OBJ_META_IDX, name);
                if (f != null)
                {
                    return Wrap.Callback(f);
                }
                f = obj == null ? null : w.Find(Utils.GETTER_IDX, name);
                if (f != null)
                {
                    return Wrap.Call(script, f, UserData.Create(obj, this));
                }
            }
            var v = Guard(() => std.Index(script, obj, index, isDirectIndexing));
            if (v == null && obj == null && Type.BaseType != null && Type.BaseType != typeof(object))
            {
                // Static members declared on a base type, such as MonoSingleton<T>.Instance.
                return Get(Type.BaseType).Index(script, null, index, isDirectIndexing);
            }
            if (v?.UserData?.Descriptor == std)
            {
                // An enum's members, made with MoonSharp's own descriptor: with this one they equal the values C# returns.
                return UserData.Create(v.UserData.Object, this);
            }
            return Guarded(v);
        }

        public bool SetIndex(Script script, object obj, DynValue index, DynValue value, bool isDirectIndexing)
        {
            var f = obj == null ? null : WrapIn(script)?.Find(Utils.SETTER_IDX, index.Type == DataType.String ? index.String : null);
            if (f == null)
            {
                return Guard(() => DynValue.NewBoolean(std.SetIndex(script, obj, index, value, isDirectIndexing))).Boolean;
            }
            Wrap.Call(script, f, UserData.Create(obj, this), value);
            return true;
        }

        public DynValue MetaIndex(Script script, object obj, string metaname)
        {
            var w = WrapIn(script);
            if (obj == null && metaname == "__call")
            {
                if (w?.ctor != null)
                {
                    return Wrap.Callback(w.ctor);
                }
                var create = Index(script, null, DynValue.NewString("__new"), true);
                return create == null ? null : DynValue.NewCallback((ctx, args) => DynValue.NewTailCallReq(create, args.GetArray(1)));
            }
            var f = obj == null ? null : w?.Find(Utils.OBJ_META_IDX, metaname);
            return f != null ? Wrap.Callback(f) : Guarded(std.MetaIndex(script, obj, metaname));
        }

        public string AsString(object obj)
        {
            return std.AsString(obj);
        }

        public bool IsTypeCompatible(Type type, object obj)
        {
            return std.IsTypeCompatible(type, obj);
        }
    }

    /// <summary>Moves values between C# and Lua for one LuaEnv.</summary>
    public class ObjectTranslator
    {
        readonly LuaEnv env;
        internal readonly Dictionary<Type, Wrap> wraps = new Dictionary<Type, Wrap>();
        static bool setUp;

        internal ObjectTranslator(LuaEnv env)
        {
            this.env = env;
        }

        // Once per process: C# objects are registered on first use, and Lua functions and tables passed to C#
        // methods become LuaFunction and LuaTable (or the delegate a parameter asks for, see ConvertFunctionsFor).
        internal static void Setup()
        {
            if (setUp)
            {
                return;
            }
            setUp = true;
            // MoonSharp takes any UnityEngine.* type for a sign that it runs inside Unity and then looks for Unity's
            // own assembly; this host is plain .NET, so its platform is set before MoonSharp detects one.
            const BindingFlags F = BindingFlags.NonPublic | BindingFlags.Static;
            var detector = typeof(MoonSharp.Interpreter.Platforms.PlatformAutoDetector);
            detector.GetField("<IsRunningOnMono>k__BackingField", F)?.SetValue(null, Type.GetType("Mono.Runtime") != null);
            detector.GetField("<IsRunningOnClr4>k__BackingField", F)?.SetValue(null, true);
            detector.GetField("m_AutoDetectionsDone", F)?.SetValue(null, true);
            Script.DefaultOptions.DebugPrint = s => UnityEngine.Debug.Log(s);
            UserData.RegistrationPolicy = new TypeDesc.Policy();
            var c = Script.GlobalOptions.CustomConverters;
            c.SetScriptToClrCustomConversion(DataType.Function, typeof(LuaFunction), Function);
            c.SetScriptToClrCustomConversion(DataType.ClrFunction, typeof(LuaFunction), Function);
            c.SetScriptToClrCustomConversion(DataType.Table, typeof(LuaTable), v => new LuaTable(LuaEnv.Of(v.Table.OwnerScript), v));
            c.SetClrToScriptCustomConversion(typeof(LuaFunction), (s, o) => ((LuaBase)o).value);
            c.SetClrToScriptCustomConversion(typeof(LuaTable), (s, o) => ((LuaBase)o).value);
        }

        // A C# function value has no owner script; it is called in the newest LuaEnv.
        static LuaFunction Function(DynValue v)
        {
            return new LuaFunction(LuaEnv.Of(v.Function?.OwnerScript) ?? LuaEnv.latest, v);
        }

        // A Lua function passed to a delegate parameter of the type's methods and constructors becomes that delegate.
        internal static void ConvertFunctionsFor(Type type)
        {
            var c = Script.GlobalOptions.CustomConverters;
            var types = type.GetMethods().Cast<MethodBase>().Concat(type.GetConstructors()).SelectMany(m => m.GetParameters())
                .Select(p => p.ParameterType).Where(t => t.IsSubclassOf(typeof(MulticastDelegate)) && !t.ContainsGenericParameters);
            foreach (var t in types.Distinct())
            {
                c.SetScriptToClrCustomConversion(DataType.Function, t, v => Function(v).ToDelegate(t));
                c.SetScriptToClrCustomConversion(DataType.ClrFunction, t, v => Function(v).ToDelegate(t));
            }
        }

        public void Push(RealStatePtr L, object o)
        {
            L.stack.Add(ToLua(o));
        }

        public object FastGetCSObj(RealStatePtr L, int index)
        {
            return L[index].UserData?.Object;
        }

        public object GetObject(RealStatePtr L, int index, Type type)
        {
            return ToClr(L[index], type);
        }

        internal DynValue ToLua(object o)
        {
            if (o == null)
            {
                return DynValue.Nil;
            }
            if (o is DynValue d)
            {
                return d;
            }
            if (o is LuaBase b)
            {
                return b.value;
            }
            return DynValue.FromObject(env.script, o);
        }

        /// <summary>The value as the C# type asks: functions become LuaFunction or a delegate, tables LuaTable,
        /// userdata its object; otherwise MoonSharp's conversion, or the plain value when that fails.</summary>
        internal object ToClr(DynValue v, Type type)
        {
            if (type == typeof(DynValue))
            {
                return v;
            }
            v = v?.ToScalar();
            if (v == null || v.IsNil())
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            switch (v.Type)
            {
                case DataType.Function:
                case DataType.ClrFunction:
                    var f = new LuaFunction(env, v);
                    return typeof(Delegate).IsAssignableFrom(type) ? f.ToDelegate(type) : f;
                case DataType.Table:
                    if (type.IsAssignableFrom(typeof(LuaTable)))
                    {
                        return new LuaTable(env, v);
                    }
                    break;
                case DataType.UserData:
                    return v.UserData.Object ?? v.UserData.Descriptor.Type;
            }
            if (type == typeof(object))
            {
                return v.ToObject();
            }
            try
            {
                return v.ToObject(type);
            }
            catch (Exception)
            {
                return v.ToObject();
            }
        }

        internal object[] Unpack(DynValue r)
        {
            if (r.Type == DataType.Void)
            {
                return new object[0];
            }
            return (r.Type == DataType.Tuple ? r.Tuple : new[] { r }).Select(x => ToClr(x, typeof(object))).ToArray();
        }

        /// <summary>A table for CS.path: indexing it finds the type path.name (made once, then kept) or a deeper namespace.</summary>
        internal DynValue Namespace(string path)
        {
            var t = new Table(env.script);
            t.MetaTable = new Table(env.script);
            t.MetaTable["__index"] = DynValue.NewCallback((ctx, args) =>
            {
                if (args[1].Type != DataType.String)
                {
                    return DynValue.Nil;
                }
                string name = args[1].String, full = path.Length == 0 ? name : path + "." + name;
                var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full, false)).FirstOrDefault(x => x != null);
                var v = type != null ? UserData.CreateStatic(TypeDesc.Get(type)) : Namespace(full);
                t.Set(name, v);
                return v;
            });
            return DynValue.NewTable(t);
        }
    }
}
