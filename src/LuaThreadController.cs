/*
 * Plays Lua scripts as coroutines driven by Unity coroutines. A chunk from a file or string is run
 * through the base class and must return a Lua thread. ThreadCoroutine resumes that thread once
 * per frame with Time.deltaTime until it stops yielding. A finished thread must return 1, as a
 * number or the string "1"; any other ending throws with the path, code, status and error text.
 * playing_, pause_ and the running_ counter are shared by all threads started here, so one pause
 * holds every thread between resumes.
 */
using System;
using System.Collections;

using UnityEngine;
using NLua;

public class LuaThreadController : LuaScriptControllerBase
{
    /// <summary>
    /// The only return value ThreadCoroutine accepts from a finished thread.
    /// </summary>
    private const int successful_code_ = 1; //each 1
    /// <summary>
    /// Reported when the thread did not finish with LUA_OK or its top value is not a number or
    /// string.
    /// </summary>
    private const int default_error_code_ = -1;//each -1

    /// <summary>
    /// True from the start of a play until the last running thread ends with code 1.
    /// </summary>
    private bool playing_ = false; //bool
    private bool pause_ = false; //bool
    private int running_ = 0; //count of running coroutines

    /// <summary>
    /// lua script player
    /// </summary>
    public bool is_playing { get { return playing_; } } //property

    /// <summary>
    /// Write-only; every play call also clears it, so a pause set before a new play is dropped.
    /// </summary>
    public bool pause { set { pause_ = value; } } //property

    /// <summary>
    /// Called after each thread that finishes with code 1, even while other threads are still
    /// running.
    /// </summary>
    protected virtual void OnEndThread() {/* PURE! */ }

    /// <summary>
    /// lua script player
    /// </summary>
    /// <param name="lua_path"></param>
    /// <param name="lua_text"></param>
    /// <param name="arguments"></param>
    public void DoPlayThreadFromString(string lua_path, string lua_text, params object[] arguments)
    {
        // Ignored while any thread is playing; PlayThreadSameTime is the way to start one
        // alongside.
        if (!playing_)
        {
            pause_ = false;
            playing_ = true;

            ILuaState lua_thread = DoStringToThread(lua_text, arguments);
            
            StartCoroutine(ThreadCoroutine(lua_path, lua_thread));
        }
    }

    /// <summary>
    /// lua Corutine player init
    /// </summary>
    /// <param name="lua_path"></param>
    /// <param name="arguments"></param>
    public void DoPlayThread(string lua_path, params object[] arguments)
    {
        if (!playing_)
        {
            pause_ = false;
            playing_ = true;

            // The converted name is also what the start, end and error logs show.
            lua_path = ConvFileName(lua_path);
            ILuaState lua_thread = DoFileToThread(lua_path, arguments);

            StartCoroutine(ThreadCoroutine(lua_path, lua_thread));
        }
    }

    //解析中のスクリプトと同時に再生したいスクリプト用（選択肢など）
    public void PlayThreadSameTime(string lua_path, params object[] arguments)
    {
        // No playing_ check, so this thread runs alongside the others; it also clears a pause set
        // for them.
        pause_ = false;
        playing_ = true;

        lua_path = ConvFileName(lua_path);
        ILuaState lua_thread = DoFileToThread(lua_path, arguments);

        StartCoroutine(ThreadCoroutine(lua_path, lua_thread));
    }

    /// <summary>
    /// Thread Controllor main
    /// </summary>
    /// <param name="lua_path"></param>
    /// <param name="lua_thread"></param>
    /// <returns></returns>
    private IEnumerator ThreadCoroutine(string lua_path, ILuaState lua_thread)
    {
        Debug.Log(lua_path + " : start!");
        running_++;

        ThreadStatus status = ThreadStatus.LUA_OK;
        string error_message = null;
        do
        {
            // Each pass waits out any pause, resumes once, then yields a frame, so a script that
            // yields every step advances one step per frame.
            while (pause_)
            {
                yield return 0;
            }

            error_message = ResumeThread(lua_thread, ref status);
            yield return 0; 

        } while (status == ThreadStatus.LUA_YIELD);

        int code = default_error_code_;
        bool exception = true;
        if (status == ThreadStatus.LUA_OK)
        {
            // Trace: a return of 1 gives code 1 and matching text "1", so no exception; a return
            // of 2 gives code 2 and throws; a table fails IsString, keeps code -1 and throws.
            if (lua_thread.IsString(-1)) {
                code = lua_thread.ToInteger( -1);
                exception = (
                        code.ToString() != lua_thread.ToString(-1)
                    ||  code != successful_code_
                );
            }
        }


        // Throwing here ends the coroutine before running_ is decremented, so playing_ stays true
        // and OnEndThread is not called.
        if (exception)
        {
            string fmt = "[ThreadCoroutineError] -> lua[{0}], code[{1}] status[{2}]\n{3}";
            string mes = string.Format(fmt, lua_path, code, status, error_message );
            throw new Exception(mes);
        }

        Debug.Log(lua_path + " : end!");

        // With several threads running, playing_ clears only when the last of them ends.
        if (--running_ <= 0) playing_ = false;
        lua_thread = null;

        OnEndThread();
    }

    /// <summary>
    /// 実際に中身を実行：同期的に駐屯して再開までを実行
    /// </summary>
    /// <param name="lua_thread"></param>
    /// <param name="status"></param>
    /// <returns></returns>
    private string ResumeThread(ILuaState lua_thread, ref ThreadStatus status)
    {
        try
        {
            //call thread
            NLuaHelper.LuaFunction.PushArguments(lua_thread, Time.deltaTime); //最初の値ダハズ
            // The frame time is the single resume argument: on the first resume it is the thread
            // function's first argument, and afterwards it is what yield returns. Yield and normal
            // finish return null; an error status returns the message on the thread's top, and a
            // C# exception becomes LUA_ERRRUN with its message.
            status = lua_thread.Resume(null, 1);

            if (status != ThreadStatus.LUA_OK && status != ThreadStatus.LUA_YIELD)
            {
                //5.2 not support arg(for param) throw msg_handler
                return lua_thread.ToString(-1);
            }
        }
        catch (Exception e)
        {
            status = ThreadStatus.LUA_ERRRUN;
            return e.Message;
        }

        return null;
    }
}
