/*
 * Wraps one CriAtomExPlayer as a single playback slot and records in isPlaying whether the slot is
 * waiting, playing or finished. SetCue picks the cue and marks the slot PlayWait. Play stops the
 * slot's previous playback, starts the player and launches PlayCheck. PlayCheck marks the slot
 * Playing and polls the player every frame. When the player is no longer preparing or playing,
 * PlayCheck calls Refresh, which disposes the player, builds a new one and sets PlayEnd.
 * AtomAudioPlayer hands out only slots in PlayEnd. Settings applied to the player, such as volume,
 * fades, loop or start time, are lost whenever Refresh replaces it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace CRI
{
    public class AtomAudioMixer : MonoBehaviour
    {
        /// <summary>
        /// SetCue sets PlayWait, PlayCheck sets Playing, and init and finish set PlayEnd.
        /// </summary>
        public enum PlayStatus
        {
            PlayWait,
            Playing,
            PlayEnd,
        }
        /// <summary>
        /// isLoop, islLowPlay, sheetName and cueName are the arguments the parameterless Play uses.
        /// SetCue overwrites the last two on every call.
        /// </summary>
        public bool isLoop;
        public bool islLowPlay;
        public string sheetName;
        public string cueName;
        /// <summary>
        /// Handle from the most recent player_.Start(). It holds the default value until the first
        /// Play. AllPause pauses it.
        /// </summary>
        public CriAtomExPlayback playback { get; private set; }
        public PlayStatus isPlaying { get; private set; }
        /// <summary>
        /// Kept so that CompelStop can stop the polling coroutine before it runs Refresh itself.
        /// </summary>
        IEnumerator play_check_;//再生終了待ち

        CriAtomExPlayer player_;//再生プレイヤー
        List<CriAtomExPlayback> playback_list_ = new List<CriAtomExPlayback>();
        CriAtomEx3dSource surround3d_;
        /// <summary>
        /// 再生キューのセット
        /// </summary>
        /// <param name="sheet_name"></param>
        /// <param name="cue_name"></param>
        public void SetCue(string sheet_name, string cue_name)
        {
            // Leaving PlayEnd here takes the slot out of GetMixer's free pool before playback
            // starts.
            isPlaying = PlayStatus.PlayWait;
            sheetName = sheet_name;
            cueName = cue_name;
            var acb = AtomAudioPlayer.GetAcb(sheet_name);
            if (acb == null)
            {
                Debug.LogWarning("Not Cue Info to " + cue_name);
            }
            player_.SetCue(acb, cue_name);
        }
        /// <summary>
        /// 指定した音を一度だけ再生する
        /// </summary>
        public CriAtomExPlayback Play(string sheet_name,string cue_name,bool low_play,bool loop = false)
        {
            Debug.Log("SheetName:" + sheet_name + " CueName:" + cue_name);
            SetCue(sheet_name, cue_name);
            return Play(low_play, loop);
        }

        /// <summary>
        /// 指定した音を一度だけ再生する
        /// </summary>
        public CriAtomExPlayback Play()
        {
            // Passes back through SetCue, so a cue configured on the component's fields can be
            // played without arguments.
            return Play(sheetName,cueName,islLowPlay,isLoop);
        }

        /// <summary>
        /// 音を再生する
        /// </summary>
        public CriAtomExPlayback Play(bool low_play,bool loop = false)
        {
            // The Native renderer stays set on this player until Refresh replaces the player after
            // playback ends.
            if(low_play)
            {
                player_.SetSoundRendererType(CriAtomEx.SoundRendererType.Native);
            }
            // Stopping the previous handle first keeps this slot to one sound at a time when Play
            // is called again.
            playback.Stop();
            player_.Loop(loop);
            // StartCoroutine runs PlayCheck up to its first yield at once. isPlaying therefore
            // becomes Playing before Start is called, and the status polling begins only on the
            // next frame.
            play_check_ = PlayCheck();
            StartCoroutine(play_check_);
            playback = player_.Start();
            return playback;//返してるだけで、処理は一緒
        }

        /// <summary>
        /// 指定した場所から再生
        /// </summary>
        /// <param name="startTimeMs"></param>
        public void SetStartTime(long startTimeMs)
        {
            player_.SetStartTime(startTimeMs);
        }

        /// <summary>
        /// 再生音のボリューム調整(※静止させたい場合は、ポーズを推奨)
        /// </summary>
        /// <param name="volume"></param>
        public void SetVolume(float volume)
        {
            player_.SetVolume(volume);
        }

        /// <summary>
        /// 再生を最新の状態に更新
        /// </summary>
        public void PlayAudioUpdate()
        {
            player_.UpdateAll();
        }

        /// <summary>
        /// 再生を終了する
        /// </summary>
        /// <param name="play_back"></param>
        public void Stop(CriAtomExPlayback play_back)
        {
            // Stops only the given handle. The player and PlayCheck keep running until the
            // player's status leaves Prep and Playing.
            play_back.Stop();
        }

        /// <summary>
        /// 再生を終了する
        /// </summary>
        public void Stop()
        {
            // Unlike CompelStop, this leaves PlayCheck running; PlayCheck resets the slot on a
            // later frame once the status changes.
            player_.Stop();
        }

        /// <summary>
        /// 強制的に音を終了する
        /// </summary>
        public void CompelStop()
        {
            // Stopping the coroutine and calling Refresh directly sets the slot to PlayEnd within
            // this call, without waiting for a frame.
            player_.Stop();
            if (play_check_ != null)
            {
                StopCoroutine(play_check_);
            }
            Refresh();
        }
        /// <summary>
        /// フェードインの設定
        /// </summary>
        /// <param name="fade_time"></param>
        /// <param name="state_fade_offset_time"></param>
        public void SetFadeInTime(int fade_time = 1000, int state_fade_offset_time = 0)
        {
            // The Atom player takes these times in milliseconds, so the default is a one-second
            // fade-in with no start offset.
            player_.SetFadeInTime(fade_time);
            player_.SetFadeInStartOffset(state_fade_offset_time);
        }

        /// <summary>
        /// フェードアウトの設定
        /// </summary>
        /// <param name="fade_time"></param>
        /// <param name="end_fade_delay_time"></param>
        public void SetFadeOutTime(int fade_time = 1000, int end_fade_delay_time = 0)
        {
            player_.SetFadeOutTime(fade_time);
            player_.SetFadeOutEndDelay(end_fade_delay_time);
        }

        /// <summary>
        /// フェードAll設定
        /// </summary>
        /// <param name="fadein_time"></param>
        /// <param name="fadeout_time"></param>
        /// <param name="state_fade_offset_time"></param>
        /// <param name="end_fade_delay_time"></param>
        public void SetFadeTime(int fadein_time, int fadeout_time, int state_fade_offset_time = 0, int end_fade_delay_time = 0)
        {
            player_.SetFadeInTime(fadein_time);
            player_.SetFadeOutTime(fadeout_time);
            player_.SetFadeInStartOffset(state_fade_offset_time);
            player_.SetFadeOutEndDelay(end_fade_delay_time);
        }
        // フェーダーを取り付ける
        public void AttachFader()
        {
            player_.AttachFader();
        }

        // フェーダーを切り離す
        public void DetachFader()
        {
            player_.DetachFader();
        }


        #region 再生管理用
        /// <summary>
        /// 生成時
        /// </summary>
        protected virtual void init()
        {
            // Each slot owns its own player and 3D source. Awake creates them and finish disposes
            // them.
            player_ = new CriAtomExPlayer();
            surround3d_ = new CriAtomEx3dSource();
            play_check_ = null;
            isPlaying = PlayStatus.PlayEnd;
        }
        /// <summary>
        /// After finish the player is null. Refresh follows it with init at once, but after
        /// OnDestroy nothing rebuilds the player.
        /// </summary>
        protected virtual void finish()
        {
            isPlaying = PlayStatus.PlayEnd;
            play_check_ = null;
            player_.Dispose();
            player_ = null;
            surround3d_.Dispose();
            surround3d_ = null;
        }
        /// <summary>
        /// Replacing the player, rather than only stopping it, returns the slot to PlayEnd with
        /// default player settings.
        /// </summary>
        protected virtual void Refresh()
        {
            finish();
            init();
        }

        protected virtual IEnumerator PlayCheck()
        {
            isPlaying = PlayStatus.Playing;
            yield return null;//Start後の状態を待つ
            // The loop ends on any other status, such as the end of the cue, a stop or an error,
            // and each of these frees the slot.
            while (player_.GetStatus() == CriAtomExPlayer.Status.Prep
                || player_.GetStatus() == CriAtomExPlayer.Status.Playing)
            {
                yield return null;//次フレームまで待つ
            }
            //終わったら、プレイヤーの初期化と同時にループから抜ける
            Refresh();
            play_check_ = null;
        }

        /// <summary>
        /// コンポーネント生成時
        /// </summary>
        void Awake()
        {
            //プレイヤーの初期化
            init();
        }

        /// <summary>
        /// アクティブになったとき
        /// </summary>
        void OnEnable()
        {
        }

        /// <summary>
        /// 常時更新
        /// </summary>
        void Update()
        {
        }

        /// <summary>
        /// アクティブでなくなったとき
        /// </summary>
        void OnDisable()
        {
            // Disabling the component rebuilds its player, which ends any sound from this slot and
            // marks it free.
            Refresh();
        }

        /// <summary>
        /// 破棄する時
        /// </summary>
        void OnDestroy()
        {
            // Only disposal runs here: after destruction the slot is not rebuilt.
            finish();
        }
        #endregion
    }
}
