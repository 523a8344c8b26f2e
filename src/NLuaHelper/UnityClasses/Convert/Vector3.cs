using UnityEngine;
using NLua;
using NLuaHelper;

namespace NLuaHelper.UnityClasses.Convert {

/// <summary>
/// Converts UnityEngine.Vector3 to and from a Lua value built by the global Vector3.New.
/// </summary>
public static class Vector3 {
//////////////////////////////////////////////////////////////
  /// <summary>
  /// @brief Luaテーブルを作るファンクション
  ///        グローバルのVector3.New()でUnityEngine.Vector3構造体と同じ値を持つ値を作る。
  /// </summary>
  /// <param name="lua">変換先に必要なILuaState型インスタンス</param>
  /// <param name="vector">変換するUnityEngine.Vector3型インスタンス</param>
  /// <returns>void型が返ります。</returns>
  public static void Push(NLua.ILuaState lua, UnityEngine.Vector3 vector) {
    // This needs the global Vector3.New to exist. The Vector3 table is removed so that Call(3, 1)
    // sees only the function and x, y, z.
    lua.GetGlobal("Vector3");
    lua.GetField(-1, "New");
    lua.Remove(-2);
    lua.PushNumber(vector.x);
    lua.PushNumber(vector.y);
    lua.PushNumber(vector.z);
    lua.Call(3, 1);
  }
  //------------------------------------------------
  /// <summary>
  /// @brief Luaの値をUnityEngine.Vector3構造体に変換する
  /// </summary>
  /// <param name="lua">取り出し元のILuaState型インスタンス</param>
  /// <param name="index">スタック上のテーブルの位置</param>
  /// <returns>UnityEngine.Vector3型が返る。</returns>
  public static UnityEngine.Vector3 Get(NLua.ILuaState lua, int index) {
    float x = 0.0f, y = 0.0f, z = 0.0f;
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
    } else {
      UnityEngine.Debug.LogError("NLuaHelper.UnityClasses.Vector3.Get() not table.");
    }
    return new UnityEngine.Vector3(x, y, z);
  }
} //  class Vector3

} //  namespace NLuaHelper.UnityClasses.Convert
