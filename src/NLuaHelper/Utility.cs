/*
 * Helpers that move values between C# and the Lua stack for the bindings. A bound C# object is a
 * Lua table holding the object as light userdata under "_this". Its metatable is the per-type
 * table found by full type name in the BindTable read from index -1001000; objects of types with
 * no entry are pushed as bare light userdata. PushObject and ToParameter dispatch on the C# type,
 * arrays become 1-based Lua tables, and RegisterLib stores the top stack value at a dotted global
 * path.
 */
using System;
using KopiLua;
using NLua.Tools;
using NLuaBinder;
using ConvertTable = NLuaBinder.ConvertTable;
using System.Reflection;
using System.Text;
using UnityEngine;
using ILuaState = NLua.ILuaState;
using LuaType = NLua.LuaType;

namespace NLuaHelper
{
	public static class Utility
	{
		public delegate void ErrorCallbackDelegate(string message);

		public static void DefaultErrorCallback(string error_message)
		{
			Debug.LogError(error_message);
		}

		/// <summary>
		/// Copies the string's UTF-16 code units byte for byte, two per char in machine byte order,
		/// and decodes those bytes as UTF-8.
		/// </summary>
		public static string DecodeString(string str)
		{
			byte[] byte_array = new byte[str.Length * sizeof(char)];
			Buffer.BlockCopy(str.ToCharArray(), 0, byte_array, 0, byte_array.Length);
			return System.Text.Encoding.UTF8.GetString(byte_array);
		}

		/// <summary>
		/// Leaves one new table on the stack mapping each enum name to its value; the (int)
		/// unboxing throws InvalidCastException for enums whose underlying type is not int.
		/// </summary>
		public static void CreateEnumLuaTable(ILuaState lua, Type enum_type)
		{
			lua.NewTable();
			string[] names = Enum.GetNames(enum_type);
			Array values = Enum.GetValues(enum_type);
			for (int i = 0; i < names.Length; ++i)
			{
				lua.PushInteger((int)values.GetValue(i));
				lua.SetField(-2, names[i]);
			}
		}

		/// <summary>
		/// コアライブラリに追加する。
		/// </summary>
		/// <param name="lua">Lua state.</param>
		/// <param name="lib_name">Lib name.</param>
		public static void RegisterLib(ILuaState lua, string lib_name)
		{
			// Expects the value to register on top of the stack. A one-part name becomes a global.
			// For "a.b.c" the value ends up at a.b.c, with existing tables reused and missing ones
			// created, and on success the value is consumed.
			string[] table_names = lib_name.Split(new char[] { '.' });

			if (table_names.Length <= 1)
			{
				lua.SetGlobal(table_names[0]);
				return;
			}

			lua.GetGlobal(table_names[0]);
			// Stays -1 on success; otherwise it is the position of the first part holding a
			// non-table. For example, it is 1 when a.b is a number in "a.b.c", and the log below
			// then reports "a.b".
			int error_index = -1;
			if (lua.IsNil(-1))
			{
				lua.Pop(1);
				lua.NewTable();
				RegisterLibToNewTable(lua, table_names, 1);
				lua.SetGlobal(table_names[0]);
				lua.Pop(1);
			}
			else if (lua.IsTable(-1))
			{
				error_index = RegisterLibToTable(lua, table_names, 1);
				lua.Pop(2);
			}
			else
			{
				error_index = 0;

			}

			if (error_index >= 0)
			{
				string current_name = table_names[0];
				for (int i = 1; i <= error_index; ++i)
				{
					current_name += "." + table_names[i];
				}
				Debug.LogError(string.Format("RegisterLib(\"{0}\") \"{1}\" is not table.", lib_name, current_name));
			}
		}

		/// <summary>
		/// Fills the fresh table on top of the stack with the rest of the path. At depth index
		/// there are exactly index new tables above the value, so PushValue(-(1 + index)) reaches
		/// it; for "a.b.c" at index 2 the stack is value, a, b, and -3 is the value.
		/// </summary>
		private static void RegisterLibToNewTable(ILuaState lua, string[] table_names, int index)
		{
			if (index + 1 < table_names.Length)
			{
				lua.NewTable();
				RegisterLibToNewTable(lua, table_names, index + 1);
			}
			else
			{
				lua.PushValue(-(1 + index));
			}

			lua.SetField(-2, table_names[index]);
		}

		/// <summary>
		/// Walks existing tables from the one on top of the stack and creates tables only from the
		/// first missing part onward. Returns -1 on success after popping each table it fetched, or
		/// the index of the first part that is neither nil nor a table.
		/// </summary>
		private static int RegisterLibToTable(ILuaState lua, string[] table_names, int index)
		{
			if (index + 1 < table_names.Length)
			{
				lua.GetField(-1, table_names[index]);
				if (lua.IsNil(-1))
				{
					lua.Pop(1);

					lua.NewTable();
					RegisterLibToNewTable(lua, table_names, index + 1);
					lua.SetField(-2, table_names[index]);
				}
				else if (lua.IsTable(-1))
				{
					int ret = RegisterLibToTable(lua, table_names, index + 1);
					if (ret >= 0)
					{
						return ret;
					}

					lua.Pop(1);
				}
				else
				{
					return index;
				}
			}
			else
			{
				lua.PushValue(-(1 + index));
				lua.SetField(-2, table_names[index]);
			}

			return -1;
		}

		/// <summary>
		/// 指定した名前のバインド済みテーブルを取得する。
		/// </summary>
		/// <param name="lua">Lua state.</param>
		/// <param name="name">Name.</param>
		public static void GetBindTable(ILuaState lua, string name)
		{
			// Net effect is one pushed value, BindTable[name], which is nil when the name is
			// unbound; Remove(-2) drops BindTable itself.
			lua.GetField(-1001000, "BindTable");
			lua.GetField(-1, name);
			lua.Remove(-2);
		}

		/// <summary>
		/// Stores the top value as BindTable[name] and leaves it on the stack. If Type.GetType
		/// resolves name, the value also gets the metatable of the nearest base type that has a
		/// bound table.
		/// </summary>
		public static void SetBindTable(ILuaState lua, string name)
		{
			lua.GetField(-1001000, "BindTable");
			lua.PushValue(-2);
			lua.SetField(-2, name);

			Type type = Type.GetType(name);
			if (type != null)
			{
				SetBaseMetatable(lua, type.BaseType);
			}

			lua.Pop(1);
		}

		/// <summary>
		/// Expects BindTable on top and the target table just below it. Climbs the base types,
		/// skipping those without ClassAttribute or without an entry, and stops at the first match.
		/// </summary>
		private static void SetBaseMetatable(ILuaState lua, Type type)
		{
			if (type == null)
			{
				return;
			}

			if (type.GetCustomAttributes(typeof(ClassAttribute), false).Length > 0)
			{
				lua.GetField(-1, type.FullName);
				if (!lua.IsNil(-1))
				{
					lua.SetMetaTable(-3);
					return;
				}

				lua.Pop(1);
			}

			SetBaseMetatable(lua, type.BaseType);
		}

		/// <summary>
		/// スタックに積まれているメタテーブルにインスタンスへの参照を追加する。
		/// </summary>
		/// <param name="lua">Lua state.</param>
		/// <param name="index">Index.</param>
		/// <param name="instance">Instance.</param>
		public static void PushInstanceMetaTableFromStack(ILuaState lua, int index, object instance)
		{
			// Pushes a new table holding the instance under _this, with the table at index as its
			// metatable. A negative index is shifted by one because the new table now sits on top,
			// so -1 becomes -2.
			lua.NewTable();
			lua.PushLightUserData(instance);
			lua.SetField(-2, "_this");
			lua.PushValue((index < 0) ? (index - 1) : index);
			lua.SetMetaTable(-2);
		}

		/// <summary>
		/// インスタンスをスタックに積む。
		/// </summary>
		/// <param name="lua">Lua state.</param>
		/// <param name="type">Type.</param>
		/// <param name="instance">Instance.</param>
		public static void PushInstance(ILuaState lua, Type type, object instance)
		{
			PushInstance(lua, type.FullName, instance);
		}

		/// <summary>
		/// インスタンスをスタックに積む。
		/// </summary>
		/// <param name="lua">Lua state.</param>
		/// <param name="name">Name.</param>
		/// <param name="instance">Instance.</param>
		public static void PushInstance(ILuaState lua, string name, object instance)
		{
			// Pushes exactly one value: nil for a null instance, light userdata when name has no
			// bound table, or else a _this wrapper. Remove(-2) drops the bound table used as the
			// metatable.
			if (instance != null)
			{
				lua.GetField(-1001000, "BindTable");
				lua.GetField(-1, name);
				lua.Remove(-2);

				if (lua.IsNil(-1))
				{
					lua.Pop(1);
					lua.PushLightUserData(instance);
				}
				else
				{
					PushInstanceMetaTableFromStack(lua, -1, instance);
					lua.Remove(-2);
				}
			}
			else
			{
				lua.PushNil();
			}
		}

		/// <summary>
		/// インスタンスをスタックから取り出す。
		/// </summary>
		/// <returns>The instance.</returns>
		/// <param name="lua">Lua state.</param>
		/// <param name="index">Index.</param>
		public static object GetInstance(ILuaState lua, int index)
		{
			object instance = null;
			// Wrapper tables yield their _this value, and any other value is converted directly.
			if (lua.IsTable(index))
			{
				lua.GetField(index, "_this");
				instance = lua.ToObject(-1);
				lua.Pop(1);
			}
			else
			{
				instance = lua.ToObject(index);
			}

			return instance;
		}

		public static void PushObject(ILuaState lua, object obj)
		{
			if (obj != null)
			{
				PushObject(lua, obj, obj.GetType());
			}
			else
			{
				lua.PushNil();
			}
		}

		public static void PushObject(ILuaState lua, object obj, Type type)
		{
			// A declared type of object is replaced by the runtime type, so boxed values reach the
			// specific branches below.
			if (type == typeof(object) && obj != null)
			{
				type = obj.GetType();
			}

			if (type.IsArray)
			{
				PushArray(lua, obj, type);
			}
			else if (type == typeof(int))
			{
				lua.PushInteger((int)obj);
			}
			else if (type == typeof(uint))
			{
				lua.PushUnsigned((uint)obj);
			}
			else if (type == typeof(long))
			{
				// A long is pushed by bit pattern as UInt64, so -1 becomes 0xFFFFFFFFFFFFFFFF;
				// ToParameter casts it back to long.
				lua.PushUInt64((ulong)((long)obj));
			}
			else if (type == typeof(ulong))
			{
				lua.PushUInt64((ulong)obj);
			}
			else if (type == typeof(float))
			{
				lua.PushNumber((float)obj);
			}
			else if (type == typeof(double))
			{
				lua.PushNumber((double)obj);
			}
			else if (type == typeof(bool))
			{
				lua.PushBoolean((bool)obj);
			}
			else if (type == typeof(string))
			{
				lua.PushString((string)obj);
			}
			else if (type.IsEnum)
			{
				lua.PushInteger((int)obj);
			}
			else
			{
				// ConvertTable types use their registered push method, invoked with no target. All
				// other types are wrapped by PushInstance under their full name.
				ConvertTable.Data data = ConvertTable.Find(type);
				if (data != null)
				{
					data.push.Invoke(null, new object[] { lua, obj });
				}
				else
				{
					PushInstance(lua, type.FullName, obj);
				}
			}
		}

		// LuaDoc(Index start at 1) not (Index start at 0)
		public static void PushArray(ILuaState lua, object obj, Type type)
		{
			// Element i lands at key i + 1. Null elements push nil, which leaves that key absent.
			lua.NewTable();

			Array array = obj as Array;
			for (int i = 0; i < array.Length; ++i)
			{
				object val = array.GetValue(i);
				lua.PushInteger(1 + i);
				PushObject(lua, val);
				lua.SetTable(-3);
			}
		}

		/// <summary>
		/// プリミティブ値、インスタンス、配列をスタックから取り出す。
		/// </summary>
		/// <returns>The object.</returns>
		/// <param name="lua">Lua state.</param>
		/// <param name="index">Index.</param>
		public static object ToObject(ILuaState lua, int index)
		{
			// Numbers always come back as double. A table with _this yields the wrapped object,
			// and any other table is read as an array. Other Lua types, such as nil, give null.
			object val = null;
			LuaType type = lua.Type(index);
			if (type == LuaType.LUA_TBOOLEAN)
			{
				val = lua.ToBoolean(index);
			}
			else if (type == LuaType.LUA_TLIGHTUSERDATA)
			{
				val = lua.ToObject(index);
			}
			else if (type == LuaType.LUA_TNUMBER)
			{
				val = lua.ToNumber(index);
			}
			else if (type == LuaType.LUA_TUINT64)
			{
				val = lua.ToUInt64(index);
			}
			else if (type == LuaType.LUA_TSTRING)
			{
				val = lua.ToString(index);
			}
			else if (type == LuaType.LUA_TTABLE)
			{
				lua.GetField(index, "_this");
				if (!lua.IsNil(-1))
				{
					val = lua.ToObject(-1);
					lua.Pop(1);
				}
				else
				{
					lua.Pop(1);
					val = ToArray(lua, index);
				}
			}

			return val;
		}

		public static object ToArray(ILuaState lua, int index)
		{
			// AbsIndex keeps a relative index valid while keys and values are pushed above it.
			int array_count = lua.L_Len(index);
			object[] array = new object[array_count];
			int absolute_index = lua.AbsIndex(index);
			for (int i = 0; i < array_count; ++i)
			{
				lua.PushInteger(1 + i);
				lua.GetTable(absolute_index);
				array[i] = Utility.ToObject(lua, -1);
				lua.Pop(1);
			}

			return array;
		}

		/// <summary>
		/// メソッドの引数を取得する。
		/// </summary>
		/// <returns>The parameter.</returns>
		/// <param name="lua">Lua state.</param>
		/// <param name="index">Index.</param>
		/// <param name="type">Type.</param>
		public static object ToParameter(ILuaState lua, int index, Type type)
		{
			// Checks types in much the same order as PushObject. Enums come back as a boxed int,
			// and unknown types fall back to GetInstance.
			object val = null;

			if (type == typeof(object))
			{
				val = ToObject(lua, index);
			}
			else if (type.IsArray)
			{
				val = ToParameterArray(lua, index, type);
			}
			else if (type == typeof(int))
			{
				val = lua.ToInteger(index);
			}
			else if (type == typeof(uint))
			{
				val = lua.ToUnsigned(index);
			}
			else if (type == typeof(long))
			{
				val = (long)lua.ToUInt64(index);
			}
			else if (type== typeof(ulong))
			{
				val = lua.ToUInt64(index);
			}
			else if (type == typeof(float))
			{
				val = (float)lua.ToNumber(index);
			}
			else if (type == typeof(double))
			{
				val = lua.ToNumber(index);
			}
			else if (type == typeof(bool))
			{
				val = lua.ToBoolean(index);
			}
			else if (type == typeof(string))
			{
				val = lua.ToString(index);
			}
			else if (type.IsEnum)
			{
				val = lua.ToInteger(index);
			}
			else
			{
				ConvertTable.Data data = ConvertTable.Find(type);
				if (data != null)
				{
					val = data.get.Invoke(null, new object[] { lua, index });
				}
				else
				{
					val = GetInstance(lua, index);
				}
			}

			return val;
		}

		public static object ToParameterArray(ILuaState lua, int index, Type type)
		{
			// A non-table argument gives null. Otherwise each element is converted to the element
			// type by ToParameter.
			if (!lua.IsTable(index))
			{
				return null;
			}

			Type element_type = type.GetElementType();
			int array_count = lua.L_Len(index);
			Array array = Array.CreateInstance(element_type, array_count);
			int absolute_index = lua.AbsIndex(index);
			for (int i = 0; i < array_count; ++i)
			{
				lua.PushInteger(1 + i);
				lua.GetTable(absolute_index);
				array.SetValue(Utility.ToParameter(lua, -1, element_type), i);
				lua.Pop(1);
			}

			return array;
		}

		/// <summary>
		/// When the last argument sits at index and is a table, it is taken as the whole array.
		/// Otherwise each argument from index to the top becomes one element: with top 4 and index
		/// 2, arguments 2 to 4 fill three slots, and with top index - 1 the array is empty.
		/// </summary>
		public static object ToParamArray(ILuaState lua, int index, Type type)
		{
			object param = null;
			int arg_count = lua.GetTop();
			if (arg_count == index && lua.IsTable(index))
			{
				param = ToParameterArray(lua, index, type);
			}
			else
			{
				Type element_type = type.GetElementType();
				int array_count = arg_count - index + 1;
				Array array = Array.CreateInstance(element_type, array_count);
				for (int i = 0; i < array_count; ++i)
				{
					array.SetValue(Utility.ToParameter(lua, index + i, element_type), i);
				}

				param = array;
			}

			return param;
		}

		/// <summary>
		/// デバッグ用のログ出力
		/// </summary>
		/// <param name="lua">Lua state.</param>
		public static void OutputStack(ILuaState lua)
		{
			int top = lua.GetTop();
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("Lua stack top={0}", top);
			for (int i = 0; i < top; ++i)
			{
				sb.Append('\n');
				sb.Append(lua.ToObject(1 + i));
			}
			Debug.Log(sb.ToString());
		}

		public static T GetCustomAttribute<T>(ICustomAttributeProvider provider) where T : Attribute
		{
			// Only attributes declared directly on provider are checked; returns null when there
			// are none.
			object[] attribute = provider.GetCustomAttributes(typeof(T), false);
			return (attribute.Length > 0) ? (attribute[0] as T) : default(T);
		}
	}
}
