/*
 * Binds reflection helpers for Lua: Get, Set and Bind are registered straight from
 * NLuaHelper.CSharp.Reflection, while BindComponent is wrapped here. Unlike the object bindings,
 * nothing reads a _this field, so every function works without an object table.
 */
using System;
using NLua;
using UnityEngine;
using NLuaHelper;
	namespace NLuaGlue.CSharp
{
    using Utility = NLuaHelper.Utility;
    public class Reflection : NLuaBinder.BindInterface
    {
        private const string kLibName = "CSharp.Reflection";

        public Reflection()
        {
        }

        public void LoadTo(ILuaState lua)
        {
            lua.L_RequireF(kLibName, OpenLib, false);
            Utility.RegisterLib(lua, kLibName);
        }

    public static int OpenLib(ILuaState lua)
    {
        lua.SetTop( 0 );
        NameFuncPair[] funcList = {            
            new NameFuncPair( "Get", NLuaHelper.CSharp.Reflection.Get ),
            new NameFuncPair( "Set", NLuaHelper.CSharp.Reflection.Set ),
            new NameFuncPair( "Bind", NLuaHelper.CSharp.Reflection.Bind ),
            new NameFuncPair( "BindComponent", BindComponent ),
        };
        lua.L_NewLib(funcList);
        lua.GetField(-1001000, "BindClassDefaultMetaTable");
        lua.SetMetaTable(-2); 		
        lua.PushValue(-1); 			
        lua.SetField(-2, "__index");
        Utility.SetBindTable(lua, "NLuaHelper.CSharp.Reflection");
		
        return 1;
    }
    
    
                /// <summary>
                /// Converts argument 1 with Utility.GetInstance and a GameObject cast, which gives
                /// null for any other instance, and reads the type name from argument 2. It then
                /// pushes the returned Reflection object under the same class name that
                /// SetBindTable received.
                /// </summary>
                static int BindComponent(ILuaState lua)
        {
            NLuaHelper.UnityClasses.GameObject go;
            go = Utility.GetInstance(lua, 1) as NLuaHelper.UnityClasses.GameObject;
            String typeName;
            typeName = lua.ToString(2);
            lua.SetTop(0);
			NLuaHelper.CSharp.Reflection ret = NLuaHelper.CSharp.Reflection.BindComponent(go,typeName);
            Utility.PushInstance(lua,"NLuaHelper.CSharp.Reflection",ret);
            return 1;
        }
    
    }
}
