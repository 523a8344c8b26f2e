using System;
using System.IO;
using System.Collections;

using UnityEngine;
using NLua;
using NLuaHelper;

/// <summary>
/// Base for Lua-driven objects. The first instance sets up the shared root script through the
/// static state. Each instance then creates its own NLuaHelper.LuaState and loads lua_script_file_
/// through InitLua.
/// </summary>
public class LuaScriptControllerBase : MonoBehaviour
{
    //file change about init and name ConvFileName function
    [SerializeField]
    private string lua_script_file_ = "framework/main.lua";//lua root script

    /// <summary>
    /// Set in StartLuaColutine and cleared in OnDestroy. It stays null until that coroutine runs.
    /// </summary>
    private NLuaHelper.LuaState Lua_ = null;//lua instance

    //static init section lua state
    private enum StaticInitLuaState
    {
        kNone = 0,//Null
        kStartTransport,
        kTranspoted,
        kRootLoaded,
        kOk,
        /// <summary>
        /// An alias of kRootLoaded, so it compares equal to it in CheckCompleteStaticLuaState.
        /// </summary>
        kCompleteSetupState = kRootLoaded, //static lua state finish line
    };
    /// <summary>
    /// Static, so it is shared by every instance and persists across scenes for the lifetime of the
    /// app domain.
    /// </summary>
    private static StaticInitLuaState static_init_lua_ = StaticInitLuaState.kNone;

    /// <summary>
    /// True only once some instance has finished loading the root script and reached kOk.
    /// </summary>
    protected bool is_complete_lua_root { get { return CheckCompleteStaticLuaState(StaticInitLuaState.kOk); } } //bool

    public string ConvFileName( string lua_filename )//when development or release different name
    {
        // Null or empty gives an empty string.
        if (string.IsNullOrEmpty(lua_filename)) { return string.Empty; }

        // A name with an extension has ".lua" swapped for ".bin", as in "a/main.lua" to
        // "a/main.bin". Without an extension, ".bin" is appended, as in "lib/root" to
        // "lib/root.bin". Replacing ".." keeps a trailing dot from doubling.
        if ( Path.GetExtension(lua_filename).Length > 0 )
        {
            return lua_filename.Replace(".lua", ".bin");
        }
        else
        {
            return (lua_filename + ".bin").Replace("..", ".");
        }
    }

    protected NLuaHelper.LuaState lua { get { return Lua_; } }

    //virtual functions
    //#if initialized method after RootLua loaded! 
    protected virtual void InitLua(string lua_path) {/* PURE! */ }
    //#if initialized class return after BindModule's Class binded
    protected virtual void UnityClassesToLoad() {/* pure */ }

    //LuaThreadController

    protected bool DoStringToValue(string lua_text, params object[] arguments)
    {
        // Compiles the chunk and calls it with the given arguments. The chunk's single result
        // stays on the stack top.
        if (Lua_.lua_state.L_LoadString(lua_text) == ThreadStatus.LUA_OK)
        {
            NLuaHelper.LuaFunction.PushArguments(Lua_.lua_state, arguments);
            string error = NLuaHelper.LuaFunction.CallFromStack(Lua_.lua_state, 1, arguments.Length);
            if (error == null)
            {
                return true;
            }
        }

        return false;
    }

    protected ILuaState DoStringToThread(string lua_text, params object[] arguments)
    {
        if ( DoStringToValue(lua_text, arguments) )
        {
            // Expects the chunk to have returned a coroutine. Any other result is read through
            // ToThread as it is.
            ILuaState co = Lua_.lua_state.ToThread(-1);
            return co;
        }

        return null;
    }

    protected bool DoFileToValue(string lua_path, params object[] arguments)
    {
        if (Lua_.lua_state.L_LoadFile(lua_path) == ThreadStatus.LUA_OK)
        {
            NLuaHelper.LuaFunction.PushArguments(Lua_.lua_state, arguments);
            string error = NLuaHelper.LuaFunction.CallFromStack(Lua_.lua_state, 1, arguments.Length);
            bool pcall_success = (error == null);
            return pcall_success;
        }
        return false;
    }

    protected ILuaState DoFileToThread(string lua_path, params object[] arguments)
    {
        if (DoFileToValue(lua_path, arguments))
        {
            ILuaState co = Lua_.lua_state.ToThread(-1);
            return co;
        }

        return null;
    }
    
    //static init functions 
    private bool CheckCompleteStaticLuaState( StaticInitLuaState target_state )
    {
        // The ordering follows the enum values, so later states also satisfy earlier targets.
        return ((int)static_init_lua_ >= (int)target_state);
    }

    private void NextStaticLuaState()
    {
        int next_state = (int)static_init_lua_ + 1;
        static_init_lua_ = (StaticInitLuaState)Mathf.Max((int)StaticInitLuaState.kOk, next_state);
    }

    //main loop function
    //This is a main
    //1. if load not complete ? 
    //2. loading state_
    //3. make lua_state for main script
    //4. init lua for root script
    private IEnumerator StartLuaColutine()
    {
        //not raedy lua root script
        if (!is_complete_lua_root)
        {
            var path_hook = new PathHook((s) =>
            {
                // Lua file lookups are resolved under the LuaRoot folder of the CRI install target
                // path.
                return Path.Combine(Path.Combine(CRI.BindModule.installTargetPath, "LuaRoot"), s);
            });

            LuaFile.SetPathHook(path_hook);

            // Set before any await, so other instances that start later wait in the branch below
            // instead of repeating the setup.
            static_init_lua_ = StaticInitLuaState.kTranspoted;
        }
        else
        {
            // Instances that find setup already under way poll once per frame until the path hook
            // is installed.
            while (!CheckCompleteStaticLuaState(StaticInitLuaState.kTranspoted))
            {
                yield return 0;
            }
        }

        //make main state script & init root
        if (Lua_ == null)
        {
            // Each instance gets its own Lua state. Only the root-script stage is tracked
            // statically.
            Lua_ = NLuaHelper.LuaState.NewState();//lua_State object
            Lua_.lua_state.L_OpenLibs(); //main state

            //classes
            UnityClassesToLoad();

            //root state activity
            bool dofile_result = false;

            //lib and framework start
            dofile_result = Lua_.DoFile(ConvFileName("lib/root"), false);

            // Only the first instance advances the static state. Later instances still load
            // lib/root into their own state.
            if (!is_complete_lua_root)
            {
                if (dofile_result)
                {
                    NextStaticLuaState();
                }
                
                //call kOk process
                if (static_init_lua_ == StaticInitLuaState.kRootLoaded)//end here, next InitLua
                {
                    static_init_lua_ = StaticInitLuaState.kOk;
                }
            }

            // If the root script fails, this instance throws and never runs InitLua.
            if (dofile_result && CheckCompleteStaticLuaState(StaticInitLuaState.kOk) )
            {
                InitLua(ConvFileName(lua_script_file_));
            }
            else
            {
                throw new Exception( string.Format("failed lua static init! : {0}", static_init_lua_) );
            }
        }
    }

    protected virtual void Start()
    {
        StartCoroutine(StartLuaColutine());
    }

    protected virtual void OnDestroy()
    {
        // Drops the reference only. No explicit close of the Lua state is made here.
        Lua_ = null;
    }

    //compile
    /// <summary>
    /// lua_pathをCompileCheckする
    /// </summary>
    /// <param name="lua_path"></param>
    public static bool CheckErrorLuaFile(string lua_path)
    {
        // Each check uses a fresh, throwaway state, so the load does not touch any running script
        // state.
        ILuaState lua = LuaAPI.NewState();
        // Only compiles the file and does not run it. A syntax error throws with the Lua message,
        // and success always returns true.
        var result = lua.L_LoadFileX(lua_path, null);
        if (result != ThreadStatus.LUA_OK)
        {
            throw new Exception(lua.ToString(-1));
        }

        return true;
    }

    /// <summary>
    /// lua_textの内容をCompileCheckする
    /// </summary>
    /// <param name="lua_text"></param>
    public static bool CheckErrorLuaString(string lua_text)
    {
        ILuaState lua = LuaAPI.NewState();
        // Compiles without running. Errors throw rather than returning false.
        var result = lua.L_LoadString(lua_text);
        if (result != ThreadStatus.LUA_OK)
        {
            throw new Exception(lua.ToString(-1));
        }

        return true;
    }
}
