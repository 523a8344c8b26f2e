namespace NLuaHelper.UnityClasses
{
	public static class KeyCode
	{
		/// <summary>
		/// The enum table is popped into the global, so the stack ends as it started.
		/// </summary>
		public static void RegisterTable(NLua.ILuaState lua)
		{
			Utility.CreateEnumLuaTable(lua, typeof(UnityEngine.KeyCode));
			lua.SetGlobal("UnityClasses.KeyCode");
		}
	}
}
