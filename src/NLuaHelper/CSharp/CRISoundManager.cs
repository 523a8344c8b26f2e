/*
 * Wraps an Academy.Common.CRISoundManager for Lua as CSharp.CRISoundManager and forwards each
 * play, stop and pause call with its arguments unchanged.
 */
namespace NLuaHelper.CSharp
{
    using Academy.Common; //find class scope

    [NLuaBinder.Class("CSharp.CRISoundManager")]
    public class CRISoundManager
    {
        private Academy.Common.CRISoundManager instance_;

        /// <summary>
        /// Private, so instances can only be made from inside this class.
        /// </summary>
        private CRISoundManager(Academy.Common.CRISoundManager instance) { instance_ = instance; }

        public void PlayBGM(string cue_name, int fadein_time, int fadeout_time, float volume) { instance_.PlayBGM(cue_name, fadein_time, fadeout_time, volume); }

        public void PlayME(string cue_name, int fadein_time, int fadeout_time, float volume) { instance_.PlayME(cue_name, fadein_time, fadeout_time, volume); }

        public void PlaySE(string cue_name, int count, float volume) { instance_.PlaySE(cue_name, count, volume); }

        public void StopBGM(int fade_time) { instance_.StopBGM(fade_time); }

        public void StopME(int fade_time) { instance_.StopME(fade_time); }

        public void PauseBGM(bool pause, int fade_time) { instance_.PauseBGM(pause, fade_time); }
    }
}
