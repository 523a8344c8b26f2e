// Stand-in for the UniLua-shaped Lua API: ILuaState over native Lua 5.4 (KeraLua). It keeps what
// the callers rely on from UniLua: C# objects as light userdata (through a handle table), numbers
// read and printed as Lua 5.2 does, file names through LuaFile's path hook, C# functions that stay
// alive while Lua may call them, and errors raised by C# functions (L_Error, exceptions) as Lua errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using KeraLua;

namespace NLua
{
    internal sealed class KeraLuaState : ILuaState
    {
        /// <summary>
        /// One wrapper per native state or thread, so a thread reached twice is the same object.
        /// States are never closed (nothing in the callers closes one).
        /// </summary>
        private static readonly Dictionary<IntPtr, KeraLuaState> states_ = new Dictionary<IntPtr, KeraLuaState>();

        /// <summary>
        /// The handle table: a light userdata holds an index into objects_ (0 is null).
        /// </summary>
        private static readonly List<object> objects_ = new List<object> { null };
        private static readonly Dictionary<object, IntPtr> handles_ = new Dictionary<object, IntPtr>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// One object per Lua table, what ToObject gives for a table (UniLua hands its table object).
        /// </summary>
        private static readonly Dictionary<IntPtr, TableObject> tables_ = new Dictionary<IntPtr, TableObject>();

        /// <summary>
        /// The native entry for each C# function given to Lua. Holding it here keeps the delegate,
        /// and so the pointer native Lua calls, alive.
        /// </summary>
        private static readonly Dictionary<CSharpFunctionDelegate, KeraLua.LuaFunction> functions_ = new Dictionary<CSharpFunctionDelegate, KeraLua.LuaFunction>();

        private static readonly IntPtr kErrorMark = (IntPtr)(-1);
        private const string kWrapperKey = "NLua.CSharpFunction";
        private const string kWrapperChunk =
            "local mark = ...\n" +
            "local error, select = error, select\n" +
            "local function check(...)\n" +
            "  if select('#', ...) == 2 and (...) == mark then error(select(2, ...), 2) end\n" +
            "  return ...\n" +
            "end\n" +
            "return function(f) return function(...) return check(f(...)) end end\n";

        private readonly KeraLua.Lua lua_;
        /// <summary>
        /// The message of L_Error, handed back when the running C# function returns.
        /// </summary>
        private string error_ = null;

        private KeraLuaState(KeraLua.Lua lua)
        {
            lua_ = lua;
            lua_.Encoding = Encoding.UTF8;
        }

        internal static KeraLuaState NewMainState()
        {
            return Wrap(new KeraLua.Lua(false));
        }

        private static KeraLuaState Wrap(KeraLua.Lua lua)
        {
            if (lua == null)
            {
                return null;
            }
            lock (states_)
            {
                KeraLuaState state;
                if (!states_.TryGetValue(lua.Handle, out state))
                {
                    state = new KeraLuaState(lua);
                    states_[lua.Handle] = state;
                }
                return state;
            }
        }

        private static KeraLuaState FromPointer(IntPtr pointer)
        {
            lock (states_)
            {
                KeraLuaState state;
                if (states_.TryGetValue(pointer, out state))
                {
                    return state;
                }
            }
            return Wrap(KeraLua.Lua.FromIntPtr(pointer));
        }

        private static KeraLua.LuaFunction ToNative(CSharpFunctionDelegate func)
        {
            lock (functions_)
            {
                KeraLua.LuaFunction native;
                if (!functions_.TryGetValue(func, out native))
                {
                    native = pointer => Invoke(func, pointer);
                    functions_[func] = native;
                }
                return native;
            }
        }

        /// <summary>
        /// Runs a C# function for Lua. An error (L_Error or a C# exception) is handed back as the
        /// results (error mark, message), which the Lua wrapper around every C# function turns into
        /// a Lua error: raising it here would longjmp over the runtime's frames, which .NET does not
        /// survive.
        /// </summary>
        private static int Invoke(CSharpFunctionDelegate func, IntPtr pointer)
        {
            var state = FromPointer(pointer);
            int results = 0;
            try
            {
                results = func(state);
            }
            catch (Exception e)
            {
                state.error_ = e.Message;
            }
            if (state.error_ == null)
            {
                return results;
            }
            state.lua_.PushLightUserData(kErrorMark);
            state.lua_.PushString(state.error_);
            state.error_ = null;
            return 2;
        }

        /// <summary>
        /// Pushes the C function (with n upvalues from the stack) wrapped in a Lua function that
        /// raises the error it hands back, at the position of the Lua caller (as luaL_error does).
        /// </summary>
        private void PushWrapped(CSharpFunctionDelegate func, int n)
        {
            lua_.PushCClosure(ToNative(func), n);
            if (lua_.GetField((int)LuaRegistry.Index, kWrapperKey) != KeraLua.LuaType.Function)
            {
                lua_.Pop(1);
                lua_.LoadString(kWrapperChunk, "=CSharpFunction");
                lua_.PushLightUserData(kErrorMark);
                lua_.Call(1, 1);
                lua_.PushCopy(-1);
                lua_.SetField((int)LuaRegistry.Index, kWrapperKey);
            }
            lua_.Insert(-2);
            lua_.Call(1, 1);
        }

        public ThreadStatus Status { get { return (ThreadStatus)lua_.Status; } }

        public int GetTop() { return lua_.GetTop(); }
        public void SetTop(int index) { lua_.SetTop(index); }
        public void Pop(int n) { lua_.Pop(n); }
        public void PushValue(int index) { lua_.PushCopy(index); }
        public void Remove(int index) { lua_.Remove(index); }
        public void Insert(int index) { lua_.Insert(index); }
        public void Replace(int index) { lua_.Replace(index); }
        public int AbsIndex(int index) { return lua_.AbsIndex(index); }

        public void GetField(int index, string key) { lua_.GetField(index, key); }
        public void SetField(int index, string key) { lua_.SetField(index, key); }
        public void GetGlobal(string name) { lua_.GetGlobal(name); }
        public void SetGlobal(string name) { lua_.SetGlobal(name); }
        public void GetTable(int index) { lua_.GetTable(index); }
        public void SetTable(int index) { lua_.SetTable(index); }
        public void NewTable() { lua_.NewTable(); }
        public void CreateTable(int narray, int nrec) { lua_.CreateTable(narray, nrec); }
        public void SetMetaTable(int index) { lua_.SetMetaTable(index); }
        public bool Next(int index) { return lua_.Next(index); }
        public void RawGetI(int index, int n) { lua_.RawGetInteger(index, n); }
        public void Len(int index) { lua_.PushLength(index); }

        public LuaType Type(int index) { return (LuaType)(int)lua_.Type(index); }
        public bool IsTable(int index) { return lua_.IsTable(index); }
        public bool IsString(int index) { return lua_.IsStringOrNumber(index); }
        public bool IsNil(int index) { return lua_.IsNil(index); }
        public bool IsFunction(int index) { return lua_.IsFunction(index); }
        public bool IsNoneOrNil(int index) { return lua_.IsNoneOrNil(index); }
        public double ToNumber(int index) { return lua_.ToNumber(index); }
        public bool ToBoolean(int index) { return lua_.ToBoolean(index); }

        /// <summary>
        /// Strings as they are; numbers as Lua 5.2 prints them ("%.14g", so 2.0 gives "2"); any
        /// other value gives null.
        /// </summary>
        public string ToString(int index)
        {
            if (lua_.Type(index) == KeraLua.LuaType.Number)
            {
                if (lua_.IsInteger(index))
                {
                    return lua_.ToInteger(index).ToString(CultureInfo.InvariantCulture);
                }
                return lua_.ToNumber(index).ToString("G14", CultureInfo.InvariantCulture).ToLowerInvariant();
            }
            return lua_.ToString(index, false);
        }

        /// <summary>
        /// UniLua converts through a double and truncates: 2.5 gives 2 (Lua 5.4 would give 0).
        /// </summary>
        public int ToInteger(int index)
        {
            return lua_.IsInteger(index) ? (int)lua_.ToInteger(index) : (int)lua_.ToNumber(index);
        }

        public uint ToUnsigned(int index) { return (uint)ToInt64(index); }
        public ulong ToUInt64(int index) { return (ulong)ToInt64(index); }

        private long ToInt64(int index)
        {
            return lua_.IsInteger(index) ? lua_.ToInteger(index) : (long)lua_.ToNumber(index);
        }

        /// <summary>
        /// The C# object of a light userdata, the table's object for a table, or the plain value.
        /// </summary>
        public object ToObject(int index)
        {
            switch (lua_.Type(index))
            {
                case KeraLua.LuaType.LightUserData:
                    long handle = (long)lua_.ToUserData(index);
                    lock (objects_)
                    {
                        return (handle > 0 && handle < objects_.Count) ? objects_[(int)handle] : null;
                    }
                case KeraLua.LuaType.Table:
                    var pointer = lua_.ToPointer(index);
                    lock (tables_)
                    {
                        TableObject table;
                        if (!tables_.TryGetValue(pointer, out table))
                        {
                            table = new TableObject(pointer);
                            tables_[pointer] = table;
                        }
                        return table;
                    }
                case KeraLua.LuaType.Boolean:
                    return lua_.ToBoolean(index);
                case KeraLua.LuaType.Number:
                    return lua_.ToNumber(index);
                case KeraLua.LuaType.String:
                    return lua_.ToString(index, false);
                case KeraLua.LuaType.Thread:
                    return ToThread(index);
                default:
                    return null;
            }
        }

        public ILuaState ToThread(int index)
        {
            return Wrap(lua_.ToThread(index));
        }

        public void PushNil() { lua_.PushNil(); }
        public void PushBoolean(bool b) { lua_.PushBoolean(b); }
        public void PushNumber(double n) { lua_.PushNumber(n); }
        public void PushInteger(int n) { lua_.PushInteger(n); }
        public void PushUnsigned(uint n) { lua_.PushInteger(n); }
        public void PushUInt64(ulong n) { lua_.PushInteger(unchecked((long)n)); }
        public void PushString(string s) { lua_.PushString(s); }

        public void PushLightUserData(object o)
        {
            IntPtr handle = IntPtr.Zero;
            if (o != null)
            {
                lock (objects_)
                {
                    if (!handles_.TryGetValue(o, out handle))
                    {
                        handle = (IntPtr)objects_.Count;
                        objects_.Add(o);
                        handles_[o] = handle;
                    }
                }
            }
            lua_.PushLightUserData(handle);
        }

        public void PushCSharpFunction(CSharpFunctionDelegate f) { PushWrapped(f, 0); }
        public void PushCSharpClosure(CSharpFunctionDelegate f, int n) { PushWrapped(f, n); }
        public int UpvalueIndex(int i) { return KeraLua.Lua.UpValueIndex(i); }
        public string SetUpvalue(int funcIndex, int n) { return lua_.SetUpValue(funcIndex, n); }

        public void Call(int numArgs, int numResults) { lua_.Call(numArgs, numResults); }

        public ThreadStatus PCall(int numArgs, int numResults, int errFunc)
        {
            return (ThreadStatus)lua_.PCall(numArgs, numResults, errFunc);
        }

        public ILuaState NewThread() { return Wrap(lua_.NewThread()); }

        public ThreadStatus Resume(ILuaState from, int numArgs)
        {
            return (ThreadStatus)lua_.Resume((from as KeraLuaState)?.lua_, numArgs);
        }

        /// <summary>
        /// Reads the source to its end, then compiles it as one buffer.
        /// </summary>
        public ThreadStatus Load(ILoadInfo loadinfo, string name, string mode)
        {
            var bytes = new List<byte>();
            for (int b = loadinfo.ReadByte(); b >= 0; b = loadinfo.ReadByte())
            {
                bytes.Add((byte)b);
            }
            return (ThreadStatus)lua_.LoadBuffer(bytes.ToArray(), name, mode);
        }

        public void L_OpenLibs() { lua_.OpenLibs(); }

        /// <summary>
        /// luaL_requiref: calls openFunc(moduleName) unless package.loaded[moduleName] is set, stores
        /// the module there, and leaves it on the stack (and as a global when asked).
        /// </summary>
        public void L_RequireF(string moduleName, CSharpFunctionDelegate openFunc, bool global)
        {
            lua_.GetSubTable((int)LuaRegistry.Index, "_LOADED");
            lua_.GetField(-1, moduleName);
            if (!lua_.ToBoolean(-1))
            {
                lua_.Pop(1);
                PushWrapped(openFunc, 0);
                lua_.PushString(moduleName);
                lua_.Call(1, 1);
                lua_.PushCopy(-1);
                lua_.SetField(-3, moduleName);
            }
            lua_.Remove(-2);
            if (global)
            {
                lua_.PushCopy(-1);
                lua_.SetGlobal(moduleName);
            }
        }

        public void L_NewLib(NameFuncPair[] define)
        {
            lua_.CreateTable(0, define.Length);
            foreach (var pair in define)
            {
                PushWrapped(pair.func_, 0);
                lua_.SetField(-2, pair.name_);
            }
        }

        /// <summary>
        /// Raises a Lua error with this message once the running C# function returns (the caller
        /// returns what this gives at once).
        /// </summary>
        public int L_Error(string message)
        {
            error_ = message;
            return 0;
        }

        public ThreadStatus L_LoadString(string s) { return (ThreadStatus)lua_.LoadString(s, s); }
        public ThreadStatus L_LoadBytes(byte[] bytes, string name) { return (ThreadStatus)lua_.LoadBuffer(bytes, name); }
        public ThreadStatus L_LoadFile(string filename) { return L_LoadFileX(filename, null); }

        public ThreadStatus L_LoadFileX(string filename, string mode)
        {
            return (ThreadStatus)lua_.LoadFile(LuaFile.Resolve(filename), mode);
        }

        /// <summary>
        /// Leaves every result of the chunk on the stack, or the error message.
        /// </summary>
        public ThreadStatus L_DoFile(string filename)
        {
            var status = L_LoadFile(filename);
            return (status != ThreadStatus.LUA_OK) ? status : PCall(0, -1, 0);
        }

        public int L_Ref(int t) { return lua_.Ref((LuaRegistry)t); }
        public void L_Unref(int t, int reference) { lua_.Unref((LuaRegistry)t, reference); }

        public void L_Traceback(ILuaState otherLua, string message, int level)
        {
            lua_.Traceback(((KeraLuaState)otherLua).lua_, message, level);
        }

        public void L_Where(int level) { lua_.Where(level); }
        public bool L_CallMeta(int obj, string name) { return lua_.CallMetaMethod(obj, name); }
        public int L_Len(int index) { return (int)lua_.Length(index); }

        /// <summary>
        /// What ToObject gives for a table: the same object for the same table.
        /// </summary>
        private sealed class TableObject
        {
            private readonly IntPtr pointer_;

            public TableObject(IntPtr pointer) { pointer_ = pointer; }

            public override string ToString() { return "table: 0x" + pointer_.ToString("x"); }
        }
    }
}
