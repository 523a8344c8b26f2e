namespace NLuaHelper.UnityClasses
{
	public static class KeyCode
	{
		/// <summary>
		/// The enum table is popped into UnityClasses.KeyCode, so the stack ends as it started.
		/// </summary>
		public static void RegisterTable(NLua.ILuaState lua)
		{
			Utility.CreateEnumLuaTable(lua, typeof(UnityEngine.KeyCode));
			Utility.RegisterLib(lua, "UnityClasses.KeyCode");
		}
	}
}
