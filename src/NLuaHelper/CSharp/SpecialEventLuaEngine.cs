/*
 * Wraps an Academy.SpecialEvent.SpecialEventLuaEngine and lets C# call named functions on a Lua
 * table. _SetTable supplies the table and the list of allowed names. Until it runs, and after
 * Destroy, every CallLuaFunction overload does nothing. Error text returned by
 * LuaTable.CallFunction is logged, not thrown.
 */
using UnityEngine;
using NLuaBinder;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NLuaHelper.CSharp {

[Class("CSharp.SpecialEventLuaEngine")]
public class SpecialEventLuaEngine {

private Academy.SpecialEvent.SpecialEventLuaEngine main_;
private LuaTable callback_table_;
private ReadOnlyCollection<string> functions_;

public SpecialEventLuaEngine(Academy.SpecialEvent.SpecialEventLuaEngine
    main) {
  main_ = main;
}

public ReadOnlyCollection<string> functions {
  get { return functions_; }
}

public void Destroy() {
  main_ = null;
  if (callback_table_ != null) {
    // Dispose releases the table's Lua reference; nulling functions_ below is what makes later
    // calls return early.
    callback_table_.Dispose();
    callback_table_ = null;
  }
  if (functions_ != null) {
    functions_ = null;
  }
}

public void CallLuaFunction(string func_name) {
  if (functions_ != null && functions_.Contains(func_name)) {
    object[] _;
    var error_message = callback_table_.CallFunction(func_name, out _, 0);
    if (!string.IsNullOrEmpty(error_message)) {
      Debug.LogError(error_message);
    }
  }
}

public void CallLuaFunction(string func_name, params object[] arguments) {
  if (functions_ != null && functions_.Contains(func_name)) {
    object[] _;
    var error_message = callback_table_.CallFunction(func_name, out _, 0,
        arguments);
    if (!string.IsNullOrEmpty(error_message)) {
      Debug.LogError(error_message);
    }
  }
}

public void CallLuaFunction(string func_name, ref object[] returns,
    params object[] arguments) {
  if (functions_ != null && functions_.Contains(func_name)) {
    // The Length of the incoming array sets how many results are requested, so the caller must
    // pass a presized array, which the out result then replaces.
    var error_message = callback_table_.CallFunction(func_name, out returns,
        returns.Length, arguments);
    if (!string.IsNullOrEmpty(error_message)) {
      Debug.LogError(error_message);
    }
  }
}

public void _SetTable(LuaTable table, string[] functions) {
  callback_table_ = table;
  // Copying into a new list means later changes to the caller's array do not change which names
  // can be called.
  functions_ = new List<string>(functions).AsReadOnly();
}

}

}
