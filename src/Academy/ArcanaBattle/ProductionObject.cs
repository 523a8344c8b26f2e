/*
 * Stages the visual side of an arcana battle: it prepares the fade bars, curtain, meter and skip
 * button, spawns and clears start effects, and runs iTween sequences for the reverse transition
 * and the roulette fade-open. Callers assign the call_skip, reverse_start_end and fade_end
 * delegates, which this component invokes when the skip button is pressed or a tween completes.
 * ReverseStart ramps blur and vortex, grows the curtain and then blackens the screen;
 * FafeOpenStart turns those effects off and slides the black bars apart. iTween calls
 * SetMotionBlur, SetVortex, SetFadeAlpha, OpenFade and the completion handlers by name, so those
 * methods must keep their names and signatures.
 */
using System;
using System.Collections;
using UnityEngine;
using CRI;
using Academy;
using Academy.GameData;
using Academy.UI;

namespace Academy.ArcanaBattle
{
	//derectionを担当するクラス
	[AddComponentMenu("ArcanaBattle/ProductionObject")]
	public class ProductionObject : BattleObjectBase
	{
		//定数
		private const int to_time = 1;
		/// <summary>
		/// End value for the blur iterations tween in ReverseStart; SetMotionBlur truncates each
		/// step to an int.
		/// </summary>
		private const int to_blur_value = 80;
		private const int to_twirl_value = 120;

		[Serializable]
		private class CreatePrefab
		{
			/// <summary>
			/// Prefab handed to battle_.PoolObjectCreate in ProductionStart; the result is kept in
			/// start_effect_ and destroyed in ProductionEnd.
			/// </summary>
			public Transform enemy_illminate;
		}

		[Serializable]
		private class FadeObject
		{
			public GameObject		main;	    //メインオブジェクト
			/// <summary>
			/// SetFadeAlpha writes the same alpha to every entry.
			/// </summary>
			public	AnimatedAlpha[]	alpha;	    //アルファ
			public	Transform		top;	    //上の黒
			/// <summary>
			/// OpenFade places this bar at the negated y of the top bar.
			/// </summary>
			public	Transform		under;	    //下の黒
			/// <summary>
			/// Scaled from zero to 40 in ReverseStart and deactivated in FafeOpenStart.
			/// </summary>
			public	GameObject		fade;	    //カーテン
		}

		[SerializeField]
		private		CreatePrefab	create_prefab_;
		
		[SerializeField]
		private		MeterBase		meter_;

		[SerializeField]
		private		GameObject		possession_;
		
		[SerializeField]
		private		GameObject		meter_effect_;
		
		[SerializeField]
		private		ButtonTemplate	skip_area_;

		[SerializeField]
		private		FadeObject		fade_obj_;
        
        //単発演出プレハブ生成時の親
        private    Transform        start_effect_;

        //フィールド演出を消すためのもの
        private      GameObject      warld_effect_;
        //フィールド演出のアニメーターを保存
        private      Animator        warld_effect_anim_;


        //スキップに利用するデリゲートのゲッターセッター
        public BattleObjectBase.PushDelegate call_skip{ get; set; }
        
        /// <summary>
        /// Invoked when the blackout tween completes or when ReverseSkip runs; only the completion
        /// path clears it afterwards.
        /// </summary>
        public BattleObjectBase.PushDelegate reverse_start_end{ get; set; }
        
        /// <summary>
        /// Called without a null check when the fade-open tween completes, so it must be assigned
        /// before FafeOpenStart runs.
        /// </summary>
        public BattleObjectBase.PushDelegate fade_end{ get; set; }

        public override void Preparation(ArcanaBattleController in_controller)
		{
			base.Preparation(in_controller);

			// Setup runs only for a fresh start; when resume_state is INIT or later, this whole
			// block is skipped.
			if(AppGameData.temporary.arcana_battle_container.resume_state < ArcanaBattleContainer.ResumeState.INIT)
			{	//途中停止でResume再開じゃなかったら

				// Adds whatever delegate call_skip holds at this moment; a later SetSkipButton
				// does not change this list entry.
				delegates_.Add(call_skip);

				SetFadeAlpha( 0.0f );
				// With value 0, OpenFade puts the top bar at y 300 and the bottom bar at y -300,
				// which is the closed position.
				OpenFade( 0.0f );
				// Keeps the curtain invisible until ReverseStart scales it up.
				fade_obj_.fade.transform.localScale = Vector3.zero;
				//初期ゲージ量なし
				meter_.MeterSet( 0.0f,-1.0f );
				meter_.ToNewest();
				meter_.gameObject.SetActive(false);

				// SkipButton reads call_skip when the button is pressed, so it uses the latest
				// assignment.
				skip_area_.SetDelegate( new ButtonTemplate.DelegateFlag( SkipButton ) );	
                
                //所持していなかったら所持エフェクトを有効
                ActivePossessionEffect ();
			}//if
		}//Preparation

        //演出スタート（フィールド演出呼び出し）
        public void ProductionStart()
        {
            //フィールド用エフェクトの取得
            warld_effect_ = GameObject.FindWithTag("DontDestroy");
            // The tagged object is remembered even if the trigger is sent, so that ProductionEnd
            // can destroy it.
            if (warld_effect_ != null)
            {
                //有ればアニメーターをルートから取ってくる
                warld_effect_anim_ = warld_effect_.transform.FindChild("body").GetComponent<Animator>();

                //アニメーターに直接トリガ変更
                warld_effect_anim_.SetTrigger("LoopEnd");
            }

            ArcanaBattleContainer battle = AppGameData.temporary.arcana_battle_container;

            //インターミッションの場合はエネミーの召喚無し
            if(battle.battle_environment.battle_type != (int)BattleType.Intermission)
            {
                //テーブルの設定に応じて演出を生成
                start_effect_       = this.battle_.PoolObjectCreate(this.create_prefab_.enemy_illminate);
            }
        }
        
        //メーターのセット（外側から）
        public void SetMeter(int capture)
        {
            //サウンド再生
            AtomAudioPlayer.Play("BATTLE_ROULETTE_START");
            AtomAudioPlayer.Play("BATTLE_ROULETTE_BEFORE_EFFECT");

			meter_.MeterSet( (float)capture,-1.0f );
        }
        
        //メーター有効をセットする
        public void SetActiveMeter(bool active)
        {
             meter_.gameObject.SetActive(active);
        }
        
        //デリゲート,関数の登録
        //スキップボタンが押されたら実行されるメソッドを登録
        public void SetSkipButton(BattleObjectBase.PushDelegate method)
        {
            // This affects the skip button, but not the entry that Preparation already added to
            // delegates_.
            call_skip = method;
        }


        //演出終了
        public void ProductionEnd()
        {
            //単発演出が取れてたら削除
            if (start_effect_ != null)
            {
                // Destroys the whole GameObject that owns the pooled transform.
                Destroy(start_effect_.gameObject);
            }
            
            //フィールド演出が取れてたら削除
            if (warld_effect_ != null)
            {
                Destroy(warld_effect_);
            }
        }

        //メーターの位置をセットします
        public void SetMeterPosition(bool is_reverse)
        {
            Vector3 position = Vector3.zero;
            
            // The meter always ends up at local (0, 250, 0).
            position.y = 250.0f;
            
            meter_.transform.localPosition = position;
        }

        //プレイヤーが所持しているか判定したアルカナエフェクトを表示する
        public bool ActivePossessionEffect()
        {
            //デフォルトはアクティブしない
            bool value = false;

            //インターミッション、ツーリボーイ、プレゼントはエフェクトを表示しない
            if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Intermission
                ||
                AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Turi
                ||
                AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Present)
            {
                value = false;
            }
            else
			{
				// 敵が未所持アルカナならエフェクトを表示する
				int enemy_suit = AppGameData.temporary.arcana_battle_container.battle_enemy.suit;
				
				// A null slot for the enemy's suit means the player lacks that arcana, and only
				// then is the effect shown and true returned.
				if (GameSystem.arcana_manager.arcana_list[enemy_suit] == null)
				{
					value = true;
				}//if
			}//if

            //プレイヤーが所持していないアルカナだったら
            possession_.SetActive(value);
            //カウンター用に返しておく
            return value;
        }//Possession

		//反転演出START
		public void ReverseStart()
		{
			// Both effects must be enabled before their tweens drive them; FafeOpenStart disables
			// them again.
			battle_.blur.enabled = true;
			battle_.vortex.enabled = true;

			Hashtable arg = new Hashtable();
			arg.Add("time", to_time);
			arg.Add("from", 0);
			arg.Add("to", to_blur_value);
			arg.Add("easetype", iTween.EaseType.easeOutCubic);
			arg.Add("onupdate", "SetMotionBlur");
			// For one second, iTween calls SetMotionBlur every frame with a value eased from 0 to
			// 80.
			iTween.ValueTo(gameObject, arg);

			arg.Clear();
			arg.Add("time", to_time);
			arg.Add("from", 0);
			arg.Add("to", 300.0f);
			arg.Add("easetype", iTween.EaseType.easeOutCubic);
			arg.Add("onupdate", "SetVortex");
			// Over the same second, the vortex angle is eased from 0 to 300.
			iTween.ValueTo(gameObject, arg);
			arg.Clear();

			//カーテンのスケールをかける
			arg.Add("time", 0.4f);
			// The curtain grows from 0.7 s to 1.1 s.
			arg.Add("delay", 0.7f);
			arg.Add("x", 40);
			arg.Add("y", 40);
			arg.Add("easetype", iTween.EaseType.easeOutCubic);
			iTween.ScaleTo(fade_obj_.fade, arg);


			//黒く
			arg.Clear();
			arg.Add("time", 0.01f);
			// The blackout starts at 1.09 s and lasts 0.01 s, so it finishes with the curtain at
			// 1.1 s and then calls ReverseStartEnd.
			arg.Add("delay", 1.09f);
			arg.Add("from", 0);
			arg.Add("to", 1);
			arg.Add("easetype", iTween.EaseType.easeOutCubic);
			arg.Add("onupdate", "SetFadeAlpha");
			arg.Add("oncomplete", "ReverseStartEnd");
			iTween.ValueTo(gameObject, arg);

		}//ReverseStart

		//反転演出SKIP
		public void ReverseSkip()
		{
			//アニメーションを止める
			iTween.Stop(gameObject);
			// Stopping both tweens means ReverseStartEnd never fires, so the callback is invoked
			// here directly.
			iTween.Stop(fade_obj_.fade);

			//反転演出終了
			if(reverse_start_end != null)
				reverse_start_end();
		}//ReverseSkip

		//ルーレットフェードオープンスタート
		public void FafeOpenStart()
		{
			battle_.blur.enabled = false;
			battle_.vortex.enabled = false;
			fade_obj_.fade.SetActive(false);

			//黒く
			Hashtable arg = new Hashtable();
			// After 0.1 s, OpenFade is driven from 0 to 1 over 0.1 s, so the bars move from y ±300
			// to ±900, and then FadeEnd runs.
			arg.Add("delay", 0.1f);
			arg.Add("time", 0.1f);
			arg.Add("from", 0);
			arg.Add("to", 1);
			arg.Add("easetype", iTween.EaseType.easeInCubic);
			arg.Add("onupdate", "OpenFade");
			arg.Add("oncomplete", "FadeEnd");
			iTween.ValueTo(gameObject, arg);

		}//FafeOpenStart

		//ルーレットEND
		public void RouletteEnd()
		{
			//minusvalueがー１で呼び出されたら、captureを自分と同値に
			meter_.ToNewest();
			
			// エフェクト開始の時にアクティブにするはずだがここに移動、いつもやってるアクティブ
			meter_effect_.SetActive(true);

			//サウンド再生
			AtomAudioPlayer.Play("BATTLE_ROULETTE_END");

		}//RouletteEnd
		
		//反転演出終了後実行される
		void ReverseStartEnd()
		{
			//反転演出終了
			if(reverse_start_end != null)
				reverse_start_end();

			// Cleared so that a later ReverseSkip finds null and does not invoke the callback a
			// second time.
			reverse_start_end = null;
		}//ReverseStartEnd

		//フェード終了後送信に使う
		void FadeEnd()
		{
			//フェード終了
			fade_end();
		}//FadeEnd

		//ブラーの実行
		void SetMotionBlur(float value)
		{
			// A tween value of 40.7 gives 40 iterations.
			battle_.blur.iterations = (int)value;
		}//SetMotionBlur

		//ツイストの実行
		void SetVortex(float value)
		{
			battle_.vortex.angle = value;
		}//SetVortex ツイスト

		//黒く
		void SetFadeAlpha(float value)
		{
			for(int i=0; i<fade_obj_.alpha.Length; ++i)
				fade_obj_.alpha[i].alpha = value;
		}//SetFadeAlpha

		//フェードオープン
		void OpenFade(float value)
		{
			//上下に黒板をずらす
			Vector3 position = fade_obj_.top.localPosition;
			// For example, a value of 0.5 gives y = 600.
			position.y = 600.0f * value + 300.0f;
			fade_obj_.top.localPosition = position;

			// Mirrors the top bar about y 0.
			position.y = -position.y;
			fade_obj_.under.localPosition = position;
		}//OpenFade

		//スキップボタン押下
		void SkipButton(int flag)
		{
			// The flag is not used; the press is only forwarded when a handler is set.
			if(call_skip != null)
				call_skip();
		}//SkipButton

		//破棄
		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Deactivates the UI objects while their references are still held, then drops the
			// references.
			meter_.gameObject.SetActive(false);
			meter_effect_.SetActive(false);
			skip_area_.gameObject.SetActive(false);
			create_prefab_ = null;
			meter_ = null;
			meter_effect_ = null;
			skip_area_ = null;
			fade_obj_ = null;
            start_effect_       = null;
            warld_effect_       = null;
            warld_effect_anim_  = null;

		}//OnDestroy
	}//ProductionObject
}//namespace
