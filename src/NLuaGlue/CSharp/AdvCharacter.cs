/*
 * Lets Lua scripts drive a C# character object through a library table of static functions. LoadTo
 * requires the library by name with OpenLib as its opener, and OpenLib builds the function table,
 * gives it a default metatable and makes it its own __index. Every bound function expects a Lua
 * table as argument 1 whose "_this" field holds the C# instance, which GetSelf extracts; a missing
 * instance raises a Lua error. Each function reads its arguments, clears the stack, forwards the
 * call and pushes any result, while visible, color and alpha get with only self and set otherwise.
 */
using System;
using UnityEngine;
using Convert = NLuaHelper.UnityClasses.Convert;

namespace NLuaGlue.CSharp
{
    public class AdvCharacter : NLuaBinder.BindInterface
    {
        private const string kLibName = "CSharp.AdvCharacter";

        public AdvCharacter()
        {
        }

        public void LoadTo(NLua.ILuaState lua)
        {
            // OpenLib runs as the opener for this name, and the false flag asks for no global
            // variable of that name.
            lua.L_RequireF(kLibName, OpenLib, false);
            NLuaHelper.Utility.RegisterLib(lua, kLibName);
        }

        public static int OpenLib(NLua.ILuaState lua)
        {
            // Clearing the stack first means the library table built next sits at -1, which the
            // fixed -1 and -2 indexes below depend on.
            lua.SetTop(0);
            NLua.NameFuncPair[] methods =
            {
                new NLua.NameFuncPair("Destroy", Destroy),
                new NLua.NameFuncPair("SetPosition", SetPosition),
                new NLua.NameFuncPair("SetScale", SetScale),
                new NLua.NameFuncPair("IsBusy", IsBusy),
                new NLua.NameFuncPair("SetPoseData", SetPoseData),
                new NLua.NameFuncPair("SetAutoPoseData", SetAutoPoseData),
                new NLua.NameFuncPair("SetPriority", SetPriority),
                new NLua.NameFuncPair("GetPriority", GetPriority),
                new NLua.NameFuncPair("Fade", Fade),
                new NLua.NameFuncPair("Move", Move),
                new NLua.NameFuncPair("Shake", Shake),
                new NLua.NameFuncPair("GetCharacterName", GetCharacterName),
                new NLua.NameFuncPair("IsExistSprite", IsExistSprite),
                new NLua.NameFuncPair("visible", visible),
                new NLua.NameFuncPair("color", color),
                new NLua.NameFuncPair("alpha", alpha),
            };
            lua.L_NewLib(methods);

            // Stack after this is [lib, meta]; SetMetaTable(-2) assigns meta to lib and pops it,
            // then PushValue and SetField(-2) store lib as its own __index and pop the copy,
            // leaving only lib.
            lua.GetField(-1001000, "BindClassDefaultMetaTable");
            lua.SetMetaTable(-2);
            lua.PushValue(-1);
            lua.SetField(-2, "__index");

            NLuaHelper.Utility.SetBindTable(lua, "NLuaHelper.CSharp.AdvCharacter");
            // One result: the library table left on top of the stack.
            return 1;
        }

        /// <summary>
        /// Returns null when argument 1 is not a table or when its "_this" field does not hold this
        /// C# type, because the as-cast yields null.
        /// </summary>
        private static NLuaHelper.CSharp.AdvCharacter GetSelf(NLua.ILuaState lua)
        {
            if (!lua.IsTable(1))
            {
                return null;
            }
            lua.GetField(1, "_this");
            NLuaHelper.CSharp.AdvCharacter ret = lua.ToObject(-1) as NLuaHelper.CSharp.AdvCharacter;
            // Popping the field value restores the caller's stack, so arguments stay at indexes 2
            // and up; for obj:SetScale(2) the stack is [obj, 2].
            lua.Pop(1);
            return ret;
        }

        private static int Destroy(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                // A null instance usually means the function was called with a dot instead of a
                // colon, so argument 1 was not the object table; L_Error raises the Lua error and
                // the return only satisfies the signature.
                return lua.L_Error("Destroy() is not static.");
            }
            lua.SetTop(0);
            instance.Destroy();
            return 0;
        }

        private static int SetPosition(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("SetPosition() is not static.");
            }
            //  Read in arguments
            UnityEngine.Vector2 pos = Convert.Vector2.Get(lua, 2);

            // Arguments must be read before this clear, since indexes 2 and up no longer exist
            // afterwards; returning 0 gives Lua no results.
            lua.SetTop(0);
            instance.SetPosition(pos);
            return 0;
        }

        private static int SetScale(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("SetScale() is not static.");
            }
            //  Read in arguments
            float scale = (float)lua.ToNumber(2);

            // A missing or non-numeric scale argument reads as 0 from ToNumber and is forwarded as
            // is.
            lua.SetTop(0);
            instance.SetScale(scale);
            return 0;
        }

        private static int IsBusy(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("IsBusy() is not static.");
            }
            // The flag is copied before the stack is cleared, then pushed as the single return
            // value.
            bool busy = instance.busy;
            lua.SetTop(0);
            lua.PushBoolean(busy);
            return 1;
        }

        private static int SetPoseData(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("SetPoseData() is not static.");
            }
            //  Read in arguments
            string data = lua.ToString(2);

            lua.SetTop(0);
            instance.SetPoseData(data);
            return 0;
        }

        private static int SetAutoPoseData(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("SetAutoPoseData() is not static.");
            }
            //  Read in arguments
            string data_a = lua.ToString(2);
            string data_b = lua.ToString(3);
            // Arguments 2 and 3 are read as strings and argument 4 as a float, all taken from the
            // stack before it is cleared.
            float lerp = (float)lua.ToNumber(4);

            lua.SetTop(0);
            instance.SetAutoPoseData(data_a, data_b, lerp);
            return 0;
        }

        private static int SetPriority(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("SetPriority() is not static.");
            }
            //  Read in arguments
            int priority = lua.ToInteger(2);

            lua.SetTop(0);
            instance.SetPriority(priority);
            return 0;
        }

        private static int GetPriority(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("GetPriority() is not static.");
            }
            // The priority is pushed as a Lua integer and returned as the single result.
            lua.SetTop(0);
            lua.PushInteger(instance.GetPriority());
            return 1;
        }

        private static int Fade(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("Fade() is not static.");
            }
            //  Read in arguments
            float alpha = (float)lua.ToNumber(2);
            float time = (float)lua.ToNumber(3);
            // Alpha, time and delay are taken in that order from arguments 2, 3 and 4 and
            // forwarded unchanged.
            float delay = (float)lua.ToNumber(4);

            lua.SetTop(0);
            instance.Fade(alpha, time, delay);
            return 0;
        }

        private static int Move(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("Move() is not static.");
            }
            //  Read in arguments
            UnityEngine.Vector2 pos = Convert.Vector2.Get(lua, 2);
            // The target position and the time come from arguments 2 and 3 before the stack is
            // cleared.
            float time = (float)lua.ToNumber(3);

            lua.SetTop(0);
            instance.Move(pos, time);
            return 0;
        }

        private static int Shake(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("Shake() is not static.");
            }
            //  Read in arguments
            int orientation = lua.ToInteger(2);
            float shake_width = (float)lua.ToNumber(3);
            // Orientation is read as an integer while width and period are read as floats.
            float shake_period = (float)lua.ToNumber(4);

            lua.SetTop(0);
            instance.Shake(orientation, shake_width, shake_period);
            return 0;
        }

        private static int GetCharacterName(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("character_name() is not static.");
            }
            // The name is copied out before the clear and pushed as a Lua string.
            string character_name = instance.character_name;
            lua.SetTop(0);
            lua.PushString(character_name);
            return 1;
        }

        private static int IsExistSprite(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("IsExistSprite() is not static.");
            }
            // Read before clearing and returned as a Lua boolean.
            bool exist_sprite = instance.exist_sprite;
            lua.SetTop(0);
            lua.PushBoolean(exist_sprite);
            return 1;
        }

        private static int visible(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("visible() is not static.");
            }
            // With only self on the stack this acts as a getter; any second argument, even an
            // explicit nil, makes it a setter, and nil reads as false through ToBoolean.
            if (lua.GetTop() < 2)
            {
                //  Read in member
                bool visible = instance.visible;
                lua.SetTop(0);
                //  Push result
                lua.PushBoolean(visible);
            }
            else
            {
                //  Read in value
                bool visible = lua.ToBoolean(2);
                //  Set member
                instance.visible = visible;
                // Truncating to index 1 leaves the object table, so the setter returns self;
                // c:visible(false) yields c while c:visible() yields the current flag.
                lua.SetTop(1);
            }
            return 1;
        }

        private static int color(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("color() is not static.");
            }
            // Same getter and setter split as visible, with the value converted through the
            // Convert.Color helpers in both directions.
            if (lua.GetTop() < 2)
            {
                //  Read in member
                UnityEngine.Color color = instance.color;
                lua.SetTop(0);
                //  Push result
                Convert.Color.Push(lua, color);
            }
            else
            {
                //  Read in value
                UnityEngine.Color color = Convert.Color.Get(lua, 2);
                //  Set member
                instance.color = color;
                // Leaves only self so the setter returns the object table.
                lua.SetTop(1);
            }
            return 1;
        }

        private static int alpha(NLua.ILuaState lua)
        {
            NLuaHelper.CSharp.AdvCharacter instance = GetSelf(lua);
            if (instance == null)
            {
                return lua.L_Error("alpha() is not static.");
            }
            // Getter widens the stored alpha to a double for Lua; the setter narrows the Lua
            // number to float, and a non-numeric argument becomes 0.
            if (lua.GetTop() < 2)
            {
                //  Read in member
                double alpha = instance.alpha;
                lua.SetTop(0);
                //  Push result
                lua.PushNumber(alpha);
            }
            else
            {
                //  Read in value
                float alpha = (float)lua.ToNumber(2);
                //  Set member
                instance.alpha = alpha;
                // As with the other setters, the object table is the single returned value.
                lua.SetTop(1);
            }
            return 1;
        }

    }
}  // namespace NLuaGlue.CSharp
