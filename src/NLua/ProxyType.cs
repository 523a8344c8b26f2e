/*
 * Wraps a System.Type so it can be handed around as a distinct object. It delegates member lookup
 * to the wrapped type and compares equal to it.
 */
using System;
using System.Reflection;
using NLua;

namespace NLua
{
    public class ProxyType
    {
        private Type proxy;

        public ProxyType (Type proxy)
        {
            this.proxy = proxy;
        }

        public override string ToString ()
        {
            return "ProxyType(" + UnderlyingSystemType + ")";
        }

        public Type UnderlyingSystemType {
            get { return proxy; }
        }

        /// <summary>
        /// A ProxyType equals its own Type, any ProxyType wrapping the same Type, or whatever
        /// proxy.Equals accepts. GetHashCode also returns the Type's hash, so both hash alike.
        /// </summary>
        public override bool Equals (object obj)
        {
            if (obj is Type)
                return proxy.Equals ((Type)obj);
            if (obj is ProxyType)
                return proxy.Equals (((ProxyType)obj).UnderlyingSystemType);
            return proxy.Equals (obj);
        }

        public override int GetHashCode ()
        {
            return proxy.GetHashCode ();
        }

        public MemberInfo[] GetMember (string name, BindingFlags bindingAttr)
        {
            return proxy.GetMember (name, bindingAttr);
        }

        public MethodInfo GetMethod (string name, BindingFlags bindingAttr, Type[] signature)
        {
            // Passes a null binder and null modifiers, so only the name, the flags and the exact
            // parameter types choose the overload.
            return proxy.GetMethod (name, bindingAttr, null, signature, null);
        }
    }
}
