/*
 * Exposes an effect object's playback, layout and loading state to Lua through a library table of
 * C functions called on the object table. OpenLib gives the table BindClassDefaultMetaTable as
 * metatable and makes it its own __index. Each wrapper gets the C# object through GetSelf, reads
 * its arguments from index 2, clears the stack, calls the method and returns zero or one results.
 */
using System;
using NLua;
using UnityEngine;
using NLuaHelper;
	namespace NLuaGlue.CSharp
{
    using Utility = NLuaHelper.Utility;
    public class StoryEffectObject : NLuaBinder.BindInterface
    {
        /// <summary>
        /// Module name under which L_RequireF caches the library, also passed to
        /// Utility.RegisterLib.
        /// </summary>
        private const string kLibName = "CSharp.StoryEffectObject";

        public StoryEffectObject()
        {
        }

        public void LoadTo(ILuaState lua)
        {
            lua.L_RequireF(kLibName, OpenLib, false);
            Utility.RegisterLib(lua, kLibName);
        }

    public static int OpenLib(ILuaState lua)
    {
        // Empties the stack so the library table built below is the value returned.
        lua.SetTop( 0 );
        NameFuncPair[] funcList = {            
            new NameFuncPair( "Play", Play ),
            new NameFuncPair( "Pause", Pause ),
            new NameFuncPair( "Hide", Hide ),
            new NameFuncPair( "LoopEnd", LoopEnd ),
            new NameFuncPair( "SetDepth", SetDepth ),
            new NameFuncPair( "SetPosition", SetPosition ),
            new NameFuncPair( "SetScale", SetScale ),
            new NameFuncPair( "IsLoading", IsLoading ),
        };
        lua.L_NewLib(funcList);
        lua.GetField(-1001000, "BindClassDefaultMetaTable");
        lua.SetMetaTable(-2); 		
        lua.PushValue(-1); 			
        lua.SetField(-2, "__index");
        Utility.SetBindTable(lua, "NLuaHelper.CSharp.StoryEffectObject");
		
        return 1;
    }
    
    /// <summary>
    /// Reads _this from the table at argument 1 and casts it; a non-table, a missing field or
    /// another type gives null, and the pop leaves the arguments where they were.
    /// </summary>
    private static NLuaHelper.CSharp.StoryEffectObject GetSelf(ILuaState lua)
    {
        if( lua.IsTable( 1 ) == false ) return null;
        lua.GetField(1, "_this");
        var self = lua.ToObject(-1) as NLuaHelper.CSharp.StoryEffectObject;
        lua.Pop(1);
        return self;    
    }
    
                static int Play(ILuaState lua)
        {
            NLuaHelper.CSharp.StoryEffectObject self = GetSelf(lua);
            if( self == null )
            {
                // Raised when no object came as argument 1, as with a dot-syntax call.
                return lua.L_Error( "Play() is not static." );
            }
            lua.SetTop(0);
            // Play, Hide and LoopEnd take no arguments besides the object table, so the stack is
            // cleared right away.
            self.Play();
            return 0;
        }
    
                static int Pause(ILuaState lua)
        {
            NLuaHelper.CSharp.StoryEffectObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "Pause() is not static." );
            }
            Boolean pause;
            // Only nil, false or an absent argument count as false, so effect:Pause() with no flag
            // passes false.
            pause = lua.ToBoolean(2);
            lua.SetTop(0);
            self.Pause(pause);
            return 0;
        }
    
                static int Hide(ILuaState lua)
        {
            NLuaHelper.CSharp.StoryEffectObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "Hide() is not static." );
            }
            lua.SetTop(0);
            self.Hide();
            return 0;
        }
    
                static int LoopEnd(ILuaState lua)
        {
            NLuaHelper.CSharp.StoryEffectObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "LoopEnd() is not static." );
            }
            lua.SetTop(0);
            self.LoopEnd();
            return 0;
        }
    
                static int SetDepth(ILuaState lua)
        {
            NLuaHelper.CSharp.StoryEffectObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetDepth() is not static." );
            }
            Int32 depth;
            // The depth is read as an integer from argument 2.
            depth = lua.ToInteger(2);
            lua.SetTop(0);
            self.SetDepth(depth);
            return 0;
        }
    
                static int SetPosition(ILuaState lua)
        {
            NLuaHelper.CSharp.StoryEffectObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetPosition() is not static." );
            }
            UnityEngine.Vector2 pos;
            // SetPosition and SetScale both take one Vector2 at argument 2 through the shared
            // converter.
            pos = NLuaHelper.UnityClasses.Convert.Vector2.Get(lua, 2);
            lua.SetTop(0);
            self.SetPosition(pos);
            return 0;
        }
    
                static int SetScale(ILuaState lua)
        {
            NLuaHelper.CSharp.StoryEffectObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetScale() is not static." );
            }
            UnityEngine.Vector2 scale;
            scale = NLuaHelper.UnityClasses.Convert.Vector2.Get(lua, 2);
            lua.SetTop(0);
            self.SetScale(scale);
            return 0;
        }
    
                static int IsLoading(ILuaState lua)
        {
            NLuaHelper.CSharp.StoryEffectObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "IsLoading() is not static." );
            }
            lua.SetTop(0);
			// Pushed after clearing, so it is the one value that the count of 1 refers to.
			lua.PushBoolean((bool)self.IsLoading());
            return 1;
        }
    
    }
}
