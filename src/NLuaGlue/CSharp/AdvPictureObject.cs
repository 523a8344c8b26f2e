/*
 * Exposes a picture object's C# methods to Lua as a library table of C functions that take the
 * object table as their first argument. LoadTo requires the library through OpenLib, which builds
 * the table, gives it BindClassDefaultMetaTable as metatable and makes it its own __index. Every
 * wrapper first gets the C# instance through GetSelf from the _this field of argument 1. It then
 * reads the remaining arguments from index 2 up, clears the stack, calls the C# method and pushes
 * at most one result.
 */
using System;
using NLua;
using UnityEngine;
using NLuaHelper;
	namespace NLuaGlue.CSharp
{
    using Utility = NLuaHelper.Utility;
    public class AdvPictureObject : NLuaBinder.BindInterface
    {
        /// <summary>
        /// Module name passed to L_RequireF, which caches the library table under it, and to
        /// Utility.RegisterLib.
        /// </summary>
        private const string kLibName = "CSharp.AdvPictureObject";

        public AdvPictureObject()
        {
        }

        public void LoadTo(ILuaState lua)
        {
            // The false flag tells L_RequireF not to set the library as a global, and OpenLib runs
            // only if the name is not loaded yet.
            lua.L_RequireF(kLibName, OpenLib, false);
            Utility.RegisterLib(lua, kLibName);
        }

    public static int OpenLib(ILuaState lua)
    {
        // Clears whatever values were passed in, so the library table built next is the only value
        // on the stack.
        lua.SetTop( 0 );
        NameFuncPair[] funcList = {            
            new NameFuncPair( "SetPosition", SetPosition ),
            new NameFuncPair( "GetPosition", GetPosition ),
            new NameFuncPair( "SetVisible", SetVisible ),
            new NameFuncPair( "SetColor", SetColor ),
            new NameFuncPair( "SetAlpha", SetAlpha ),
            new NameFuncPair( "SetClipRect", SetClipRect ),
            new NameFuncPair( "ResetClipRect", ResetClipRect ),
            new NameFuncPair( "Fade", Fade ),
            new NameFuncPair( "IsLoading", IsLoading ),
            new NameFuncPair( "IsFading", IsFading ),
        };
        // Creates the table of the functions listed above and leaves it on top of the stack.
        lua.L_NewLib(funcList);
        lua.GetField(-1001000, "BindClassDefaultMetaTable");
        // Pops the fetched default metatable and attaches it to the library table just below it.
        lua.SetMetaTable(-2); 		
        // Duplicates the library table so that SetField can store it in itself as __index, which
        // lets a table with this library as its metatable find these functions by name.
        lua.PushValue(-1); 			
        lua.SetField(-2, "__index");
        Utility.SetBindTable(lua, "NLuaHelper.CSharp.AdvPictureObject");
		
        // One result: the library table still on top, which L_RequireF keeps as the module value.
        return 1;
    }
    
    /// <summary>
    /// Returns the C# object in the _this field of argument 1, or null when argument 1 is not a
    /// table, has no _this or holds another type; Pop(1) removes the fetched field so the arguments
    /// stay at their indices.
    /// </summary>
    private static NLuaHelper.CSharp.AdvPictureObject GetSelf(ILuaState lua)
    {
        if( lua.IsTable( 1 ) == false ) return null;
        lua.GetField(1, "_this");
        var self = lua.ToObject(-1) as NLuaHelper.CSharp.AdvPictureObject;
        lua.Pop(1);
        return self;    
    }
    
                static int SetPosition(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvPictureObject self = GetSelf(lua);
            if( self == null )
            {
                // Raised when argument 1 gives no object, as with a dot-syntax call that passes no
                // object table.
                return lua.L_Error( "SetPosition() is not static." );
            }
            UnityEngine.Vector2 to;
            // The position is read from argument 2 by the Vector2 converter, because argument 1 is
            // the object table.
            to = NLuaHelper.UnityClasses.Convert.Vector2.Get(lua, 2);
            // Every argument must be read before this point, since SetTop(0) discards them.
            lua.SetTop(0);
            self.SetPosition(to);
            return 0;
        }
    
                static int GetPosition(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvPictureObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "GetPosition() is not static." );
            }
            // Clearing first makes the pushed Vector2 the only value, which matches the count of 1
            // returned.
            lua.SetTop(0);
            NLuaHelper.UnityClasses.Convert.Vector2.Push(lua,self.GetPosition());
            return 1;
        }
    
                static int SetVisible(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvPictureObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetVisible() is not static." );
            }
            Boolean visible;
            // Lua truthiness applies: only nil, false or an absent argument give false.
            visible = lua.ToBoolean(2);
            lua.SetTop(0);
            self.SetVisible(visible);
            return 0;
        }
    
                static int SetColor(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvPictureObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetColor() is not static." );
            }
            UnityEngine.Color to;
            to = NLuaHelper.UnityClasses.Convert.Color.Get(lua, 2);
            lua.SetTop(0);
            self.SetColor(to);
            return 0;
        }
    
                static int SetAlpha(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvPictureObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetAlpha() is not static." );
            }
            Single alpha;
            // ToNumber yields a double, which is narrowed to Single here.
            alpha = (Single)lua.ToNumber(2);
            lua.SetTop(0);
            self.SetAlpha(alpha);
            return 0;
        }
    
                static int SetClipRect(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvPictureObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "SetClipRect() is not static." );
            }
            Single x;
            // The rectangle comes as four numbers at indices 2 to 5 in the order x, y, width,
            // height; obj:SetClipRect(0, 0, 320, 240) gives x 0, y 0, width 320, height 240.
            x = (Single)lua.ToNumber(2);
            Single y;
            y = (Single)lua.ToNumber(3);
            Single width;
            width = (Single)lua.ToNumber(4);
            Single height;
            height = (Single)lua.ToNumber(5);
            lua.SetTop(0);
            self.SetClipRect(x,y,width,height);
            return 0;
        }
    
                static int ResetClipRect(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvPictureObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "ResetClipRect() is not static." );
            }
            lua.SetTop(0);
            self.ResetClipRect();
            return 0;
        }
    
                static int Fade(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvPictureObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "Fade() is not static." );
            }
            Single start;
            // Fade takes start, end and second at indices 2, 3 and 4; obj:Fade(1, 0, 0.5) gives
            // start 1, end 0, second 0.5.
            start = (Single)lua.ToNumber(2);
            Single end;
            end = (Single)lua.ToNumber(3);
            Single second;
            second = (Single)lua.ToNumber(4);
            lua.SetTop(0);
            self.Fade(start,end,second);
            return 0;
        }
    
                static int IsLoading(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvPictureObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "IsLoading() is not static." );
            }
            lua.SetTop(0);
			// The boolean is pushed after the stack is cleared, so it is the single value
			// returned.
			lua.PushBoolean((bool)self.IsLoading());
            return 1;
        }
    
                static int IsFading(ILuaState lua)
        {
            NLuaHelper.CSharp.AdvPictureObject self = GetSelf(lua);
            if( self == null )
            {
                return lua.L_Error( "IsFading() is not static." );
            }
            lua.SetTop(0);
			lua.PushBoolean((bool)self.IsFading());
            return 1;
        }
    
    }
}
