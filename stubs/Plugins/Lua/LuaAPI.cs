// Stand-in for the UniLua-shaped Lua API (a Lua 5.2 interpreter's C# API) that the story and event
// scripting layer calls, in namespace NLua. Only the members the game's scripts call; the work is done
// by native Lua 5.4 through KeraLua (see KeraLuaState.cs).
using System;

namespace NLua
{
    /// <summary>
    /// A C# function callable from Lua: reads its arguments from the stack and returns how many
    /// results it pushed.
    /// </summary>
    public delegate int CSharpFunctionDelegate(ILuaState lua);

    /// <summary>
    /// Maps a file name given to L_LoadFile/L_DoFile to the path that is read.
    /// </summary>
    public delegate string PathHook(string filename);

    public enum ThreadStatus
    {
        LUA_OK = 0,
        LUA_YIELD = 1,
        LUA_ERRRUN = 2,
    }

    /// <summary>
    /// Values 1-6 are those of Lua. LUA_TUINT64 is UniLua's own type: here unsigned and 64-bit
    /// values are plain Lua integers, so Type() reports them as LUA_TNUMBER.
    /// </summary>
    public enum LuaType
    {
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUINT64 = 9,
    }

    public struct NameFuncPair
    {
        internal string name_;
        internal CSharpFunctionDelegate func_;

        public NameFuncPair(string name, CSharpFunctionDelegate func)
        {
            name_ = name;
            func_ = func;
        }
    }

    /// <summary>
    /// A byte source for Load: ReadByte and PeekByte give -1 at the end.
    /// </summary>
    public interface ILoadInfo
    {
        int ReadByte();
        int PeekByte();
    }

    public static class LuaFile
    {
        private static PathHook path_hook_ = null;

        static LuaFile() { UnityEngine.Engine.OnReset(() => path_hook_ = null); }

        public static void SetPathHook(PathHook hook)
        {
            path_hook_ = hook;
        }

        internal static string Resolve(string filename)
        {
            return (path_hook_ != null) ? path_hook_(filename) : filename;
        }
    }

    public static class LuaAPI
    {
        /// <summary>
        /// A new state with no library open (the caller opens them with L_OpenLibs).
        /// </summary>
        public static ILuaState NewState()
        {
            return KeraLuaState.NewMainState();
        }
    }

    public interface ILuaState
    {
        ThreadStatus Status { get; }

        // stack
        int GetTop();
        void SetTop(int index);
        void Pop(int n);
        void PushValue(int index);
        void Remove(int index);
        void Insert(int index);
        void Replace(int index);
        int AbsIndex(int index);

        // tables and globals
        void GetField(int index, string key);
        void SetField(int index, string key);
        void GetGlobal(string name);
        void SetGlobal(string name);
        void GetTable(int index);
        void SetTable(int index);
        void NewTable();
        void CreateTable(int narray, int nrec);
        void SetMetaTable(int index);
        bool Next(int index);
        void RawGetI(int index, int n);
        void Len(int index);

        // tests and reads
        LuaType Type(int index);
        bool IsTable(int index);
        bool IsString(int index);
        bool IsNil(int index);
        bool IsFunction(int index);
        bool IsNoneOrNil(int index);
        double ToNumber(int index);
        string ToString(int index);
        int ToInteger(int index);
        uint ToUnsigned(int index);
        ulong ToUInt64(int index);
        bool ToBoolean(int index);
        object ToObject(int index);
        ILuaState ToThread(int index);

        // pushes
        void PushNil();
        void PushBoolean(bool b);
        void PushNumber(double n);
        void PushInteger(int n);
        void PushUnsigned(uint n);
        void PushUInt64(ulong n);
        void PushString(string s);
        void PushLightUserData(object o);
        void PushCSharpFunction(CSharpFunctionDelegate f);
        void PushCSharpClosure(CSharpFunctionDelegate f, int n);
        int UpvalueIndex(int i);
        string SetUpvalue(int funcIndex, int n);

        // calls, loading and threads
        void Call(int numArgs, int numResults);
        ThreadStatus PCall(int numArgs, int numResults, int errFunc);
        ILuaState NewThread();
        ThreadStatus Resume(ILuaState from, int numArgs);
        ThreadStatus Load(ILoadInfo loadinfo, string name, string mode);

        // auxiliary library
        void L_OpenLibs();
        void L_RequireF(string moduleName, CSharpFunctionDelegate openFunc, bool global);
        void L_NewLib(NameFuncPair[] define);
        int L_Error(string message);
        ThreadStatus L_LoadString(string s);
        ThreadStatus L_LoadBytes(byte[] bytes, string name);
        ThreadStatus L_LoadFile(string filename);
        ThreadStatus L_LoadFileX(string filename, string mode);
        ThreadStatus L_DoFile(string filename);
        int L_Ref(int t);
        void L_Unref(int t, int reference);
        void L_Traceback(ILuaState otherLua, string message, int level);
        void L_Where(int level);
        bool L_CallMeta(int obj, string name);
        int L_Len(int index);
    }
}
