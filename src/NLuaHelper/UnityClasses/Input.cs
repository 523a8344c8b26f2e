/*
 * Exposes Unity input queries to Lua under UnityClasses.Input. Axis, button and mouse methods take
 * plain C# arguments and return plain values. The three key queries take the raw Lua state
 * instead, so one function can accept either a key name string or a numeric KeyCode. Each of them
 * clears the stack, pushes one boolean and returns 1 as its result count.
 */
using NLuaBinder;

namespace NLuaHelper.UnityClasses
{
	[Class("UnityClasses.Input")]
	public class Input
	{
		public Input() { }

		public static float GetAxis(string axis_name)
		{
			return UnityEngine.Input.GetAxis(axis_name);
		}

		public static float GetAxisRaw(string axis_name)
		{
			return UnityEngine.Input.GetAxisRaw(axis_name);
		}

		public static bool GetButton(string button_name)
		{
			return UnityEngine.Input.GetButton(button_name);
		}

		public static bool GetButtonDown(string button_name)
		{
			return UnityEngine.Input.GetButtonDown(button_name);
		}

		public static bool GetButtonUp(string button_name)
		{
			return UnityEngine.Input.GetButtonUp(button_name);
		}

		public static int GetKey(NLua.ILuaState lua)
		{
			bool ret = false;
			// Any non-string first argument is read as an integer and cast to the KeyCode with
			// that numeric value.
			if (lua.Type(1) == NLua.LuaType.LUA_TSTRING)
			{
				ret = UnityEngine.Input.GetKey(lua.ToString(1));
			}
			else
			{
				ret = UnityEngine.Input.GetKey((UnityEngine.KeyCode)lua.ToInteger(1));
			}

			// Clearing the stack leaves the pushed boolean as the only value, which matches the
			// returned count of 1.
			lua.SetTop(0);
			lua.PushBoolean(ret);
			return 1;
		}

		public static int GetKeyDown(NLua.ILuaState lua)
		{
			bool ret = false;
			if (lua.Type(1) == NLua.LuaType.LUA_TSTRING)
			{
				ret = UnityEngine.Input.GetKeyDown(lua.ToString(1));
			}
			else
			{
				ret = UnityEngine.Input.GetKeyDown((UnityEngine.KeyCode)lua.ToInteger(1));
			}

			lua.SetTop(0);
			lua.PushBoolean(ret);
			return 1;
		}

		public static int GetKeyUp(NLua.ILuaState lua)
		{
			bool ret = false;
			if (lua.Type(1) == NLua.LuaType.LUA_TSTRING)
			{
				ret = UnityEngine.Input.GetKeyUp(lua.ToString(1));
			}
			else
			{
				ret = UnityEngine.Input.GetKeyUp((UnityEngine.KeyCode)lua.ToInteger(1));
			}

			lua.SetTop(0);
			lua.PushBoolean(ret);
			return 1;
		}

		public static bool GetMouseButton(int button)
		{
			return UnityEngine.Input.GetMouseButton(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return UnityEngine.Input.GetMouseButtonDown(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return UnityEngine.Input.GetMouseButtonUp(button);
		}
	}
}
