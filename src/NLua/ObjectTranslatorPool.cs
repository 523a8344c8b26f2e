/*
 * Maps each Lua state to its ObjectTranslator in a single shared instance. Find first tries the
 * given state, then the main state that Lua.LuaNetGetMainState returns for it. This lets any state
 * whose main state was registered share that translator.
 */
using System.Collections.Generic;
using KopiLua;

namespace NLua
{
    class ObjectTranslatorPool
    {
        private Dictionary<NLuaState, ObjectTranslator> translators =
            new Dictionary<NLuaState, ObjectTranslator>();
        private static volatile ObjectTranslatorPool instance = new ObjectTranslatorPool();

        /*
         * Constructor
         */
        public ObjectTranslatorPool()
        {

        }

        public static ObjectTranslatorPool Instance
        {
            get
            {
                return instance;
            }
        }

        /*
         * PUBLIC METHODS
         */
        public void Add(NLuaState luaState, ObjectTranslator translator)
        {
            // Dictionary.Add throws ArgumentException if the state is already registered; call
            // Remove first to replace its translator.
            translators.Add(luaState, translator);
        }

        public ObjectTranslator Find(NLuaState luaState)
        {
            if (translators.ContainsKey(luaState))
                return translators[luaState];
            else
            {
                // Fallback lookup: the given state has no entry of its own, so its main state is
                // tried. null is returned only when neither is registered.
                NLuaState main = Lua.LuaNetGetMainState(luaState);
                if (translators.ContainsKey(main))
                    return translators[main];
            }

            return null;
        }

        public void Remove(NLuaState luaState)
        {
            if (!translators.ContainsKey(luaState))
                return;
            translators.Remove(luaState);
        }
    }
}
