/*
 * Plays sound effects and one background music track through Unity AudioSources. Each effect gets
 * its own temporary GameObject tagged "SE", which lets StopSe find and destroy every one of them
 * at once by tag. Music uses a single AudioSource added in Awake. The fade variants of the volume
 * setters, and FadeOut, only store flags, a speed and a target; Update then moves the volume a
 * step each frame. play_index_ records which bgm_list_ entry is playing, or -1 when none. The
 * volume fade and reset paths index bgm_list_ with it, so they need a track started by PlayBGM.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy.Sound
{
    public class SoundManager : MonoBehaviour {

        [SerializeField]
        private List<SoundObject> list_;
        [SerializeField]
        private List<SoundObject> bgm_list_;
        [SerializeField]
        private bool is_fade_;

        private AudioSource bgm_source_;
        /// <summary>
        /// -1 means no track. PlayBGM compares against this value, so asking again for the track
        /// already playing does not restart it.
        /// </summary>
        private int play_index_ = -1;
        /// <summary>
        /// Volume change per second, applied in Update as fade_speed_ * Time.deltaTime; at 1, a
        /// fade from full volume to 0 takes one second.
        /// </summary>
        private float fade_speed_ = 1f;
        private bool is_volume_fade_;
        /// <summary>
        /// Target volume for the set and reset fades handled in Update.
        /// </summary>
        private float set_volume_;
        private bool is_reset_volume_;

       
        public void PlayOnce(SoundNameList.SoundList id) {
            // The enum value cast to int indexes list_ directly, so the enum order has to line up
            // with the list entries in the inspector.
            PlayClipAtPoint(list_[(int)id].clip, Vector3.zero, (float)list_[(int)id].volume);
        }

        public GameObject PlayLoopSe(SoundNameList.SoundList id) {
            // The looping object has no destroy timer, so it keeps playing until the caller
            // destroys it or StopSe runs.
            return PlayClipAtPointLoop(list_[(int)id].clip, Vector3.zero, (float)list_[(int)id].volume);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, [UnityEngine.Internal.DefaultValue("1.0F")] float volume)
        {
	        GameObject obj = new GameObject("One shot audio");
            // Assigning a tag that is not defined in the project's tag settings throws in Unity,
            // so "SE" must exist there.
            obj.tag = "SE";
	        obj.transform.position = position;
	        AudioSource source = obj.AddComponent (typeof(AudioSource)) as AudioSource;
	        source.clip = clip;
	        source.volume = volume;
	        source.Play ();
	        // Lifetime is scaled by timeScale, with a small floor so a timeScale of 0 does not
	        // destroy the object before the clip is heard.
	        Destroy (obj, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }

        public static GameObject PlayClipAtPointLoop(AudioClip clip, Vector3 position, [UnityEngine.Internal.DefaultValue("1.0F")] float volume) {
            GameObject obj = new GameObject("One shot audio");
            obj.tag = "SE";
            obj.transform.position = position;
            AudioSource source = obj.AddComponent(typeof(AudioSource)) as AudioSource;
            source.clip = clip;
            source.volume = volume;
            source.loop = true;
            source.Play();
            return obj;
        }

        public void StopSe()
        {
            GameObject[] obj_array = GameObject.FindGameObjectsWithTag("SE");
            // Destroy is deferred until the end of the frame, so the found array stays valid for
            // the whole loop.
            for (int i = obj_array.Length - 1; i >= 0; --i) {
                Destroy(obj_array[i]);
            }
           
        }


        public void PlayBGM(SoundNameList.BGMIndex index) {
            // Requesting the current index changes nothing, not even a running fade; FadeOut and
            // StopBGM set play_index_ to -1, so the same track can be restarted after them.
            if (play_index_ != (int)index)
            {
                fade_speed_ = 1f;
                is_fade_ = false;
                is_volume_fade_ = false;
                is_reset_volume_ = false;
                // Starting a new track cancels every fade and sets the volume straight to the
                // entry's listed volume.
                bgm_source_.volume = (float)bgm_list_[(int)index].volume;
                bgm_source_.loop = true;
                bgm_source_.clip = bgm_list_[(int)index].clip;
                bgm_source_.Play();
                play_index_ = (int)index;
            }
        }

        /// <summary>
        /// Without fade the volume changes now. With fade, Update moves it toward volume, clamped
        /// between the current track's listed volume and the target.
        /// </summary>
        public void PlayBGMVolumeSet(float volume, bool fade = false, float fade_speed = 1f) {
            if (!fade) {
                bgm_source_.volume = volume;
                is_volume_fade_ = false;
                is_reset_volume_ = false;
            }
            else {
                is_volume_fade_ = true;
                is_reset_volume_ = false;
                fade_speed_ = fade_speed;
                set_volume_ = volume;
            }
        }

        /// <summary>
        /// Restores the listed volume of the current track, either at once or by the reset fade in
        /// Update.
        /// </summary>
        public void ResetPlayBGMVolume(bool fade = false, float fade_speed = 1f) {
            if (!fade) {
                bgm_source_.volume = (float)bgm_list_[play_index_].volume;
                is_volume_fade_ = false;
                is_reset_volume_ = false;
            }
            else {
                is_volume_fade_ = false;
                is_reset_volume_ = true;
                fade_speed_ = fade_speed;
                set_volume_ = (float)bgm_list_[play_index_].volume;
            }
        }

        /// <summary>
        /// The source keeps playing after the volume reaches 0; only the index is cleared.
        /// </summary>
        public void FadeOut(float in_speed = 1f) {
            fade_speed_ = in_speed;
            is_fade_ = true;
            is_volume_fade_ = false;
            is_reset_volume_ = false;
            play_index_ = -1;
        }

        public void StopBGM() {
            bgm_source_.Stop();
            play_index_ = -1;
            is_fade_ = false;
            is_volume_fade_ = false;
            is_reset_volume_ = false;
            fade_speed_ = 1f;
        }

        private void Awake() {
            bgm_source_ = gameObject.AddComponent<AudioSource>();
        }

        private void Update() {
            // For example, volume 0.8, speed 1 and deltaTime 0.016 give 0.784 next frame, so it
            // reaches 0 after about 0.8 s; the flag is not cleared here, so it stays at 0.
            if (is_fade_) {
                float volume = bgm_source_.volume;
                volume -= fade_speed_ * Time.deltaTime;
                bgm_source_.volume = Mathf.Clamp01(volume);
            }

            if (is_volume_fade_) {
                // A target above the listed volume fades up, and one at or below fades down. The
                // clamp range lies between the two, so the volume stops exactly at the target; for
                // example, listed 0.5 and target 0.8 rise until 0.8.
                if (set_volume_ > (float)bgm_list_[play_index_].volume) {
                    float volume = bgm_source_.volume;
                    volume += fade_speed_ * Time.deltaTime;
                    bgm_source_.volume = Mathf.Clamp(volume, (float)bgm_list_[play_index_].volume, set_volume_);
                }
                else {
                    float volume = bgm_source_.volume;
                    volume -= fade_speed_ * Time.deltaTime;
                    bgm_source_.volume = Mathf.Clamp(volume, set_volume_, (float)bgm_list_[play_index_].volume);
                }

            }

            if (is_reset_volume_) {
                // Rising is clamped to 0..listed volume and falling to listed volume..1, so either
                // direction settles on the listed volume, which is set_volume_ here.
                if (set_volume_ > bgm_source_.volume) {
                    float volume = bgm_source_.volume;
                    volume += fade_speed_ * Time.deltaTime;
                    bgm_source_.volume = Mathf.Clamp(volume, 0, (float)bgm_list_[play_index_].volume);
                }
                else {
                    float volume = bgm_source_.volume;
                    volume -= fade_speed_ * Time.deltaTime;
                    bgm_source_.volume = Mathf.Clamp(volume, (float)bgm_list_[play_index_].volume, 1);
                }
            }
        }
	}
}
