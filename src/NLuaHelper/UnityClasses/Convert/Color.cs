using UnityEngine;
using NLua;
using NLuaHelper;

namespace NLuaHelper.UnityClasses.Convert {

/// <summary>
/// Converts UnityEngine.Color to and from a plain Lua table with r, g, b and a fields.
/// </summary>
public class Color {
  public Color() {
  }

  /// <summary>
  /// @brief Luaテーブルを作るファンクション
  ///        UnityEngine.Color構造体と同じレイアウトを持つLua.Tableを作る。
  /// </summary>
  /// <param name="lua">変換先に必要なILuaState型インスタンス</param>
  /// <param name="color">変換するUnityEngine.Color型インスタンス</param>
  /// <returns>void型が返ります。</returns>
  public static void Push(NLua.ILuaState lua, UnityEngine.Color color) {
    // This builds a plain table directly, unlike the vector converters, so no Lua-side Color
    // constructor is needed. It leaves exactly one table on the stack.
    lua.NewTable();
    lua.PushNumber(color.r);
    lua.SetField(-2, "r");
    lua.PushNumber(color.g);
    lua.SetField(-2, "g");
    lua.PushNumber(color.b);
    lua.SetField(-2, "b");
    lua.PushNumber(color.a);
    lua.SetField(-2, "a");
  }
  //------------------------------------------------
  /// <summary>
  /// @brief Luaの値をUnityEngine.Color構造体に変換する
  /// </summary>
  /// <param name="lua">取り出し元のILuaState型インスタンス</param>
  /// <param name="index">スタック上のテーブルの位置</param>
  /// <returns>UnityEngine.Color型が返る。</returns>
  public static UnityEngine.Color Get(NLua.ILuaState lua, int index) {
    float r = 0.0f, g = 0.0f, b = 0.0f, a = 0.0f;
    if (lua.IsTable(index)) {
      // Each value is popped before the next read, so a negative index keeps pointing at the table.
      lua.GetField(index, "r");
      r = (float)lua.ToNumber(-1);
      lua.Pop(1);
      lua.GetField(index, "g");
      g = (float)lua.ToNumber(-1);
      lua.Pop(1);
      lua.GetField(index, "b");
      b = (float)lua.ToNumber(-1);
      lua.Pop(1);
      lua.GetField(index, "a");
      a = (float)lua.ToNumber(-1);
      lua.Pop(1);
    } else {
      UnityEngine.Debug.LogError("NLuaHelper.UnityClasses.Color.Pull() not table.");
    }
    return new UnityEngine.Color(r, g, b, a);
  }
}

} //  namespace NLuaHelper.UnityClasses.Convert
