/*
 * Runs one arcana's post-battle result panel. SetParameter snapshots the stats and fills the
 * labels, AddExp queues experience, and each Update feeds it in through IncreaseExp, which levels
 * up through the arcana manager, refreshes labels and bars, and shows a level-up popup.
 * SkipLevelUp adds everything at once and applies the level-up display afterwards. When a panel
 * finishes, it writes its data back to the manager and increments the static end_arcana. Once
 * end_arcana equals max_arcana, every panel flips between its two pages every three seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Academy.Arcana{
	public class ResultArcana : MonoBehaviour {
		/// <summary>
		/// Optional one-shot sound hooks. IncreaseExp calls the play hook on the first animated
		/// step, and Update calls the stop hook once the gain ends. Each is nulled after its call,
		/// so it must be reassigned to fire again.
		/// </summary>
		public delegate void PushDelegate ();
		public PushDelegate push_play_gauge_se { get; set; }
		public PushDelegate push_stop_gauge_se { get; set; }


		private const float change_time_ = 3.0f;
		private const string default_text_color_ = "[000000]";
		private const string up_text_color_ = "[00FFFF]";
		private const string down_text_color_ = "[FF0000]";
		private const string rank_sprite_top_ = "arcana_bk_hd_";

		/// <summary>
		/// These are shared by all instances: max_arcana is how many panels must finish, and
		/// end_arcana counts those that have. Page flipping waits until the two match.
		/// </summary>
		public static int max_arcana = 0;					//アルカナ最大数
		public static int end_arcana = 0;					//表示終了アルカナ数

		public bool is_animeend = false;


		[Serializable]
		private class ParameterOpj{
			[SerializeField]
			public ArcanaIcon arcana_icon = null;						//戦闘演出中カードアイコン
			[SerializeField]
			public UILabel name_label = null;							//アルカナ名
			[SerializeField]
			public UISprite rank_label = null;							//アルカナのランク
			[SerializeField]
			public UILabel level_label = null;							//アルカナのレベル
			[SerializeField]
			public Academy.Common.SpriteNumber level_sprite = null;			//アルカナのレベル flara
			[SerializeField]
			public List<UILabel> up_level_label = null;				//アルカナの上昇レベル ※1:before 2:after
			[SerializeField]
			public List<UILabel> up_pow_label = null;					//アルカナの力  ※1:before 2:after
			[SerializeField]
			public List<UILabel> up_def_label = null;					//アルカナの防御力 ※1:before 2:after
			[SerializeField]
			public List<UILabel> up_hp_label = null;					//アルカナの魔力耐性 ※1:before 2:after
			[SerializeField]
			public List<UILabel> up_agi_label = null;					//アルカナの技 ※1:before 2:after
			[SerializeField]
			public List<UILabel> up_beauty_label = null;					//アルカナの美しさ ※1:before 2:after

			[SerializeField]
			public UILabel evp_label = null;							//アルカナの必要信頼度
			[SerializeField]
			public UILabel exp_label = null;							//アルカナの必要経験値

			[SerializeField]
			public UISlider evp_bar = null;							//アルカナの必要信頼度バー
			[SerializeField]
			public UISlider exp_bar = null;							//アルカナの必要経験値バー
		}
		[SerializeField]
		private ParameterOpj param_obj_ = new ParameterOpj();          //UI操作系



		private ArcanaData arcana_data_ = null;						//アルカナデータ
		/// <summary>
		/// Snapshot taken in SetParameter. It is not refreshed on level-up, so each after-label
		/// shows the whole change since the snapshot and appears only when its stat differs from
		/// it.
		/// </summary>
		private ArcanaData before_arcana_data = new ArcanaData();					//アルカナデータ

		private GameObject param_0_ = null;					//表示オブジェクトの親
		private GameObject param_1_ = null;					//表示オブジェクトの親

		private bool start_ = true;						//最初か？

		private bool is_levelup_end_ = false;
		public bool is_levelup_end{ get{ return is_levelup_end_; } }


		private float time_count_ = 0.0f;			//表示切り替え時間

		/// <summary>
		/// The rate is a fifth of the level's max_exp per second, so a level fills in about five
		/// seconds. For example, max_exp 500 gives 100 per second.
		/// </summary>
		private int add_exp_ = 0;						//追加する経験値
		private int add_exp_speed_ = 0;					//経験値上昇スピード

		/// <summary>
		/// is_level_up_ holds a level-up reached while skipping, so SkipLevelUp can refresh the UI
		/// once. is_add_exp_ marks that the data must be written back when the gain ends.
		/// </summary>
		private bool is_level_up_ = false;					//レベルアップ
		private bool is_add_exp_ = false;					//経験値追加

		private bool is_skip_ = false;

		[SerializeField]
		private Transform levelup_pop_ = null;					//レベルアップ表示
		[SerializeField]
		private Transform levelup_pop_anchor_ = null;			//表示位置を保持するアンカー


		#region SetData系　
		/// <summary>
		/// アルカナパラメータ更新
		/// </summary>
		public void SetParameter( ArcanaData data ){
			arcana_data_ = data;
			// Only these six stats are copied, so later changes to arcana_data_ leave the
			// before-values intact.
			before_arcana_data.pow = arcana_data_.pow;
			before_arcana_data.def = arcana_data_.def;
			before_arcana_data.agi = arcana_data_.agi;
			before_arcana_data.level = arcana_data_.level;
			before_arcana_data.hp = arcana_data_.hp;
			before_arcana_data.beauty = arcana_data_.beauty;

			SetUIData();

            // Enabling starts Update, and clearing is_animeend lets this panel count toward
            // end_arcana again.
            base.enabled = true;
			is_animeend = false;
		}
		/// <summary>
		/// 相棒アルカナパラメータ更新
		/// </summary>
		public void SetFriendArcana( ArcanaData data ){
			BattleArcanaData create_data = GameSystem.arcana_manager.CreateArcanaData(  data.suit , data.rank , data.exp );
			param_obj_.arcana_icon.SetData( create_data );
		}

		public void AddExp( int add_exp ){
			// Needs SetParameter first, because the rate reads arcana_data_.max_exp. An amount of
			// zero or less leaves is_add_exp_ false, so nothing is written back.
			is_add_exp_ = add_exp > 0;
			add_exp_ = add_exp;
			add_exp_speed_ = arcana_data_.max_exp / 5;
		}

		public void SkipLevelUp(){
			// A skipped call adds all remaining experience, so the next call takes the finished
			// branch and ends the loop.
			while( IncreaseExp( true ) == true ){}

			if(is_level_up_){
				is_level_up_ = false;
				SetUIData();
				SetParameterBar();
				CreateLevelUpPopUp();
			}
		}

		/// <summary>
		/// -1 swaps both pages; 0 or 1 shows that page alone; any other value does nothing.
		/// </summary>
		public void ChangeDisplay( int set_page = -1 ){
			if( set_page < 0 ){
				param_0_.SetActive( param_0_.activeSelf == false );
				param_1_.SetActive( param_1_.activeSelf == false );
			}
			else{
				if( set_page == 0 ){
					param_0_.SetActive( true );
					param_1_.SetActive( false );
				}
				if( set_page == 1 ){
					param_0_.SetActive( false );
					param_1_.SetActive( true );
				}
			}
		}
		public void ResetDisplayTime( float _time ){
			// For example, 5 is clamped to 3, so the next counting Update flips the page at once.
			time_count_ = Mathf.Clamp( _time , 0.0f , change_time_ );
		}
		#endregion


		#region 内部処理
		private bool IncreaseExp( bool is_skip = false ){ 
			is_skip_ = is_skip;

			// Finished branch: the data is stored at its suit index in the manager's list once,
			// and this panel is counted into end_arcana once. Returning false tells Update the
			// gain is done.
			if( add_exp_ <= 0 ) {
				if( is_add_exp_ == true && arcana_data_ != null ){
					is_add_exp_ = false;
					GameSystem.arcana_manager.arcana_list[ arcana_data_.suit ] = arcana_data_; }
				if(!is_animeend){
					is_animeend = true;
					end_arcana++;
				}
				return false; }

			// The frame step is truncated from the per-second rate; for example, 100 over a 0.016
			// s frame gives 1. Skip mode takes everything left. Either way the step is kept
			// between 1 and what remains.
			int add_exp = ( int ) ( add_exp_speed_ * Time.deltaTime );
			if( is_skip_ == true ){
				add_exp = add_exp_;
			}


			if( add_exp <= 0 ) {
				add_exp = 1; }

			if( add_exp_ < add_exp ) {
				add_exp = add_exp_; }



			arcana_data_.exp += add_exp;
			add_exp_ -= add_exp;


			int exp = GameSystem.arcana_manager.GetCurrentExp( arcana_data_.rank , arcana_data_.level , arcana_data_.exp );
			int max_exp = arcana_data_.max_exp;

			bool is_max = GameSystem.arcana_manager.IsMaxLevel( arcana_data_.rank , arcana_data_.level );
			if ( is_skip == false &&  push_play_gauge_se != null){
				push_play_gauge_se();
				push_play_gauge_se = null;
			}
			if( exp >= max_exp && is_max == false ) {
				// The manager's result replaces arcana_data_. When animating, the rate is
				// recomputed from the new max_exp and the labels and popup update now; in skip
				// mode they wait for SkipLevelUp.
				arcana_data_ = GameSystem.arcana_manager.SetArcanaData( arcana_data_ );

				CRI.AtomAudioPlayer.Play("BATTLE_LEVEL_UP");
				if( is_skip == false ){
					add_exp_speed_ = arcana_data_.max_exp / 5;
					SetUIData();
					CreateLevelUpPopUp();
				}else{
					is_level_up_ = true;
				}
			}

			SetParameterBar();

			return true;
		}
		/// <summary>
		/// レベルアップpopup作成
		/// </summary>
		private void CreateLevelUpPopUp(){
			Transform levelup_pop_tra = GameSystem.scene_controller.PoolObjectCreate( levelup_pop_ );
			levelup_pop_tra.parent = transform.parent;
			levelup_pop_tra.localScale = Vector3.one;
			levelup_pop_tra.position = levelup_pop_anchor_.position;
			levelup_pop_tra.GetComponent<Academy.UI.LevelUpPop>().PopStart( 10 );
		}

        private void SetUIData() {
            param_obj_.arcana_icon.SetData(arcana_data_);
			string arcana_suit_name_shown = GameSystem.arcana_manager.GetSuitData( arcana_data_.suit ).name;
			param_obj_.name_label.text = arcana_suit_name_shown + " - " + arcana_data_.name;
			param_obj_.rank_label.spriteName = rank_sprite_top_ + string.Format( "{0:D2}" , arcana_data_.rank + 1 );
			if(param_obj_.level_label != null){
				param_obj_.level_label.text = arcana_data_.level + "[-]"; }
			if(param_obj_.level_sprite != null){
				param_obj_.level_sprite.SetNum( arcana_data_.level ); }		//flara

			param_obj_.up_pow_label[ 0 ].text = default_text_color_ + before_arcana_data.pow + "[-]";
			param_obj_.up_def_label[ 0 ].text = default_text_color_ + before_arcana_data.def + "[-]";
			param_obj_.up_agi_label[ 0 ].text = default_text_color_ + before_arcana_data.agi + "[-]";
			param_obj_.up_level_label[ 0 ].text = default_text_color_ + before_arcana_data.level + "[-]";
			param_obj_.up_beauty_label[ 0 ].text = default_text_color_ + before_arcana_data.beauty + "[-]";
			param_obj_.up_hp_label[ 0 ].text = default_text_color_ + before_arcana_data.hp + "[-]";

			if( before_arcana_data.pow != arcana_data_.pow ){
				param_obj_.up_pow_label[ 1 ].gameObject.SetActive( true );
				param_obj_.up_pow_label[ 1 ].text = up_text_color_ + arcana_data_.pow + "[-]";
				SetColor( param_obj_.up_pow_label[ 1 ] );
			}

			if( before_arcana_data.def != arcana_data_.def ){
				param_obj_.up_def_label[ 1 ].gameObject.SetActive( true );
				param_obj_.up_def_label[ 1 ].text = up_text_color_ + arcana_data_.def + "[-]";
				SetColor( param_obj_.up_def_label[ 1 ] );
			}

			if( before_arcana_data.agi != arcana_data_.agi ){
				param_obj_.up_agi_label[ 1 ].gameObject.SetActive( true );
				param_obj_.up_agi_label[ 1 ].text = up_text_color_ + arcana_data_.agi + "[-]";
				SetColor( param_obj_.up_agi_label[ 1 ] );
			}

			if( before_arcana_data.hp != arcana_data_.hp ){
				param_obj_.up_hp_label[ 1 ].gameObject.SetActive( true );
				param_obj_.up_hp_label[ 1 ].text = up_text_color_ + arcana_data_.hp + "[-]";
				SetColor( param_obj_.up_hp_label[ 1 ] );
			}

			if( before_arcana_data.beauty != arcana_data_.beauty ){
				param_obj_.up_beauty_label[ 1 ].gameObject.SetActive( true );
				param_obj_.up_beauty_label[ 1 ].text = up_text_color_ + arcana_data_.beauty + "[-]";
				SetColor( param_obj_.up_beauty_label[ 1 ] );
			}

			if( before_arcana_data.level != arcana_data_.level ){
				param_obj_.up_level_label[ 1 ].gameObject.SetActive( true );
				param_obj_.up_level_label[ 1 ].text = up_text_color_ + arcana_data_.level + "[-]";
				SetColor( param_obj_.up_level_label[ 1 ] );
			}
			SetParameterBar();
		}


		private void SetColor( UILabel label ){
			label.effectStyle = UILabel.Effect.Outline8;
			label.effectColor = new Color( 0.25f , 0.25f , 0.25f , 1.0f );
			label.effectDistance = new Vector2( 2.0f , 2.0f );
		}


		/// <summary>
		/// アルカナパラメータ更新 BAR 
		/// </summary>
		private void SetParameterBar(){
			// evp is offset by what the rank needs, so the label and bar show progress within the
			// rank. For example, evp 150, need 100 and max 300 give "50/200" and a bar at 0.25.
			int cur_exp = GameSystem.arcana_manager.GetCurrentExp( arcana_data_.rank , arcana_data_.level , arcana_data_.exp );
			int max_exp = arcana_data_.max_exp;

			int need_evp = GameSystem.arcana_manager.GetArcanaNeedEvp( arcana_data_.rank );

			param_obj_.exp_label.text = string.Empty + cur_exp + "/" + arcana_data_.max_exp;
			param_obj_.evp_label.text = string.Empty + ( arcana_data_.evp - need_evp ) + "/" + ( arcana_data_.max_evp - need_evp );

			param_obj_.exp_bar.value = ( float )cur_exp / ( float ) max_exp;
			param_obj_.evp_bar.value = ( float ) ( arcana_data_.evp - need_evp ) / ( float ) ( arcana_data_.max_evp - need_evp );
		}
		#endregion


		#region コールバック系
		/// <summary>
		/// While experience is still being added, nothing else runs. After that, the stop hook
		/// fires once and is_levelup_end becomes true. The page timer runs only after every panel
		/// has finished and stays at 0 until then.
		/// </summary>
		void Update () {
			if(IncreaseExp( is_skip_ )){
				return; }
			if(push_stop_gauge_se != null){
			   push_stop_gauge_se();
			   push_stop_gauge_se = null;
			}
			is_levelup_end_ = true;
			if( max_arcana != end_arcana ){
				time_count_ = 0;
				return; }
			time_count_ += Time.deltaTime;
			if(time_count_ < change_time_){
				return; }
			time_count_ = 0;
			ChangeDisplay();
		}

		void OnEnable(){
			// Page 0 is the rank sprite's parent and page 1 is the first power label's
			// grandparent, so those references must be set. Each enable starts on page 0 with a
			// fresh timer.
			param_0_ = param_obj_.rank_label.transform.parent.gameObject;
			param_1_ = param_obj_.up_pow_label[ 0 ].transform.parent.parent.gameObject;
			param_0_.SetActive( true );
			param_1_.SetActive( false );
			time_count_ = 0;
		}
		#endregion
	}
}
