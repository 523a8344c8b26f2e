using System;
using System.Runtime.InteropServices;
#if MONODROID || ANDROID
using Java.Lang.Reflect;
#else
#endif

namespace NLua
{
    [AttributeUsage(AttributeTargets.All, Inherited = true)]
    [Serializable()] [ComVisible(true)]
    public class CLSCompliantAttribute : Attribute
    {
        private bool _compliant;

        public CLSCompliantAttribute(bool isCompliant)
        {
            _compliant = isCompliant;
        }

        public bool IsCompliant
        {
            get{
                return _compliant;
                }
        }
    }
}
