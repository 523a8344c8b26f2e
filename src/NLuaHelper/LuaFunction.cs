/*
 * Holds and calls Lua functions from C#. A LuaFunction keeps a reference in the shared LuaTableRef
 * table through LuaReference. The static helpers find functions by global path, push arguments
 * through Utility, and run a protected call whose results are converted to C# objects. Each call
 * returns null on success or an error message on failure.
 */
using UnityEngine;
using System;
using NLua;

namespace NLuaHelper {
public class LuaFunction : LuaReference {

public LuaFunction() {
}

public string Call(out object[] returns, int return_count, params object[] arguments) {
  var top = lua.GetTop();
  PushReference();
  PushArguments(lua, arguments);
  // PushReference leaves the LuaTableRef table under the function, so the final SetTop(top) is
  // what removes it.
  var error_message = CallFromStack(lua, out returns, return_count, arguments.Length);
  lua.SetTop(top);
  return error_message;
}

public static LuaFunction GetFunctionFromGlobal(ILuaState lua, string path) {
  LuaFunction function = null;
  var top = lua.GetTop();
  lua.GetField(-1001000, "LuaTableRef");
  LuaTable.GetValueFromGlobal(lua, path);
  if (lua.IsFunction(-1)) {
    function = new LuaFunction();
    function.PullReference(lua);
  }
  // The stack is restored whether or not a function was found, so the caller sees no net change.
  lua.SetTop(top);
  return function;
}

public static LuaFunction Pull(ILuaState lua) {
  LuaFunction function = null;
  if (lua.IsFunction(-1)) {
    function = new LuaFunction();
    function.PullReference(lua);
  } else {
    Debug.LogError(
        "NLuaHelper.LuaFunction.Pull() error: Lua stack top is not function.");
    // The non-function value is popped to keep the stack balanced, and the caller gets null.
    lua.Pop(1);
  }
  return function;
}

public static string CallFromGlobal(ILuaState lua, string path, out object[] returns, int return_count, params object[] arguments) {
  var top = lua.GetTop();
  LuaTable.GetValueFromGlobal(lua, path);
  if (lua.IsFunction(-1)) {
    PushArguments(lua, arguments);
    var error_message = CallFromStack(lua, out returns, return_count, arguments.Length);
    lua.SetTop(top);
    return error_message;
  } else {
    lua.SetTop(top);
    returns = null;
    return "NLuaHelper.LuaFunction.CallFromGlobal() error: " + path + " is not function.";
  }
}

public static void PushArguments(ILuaState lua, params object[] arguments) {
  for (var i = 0; i < arguments.Length; ++i) {
    Utility.PushObject(lua, arguments[i]);
  }
}

public static string CallFromStack(ILuaState lua, out object[] returns, int return_count, int argument_count) {
  // backup_top is the slot just below the function; for example, top 5 with 2 arguments gives 2,
  // and all results land above it.
  var backup_top = lua.GetTop() - (1 + argument_count);
  if (return_count < 0) {
    // Any negative count becomes -1, which is passed to PCall and then resolved below by counting
    // what actually came back.
    return_count = -1;
  }
  var error_message = CallFromStack(lua, return_count, argument_count);
  if (error_message != null) {
    returns = null;
    return error_message;
  }
  if (return_count == -1) {
    return_count = lua.GetTop() - backup_top;
  }
  returns = new object[return_count];
  for (var i = 0; i < return_count; ++i) {
    // Results are read in order from the first slot above backup_top, and then the stack is cut
    // back to that slot.
    returns[i] = Utility.ToObject(lua, backup_top + 1 + i);
  }
  lua.SetTop(backup_top);
  return null;
}

public static string CallFromStack(ILuaState lua, int return_count, int argument_count) {
  try {
    var status = lua.PCall(argument_count, return_count, 0);
    if (status != ThreadStatus.LUA_OK) {
      return lua.ToString(-1);
    }
  } catch (System.Exception e) {
    return e.Message;
  }
  return null;
}

}

}
