/*
 * Gives Lua a single SetLuaTable call that hands a Lua table to the C# event engine, together with
 * the names of the table's function-valued entries. The engine object comes from the _this field
 * of argument 1 and the table from argument 2.
 */
using System;
using System.Collections.Generic;
using NLua;
using UnityEngine;
using NLuaHelper;
	namespace NLuaGlue.CSharp
{
    using Utility = NLuaHelper.Utility;
    public class SpecialEventLuaEngine : NLuaBinder.BindInterface
    {
        private const string kLibName = "CSharp.SpecialEventLuaEngine";

        public SpecialEventLuaEngine()
        {
        }

        public void LoadTo(ILuaState lua)
        {
            lua.L_RequireF(kLibName, OpenLib, false);
            Utility.RegisterLib(lua, kLibName);
        }

    public static int OpenLib(ILuaState lua)
    {
        lua.SetTop( 0 );
        NameFuncPair[] funcList = {            
            new NameFuncPair( "SetLuaTable", SetLuaTable ),
        };
        lua.L_NewLib(funcList);
        lua.GetField(-1001000, "BindClassDefaultMetaTable");
        lua.SetMetaTable(-2); 		
        lua.PushValue(-1); 			
        lua.SetField(-2, "__index");
        Utility.SetBindTable(lua, "NLuaHelper.CSharp.SpecialEventLuaEngine");
		
        return 1;
    }
    
    private static NLuaHelper.CSharp.SpecialEventLuaEngine GetSelf(ILuaState lua)
    {
        if( lua.IsTable( 1 ) == false ) return null;
        lua.GetField(1, "_this");
        var self = lua.ToObject(-1) as NLuaHelper.CSharp.SpecialEventLuaEngine;
        lua.Pop(1);
        return self;    
    }
    
                static int SetLuaTable(ILuaState lua)
        {
            NLuaHelper.CSharp.SpecialEventLuaEngine self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetLuaTable() is not static." );
            }
            // Non-table input is rejected after the stack is cleared, before any traversal starts.
            if( lua.IsTable(2) == false )
            {
                lua.SetTop(0);
                return lua.L_Error( "SetLuaTable() argument value type is not TABLE!" );
            }
            // Drops extra arguments so the table sits at index 2 and the nil pushed next sits at
            // -1 as the starting key for Next.
            lua.SetTop(2);
            lua.PushNil();
            System.Text.StringBuilder strFuncBuilder = new System.Text.StringBuilder();
            // Each Next pops the key and pushes the next key and value; popping only the value
            // keeps the key for the following step, and when traversal ends the stack is back to
            // self and the table.
            while(lua.Next(-2))
            {
                if( lua.Type(-1) == LuaType.LUA_TFUNCTION )
                {
                    // Keys of function values are joined with trailing commas; for { Start = f,
                    // count = 1, Finish = g } this builds Start,Finish, in whatever order Next
                    // visits them.
                    strFuncBuilder.AppendFormat("{0},",lua.ToString(-2));
                }
                lua.Pop(1);
            }
            if( strFuncBuilder.Length > 0 )
            {
                // Removes the trailing comma; with no function entries the string stays empty and
                // Split returns a single empty string.
                strFuncBuilder.Remove(strFuncBuilder.Length-1,1);
            }
            NLuaHelper.LuaTable luaTable = NLuaHelper.LuaTable.Pull( lua );
            self._SetTable( luaTable, strFuncBuilder.ToString().Split(','));
            strFuncBuilder.Length = 0;
            lua.SetTop(0);
            return 0;
        }
    
    }
}
