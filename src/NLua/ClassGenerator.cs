/*
 * Turns a Lua table on the stack into an instance of the stored .NET type by passing that table to
 * the shared CodeGeneration instance.
 */
using System;
using KopiLua;

namespace NLua
{
	internal class ClassGenerator
	{
		ObjectTranslator translator;
		Type klass;

		public ClassGenerator(ObjectTranslator objTranslator, Type typeClass)
		{
			this.translator = objTranslator;
			klass = typeClass;
		}

		public object ExtractGenerated(NLuaState luaState, int stackPos)
		{
			return CodeGeneration.Instance.GetClassInstance(klass, translator.GetTable(luaState, stackPos));
		}
	}
}
