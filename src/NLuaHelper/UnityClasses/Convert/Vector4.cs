using UnityEngine;
using NLua;
using NLuaHelper;

namespace NLuaHelper.UnityClasses.Convert {

/// <summary>
/// Converts UnityEngine.Vector4 to and from a Lua value built by the global Vector4.New.
/// </summary>
public static class Vector4 {
//////////////////////////////////////////////////////////////
  /// <summary>
  /// @brief Luaテーブルを作るファンクション
  ///        グローバルのVector4.New()でUnityEngine.Vector4構造体と同じ値を持つ値を作る。
  /// </summary>
  /// <param name="lua">変換先に必要なILuaState型インスタンス</param>
  /// <param name="vector">変換するUnityEngine.Vector4型インスタンス</param>
  /// <returns>void型が返ります。</returns>
  public static void Push(NLua.ILuaState lua, UnityEngine.Vector4 vector) {
    // This needs the global Vector4.New. The Vector4 table is removed so that Call(4, 1) consumes
    // only the function and x, y, z, w.
    lua.GetGlobal("Vector4");
    lua.GetField(-1, "New");
    lua.Remove(-2);
    lua.PushNumber(vector.x);
    lua.PushNumber(vector.y);
    lua.PushNumber(vector.z);
    lua.PushNumber(vector.w);
    lua.Call(4, 1);
  }
  //------------------------------------------------
  /// <summary>
  /// @brief Luaの値をUnityEngine.Vector4構造体に変換する
  /// </summary>
  /// <param name="lua">取り出し元のILuaState型インスタンス</param>
  /// <param name="index">スタック上のテーブルの位置</param>
  /// <returns>UnityEngine.Vector4型が返る。</returns>
  public static UnityEngine.Vector4 Get(NLua.ILuaState lua, int index) {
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
      UnityEngine.Debug.LogError("NLuaHelper.UnityClasses.Vector4.Get() not table.");
    }
    return new UnityEngine.Vector4(x, y, z, w);
  }
} //  class Vector4

} //  namespace NLuaHelper.UnityClasses.Convert
