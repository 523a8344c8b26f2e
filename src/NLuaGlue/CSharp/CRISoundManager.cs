/*
 * Exposes a sound manager's playback calls to Lua as a library table of C functions that take the
 * manager's object table as argument 1. OpenLib builds and links the table: it takes its metatable
 * from BindClassDefaultMetaTable, serves as its own __index and is the one value returned to
 * L_RequireF. Each wrapper gets the C# manager through GetSelf, converts its arguments from index
 * 2 on, clears the stack and forwards them. None of the wrappers pushes a result.
 */
using System;
using NLua;
using UnityEngine;
using NLuaHelper;
	namespace NLuaGlue.CSharp
{
    using Utility = NLuaHelper.Utility;
    public class CRISoundManager : NLuaBinder.BindInterface
    {
        /// <summary>
        /// Module name under which L_RequireF caches the library, also passed to
        /// Utility.RegisterLib.
        /// </summary>
        private const string kLibName = "CSharp.CRISoundManager";

        public CRISoundManager()
        {
        }

        public void LoadTo(ILuaState lua)
        {
            lua.L_RequireF(kLibName, OpenLib, false);
            Utility.RegisterLib(lua, kLibName);
        }

    public static int OpenLib(ILuaState lua)
    {
        // Empties the stack so the library table becomes the single value returned.
        lua.SetTop( 0 );
        NameFuncPair[] funcList = {            
            new NameFuncPair( "PlayBGM", PlayBGM ),
            new NameFuncPair( "PlayME", PlayME ),
            new NameFuncPair( "PlaySE", PlaySE ),
            new NameFuncPair( "StopBGM", StopBGM ),
            new NameFuncPair( "StopME", StopME ),
            new NameFuncPair( "PauseBGM", PauseBGM ),
        };
        lua.L_NewLib(funcList);
        lua.GetField(-1001000, "BindClassDefaultMetaTable");
        lua.SetMetaTable(-2); 		
        lua.PushValue(-1); 			
        // Storing the table in itself as __index lets a table with this metatable find the
        // functions listed above.
        lua.SetField(-2, "__index");
        Utility.SetBindTable(lua, "NLuaHelper.CSharp.CRISoundManager");
		
        return 1;
    }
    
    /// <summary>
    /// Looks up _this in the table at argument 1 and casts it to the manager type, giving null for
    /// a non-table, a missing field or another type; the pop leaves the stack as the caller left
    /// it.
    /// </summary>
    private static NLuaHelper.CSharp.CRISoundManager GetSelf(ILuaState lua)
    {
        if( lua.IsTable( 1 ) == false ) return null;
        lua.GetField(1, "_this");
        var self = lua.ToObject(-1) as NLuaHelper.CSharp.CRISoundManager;
        lua.Pop(1);
        return self;    
    }
    
                static int PlayBGM(ILuaState lua)
        {
            NLuaHelper.CSharp.CRISoundManager self = GetSelf(lua);
            if( self == null )
            {
                // Raised when argument 1 yields no manager, for example when PlayBGM is called
                // with a dot and the file name arrives as argument 1.
                return lua.L_Error( "PlayBGM() is not static." );
            }
            String fileName;
            // Arguments are positional: file name, cue ID, repeat count and fade time at indices 2
            // to 5, so mgr:PlayBGM(name, 3, 0, 1.5) passes cueID 3, repeatcount 0 and fadeTime
            // 1.5.
            fileName = lua.ToString(2);
            Int32 cueID;
            cueID = lua.ToInteger(3);
            Int32 repeatcount;
            repeatcount = lua.ToInteger(4);
            Single fadeTime;
            // The fade time keeps a fractional part here because it is read as a number and
            // narrowed to Single.
            fadeTime = (Single)lua.ToNumber(5);
            lua.SetTop(0);
            self.PlayBGM(fileName,cueID,repeatcount,fadeTime);
            return 0;
        }
    
                static int PlayME(ILuaState lua)
        {
            NLuaHelper.CSharp.CRISoundManager self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "PlayME() is not static." );
            }
            String fileName;
            fileName = lua.ToString(2);
            Int32 cueID;
            cueID = lua.ToInteger(3);
            Int32 repeatcount;
            repeatcount = lua.ToInteger(4);
            Single fadeTime;
            fadeTime = (Single)lua.ToNumber(5);
            lua.SetTop(0);
            self.PlayME(fileName,cueID,repeatcount,fadeTime);
            return 0;
        }
    
                static int PlaySE(ILuaState lua)
        {
            NLuaHelper.CSharp.CRISoundManager self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "PlaySE() is not static." );
            }
            String fileName;
            // PlaySE has no repeat count, so its fade time sits at index 4 rather than 5.
            fileName = lua.ToString(2);
            Int32 cueID;
            cueID = lua.ToInteger(3);
            Single fadeTime;
            fadeTime = (Single)lua.ToNumber(4);
            lua.SetTop(0);
            self.PlaySE(fileName,cueID,fadeTime);
            return 0;
        }
    
                static int StopBGM(ILuaState lua)
        {
            NLuaHelper.CSharp.CRISoundManager self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "StopBGM() is not static." );
            }
            Int32 fadeTime;
            // Unlike the play calls, the stop fade time is read with ToInteger into an Int32.
            fadeTime = lua.ToInteger(2);
            lua.SetTop(0);
            self.StopBGM(fadeTime);
            return 0;
        }
    
                static int StopME(ILuaState lua)
        {
            NLuaHelper.CSharp.CRISoundManager self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "StopME() is not static." );
            }
            Int32 fadeTime;
            fadeTime = lua.ToInteger(2);
            lua.SetTop(0);
            self.StopME(fadeTime);
            return 0;
        }
    
                static int PauseBGM(ILuaState lua)
        {
            NLuaHelper.CSharp.CRISoundManager self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "PauseBGM() is not static." );
            }
            Boolean sw;
            // The switch is the first argument after self and the fade time the second; ToBoolean
            // gives false only for nil, false or an absent value.
            sw = lua.ToBoolean(2);
            Int32 fadeTime;
            fadeTime = lua.ToInteger(3);
            lua.SetTop(0);
            self.PauseBGM(sw,fadeTime);
            return 0;
        }
    
    }
}
