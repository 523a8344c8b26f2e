/*
 * Base class for C# handles to Lua values. PullReference moves the value on top of the stack into
 * the LuaTableRef table and keeps the state and reference number. Push puts the value back on a
 * stack, and Dispose frees the slot.
 */
using NLua;
using System;
using System.Collections.Generic;

namespace NLuaHelper {

public abstract class LuaReference : IDisposable {

private ILuaState lua_ = null;
private int reference_ = -2;

protected LuaReference() {
}

public void Dispose() {
  if (lua_ != null) {
    lua_.GetField(-1001000, "LuaTableRef");
    lua_.L_Unref(-1, reference_);
    lua_.Pop(1);
    lua_ = null;
    reference_ = -2;
  }
}

public void Push() {
  Push(lua_);
}

public void Push(ILuaState lua) {
  lua.GetField(-1001000, "LuaTableRef");
  lua.RawGetI(-1, reference_);
  // Removing the ref table leaves only the value.
  lua.Remove(-2);
}

protected void PushReference() {
  lua_.GetField(-1001000, "LuaTableRef");
  lua_.RawGetI(-1, reference_);
}

protected void PullReference(ILuaState lua) {
  Dispose();
  lua.GetField(-1001000, "LuaTableRef");
  // The value is copied above the ref table so L_Ref takes the copy; Pop(2) then removes the table
  // and the original value.
  lua.PushValue(-2);
  lua_ = lua;
  reference_ = lua.L_Ref(-2);
  lua.Pop(2);
}

public ILuaState lua {
  get { return lua_; }
}

}

}
