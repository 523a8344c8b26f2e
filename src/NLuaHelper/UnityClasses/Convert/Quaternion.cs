using UnityEngine;
using NLua;
using NLuaHelper;

namespace NLuaHelper.UnityClasses.Convert {

/// <summary>
/// Converts UnityEngine.Quaternion to and from a Lua value created by the script-side
/// Quaternion.New.
/// </summary>
public static class Quaternion {
//////////////////////////////////////////////////////////////
  /// <summary>
  /// @brief Luaテーブルを作るファンクション
  ///        グローバルのQuaternion.New()でUnityEngine.Quaternion構造体と同じ値を持つ値を作る。
  /// </summary>
  /// <param name="lua">変換先に必要なILuaState型インスタンス</param>
  /// <param name="quaternion">変換するUnityEngine.Quaternion型インスタンス</param>
  /// <returns>void型が返ります。</returns>
  public static void Push(NLua.ILuaState lua, UnityEngine.Quaternion quaternion) {
    // A global Quaternion table with a New function must exist on the Lua side, or the Call below
    // raises a Lua error.
    lua.GetGlobal("Quaternion");
    lua.GetField(-1, "New");
    // The Quaternion table is removed so that the stack holds only New and its four arguments when
    // Call runs.
    lua.Remove(-2);
    lua.PushNumber(quaternion.x);
    lua.PushNumber(quaternion.y);
    lua.PushNumber(quaternion.z);
    lua.PushNumber(quaternion.w);
    // Call takes New and its 4 arguments and leaves exactly 1 result on the stack.
    lua.Call(4, 1);
  }
  //------------------------------------------------
  /// <summary>
  /// @brief Luaの値をUnityEngine.Quaternion構造体に変換する
  /// </summary>
  /// <param name="lua">取り出し元のILuaState型インスタンス</param>
  /// <param name="index">スタック上のテーブルの位置</param>
  /// <returns>UnityEngine.Quaternion型が返る。</returns>
  public static UnityEngine.Quaternion Get(NLua.ILuaState lua, int index) {
    float x = 0.0f, y = 0.0f, z = 0.0f, w = 0.0f;
    if (lua.IsTable(index)) {
      // Each value is popped before the next read, so a negative index keeps pointing at the table.
      lua.GetField(index, "x");
      x = (float)lua.ToNumber(-1);
      lua.Pop(1);
      lua.GetField(index, "y");
      y = (float)lua.ToNumber(-1);
      lua.Pop(1);
      lua.GetField(index, "z");
      z = (float)lua.ToNumber(-1);
      lua.Pop(1);
      lua.GetField(index, "w");
      w = (float)lua.ToNumber(-1);
      lua.Pop(1);
    } else {
      UnityEngine.Debug.LogError("NLuaHelper.UnityClasses.Quaternion.Get() not table.");
    }
    return new UnityEngine.Quaternion(x, y, z, w);
  }
} //  class Quaternion

} //  namespace NLuaHelper.UnityClasses.Convert
