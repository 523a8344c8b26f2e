using NLua;
using NLuaHelper;
using UnityEngine;
using Xunit;

namespace Academy.Tests
{
    /// <summary>
    /// The story scripting layer as the story scene drives it: a Lua state with the CSharp.*
    /// libraries bound, a chunk calling a bound project object, a Lua thread resumed once a frame.
    /// </summary>
    public class LuaLayerTests
    {
        private const string kStory = @"
function story(tw, dt)
  tw:SetSealStoryRate(true)
  for frame = 1, 3 do
    if tw:IsVisible() then return 0 end
    dt = coroutine.yield(frame)
  end
  return 1
end
function static_call()
  coroutine.yield()
  return CSharp.TextWindow.IsVisible()
end";

        private static LuaState NewStoryState()
        {
            var lua = LuaState.NewState();
            lua.Require<NLuaGlue.CSharp.TextWindow>();
            Assert.True(lua.DoString(kStory));
            return lua;
        }

        [Fact]
        public void StoryThreadDrivesBoundObjectAndEndsWithOne()
        {
            var window = Host.Blank("TextWindow", null, typeof(Academy.Story.TextWindow)).GetComponent<Academy.Story.TextWindow>();
            var thread = NewStoryState().NewThread("story");
            object[] returns;
            var status = thread.Resume(out returns, 1, new NLuaHelper.CSharp.TextWindow(window), Time.deltaTime);
            var frames = 1;
            while (status == ThreadStatus.LUA_YIELD)
            {
                Assert.Equal((double)frames, returns[0]);
                status = thread.Resume(out returns, 1, Time.deltaTime);
                ++frames;
            }
            Assert.Equal(ThreadStatus.LUA_OK, status);
            Assert.Equal(4, frames);
            // LuaThreadController accepts the end only when the value prints as the integer 1.
            Assert.Equal(1, thread.lua_state.ToInteger(-1));
            Assert.Equal("1", thread.lua_state.ToString(-1));
            Assert.True(window.seal_story_rate);
            Assert.False(thread.is_running);
        }

        [Fact]
        public void BoundFunctionCalledWithoutSelfFailsTheThread()
        {
            var thread = NewStoryState().NewThread("static_call");
            string reported = null;
            thread.error_callback = message => reported = message;
            Assert.Equal(ThreadStatus.LUA_YIELD, thread.Resume());
            Assert.NotEqual(ThreadStatus.LUA_OK, thread.Resume());
            Assert.Contains("IsVisible() is not static.", thread.error_message);
            Assert.Equal(thread.error_message, reported);
            Assert.False(thread.is_running);
            // A new function runs on the thread after the failure.
            thread.SetFunction("static_call");
            Assert.Equal(ThreadStatus.LUA_YIELD, thread.Resume());
        }
    }
}
