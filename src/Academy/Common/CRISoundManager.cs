/*
 * Plays background music (BGM) and a second track (ME) through two SoundBox slots, each holding
 * the mixer for its current cue, and plays one-shot sound effects on a mixer fetched for each
 * call. Starting a cue in a slot first stops whatever that slot held. The returned enumerator
 * waits out the old fade-out and then force-stops the old mixer, and the public methods run it
 * with StartCoroutine. Pause fades the BGM slot's volume down or up frame by frame. SE playback
 * repeats a cue a given number of times, waiting for each play to end.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Academy.Common
{
	//サウンド再生管理クラス
	public class CRISoundManager : MonoBehaviour
	{
		//	サウンドを管理する構造体
		struct SoundBox
		{
			/// <summary>
			/// A null mixer_ means the slot holds no sound, which is what enabled tests. Stop sets
			/// it back to null.
			/// </summary>
			private CRI.AtomAudioMixer	mixer_;

			//	再生管理
			private CriAtomExPlayback playback_;

			//	音量
			private float volume_;
			
			//	前回の音量
			private float last_volume_;

			//	フェードイン時間
			private int fadein_time_;
			
			//	フェードアウト時間
			private int fadeout_time_;

			//	ポーズ中フラグ (ポーズ機能でのフェードで音量の設定を無視するためのフラグ)
			private  bool pausing_;


			//---------------------------------------------
	
			// プロパティ
			//---------------------------------------------
			//	フェードイン時間
			public int fadein_time{get{ return fadein_time_; }}
			//	フェードアウト時間
			public int fadeout_time{get{ return fadeout_time_; }}

			//	音量
			public float volume{get{ return volume_; }}	
			
			//	前回の音量
			public float last_volume{get{ return last_volume_; }}	
				
			//	サウンド有効フラグ
			public bool enabled{get{ return null != mixer_; }}

			//	ポーズ中フラグ
			public bool pausing{get{ return pausing_; }}
			
			//---------------------------------------------
	
			// メソッド
			//---------------------------------------------
			//	再生
			public IEnumerator Play( string cue_name, int fadein_time, int fadeout_time, float volume )
			{
				//	前の音をすぐ止める
				IEnumerator pStopFunc = Stop( fadeout_time_ );
				//	再生
				string sheet_name = CRI.AtomAudioPlayer.GetSheetName( cue_name );
				// A cue missing from its sheet is not played, and mixer_ stays null from the Stop
				// above. The stop enumerator for the previous sound is still returned.
				if( IsExistCue( sheet_name, cue_name ) )
				{
					mixer_ = CRI.AtomAudioPlayer.GetMixer();
					if( null != mixer_ )
					{
						//	音量系パラメータ設定
						fadein_time_	= -1 != fadein_time ? fadein_time : 500;
						fadeout_time_	= -1 != fadeout_time ? fadeout_time : 500;
						volume_			= volume;
						last_volume_	= volume;

						// The fader, the fade times and the volume are set on the mixer before
						// Play, so they are already in place when the cue starts.
						mixer_.AttachFader();
						mixer_.SetFadeTime( fadein_time_, fadeout_time_, 0, 0 );
						mixer_.SetVolume( volume_ );

						playback_ = mixer_.Play( sheet_name, cue_name, false, true );

					}
				}

				// This is null when the slot held nothing. The callers check for null before
				// starting a coroutine.
				return pStopFunc;
			}

			//	とめる
			public IEnumerator Stop( int fadeout_time )
			{
				IEnumerator pStopFunc = null;

				if( enabled )
				{
					// -1 reuses the fade-out time stored by the last Play.
					fadeout_time = ( -1 == fadeout_time ) ? fadeout_time_ : fadeout_time;
					mixer_.SetFadeOutTime( fadeout_time, 0 );
					// The slot forgets the mixer at once, so a following Play can take a fresh
					// one. The coroutine keeps its own reference so it can finish the old mixer.
					mixer_.Stop();

					//	Unityコルーチンで強制停止
					pStopFunc = CompelStopcoroutine( mixer_, fadeout_time );
					
					mixer_ = null;
				}
				
				return pStopFunc;
			}
			//	非同期コルーチンスレッド
			private IEnumerator CompelStopcoroutine( CRI.AtomAudioMixer mixier, int fadeout_time )
			{
				//	フェードアウト時間だけ待ち
				float elapsed_time = 0.0f;
				// Time.deltaTime is in seconds and is scaled by 1000 to match the millisecond fade
				// time. A 500 ms fade at 60 fps takes about 30 frames of 16.7 ms. With a fade of 0
				// the loop is skipped, so CompelStop runs on the first step.
				while( elapsed_time < fadeout_time )
				{
					elapsed_time += Time.deltaTime * 1000.0f;
					yield return 0;
				}
				mixier.CompelStop();
			}


			//	音量設定
			public void SetVolume( float volume )
			{
				// last_volume_ is updated only here, and it is the level Pause fades from and back
				// to.
				if( enabled && !pausing_ )
				{
					SetVolumeForce( volume );
					last_volume_ = volume;
				}
			}
			//	音量設定 強制
			private void SetVolumeForce( float volume )
			{
				// The mixer gets the value clamped to 0..1, but volume_ keeps the unclamped value.
				mixer_.SetVolume( Mathf.Min( Mathf.Max( volume, 0.0f ), 1.0f ) );
				mixer_.PlayAudioUpdate();
				volume_ = volume;
			}

			//	キュー名取得
			public string GetCueName()
			{
				if( enabled )
				{
					return mixer_.cueName;
				}
				return string.Empty;
			}

			//	ポーズ機能
			public IEnumerator Pause( bool pause, int fade_time )
			{
				if( enabled )
				{
					//	フェード中に音量設定しないようにフラグを有効にする
					pausing_ = true;

					float elapsed_time = 0.0f;

					// A pause request on playback that is already paused, or a resume request on
					// playback that is not paused, matches neither branch and only clears the
					// flag.
					if( !playback_.IsPaused() && pause != false  )
					{
						fade_time = ( -1 == fade_time ) ? fadeout_time_ : fade_time;
						//	ポーズを有効にする
						while( elapsed_time < fade_time )
						{
							elapsed_time += Time.deltaTime * 1000.0f;
							// This is a linear ramp. For example, with last_volume_ 0.8 and
							// fade_time 400, at elapsed 100 the volume is 0.8 - 0.8 × 0.25 = 0.6.
							// An overshoot on the last frame goes below 0 and is clamped, and the
							// SetVolumeForce(0) after the loop pins the level.
							float vol = last_volume_ - last_volume_ * ( elapsed_time / fade_time );
							SetVolumeForce( vol );
							yield return 0;
						}
						SetVolumeForce( 0.0f );
						playback_.Pause();
					}
					else if( playback_.IsPaused() && !pause )
					{
						// Playback is resumed before the fade-in so the ramp from 0 up to
						// last_volume_ is heard. The final SetVolumeForce restores the exact
						// level.
						playback_.Resume( CriAtomEx.ResumeMode.PausedPlayback );
						fade_time = ( -1 == fade_time ) ? fadein_time_ : fade_time;
						while( elapsed_time < fade_time )
						{
							elapsed_time += Time.deltaTime * 1000.0f;
							float vol =  last_volume_ * ( elapsed_time / fade_time );
							SetVolumeForce( vol );
							yield return 0;
						}
						SetVolumeForce( last_volume_ );
					}
					//	ポーズフラグをクリア
					pausing_ = false;
				}
				// The enumerator always yields one more frame before it ends, in every branch.
				yield return 0;
			}

			//	 キューシートが存在するかどうかをチェック
			public static bool IsExistCue( string sheet_name, string cue_name )
			{
				return CRI.AtomAudioPlayer.GetAcb( sheet_name ).Exists( cue_name );
			}
		}
	
		//	管理するメンバ変数
		SoundBox bgm_sound_box_;
		/// <summary>
		/// ME has its own slot, so it can play and stop alongside the BGM without disturbing it.
		/// </summary>
		SoundBox me_sound_box_;

		//	BGMポーズ中関数
		IEnumerator	pause_bgm_func_;


		//	BGM再生
		public Coroutine PlayBGM( string cue_name, int fadein_time, int fadeout_time, float volume )
		{
			// The coroutine started here is the previous BGM's delayed forced stop, not the new
			// playback.
			IEnumerator pFunc = bgm_sound_box_.Play( cue_name, fadein_time, fadeout_time, volume );
			if( null != pFunc )
			{
				return 	StartCoroutine( pFunc );
			}

			return null;
		}
		//	MEサウンド再生
		public Coroutine PlayME( string cue_name, int fadein_time, int fadeout_time, float volume )
		{
			IEnumerator pFunc = me_sound_box_.Play( cue_name, fadein_time, fadeout_time, volume );
			if( null != pFunc )
			{
				return 	StartCoroutine( pFunc );
			}
			return null;
		}
		//	SE再生
		public Coroutine PlaySE( string cue_name, int count, float volume )
		{
			// The cue is checked up front, so no coroutine is started for a missing cue and null
			// is returned.
			if ( SoundBox.IsExistCue( CRI.AtomAudioPlayer.GetSheetName( cue_name ), cue_name ) )
			{
				return StartCoroutine( ProsessPlaySE( cue_name, count, volume ) );
			}
			return null;
		}

		//	BGM停止
		public Coroutine StopBGM( int fade_time )
		{	
			IEnumerator pFunc = bgm_sound_box_.Stop( fade_time );
			if( null != pFunc )
			{
				return 	StartCoroutine( pFunc );
			}
			return null;
		}

		//	ME停止
		public Coroutine StopME( int fade_time )
		{
			IEnumerator pFunc = me_sound_box_.Stop( fade_time );
			if( null != pFunc )
			{
				return 	StartCoroutine( pFunc );
			}
			return null;
		}

		//	BGMポーズ機能
		public Coroutine PauseBGM( bool pause, int fade_time )
		{
			// Any pause or resume fade still running is cancelled first, so two ramps never set
			// the volume in the same frame.
			if( null != pause_bgm_func_ )
			{
				StopCoroutine( pause_bgm_func_ );
			}
			pause_bgm_func_ = bgm_sound_box_.Pause( pause, fade_time );
			return 	StartCoroutine( pause_bgm_func_ );
		}

		//	再生中のBGM取得
		public string GetPlayingBGMCueName()
		{
			return bgm_sound_box_.GetCueName();
		}
		//	再生中のBGMフェードアウト時間取得
		public int GetPlayingBGMFadeOut()
		{
			// Stop does not reset the stored fade-out time or volume, so these getters report the
			// last Play values even after the sound has stopped.
			return bgm_sound_box_.fadeout_time;
		}
		//	再生中のBGM音量取得
		public float GetPlayingBGMVolume()
		{
			return bgm_sound_box_.volume;
		}

		//	再生中のME取得
		public string GetPlayingMECueName()
		{
			return me_sound_box_.GetCueName();
		}
		//	再生中のMEフェードアウト時間取得
		public int GetPlayingMEFadeOut()
		{
			return me_sound_box_.fadeout_time;
		}
		//	再生中のME音量取得
		public float GetPlayingMEVolume()
		{
			return me_sound_box_.volume;
		}


		//	コルーチン
		private IEnumerator ProsessPlaySE( string cue_name, int count, float volume )
		{
			// A count of 0 or less plays nothing. When no mixer is available, the coroutine only
			// yields once.
			CRI.AtomAudioMixer mixer = CRI.AtomAudioPlayer.GetMixer();
			if( null != mixer )
			{
				for( int i=0; i<count; ++i )
				{
					mixer.SetVolume( volume );
					mixer.Play( CRI.AtomAudioPlayer.GetSheetName( cue_name ), cue_name, false, false );
					//	終わるまでコルーチンをぶん回す
					while( mixer.isPlaying != CRI.AtomAudioMixer.PlayStatus.PlayEnd )
					{
						// Each repetition waits for PlayEnd, so the plays run back to back rather
						// than overlapping.
						yield return 0;
					}
				}
			}
			yield return 0;
		}

		//	サウンドの強制停止
		public void AllStop()
		{
			// With a fade of 0 the wait loop is skipped, so CompelStop runs inside StartCoroutine
			// before these calls return.
			StopBGM( 0 );
			StopME( 0 );
		}
	}
}
