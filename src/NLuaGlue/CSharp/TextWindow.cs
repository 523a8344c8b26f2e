/*
 * Exposes a text window's message, tap-wait, display-mode and state queries to Lua as a library
 * table of C functions called on the window's object table. LoadTo requires the library through
 * OpenLib, which builds the table, attaches BindClassDefaultMetaTable and sets the table as its
 * own __index. Setters get the C# window through GetSelf, read their arguments from index 2, clear
 * the stack and forward them with no result. The Is and Get queries clear the stack and push
 * exactly one boolean or integer.
 */
using System;
using NLua;
using UnityEngine;
using NLuaHelper;
	namespace NLuaGlue.CSharp
{
    using Utility = NLuaHelper.Utility;
    public class TextWindow : NLuaBinder.BindInterface
    {
        /// <summary>
        /// Module name under which L_RequireF caches the library, also given to
        /// Utility.RegisterLib.
        /// </summary>
        private const string kLibName = "CSharp.TextWindow";

        public TextWindow()
        {
        }

        public void LoadTo(ILuaState lua)
        {
            // With false as the last argument the library is not set as a global, and OpenLib runs
            // only when the name is not loaded yet.
            lua.L_RequireF(kLibName, OpenLib, false);
            Utility.RegisterLib(lua, kLibName);
        }

    public static int OpenLib(ILuaState lua)
    {
        // Empties the stack so the library table becomes the single value returned.
        lua.SetTop( 0 );
        NameFuncPair[] funcList = {            
            new NameFuncPair( "AddText", AddText ),
            new NameFuncPair( "HideTextWindow", HideTextWindow ),
            new NameFuncPair( "SetupTapWait", SetupTapWait ),
            new NameFuncPair( "SetMapName", SetMapName ),
            new NameFuncPair( "SetAlpha", SetAlpha ),
            new NameFuncPair( "SetVisibleStoryRate", SetVisibleStoryRate ),
            new NameFuncPair( "SetLumpDrawText", SetLumpDrawText ),
            new NameFuncPair( "SetSealViewMode", SetSealViewMode ),
            new NameFuncPair( "SetSealStoryRate", SetSealStoryRate ),
            new NameFuncPair( "IsVisible", IsVisible ),
            new NameFuncPair( "IsTouchTextWindow", IsTouchTextWindow ),
            new NameFuncPair( "IsDrawingText", IsDrawingText ),
            new NameFuncPair( "IsEnableTapWait", IsEnableTapWait ),
            new NameFuncPair( "GetAutoEnterLevel", GetAutoEnterLevel ),
        };
        lua.L_NewLib(funcList);
        // The metatable is fetched by name from the table at the fixed index and then attached to
        // the library table.
        lua.GetField(-1001000, "BindClassDefaultMetaTable");
        lua.SetMetaTable(-2); 		
        // Copying the table lets SetField store it into itself as __index, so a table with this
        // metatable finds the functions listed above.
        lua.PushValue(-1); 			
        lua.SetField(-2, "__index");
        Utility.SetBindTable(lua, "NLuaHelper.CSharp.TextWindow");
		
        return 1;
    }
    
    /// <summary>
    /// Argument 1 must be a table whose _this field holds the C# window; anything else returns
    /// null, and the pop restores the stack.
    /// </summary>
    private static NLuaHelper.CSharp.TextWindow GetSelf(ILuaState lua)
    {
        if( lua.IsTable( 1 ) == false ) return null;
        lua.GetField(1, "_this");
        var self = lua.ToObject(-1) as NLuaHelper.CSharp.TextWindow;
        lua.Pop(1);
        return self;    
    }
    
                static int AddText(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                // An absent window means no object table came first, as in a dot-syntax call.
                return lua.L_Error( "AddText() is not static." );
            }
            String message;
            // The message is argument 2 and the fast-display flag argument 3; window:AddText(msg,
            // true) passes fastDisplay true, and leaving the flag out passes false.
            message = lua.ToString(2);
            Boolean fastDisplay;
            fastDisplay = lua.ToBoolean(3);
            lua.SetTop(0);
            self.AddText(message,fastDisplay);
            return 0;
        }
    
                static int HideTextWindow(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "HideTextWindow() is not static." );
            }
            lua.SetTop(0);
            self.HideTextWindow();
            return 0;
        }
    
                static int SetupTapWait(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetupTapWait() is not static." );
            }
            lua.SetTop(0);
            // Called with nothing but the object table, so only the stack clear comes before it.
            self.SetupTapWait();
            return 0;
        }
    
                static int SetMapName(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetText() is not static." );
            }
            String message;
            // The text is at index 2 and the colour at index 3, and the colour goes through the
            // Color converter.
            message = lua.ToString(2);
            UnityEngine.Color TextColor;
            TextColor = NLuaHelper.UnityClasses.Convert.Color.Get(lua, 3);
            lua.SetTop(0);
            self.SetMapName(message,TextColor);
            return 0;
        }
    
                static int SetAlpha(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetAlpha() is not static." );
            }
            Single alpha;
            // Narrowed to Single from the double that ToNumber returns.
            alpha = (Single)lua.ToNumber(2);
            lua.SetTop(0);
            self.SetAlpha(alpha);
            return 0;
        }
    
                static int SetVisibleStoryRate(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetVisibleStoryRate() is not static." );
            }
            Boolean visible;
            // Lua truthiness decides the flag: nil, false or an absent value give false, and any
            // other value gives true.
            visible = lua.ToBoolean(2);
            lua.SetTop(0);
            self.SetVisibleStoryRate(visible);
            return 0;
        }
    
                static int SetLumpDrawText(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetLumpDrawText() is not static." );
            }
            // The stack is empty when this returns, so the count promises no results.
            lua.SetTop(0);
            self.SetLumpDrawText();
            return 0;
        }
    
                static int SetSealViewMode(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetSealViewMode() is not static." );
            }
            Boolean IsEnable;
            // Read with Lua truthiness, so window:SetSealViewMode(0) passes true, because 0 is not
            // false in Lua.
            IsEnable = lua.ToBoolean(2);
            lua.SetTop(0);
            self.SetSealViewMode(IsEnable);
            // Returns no results on an empty stack, the same as SetLumpDrawText.
            return 0;
        }
    
                static int SetSealStoryRate(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetSealStoryRate() is not static." );
            }
            Boolean IsEnable;
            IsEnable = lua.ToBoolean(2);
            lua.SetTop(0);
            self.SetSealStoryRate(IsEnable);
            // Returns no results on an empty stack, the same as SetLumpDrawText.
            return 0;
        }
    
                static int IsVisible(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "IsVisible() is not static." );
            }
            lua.SetTop(0);
			// The query result is pushed after clearing, so it is the single value returned.
			lua.PushBoolean((bool)self.IsVisible());
            return 1;
        }
    
                static int IsTouchTextWindow(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "IsTouchTextWindow() is not static." );
            }
            lua.SetTop(0);
			lua.PushBoolean((bool)self.IsTouchTextWindow());
            return 1;
        }
    
                static int IsDrawingText(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "IsDrawingText() is not static." );
            }
            lua.SetTop(0);
			lua.PushBoolean((bool)self.IsDrawingText());
            return 1;
        }
    
                static int IsEnableTapWait(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "IsEnableTapWait() is not static." );
            }
            lua.SetTop(0);
			lua.PushBoolean((bool)self.IsEnableTapWait());
            return 1;
        }
    
                static int GetAutoEnterLevel(ILuaState lua)
        {
            NLuaHelper.CSharp.TextWindow self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "GetAutoEnterLevel() is not static." );
            }
            lua.SetTop(0);
			// The level is cast to int and pushed as a Lua integer, the one result.
			lua.PushInteger((int)self.GetAutoEnterLevel());
            return 1;
        }
    
    }
}
