/*
 * Owns one Lua state and is the main C# entry point to it. NewState opens the standard libraries,
 * creates the BindTable, LuaTableRef and default-metatable entries that the other helpers look up,
 * and installs the default error callback. Loading code, calling global or member functions and
 * reading values by path all restore the stack top. Failures go to error_callback_ rather than
 * being thrown, and the method returns false. Optional Require methods register bound classes,
 * Unity key codes and replacement debug and print helpers.
 */
using UnityEngine;
using System;
using System.Text;
using NLua;

namespace NLuaHelper {

public class LuaState {

private ILuaState lua_state_ = null;
/// <summary>
/// Receives every load or call error message; when it is null, an error shows only through the
/// false return.
/// </summary>
private Utility.ErrorCallbackDelegate error_callback_ = null;

/// <summary>
/// Private so that instances only come from NewState, which does the table setup the other methods
/// depend on.
/// </summary>
private LuaState() {
}

public void Require<T>() where T: NLuaBinder.BindInterface, new() {
  var binder = new T();
  binder.LoadTo(lua_state_);
}

public bool DoFile(string path, params object[] arguments) {
  return Do(delegate() { return LoadFile(path); }, arguments);
}

public bool DoString(string str, params object[] arguments) {
  return Do(delegate() { return LoadString(str); }, arguments);
}

public bool DoBuffer(byte[] bytes, params object[] arguments) {
  return Do(delegate() { return LoadBuffer(bytes); }, arguments);
}

/// <summary>
/// func leaves the loaded chunk on the stack; if loading fails, Load has already reported the error
/// and restored the stack, so this only returns false.
/// </summary>
private bool Do(Func<bool> func, object[] arguments) {
  var top = lua_state_.GetTop();
  if (func()) {
    LuaFunction.PushArguments(lua_state_, arguments);
    object[] _;
    var error_message = LuaFunction.CallFromStack(lua_state_, out _, 0, arguments.Length);
    // The stack is restored before the callback runs, so it runs with the stack as the caller left
    // it.
    lua_state_.SetTop(top);
    if (error_message != null) {
      if (error_callback_ != null) {
        error_callback_(error_message);
      }
      return false;
    } else {
      return true;
    }
  } else {
    return false;
  }
}

public void RequireDebugFunction() {
  lua_state_.GetGlobal("debug");
  // Replaces the traceback field of the global debug table with the C# Traceback, then adds where,
  // print_warning and print_error as globals.
  lua_state_.PushCSharpFunction(Traceback);
  lua_state_.SetField(-2, "traceback");
  lua_state_.Pop(1);
  lua_state_.PushCSharpFunction(Where);
  lua_state_.SetGlobal("where");
  lua_state_.PushCSharpFunction(PrintWarning);
  lua_state_.SetGlobal("print_warning");
  lua_state_.PushCSharpFunction(PrintError);
  lua_state_.SetGlobal("print_error");
}

private static int Traceback(ILuaState lua) {
  ILuaState lua_target = lua;
  string message = string.Empty;
  int arg1 = 1;
  // Three or more arguments mean the first is a thread, as in debug.traceback([thread,] message [,
  // level]); removing it moves message and level to indexes 1 and 2.
  if (lua.GetTop() >= 3) {
    lua_target = lua.ToThread(1);
    lua.Remove(1);
  }
  if (lua.GetTop() >= 1) {
    message = lua.ToString(1);
    if (lua.GetTop() >= 2) {
      arg1 = lua.ToInteger(2);
    }
  }
  // The stack is cleared so the string L_Traceback pushes is the single return value.
  lua.SetTop(0);
  lua.L_Traceback(lua_target, message, arg1);
  return 1;
}

private static int Where(ILuaState lua) {
  var arg1 = 1;
  // The level defaults to 1 when no argument is given.
  if (lua.GetTop() >= 1) {
    arg1 = lua.ToInteger(1);
  }
  lua.SetTop(0);
  lua.L_Where(arg1);
  return 1;
}

private static int PrintWarning(ILuaState lua) {
  string str;
  var result = ToPrintString(lua, out str);
  if (str != null) {
    Debug.LogWarning(str);
  }
  return result;
}

private static int PrintError(ILuaState lua) {
  string str;
  var result = ToPrintString(lua, out str);
  if (str != null) {
    Debug.LogError(str);
  }
  return result;
}

private static int ToPrintString(ILuaState lua, out string str) {
  var builder = new StringBuilder();
  var n = lua.GetTop();
  // tostring is pushed once above the arguments and copied for each call, so argument indexes 1..n
  // stay valid.
  lua.GetGlobal("tostring");
  for (var i = 1; i <= n; ++i) {
    lua.PushValue(-1);
    lua.PushValue(i);
    lua.Call(1, 1);
    var str2 = lua.ToString(-1);
    // str is assigned before raising the Lua error because it is an out parameter.
    if (str2 == null) {
      str = null;
      return lua.L_Error(
          "'tostring' must return a string to 'print'");
    }
    if (i > 1) {
      // Values are joined by tabs; for example, print_error(1, nil) logs "1", a tab, then "nil".
      builder.Append("\t");
    }
    builder.Append(str2);
    lua.Pop(1);
  }
  str = builder.ToString();
  return 0;
}

public void RequireUnityClasses() {
  NLuaHelper.UnityClasses.KeyCode.RegisterTable(lua_state_);
}

public bool CallFunction(string path, params object[] arguments) {
  object[] _;
  return CallFunction(path, out _, 0, arguments);
}

public bool CallFunction(string path, out object[] returns, int return_count, params object[] arguments) {
  // CallFromGlobal restores the stack itself, so only the error needs handling here.
  var error_message = LuaFunction.CallFromGlobal(lua_state_, path, out returns, return_count, arguments);
  if (error_message != null) {
    if (error_callback_ != null) {
      error_callback_(error_message);
    }
    return false;
  } else {
    return true;
  }
}

public bool CallMemberFunction(string path, string key, params object[] arguments) {
  object[] _;
  return CallMemberFunction(path, key, out _, 0, arguments);
}

public bool CallMemberFunction(string path, string key, out object[] returns, int return_count, params object[] arguments) {
  var top = lua_state_.GetTop();
  LuaTable.GetValueFromGlobal(lua_state_, path);
  string error_message = null;
  if (lua_state_.IsTable(-1)) {
    lua_state_.GetField(-1, key);
    if (lua_state_.IsFunction(-1)) {
      // The table is pushed again as the first argument, which gives path:key(...) method-call
      // semantics; that is why the argument count is 1 + arguments.Length.
      lua_state_.PushValue(-2);
      LuaFunction.PushArguments(lua_state_, arguments);
      error_message = LuaFunction.CallFromStack(
          lua_state_, out returns, return_count, 1 + arguments.Length);
    } else {
      returns = null;
      error_message = "NLuaHelper.LuaState.CallMemberFunction() error: " +
        path + "." + key + " is not function.";
    }
  } else {
    returns = null;
    error_message = "NLuaHelper.LuaState.CallMemberFunction() error: " +
      path + " is not table.";
  }
  // One SetTop covers every branch and removes whatever the lookup left on the stack.
  lua_state_.SetTop(top);
  if (error_message != null) {
    if (error_callback_ != null) {
      error_callback_(error_message);
    }
    return false;
  } else {
    return true;
  }
}

public string GetString(string path) {
  return LuaTable.GetStringFromGlobal(lua_state_, path);
}

public string GetDecodedString(string path) {
  return LuaTable.GetDecodedStringFromGlobal(lua_state_, path);
}

public double GetNumber(string path) {
  return LuaTable.GetNumberFromGlobal(lua_state_, path);
}

public int GetInteger(string path) {
  return LuaTable.GetIntegerFromGlobal(lua_state_, path);
}

public bool GetBoolean(string path) {
  return LuaTable.GetBooleanFromGlobal(lua_state_, path);
}

public bool IsNil(string path) {
  return LuaTable.IsNilFromGlobal(lua_state_, path);
}

public LuaTable GetTable(string path) {
  return LuaTable.GetTableFromGlobal(lua_state_, path);
}

public LuaFunction GetFunction(string path) {
  return LuaFunction.GetFunctionFromGlobal(lua_state_, path);
}

public LuaThread NewThread(string path) {
  var thread = new LuaThread(lua_state_);
  thread.SetFunction(path);
  return thread;
}

public LuaThread StartThread(string path, params object[] arguments) {
  var thread = NewThread(path);
  thread.Resume(arguments);
  return thread;
}

public ThreadStatus ResumeThread(LuaThread thread, params object[] arguments) {
  object[] _;
  return ResumeThread(thread, out _, 0, arguments);
}

public ThreadStatus ResumeThread(LuaThread thread, out object[] returns, int return_count, params object[] arguments) {
  var status = thread.Resume(out returns, return_count, arguments);
  return status;
}

public static LuaState NewState() {
  var state = new LuaState();
  state.lua_state_ = LuaAPI.NewState();
  // The setup order makes BindTable, LuaTableRef and the default metatable exist before any
  // Require or reference call can use them.
  state.lua_state_.L_OpenLibs();
  state.InitializeBindTable();
  state.InitializeRefTable();
  state.InitializeDefaultIndexMetaFunction();
  state.error_callback_ = Utility.DefaultErrorCallback;
  return state;
}

private void InitializeBindTable() {
  lua_state_.NewTable();
  lua_state_.SetField(-1001000, "BindTable");
}

private void InitializeRefTable() {
  lua_state_.NewTable();
  lua_state_.SetField(-1001000,
      "LuaTableRef");
}

private void InitializeDefaultIndexMetaFunction() {
  // One table with an __index function is stored under BindClassDefaultMetaTable at -1001000 and
  // as a global of the same name; PushValue makes the second copy.
  lua_state_.CreateTable(0, 1);
  lua_state_.PushCSharpFunction(BindClassDefaultIndexMetaFunction);
  lua_state_.SetField(-2, "__index");
  lua_state_.PushValue(-1);
  lua_state_.SetField(-1001000,
      "BindClassDefaultMetaTable");
  lua_state_.SetGlobal("BindClassDefaultMetaTable");
}

private static int BindClassDefaultIndexMetaFunction(ILuaState lua) {
  // Reading a missing string key logs the caller's location and the key name, then returns nil
  // instead of raising an error.
  if (lua.IsString(2)) {
    var name = lua.ToString(2);
    lua.L_Where(1);
    var where = lua.ToString(-1);
    Debug.LogError(where + "'" + name + "' is not exists field.");
  }
  lua.SetTop(0);
  lua.PushNil();
  return 1;
}

private bool LoadFile(string path) {
  return Load(delegate() { return lua_state_.L_LoadFile(path); });
}

private bool LoadString(string str) {
  return Load(delegate() { return lua_state_.L_LoadString(str); });
}

private bool LoadBuffer(byte[] bytes) {
  return Load(delegate() {
    // "buffer" is the chunk name that error messages show for code loaded from bytes.
    return lua_state_.L_LoadBytes(bytes, "buffer");
  });
}

private bool Load(Func<ThreadStatus> func) {
  var top = lua_state_.GetTop();
  string error_message = null;
  try {
    var ret = func();
    // On a failed load the error message is on top, and SetTop(top) below discards it; on success
    // the compiled chunk stays on top for Do to call.
    if (ret != ThreadStatus.LUA_OK) {
      error_message = lua_state_.ToString(-1);
    }
  } catch (Exception e) {
    error_message = e.Message;
  }
  if (error_message != null) {
    lua_state_.SetTop(top);
    if (error_callback_ != null) {
      error_callback_(error_message);
    }
    return false;
  } else {
    return true;
  }
}

public ILuaState lua_state {
  get { return lua_state_; }
}

public Utility.ErrorCallbackDelegate error_callback {
  get { return error_callback_; }
  set { error_callback_ = value; }
}

}

}
