using System;

namespace NLuaHelper {

/// <summary>
/// Wraps a table kept by reference so the C# side can read fields and call functions on it. Every
/// instance method restores the stack height it found, so callers see no net change on the stack.
/// </summary>
public class LuaTable : LuaReference {
  /// <summary>
  /// コンストラクタ
  /// </summary>
  public LuaTable() {
  }
  /// <summary>
  /// @brief テーブル取得
  /// @param[in] アクセスパス
  /// @return アクセス成功時は参照先のテーブル
  ///         失敗時はnil
  /// </summary>
  public LuaTable GetTable(string path) {
    LuaTable ret = null;
    int top = lua.GetTop();
    {
      // The reference is pushed first so that the path lookup below walks down from this table
      // rather than from the globals.
      PushReference();
      GetValueFromTable(this.lua, path);
      if (lua.IsTable(-1)) {
        ret = new LuaTable();
        // This takes the table off the top of the stack. When the value is not a table, SetTop
        // below discards it and null is returned.
        ret.PullReference(this.lua);
      }
    }
    // This restores the stack whether or not a table was found. Without it, the pushed reference
    // and the looked-up value would leak onto the caller's stack.
    lua.SetTop(top);
    return ret;
  }
  /// <summary>
  /// @brief テーブル取得
  /// @param[in] インデックス
  /// @return アクセス成功時は参照先のテーブル
  ///         失敗時はnil
  /// </summary>
  public LuaTable GetTable(int index) {
    LuaTable ret = null;
    int top = lua.GetTop();
    {
      PushReference();
      lua.PushInteger(index);
      // GetTable pops the integer key and pushes t[index]. The table now sits at -2.
      lua.GetTable(-2);
      // The table is dropped so that the value is alone on top, where PullReference expects it.
      lua.Remove(-2);
      if (lua.IsTable(-1)) {
        ret = new LuaTable();
        ret.PullReference(this.lua);
      }
    }
    lua.SetTop(top);
    return ret;
  }
  /// <summary>
  /// @param[in] フィールド名
  /// @return アクセス失敗はnull文字列が返ります。
  /// </summary>
  public string GetString(string key) {
    // The height is saved before the reference and the field are pushed, so SetTop can drop both
    // of them in one call.
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      // A field that is missing or not convertible yields a null string. A number field comes back
      // in its text form.
      string ret = lua.ToString(-1);
      lua.SetTop(top);
      return ret;
    }
  }

  /// <summary>
  /// @param[in] インデックス
  /// @return アクセス失敗はnull文字列が返ります。
  /// </summary>
  public string GetString(int key) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      string ret = lua.ToString(-1);
      lua.SetTop(top);
      return ret;
    }
  }

  /// <summary>
  /// @param[in] フィールド名
  /// </summary>
  public string GetDecodedString(string key) {
    // DecodeString receives null when the field is missing.
    return Utility.DecodeString(GetString(key));
  }

  /// <summary>
  /// @param[in] インデックス
  /// </summary>
  public string GetDecodedString(int key) {
    return Utility.DecodeString(GetString(key));
  }
  
  /// <summary>
  /// @param[in] フィールド名
  /// @return アクセス失敗は0.0が返ります。
  /// </summary>
  public double GetNumber(string key) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      // A missing or non-numeric field reads as 0.0, which cannot be told apart from a stored
      // zero. Use IsNil to tell them apart.
      double ret = lua.ToNumber(-1);
      lua.SetTop(top);
      return ret;
    }
  }

  /// <summary>
  /// @param[in] インデックス
  /// @return アクセス失敗は0.0が返ります。
  /// </summary>
  public double GetNumber(int key) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      double ret = lua.ToNumber(-1);
      lua.SetTop(top);
      return ret;
    }
  }

  /// <summary>
  /// @param[in] フィールド名
  /// @return アクセス失敗は0が返ります。
  /// </summary>
  public int GetInteger(string key) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      // A missing field yields 0, so a stored 0 and an absent field look the same.
      int ret = lua.ToInteger(-1);
      lua.SetTop(top);
      return ret;
    }
  }

  /// <summary>
  /// @param[in] インデックス
  /// @return アクセス失敗は0が返ります。
  /// </summary>
  public int GetInteger(int key) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      int ret = lua.ToInteger(-1);
      lua.SetTop(top);
      return ret;
    }
  }

  /// <summary>
  /// @param[in] フィールド名
  /// @return アクセス失敗はfalseが返ります。
  /// </summary>
  public bool GetBoolean(string key) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      // Only nil and false give false. Any other value, including 0 and an empty string, gives
      // true.
      bool ret = lua.ToBoolean(-1);
      lua.SetTop(top);
      return ret;
    }
  }

  /// <summary>
  /// @param[in] インデックス
  /// @return アクセス失敗はfalseが返ります。
  /// </summary>
  public bool GetBoolean(int key) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      bool ret = lua.ToBoolean(-1);
      lua.SetTop(top);
      return ret;
    }
  }

  /// <summary>
  /// @param[in] フィールド名
  /// @return アクセス失敗はtrueが返ります。
  /// </summary>
  public bool IsNil(string key) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      // A missing field and a field explicitly set to nil both give true.
      bool ret = lua.IsNil(-1);
      lua.SetTop(top);
      return ret;
    }
  }

  /// <summary>
  /// @param[in] インデックス
  /// @return アクセス失敗はtrueが返ります。
  /// </summary>
  public bool IsNil(int key) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      bool ret = lua.IsNil(-1);
      lua.SetTop(top);
      return ret;
    }

  }

  /// <summary>
  /// @param[in] フィールド名
  /// @return ファンクションにアクセスは取得失敗はnullが返ります。
  /// </summary>
  public LuaFunction GetFunction(string key) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      // LuaFunction.Pull takes the value from the top of the stack. SetTop then removes the table
      // reference that is still below it.
      LuaFunction ret = LuaFunction.Pull(lua);
      lua.SetTop(top);
      return ret;
    }
  }

  /// <summary>
  /// @param[in] インデックス
  /// @return ファンクションにアクセスは取得失敗はnullが返ります。
  /// </summary>
  public LuaFunction GetFunction(int key) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      LuaFunction ret = LuaFunction.Pull(lua);
      lua.SetTop(top);
      return ret;
    }
  }

   /// <summary>
   /// @brief ファンクション実行
   /// @param key 関数名
   /// @param returns ファンクションの戻り値配列
   /// @return 実行成功時はnull、失敗時はエラー文字列
   /// </summary>
  public string CallFunction(string key, out object[] returns, int return_count, params object[] arguments) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      // Stack layout before the call: table, function, arg1..argN. CallFromStack consumes the
      // function and its arguments.
      LuaFunction.PushArguments(lua, arguments);
      string error_message = LuaFunction.CallFromStack(lua, out returns, return_count, arguments.Length);
      // This drops the table reference and any results still on the stack. The results have
      // already been copied into returns.
      lua.SetTop(top);
      return error_message;
    }
  }

   /// <summary>
   /// @brief ファンクション実行
   /// @param key 関数名
   /// @param returns ファンクションの戻り値配列
   /// @return 実行成功時はnull、失敗時はエラー文字列
   /// </summary>
  public string CallFunction(int key, out object[] returns, int return_count, params object[] arguments) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      LuaFunction.PushArguments(lua, arguments);
      string error_message = LuaFunction.CallFromStack(lua, out returns, return_count, arguments.Length);
      lua.SetTop(top);
      return error_message;
    }
  }

  /// <summary>
  /// @brief メンバファンクション実行
  /// @param key 関数名
  /// @param returns ファンクションの戻り値配列
  /// @return 実行成功時はnull、失敗時はエラー文字列
  /// </summary>
  public string CallMemberFunction(string key, out object[] returns, int return_count, params object[] arguments) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      // A copy of the table (at -2, under the function) is pushed as the first argument. This is
      // Lua's t:f(...) convention, so self is passed implicitly.
      lua.PushValue(-2);
      LuaFunction.PushArguments(lua, arguments);
      // The argument count includes the implicit self. For example, two C# arguments give 3 Lua
      // arguments.
      string error_message = LuaFunction.CallFromStack(lua, out returns, return_count, 1 + arguments.Length);
      lua.SetTop(top);
      return error_message;
    }
  }

  /// <summary>
  /// @brief メンバファンクション実行
  /// @param key 関数名
  /// @param returns ファンクションの戻り値配列
  /// @return 実行成功時はnull、失敗時はエラー文字列
  /// </summary>
  public string CallMemberFunction(int key, out object[] returns, int return_count, params object[] arguments) {
    int top = lua.GetTop();
    {
      GetReferenceLuaTableField(key);
      lua.PushValue(-2);
      LuaFunction.PushArguments(lua, arguments);
      string error_message = LuaFunction.CallFromStack(lua, out returns, return_count, 1 + arguments.Length);
      lua.SetTop(top);
      return error_message;
    }
  }
  /// <summary>
  /// @brief テーブル要素数を返す
  /// @return テーブル要素数
  /// </summary>
  public int GetLength() {
    int top = lua.GetTop();
    {
      PushReference();
      // Len pushes the # length of the table, which can run the __len metamethod. For sequences
      // with holes the result is any valid border, not a count of the entries.
      lua.Len(-1);
      int ret = lua.ToInteger(-1);
      lua.SetTop(top);
      return ret;
    }
  }
/////////////////////////////////////////////////////////////
//  static
/////////////////////////////////////////////////////////////

  /// <summary>
  /// @brief テーブルをグローバルから取得
  /// @param[in] アクセスパス
  /// @return アクセス成功時はテーブルインスタンス
  ///         失敗時はnull
  /// </summary>
  public static LuaTable GetTableFromGlobal(NLua.ILuaState lua, string path) {
    LuaTable ret = null;
    int top = lua.GetTop();
    {
      // The path lookup below ends by removing the slot under the looked-up value. This push
      // supplies that slot, so that the starting global is consumed instead of something belonging
      // to the caller.
      lua.GetField(-1001000, "LuaTableRef");
      GetValueFromGlobal(lua, path);
      if (lua.IsTable(-1)) {
        ret = new LuaTable();
        ret.PullReference(lua);
      }
    }
    lua.SetTop(top);
    return ret;
  }
  /// <summary>
  /// @brief スタック上のテーブルを引き出す
  /// </summary>
  public static LuaTable Pull(NLua.ILuaState lua) {
    LuaTable ret = null;
    if (lua.IsTable(-1)) {
      ret = new LuaTable();
      ret.PullReference(lua);
    } else {
      UnityEngine.Debug.LogError("NLuaHelper.LuaTable.Pull() error: Lua stack top is not table.");
      // Any value that is not a table is popped as well, so the stack shrinks by one on both
      // branches.
      lua.Pop(1);
    }
    return ret;
  }
  /// <summary>
  /// @brief 指定テーブルの指定フィールドを取得する
  /// @param[in] path アクセスパス
  /// @return フィールドが取得できなかったらnullが返ります。
  /// </summary>
  public static string GetStringFromGlobal(NLua.ILuaState lua, string path) {
    GetValueFromGlobal(lua, path);
    string ret = lua.ToString(-1);
    lua.Pop(1);
    return ret;
  }

  /// <summary>
  /// @brief 文字列のデコード付きでstringフィールドを取得する
  /// </summary>
  /// @param[in] path アクセスパス
  public static string GetDecodedStringFromGlobal(NLua.ILuaState lua, string path) {
    return Utility.DecodeString(GetStringFromGlobal(lua, path));
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// @brief numberフィールドを取得
  /// @param[in] path アクセスパス。テーブルのフィールドは"."で繋げて書く。
  /// @return 失敗時は0.0が返ります。
  /// </summary>
  public static double GetNumberFromGlobal(NLua.ILuaState lua, string path) {
    GetValueFromGlobal(lua, path);
    double ret = lua.ToNumber(-1);
    lua.Pop(1);
    return ret;
  }

  /// <summary>
  /// @brief integerフィールド取得
  /// @param[in] path アクセスパス。テーブルのフィールドは"."で繋げて書く。
  /// @return 成功時は対象フィールド、失敗時は0が返ります。
  /// </summary>

  public static int GetIntegerFromGlobal(NLua.ILuaState lua, string path) {
    GetValueFromGlobal(lua, path);
    int ret = lua.ToInteger(-1);
    lua.Pop(1);
    return ret;
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// @brief booleanフィールドを取得
  /// @param[in] path アクセスパス。テーブルのフィールドは"."で繋げて書く。
  /// @return 成功時は対象フィールド、失敗時はfalseが返ります。
  /// </summary>

  public static bool GetBooleanFromGlobal(NLua.ILuaState lua, string path) {
    GetValueFromGlobal(lua, path);
    bool ret = lua.ToBoolean(-1);
    lua.Pop(1);
    return ret;
  }
/////////////////////////////////////////////////////////////
  /// <summary>
  /// @brief nilチェック
  /// @param[in] path アクセスパス。テーブルのフィールドは"."で繋げて書く。
  /// @return nilの時はtrue, nilではなければfalseが返ります。
  /// </summary>
  public static bool IsNilFromGlobal(NLua.ILuaState lua, string path) {
    GetValueFromGlobal(lua, path);
    bool ret = lua.IsNil(-1);
    lua.Pop(1);
    return ret;
  }

/////////////////////////////////////////////////////////////
  /// <summary>
  /// @brief Global領域から値を取得する
  /// @param[in] path アクセスパス
  /// </summary>
  public static void GetValueFromGlobal(NLua.ILuaState lua, string path) {
    string[] parsed_path = path.Split('.');
    lua.GetGlobal(parsed_path[0]);
    // A path with no dots is returned as the global itself, even when that global is nil.
    if (parsed_path.Length > 1) {
      if (lua.IsTable(-1)) {
        GetValue(lua, parsed_path, 1);
      } else {
        lua.Pop(1);
        lua.PushNil();
      }
    }
  }

  /// <summary>
  /// @brief スタック上のテーブルから値を取得する
  /// @param[in] path アクセスパス
  /// </summary>
  public static void GetValueFromTable(NLua.ILuaState lua, string path) {
    if (lua.IsTable(-1)) {
      string[] parsed_path = path.Split('.');
      GetValue(lua, parsed_path, 0);
    } else {
      lua.Pop(1);
      lua.PushNil();
    }
  }

  /// <summary>
  /// @brief スタックトップのテーブルから値を取得する
  /// @param[in] parsed_path 分割済みのアクセスパス
  /// @param[in] index 現在の取得するキーのインデックス
  /// </summary>
  private static void GetValue(NLua.ILuaState lua, string[] parsed_path, int index) {
    lua.GetField(-1, parsed_path[index]);
    // The parent table is removed so that the next level sees the child on top and the stack does
    // not grow with the path's depth.
    lua.Remove(-2);
    ++index;
    if (index < parsed_path.Length) {
      if (lua.IsTable(-1)) {
        GetValue(lua, parsed_path, index);
      } else {
        lua.Pop(1);
        lua.PushNil();
      }
    }
  }

  /// <summary>
  /// @brief 参照を使ってフィールドを検索してスタックにPushする
  /// @param[in] key キー
  /// </summary>
  private void GetReferenceLuaTableField(string key) {
    PushReference();
    lua.GetField(-1, key);
  }

  /// <summary>
  /// @brief 参照を使ってフィールドを検索してスタックにPushする
  /// @param[in] key キー
  /// </summary>
  private void GetReferenceLuaTableField(int key) {
    PushReference();
    // Integer keys go through GetTable because GetField only accepts string keys. Index 1 and the
    // string "1" are different Lua keys.
    lua.PushInteger(key);
    lua.GetTable(-2);
  }

}

}
