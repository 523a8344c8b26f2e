/*
 * Runs the enemy-side arcana in an NGUI card battle. It fills the name and level labels, loads the
 * portrait texture, and plays tween and iTween animations for idling, attacking, dodging, taking
 * damage, death and capture. It also lays out buff and debuff icons. Preparation must run before
 * any status call, because it records the icons' start positions and builds the debuff order list
 * that ChangeDisplayStatus and the ChangeDebuffStatus methods use. Major battles skip the portrait
 * texture and the death handling. The skill-max marker is kept current by polling through Invoke
 * once per second.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Academy;
using Academy.Arcana;
using Academy.Common;
using Academy.Skill;

namespace Academy.ArcanaBattle
{
	/// <summary>
	/// ＜アルカナ戦＞敵アルカナ
	/// </summary>
	[AddComponentMenu("ArcanaBattle/EnemyArcana")]
	public class EnemyArcana : ArcanaObject
	{
		#region 変数

		//!< テクスチャのサイズ(SoftのAtlasに合わせる)(戦闘)
		public const int TexSize = 800;
		//!< テクスチャのサイズ(SoftのAtlasに合わせる)(大戦)
		public const int MajorTexSize = 240;


		#endregion

		#region プライベート変数

		//!< テクスチャ
		private Texture2D tex_ = null;

		//!< クリティカル演出 フラッシュ → シェイク → 次の技の順番にする為
		private bool flash_ = false;

		/// <summary>
		/// Value in seconds that ChangeDisplayStatus resets status_delay_time to once it reaches
		/// zero. Each call subtracts from status_delay_time, so the buff icon advances only after
		/// this much has been used up.
		/// </summary>
		private const float status_update_time = 1.5f;

		#endregion

		#region アルカナデータ変数
		/// <summary>
		/// スクリプトの定数を定義しておく
		/// </summary>
		[System.Serializable]
		public class ArcanaAnimationData
		{
			/// <summary>
			/// Tween length in seconds, passed straight to UITweener.Begin by SelectWaitAnimation.
			/// </summary>
			public float duration = 0.0f;
			public AnimationCurve tween_anime_ = null;
			public UITweener.Style ui_tweener_style_ = UITweener.Style.PingPong;
			/// <summary>
			/// Offset added to this transform's current localScale to form the tween's start scale.
			/// For example, a scale of 1 and an offset of (0.02, 0.02) start the tween at 1.02.
			/// </summary>
			public Vector2 tween_from_ = Vector2.zero;
			/// <summary>
			/// Used swapped: SelectWaitAnimation writes this x into to.y and this y into to.x.
			/// </summary>
			public Vector2 tween_to_ = Vector2.zero;
		}

		/// <summary>
		/// スクリプトの定数を定義しておく
		/// </summary>
		[System.Serializable]
		public class EnemyArcanaAnimationData
		{
			public ArcanaAnimationData pos_tween_anime_data_ = null;
			
			/// <summary>
			/// SelectWaitAnimation reads only this member, from the list entry whose index is an
			/// AnimationType value.
			/// </summary>
			public ArcanaAnimationData scale_tween_anime_data_ = null;
		}

		#endregion

		#region インスペクタ変数

		//!< 敵の画像
		[SerializeField] public UITexture _arcana_body = null;
		/// <summary>
		/// Read-only access to the same widget as the public serialized field above. The animation
		/// methods use both names for it.
		/// </summary>
		public UITexture arcana_body{
			get{
				return _arcana_body;
			}
		}
		
		//!< 属性用スプライト
		[SerializeField] UISprite _week_sprite = null;
		
		//!< 大アルカナ用アニメーション
		[SerializeField] List<EnemyArcanaAnimationData> enemy_arcana_anime_data = null;

		/// <summary>
		/// Speech balloon above or below the body, used for the dodge text and the skill-max
		/// notice. SetBalloonPosition places it.
		/// </summary>
		[SerializeField] ArcanaInfomation arcana_info = null;

		/// <summary>
		/// Overwritten in Preparation with the UIPanel on this object. It is refreshed after the
		/// skill-max effect is hidden, so the change is redrawn.
		/// </summary>
		[SerializeField] UIPanel uipanel = null;

		/// <summary>
		/// Local position of each debuff_status_obj, recorded in Preparation. The debuff layout
		/// methods index it by icon index and use its y as the base row height.
		/// </summary>
		List<Vector3> InitPos = new List<Vector3>(); 
		/// <summary>
		/// Fixed display order of debuff types, filled in Preparation. ViewPriority is the subset
		/// of these that the arcana currently has, in the same order. An icon's slot is its index
		/// in ViewPriority.
		/// </summary>
		List<SkillType> DebuffTypeList = new List<SkillType>();
		List<SkillType> ViewPriority = new List<SkillType>();

		#endregion

		#region クラス変数
		//!< 技のアルカナMAX
		private bool is_skill_max_ = false;
		/// <summary>
		/// Set through SetControllerInstance. DieAnimation reads lastshot_waittime from it, so it
		/// has to be assigned before the arcana can die.
		/// </summary>
		private ArcanaBattleController _controller;
		#endregion

		/// <summary>
		/// Runs base setup first, then hides the interface and records the icon positions. InitPos
		/// is rebuilt on every call, so its length always matches debuff_status_obj.
		/// </summary>
		public override void Preparation(ArcanaBattleController in_controller){
			base.Preparation(in_controller);
			
			InterfaceDisplay(false);

			// Replaces any panel assigned in the inspector with the one on this transform.
			uipanel = transform.GetComponent<UIPanel>();

			InitPos = new List<Vector3>();
			for(int i = 0;i<debuff_status_obj.Length;i++){
				InitPos.Add(debuff_status_obj[i].gameObject.transform.localPosition);
			}

			// Cleared before filling, so a second Preparation does not duplicate entries.
			DebuffTypeList.Clear();
			DebuffTypeList.Add(SkillType.DeadlyPoison);
			DebuffTypeList.Add(SkillType.Poison);
			DebuffTypeList.Add(SkillType.Sleep);
			DebuffTypeList.Add(SkillType.Paralysis);
			DebuffTypeList.Add(SkillType.Bewitching);
			DebuffTypeList.Add(SkillType.Curse);
			DebuffTypeList.Add(SkillType.Threat);
			DebuffTypeList.Add(SkillType.PowDown);
			DebuffTypeList.Add(SkillType.DefDown);
		}

		/// <summary>
		/// Hides the body widget at once and puts its alpha back to 1 so a later show starts
		/// opaque. The effect's own fade runs on the battle's coroutine host. This coroutine yields
		/// only once.
		/// </summary>
		public IEnumerator FadeOut(){
			float time_alpha = 0.0f;

			arcana_body.enabled = false;
			arcana_body.alpha = 1.0f;
			battle_.StartCoroutine(effect_arcana.FadeOut());
			yield return true;
		}

		/// <summary>
		/// アルカナ設定
		/// </summary>
		/// <param name="in_data"> Academy.BattleArcanaData </param>
		public override void SetArcana(BattleArcanaData in_data){
			// The base call has to store the data before ArcanaSetup reads arcana. LoadTex runs as
			// a coroutine, so this method returns before the texture is in place.
			base.SetArcana(in_data);
			ArcanaSetup();
			StartCoroutine(LoadTex());
		}

		// 共通のセットアップ
		public override void ArcanaSetup()
		{
			// Major battles show "suit - name" with a level or Master Mode label. Other battles
			// add the rank name in brackets and hide nothing else.
			if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type== (int)GameData.BattleType.Major)
			{
				name_label.text = string.Format("{0} - {1}",GameSystem.arcana_manager.GetSuitData(arcana.suit).name,arcana.name);
				float display_offset = -20.0f;                                    // アルカナ名とスプライトの距離
				// Label width is estimated as fontSize times character count. The week sprite is
				// then placed left of centre by half the combined width. For example, fontSize 20
				// and 10 characters give width 200. With a sprite width of 40 and offset -20, x =
				// -(200+40-20)/2 = -110.
				name_label.width = name_label.fontSize * name_label.text.Length;
				float sprite_x_position = -(name_label.width + _week_sprite.width + display_offset) / 2.0f;    // 表示
				var position = new Vector3(sprite_x_position, 1.0f);                                      // 表示場所
				_week_sprite.transform.localPosition = position;
				_week_sprite.spriteName = GameSystem.arcana_manager.GetArcanaWeekSpriteName(arcana.week_type);
				_week_sprite.alpha = 1.0f;

				int lv = AppGameData.temporary.arcana_battle_container.battle_environment.major_lv;
				bool is_master = AppGameData.temporary.arcana_battle_container.battle_environment.major_isMasterMode;
				if(is_master)
				{
					lv_label.text = string.Format("[f3604d]Master Mode[-]");
					lv_label.width = lv_label.fontSize * lv_label.text.Length;
				}
				else
				{
					lv_label.text = string.Format("[ffffff]Lv {0}[-]",lv);
					lv_label.width = lv_label.fontSize * lv_label.text.Length;
				}
				lv_label.gameObject.SetActive(true);

			}
			else
			{
				// Rank name is looked up by using arcana.rank directly as the list index.
				string rank_name = new Common.GameData.ArcanaRankString().RankNameList[arcana.rank];
				name_label.text = string.Format("{0} - {1}({2})",GameSystem.arcana_manager.GetSuitData(arcana.suit).name,arcana.name,rank_name);
				float display_offset = -60.0f;                                    // アルカナ名とスプライトの距離
				name_label.width = name_label.fontSize * name_label.text.Length;
				float sprite_x_position = -(name_label.width + _week_sprite.width + display_offset) / 2.0f;    // 表示
				var position = new Vector3(sprite_x_position, 1.0f);                                      // 表示場所
				_week_sprite.transform.localPosition = position;
				_week_sprite.spriteName = GameSystem.arcana_manager.GetArcanaWeekSpriteName(arcana.week_type);
				_week_sprite.alpha = 1.0f;
			}
		}

		/// <summary>
		/// 待機状態アニメーション
		/// </summary>
		public override void WaitAnimation()
		{
			// Does nothing until parameter is assigned. That can happen when a tween callback
			// fires before setup.
			if(this.parameter == null){
				return;
			}

			// When the die effect is set, running tweens are frozen. A reversed body is pinned at
			// local y -170, the same height SetReversePosition uses.
			if(effect_arcana.is_set_die){
				// アニメーションを停止させる必要がある
				StopAnimation();

				if(is_reverse){
					var body_position = _arcana_body.transform.localPosition;
					body_position.y = -170;
					_arcana_body.transform.localPosition = body_position;
				}

				// 戦闘不能の場合もあるので return という形にさせていただきました(ゴリ押し)
				return;
			}

			// A living arcana restarts the idle pulse. This method is also the onFinished or
			// oncomplete target of several animations below.
			if(!this.parameter.IsDie())
			{
				// 待機アニメーション!
				SelectWaitAnimation((int)AnimationType.WAIT_ANIMATION);
			
			}
		}	
		// アニメーション状態
		private void SelectWaitAnimation(int in_type)
		{
			// Starts a scale tween from the current scale plus the data offset, to the data
			// target. Begin reuses the TweenScale on the body, so it replaces any scale tween
			// still running.
			var anime_data = enemy_arcana_anime_data[in_type].scale_tween_anime_data_;
			tween_scale = UITweener.Begin<TweenScale>(arcana_body.gameObject,anime_data.duration);
			tween_scale.animationCurve = anime_data.tween_anime_;
			tween_scale.style = anime_data.ui_tweener_style_;
			tween_scale.from.x = this.transform.localScale.x + anime_data.tween_from_.x;
			tween_scale.from.y = this.transform.localScale.y + anime_data.tween_from_.y;
			// X と Y の値が逆でした
			tween_scale.to.y = anime_data.tween_to_.x;
			tween_scale.to.x = anime_data.tween_to_.y;
		}
		/// <summary>
		/// 登場演出
		/// </summary>
		public override void EntryAnimation()
		{
			WaitAnimation();
		}

		public void CutEntryAnimation()
		{
		}

		/// <summary>
		/// 攻撃前移動アニメーション
		/// </summary>
		public override void MoveAttackAnimation()
		{
			// Durations are divided by Time.timeScale, and ignoreTimeScale is turned off. At
			// timeScale 2, for example, each tween is given 0.475 s of scaled time.
			tween_pos = UITweener.Begin<TweenPosition>(arcana_body.gameObject,0.95f / Time.timeScale);
			tween_scale = UITweener.Begin<TweenScale>(arcana_body.gameObject,0.95f / Time.timeScale);

			_arcana_body.GetComponent<TweenPosition>().ignoreTimeScale = false;
			_arcana_body.GetComponent<TweenScale>().ignoreTimeScale = false;

			// Normal layout moves the body from y 0 to -150. Reversed, the body starts at -170 and
			// y_offset becomes 150 + (-170) = -20, so it moves from -170 to -20.
			int y_offset = -150;
			int body_position_y = 0;
			if(AppGameData.temporary.arcana_battle_container.battle_environment.reverse || is_reverse){
				body_position_y = -170;
				y_offset = -y_offset + body_position_y;
			}

			// 攻撃前の移動アニメーション
			tween_pos.animationCurve = animation_data.move_attack_pos;
			tween_pos.style = UITweener.Style.Once;
			tween_pos.from.y = body_position_y;
			tween_pos.to.y = 0 + y_offset;

			// Returns to the idle pulse when the move ends.
			tween_pos.onFinished.Add(new EventDelegate(WaitAnimation));

			// From and to are both 1, so the scale stays at 1 whatever the curve returns. This
			// overrides any idle pulse in progress.
			tween_scale.animationCurve = animation_data.move_attack_scale;
			tween_scale.style = UITweener.Style.Once;
			tween_scale.from.x = 1.0f;
			tween_scale.from.y = 1.0f;
			tween_scale.to.y = 1.0f;
			tween_scale.to.x = 1.0f;
			
			float delay = 0.15f;
			effect_arcana.this_transform.localScale = Vector3.one;
			effect_arcana.this_object.SetActive(true);
			// Same effect as AttackAnimation (0.2 and 1.35), but started 0.15 s later instead of
			// 0.01 s.
			effect_arcana.Play(0.2f,1.35f,delay); // 0.2f,1.35f
		}

		public override void AttackAnimation()
		{
			float scale = 1.35f;
			float duration = 0.2f;

			effect_arcana.this_transform.localScale = Vector3.one;
			effect_arcana.this_object.SetActive(true);
			effect_arcana.Play(duration,scale,0.01f);
		}

		/// <summary>
		/// 回避アニメーション
		/// </summary>
		public override void AvoidAnimation()
		{
			// The dodge pops the body from scale 0 up to 1 on the avoid curve. The idle pulse
			// resumes afterwards.
			tween_scale = UITweener.Begin<TweenScale>(arcana_body.gameObject,0.65f / Time.timeScale);
			_arcana_body.GetComponent<TweenScale>().ignoreTimeScale = false;

			tween_scale.animationCurve = animation_data.avoid_scale;
			tween_scale.style = UITweener.Style.Once;
			tween_scale.from.x = 0.0f;
			tween_scale.from.y = 0.0f;
			tween_scale.to.y = 1.0f;
			tween_scale.to.x = 1.0f;

			tween_scale.onFinished.Add(new EventDelegate(WaitAnimation));

			// The balloon is positioned before its text is set, so it appears on the correct side
			// for reversed battles.
			SetBalloonPosition();

			string avoid_text = "回避！";
			arcana_info.ResetText();
			arcana_info.SetText(avoid_text);

			CRI.AtomAudioPlayer.Play("BATTLE_AVOID",false, false);
		}

		/// <summary>
		/// ダメージアニメーション
		/// </summary>
		public override void DamageAnimation()
		{
			// iTween calls WaitAnimation by name on this GameObject when the shake completes. The
			// method name string must therefore match.
			Hashtable shake_param = new Hashtable();
			shake_param.Add("islocal",true);
			shake_param.Add("oncomplete","WaitAnimation");
			shake_param.Add("oncompletetarget",gameObject);

			// Major battles have no body texture, so the background movie player is shaken
			// instead. Both branches use the same amplitude and time.
			if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major)
			{
				shake_param.Add("x",0.06f);
				shake_param.Add("y",0.09f);
				shake_param.Add("time", 0.2f);
				iTween.ShakePosition(battle_.movie_player_back.gameObject,shake_param);
			}
			else
			{
				shake_param.Add("x",0.06f);
				shake_param.Add("y",0.09f);
				shake_param.Add("time", 0.2f);
				iTween.ShakePosition(arcana_body.gameObject,shake_param);

				// 実際のキャラクターをもとに戻す
				arcana_body.gameObject.transform.localScale = Vector3.one;	// 実際のキャラクターをもとに戻す
			}
		}

		/// <summary>
		/// アニメーションの停止
		/// 
		/// InvokeのコールバックからForce系のコールバックに変更
		/// </summary>
		public override void StopAnimation()
		{
			// Begin with duration 0 takes over both tweens. Equal from and to values leave the
			// body where it is at scale 1, which stops the idle pulse.
			tween_pos = UITweener.Begin<TweenPosition>(arcana_body.gameObject,0);
			tween_scale = UITweener.Begin<TweenScale>(arcana_body.gameObject,0);

			tween_pos.from.y = this.transform.position.y;
			tween_pos.to.y = this.transform.position.y;
			tween_pos.style = UITweener.Style.Once;

			tween_scale.style = UITweener.Style.Once;
			tween_scale.from.x = 1.0f;
			tween_scale.from.y = 1.0f;
			tween_scale.to.y = 1.0f;
			tween_scale.to.x = 1.0f;
		}

		public override void SetReverseRotation()
		{
			base.SetReverseRotation();
			if(is_reverse){
				// Turns the body upside down with a 180° turn about z. The non-reversed branch
				// restores identity, so calling this again after switching back undoes it.
				_arcana_body.transform.localRotation = Quaternion.Euler(Vector3.forward * 180);
			}
			else {
				_arcana_body.transform.localRotation = Quaternion.identity;
			}
		}

		/// <summary>
		/// Reversed layout moves the body, HP bar, skill bar and name label to fixed local y
		/// values. The debuff icon and effect parents both move to (0, -10, 0).
		/// </summary>
		public override void SetReversePosition()
		{
			base.SetReversePosition();
			if(is_reverse)
			{
				// 位置情報を取得
				var body_position = _arcana_body.transform.localPosition;
				var hp_position = hp_bar.transform.localPosition;
				var skill_position = skill_bar.transform.localPosition;
				var name_position = name_label.transform.localPosition;

				// 位置情報の変更
				body_position.y = -170;
				hp_position.y = -915;
				skill_position.y = -400;
				name_position.y = -350;
				var debuffParentPos = new Vector3(0, -10, 0);

				// 位置情報を反映
				_arcana_body.transform.localPosition = body_position;
				hp_bar.transform.localPosition = hp_position;
				skill_bar.transform.localPosition = skill_position;
				name_label.transform.localPosition = name_position;
				debuff_effect_obj.transform.parent.localPosition = debuffParentPos;
				debuff_status_sprite.transform.parent.localPosition = debuffParentPos;
			}
		}

		/// <summary>
		/// The is_reverse used here is the parameter, not the inherited field. When reversed, it
		/// returns 0.4 + 0.3 = 0.7 s even if action is false, so callers can wait the same time.
		/// When action is true, the body shrinks from double size to 1. The shake is then delayed
		/// by the scale time, so it starts as the shrink ends.
		/// </summary>
		public float ReverseEncounterAnimation(bool is_reverse, bool action = false)
		{
			if(is_reverse) {
				var scale = 2;
				var scale_time = 0.4f;
				var shake_time = 0.3f;
				var shake_power = 0.12f;

				if(action)
				{
					tween_scale = UITweener.Begin<TweenScale>(_arcana_body.gameObject,scale_time);
					tween_scale.delay = 0.0f;
					tween_scale.style = UITweener.Style.Once;
					tween_scale.from.x = scale;
					tween_scale.from.y = scale;
					tween_scale.to.x = 1.0f;
					tween_scale.to.y = 1.0f;

					Hashtable shake_param = new Hashtable();
					shake_param.Add("x",shake_power);
					shake_param.Add("y",shake_power);
					shake_param.Add("time", shake_time);
					shake_param.Add("delay", scale_time);
					shake_param.Add("islocal",true);
					shake_param.Add("looptype",iTween.LoopType.none);

					iTween.ShakePosition(_arcana_body.gameObject,shake_param);
				}
				return scale_time + shake_time;
			}
			else {
				return 0.0f;
			}
		}

		/// <summary>
		/// Rebuilds display_debuff as 1-based icon numbers. A type id t in the Poison to Bewitching
		/// range gives number t-2, which ChangeDebuffStatus turns back into index t-3.
		/// </summary>
		private void SetDisplayDebuffStatus()
		{
			if(this.parameter.IsDie()){ return; }

			// デバフの表示処理
			display_debuff.Clear();

			// 毒、致死毒、混乱、麻痺、脅し、消失
			for(SkillType i = SkillType.Poison;i<=SkillType.Bewitching;i++)
			{
				if(IsReceiveSkillType(i))
				{
					display_debuff.Add((int)i - 3 + 1);
				}
			}

			// 攻撃力低下
			int debuff_count = (from skill in SkillManager.GetResaveSkills(parameter.t_receive_skills,SkillType.PowDown) select skill).Count();
			// Stacks are capped at two. A count of 1 or 2 gives number 9 or 10 here, and 11 or 12
			// for defence below.
			debuff_count = Mathf.Clamp(debuff_count, 0, 2);
			if(debuff_count > 0)
			{
				// 19 が Ⅰ で 20 が Ⅱ なので、それに合わせて計算
				display_debuff.Add(8 + debuff_count);
			}

			// 防御力低下
			debuff_count = (from skill in SkillManager.GetResaveSkills(parameter.t_receive_skills,SkillType.DefDown) select skill).Count();
			debuff_count = Mathf.Clamp(debuff_count, 0, 2);
			if(debuff_count > 0)
			{
				// 20 が Ⅰ で 21 が Ⅱ なので、それに合わせて計算
				display_debuff.Add(10 + debuff_count);
			}
		}

		/// <summary>
		/// HP at or below zero turns off both is_active and forcing, so the first branch below
		/// hides all debuff icons for a defeated arcana.
		/// </summary>
		public override void ChangeDisplayStatus(bool is_active, bool forcing = false, float add_time = 0.0f)
		{
			if(this.parameter == null){
				return;
			}

			if(parameter.GetTempHp() <= 0){
				is_active = false;
				forcing = false;
			}

			
//			ステータス再読み込みし過ぎて処理が重い
//			アニメーションで代替する

			float deltaTime = Time.deltaTime;
			// Returns early only when the frame took longer than a second (FPS under 1) and the
			// delay has not run out. At deltaTime 0.016, FPS is 62.5 and processing continues.
			float FPS = 1/deltaTime;
			// add_time lets callers use up the delay faster than the real frame time.
			status_delay_time -= deltaTime + add_time;

			if(FPS < 1.0f && status_delay_time > 0.0f){
				return;
			}

			if(!is_active && !forcing) {
				// 表示フラグが false でスキル数も加味した場合のみ
				debuff_status_sprite.gameObject.SetActive(false);
				debuff_effect_obj.SetActive(false);
				for(int i = 0;i<debuff_status_obj.Length;i++){
					debuff_status_obj[i].gameObject.SetActive(false);
				}

			} else if(parameter.GetTempHp() <= 0){
	            // デバフのステータス
	            debuff_status_sprite.alpha = 1.0f;
	            debuff_status_sprite.gameObject.SetActive(true);

				// デバフのエフェクト も 表示
				debuff_effect_obj.SetActive(true);

				// 死亡を適用
				ChangeDebuffStatus(8);
			} else if(display_debuff.Count <= 0){
	            // デバフのステータス
	            debuff_status_sprite.gameObject.SetActive(false);

				// デバフのエフェクト は 非表示
				debuff_effect_obj.SetActive(false);
				for(int i = 0;i<debuff_status_obj.Length;i++){
					debuff_status_obj[i].gameObject.SetActive(false);
				}
			}
			else if(display_debuff.Count >=1){

				// Only a forcing call rebuilds the debuff icons. A non-forcing call with debuffs
				// present leaves the icons as they are.
				if(forcing){		//強制で見せる必要があるときは一回リセットする
					
					//このタイミングもスキルリストを再取得しておかないと実際の表示の際に表示数が合わない為再取得しておく
					SetDisplayDebuffStatus();

					for(int i = 0;i<debuff_status_effects.Count;i++){
						debuff_status_effects[i].SetActive(false);
					}

					for(int i = 0;i<debuff_status_obj.Length;i++){
						debuff_status_obj[i].gameObject.SetActive(false);
					}

					// ViewPriority keeps DebuffTypeList order, limited to the types the arcana
					// currently has. Its Count is passed on as the number of slots to lay out.
					ViewPriority.Clear();
					for(int i = 0;i<DebuffTypeList.Count;i++){
						if(parameter.t_receive_skills.Exists(s=>s.type == (int)DebuffTypeList[i])){
							ViewPriority.Add(DebuffTypeList[i]);
						}
					}

					for(int i = 0;i<display_debuff.Count;i++){
						// display_debuff values are 1-based, hence the -1 to index the icon array.
						debuff_status_obj[display_debuff[i] - 1].gameObject.SetActive(true);
						ChangeDebuffStatus(display_debuff[i],ViewPriority.Count,0);
					}

					debuff_effect_obj.SetActive(true);
				}
			}

			// バフの表示処理
			if(!is_active && !forcing) {
				// 表示フラグが false でスキル数も加味した場合のみ
				buff_status_sprite.gameObject.SetActive(false);
			} else if(parameter.GetTempHp() <= 0 || display_buff.Count <= 0) {
				// 戦闘不能になっている!
				buff_status_sprite.gameObject.SetActive(false);
			} else if(status_delay_time <= 0.0f) {
				// Each time the delay runs out, the visible buff advances by one and wraps. With
				// three buffs the sequence is 0, 1, 2, 0.
				current_display_buff ++;
				if(current_display_buff >= display_buff.Count) {
					current_display_buff = 0;
				}
				ChangeBuffStatus(display_buff[current_display_buff]);
				buff_status_sprite.gameObject.SetActive(true);
				buff_status_sprite.alpha = 1.0f;
			}

			// Resetting only after the delay has run out means the buff rotation and the
			// frame-time check share the same 1.5 s cycle.
			if(status_delay_time <= 0.0f) {
				status_delay_time = status_update_time;
			}
		}

		/// <summary>
		/// Shows the icons a predicted list of skill type ids would produce, without reading
		/// parameter. A repeated id counts as an extra stack. A null or empty list returns before
		/// anything is cleared, so the previous icons stay visible.
		/// </summary>
		public override void ChangeDisplayStatusProphecy(List<int> receive_skills)
		{
			if(receive_skills == null || receive_skills.Count <= 0){ return; }
			
			// デバフの表示処理
			display_debuff.Clear();
			display_buff.Clear();

			// 毒、致死毒、混乱、麻痺、脅し、消失
			for(SkillType i = SkillType.Poison;i<=SkillType.Bewitching;i++){
				if(receive_skills.Exists(s=>s == (int)i)){
					display_debuff.Add((int)i - 3 + 1);
				}
			}

			// 攻撃力低下
			int debuff_count = (from skill in receive_skills where skill == (int)SkillType.PowDown select skill).Count();
			debuff_count = Mathf.Clamp(debuff_count, 0, 2);
			if(debuff_count > 0){
				// 19 が Ⅰ で 20 が Ⅱ なので、それに合わせて計算
				display_debuff.Add(8 + debuff_count);
			}

			// 防御力低下
			debuff_count = (from skill in receive_skills where skill == (int)SkillType.DefDown select skill).Count();
			debuff_count = Mathf.Clamp(debuff_count, 0, 2);
			if(debuff_count > 0){
				// 20 が Ⅰ で 21 が Ⅱ なので、それに合わせて計算
				display_debuff.Add(10 + debuff_count);
			}

			// バフの表示処理
			if(receive_skills.Exists(s=>s == (int)SkillType.BP)){
				// Buff numbers come from a base plus the clamped stack count. BP is 0, PowUp 13 or
				// 14, DefUp 15 or 16, SpUp 17 or 18, HitUp 19 or 20, AvoidUp 21 or 22, and
				// Inspiration 23 or 24.
				display_buff.Add((int)0);
			}
			// 攻撃アップ
			int buff_count = (from skill in receive_skills where skill == (int)SkillType.PowUp select skill).Count();
			buff_count = Mathf.Clamp(buff_count, 0, 2);
			if(buff_count > 0){
				// 26 が 攻撃Ⅰ で 27 が 攻撃Ⅱ なので、それに合わせて計算
				display_buff.Add(12 + buff_count);
			}

			// 防御アップ
			buff_count = (from skill in receive_skills where skill == (int)SkillType.DefUp select skill).Count();
			buff_count = Mathf.Clamp(buff_count, 0, 2);
			if(buff_count > 0){
				// 27 が 防御Ⅰ で 28 が 防御Ⅱ なので、それに合わせて計算
				display_buff.Add(14 + buff_count);
			}

			// 精神アップ
			buff_count = (from skill in receive_skills where skill == (int)SkillType.SpUp select skill).Count();
			buff_count = Mathf.Clamp(buff_count, 0, 2);
			if(buff_count > 0){
				// 28 が 防御Ⅰ で 29 が 防御Ⅱ なので、それに合わせて計算
				display_buff.Add(16 + buff_count);
			}

			// 知力アップ
			buff_count = (from skill in receive_skills where skill == (int)SkillType.HitUp select skill).Count();
			buff_count = Mathf.Clamp(buff_count, 0, 2);
			if(buff_count > 0){
				// 30 が 防御Ⅰ で 31 が 防御Ⅱ なので、それに合わせて計算
				display_buff.Add(18 + buff_count);
			}

			// 精神アップ
			buff_count = (from skill in receive_skills where skill == (int)SkillType.AvoidUp select skill).Count();
			buff_count = Mathf.Clamp(buff_count, 0, 2);
			if(buff_count > 0){
				// 28 が 防御Ⅰ で 29 が 防御Ⅱ なので、それに合わせて計算
				display_buff.Add(20 + buff_count);
			}

			// 鼓舞の場合
			buff_count = (from skill in receive_skills where skill == (int)SkillType.Inspiration select skill).Count();
			buff_count = Mathf.Clamp(buff_count, 0, 2);
			if(buff_count > 0){
				// 32 が 防御Ⅰ で 33 が 防御Ⅱ なので、それに合わせて計算
				display_buff.Add(22 + buff_count);
			}

			// Unlike ChangeDisplayStatus, there is no forcing or delay check here. Debuff icons
			// are rebuilt and the buff advances one step on every call.
			if(display_debuff.Count <= 0) {
				// 表示フラグが false で、スキルが１つも登録していないか戦闘不能の場合は非表示
				debuff_status_sprite.gameObject.SetActive(false);

				// デバフのエフェクト も 非表示
				debuff_effect_obj.SetActive(false);

				for(int i = 0;i<debuff_status_obj.Length;i++){
					debuff_status_obj[i].gameObject.SetActive(false);
				}
			} else {

				for(int i = 0;i<debuff_status_effects.Count;i++){
					debuff_status_effects[i].SetActive(false);
				}

				for(int i = 0;i<debuff_status_obj.Length;i++){
					debuff_status_obj[i].gameObject.SetActive(false);
				}

				ViewPriority.Clear();
				for(int i = 0;i<DebuffTypeList.Count;i++){
					if(receive_skills.Exists(s=>s == (int)DebuffTypeList[i])){
						ViewPriority.Add(DebuffTypeList[i]);
					}
				}

				for(int i = 0;i<display_debuff.Count;i++){
					debuff_status_obj[display_debuff[i] - 1].gameObject.SetActive(true);
					ChangeDebuffStatusProphecy(display_debuff[i],ViewPriority.Count,0);
				}

				debuff_effect_obj.SetActive(true);
			}

			if(display_buff.Count <= 0) {
				// 表示フラグが false だが、スキルが１つ以上登録している場合は即座に表示！
				buff_status_sprite.gameObject.SetActive(false);
			} else {
				current_display_buff ++;
				if(current_display_buff >= display_buff.Count) {
					current_display_buff = 0;
				}
				ChangeBuffStatus(display_buff[current_display_buff]);
				buff_status_sprite.gameObject.SetActive(true);
				buff_status_sprite.alpha = 1.0f;
			}

		}

		/// <summary>
		/// Places one debuff icon. args1 is the total slot count, and 0 means nothing to place. The
		/// icon's slot is the index of its debuff type in ViewPriority, and a type not in the list
		/// is skipped.
		/// </summary>
		public override void ChangeDebuffStatusProphecy(int index, int args1 = 0,int args2 = 0){
			if(args1 == 0){ return; }

			index -- ;//リストの何番目かを探している為0から数える。表示の為に0は消しておく

			int ViewPriorityIndex = -1;

			switch(index){
				case 0:
					ViewPriorityIndex = ViewPriority.IndexOf(SkillType.Poison);
					break;
				case 1:
					ViewPriorityIndex = ViewPriority.IndexOf(SkillType.DeadlyPoison);
					break;
				case 2:
					ViewPriorityIndex = ViewPriority.IndexOf(SkillType.Paralysis);
					break;
				case 3:
					ViewPriorityIndex = ViewPriority.IndexOf(SkillType.Threat);
					break;
				case 4:
					ViewPriorityIndex = ViewPriority.IndexOf(SkillType.Sleep);
					break;
				case 5:
					ViewPriorityIndex = ViewPriority.IndexOf(SkillType.Curse);
					break;
				case 6:
					ViewPriorityIndex = ViewPriority.IndexOf(SkillType.Bewitching);
					break;
				case (int)DebugStatusType.PowDown1:
					ViewPriorityIndex = ViewPriority.IndexOf(SkillType.PowDown);
					break;
				case (int)DebugStatusType.PowDown2:
					ViewPriorityIndex = ViewPriority.IndexOf(SkillType.PowDown);
					break;
				case (int)DebugStatusType.DefDown1:
					ViewPriorityIndex = ViewPriority.IndexOf(SkillType.DefDown);
					break;
				case (int)DebugStatusType.DefDown2:
					ViewPriorityIndex = ViewPriority.IndexOf(SkillType.DefDown);
					break;
			}

			if(ViewPriorityIndex < 0){
				return;
			}

			//出す数。-1で割ることで中心に持っていく
			//0〜5までのリストの指定位置を取得しずらすことで中央に持っていく
			float viewX = 0;
			float viewY = 0;
			float PowDownWay = 0;
			// At most four icons fit in a row. Slots from 4 upward move to a second row 40 lower,
			// with both slot and count reduced by 4. The first row's count is capped at 4.
			if(ViewPriorityIndex > 3){
				ViewPriorityIndex -= 4;
				args1 -= 4;
				PowDownWay = -40;
			}else{
				if(args1 > 4 && ViewPriorityIndex < 4){
					args1 = 4;//見やすくするため補正
				}
			}

			debuff_status_obj[index].gameObject.transform.localPosition = InitPos[index];
			// The offset term is computed in int before it is stored as float. With 3 slots it is
			// (2*-80)/2 = -80, giving x = -80, 0, 80. With 6 slots the first row uses count 4,
			// giving x = -120, -40, 40, 120. The second row uses count 2, giving x = -40 and 40.
			viewX = (args1 - 1) * -80 / 2 + ViewPriorityIndex * 80;
			viewY = InitPos[index].y + PowDownWay;//さ六　7のときは右から進む

			// The matching effect object moves only when the index is inside the effect list and
			// the entry is non-null.
			if(index >= 0 && index < debuff_status_effects.Count){
				if(debuff_status_effects[index] != null){
					debuff_status_effects[index].gameObject.transform.localPosition = new Vector3(viewX,viewY,0);
					debuff_status_effects[index].SetActive(true);
				}
			}
			debuff_status_obj[index].gameObject.transform.localPosition = new Vector3(viewX,viewY,0);
		}

		/// <summary>
		/// Hides every debuff effect and icon without changing display_debuff or ViewPriority.
		/// </summary>
		public override void ChangeDebuffStatusProphecyReset(){

			for(int i = 0;i<debuff_status_effects.Count;i++){
				debuff_status_effects[i].SetActive(false);
			}

			for(int i = 0;i<debuff_status_obj.Length;i++){
				debuff_status_obj[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Same layout as ChangeDebuffStatusProphecy. Each case also requires the arcana to
		/// currently hold a received skill of that type id, and reads its turn count. If no such
		/// skill is found, the slot stays -1 and nothing moves.
		/// </summary>
		public override void ChangeDebuffStatus(int index, int args1 = 0,int args2 = 0){
			if(args1 == 0){ return; }

			index -- ;//リストの何番目かを探している為0から数える。表示の為に0は消しておく

			SkillData sd = new SkillData();//ターン数取得に使用
			int turn = 0;
			int ViewPriorityIndex = -1;

			switch(index){
				case 0:
					// Index and type id differ by 3 for the single-level debuffs, for example
					// index 0 with type 3. Both attack-down levels check type 19, and both
					// defence-down levels check type 20.
					if(parameter.t_receive_skills.Exists(s=>s.type == 3)){
						sd = parameter.t_receive_skills.Where(s=>s.type == 3).First();
						turn = sd.turn;
						ViewPriorityIndex = ViewPriority.IndexOf(SkillType.Poison);
					}
					break;
				case 1:
					if(parameter.t_receive_skills.Exists(s=>s.type == 4)){
						sd = parameter.t_receive_skills.Where(s=>s.type == 4).First();
						turn = sd.turn;
						ViewPriorityIndex = ViewPriority.IndexOf(SkillType.DeadlyPoison);
					}
					break;
				case 2:
					if(parameter.t_receive_skills.Exists(s=>s.type == 5)){
						sd = parameter.t_receive_skills.Where(s=>s.type == 5).First();
						turn = sd.turn;
						ViewPriorityIndex = ViewPriority.IndexOf(SkillType.Paralysis);
					}
					break;
				case 3:
					if(parameter.t_receive_skills.Exists(s=>s.type == 6)){
						sd = parameter.t_receive_skills.Where(s=>s.type == 6).First();
						turn = sd.turn;
						ViewPriorityIndex = ViewPriority.IndexOf(SkillType.Threat);
					}
					break;
				case 4:
					if(parameter.t_receive_skills.Exists(s=>s.type == 7)){
						sd = parameter.t_receive_skills.Where(s=>s.type == 7).First();
						turn = sd.turn;
						ViewPriorityIndex = ViewPriority.IndexOf(SkillType.Sleep);
					}
					break;
				case 5:
					if(parameter.t_receive_skills.Exists(s=>s.type == 8)){
						sd = parameter.t_receive_skills.Where(s=>s.type == 8).First();
						turn = sd.turn;
						ViewPriorityIndex = ViewPriority.IndexOf(SkillType.Curse);
					}
					break;
				case 6:
					if(parameter.t_receive_skills.Exists(s=>s.type == 9)){
						sd = parameter.t_receive_skills.Where(s=>s.type == 9).First();
						turn = sd.turn;
						ViewPriorityIndex = ViewPriority.IndexOf(SkillType.Bewitching);
					}
					break;
				case (int)DebugStatusType.PowDown1:
					if(parameter.t_receive_skills.Exists(s=>s.type == 19)){
						sd = parameter.t_receive_skills.Where(s=>s.type == 19).First();
						turn = sd.turn;
						ViewPriorityIndex = ViewPriority.IndexOf(SkillType.PowDown);
					}
					break;
				case (int)DebugStatusType.PowDown2:
					if(parameter.t_receive_skills.Exists(s=>s.type == 19)){
						sd = parameter.t_receive_skills.Where(s=>s.type == 19).First();
						turn = sd.turn;
						ViewPriorityIndex = ViewPriority.IndexOf(SkillType.PowDown);
					}
					break;
				case (int)DebugStatusType.DefDown1:
					if(parameter.t_receive_skills.Exists(s=>s.type == 20)){
						sd = parameter.t_receive_skills.Where(s=>s.type == 20).First();
						turn = sd.turn;
						ViewPriorityIndex = ViewPriority.IndexOf(SkillType.DefDown);
					}
					break;
				case (int)DebugStatusType.DefDown2:
					if(parameter.t_receive_skills.Exists(s=>s.type == 20)){
						sd = parameter.t_receive_skills.Where(s=>s.type == 20).First();
						turn = sd.turn;
						ViewPriorityIndex = ViewPriority.IndexOf(SkillType.DefDown);
					}
					break;
			}

			if(ViewPriorityIndex < 0){
				return;
			}

			//出す数。-1で割ることで中心に持っていく
			//0〜5までのリストの指定位置を取得しずらすことで中央に持っていく
			float viewX = 0;
			float viewY = 0;
			float PowDownWay = 0;
			if(ViewPriorityIndex > 3){
				ViewPriorityIndex -= 4;
				args1 -= 4;
				PowDownWay = -40;
			}else{
				if(args1 > 4 && ViewPriorityIndex < 4){
					args1 = 4;//見やすくするため補正
				}
			}

			// The position is reset first, but only InitPos y is kept. The x value is recomputed
			// from the slot.
			debuff_status_obj[index].gameObject.transform.localPosition = InitPos[index];
			viewX = (args1 - 1) * -80 / 2 + ViewPriorityIndex * 80;
			viewY = InitPos[index].y + PowDownWay;//さ六　7のときは右から進む

			if(index >= 0 && index < debuff_status_effects.Count){
				if(debuff_status_effects[index] != null){
					debuff_status_effects[index].gameObject.transform.localPosition = new Vector3(viewX,viewY,0);
					debuff_status_effects[index].SetActive(true);
				}
			}

			debuff_status_obj[index].gameObject.transform.localPosition = new Vector3(viewX,viewY,0);
		}

		/// <summary>
		/// 技が使用可能な場合にマーカーの表示を行う
		/// </summary>
		/// <remarks>
		/// instance が存在しない場合や false で走らないため
		/// </remarks>
		public override void ActiveUseSkillIcon(bool active)
		{
			// A dead arcana or a finished battle hides the marker. Otherwise, turning it on while
			// hidden shows it at once in auto battle with the skill bar enabled. In every other
			// case it starts the one-second polling in CheckSkillBarValue.
			base.ActiveUseSkillIcon(active);

			bool is_auto = battle_.auto_battle;
			
			bool is_finish = battle_.battle_finish;

			if(parameter.IsDie() || is_finish) {
				skill_max_ef.SetActive(false);
				if(uipanel){
					uipanel.Refresh();
				}
			}
			else if(active && !skill_max_ef.activeSelf){
				if(is_auto && skill_bar.enabled)
				{
					skill_max_ef.SetActive(true);
				}
				else if(!parameter.IsDie()){
					Invoke("CheckSkillBarValue",1.0f);
				}
			}
		}

		public override void ActiveSkillMaxIcon(bool active,bool use_skill = false)
		{
			// The base class receives GetUseSkillActivate() rather than the use_skill argument. In
			// auto battle the marker is shown and polling also starts.
			base.ActiveSkillMaxIcon(active, GetUseSkillActivate());

			bool is_auto = battle_.auto_battle;

			bool is_finish = battle_.battle_finish;
			
			if(parameter.IsDie() || is_finish) {
				skill_max_ef.SetActive(false);
				if(uipanel){
					uipanel.Refresh();
				}
			}
			else if(active && !skill_max_ef.activeSelf){
				if(is_auto && skill_bar.enabled)
				{
					skill_max_ef.SetActive(true);
					Invoke("CheckSkillBarValue",1.0f);
				}
				else if(!parameter.IsDie()){
					Invoke("CheckSkillBarValue",1.0f);
				}
			}
		}

		/// <summary>
		/// 技が使用可能かチェックし
		/// 顔アイコンの変化を逐次確認する（自動の際のみ）
		/// </summary>
		private void CheckSkillBarValue()
		{
			// Reschedules itself every second in both branches until battle_finish becomes true.
			// It shows the marker once the bar is full, but never hides it.
			bool is_finish = battle_.battle_finish;

			if(is_finish) {
				skill_max_ef.SetActive(false);
				if(uipanel){
					uipanel.Refresh();
				}
				return;
			}

			if(skill_bar.enabled && skill_bar.value >= 1.0f)
			{
				skill_max_ef.SetActive(true);
				Invoke("CheckSkillBarValue",1.0f);
			}
			else
			{
				//変化する見込みがある時は走らせる
				Invoke("CheckSkillBarValue",1.0f);
			}
		}
			
		/// <summary>
		/// One-shot check that shows the marker when the enabled bar is full and hides it
		/// otherwise. UpdateSkillBarValue runs it after the given delay.
		/// </summary>
		private void CheckSkillBarValueCurrent()
		{

			if(skill_bar.enabled && skill_bar.value >= 1.0f)
			{
				skill_max_ef.SetActive(true);
			}
			else
			{
				skill_max_ef.SetActive(false);

				if(uipanel){
					uipanel.Refresh();
				}

			}
		}

		public void UpdateSkillBarValue(float delay)
		{
			Invoke("CheckSkillBarValueCurrent",delay);
		}

		/// <summary>
		/// クリティカル演出
		/// </summary>
		public override void PlayCritical()
		{
			// CriticalFlash runs now and again 0.08 s later. The two toggles turn the white fade
			// on, then off, and leave flash_ as it was. The sound follows at 0.1 s.
			base.PlayCritical();
			CRI.AtomAudioPlayer.Play("BATTLE_CRITICAL_BEFORE", false, false);
            CriticalFlash();
			Invoke("CriticalSE",0.1f);
			Invoke("CriticalFlash",0.08f);
		}

		/// <summary>
		/// 死亡処理（素材変更、移動停止＆演出設定）
		/// </summary>
		/// <param name="isDie">是非が</param>
		public override void Die(bool isDie){
			if(this.parameter == null){
				return;
			}

			// In Major battles neither the base death logic nor the material change runs.
			if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major){
				return;
			}

			base.Die(isDie);
			SetDieMatelial(isDie);
			effect_arcana.SetDieMode(isDie,_arcana_body.transform.position,false);

			// Keeps a reversed body at y -170 after death, as in SetReversePosition.
			if(is_reverse){
				var body_position = _arcana_body.transform.localPosition;
				body_position.y = -170;
				_arcana_body.transform.localPosition = body_position;
			}
		}

		/// <summary>
		/// Death starts the delayed monochrome coroutine. Revival sets the shader back to full
		/// colour straight away.
		/// </summary>
		public override void SetDieMatelial(bool is_die)
		{
			if(is_die)
			{
				//アルカナが消失した時
				StartCoroutine(DieAnimation());
			}
			else
			{
				// モノトーンを戻す
				_arcana_body.material.SetFloat("_MonoToneOn",0);
				_arcana_body.material.SetFloat("_ToneVolume",1);
				_arcana_body.material.SetFloat("_CutOut",1);
				_arcana_body.material.SetFloat("_AlphaRange",1);

				// (シェイダーの貼り方が悪く)  Depth の値を変更しないと表示されないので一時的に書く
                _arcana_body.depth += 1;
				_arcana_body.depth -= 1;
				_arcana_body.Update();
				_arcana_body.MarkAsChanged();
			}
		}

		/// <summary>
		/// Needs _controller set by SetControllerInstance, because the wait length comes from it.
		/// The death sound plays before the wait, and the greyscale switch comes after it.
		/// </summary>
		private IEnumerator DieAnimation()
		{
			// デスボイスを出す
			if(AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major){
				CRI.AtomAudioPlayer.Play("BATTLE_ENEMY_MAJOR_DIE", false, false);
			}
			else {
				CRI.AtomAudioPlayer.Play("BATTLE_ENEMY_MINOR_DIE", false, false);
			}

			// コントローラーで制御するので... 遅延はその分考慮
			yield return new WaitForSeconds(_controller.lastshot_waittime);

			// モノトーンをOne(　白黒　)　にする
			_arcana_body.material.SetFloat("_MonoToneOn",1);
			_arcana_body.material.SetFloat("_ToneVolume",1);
			_arcana_body.material.SetFloat("_CutOut",1);
			_arcana_body.material.SetFloat("_AlphaRange",1);
			
			// (シェイダーの貼り方が悪く)  Depth の値を変更しないと表示されないので一時的に書く
			_arcana_body.depth += 1;
			_arcana_body.depth -= 1;
			_arcana_body.Update();
			_arcana_body.MarkAsChanged();
		}

		/// <summary>
		/// 画像の読み込み
		/// </summary>
		public IEnumerator LoadTex(){

			// Major battles use no body texture and only size the widget to 240.
			if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major){
				yield return true;
				_arcana_body.mainTexture = null;
				_arcana_body.SetDimensions(MajorTexSize,MajorTexSize);
			}
			else{

				// 通常アルカナの場合
				string tex_name = GameSystem.arcana_manager.GetArcanaUpSpriteName(arcana.id);
				yield return GameSystem.instance.StartCoroutine(GameSystem.binder.LoadFile(GameSystem.instance, tex_name));
				// Created at 0×0. LoadImage resizes it to the decoded image.
				tex_ = new Texture2D(0, 0, TextureFormat.ARGB32, false);
				tex_.name = "EnemyArcana" + tex_name;

				tex_.LoadImage(GameSystem.binder.load_files[tex_name]);
				GameSystem.binder.RemoveFile(tex_name);
				_arcana_body.mainTexture = (Texture)tex_;
				_arcana_body.SetDimensions(TexSize, TexSize);

				// The effect's UITexture shares the same texture. It is drawn one depth above the
				// body at the body's size, so effects overlay the portrait exactly.
				var effect_enemy_texture_ = effect_arcana.GetComponent<UITexture>();
				effect_enemy_texture_.mainTexture = (Texture)tex_;
				effect_enemy_texture_.depth = _arcana_body.depth + 1;
				effect_enemy_texture_.SetDimensions(_arcana_body.width,_arcana_body.height);
				effect_arcana.arcana_texture = effect_enemy_texture_;

				GameSystem.binder.RemoveFile(tex_name);
				// Puts the material into its living, full-colour state once the texture is in
				// place.
				SetDieMatelial(false);
			}
		}

		/// <summary>
		/// 捕獲専用のエフェクトをかける
		/// </summary>
		/// <param name="time"> かける時間 </param>
		public void NewCaptureEffect(float time)
		{
			StartCoroutine(NewCaptureEffectCoroutine(time));
		}

		/// <summary>
		/// elapse starts at time and drops by deltaTime*time each frame, so the effect lasts about
		/// one second whatever time is. Progress is 1-(elapse/time)². At the halfway point that
		/// gives 1-0.25 = 0.75, so the change is fastest at the start. Alpha, y and scale all
		/// follow this one progress value.
		/// </summary>
		private IEnumerator NewCaptureEffectCoroutine(float time)
		{
			Transform trans = arcana_body.transform;
			float from_y = trans.localPosition.y;
			float to_y = -30.0f;
			float from_a = 1;
			float to_a = 0;
			float from_scale = trans.localScale.y;
			float to_scale = 1.75f;

			int cnt = 0;

			float elapse = time;
			while(0 <= elapse)
			{
				elapse -= Time.deltaTime * time;
				float scale_time = 1.0f - (elapse / time) * (elapse / time);
				arcana_body.alpha = from_a + (to_a - from_a) * scale_time;
				arcana_body.material.SetFloat("_AlphaRange",arcana_body.alpha);

				Vector3 pos = trans.localPosition;
				pos.y = from_y + (to_y - from_y) * scale_time;
				trans.localPosition = pos;

				Vector3 scale = trans.localScale;
				scale.x = from_scale + (to_scale - from_scale) * scale_time;
				scale.y = from_scale + (to_scale - from_scale) * scale_time;
				trans.localScale = scale;

				// 消えなかった場合に消える様に
				arcana_body.depth += 1;
				arcana_body.depth -= 1;

				cnt++;
				// アプリケーションが落ちない様に一定回数処理したら見捨てる
				if(cnt > 90){ break; } 
				yield return 0;
			}
			arcana_body.enabled = false;
		}

		/// <summary>
		/// フレーム毎に呼び出す処理
		/// </summary>
		protected override void OnUpdate()
		{
			// Skips the base update too until parameter is assigned.
			if(this.parameter == null){
				return;
			}

			base.OnUpdate();

			// skill_maxと同時にボタンも有効にさせる
			if(GetSkillMax()){
				// Edge-triggered: the balloon and the SkillMax notice appear only on the frame the
				// skill becomes maxed. The flag resets whenever the skill is no longer maxed.
				if(!is_skill_max_){

					is_skill_max_ = true;

					// 吹き出しを表示する
					this.SetBalloonPosition();

					arcana_info.SkillMax();
				}

			}
			else {
				is_skill_max_ = false;
			}

		}

		/// <summary>
		/// クリティカル演出用フラッシュ
		/// </summary>
		private void CriticalFlash()
		{
			// Each call flips the flash. The first call of a pair fades to white, and the second
			// call removes the fade.
			flash_ = !flash_;

			if(flash_){
				Color color = new Color(1.0f,1.0f,1.0f);
				GameSystem.fade_controller.FadeOn(1000, 0.5f, color);
			} else {
				GameSystem.fade_controller.FadeOff();
			}
		}

		/// <summary>
		/// クリティカル演出用SE
		/// </summary>
		private void CriticalSE(){
			CRI.AtomAudioPlayer.Play("BATTLE_ENEMY_CRITICAL",false, false);
		}

		/// <summary>
		/// 吹き出し位置設定
		/// </summary>
		private void SetBalloonPosition()
		{
			// Reversed layouts flip the balloon and put it below the body at y -120. Otherwise it
			// sits above at y 250.
			if(AppGameData.temporary.arcana_battle_container.battle_environment.reverse || is_reverse){
				arcana_info.Reverse();
				arcana_info.SetPosition(new Vector3(0.0f,-120.0f,0.0f));
			}
			else{
				arcana_info.ReReverse();
				arcana_info.SetPosition(new Vector3(0.0f,250.0f,0.0f));
			}
		}
		public void SetControllerInstance(ArcanaBattleController controller_){
			_controller = controller_;
		}

		/// <summary>
		/// 破棄処理
		/// </summary>
		protected override void OnDestroy()
		{
			// The texture made in LoadTex was created at runtime and is not freed with this
			// object, so it is destroyed here. The effect's UITexture was sharing it.
			base.OnDestroy();

			if(tex_ != null){
				Object.Destroy(tex_);
			}
			tex_ = null;
			_arcana_body = null;
			_week_sprite = null;
			enemy_arcana_anime_data = null;
			arcana_info = null;
		}
	}
}
