// Stand-in for xLua (Tencent's Lua binding for Unity), written over MoonSharp: LuaEnv with DoString, Global.Get<T> and Dispose; require loads modules through Resources; the global CS reaches C# namespaces and types.
using System;
using System.Collections.Generic;
using System.Reflection;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Interop;
using MoonSharp.Interpreter.Interop.BasicDescriptors;
using MoonSharp.Interpreter.Loaders;

namespace XLua
{
    public class LuaException : Exception
    {
        public LuaException(string message) : base(message) { }
        public LuaException(string message, Exception inner) : base(message, inner) { }
    }

    public class LuaEnv : IDisposable
    {
        private Script script_;
        private LuaTable global_;

        public LuaTable Global
        {
            get { return global_; }
        }

        public LuaEnv()
        {
            // Objects returned from C# (e.g. SceneManager.Instance) become usable userdata without prior registration.
            UserData.RegistrationPolicy = InteropRegistrationPolicy.Automatic;

            script_ = new Script(CoreModules.Preset_Complete);
            script_.Options.DebugPrint = s => UnityEngine.Debug.Log(s);

            ResourcesScriptLoader loader = new ResourcesScriptLoader();
            loader.ModulePaths = new[] { "?" };
            loader.IgnoreLuaPathGlobal = true;
            script_.Options.ScriptLoader = loader;

            script_.Globals["CS"] = DynValue.NewTable(CreateNamespaceNode(script_, ""));
            global_ = new LuaTable(script_.Globals);
        }

        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            if (script_ == null)
                throw new ObjectDisposedException("LuaEnv");

            DynValue result;
            try
            {
                result = script_.DoString(chunk, env != null ? env.table_ : null, chunkName);
            }
            catch (InterpreterException e)
            {
                throw new LuaException(e.DecoratedMessage ?? e.Message, e);
            }
            return LuaTable.ToResults(result);
        }

        /// <summary>
        /// Only the references are dropped, so later DoString calls throw ObjectDisposedException;
        /// xLua's Dispose also closes its Lua state.
        /// </summary>
        public void Dispose()
        {
            script_ = null;
            global_ = null;
        }

        // CS.<namespace>.<...>.<Type>: each namespace node is a table whose __index builds the dotted path.
        private static Table CreateNamespaceNode(Script script, string path)
        {
            Table node = new Table(script);
            Table meta = new Table(script);
            meta["__index"] = DynValue.NewCallback((ctx, args) =>
            {
                DynValue key = args.Count > 1 ? args[1] : DynValue.Nil;
                if (key.Type != DataType.String)
                    return DynValue.Nil;

                string full_name = path.Length == 0 ? key.String : path + "." + key.String;
                Type type = FindType(full_name);
                DynValue value;
                if (type != null)
                {
                    RegisterTypeWithInheritedStatics(type);
                    value = UserData.CreateStatic(type);
                }
                else
                {
                    value = DynValue.NewTable(CreateNamespaceNode(script, full_name));
                }
                node.Set(key, value);
                return value;
            });
            node.MetaTable = meta;
            return node;
        }

        // MoonSharp's descriptor only lists the type's own statics; xLua also reaches inherited ones
        // (e.g. SceneManager.Instance declared on TCoreSystem<SceneManager>), so add them here.
        private static readonly HashSet<Type> statics_added_ = new HashSet<Type>();

        private static void RegisterTypeWithInheritedStatics(Type type)
        {
            DispatchingUserDataDescriptor descriptor = UserData.RegisterType(type) as DispatchingUserDataDescriptor;
            if (descriptor == null)
                return;
            lock (statics_added_)
            {
                if (!statics_added_.Add(type))
                    return;
            }

            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly;
            for (Type base_type = type.BaseType; base_type != null && base_type != typeof(object); base_type = base_type.BaseType)
            {
                foreach (PropertyInfo property in base_type.GetProperties(flags))
                {
                    if (descriptor.HasMember(property.Name) || property.GetIndexParameters().Length > 0)
                        continue;
                    PropertyMemberDescriptor member = PropertyMemberDescriptor.TryCreateIfVisible(property, InteropAccessMode.Default);
                    if (member != null)
                        descriptor.AddMember(property.Name, member);
                }
                foreach (MethodInfo method in base_type.GetMethods(flags))
                {
                    if (method.IsSpecialName || method.ContainsGenericParameters)
                        continue;
                    MethodMemberDescriptor overload = MethodMemberDescriptor.TryCreateIfVisible(method, InteropAccessMode.Default, false);
                    if (overload == null)
                        continue;
                    OverloadedMethodMemberDescriptor existing = descriptor.FindMember(method.Name) as OverloadedMethodMemberDescriptor;
                    if (existing != null)
                        existing.AddOverload(overload);
                    else if (!descriptor.HasMember(method.Name))
                        descriptor.AddMember(method.Name, new OverloadedMethodMemberDescriptor(method.Name, type, overload));
                }
            }
        }

        private static Type FindType(string full_name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(full_name, false);
                if (type != null)
                    return type;
            }
            return null;
        }

        // require "a.b" -> Resources.Load<TextAsset>("a/b.lua").
        private class ResourcesScriptLoader : ScriptLoaderBase
        {
            public override bool ScriptFileExists(string name)
            {
                return Load(name) != null;
            }

            public override object LoadFile(string file, Table globalContext)
            {
                string text = Load(file);
                if (text == null)
                    throw new LuaException("lua module not found in Resources: " + file);
                return text;
            }

            private static string Load(string name)
            {
                UnityEngine.TextAsset asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(name + ".lua");
                return asset != null ? asset.text : null;
            }
        }
    }

    public class LuaTable
    {
        internal readonly Table table_;

        internal LuaTable(Table table)
        {
            table_ = table;
        }

        // A Lua function is handed back as an Action that calls it; other values through MoonSharp.
        public T Get<T>(string key)
        {
            DynValue value = table_.Get(key);
            if (value.IsNil())
                return default(T);
            if (typeof(T) == typeof(Action) && value.Type == DataType.Function)
            {
                Closure function = value.Function;
                return (T)(object)new Action(() => Call(function));
            }
            return value.ToObject<T>();
        }

        private static void Call(Closure function)
        {
            try
            {
                function.Call();
            }
            catch (InterpreterException e)
            {
                throw new LuaException(e.DecoratedMessage ?? e.Message, e);
            }
        }

        internal static object[] ToResults(DynValue result)
        {
            if (result == null || result.Type == DataType.Void)
                return null;
            if (result.Type != DataType.Tuple)
                return new object[] { result.ToObject() };
            object[] objects = new object[result.Tuple.Length];
            for (int i = 0; i < objects.Length; ++i)
                objects[i] = result.Tuple[i].ToObject();
            return objects;
        }
    }
}
