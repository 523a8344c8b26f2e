/*
 * Plays a staged enemy reveal and then moves to the ArcanaBattle scene. TransAnimaStart loads the
 * enemy texture, starts a looping siren and shows an effect whose Animator Update polls. When that
 * animation ends, a chain of tween-finished callbacks and coroutines runs: a slide, four spotlight
 * passes, a mask zoom and a popup with a message. After the popup, Update waits battle_start_time_
 * seconds and requests the scene change. SkipButton can cut in at any point: it requests the scene
 * change at once and stops the running coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.UI;
using CRI;

namespace Academy.Answer
{
	//=========================================================
	// クラス：AnswerTransProduction
	// 概　要：トランス演出を管理するクラス
	//=========================================================
	public class AnswerTransProduction : MonoBehaviour
	{
		private const float battle_start_time_ = 3f;			// 戦闘開始までの時間
		
		[SerializeField] private UITexture trans_enemy_tex_;	// 表示する敵のテクスチャ
		[SerializeField] private UITexture trans_shadow_tex_;	// 敵の「影」テクスチャ
		[SerializeField] private Transform mask_trans_;			// 敵テクスチャのマスク
		[SerializeField] private Transform trans_enemy_trans_;	// 敵テクスチャの位置Trans
		[SerializeField] private GameObject base_object_;		// ベースオブジェクト
		[SerializeField] private AnimationCurve move_curve_;	// スポットライト
		[SerializeField] private GameObject white_obj_;			// 演出を隠すためのオブジェクト
		[SerializeField] private GameObject black_obj_;			// 演出を隠すためのオブジェクト
		[SerializeField] private GameObject trans_pop_obj_;		// 敵テクスチャポップ
		[SerializeField] private UILabel trans_label_;			// 敵のコールラベル
		[SerializeField] private GameObject trans_effect_obj_;	// 戦闘開始演出オブジェクト
		[SerializeField] private ButtonTemplate skip_button_;	// スキップボタン
		
		/// <summary>
		/// Every effect spawned by CreateEffectSet is added here, so DespownCreateEffect can hand
		/// each one back to the effect manager.
		/// </summary>
		private List<Transform> create_trans_list_ = new List<Transform>();
		private Animator trans_effect_anima_ = null;		// エフェクトのアニメーター
		private AnswerManager manager_ = null;				// アンサーマネージャー
		private TweenPosition trans_pos_tween_ = null;		// 敵テクスチャの位置
		private TweenScale trans_scale_tween_ = null;		// 敵テクスチャのスケール
		private AnimatorStateInfo trans_effect_info_;		// アニメーションの情報
		private float battle_timer_ = 0f;					// 戦闘開始演出タイマー
		private bool trans_view_flag_ = false;				// 戦闘開始フラグ
		/// <summary>
		/// Counts the sound effects Update has played at the effect animation's thresholds. It
		/// rises 0→1→2→3, so each sound plays only once.
		/// </summary>
		private int trans_found_counter_ = 0;				// トランス演出再生フラグ
		private GameObject create_trans_effect_obj_ = null;	// 生成したエフェクト
		
		/// <summary>
		/// Holds the most recently started coroutine of the chain, so SkipButton can stop whichever
		/// step is waiting.
		/// </summary>
		private IEnumerator animation_coroutine_ = null;
		
		// シリンをループさせる用の変数
		private CriAtomExPlayback playback_siren_;

		//---------------------------------------------------------
		// 初期化：Initialize
		//---------------------------------------------------------
		public void Initialize(AnswerManager manager)
		{
			// Must be set before CreateEffectSet, which reaches the effect manager through
			// manager_.
			manager_ = manager;

			// トランス演出エフェクトセットの生成
			CreateEffectSet();
			CreateEffectSet();
			// Also registered again in TransAnimaStart, because SkipButton and OnDestroy clear the
			// button's delegate.
			skip_button_.SetDelegate(SkipButton);
		}
		
		//---------------------------------------------------------
		// トランス演出の再生
		//---------------------------------------------------------
		public void TransAnimaStart()
		{
			// The same texture goes to the enemy and shadow UITextures. The enemy is tinted black
			// here, and SpotLightAnime1 turns it white again.
			trans_enemy_tex_.mainTexture = manager_.scene_controller_.GetTransEnemyTexture();
			trans_shadow_tex_.mainTexture = manager_.scene_controller_.GetTransEnemyTexture();
			skip_button_.SetDelegate(SkipButton);
			trans_enemy_tex_.color = Color.black;
			mask_trans_.localScale = Vector3.one;
			mask_trans_.localPosition = Vector3.zero;
			skip_button_.gameObject.SetActive(true);

			// Activating the effect object is what makes Update start polling its Animator. The
			// rest of the sequence is started from there.
			TransClanViewEffect();
		}

		//---------------------------------------------------------
		// エフェクトの削除
		//---------------------------------------------------------
		public void DespownCreateEffect()
		{
			for(int i=0; i<create_trans_list_.Count; ++i)
			{
				// Each effect is made active again before it is handed to Despawn. The list is
				// then emptied, so a second call does nothing.
				create_trans_list_[i].gameObject.SetActive(true);
				manager_.scene_controller_.effect_manager.Despawn( create_trans_list_[i] );
			}
			create_trans_list_.Clear();
		}

		//---------------------------------------------------------
		// トランス演出エフェクトセットの生成
		//---------------------------------------------------------
		private void CreateEffectSet()
		{
			Transform anim_transform = null;
			// The null guard keeps at most one effect set. A call made when one already exists
			// creates nothing and leaves the list unchanged.
			if(create_trans_effect_obj_ == null)
			{
				anim_transform = manager_.scene_controller_.effect_manager.Create("ef_battle_trance_discovery_00");
				anim_transform.gameObject.SetActive(true);
				anim_transform.parent = trans_effect_obj_.transform;
				anim_transform.localScale = new Vector3(568, 568, 568);
				anim_transform.localPosition = new Vector3(0f, 0f, -1f);
				create_trans_effect_obj_ = anim_transform.gameObject;
				// Update reads this Animator from the child named "body". The instance must have
				// that child, or FindChild returns null here.
				trans_effect_anima_ = anim_transform.FindChild("body").GetComponent<Animator>();
				create_trans_list_.Add(anim_transform);
			}
		}
		
		//---------------------------------------------------------
		// トランス演出の再生
		//---------------------------------------------------------
		private void TransClanViewEffect()
		{
			// シリンのループ再生
			playback_siren_ = AtomAudioPlayer.Play("ANSWER_ENDOUNTER_TRANS_SIREN", true, false);

			// トランス演出を再生
			trans_effect_obj_.SetActive(true);
		}
		
		//----------------------------------
		// スライドアニメーション
		//----------------------------------
		private void SlideAnima()
		{
			base_object_.SetActive(true);
			// The enemy starts far off to the left, and the tween below sweeps it from x −1000 to
			// x 1000 in 0.5 s. Only the x values of the tween are set here.
			trans_enemy_trans_.localPosition = new Vector3(-1000, 0, 0);
			mask_trans_.localScale = Vector3.zero;
			
			// マスクテクスチャスケールを滑らかに変える
			trans_scale_tween_ = UITweener.Begin<TweenScale>(mask_trans_.gameObject, 0.1f);
			trans_scale_tween_.from = Vector3.zero;
			trans_scale_tween_.to = new Vector3(0.7f, 0.7f, 0.7f);
			trans_scale_tween_.style = UITweener.Style.Once;
			
			// 移動の命令
			trans_pos_tween_ = UITweener.Begin<TweenPosition>(trans_enemy_trans_.gameObject, 0.5f);
			trans_pos_tween_.from.x = -1000f;
			trans_pos_tween_.to.x = 1000f;
			// When the sweep finishes, SpotLightAnime1 starts the first spotlight pass. Each step
			// below registers the next step in the same way.
			trans_pos_tween_.onFinished.Add(new EventDelegate(this.SpotLightAnime1));
			
			// SE 左→右のスポットライト移動
			AtomAudioPlayer.Play("ANSWER_TRANS_SEARCH_LIRHT", false, false);
		}
		
		//----------------------------------
		// スポットライト処理1
		//----------------------------------
		private void SpotLightAnime1()
		{
			// Later Begin calls on the same object reuse this tween component. Each handler
			// therefore removes itself first, so a left-over handler does not fire again when a
			// later tween on that object finishes.
			trans_pos_tween_.RemoveOnFinished(new EventDelegate(this.SpotLightAnime1));
			
			// 敵テクスチャの色等を初期化
			trans_enemy_tex_.color = Color.white;
			// These positions are snapped to the exact values the next position tween starts from
			// (100, 100), so the move starts without a jump. The next two steps do the same with
			// (−50, −50) and (50, −150).
			trans_enemy_trans_.localPosition = new Vector3(100, 100, 0);
			mask_trans_.localScale = Vector3.zero;
			mask_trans_.localPosition = new Vector3(150, 300, 0);
			mask_trans_.gameObject.SetActive(false);
			
			// 次の演出までのゆっくりしている時間
			animation_coroutine_ = SpotLightAnime1Play ();
			StartCoroutine (animation_coroutine_);
		}
		
		//----------------------------------
		// スポットライト処理1　再生（少しゆっくり処理を行う）
		//----------------------------------
		private IEnumerator SpotLightAnime1Play()
		{
			// Each pass waits 0.5 s with the mask hidden, then pops the mask from scale 0 to 0.7
			// in 0.1 s. After another 0.3 s it moves the enemy texture for 0.5 s along
			// move_curve_.
			yield return new WaitForSeconds (0.5f);
			
			// SE 拡大
			AtomAudioPlayer.Play("ANSWER_TRANS_SEARCH_LIRHT", false, false);

			mask_trans_.localScale = Vector3.zero;
			mask_trans_.gameObject.SetActive(true);
			
			// マスクテクスチャスケールを滑らかに変える
			trans_scale_tween_ = UITweener.Begin<TweenScale>(mask_trans_.gameObject, 0.1f);
			trans_scale_tween_.from = Vector3.zero;
			trans_scale_tween_.to = new Vector3(0.7f, 0.7f, 0.7f);
			trans_scale_tween_.style = UITweener.Style.Once;
			
			// 演出が行われるまでの時間
			yield return new WaitForSeconds(0.3f);
			
			// 演出の再生
			trans_pos_tween_ = UITweener.Begin<TweenPosition>(trans_enemy_trans_.gameObject, 0.5f);
			trans_pos_tween_.from.x = 100f;
			trans_pos_tween_.to.x = -150f;
			trans_pos_tween_.from.y = 100f;
			trans_pos_tween_.to.y = -300f;
			trans_pos_tween_.animationCurve = move_curve_;
			trans_pos_tween_.style = UITweener.Style.Once;
			// The pass ends with the enemy at (−150, −300). SpotLightAnime2 then places the mask
			// at that same point before the next pass.
			trans_pos_tween_.onFinished.Add(new EventDelegate(this.SpotLightAnime2));
		}
		
		//----------------------------------
		// スポットライト処理2
		//----------------------------------
		private void SpotLightAnime2()
		{
			trans_pos_tween_.RemoveOnFinished(new EventDelegate(this.SpotLightAnime2));
			
			// 値を初期化し直す（若干ズレるから）
			mask_trans_.localPosition = new Vector3(-150, -300, 0);
			// Snapped to the from values of the second pass, in the same way as in
			// SpotLightAnime1.
			trans_enemy_trans_.localPosition = new Vector3(-50, -50, 0);
			mask_trans_.gameObject.SetActive(false);
			
			// 次の演出までのゆっくりしている時間
			animation_coroutine_ = SpotLightAnime2Play ();
			StartCoroutine (animation_coroutine_);
		}
		
		//----------------------------------
		// スポットライト処理2　再生（少しゆっくり処理を行う）
		//----------------------------------
		private IEnumerator SpotLightAnime2Play()
		{
			yield return new WaitForSeconds (0.5f);
			
			// SE 拡大
			AtomAudioPlayer.Play("ANSWER_TRANS_SEARCH_LIRHT", false, false);
			
			mask_trans_.localScale = Vector3.zero;
			mask_trans_.gameObject.SetActive(true);
			
			// マスクテクスチャスケールを滑らかに変える
			trans_scale_tween_ = UITweener.Begin<TweenScale>(mask_trans_.gameObject, 0.1f);
			trans_scale_tween_.from = Vector3.zero;
			trans_scale_tween_.to = new Vector3(0.7f, 0.7f, 0.7f);
			trans_scale_tween_.style = UITweener.Style.Once;
			
			// 演出が行われるまでの時間
			yield return new WaitForSeconds(0.3f);
			
			// 演出の再生
			trans_pos_tween_ = UITweener.Begin<TweenPosition>(trans_enemy_trans_.gameObject, 0.5f);
			trans_pos_tween_.from.x = -50f;
			trans_pos_tween_.to.x = 150f;
			trans_pos_tween_.from.y = -50f;
			trans_pos_tween_.to.y = -250f;
			trans_pos_tween_.animationCurve = move_curve_;
			trans_pos_tween_.style = UITweener.Style.Once;
			trans_pos_tween_.onFinished.Add(new EventDelegate(this.SpotLightAnime3));
		}
		
		//----------------------------------
		// スポットライト処理3
		//----------------------------------
		private void SpotLightAnime3()
		{
			trans_pos_tween_.RemoveOnFinished(new EventDelegate(this.SpotLightAnime3));
			
			// 値を初期化し直す（若干ズレるから）
			mask_trans_.localPosition = new Vector3(150, -400, 0);
			// Snapped to the from values of the third pass, which ends at (0, 0).
			trans_enemy_trans_.localPosition = new Vector3(50, -150, 0);
			mask_trans_.gameObject.SetActive(false);
			
			// 次の演出までのゆっくりしている時間
			animation_coroutine_ = SpotLightAnime3Play ();
			StartCoroutine (animation_coroutine_);
		}
		
		//----------------------------------
		// スポットライト処理3　再生（少しゆっくり処理を行う）
		//----------------------------------
		private IEnumerator SpotLightAnime3Play()
		{
			yield return new WaitForSeconds (0.5f);
			
			// SE 拡大
			AtomAudioPlayer.Play("ANSWER_TRANS_SEARCH_LIRHT", false, false);
			
			mask_trans_.localScale = Vector3.zero;
			mask_trans_.gameObject.SetActive(true);
			
			// マスクテクスチャスケールを滑らかに変える
			trans_scale_tween_ = UITweener.Begin<TweenScale>(mask_trans_.gameObject, 0.1f);
			trans_scale_tween_.from = Vector3.zero;
			trans_scale_tween_.to = new Vector3(0.7f, 0.7f, 0.7f);
			trans_scale_tween_.style = UITweener.Style.Once;
			
			// 演出が行われるまでの時間
			yield return new WaitForSeconds(0.3f);
			
			// 演出の再生
			trans_pos_tween_ = UITweener.Begin<TweenPosition>(trans_enemy_trans_.gameObject, 0.5f);
			trans_pos_tween_.from.x = 50f;
			trans_pos_tween_.to.x = 0f;
			trans_pos_tween_.from.y = -150f;
			trans_pos_tween_.to.y = 0f;
			trans_pos_tween_.animationCurve = move_curve_;
			trans_pos_tween_.style = UITweener.Style.Once;
			trans_pos_tween_.onFinished.Add(new EventDelegate(this.SpotLightAnime4));
		}
		
		//----------------------------------
		// スポットライト処理4
		//----------------------------------
		private void SpotLightAnime4()
		{
			trans_pos_tween_.RemoveOnFinished(new EventDelegate(this.SpotLightAnime4));
			
			// 値を初期化し直す（若干ズレるから）
			mask_trans_.localPosition = Vector3.zero;
			trans_enemy_trans_.localPosition = Vector3.zero;
			// Positions are reset to the centre and the mask to full scale before the final zoom.
			mask_trans_.localScale = Vector3.one;
			mask_trans_.gameObject.SetActive(false);
			
			// 次の演出までのゆっくりしている時間
			animation_coroutine_ = SpotLightAnime4Play();
			StartCoroutine(animation_coroutine_);
		}
		
		//----------------------------------
		// スポットライト処理4　再生（少しゆっくり処理を行う）
		//----------------------------------
		private IEnumerator SpotLightAnime4Play()
		{
			yield return new WaitForSeconds (0.5f);
			
			// SE 拡大
			AtomAudioPlayer.Play("ANSWER_TRANS_SEARCH_LIRHT", false, false);
			
			// The mask stays at scale 0 during the 0.3 s wait. The tween below then starts it at
			// scale 1 and grows it to 5 in 0.5 s.
			mask_trans_.localScale = Vector3.zero;
			mask_trans_.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.3f);
			
			// マスクテクスチャスケールを滑らかに変える
			trans_scale_tween_ = UITweener.Begin<TweenScale>(mask_trans_.gameObject, 0.5f);
			trans_scale_tween_.from = Vector3.one;
			trans_scale_tween_.to = Vector3.one * 5f;
			trans_scale_tween_.style = UITweener.Style.Once;
			trans_scale_tween_.onFinished.Add(new EventDelegate(this.EndLightAnima));
		}
		
		//----------------------------------
		// 演出の終了
		//----------------------------------
		private void EndLightAnima()
		{
			trans_scale_tween_.RemoveOnFinished(new EventDelegate(this.EndLightAnima));
			
			// Both tweeners are disabled so they do not keep driving the enemy position or the
			// mask scale. The popup below starts a new scale tween on a different object.
			trans_pos_tween_.enabled = false;
			trans_scale_tween_.enabled = false;
			black_obj_.SetActive(false);
			mask_trans_.gameObject.SetActive(false);
			
			// The label is cleared here and filled only after the popup has finished scaling in.
			trans_label_.text = string.Empty;
			
			animation_coroutine_ = TransClanPopupAnima ();
			StartCoroutine (animation_coroutine_);
		}
		
		//----------------------------------
		// ポップアニメーション
		//----------------------------------
		private IEnumerator TransClanPopupAnima()
		{
			// After a 1 s pause, the shadow and white cover are hidden. The popup then scales from
			// 0 to 1 in 0.2 s before TransClanPopupEnd runs.
			yield return new WaitForSeconds(1.0f);

			trans_shadow_tex_.gameObject.SetActive(false);
			white_obj_.SetActive(false);
			trans_pop_obj_.SetActive(true);
			trans_scale_tween_ = UITweener.Begin<TweenScale>(trans_pop_obj_, 0.2f);
			trans_scale_tween_.from = Vector3.zero;
			trans_scale_tween_.to = Vector3.one;
			trans_scale_tween_.style = UITweener.Style.Once;
			trans_scale_tween_.onFinished.Add(new EventDelegate(this.TransClanPopupEnd));
		}
		
		//----------------------------------
		// 演出の終了
		//----------------------------------
		private void TransClanPopupEnd()
		{		
			trans_scale_tween_.RemoveOnFinished(new EventDelegate(this.TransClanPopupEnd));
			
			trans_label_.gameObject.SetActive(true);
			// The message comes from the battle environment in the temporary game data. It is
			// shown with the finished popup.
			trans_label_.text = AppGameData.temporary.arcana_battle_container.battle_environment.message;
			// Setting this flag starts the countdown in Update. With battle_start_time_ at 3 s and
			// 60 frames a second, the scene change comes about 180 frames later.
			trans_view_flag_ = true;
			
			battle_timer_ = 0f;
		}
		
		//----------------------------------
		// トランス用バトル開始
		//----------------------------------
		private void TransBattleStartButton()
		{
			// Used both when the countdown in Update ends and when the player skips.
			GameSystem.scene_manager.NextScene ((int)Academy.Common.SceneName.ArcanaBattle);
		}
		
		//----------------------------------
		// 破棄
		//----------------------------------
		private void OnDestroy()
		{
			animation_coroutine_ = null;
			// The skip button's delegate is cleared when this component is destroyed.
			skip_button_.DelegateClear();
		}

		//----------------------------------
		// スキップの処理（スキップボタンに行く前に演出を終了させる）
		//----------------------------------
		private void SkipButton(int flag)
		{
			// The base object is turned on and the countdown flag is cleared, so Update cannot
			// request the scene change a second time.
			base_object_.SetActive( true );

			skip_button_.DelegateClear();
			trans_view_flag_ = false;
			TransBattleStartButton ();
			// The siren is stopped here only while the effect is still showing. Once the effect
			// has ended, Update has already stopped it.
			if (trans_effect_obj_.activeSelf)
			{
				mask_trans_.gameObject.SetActive (false);
				playback_siren_.Stop ();
			}
			// Only the coroutine started last is stopped. A tween that is already running still
			// fires its finished handler.
			if (animation_coroutine_ != null)
			{
				StopCoroutine (animation_coroutine_);	
			}
		}

		//----------------------------------
		//------------メインループ----------
		//----------------------------------
		private void Update ()
		{
			if (trans_effect_obj_.activeSelf)
			{
				// Layer 0 is read each frame. normalizedTime reaches 1.0 when the effect animation
				// has played through once.
				trans_effect_info_ = trans_effect_anima_.GetCurrentAnimatorStateInfo (0);
				// The branches are an else-if chain, so at most one sound plays each frame. If
				// normalizedTime jumps past a threshold, the missed sounds still play in order on
				// later frames before the end branch runs. For example, at 1.0 with the counter at
				// 1, the first frame plays SHOW_CHAR, the second plays it again, and the third
				// ends the effect.
				if(trans_effect_info_.normalizedTime > 0.47f && trans_found_counter_ == 0)
				{
					Debug.LogWarning("SE 1");
					// SE 効果音再生
					AtomAudioPlayer.Play("ANSWER_TRANS_SLIDEIN_CHAR", false, false);
					trans_found_counter_++;
				}
				else if(trans_effect_info_.normalizedTime > 0.64f && trans_found_counter_ == 1)
				{
					Debug.LogWarning("SE 2");
					// SE 効果音再生
					AtomAudioPlayer.Play("ANSWER_TRANS_SHOW_CHAR", false, false);
					trans_found_counter_++;
				}
				else if(trans_effect_info_.normalizedTime > 0.71f && trans_found_counter_ == 2)
				{
					Debug.LogWarning("SE 3");
					// SE 効果音再生
					AtomAudioPlayer.Play("ANSWER_TRANS_SHOW_CHAR", false, false);
					trans_found_counter_++;
				}
				// エフェクトのアニメーションが終わったら
				else if (trans_effect_info_.normalizedTime >= 1.0f)
				{
					// シリンの停止
					playback_siren_.Stop();
					// 非表示
					trans_effect_obj_.SetActive (false);
					// 次の演出に飛ぶ（スライド）
					SlideAnima ();
				}
			}
			if(trans_view_flag_)
			{
				// Counts time from TransClanPopupEnd. The flag and timer are reset before the
				// scene change, so the change is requested only once.
				battle_timer_ += Time.deltaTime;
				if(battle_timer_ >= battle_start_time_)
				{
					trans_view_flag_ = false;
					battle_timer_ = 0f;
					TransBattleStartButton();
				}
			}
		}
	}
}
