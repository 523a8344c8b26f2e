/*
 * Exposes story-background commands to Lua. OpenLib builds a table of eight wrappers, gives it the
 * default bound-class metatable, makes it its own __index and registers it as the bind table for
 * NLuaHelper.CSharp.AdvBackground. Each wrapper finds the C# object through GetSelf and raises a
 * Lua error without it; otherwise it reads further arguments from slot 2 on, empties the stack and
 * forwards the call. IsLoading, IsFading and IsShaking return one boolean, and the rest return
 * nothing.
 */
using System;
using NLua;
using UnityEngine;
using NLuaHelper;
	namespace NLuaGlue.CSharp
{
    using Utility = NLuaHelper.Utility;
    /// <summary>
    /// Exposes the story background to Lua as "CSharp.AdvBackground"; every function needs the
    /// bound table as argument 1.
    /// </summary>
    public class AdvBackground : NLuaBinder.BindInterface
    {
        private const string kLibName = "CSharp.AdvBackground";

        public AdvBackground()
        {
        }

        public void LoadTo(ILuaState lua)
        {
            // Calls OpenLib only if kLibName is not yet in package.loaded and caches the table
            // there; false means no global of that name is created.
            lua.L_RequireF(kLibName, OpenLib, false);
            Utility.RegisterLib(lua, kLibName);
        }

    public static int OpenLib(ILuaState lua)
    {
        // Drops the module name that the require call passes in, so the library table built next
        // is the only value on the stack.
        lua.SetTop( 0 );
        NameFuncPair[] funcList = {
            new NameFuncPair( "LoadTexture", LoadTexture ),
            new NameFuncPair( "IsLoading", IsLoading ),
            new NameFuncPair( "SetVisible", SetVisible ),
            new NameFuncPair( "FadeIn", FadeIn ),
            new NameFuncPair( "FadeOut", FadeOut ),
            new NameFuncPair( "IsFading", IsFading ),
            new NameFuncPair( "Shake", Shake ),
            new NameFuncPair( "IsShaking", IsShaking ),
        };
        lua.L_NewLib(funcList);
        // Fetches BindClassDefaultMetaTable and installs it as the library table's metatable;
        // SetMetaTable pops it again.
        lua.GetField(-1001000, "BindClassDefaultMetaTable");
        lua.SetMetaTable(-2);
        // Stores a copy of the table as its own __index, so any table whose metatable is this
        // library finds LoadTexture and the other wrappers by name.
        lua.PushValue(-1);
        lua.SetField(-2, "__index");
        Utility.SetBindTable(lua, "NLuaHelper.CSharp.AdvBackground");

        // The library table left on top is the single value returned to require.
        return 1;
    }

    /// <summary>
    /// Returns null when argument 1 is not a table or when its _this field does not hold an
    /// AdvBackground; the field is popped, so the stack is left as it came.
    /// </summary>
    private static NLuaHelper.CSharp.AdvBackground GetSelf(ILuaState lua)
    {
        if( lua.IsTable( 1 ) == false ) return null;
        lua.GetField(1, "_this");
        var self = lua.ToObject(-1) as NLuaHelper.CSharp.AdvBackground;
        lua.Pop(1);
        return self;
    }

                static int LoadTexture(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvBackground self = GetSelf(lua);
            if( self == null )
            {
                // GetSelf fails when the function is called with a dot: bg.LoadTexture(5) puts 5
                // in slot 1 instead of the table, hence the message, while bg:LoadTexture(5)
                // passes the table.
                return lua.L_Error( "LoadTexture() is not static." );
            }
            Int32 texture_id;
            // A missing or non-numeric argument reads as 0.
            texture_id = lua.ToInteger(2);
            lua.SetTop(0);
            self.LoadTexture(texture_id);
            return 0;
        }

                static int IsLoading(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvBackground self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "IsLoading() is not static." );
            }
            // Clearing the stack first leaves the pushed boolean as the only value, which is the
            // single result returned.
            lua.SetTop(0);
			lua.PushBoolean((bool)self.IsLoading());
            return 1;
        }

                static int SetVisible(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvBackground self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetVisible() is not static." );
            }
            Boolean visible;
            // Lua truthiness applies: only nil and false read as false, so bg:SetVisible(0) passes
            // true and bg:SetVisible() passes false.
            visible = lua.ToBoolean(2);
            lua.SetTop(0);
            self.SetVisible(visible);
            return 0;
        }

                static int FadeIn(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvBackground self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "FadeIn() is not static." );
            }
            lua.SetTop(0);
            self.FadeIn();
            return 0;
        }

                static int FadeOut(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvBackground self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "FadeOut() is not static." );
            }
            lua.SetTop(0);
            self.FadeOut();
            return 0;
        }

                static int IsFading(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvBackground self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "IsFading() is not static." );
            }
            lua.SetTop(0);
			lua.PushBoolean((bool)self.IsFading());
            return 1;
        }

                static int Shake(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvBackground self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "Shake() is not static." );
            }
            Int32 shake_type;
            shake_type = lua.ToInteger(2);
            Single shake_power;
            // Numbers arrive as doubles and are narrowed to float, so bg:Shake(1, 0.5, 2) forwards
            // 1, 0.5f and 2f, and omitted values read as 0.
            shake_power = (Single)lua.ToNumber(3);
            Single shake_time;
            shake_time = (Single)lua.ToNumber(4);
            lua.SetTop(0);
            self.Shake(shake_type,shake_power,shake_time);
            return 0;
        }

                static int IsShaking(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvBackground self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "IsShaking() is not static." );
            }
            lua.SetTop(0);
			lua.PushBoolean((bool)self.IsShaking());
            return 1;
        }

    }
}
