/*
 * Drives one arcana card on the battle screen: its entry, attack, dodge and hit animations, a
 * greyed-out look when dead, and the icons for skill use, full skill and critical hits.
 * Preparation must run first, because it stores the tweens, the parent panel, a private copy of
 * the card's material and the frame sprites that later calls use. Two methods change the look
 * between alive and dead (SetDieMatelial and UpdateMatelial); both set shader values on the card
 * texture and swap the atlas on the frame sprites. Each frame, OnUpdate watches for the skill
 * gauge reaching full and refreshes the parent panel at a fixed interval.
 */
using UnityEngine;
using Academy.Arcana;
using System.Collections;
using System.Collections.Generic;

namespace Academy.ArcanaBattle
{
	//==========================================================
	/// <summary>
	/// アルカナ情報
	/// </summary>
	//==========================================================
	[AddComponentMenu("ArcanaBattle/ArcanaCardObject")]
	public class ArcanaCardObject : ArcanaObject
	{
		// 初期位置
		private Vector3				default_pos;

		/// <summary>
		/// The card widget that every animation, death-look and frame-atlas step acts on.
		/// </summary>
		[SerializeField]
		private BattleArcanaIcon	card;

		[SerializeField]
		private GameObject			arrow;

		/// <summary>
		/// Its active state is the skill-use flag itself: GetUseSkillActivate returns activeSelf,
		/// so hiding this object clears the flag.
		/// </summary>
		[SerializeField]
		private GameObject	use_skill_obj;

		[SerializeField]
		private ArcanaInfomation	arcana_info;

		[SerializeField]
		private GameObject	skill_object;

		[SerializeField]
		private GameObject	hp_object;

		[SerializeField]
		private GameObject	name_object;

		[SerializeField]
		private BoxCollider	card_collider;

		[SerializeField]
		private GameObject	critical_obj;

		[SerializeField]
		private UIAtlas		atlas_;

		/// <summary>
		/// Set as the atlas of every frame sprite while the card is dead; atlas_ is put back when
		/// it is alive.
		/// </summary>
		[SerializeField]
		private UIAtlas		mono_atlas_;
		/// <summary>
		/// Created by LoadArousalTexture and destroyed by ArousalTextureDestry, which OnDestroy
		/// also calls.
		/// </summary>
		public Texture2D	arousal_texture_;

		// バトルシーン開始時出現するバナー用
		private float				old_position_y_;

		// スキルMAX状態か
		private bool is_skill_max_ = false;

		// カード枠
		private List<UISprite>		card_frame;

		//DX対応
		private UIPanel parrentUIPanel;

		private bool arcana_is_die_update = false;
		private bool arcana_is_die = false;

		/// <summary>
		/// Seconds since the last refresh of the parent panel; OnUpdate refreshes the panel once
		/// this exceeds refreshTime, then resets it to zero.
		/// </summary>
		private float currentWait = 0.0f;
		private float refreshTime = 2.0f;

		// DX対応
		private bool is_call_Support = false;	// サポート使用済み判定

		/// <summary>
		/// World y of this object, recorded by StatusObjectOn and ActiveStatusAnimation.
		/// </summary>
		public float old_position_y				{ get{ return old_position_y_; } }

		public BattleArcanaIcon arcana_card	{ get{ return card; } }

		/// <summary>
		/// The status objects and the collider stay hidden until the entry tween finishes;
		/// SetOnFinished then calls StatusObjectOn to show them.
		/// </summary>
		public override void Preparation( ArcanaBattleController in_controller )
		{
			base.Preparation( in_controller );

			card.gameObject.GetComponent<TweenPosition>().ignoreTimeScale = false;

			// SetDieMatelial and OnUpdate call Refresh on the panel stored here, so this lookup
			// must come before the SetDieMatelial(false) call at the end.
			GameObject card_base_gameobj = this.transform.parent.gameObject;
			if (card_base_gameobj)
			{
				parrentUIPanel = card_base_gameobj.transform.GetComponent<UIPanel>();
			}

			tween_pos		= card.gameObject.GetComponent<TweenPosition>();
			tween_scale		= card.gameObject.GetComponent<TweenScale>();
			// In a reversed battle the card is first moved 20 units down in world space.
			if( AppGameData.temporary.arcana_battle_container.battle_environment.reverse )
			{
				Vector3		pos	= card.transform.position;
				card.transform.position	= new Vector3( pos.x, (pos.y - 20), pos.z );
			}

			InterfaceDisplay( false );
			ActiveStatusObject( false );	//DX対応 非表示
			SetColliderEnable( false );		//DX対応 閉じる
			tween_pos.SetOnFinished( StatusObjectOn );

			// Gives this card its own material, so the shader values set for the dead look change
			// only this card; OnDestroy destroys it.
			card.texture_.material = new Material( card.texture_.material.shader );

			// Stored once so the dead/alive switch can swap the atlas on every frame sprite.
			card_frame = card.card.GetSprites();

			SetDieMatelial(false);
		}

		/// <summary>
		/// A null arcana hides the whole object; otherwise the data is passed to both the card icon
		/// and the effect.
		/// </summary>
		public override void SetArcana( Academy.Arcana.BattleArcanaData in_data )
		{
			base.SetArcana( in_data );
			if( in_data == null )
			{
				gameObject.SetActive( false );
			}
			else
			{
				ArcanaSetup();
				card.SetData( arcana );
				effect_arcana.SetData( arcana );
			}
		}

		// スキル使用時効果反映
		public override void UseSkill()
		{
			base.UseSkill();
			use_skill_obj.SetActive( false );
		}
		public override void RefreshDisplay()
		{
			base.RefreshDisplay();
			use_skill_obj.SetActive( false );
		}

		public override void UseArcanaSkill( bool isUseSkill )
		{
			base.UseArcanaSkill( isUseSkill );
			use_skill_obj.SetActive( isUseSkill );
		}

		private void CriticalFlash()
		{
			// Each call flips the object on or off. Trace of PlayCritical: on at 0 s, off at 0.05
			// s, on at 0.1 s, off at 0.15 s, so it ends hidden.
			critical_obj.SetActive( !critical_obj.activeSelf );
		}

		private void CriticalSE()
		{
			CRI.AtomAudioPlayer.Play("BATTLE_ARCANA_CRITICAL");
		}

		private void StatusObjectOn()
		{
			ActiveStatusObject( true );	//DX対応 表示
			SetColliderEnable( true );	//DX対応 開く
			old_position_y_ = transform.position.y;
		}

		/// <summary>
		/// Keeps the current tween_pos and switches it to the looping idle curve.
		/// </summary>
		public void BattleStart()
		{
			tween_pos.animationCurve = animation_data.wait_pos;
			tween_pos.style = UITweener.Style.Loop;
		}

		public void SetColliderEnable( bool in_enable )
		{
			card_collider.enabled = in_enable;
		}

		/// <summary>
		/// Takes 1.7 s and saves the card's resting position in default_pos for CutEntryAnimation.
		/// Example, not reversed: transform y 100, card y 100 gives from.y = 100 - 700 = -600 and
		/// to.y = 100. The card is then placed at y 700 (or -700 when reversed) before the tween is
		/// enabled.
		/// </summary>
		public override void EntryAnimation()
		{
			tween_pos = UITweener.Begin<TweenPosition>( card.gameObject, 1.7f );
			tween_pos.animationCurve = animation_data.entry_pos;

			Vector3		local_pos	= card.transform.position;
			default_pos = new Vector3( local_pos.x, local_pos.y, local_pos.z );

			float		local_Offset_y	= 700;
			if( AppGameData.temporary.arcana_battle_container.battle_environment.reverse )
			{
				local_Offset_y	*= -1;
			}

			tween_pos.from.y = (transform.position.y - local_Offset_y);
			tween_pos.from.x = (transform.position.x);
			tween_pos.to.y	= local_pos.y;
			tween_pos.to.x	= local_pos.x;

			local_pos.y	= local_Offset_y;

			card.transform.position					= local_pos;
			tween_pos.enabled	= true;
		}

		/// <summary>
		/// Ends the entry early with a 0.2 s tween from where the card is now back to default_pos.
		/// It relies on EntryAnimation having set default_pos.
		/// </summary>
		public void CutEntryAnimation()
		{
			tween_pos = UITweener.Begin<TweenPosition>( card.gameObject, 0.2f );
			tween_pos.animationCurve = animation_data.entry_pos;

			Vector3		local_pos	= card.transform.position;

			tween_pos.from.y = local_pos.y;
			tween_pos.from.x = local_pos.x;
			tween_pos.to.y	= default_pos.y;
			tween_pos.to.x	= default_pos.x;
			tween_pos.enabled	= true;
		}

		/// <summary>
		/// The target is the gap from the card to the enemy, multiplied by a fixed factor. When the
		/// 0.9 s move ends, onFinished calls WaitAnimation, and the scale grows from 0 to 1 over
		/// the same time.
		/// </summary>
		public override void MoveAttackAnimation()
		{
			tween_pos = UITweener.Begin<TweenPosition>( card.gameObject, 0.9f );
			tween_scale = UITweener.Begin<TweenScale>( card.gameObject, 0.9f );
			Vector3		local_Offset	= battle_.enemy_arcana.transform.position - card.transform.position;
			local_Offset	*= 170.40001f;

			tween_pos.animationCurve = animation_data.move_attack_pos;
			tween_pos.style = UITweener.Style.Once;
			tween_pos.from.y = transform.position.y;
			tween_pos.from.x = transform.position.x;
			tween_pos.to.y	= local_Offset.y;
			tween_pos.to.x	= local_Offset.x;
			tween_pos.onFinished.Add( new EventDelegate( WaitAnimation ) );
			tween_pos.enabled	= true;

			tween_scale.animationCurve = animation_data.move_attack_scale;
			tween_scale.style = UITweener.Style.Once;
			tween_scale.from.y = 0;
			tween_scale.from.x = 0;
			tween_scale.to.y	= 1;
			tween_scale.to.x	= 1;
			tween_scale.enabled	= true;

			// 攻撃開始エフェクト再生
			effect_arcana.Play( 0.2f, 1.7f, 0.01f );
		}

		public override void AttackAnimation()
		{
			effect_arcana.Play( 0.3f, 1.7f, 0.01f );
		}

		/// <summary>
		/// Moves along y only, away from the enemy (negative factor), with x held at 0, and the
		/// move ends in WaitAnimation.
		/// </summary>
		public override void AvoidAnimation()
		{
			tween_pos = UITweener.Begin<TweenPosition>( card.gameObject, 0.4f );
			tween_scale = UITweener.Begin<TweenScale>( card.gameObject, 0.4f );

			Vector3		local_Offset	= battle_.enemy_arcana.transform.position - card.transform.position;
			local_Offset	*= -170.40001f;

			tween_pos.animationCurve = animation_data.avoid_pos;
			tween_pos.style = UITweener.Style.Once;
			tween_pos.from.y = transform.position.y;
			tween_pos.from.x = 0;
			tween_pos.to.y	= local_Offset.y;
			tween_pos.to.x	= 0;
			tween_pos.enabled	= true;

			tween_pos.onFinished.Add( new EventDelegate( WaitAnimation ) );

			arcana_info.Reverse();
			string s = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_03" ).text;
			// Clears any queued texts, so the dodge text either shows at once or becomes the only
			// text waiting behind the one already shown.
			arcana_info.ResetText();
			arcana_info.SetText( s );

			tween_scale.from.y = 1;
			tween_scale.from.x = 1;
			tween_scale.to.y	= 1;
			tween_scale.to.x	= 1;

			CRI.AtomAudioPlayer.Play("BATTLE_AVOID");
		}

		/// <summary>
		/// Shakes the card in local space for 0.2 s; iTween then sends the WaitAnimation message to
		/// this gameObject.
		/// </summary>
		public override void DamageAnimation()
		{
			Hashtable arg = new Hashtable();
			arg.Add("islocal", true);
			arg.Add("x", 0.02f);
			arg.Add("y", 0.03f);
			arg.Add("time", 0.2f);
			arg.Add("oncomplete", "WaitAnimation");
			arg.Add("oncompletetarget", gameObject);

			iTween.ShakePosition(card.gameObject, arg);
		}


		/// <summary>
		/// During prophecy play nothing changes. The first death calls SupportStandby once; the
		/// flag is never reset here, so later deaths do not call it again. On death all three
		/// skill-point values go to zero and the skill mark is hidden.
		/// </summary>
		public override void Die( bool isDie )
		{
			if (AppGameData.temporary.arcana_battle_container.prophecy_play == true)
			{
				return;
			}

			// 死亡時に一度だけサポートを呼ぶ
			if (isDie == true && is_call_Support == false)
			{
				// サポートを呼ぶ
				battle_.simulater.SupportStandby();
				// 一回限りチェックを外す
				is_call_Support = true;
			}

			base.Die( isDie );
			SetDieMatelial( isDie );
			if( isDie )
			{
				// 死んだらスキル値ゼロへ
				parameter.SetCurrentSkillPoint( 0 );
				parameter.SetTempSkillPoint( 0 );
				parameter.SetSkillPoint( 0 );

				SetActiveUseSkill( false );
				SetDisplayStatus();
			}
			effect_arcana.SetDieMode( isDie, card.transform.position );
		}

		/// <summary>
		/// Sets the dead or alive shader values, where _MonoToneOn chooses the greyed-out look, and
		/// swaps the frame atlases. The die sound plays on every call where is_die is true. The
		/// depth +1/-1, Update and MarkAsChanged together make the texture redraw.
		/// </summary>
		public override void SetDieMatelial( bool is_die )
		{
			if( is_die )
			{
				// 死んだらモノト－ンに変更
				card.texture_.material.SetFloat( "_MonoToneOn", 1 );
				card.texture_.material.SetFloat( "_ToneVolume", 1 );
				card.texture_.material.SetFloat( "_CutOut", 1 );

				CRI.AtomAudioPlayer.Play("BATTLE_MY_ARCANA_DIE");

				if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 )
				{
					// カードバトルの場合は使用スキルマークを消す
					SetActiveUseSkill( false );
				}

				// 枠もモノトーンに変更
				for( int i = 0; i < card_frame.Count; ++i )
				{
					card_frame[i].atlas	= mono_atlas_;
				}
			}
			else
			{
				// 生きてたら通常状態へ変更
				card.texture_.material.SetFloat( "_MonoToneOn", 0 );
				card.texture_.material.SetFloat( "_ToneVolume", 1 );
				card.texture_.material.SetFloat( "_CutOut", 1 );
				card.texture_.material.SetFloat( "_AlphaRange", 1 );

				// 枠も通常状態へ変更
				for( int i = 0; i < card_frame.Count; ++i )
				{
					card_frame[i].atlas	= atlas_;
				}
			}

			// 描画の更新を強制
			card.texture_.depth += 1;
			card.texture_.depth -= 1;
			card.texture_.Update();
			card.texture_.MarkAsChanged();

			arcana_is_die		= is_die;
			arcana_is_die_update= true;

			parrentUIPanel.Refresh();
		}

		/// <summary>
		/// The arrow stays active when alpha is false, but its sprite alpha is 0, so it is not
		/// seen.
		/// </summary>
		public override void ActiveSelectIcon( bool active , bool alpha = false)
		{
			base.ActiveSelectIcon( active , alpha );
			arrow.SetActive( active );
			arrow.GetComponent<UISprite>().alpha	= (alpha ? 1 : 0); 
		}

		/// <summary>
		/// The full-skill effect is hidden while the skill-use icon is on. Turning the icon on also
		/// shows use_skill_obj; turning it off leaves use_skill_obj as it is.
		/// </summary>
		public override void ActiveUseSkillIcon( bool active )
		{
			base.ActiveUseSkillIcon( active );
			skill_max_ef.SetActive( !active );
			if( active )
			{
				SetActiveUseSkill( active );
			}
		}

		public void SetActiveUseSkill( bool active )
		{
			use_skill_obj.SetActive( active );
		}

		/// <summary>
		/// The base class gets the current skill-use state, not the use_skill argument. Locally the
		/// effect shows only when active is true and use_skill is false; for example, active true
		/// with use_skill true hides it.
		/// </summary>
		public override void ActiveSkillMaxIcon( bool active, bool use_skill )
		{
			base.ActiveSkillMaxIcon( active, GetUseSkillActivate() );

			if( active && !use_skill )
			{
				skill_max_ef.SetActive( active );
			}
			else if( active && use_skill == true )
			{
				skill_max_ef.SetActive( false );
			}
			else
			{
				skill_max_ef.SetActive( active );
			}
		}

		public override bool GetUseSkillActivate()
		{
			return use_skill_obj.activeSelf;
		}

		public override void PlayCritical()
		{
			base.PlayCritical();
			CRI.AtomAudioPlayer.Play("BATTLE_CRITICAL_BEFORE");
			critical_obj.SetActive( true );
			Invoke( "CriticalSE", 0.1f );
			Invoke( "CriticalFlash", 0.05f );
			Invoke( "CriticalFlash", 0.1f );
			Invoke( "CriticalFlash", 0.15f );
		}

		/// <summary>
		/// A coroutine. It destroys any previous texture, waits for the binder to load the file,
		/// then decodes the bytes into a new 0x0 texture, which LoadImage resizes. Apply(true,
		/// true) builds mipmaps and frees the readable copy. The file's bytes are then removed from
		/// the binder.
		/// </summary>
		public override System.Collections.IEnumerator LoadArousalTexture()
		{
			ArousalTextureDestry();
			string	tex_name = GameSystem.arcana_manager.GetArcanaUpSpriteName( arcana.id );
			yield return StartCoroutine( GameSystem.binder.LoadFile( this, tex_name ) );

			arousal_texture_ = new Texture2D( 0, 0, TextureFormat.ARGB32, false );
			arousal_texture_.LoadImage( GameSystem.binder.load_files[tex_name] );
			arousal_texture_.Apply( true, true );

			battle_.effect_manager.arousal_chara_material.mainTexture = arousal_texture_;
			GameSystem.binder.RemoveFile( tex_name );
		}

		public override void ArousalTextureDestry()
		{
			if( arousal_texture_ != null )
			{
				Destroy( arousal_texture_ );
				arousal_texture_ = null;
			}
		}

		public void ActiveStatusObject( bool in_active )
		{
			skill_object.SetActive( in_active );
			hp_object.SetActive( in_active );
			name_object.SetActive( in_active );
		}

		public void SetArcanaData( int index, Parameter param )
		{
			SetParameterClone( param );				// パラメータクラスを作成
			UpdateParameter();						// 表示用パラメータを更新
			InterfaceDisplay( true );				// とりあえず表示

			// battle_id is set after the parameter clone and display update. Position and rotation
			// are then flipped for the reverse layout.
			parameter.battle_id	= index;
			// アルカナアイコンを自分のものはそのままで、敵の場合はリバースの時反対にはりつける
			SetReversePosition();
			SetReverseRotation();
		}

		/// <summary>
		/// このカードのパネル.
		/// </summary>
		UIPanel GetUIPanel()
		{
			return GetComponent<UIPanel>();
		}

		/// <summary>
		/// Moves this object (not the card) up from an offset below its place. Example:
		/// activeHeight 1280 gives 1280 * 0.41 / 2 = 262.4. The offset is negated when reversed,
		/// and localPosition is moved by it at once so the start of the tween matches.
		/// </summary>
		public override void ActiveStatusAnimation()
		{
			// バトル開始時のアニメーション
			tween_pos = UITweener.Begin<TweenPosition>( gameObject, 1.0f );
			tween_pos.style = UITweener.Style.Once;

			UIPanel		panel	= GetUIPanel();
			UIRoot		root	= panel.root;
			int			height	= root.activeHeight;

			float		local_Offset_y	= ( height * 0.41f ) / 2;
			if( AppGameData.temporary.arcana_battle_container.battle_environment.reverse )
			{
				local_Offset_y	*= -1;
			}

			tween_pos.from.y = transform.position.y - local_Offset_y;
			tween_pos.from.x = transform.position.x;
			tween_pos.to.y	= transform.position.y;
			tween_pos.to.x	= transform.position.x;
			tween_pos.animationCurve = animation_data.entry_pos;

			tween_pos.enabled	= true;
			Vector3	local_vec = transform.localPosition;
			local_vec.y			-= local_Offset_y;
			transform.localPosition	= local_vec;

			old_position_y_ = transform.position.y;
		}

		/// <summary>
		/// Nothing runs, not even the base update, until a parameter exists. The skill-max popup
		/// and Reverse fire only when the gauge goes from not full to full. is_skill_max_ resets
		/// whenever the gauge is below full, so the next fill triggers them again.
		/// </summary>
		protected override void OnUpdate()
		{
			if( parameter == null )
			{
				return;
			}
			base.OnUpdate();

			if( GetSkillMax() )
			{
				if( !is_skill_max_ )
				{
					is_skill_max_ = true;
					arcana_info.SkillMax();
					arcana_info.Reverse();
				}
			}
			else
			{
				is_skill_max_ = false;
			}

			currentWait += Time.deltaTime;
			if (currentWait > refreshTime)
			{
				currentWait = 0;
				parrentUIPanel.Refresh();
			}
		}

		/// <summary>
		/// Frees the material copy made in Preparation and the arousal texture, then clears all
		/// references.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			Destroy( card.texture_.material );
			ArousalTextureDestry();
			card		= null;
			arrow		= null;
			use_skill_obj		= null;
			arcana_info	= null;
			skill_object		= null;
			hp_object		= null;
			name_object		= null;
			card_collider		= null;
			critical_obj		= null;
			atlas_		= null;
			mono_atlas_		= null;
			arousal_texture_	= null;
			card_frame		= null;
		}

		/// <summary>
		/// Works out the dead state from current_hp &lt;= 0, so an hp of 0 counts as dead. Unlike
		/// SetDieMatelial, it plays no sound and does not change arcana_is_die. During prophecy
		/// play it only clears the pending-update flag.
		/// </summary>
		void UpdateMatelial()
		{
			// プロフェシータイムはダメージを受けても死ぬことはない。
			if( AppGameData.temporary.arcana_battle_container.prophecy_play )
			{
				arcana_is_die_update		= false;
				return;
			}

			bool	is_die	= false;
			if( parameter.current_hp <= 0 )
			{
				is_die	= true;
			}

			if( is_die )
			{
				// 死んだらモノト－ンに変更
				card.texture_.material.SetFloat( "_MonoToneOn", 1 );
				card.texture_.material.SetFloat( "_ToneVolume", 1 );
				card.texture_.material.SetFloat( "_CutOut", 1 );

				if( AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 )
				{
					// カードバトルの場合は使用スキルマークを消す
					SetActiveUseSkill( false );
				}

				// 枠もモノトーンに変更
				for( int i = 0; i < card_frame.Count; ++i )
				{
					card_frame[i].atlas	= mono_atlas_;
				}
			}
			else
			{
				// 生きてたら通常状態へ変更
				card.texture_.material.SetFloat( "_MonoToneOn", 0 );
				card.texture_.material.SetFloat( "_ToneVolume", 1 );
				card.texture_.material.SetFloat( "_CutOut", 1 );
				card.texture_.material.SetFloat( "_AlphaRange", 1 );

				// 枠も通常状態へ変更
				for( int i = 0; i < card_frame.Count; ++i )
				{
					card_frame[i].atlas	= atlas_;
				}
			}

			// 描画の更新を強制
			card.texture_.depth += 1;
			card.texture_.depth -= 1;
			card.texture_.Update();
			card.texture_.MarkAsChanged();

			arcana_is_die_update		= false;

			effect_arcana.SetDieMode( is_die, card.transform.position );

			parrentUIPanel.Refresh();
		}
	}
}
