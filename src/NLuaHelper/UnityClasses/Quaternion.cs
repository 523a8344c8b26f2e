/*
 * Binds Unity quaternion math to Lua under UnityClasses.Quaternion. Each method reads its
 * arguments from the Lua stack through the Convert helpers, clears the stack, pushes one result (a
 * number, quaternion or vector) and returns 1 as the result count. Arguments must be read before
 * SetTop(0), because clearing discards them.
 */
using NLuaBinder;
using NLua;
using System;

namespace NLuaHelper.UnityClasses
{
	[Class("UnityClasses.Quaternion")]
	public class Quaternion
	{
		public Quaternion() { }

		public static int Angle(ILuaState lua)
		{
			UnityEngine.Quaternion a = Convert.Quaternion.Get(lua, 1);
			UnityEngine.Quaternion b = Convert.Quaternion.Get(lua, 2);

			lua.SetTop(0);
			lua.PushNumber(UnityEngine.Quaternion.Angle(a, b));
			return 1;
		}

		public static int AngleAxis(ILuaState lua)
		{
			float angle = (float)lua.ToNumber(1);
			UnityEngine.Vector3 axis = Convert.Vector3.Get(lua, 2);

			lua.SetTop(0);
			Convert.Quaternion.Push(lua, UnityEngine.Quaternion.AngleAxis(angle, axis));
			return 1;
		}

		public static int Dot(ILuaState lua)
		{
			UnityEngine.Quaternion a = Convert.Quaternion.Get(lua, 1);
			UnityEngine.Quaternion b = Convert.Quaternion.Get(lua, 2);

			lua.SetTop(0);
			lua.PushNumber(UnityEngine.Quaternion.Dot(a, b));
			return 1;
		}

		public static int Euler(ILuaState lua)
		{
			UnityEngine.Quaternion q;
			// A table first argument is read as one Euler vector. Otherwise up to three numbers
			// are read and any missing ones stay 0, so Euler(90) yields Euler(90, 0, 0).
			if (lua.IsTable(1))
			{
				q = UnityEngine.Quaternion.Euler(Convert.Vector3.Get(lua, 1));
			}
			else
			{
				float x, y, z;
				x = y = z = 0.0f;

				if (lua.GetTop() >= 1)
				{
					x = (float)lua.ToNumber(1);
					if (lua.GetTop() >= 2)
					{
						y = (float)lua.ToNumber(2);
						if (lua.GetTop() >= 3)
						{
							z = (float)lua.ToNumber(3);
						}
					}
				}

				q = UnityEngine.Quaternion.Euler(x, y, z);
			}

			lua.SetTop(0);
			Convert.Quaternion.Push(lua, q);
			return 1;
		}

		public static int LookRotation(ILuaState lua)
		{
			UnityEngine.Quaternion q;

			UnityEngine.Vector3 forward = Convert.Vector3.Get(lua, 1);
			// With at most one argument, Unity's default up vector is used; a second argument is
			// read as the up vector.
			if (lua.GetTop() <= 1)
			{
				q = UnityEngine.Quaternion.LookRotation(forward);
			}
			else
			{
				UnityEngine.Vector3 upwards = Convert.Vector3.Get(lua, 2);
				q = UnityEngine.Quaternion.LookRotation(forward, upwards);
			}

			lua.SetTop(0);
			Convert.Quaternion.Push(lua, q);
			return 1;
		}

		public static int Slerp(ILuaState lua)
		{
			UnityEngine.Quaternion a = Convert.Quaternion.Get(lua, 1);
			UnityEngine.Quaternion b = Convert.Quaternion.Get(lua, 2);
			float t = (float)lua.ToNumber(3);

			lua.SetTop(0);
			Convert.Quaternion.Push(lua, UnityEngine.Quaternion.Slerp(a, b, t));
			return 1;
		}

		public static int MultiQuaternion(ILuaState lua)
		{
			UnityEngine.Quaternion a = Convert.Quaternion.Get(lua, 1);
			UnityEngine.Quaternion b = Convert.Quaternion.Get(lua, 2);

			lua.SetTop(0);
			// Quaternion product composes rotations: the result applies b first, then a.
			Convert.Quaternion.Push(lua, a * b);
			return 1;
		}

		public static int MultiVector3(ILuaState lua)
		{
			UnityEngine.Quaternion quaternion = Convert.Quaternion.Get(lua, 1);
			UnityEngine.Vector3 vector = Convert.Vector3.Get(lua, 2);

			lua.SetTop(0);
			// Rotates the vector by the quaternion.
			Convert.Vector3.Push(lua, quaternion * vector);
			return 1;
		}
	}
}
