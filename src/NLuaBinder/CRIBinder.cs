/*
 * Declares attributes that give a bound class, method or property its Lua name, plus NotBind for
 * leaving enums, methods and properties out. It also declares a lookup table of converters for
 * Unity value types. ConvertTable pairs each type with the MethodInfo of a getter, which reads a
 * value from a state at a stack index, and of a pusher, which writes a value to a state. The table
 * is built once in the static constructor, and Find returns the entry for a given type.
 */
using System;
using System.Reflection;

using UnityEngine;

using Academy.Common;
using NLua;

namespace NLuaBinder
{
    //lua bind target class def
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ClassAttribute : Attribute
    {
        private string name_; //name
        /// <summary>
        /// The Lua-side name, for example "CSharp.AdvBackground" on the wrappers in
        /// NLuaHelper.CSharp.
        /// </summary>
        public ClassAttribute(string name) { name_ = name; }
        public string name { get { return name_; } } //property
    }

    //mehod bind def
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class MethodAttribute : Attribute
    {
        private string name_; //name
        public MethodAttribute(string name) { name_ = name; }
        public string name { get { return name_; } } //property
    }

    //property bind def
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PropertyAttribute : Attribute
    {
        private string name_; //name
        public PropertyAttribute(string name) { name_ = name; }
        public string name { get { return name_; } } //property
    }

    //attribute block def
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public class NotBindAttribute : Attribute
    {
        public NotBindAttribute() { }
    }

    public static class ConvertTable
    {
        public class Data
        {
            private Type type_;
            private MethodInfo get_;
            private MethodInfo push_;

            //static convert call (may be be implement block)
            private Data(Type type, MethodInfo get, MethodInfo push) { type_ = type; get_ = get; push_ = push; }
            public Type type { get { return type_; } }
            public MethodInfo get { get { return get_; } }
            public MethodInfo push { get { return push_; } }

            /// <summary>
            /// T is inferred from both delegates, so the getter's return type and the pusher's
            /// value type must agree; only their MethodInfo objects are kept, not the delegates
            /// themselves.
            /// </summary>
            public static Data Set<T>(Func<ILuaState, int, T> get, Action<ILuaState, T> push)
            {
                return new Data(typeof(T), get.Method, push.Method);
            }
        }

        private static Data[] data_;
        static ConvertTable()
        {
            //Custom Class Lua Reference
            data_ = new Data[]{
                Data.Set(NLuaHelper.UnityClasses.Convert.Vector2.Get, NLuaHelper.UnityClasses.Convert.Vector2.Push),
                Data.Set(NLuaHelper.UnityClasses.Convert.Vector3.Get, NLuaHelper.UnityClasses.Convert.Vector3.Push),
                Data.Set(NLuaHelper.UnityClasses.Convert.Vector4.Get, NLuaHelper.UnityClasses.Convert.Vector4.Push),
                Data.Set(NLuaHelper.UnityClasses.Convert.Quaternion.Get, NLuaHelper.UnityClasses.Convert.Quaternion.Push),
                Data.Set(NLuaHelper.UnityClasses.Convert.Color.Get, NLuaHelper.UnityClasses.Convert.Color.Push),
            };
        }

        /// <summary>
        /// Linear scan with exact type equality, so derived or nullable types do not match; returns
        /// null when no entry has the type, and the first entry wins if a type appears twice.
        /// </summary>
        public static Data Find(Type type)
        {
            int count = data_.Length;
            for (int i = 0; i < count; ++i)
            {
                if (data_[i].type == type)
                {
                    return data_[i];
                }
            }

            return null;
        }
    }
}
