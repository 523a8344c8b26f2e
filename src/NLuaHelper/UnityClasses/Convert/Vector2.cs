using UnityEngine;
using NLua;
using NLuaHelper;

namespace NLuaHelper.UnityClasses.Convert {

/// <summary>
/// Converts UnityEngine.Vector2 to and from a Lua value built by the global Vector2.New.
/// </summary>
public static class Vector2 {
//////////////////////////////////////////////////////////////
  /// <summary>
  /// @brief Luaテーブルを作るファンクション
  ///        グローバルのVector2.New()でUnityEngine.Vector2構造体と同じ値を持つ値を作る。
  /// </summary>
  /// <param name="lua">変換先に必要なILuaState型インスタンス</param>
  /// <param name="vector">変換するUnityEngine.Vector2型インスタンス</param>
  /// <returns>void型が返ります。</returns>
  public static void Push(NLua.ILuaState lua, UnityEngine.Vector2 vector) {
    // This depends on a global Vector2 table with a New field. The table is removed before the
    // call so that only New and its arguments are consumed.
    lua.GetGlobal("Vector2");
    lua.GetField(-1, "New");
    lua.Remove(-2);
    lua.PushNumber(vector.x);
    lua.PushNumber(vector.y);
    // Call takes 2 arguments and leaves 1 result, the new Lua-side vector.
    lua.Call(2, 1);
  }
  //------------------------------------------------
  /// <summary>
  /// @brief Luaの値をUnityEngine.Vector2構造体に変換する
  /// </summary>
  /// <param name="lua">取り出し元のILuaState型インスタンス</param>
  /// <param name="index">スタック上のテーブルの位置</param>
  /// <returns>UnityEngine.Vector2型が返る。</returns>
  public static UnityEngine.Vector2 Get(NLua.ILuaState lua, int index) {
    float x = 0.0f, y = 0.0f;
    if (lua.IsTable(index)) {
      // Each GetField grows the stack, so a negative index would point somewhere else on the
      // second read. Pop each value before the next read.
      lua.GetField(index, "x");
      x = (float)lua.ToNumber(-1);
      lua.Pop(1);
      lua.GetField(index, "y");
      y = (float)lua.ToNumber(-1);
      lua.Pop(1);
    } else {
      UnityEngine.Debug.LogError("NLuaHelper.UnityClasses.Vector2.Get() not table.");
    }
    return new UnityEngine.Vector2(x, y);
  }
} //  class Vector2

} //  namespace NLuaHelper.UnityClasses.Convert
