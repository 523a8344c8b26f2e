namespace NLuaHelper {

/// <summary>
/// A coroutine run on its own Lua thread created from the main state. SetFunction loads a function,
/// and Resume drives it until it finishes or fails.
/// </summary>
public class LuaThread {
  /// <summary>
  /// 独立スタックを持つLuaインスタンス
  /// コルーチンはメインスレッドとスタックを共有する為、メインスレッドが安全に制御する為に独立したスタックが必要になる。
  /// </summary>
  private NLua.ILuaState lua_state_;

  /// <summary>
  /// @brief コルーチンが実行中かを保持するフラグ
  /// </summary>
  private bool is_running_;

  /// <summary>
  /// エラー文字列
  /// </summary>
  private string error_message_;

  /// <summary>
  /// 実行時エラーの通知先
  /// </summary>
  private NLuaHelper.Utility.ErrorCallbackDelegate error_callback_;

  /// <summary>
  /// 参照済みのメインスレッドLuaStateを渡すこと
  /// </summary>
  /// <param name="lua">メインスレッドのILuaState</param>
  public LuaThread(NLua.ILuaState lua) {
    // NewThread leaves the new thread on the stack of the passed-in state. The thread shares
    // globals with that state but has its own stack.
    this.lua_state_ = lua.NewThread();
    this.is_running_ = false;
    this.error_message_ = null;
    // Errors are reported through the default callback unless the callback is replaced. Setting it
    // to null suppresses notification, but error_message is still kept.
    this.error_callback_ = NLuaHelper.Utility.DefaultErrorCallback;
  }

  public NLua.ILuaState lua_state     { get { return lua_state_; } }
  public bool           is_running    { get { return is_running_; } }
  public string         error_message { get { return error_message_; } }
  public NLuaHelper.Utility.ErrorCallbackDelegate error_callback {
    get { return error_callback_; }
    set { this.error_callback_ = value; }
  }

  /// <summary>
  /// Luaの関数を指定する
  /// </summary>
  /// <param name="path">Luaで定義されたファンクションへのパス</param>
  public void SetFunction(string path) {
    // A coroutine that is still suspended is left untouched. A new function can only be set once
    // the previous one has finished or failed.
    if (is_running_) {
      return;
    } else {
      // The flag is set before anything runs. If Resume is never called, later SetFunction calls
      // are ignored.
      this.is_running_ = true;
      // The results of the previous function are dropped, then the function, or nil when the path
      // does not resolve, is pushed onto this thread's stack to be resumed by the first Resume call.
      this.lua_state_.SetTop(0);
      NLuaHelper.LuaTable.GetValueFromGlobal(lua_state_, path);
    }
  }

  /// <summary>
  /// Luaコルーチンを実行する
  /// </summary>
  /// <param name="arguments">次に実行するコルーチンへの引数</param>
  public NLua.ThreadStatus Resume(params System.Object[] arguments) {
    object[] returns;
    return Resume(out returns, 0, arguments);
  }

  /// <summary>
  /// Luaコルーチンを実行する
  /// </summary>
  /// <param name="returns">コルーチンから返ってくる値</param>
  /// <param name="return_count">コルーチンから返ってくる値の数。
  ///                            負の時はスタック上の全ての値</param>
  /// <param name="arguments">次に実行するコルーチンへの引数</param>
  public NLua.ThreadStatus Resume(out object[] returns, int return_count, params System.Object[] arguments) {
    LuaFunction.PushArguments(this.lua_state_, arguments);
    return ResumeFromStack(out returns, return_count, arguments.Length);
  }

  /// <summary>
  /// Luaコルーチンを実行する
  /// </summary>
  /// <param name="returns">コルーチンから返ってくる値</param>
  /// <param name="return_count">コルーチンから返ってくる値の数。
  ///                            負の時はスタック上の全ての値</param>
  /// <param name="argument_count">次に実行するコルーチンへの引数の数</param>
  public NLua.ThreadStatus ResumeFromStack(out object[] returns, int return_count, int argument_count) {
    // On the first call the function and its arguments are on the stack. On later calls only the
    // values passed into the yield are there.
    var status = this.lua_state_.Resume(null, argument_count);
    if (status == NLua.ThreadStatus.LUA_OK || status == NLua.ThreadStatus.LUA_YIELD) {
      if (return_count < 0) {
        // A negative count takes every value on the thread's stack. For example,
        // coroutine.yield(1, 2) gives 2 values.
        return_count = this.lua_state_.GetTop();
      }
      returns = new System.Object[return_count];
      for (int i = 0; i < return_count; ++i) {
        // Lua stack indices are 1-based, so element i is read from index i + 1. Values beyond the
        // stack top are still read for an explicit count larger than what was returned.
        returns[i] = NLuaHelper.Utility.ToObject(lua_state_, i + 1);
      }
      this.error_message_ = null;
    } else {
      returns = new System.Object[0];
      // On failure the error object is on top of the thread's stack. ToString gives null if it is
      // neither a string nor a number.
      this.error_message_ = this.lua_state_.ToString(-1);
      if (this.error_callback_ != null) {
        this.error_callback_(this.error_message_);
      }
      // A Lua thread that failed is dead; a new one (kept on the dead one's stack) takes the next function.
      this.lua_state_ = this.lua_state_.NewThread();
    }
    // The coroutine only counts as running while suspended at a yield. Both LUA_OK and an error
    // end it, which lets SetFunction accept a new function.
    this.is_running_ = status == NLua.ThreadStatus.LUA_YIELD;
    return status;
  }
}

} //  namespace NLuaHelper
