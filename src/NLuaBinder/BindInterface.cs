using NLua;

namespace NLuaBinder
{
    /// <summary>
    /// A glue class that registers one C# class as a Lua library (NLuaHelper.LuaState.Require).
    /// </summary>
    public interface BindInterface
    {
        void LoadTo(ILuaState lua);
    }
}
