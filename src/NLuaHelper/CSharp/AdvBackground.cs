/*
 * Wraps an Academy.Story.AdvBackground for Lua under the name CSharp.AdvBackground and forwards
 * each call to it; the Is* methods read the wrapped state so a script can poll loading, fading and
 * shaking until they finish.
 */
namespace NLuaHelper.CSharp
{
    using Academy.Story; //find class scope

    [NLuaBinder.Class("CSharp.AdvBackground")]
    public class AdvBackground
    {
        private Academy.Story.AdvBackground instance_;

        public AdvBackground(Academy.Story.AdvBackground instance) { instance_ = instance; }

        public void LoadTexture(int texture_id) { instance_.LoadTexture(texture_id); }

        public bool IsLoading() { return instance_.is_loading; }

        public void SetVisible(bool visible) { instance_.SetVisible(visible); }

        public void FadeIn() { instance_.FadeIn(); }

        public void FadeOut() { instance_.FadeOut(); }

        public bool IsFading() { return instance_.is_fading; }

        public void Shake(int shake_type, float shake_power, float shake_time) { instance_.Shake(shake_type, shake_power, shake_time); }

        public bool IsShaking() { return instance_.is_shaking; }
    }
}
