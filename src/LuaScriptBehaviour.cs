/*
 * Runs a Lua script as a Unity component. InitLua executes the file, which must leave a table on
 * the stack, and keeps a registry reference to that table's 'this' function. Calling 'this'
 * produces a table. The start, update, late_update and fixed_update functions are read from that
 * table and stored as registry references keyed by name in LuaRefTable. Every call goes through
 * CallMethod, which reloads a function by reference and runs it under the Traceback handler. The
 * frame hooks look their functions up by name and run only after start has returned.
 */
using System;
using System.Collections;

using UnityEngine;
using NLua;

public class LuaScriptBehaviour : LuaScriptControllerBase
{
    //lua root
    private Hashtable LuaRefTable = new Hashtable();
    /// <summary>
    /// Taken from the base class's state in InitLua; StoreMethod("this") reads the script's
    /// returned table at index -1 of this stack.
    /// </summary>
    private ILuaState lua_state_ = null;

    //lua reference stack
    private int ThisRef = 0;

    //static
    private bool lua_start_ = false;

    public bool lua_start { get { return lua_start_; } }

    protected override void InitLua(string lua_path)
    {
        Debug.Log( lua_path );

        lua_state_ = lua.lua_state;
        // On success the chunk's first return value is on top of the stack; on failure the top
        // holds the error message, which becomes the exception text.
        var result = lua_state_.L_DoFile(lua_path);
        if (result != ThreadStatus.LUA_OK)
        {
            throw new Exception(lua_state_.ToString(-1));
        }

        //return table check
        if (!lua_state_.IsTable(-1) )
        {
            throw new Exception(lua_path + " is return value is not a table");
        }

        //ThisRef
        ThisRef = StoreMethod("this");

        // Needs ThisRef first, because each registration calls 'this'; StoreMethod throws if any
        // of the four names is not a function in the table 'this' returns, so a script must define
        // all four.
        AllStoreMethod();

        //start only
        if (IsExistLuaMethod( "start" ))
        {
            // With the base AllStoreMethod, start has just been registered, so this runs it
            // exactly once before lua_start_ opens the frame hooks.
            CallMethod("start");
        }

        lua_start_ = true;
    }

    /// <summary>
    /// Virtual so a subclass can register more names; an override that leaves out one of the four
    /// makes the matching frame hook throw when it casts the missing entry.
    /// </summary>
    protected virtual void AllStoreMethod()
    {
        RegistLuaMethodTable("start");
        RegistLuaMethodTable("update");
        RegistLuaMethodTable("late_update");
        RegistLuaMethodTable("fixed_update");
    }
    
    //store lua method func in method_name
    protected void RegistLuaMethodTable(string method_name)
    {
        //not exist method error
        if (!IsExistLuaMethod(method_name))
        {
            // Registers each name only once; a repeat logs the warning below and keeps the first
            // reference. Calling 'this' with one result takes the stack from [..., T] to [..., M],
            // where M is the table whose field is read next.
            CallMethod(ThisRef ,0, 1);//this[method_name] push lua_stack top
            LuaRefTable[method_name] = StoreMethod(method_name);
            // StoreMethod's L_Ref has already popped the function, so this pop removes M and
            // returns the stack to its height before the registration.
            lua_state_.Pop(1);//this pop
        }
        else
        {
            Debug.LogWarning(string.Format("[LuaScriptController] is exist method[{0}]", method_name));
        }
    }

    protected bool IsExistLuaMethod(string method_name)
    {
        return LuaRefTable.ContainsKey(method_name);
    }

    //need lua function stack clear!
    protected void CallMethod(string method_name)
    {
        // Zero arguments and zero results, so a successful or failed call leaves the stack as it
        // was.
        CallMethod((int)LuaRefTable[method_name], 0, 0);
    }

    //need lua function stack clear!
    protected string CallMethodAndReturnString(string method_name)
    {
        // The returned value stays at index -1 after this returns; each call grows the stack by
        // one until the caller pops it, and the integer, float and boolean wrappers below behave
        // the same way.
        return CallMethodAndReturnString((int)LuaRefTable[method_name]);
    }

    //need lua function stack clear!
    protected int CallMethodAndReturnInteger(string method_name)
    {
        return CallMethodAndReturnInteger((int)LuaRefTable[method_name]);
    }

    //need lua function stack clear!
    protected float CallMethodAndReturnFloat(string method_name)
    {
        return CallMethodAndReturnFloat((int)LuaRefTable[method_name]);
    }

    //need lua function stack clear!
    protected bool CallMethodAndReturnBoolean(string method_name)
    {
        return CallMethodAndReturnBoolean((int)LuaRefTable[method_name]);
    }

    //func_ref_index = idx
    //lua stack    [..., idx, "func_name", ...]
    //return         -1   -2
    private int StoreMethod(string method_name)
    {
        lua_state_.GetField(-1, method_name);//this.method_name, push lua_stack top
        // Throws before taking a reference, so a missing or non-function field never gets a
        // registry slot; the pushed value is left on the stack in that case.
        if (!lua_state_.IsFunction(-1))
        {
            throw new Exception(string.Format("method {0} not found!", method_name));
        }

        // This is the same pseudo-index CallMethod passes to RawGetI, so references made here
        // resolve there.
        return lua_state_.L_Ref(-1001000);//id funcRef is registry position, lua.L_Ref pop stack
    }
    
    //lua stack    [...]
    private void CallMethod(int funcRef, int numArgs, int numResults)
    {
        // Returns without pushing or calling anything when there is no state object or its status
        // is not LUA_OK.
        if (lua == null || lua_state_.Status != ThreadStatus.LUA_OK)
        {
            return;
        }

        //push func method
        lua_state_.RawGetI(-1001000, funcRef);//push lua_stack top
        
        // basefunc is the stack index of the just-pushed function. Trace from [T]: the push gives
        // [T, f] and basefunc 2, the handler push gives [T, f, tb], Insert(2) gives [T, tb, f],
        // PCall leaves [T, tb, r] and Remove(2) leaves [T, r].
        int basefunc = lua_state_.GetTop();
        lua_state_.PushCSharpFunction(Traceback);
        lua_state_.Insert(basefunc);//change tarceback func top to basefunc position
        // Passing the handler's index makes Traceback run on error before the stack unwinds, so
        // the logged message carries a stack trace.
        var result = lua_state_.PCall(numArgs, numResults, basefunc);
        if (result != ThreadStatus.LUA_OK)
        {
            Debug.LogError(lua_state_.ToString(-1));
            // With no result expected, the error message is popped so the stack returns to its
            // height before the call; with a result expected, it stays in the result's place and
            // the typed check then throws on it.
            if (numResults == 0)
            {
                lua_state_.Pop(1);
            }
        }

        // Removes only the handler. Results, or the error message when a result is expected, stay
        // on the stack for the typed wrappers to read.
        lua_state_.Remove(basefunc);//return stack clear
    }

    //lua stack    [...]
    private string CallMethodAndReturnString(int funcRef, int numArgs = 0)
    {
        CallMethod(funcRef, numArgs, 1);

        // In the Lua API a number also passes IsString, so a numeric return is accepted and read
        // back as text.
        if (!lua_state_.IsString(-1) )
        {
            throw new Exception(string.Format("not return string! -> {0}[{1}]", lua_state_.ToString(-1), lua_state_.ToObject(-1)));
        }

        return lua_state_.ToString(-1);
    }

    //lua stack    [...]
    private int CallMethodAndReturnInteger(int funcRef, int numArgs = 0)
    {
        CallMethod(funcRef, numArgs, 1);

        int return_value = 0;
        bool check_error = false;
        if (lua_state_.IsString(-1))
        {
            return_value = lua_state_.ToInteger(-1);
            // Accepts only values whose text matches the integer's text: 3.5 converts to an
            // integer whose text differs from "3.5" and throws, and "abc" reads back as an integer
            // whose text is not "abc" and throws too.
            check_error = return_value.ToString() != lua_state_.ToString(-1);
        }
        else
        {
            // Booleans, nil, tables and functions all land here and throw.
            check_error = true;
        }
        if (check_error)
        {
            throw new Exception(string.Format("not return integer! -> {0}[{1}]", lua_state_.ToString(-1), lua_state_.ToObject(-1)));
        }
        return return_value;
    }

    private float CallMethodAndReturnFloat(int funcRef, int numArgs = 0)
    {
        CallMethod(funcRef, numArgs, 1);

        float return_value = 0;
        bool check_error = false;
        if (lua_state_.IsString(-1))
        {
            return_value = (float)lua_state_.ToNumber(-1);
            // Same text comparison, but against C# float formatting: a return of 2 gives "2" on
            // both sides and passes, while any value whose C# text differs from Lua's text throws.
            check_error = return_value.ToString() != lua_state_.ToString(-1);
        }
        else
        {
            check_error = true;
        }
        if (check_error)
        {
            throw new Exception(string.Format("not return number! -> {0}[{1}]", lua_state_.ToString(-1), lua_state_.ToObject(-1)));
        }

        return return_value;
    }

    //lua stack    [...]
    private bool CallMethodAndReturnBoolean(int funcRef, int numArgs = 0)
    {
        CallMethod(funcRef, numArgs, 1);

        // Numbers are rejected along with strings because they pass IsString; booleans reach
        // ToBoolean, as do any other kinds not listed here.
        if (lua_state_.IsString(-1) || lua_state_.IsNoneOrNil(-1) || lua_state_.IsFunction(-1) || lua_state_.IsTable(-1))
        {
            throw new Exception(string.Format("not return boolean! -> {0}[{1}]", lua_state_.ToString(-1), lua_state_.ToObject(-1)));
        }

        return lua_state_.ToBoolean(-1);
    }

    /// <summary>
    /// Message handler called by PCall with the error value at index 1; whatever it leaves on top
    /// replaces the error. A string or number gets a traceback appended from level 1; another
    /// non-nil value goes through its __tostring metamethod, or is replaced by a fixed message if
    /// it has none; nil is returned unchanged.
    /// </summary>
    private static int Traceback(ILuaState lua)
    {
        var msg = lua.ToString(1);
        if (msg != null)
        {
            lua.L_Traceback(lua, msg, 1);
        }
        // is there an error object?
        else if (!lua.IsNoneOrNil(1))
        {
            // try its 'tostring' metamethod
            if (!lua.L_CallMeta(1, "__tostring"))
            {
                lua.PushString("(no error message)");
            }
        }
        return 1;
    }

    protected virtual void Update()
    {
        // Each frame hook waits for InitLua to finish and calls its function with zero results, so
        // the stack does not grow frame to frame.
        if (lua_start_)
        {
            CallMethod("update");
        }
    }

    protected virtual void LateUpdate()
    {
        if (lua_start_)
        {
            CallMethod("late_update");
        }
    }

    protected virtual void FixedUpdate()
    {
        if (lua_start_)
        {
            CallMethod("fixed_update");
        }
    }
}
