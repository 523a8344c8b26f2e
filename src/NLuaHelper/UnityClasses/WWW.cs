/*
 * Wraps a Unity WWW request so Lua can poll it and compile the downloaded bytes into a callable
 * chunk. New starts a request, the properties report its progress and errors, ToLuaFunction loads
 * the body as Lua, and Dispose releases the request.
 */
using NLuaBinder;
using NLua;
using NLua.Tools;
using System;

namespace NLuaHelper.UnityClasses
{
	[Class("UnityClasses.WWW")]
	public class WWW
	{
		private UnityEngine.WWW instance_ = null;

		public WWW(UnityEngine.WWW instance)
		{
			instance_ = instance;
		}

		public bool isDone
		{
			get
			{
				return instance_.isDone;
			}
		}

		public string url
		{
			get
			{
				return instance_.url;
			}
		}

		public string error
		{
			get
			{
				return instance_.error;
			}
		}

		public bool isError
		{
			get
			{
				return (!String.IsNullOrEmpty(instance_.error));
			}
		}


		/// <summary>
		/// Arguments are the wrapper, an optional chunk name and an optional environment table. On
		/// success it returns the compiled function; on a load failure or exception it returns nil
		/// and the message.
		/// </summary>
		static public int ToLuaFunction(ILuaState lua)
		{
			WWW www = Utility.GetInstance(lua, 1) as WWW;
			if (www == null)
			{
				return lua.L_Error("ToLuaFunction() is not static.");
			}

			string chunk_name = null;
			if (!lua.IsNil(2))
			{
				chunk_name = lua.ToString(2);
			}

			bool use_env = false;
			if (!lua.IsNil(3))
			{
				use_env = true;
				// SetTop(3) followed by Replace(1) moves the environment into slot 1, and
				// SetTop(1) drops the rest, so after Load the stack is environment then function.
				lua.SetTop(3);
				lua.Replace(1);
				lua.SetTop(1);
			}
			else
			{
				lua.SetTop(0);
			}

			string error_message = null;
			try
			{
				BytesLoadInfo info = new BytesLoadInfo(www.instance_.bytes);
				string name = www.instance_.url;
				int name_index = name.IndexOf("StreamingAssets");
				if (name_index >= 0)
				{
					name = name.Substring(name_index);
				}
			
				if (lua.Load(info, name, chunk_name) == ThreadStatus.LUA_OK)
				{
					if (use_env)
					{
						lua.PushValue(1);
						// The environment copy becomes the function's first upvalue; if there is
						// none, the copy is popped. Remove(1) then leaves only the function.
						if (lua.SetUpvalue(2, 1) == null)
						{
							lua.Pop(1);
						}

						lua.Remove(1);
					}
				}
				else
				{
					error_message = lua.ToString(-1);
				}
			}
			catch (Exception e)
			{
				error_message = e.Message;
			}

			if (error_message != null)
			{
				lua.SetTop(0);
				lua.PushNil();
				lua.PushString(error_message);
				return 2;
			}

			return 1;
		}

		public void Dispose()
		{
			instance_.Dispose();
		}

		static public string streamingAssetsPath
		{
			get
			{
				return UnityEngine.Application.streamingAssetsPath;
			}
		}

		static public WWW New(string path)
		{
			return new WWW(new UnityEngine.WWW(path));
		}
	}
}
