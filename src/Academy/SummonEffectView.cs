/*
 * Runs the full-screen presentation of one gacha draw in a Unity scene. It starts with a tappable
 * square and a character balloon, then plays bubbles and arrival effects, then shows each drawn
 * card in turn with its labels. Initialize loads the textures and effect instances once, and
 * SummonStart must come after it to begin a draw. From then on an Update loop checks one
 * SummonState per frame and moves through the steps, timed off Animator normalized times, iTween
 * callbacks and short coroutines. The handlers share the effect references in effect_data_, a pair
 * of reusable card textures and the counter of cards shown so far.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.Arcana;
using static Academy.Common.GameData;
using Academy.Common;
using PathologicalGames;
using CRI;

namespace Academy
{
	namespace Summon
	{
		/// <summary>
		/// MonoBehaviour that owns every object and effect of the draw presentation; Update, the
		/// button delegates and iTween callbacks by method name all act on the same fields, so
		/// state_ decides which step reacts.
		/// </summary>
		public class SummonEffectView :MonoBehaviour
		{
			/// <summary>
			/// Panel whose alpha is 0 while TextureLoad runs and 1 once loading has finished.
			/// </summary>
			[SerializeField]private UIPanel base_panel_;
			/// <summary>
			/// Prefab used for ordinary pop bubbles; EffectDataSet replaces the serialized value
			/// with an instance from effect_manager_, and that instance then serves as the pool
			/// prefab.
			/// </summary>
			[SerializeField]private Transform arcana_pop_trans_;
			/// <summary>
			/// Prefab for the rare pop bubble, replaced in the same way as arcana_pop_trans_ and
			/// used for rank 3 and above unless the draw is an S-confirm draw.
			/// </summary>
			[SerializeField]private Transform rare_arcana_pop_trans_;
			/// <summary>
			/// Texture widget for the current card; its mainTexture switches between the two
			/// double-buffer slots, confirm_texture_ and the S-from-SP textures.
			/// </summary>
			[SerializeField]private UITexture arcana_texture_;
			[SerializeField]private Transform effect_base_trans_;
			[SerializeField]private GameObject arcana_base_object_;
			/// <summary>
			/// Full-screen button that moves to the next card; its delegate is set to AllTapButton
			/// each time FadeInArcanaChange runs.
			/// </summary>
			[SerializeField]private Academy.UI.ButtonTemplate all_tap_button_;
			/// <summary>
			/// Skip button; SummonEffectSkip acts on a press only while skip_flag_ is false.
			/// </summary>
			[SerializeField]private Academy.UI.ButtonTemplate skip_button_;
			[SerializeField]private UISprite back_sprite_;
			/// <summary>
			/// "New" badge that ArcanaStatusLabelSet shows when the relevant newFlag equals 1.
			/// </summary>
			[SerializeField]private GameObject new_get_obj_;
			/// <summary>
			/// Flash behind the card, turned on while the shown card has newFlag 1 and hidden
			/// during fades and transforms.
			/// </summary>
			[SerializeField]private GameObject back_flash_eff_obj_;
			/// <summary>
			/// Texture binders loaded one after another at the start of TextureLoad, each applied
			/// once its file is in.
			/// </summary>
			[SerializeField]private List<BinderFile> binders_;
			/// <summary>
			/// Creates the named effect instances used by EffectDataSet; its CRI effects are loaded
			/// before any Create call.
			/// </summary>
			[SerializeField]private SummonEffectManager effect_manager_;
			[SerializeField]private ArcanaParamObj arcana_param_=new ArcanaParamObj();
			[SerializeField]private MarseilleParamObj marseille_param_=new MarseilleParamObj();
			[SerializeField]private List<Transform>effect_trans_list_=new List<Transform>();
			/// <summary>
			/// Decoded image of the last card at one rank lower, shown first in an S-confirm draw
			/// before the transform effect; destroyed in EndSummonEffect.
			/// </summary>
			private Texture2D confirm_texture_;
			/// <summary>
			/// Owning manager, assigned only at the end of TextureLoad; SummonStart and most
			/// helpers dereference it, so they require Initialize to have finished.
			/// </summary>
			private SummonManager manager_;
			private List<Texture2D>arcana_texture_list_=new List<Texture2D>();
			/// <summary>
			/// S-rank images for drawn SP cards, keyed by the S card's id so a repeated id is
			/// decoded once; a new dictionary is made at each start and its textures are destroyed
			/// at the end.
			/// </summary>
			private Dictionary<int ,Texture2D>s_from_sp_texture_dict_=new Dictionary<int ,Texture2D>();
			/// <summary>
			/// Two-slot buffer for card images: card index i uses slot i%2, so only the current
			/// card and the one before it are held as decoded textures at any time.
			/// </summary>
			private Texture2D[]divide_arcana_texture_list_=new Texture2D[2];
			/// <summary>
			/// Number of cards in the draw; bounds the bubble loop, the sprite-name lists and the
			/// end-of-draw check.
			/// </summary>
			private int get_arcana_num_;
			/// <summary>
			/// Set and consumed within the same SquareChangeUpdate call once the change animation
			/// passes its threshold.
			/// </summary>
			private bool square_fade_flag_;
			/// <summary>
			/// Bubbles activated so far; once it reaches get_arcana_num_ the pop step switches to
			/// waiting for them to finish.
			/// </summary>
			private int pop_effect_count_;
			/// <summary>
			/// Seconds since the last bubble, reset to 0 after each bubble and on every frame
			/// outside ArcanaPopEffect.
			/// </summary>
			private float pop_now_time_;
			/// <summary>
			/// Normalized time the square's SummonLoop state must reach in FadeInWait before the
			/// bubbles start.
			/// </summary>
			private float square_effect_time_=0.8f;
			/// <summary>
			/// Gap between bubbles, reset each frame by ArcanaPopEffectTimer to 0.2 s or, for
			/// Artemis, 1.2 s.
			/// </summary>
			private float pop_effect_delay_time_=0.2f;
			/// <summary>
			/// One pooled pop object per drawn card, in draw order, filled by CreateSummonEffect.
			/// </summary>
			private List<Transform>arcana_pop_list_=new List<Transform>();
			/// <summary>
			/// Number of cards already shown: after card index i is displayed it holds i+1, which
			/// is why the current card is read at arcana_view_count_-1 in the tap and confirm
			/// handlers.
			/// </summary>
			private int arcana_view_count_;
			/// <summary>
			/// Current step; every Update handler returns at once unless state_ is its own state.
			/// </summary>
			private SummonState state_;
			/// <summary>
			/// Set by a tap that started a white fade-out; ArcanaTextureViewUpdate clears it and
			/// loads the next card once the fade has ended.
			/// </summary>
			private bool change_arcana_flag_;
			/// <summary>
			/// True when any drawn card has rank 3 or higher; picks the rare square, change and
			/// arrival effects for Normal and Accounting draws.
			/// </summary>
			private bool get_rare_;
			/// <summary>
			/// True when a non-SP card of rank 4 or higher is drawn outside Artemis; routes the
			/// arrival through the SS cut-in.
			/// </summary>
			private bool get_ss_rare_;
			/// <summary>
			/// Cached Animator states read each frame by the handler that owns them; kept as fields
			/// rather than locals.
			/// </summary>
			private AnimatorStateInfo square_change_state_;
			private AnimatorStateInfo anima_state_;
			private AnimatorStateInfo s_from_state_;
			private AnimatorStateInfo arrival_anima_state_;
			private AnimatorStateInfo sp_arcana_cutin_state_;
			private AnimatorStateInfo sp_arcana_evolution_anima_state_;
			/// <summary>
			/// BGM volume saved when the square is tapped, so EndSummonEffect can restore it after
			/// muting.
			/// </summary>
			private float bgm_volume_;
			private SummonType summon_type_;
			/// <summary>
			/// True means skip presses are ignored; cleared only while a skippable effect is
			/// running.
			/// </summary>
			private bool skip_flag_=true;
			/// <summary>
			/// Rank of each drawn card in draw order, parallel to arcana_data_list_.
			/// </summary>
			private List<int>get_arcana_rank_list_=new List<int>();
			/// <summary>
			/// Seconds timer shared by the confirm, SP cut-in and SP popup steps, reset to 0 when
			/// each of them ends.
			/// </summary>
			private float confirm_timer_;
			/// <summary>
			/// Static card data for each drawn card in draw order, looked up by the API arcana id.
			/// </summary>
			private List<ArcanaData>arcana_data_list_=new List<ArcanaData>();
			/// <summary>
			/// Data of the last card at one rank lower, used for the labels while the pre-transform
			/// image is on screen.
			/// </summary>
			private ArcanaData confirm_arcana_data_;
			/// <summary>
			/// Server result for this draw; its get_arcana entries supply ids, ranks and newFlag
			/// per card index.
			/// </summary>
			private API.RareGachaData api_summon_data_=new API.RareGachaData();
			/// <summary>
			/// Presentation data from the manager; its user_summon_arcana_data list holds pending
			/// mix entries consumed one per tap.
			/// </summary>
			private SummonArcanaData summon_data_=new SummonArcanaData();
			/// <summary>
			/// API entry, card data and S-rank counterpart of the SP card currently being shown.
			/// </summary>
			private API.ArcanaData sp_summon_arcana_data_;
			private ArcanaData sp_arcana_data_;
			private ArcanaData s_from_sp_arcana_data_;
			/// <summary>
			/// Suit of the card just shown, compared against the suit of the first pending mix
			/// entry.
			/// </summary>
			private int search_num_=-1;
			/// <summary>
			/// Single-id list handed to the mix presentation.
			/// </summary>
			private List<int>search_list_=new List<int>();
			/// <summary>
			/// Whether the SP card being shown gets the popup after its scale animation, as decided
			/// by IsNewSPArcana.
			/// </summary>
			private bool is_new_sp_arcana_;
			/// <summary>
			/// Sprite-name prefix; ArcanaStatusLabelSet appends the two-digit week type.
			/// </summary>
			private const string week_name_="week_";
			/// <summary>
			/// Exposed through texture_load_flag; true once TextureLoad has completed.
			/// </summary>
			private bool texture_load_flag_;
			/// <summary>
			/// References to all effect instances made by EffectDataSet; set to null by
			/// EffectDespown.
			/// </summary>
			private EffectData effect_data_=new EffectData();
			/// <summary>
			/// Up-sprite file names of each drawn card in draw order; index i matches
			/// arcana_view_count_ when card i is loaded.
			/// </summary>
			private List<string>sprite_name_list_=new List<string>();
			/// <summary>
			/// Up-sprite names of the S-rank counterparts of drawn SP cards, loaded ahead so
			/// SetSRankArcanaTextureFromSP finds them.
			/// </summary>
			private List<string>s_from_sp_sprite_name_list_=new List<string>();
			/// <summary>
			/// True only for an S-confirm draw, which SummonStartData decides; cleared when the
			/// confirm animation finishes or is skipped.
			/// </summary>
			private bool rank_s_confirm_flag_=true;
			/// <summary>
			/// Serialized references to the card-information widgets filled by
			/// ArcanaStatusLabelSet.
			/// </summary>
			[System.Serializable]
			private class ArcanaParamObj
			{
				public GameObject arcana_param_obj_;
				public UILabel arcana_suit_label_;
				public UILabel arcana_name_label_;
				public UISprite arcana_rank_sprite_;
				public UILabel arcana_degree_label_;
				public UILabel arcana_description_label_;
				public UISprite week_sprite_;
				public UISprite week_base_sprite_;
			}
			/// <summary>
			/// Serialized references for the character popup shown while the square waits for a
			/// tap.
			/// </summary>
			[System.Serializable]
			private class MarseilleParamObj
			{
				public GameObject marseille_popup_;
				public UILabel marseille_label_;
				public UITexture marseille_texture_;
				public GameObject tap_text_obj_;
				public GameObject balloon_obj_;
				public MoveCurveAnimation curve_anima_;
				public ScaleCurveAnimation curve_scale_;
			}
			/// <summary>
			/// Instances and Animators built by EffectDataSet; each Animator sits on the child
			/// named body, whose scale is zeroed on activation and set to one once its animation
			/// has started.
			/// </summary>
			private class EffectData
			{
				public Animator square_effect_anima_;
				public GameObject square_effect_object_;
				public Collider square_collider_;
				public EffectDepthSet square_effect_depth_;
				public Academy.UI.ButtonTemplate square_button_;
				public Animator rare_square_effect_anima_;
				public GameObject rare_square_effect_object_;
				public EffectDepthSet rare_square_effect_depth_;
				public GameObject art_square_effect_object_;
				public Animator art_square_effect_anima_;
				public EffectDepthSet art_square_effect_depth_;
				public GameObject arcana_arrival_object_;
				public Animator arcana_arrival_anima_;
				public GameObject rare_arcana_arrival_object_;
				public Animator rare_arcana_arrival_anima_;
				public GameObject square_change_eff_obj_;
				public Animator square_change_anima_;
				public GameObject rare_square_change_eff_obj_;
				public Animator rare_square_change_anima_;
				public GameObject art_arcana_arrival_object_;
				public Animator art_arcana_arrival_anima_;
				public GameObject s_from_effet_object_;
				public Animator s_from_effet_anima_;
				public GameObject sp_cutin_effect_object_;
				public Animator sp_cutin_effect_anima_;
				public GameObject sp_evolution_anima_effect_object_;
				public Animator sp_evolution_anima_effect_anima_;
				public GameObject moon_change_effet_object_;
				public Animator moon_change_effet_anima_;
				public GameObject ticket_change_effet_object_;
				public Animator ticket_change_effet_anima_;
				// SS獲得演出
				public GameObject ss_get_eff_obj_;
				public Animator ss_get_eff_anima_;
			}
			/// <summary>
			/// Playback handle of the loop sound started in SquareEffectSet and stopped in
			/// SquareTap.
			/// </summary>
			private CriAtomExPlayback square_loop_se_=new CriAtomExPlayback();
 			/// <summary>
 			/// Pairs a texture binder with the tag whose file name TextureList resolves for it.
 			/// </summary>
 			[System.Serializable]
 			private struct BinderFile
 			{
 				public string tag_;
 				public SetBinderTexture binder_;
 			}
			/// <summary>
			/// Steps of one draw: TapWait, then SquareChange, FadeInWait, ArcanaPopEffect,
			/// optionally SsRareWait, ArcanaArrivalEffect, then ArcanaTextureView for each card
			/// with detours through ConfrimAnima or the four SP states, and finally EndSummon.
			/// </summary>
			private enum SummonState
			{
				TapWait,
				FadeInWait,
				SquareChange,
				ArcanaPopEffect,
				ArcanaArrivalEffect,
				ArcanaTextureView,
				EndSummon,
				ConfrimAnima,
				SsRareWait,
				SPArcanaCutIn,
				SPArcanaEvolutionAnima,
				SPArcanaScaleAnima,
				SPArcanaPopup,
			}
 
 
 			/// <summary>
 			/// Lets the caller poll whether Initialize's loading coroutine has finished before
 			/// calling SummonStart.
 			/// </summary>
 			public bool texture_load_flag
 			{
 				get{return texture_load_flag_;}
 			}
 
 
 
 			/// <summary>
 			/// Starts the loading coroutine and returns at once; the view is only usable after
 			/// texture_load_flag becomes true.
 			/// </summary>
 			public void Initialize(SummonManager manager)
 			{
 				StartCoroutine( TextureLoad(manager));
 			}
 
			/// <summary>エフェクトをPoolに戻す</summary>
			public void EffectDespown()
			{
				// Returns every effect instance and both pop prefabs to the scene pool; afterwards
				// effect_data_ and the lists are null, so SummonStart cannot run again on this
				// view.
				manager_.scene_controller_.PoolDespown(effect_data_.square_effect_object_.transform);
				manager_.scene_controller_.PoolDespown(effect_data_.rare_square_effect_object_.transform);
				manager_.scene_controller_.PoolDespown(effect_data_.art_square_effect_object_.transform);
				manager_.scene_controller_.PoolDespown(effect_data_.arcana_arrival_object_.transform);
				manager_.scene_controller_.PoolDespown(effect_data_.rare_arcana_arrival_object_.transform);
				manager_.scene_controller_.PoolDespown(effect_data_.square_change_eff_obj_.transform);
				manager_.scene_controller_.PoolDespown(effect_data_.rare_square_change_eff_obj_.transform);
				manager_.scene_controller_.PoolDespown(effect_data_.art_arcana_arrival_object_.transform);
				manager_.scene_controller_.PoolDespown(effect_data_.s_from_effet_object_.transform);
				manager_.scene_controller_.PoolDespown(effect_data_.sp_cutin_effect_object_.transform);
				manager_.scene_controller_.PoolDespown(effect_data_.sp_evolution_anima_effect_object_.transform);
				manager_.scene_controller_.PoolDespown(effect_data_.moon_change_effet_object_.transform);
				manager_.scene_controller_.PoolDespown(effect_data_.ticket_change_effet_object_.transform);
				manager_.scene_controller_.PoolDespown(effect_data_.ss_get_eff_obj_.transform);

				manager_.scene_controller_.PoolDespown(arcana_pop_trans_);
				manager_.scene_controller_.PoolDespown(rare_arcana_pop_trans_);


				// Drops the references now that the instances belong to the pool again.
				effect_data_.square_effect_anima_=null;
				effect_data_.square_effect_object_=null;
				effect_data_.square_collider_=null;
				effect_data_.square_effect_depth_=null;
				// Clears the square's tap delegate before dropping the button, so a pooled
				// instance no longer calls SquareTap.
				effect_data_.square_button_.DelegateClear();
				effect_data_.square_button_=null;
				effect_data_.rare_square_effect_anima_=null;
				effect_data_.rare_square_effect_object_=null;
				effect_data_.rare_square_effect_depth_=null;
				effect_data_.art_square_effect_object_=null;
				effect_data_.art_square_effect_anima_=null;
				effect_data_.art_square_effect_depth_=null;
				effect_data_.arcana_arrival_object_=null;
				effect_data_.arcana_arrival_anima_=null;
				effect_data_.rare_arcana_arrival_object_=null;
				effect_data_.rare_arcana_arrival_anima_=null;
				effect_data_.square_change_eff_obj_=null;
				effect_data_.square_change_anima_=null;
				effect_data_.rare_square_change_eff_obj_=null;
				effect_data_.rare_square_change_anima_=null;
				effect_data_.art_arcana_arrival_object_=null;
				effect_data_.art_arcana_arrival_anima_=null;
				effect_data_.s_from_effet_object_=null;
				effect_data_.s_from_effet_anima_=null;
				effect_data_.sp_cutin_effect_object_=null;
				effect_data_.sp_cutin_effect_anima_=null;
				effect_data_.sp_evolution_anima_effect_object_=null;
				effect_data_.sp_evolution_anima_effect_anima_=null;
				effect_data_.moon_change_effet_object_=null;
				effect_data_.moon_change_effet_anima_=null;
				effect_data_.ticket_change_effet_object_=null;
				effect_data_.ticket_change_effet_anima_=null;
				effect_data_.ss_get_eff_obj_=null;
				effect_data_.ss_get_eff_anima_=null;

				// Lists and data are nulled rather than cleared, so any later handler that touches
				// them would fail.
				arcana_texture_list_=null;
				confirm_texture_=null;
				s_from_sp_texture_dict_=null;
				divide_arcana_texture_list_=null;
				manager_=null;
				arcana_pop_list_=null;
				arcana_data_list_=null;
				get_arcana_rank_list_=null;
				api_summon_data_=null;
				summon_data_=null;
				effect_data_=null;
				sprite_name_list_=null;
				confirm_arcana_data_=null;
				sp_summon_arcana_data_=null;
				sp_arcana_data_=null;
				s_from_sp_arcana_data_=null;
				is_new_sp_arcana_=false;
			}
 			/// <summary>テクスチャIDをセット</summary>
	 		private IEnumerator TextureLoad(SummonManager manager)
	 		{
				// ロード中は黒画面で待機しておく
 				base_panel_.alpha=0f;
 				// Binders load one at a time because each yield waits for the previous load.
 				foreach(var file in binders_)
 				{
					// TextureList maps the binder's tag to the file it should load.
					string filename=TextureList.GetFileName(file.tag_);
 					yield return StartCoroutine(file.binder_.LoadTexture(
						filename,(SetBinderTexture p)=>{p.Apply();}));
				}
 
 
				// Effect data must be loaded before EffectDataSet asks effect_manager_ to create
				// instances.
				yield return StartCoroutine( effect_manager_.LoadEffectCri());
 				// manager_ is assigned before EffectDataSet, whose pooled objects and later steps
 				// use it.
 				manager_=manager;
 
				// Builds the effect instances once per view; SummonStart reuses them for every
				// draw.
				EffectDataSet();
 
 				// ユニークなので初期化はここで
				effect_data_.square_button_.SetDelegate(SquareTap);
				// Resets scale to one on the view's own transform before the first draw.
				transform.localScale=Vector3.one;
 				// Starts idle; no handler acts until SummonStart and a tap move the state on.
 				state_=SummonState.TapWait;
				// Skip presses are routed to SummonEffectSkip, which checks skip_flag_ itself.
				skip_button_.SetDelegate(SummonEffectSkip);
 
 				// Shows the panel again now that loading is done, with the popup hidden until a
 				// draw starts.
 				base_panel_.alpha=1f;
 				marseille_param_.marseille_popup_.SetActive(false);
 				// Signals completion to callers polling texture_load_flag.
 				texture_load_flag_=true;
 			}
 			#region ガチャ演出開始
 
			/// <summary>ガチャ演出開始</summary>
			public void SummonStart(API.RareGachaData summon_data,SummonType summon_type)
			{
				// The card count comes from the API list and bounds every per-card loop
				// afterwards.
				get_arcana_num_=summon_data.get_arcana.Count;
				api_summon_data_=summon_data;
				summon_type_=summon_type;
 				// Data must be prepared first: CreateSummonEffect reads the rank list and
 				// rank_s_confirm_flag_ that SummonStartData fills.
 				SummonStartData();
 				SummonStartObject();
 				// Starts the waiting square with its collider off; LoadTextureList turns it back
 				// on once the card images are loaded.
 				SquareEffectSet();
 				CreateSummonEffect();
 				// Shows the character and balloon over the square until it is tapped.
 				MarseillePopupSet();
			}
			#endregion
 			/// <summary>
 			/// Calls every step handler in a fixed order each frame; each returns unless state_
 			/// matches, so a state set by an earlier handler can already be handled by a later one
 			/// in the same frame.
 			/// </summary>
 			void Update()
 			{
 				SquareChangeUpdate();
 				GetArcanaEffectPopUpdate();
 				ArcanaArrivalFadeCheckUpdate();
 				ArcanaTextureViewUpdate();
 				ArcanaConfirmUpdate();
 				SPArcanaCutInUpdate();
 				SPArcanaEvolutionAnimaUpdate();
 				SPArcanaPopupUpdate();
 			}
 
 
 			#region ガチャ演出開始関数
 			/// <summary>
 			/// Resets the per-draw counters, flags and effect scales, then builds card data, the
 			/// rare and S-confirm flags, the sprite-name lists and starts texture loading.
 			/// </summary>
 			private void SummonStartData()
 			{
 				pop_effect_count_=0;
 				arcana_view_count_=0;
				confirm_timer_=0f;
				get_rare_=false;
				get_ss_rare_=false;
				rank_s_confirm_flag_=true;
				// Every draw starts in TapWait, even if the previous one ended in another state.
				state_=SummonState.TapWait;
 				arcana_texture_.mainTexture=null;
				back_sprite_.cachedGameObject.SetActive(false);
				confirm_texture_=null;
				confirm_arcana_data_=null;
 				// A new dictionary is made here because EndSummonEffect destroyed the textures of
 				// the old one.
 				s_from_sp_texture_dict_=new Dictionary<int ,Texture2D>();
 				sp_summon_arcana_data_=null;
 				sp_arcana_data_=null;
 				s_from_sp_arcana_data_=null;
 				is_new_sp_arcana_=false;
 				get_arcana_rank_list_.Clear();
 				arcana_data_list_.Clear();
				// The three square effects go back to depth 3001; SquareMoveEnd raises them to
				// 3002 while the square changes.
				effect_data_.square_effect_depth_.ReSetQueue(3001);
				effect_data_.rare_square_effect_depth_.ReSetQueue(3001);
				effect_data_.art_square_effect_depth_.ReSetQueue(3001);
				effect_data_.square_effect_depth_.enabled=true;
				effect_data_.rare_square_effect_depth_.enabled=true;
				arcana_param_.arcana_param_obj_.SetActive(false);
				// Zero scale keeps the change and arrival bodies invisible until their handlers
				// see the animation has started and set the scale to one.
				effect_data_.square_change_anima_.transform.localScale=Vector3.zero;
				effect_data_.rare_square_change_anima_.transform.localScale=Vector3.zero;
				effect_data_.rare_arcana_arrival_anima_.transform.localScale=Vector3.zero;
				effect_data_.arcana_arrival_anima_.transform.localScale=Vector3.zero;
 				// Frees assets left over from the previous draw before new textures are decoded.
 				Resources.UnloadUnusedAssets();
 				System.GC.Collect();
 
 				//	ガチャで引いた代物のリスト
 				for(int i=0;i<api_summon_data_.get_arcana.Count;i++)
 				{
					// arcana_data_listにデータを保管
					arcana_data_list_.Add(GameSystem.arcana_manager.GetArcanaData((
						int)api_summon_data_.get_arcana[i].arcanaId));
 
					// Rank list entries are appended in the same order as arcana_data_list_, so
					// index i matches in both.
					get_arcana_rank_list_.Add(arcana_data_list_[i].rank);
 				}
 
 				for(int i=0;i<get_arcana_rank_list_.Count;i++)
 				{
 					// Any card of rank 3 or above marks the draw as rare.
 					if(get_arcana_rank_list_[i]>=3)
 					{
 						get_rare_=true;
 					}
 
					// sp以上で特殊なのでSSという判定
					if(get_arcana_rank_list_[i]>=4
						&&GameSystem.arcana_manager.IsSPArcana(get_arcana_rank_list_[i])==false
						&&summon_type_!=SummonType.Artemis)	// アルテミスはSS以上のみ
					{
						// SP cards are excluded, and in Artemis draws this flag is never set, so
						// Artemis skips the SS cut-in.
						get_ss_rare_=true;
					}
 
 				}
 
				// Sが含まれていない場合は更新してS守護とする
				// SSR以上が入ったらS守護は無い
				if(get_arcana_rank_list_.Count<10)
				{
					// Draws of fewer than ten cards are never S-confirm draws.
					rank_s_confirm_flag_=false;
				}
				else
				{
					// Checks every card but the last; a rank of 3 or more anywhere before it
					// clears the flag.
					for(int i=0;i<get_arcana_rank_list_.Count-1;i++)
					{
						if(get_arcana_rank_list_[i]>=3)
						{
							rank_s_confirm_flag_=false;
						}
					}
					// Example: ranks 1,2,1,1,2,1,1,2,1,3 keep the flag true, while a last card of
					// rank 4 or an SP rank clears it.
					if(get_arcana_rank_list_[get_arcana_rank_list_.Count-1]>=4||
						GameSystem.arcana_manager.IsSPArcana(get_arcana_rank_list_[get_arcana_rank_list_.Count-1])==true)
					{
						rank_s_confirm_flag_=false;
					}
				}
 				//見せるフラグはここから持ってくる感じ
 				summon_data_=manager_.summon_arcana_data.GetSummonData();
 				// テクスチャ名を取得
 				ArcanaSpriteNameList(sprite_name_list_);
 				// Only SP cards contribute names here, so this list is often empty.
 				SetSFromSPSpriteNameList(s_from_sp_sprite_name_list_);
				// テクスチャ取得
 				StartCoroutine(GetSummonArcanaTexture());
 			}
			/// <summary>オブジェクトをアクティブにして起動に消すもののスケールも初期化する</summary>
			private void SummonStartObject()
			{
				// Hides the header and launcher while the draw plays; EndSummonEffect turns them
				// back on.
				GameSystem.header.HeaderActiveNonDisable(false);
				GameSystem.launcher.LauncherActive(false);
				arcana_base_object_.SetActive(false);
				all_tap_button_.gameObject.SetActive(false);

				// Activating this object is what lets Update run the step handlers.
				this.gameObject.SetActive(true);

				manager_.summon_marseille_popup.MarseillePopupActive(false);
			}
			/// <summary>プールしてアルカナのポップ効果</summary>
			private void CreateSummonEffect()
			{
				// A fresh pool is created for each prefab at every start, then one pop is taken
				// per card.
				arcana_pop_list_.Clear();
				// Pools are made from the instances EffectDataSet created, which are kept inactive
				// as templates.
				PrefabPool pool=new PrefabPool( arcana_pop_trans_);
				manager_.scene_controller_.PrefabPoolCreate(pool);
				PrefabPool pool_rare=new PrefabPool( rare_arcana_pop_trans_);
				manager_.scene_controller_.PrefabPoolCreate(pool_rare);


				// Pop i matches card i, so bubbles appear in draw order with that card's rarity.
				for(int i=0;i<get_arcana_num_;i++)
				{
					SetPopEffectData(get_arcana_rank_list_[i]);
				}
			}
 			/// <summary>
 			/// Clears the unused texture list and waits for all card images to be fetched into the
 			/// binder.
 			/// </summary>
 			private IEnumerator GetSummonArcanaTexture()
 			{
 				arcana_texture_list_.Clear();
 				yield return StartCoroutine(LoadTextureList());
 			}
 			/// <summary>
 			/// Fetches every needed file into the binder, decodes only the first card and the
 			/// confirm image, then lets the square take taps.
 			/// </summary>
 			private IEnumerator LoadTextureList()
 			{
 				// 最後に引いたアルカナを確認
 				ArcanaData arcana_data=
					arcana_data_list_[arcana_data_list_.Count-1];
 
 				// Sアルカナの時はエフェクトを見せるため更新前のデータも取得る
 				if(rank_s_confirm_flag_==true)
 				{
					// The confirm image is the same suit at one rank lower, e.g. a rank 3 last
					// card shows its rank 2 version first.
					confirm_arcana_data_=
						GameSystem.arcana_manager.GetArcanaData((
							arcana_data.suit),(arcana_data.rank-1));
					string name=GameSystem.arcana_manager.GetArcanaUpSpriteName(confirm_arcana_data_.id);
					yield return StartCoroutine(GameSystem.binder.LoadFile(this,name));
					// On a failed load confirm_texture_ stays null, and the confirm step would
					// show no image.
					if(!GameSystem.binder.load_files.ContainsKey(name)){
						Debug.LogError(string.Format("Failed to load file({0})",name));
					}
					else
					{
						// A 0x0 texture is created and LoadImage sizes it from the file bytes.
						Texture2D arcana_tex=new Texture2D(0,0,TextureFormat.ARGB32,false);
						arcana_tex.name="Summon_Arcana_confirm";
						confirm_texture_=arcana_tex;
						confirm_texture_.LoadImage(GameSystem.binder.load_files[name]);
					}
 				}
 
 				// Files are fetched for every card up front, but decoding waits until each card is
 				// shown.
 				for(int i=0;i<sprite_name_list_.Count;i++)
 				{
					yield return StartCoroutine(GameSystem.binder.LoadFile(this, sprite_name_list_[i]));
				}
 				// S-rank images of SP cards are fetched now so SetSRankArcanaTextureFromSP can
 				// decode them without waiting.
 				for(int i=0;i<s_from_sp_sprite_name_list_.Count;i++)
 				{
					yield return StartCoroutine(GameSystem.binder.LoadFile(this, s_from_sp_sprite_name_list_[i]));
				}
 
 				// 切り替え時には0とそれ以外にしか成らない為2つ以上の読み込みはしない
 				for(int i=0;i<sprite_name_list_.Count;i++)
 				{
 					// Only card 0 is decoded here, into slot 0; later cards are decoded one at a
 					// time by DivideLoadTexture.
 					if(i<1)
 					{
						if(!GameSystem.binder.load_files.ContainsKey(sprite_name_list_[i]))
						{
							Debug.LogError(string.Format("Failed to load file({0})",sprite_name_list_[i]));
							continue;
						}
						Texture2D arcana_tex=new Texture2D(0,0,TextureFormat.ARGB32,false);
						arcana_tex.name=string.Format("Summon_Arcana_List{0}",i);
						divide_arcana_texture_list_[i]=null;
						divide_arcana_texture_list_[i]=arcana_tex;
 						divide_arcana_texture_list_[i].LoadImage(GameSystem.binder.load_files[sprite_name_list_[i]]);
 						
 					}
 				}
				
 				// The square becomes tappable only after all file loads above have finished.
 				effect_data_.square_collider_.enabled=true;
 			}
			/// <summary>分割読み込みをするデータ</summary>
 			private void DivideLoadTexture()
 			{
				// Decodes the current card into slot arcana_view_count_%2 and destroys the other
				// slot's texture, so at most two card textures exist.
				divide_arcana_texture_list_[arcana_view_count_%2]=null;
				// On a failed load the other slot is still destroyed, and the current slot stays
				// null.
				if(!GameSystem.binder.load_files.ContainsKey(sprite_name_list_[arcana_view_count_]))
				{
					Debug.LogError(string.Format("Failed to load file({0})",sprite_name_list_[arcana_view_count_]));
					Destroy(divide_arcana_texture_list_[(arcana_view_count_+1)%2]);
					return;
				}

				// Example: showing card index 3 writes slot 1 and destroys slot 0, which held card
				// 2.
				Texture2D arcana_tex=new Texture2D(0,0,TextureFormat.ARGB32,false);
				arcana_tex.name=string.Format("Summon_Arcana_Load{0}",arcana_view_count_);
				divide_arcana_texture_list_[arcana_view_count_%2]=arcana_tex;
				divide_arcana_texture_list_[arcana_view_count_%2].LoadImage(GameSystem.binder.load_files[sprite_name_list_[arcana_view_count_]]);
				// Destroying after assigning keeps the previous card's texture alive until the new
				// one is in place.
				Destroy(divide_arcana_texture_list_[(arcana_view_count_+1)%2]);
 			}
 
 			/// <summary>
 			/// Returns the rank 3 card of the same suit; callers must handle a null result.
 			/// </summary>
 			private ArcanaData GetSRankArcanaDataFromSP(ArcanaData sp_arcana_data)
 			{
 				return GameSystem.arcana_manager.GetArcanaData(sp_arcana_data.suit,3);
 			}
 			/// <summary>
 			/// Decodes the S-rank image for an SP card once per S card id; a second SP card mapping
 			/// to the same id reuses the stored texture.
 			/// </summary>
 			private void SetSRankArcanaTextureFromSP(ArcanaData s_from_sp_arcana_data)
 			{
 				// Skipping here means a duplicate id never creates a second texture.
 				if(s_from_sp_texture_dict_.ContainsKey(s_from_sp_arcana_data.id))
 				{
 					return;
 				}
 				// The entry is added before the load check, so a failed load still leaves an empty
 				// texture in the dictionary.
 				s_from_sp_texture_dict_[s_from_sp_arcana_data.id]=new Texture2D(0,0,TextureFormat.ARGB32,false);
 				s_from_sp_texture_dict_[s_from_sp_arcana_data.id].name=string.Format("Summon_Arcana_S_from_SP{0}",arcana_view_count_);
 				string s_rank_sprite_name=GameSystem.arcana_manager.GetArcanaUpSpriteName(s_from_sp_arcana_data.id);
				// The file must have been fetched by LoadTextureList; otherwise only an error is
				// logged.
				if(!GameSystem.binder.load_files.ContainsKey(s_rank_sprite_name))
				{
					Debug.LogError(string.Format("Failed to load file({0})",s_rank_sprite_name));
					return ;
				}
	 			s_from_sp_texture_dict_[s_from_sp_arcana_data.id].LoadImage(GameSystem.binder.load_files[s_rank_sprite_name]);
 			}
 			/// <summary>
 			/// Decides whether the SP card at view_count is new to the player: the server flag
 			/// counts first, then earlier copies in this draw, then the ranks already displayed for
 			/// the owned card.
 			/// </summary>
 			private bool IsNewSPArcana(API.RareGachaData api_summon_data,int view_count)
 			{
 				int rank=(int)api_summon_data.get_arcana[view_count].rank;
 				// The SP test here is made on the API rank minus one, not on the rank itself.
 				int card_type=(rank-1);
 
 				if(GameSystem.arcana_manager.IsSPArcana(card_type)==false)
 				{
 					return false;
 				}
 
 				// A server newFlag of 1 settles it as new without further checks.
 				if(api_summon_data.get_arcana[view_count].newFlag==1)
 				{
 					return true;
 				}
 
				// 前に出ている場合の確認処理
 				for(int i=(view_count-1);i>=0;i--)
 				{
 					// A copy with the same id earlier in this draw already counted as new, so this
 					// one is not.
 					if(api_summon_data.get_arcana[i].arcanaId==api_summon_data.get_arcana[view_count].arcanaId)
 					{
 						return false;
 					}
 				}
 
 				// Looks up the player's owned copy to see which ranks have already been displayed.
 				BattleArcanaData arcana_data=GameSystem.arcana_manager.GetHasArcanaData((int)api_summon_data.get_arcana[view_count].arcanaId);
 				// With no owned data or no displayed-rank list the card is treated as not new.
 				if(arcana_data==null||arcana_data.allDispRank==null)
 				{
 					return false;
 				}
 				// If the drawn rank is among the displayed ranks the card is not new; otherwise it
 				// is.
 				foreach(int key in arcana_data.allDispRank)
 				{
 					if(key==rank)
 					{
 						return false;
 					}
 				}
 				return true;
 
 			}
	 		/// <summary>アルカナのテクスチャ名リストの作成</summary>
 			private void ArcanaSpriteNameList(List<string>in_list)
 			{
				// Builds one up-sprite name per drawn card, index aligned with arcana_data_list_.
				in_list.Clear();
	 			string num_text=string.Empty;
	 			// Runs to get_arcana_num_, which equals the length of arcana_data_list_ for the
	 			// current draw.
	 			for(int i=0;i<get_arcana_num_;i++)
	 			{
					num_text=GameSystem.arcana_manager.GetArcanaUpSpriteName(arcana_data_list_[i].id);
					in_list.Add(num_text);
	 			}
 			}
	 		/// <summary>
	 		/// Builds names only for drawn SP cards, so indexes do not match draw order.
	 		/// </summary>
	 		private void SetSFromSPSpriteNameList(List<string>in_list)
	 		{
				in_list.Clear();
	 			string num_text=string.Empty;
	 			for(int i=0;i<get_arcana_num_;i++)
	 			{
 		 			// Non-SP cards add nothing.
 		 			if(GameSystem.arcana_manager.IsSPArcana(arcana_data_list_[i].rank)==false)
					{
						continue;
					}
					ArcanaData s_from_sp_arcana_data=GetSRankArcanaDataFromSP(arcana_data_list_[i]);
					// When no S counterpart exists, a warning is logged and that card's image is
					// not fetched.
					if(s_from_sp_arcana_data==null)
					{
						Debug.LogWarningFormat("Failed to get S rank arcana data. id : {0}.",arcana_data_list_[i].id);
						continue;
					}
					num_text=GameSystem.arcana_manager.GetArcanaUpSpriteName(s_from_sp_arcana_data.id);
					in_list.Add(num_text);
	 			}
	 		}
			/// <summary>エフェクトのデータのセット</summary>
			private void SetPopEffectData(int rank)
			{
				// Takes a pooled pop for one card, choosing the rare prefab by rank and the
				// S-confirm flag.
				Transform set_pop_trans=null;
				// In an S-confirm draw every bubble uses the normal prefab, so the last card's
				// bubble looks the same as the others.
				if(rank_s_confirm_flag_==false)	// S確定でない場合
				{
					if(rank>=3)	// レア以上
					{
						set_pop_trans= manager_.scene_controller_.PoolObjectCreate( rare_arcana_pop_trans_);
					}
					else
					{
						set_pop_trans= manager_.scene_controller_.PoolObjectCreate( arcana_pop_trans_);
					}
				}
				else
				{
					set_pop_trans= manager_.scene_controller_.PoolObjectCreate( arcana_pop_trans_);
				}

				// Parented under the effect base and kept inactive until ArcanaPopEffectTimer
				// turns it on.
				set_pop_trans.parent=effect_base_trans_;
				set_pop_trans.localScale=Vector3.one;
				set_pop_trans.gameObject.SetActive(false);
				arcana_pop_list_.Add(set_pop_trans);
			}
			/// <summary>エフェクトの削除関数</summary>
			private void DespownSummonEffect()
			{
				// Returns each card's pop object to the pool at the end of a draw.
				for(int i=0;i<arcana_pop_list_.Count;i++)
				{
					arcana_pop_list_[i].gameObject.SetActive(true);
					manager_.scene_controller_.PoolDespown(arcana_pop_list_[i] );
				}
			}
			/// <summary>スクエアのエフェクトを起動する</summary>
			private void SquareEffectSet()
			{
				// The loop sound plays until SquareTap stops it through this handle.
				square_loop_se_=AtomAudioPlayer.Play("SUMMON_TAP_WAIT",false,false);
				effect_data_.square_effect_object_.transform.localPosition=new Vector3(0,0f,0f);
				effect_data_.square_effect_object_.SetActive(true);
				// The collider stays off until LoadTextureList finishes, so early taps on the
				// square do nothing.
				effect_data_.square_collider_.enabled=false;
			}
			/// <summary>マルセイユの登場演出セット</summary>
			private void MarseillePopupSet()
			{
				// Balloon text comes from the scene's text bank under a fixed key.
				string str=GameTextBank.GameTextList.GetTable(manager_.TextBankSceneName,"SUMMON_MARSEILLE_TEXT_01").text;
				marseille_param_.marseille_label_.text=str;
				// The character starts off to the right; SquareTap moves it to x 224.
				marseille_param_.marseille_texture_.transform.localPosition=new Vector3(910,-185,0);
 				marseille_param_.marseille_popup_.SetActive(true);
				marseille_param_.tap_text_obj_.SetActive(true);
				marseille_param_.balloon_obj_.SetActive(false);
				marseille_param_.balloon_obj_.transform.localScale=Vector3.zero;
				// Curve animation 0 runs first, and MarseilleBallonView is called when it ends to
				// open the balloon.
				marseille_param_.curve_anima_.StartAnimation(0,MarseilleBallonView);
				marseille_param_.marseille_texture_.alpha=0f;
 				// Fades the character texture from alpha 0 to 1 over 0.25 s through MarseilleFade,
 				// called by name on this object.
 				Hashtable anima_hash=new Hashtable();
 				anima_hash.Add("from",0f);
 				anima_hash.Add("to",1f);
 				anima_hash.Add("time",0.25f);
 				anima_hash.Add("onupdate","MarseilleFade");
 				anima_hash.Add("onupdatetarget",this.gameObject);
 				iTween.ValueTo(marseille_param_.marseille_texture_.gameObject,anima_hash);
 				// Puts up a background panel behind the popup; EndSummonEffect removes it with
 				// BackOff.
 				GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kNonePanel,-1,0,0.7f);
			}
			/// <summary>バルーンセット</summary>
			private void MarseilleBallonView()
			{
				// Shows the balloon and starts its scale curve; it was set to zero scale in
				// MarseillePopupSet.
				marseille_param_.balloon_obj_.SetActive(true);
				marseille_param_.curve_scale_.PlayScaleAimation(0,null);
			}
			/// <summary>スクエアをタップした場合</summary>
			private void SquareTap(int flag)
			{
				// Reacts to the square being tapped: stops the waiting loop, mutes BGM, hides the
				// prompt and starts the character fade-out, whose completion starts SquareMoveEnd.
				square_loop_se_.Stop();
				// The current volume is saved before muting so EndSummonEffect can restore it.
				bgm_volume_=AtomAudioPlayer.GetVolume("bgm");
				AtomAudioPlayer.SetVolume("bgm",0f);

				effect_data_.square_change_eff_obj_.SetActive(false);
				effect_data_.rare_square_change_eff_obj_.SetActive(false);
				effect_data_.square_collider_.enabled=false;
				marseille_param_.tap_text_obj_.SetActive(false);
				marseille_param_.balloon_obj_.SetActive(false);
				// Normal and Accounting share one start sound; Artemis has its own.
				switch(summon_type_)
				{

					case SummonType.Normal:
						AtomAudioPlayer.Play("SUMMON_START_1_1",false,false);
						break;
					case SummonType.Accounting:
						AtomAudioPlayer.Play("SUMMON_START_1_1",false,false);
						break;
					case SummonType.Artemis:
						AtomAudioPlayer.Play("SUMMON_START_2_1",false,false);
						break;
				}
				// Puts the character at x 224 and plays curve animation 1.
				marseille_param_.marseille_texture_.transform.localPosition=new Vector3(224,-185,0);
				marseille_param_.curve_anima_.StartAnimation(1,null);
				// Fades the character from alpha 1 to 0 over 0.25 s and then calls WaitBgmFade by
				// name.
				Hashtable anima_hash=new Hashtable();
				anima_hash.Add("from",1f);
				anima_hash.Add("to",0f);
				anima_hash.Add("time",0.25f);
				anima_hash.Add("onupdate","MarseilleFade");
				anima_hash.Add("onupdatetarget",this.gameObject);
				anima_hash.Add("oncomplete","WaitBgmFade");
				anima_hash.Add("oncompletetarget",this.gameObject);
				// The tween is attached to the square effect object, but its onupdate and
				// oncomplete target this view.
				iTween.ValueTo(effect_data_.square_effect_object_,anima_hash);
			}
			/// <summary>マルセイユ演出のアルファ状況</summary>
			private void MarseilleFade(float value)
			{
				// iTween onupdate target; receives the interpolated alpha for the character
				// texture.
				marseille_param_.marseille_texture_.alpha=value;
			}
			/// <summary>
			/// iTween oncomplete target; needs a method by name, so it only starts the coroutine.
			/// </summary>
			private void WaitBgmFade()
			{
				StartCoroutine(SquareMoveEnd());
			}
			/// <summary>スクエアの移動が完了した時</summary>
			private IEnumerator SquareMoveEnd()
			{
				// Waits 0.5 s after the fade before the square change begins.
				yield return new WaitForSeconds(0.5f);
				square_fade_flag_=false;
				state_=SummonState.SquareChange;
				// Skipping becomes possible from the square change onward.
				skip_flag_=false;
				skip_button_.gameObject.SetActive(true);
				marseille_param_.marseille_popup_.SetActive(false);

				// Raises the square effects to depth 3002 while the change plays;
				// FadeInArcanaChange sets them back to 3001.
				effect_data_.square_effect_depth_.ReSetQueue(3002);
				effect_data_.rare_square_effect_depth_.ReSetQueue(3002);
				effect_data_.art_square_effect_depth_.ReSetQueue(3002);
	 			// Each draw type has its own change effect and sound; Accounting picks the rare
	 			// variant when get_rare_ is true.
	 			switch(summon_type_)
	 			{
					case SummonType.Normal:
						AtomAudioPlayer.Play("SUMMON_TICKET_PLAY",false,false);
		 				effect_data_.ticket_change_effet_object_.SetActive(true);
						effect_data_.ticket_change_effet_anima_.transform.localScale=Vector3.zero;

	 					break;
					case SummonType.Accounting:
						AtomAudioPlayer.Play("SUMMON_AMETHYST_PLAY",false,false);
						// The change body starts at zero scale; SquareChangeUpdate shows it once
						// its animation has begun.
						if(get_rare_==false)
						{
			 				effect_data_.square_change_eff_obj_.SetActive(true);
							effect_data_.square_change_anima_.transform.localScale=Vector3.zero;
						}
						else
						{	
							effect_data_.rare_square_change_eff_obj_.SetActive(true);
							effect_data_.rare_square_change_anima_.transform.localScale=Vector3.zero;
						}
						break;
					case SummonType.Artemis:
						AtomAudioPlayer.Play("SUMMON_MOON_PLAY",false,false);
		 				effect_data_.moon_change_effet_object_.SetActive(true);
						effect_data_.moon_change_effet_anima_.transform.localScale=Vector3.zero;
						break;
				}
			}
			/// <summary>スクエアの演出</summary>
			private void SquareChangeUpdate()
			{
				// Watches the active change animation: shows it once it starts, and at normalized
				// time 0.57 swaps the square to its rare or art variant, triggers LoopEnd and
				// moves to FadeInWait.
				float time=0f;
 				if(state_!=SummonState.SquareChange)
 				{
 					return;
 				}
				switch(summon_type_)
				{
					case SummonType.Normal:
						// All three types use 0.57, the normalized time at which the change is
						// treated as done.
						time=0.57f;	//何秒後にアルカナが見えるのか
						square_change_state_=
							effect_data_.ticket_change_effet_anima_.GetCurrentAnimatorStateInfo(0);
						break;
					case SummonType.Accounting:
						if(get_rare_==false)
						{
							time=0.57f;
							square_change_state_= 
							effect_data_.square_change_anima_.GetCurrentAnimatorStateInfo(0);
						}
						else
						{
							time=0.57f;
							square_change_state_=
							effect_data_.rare_square_change_anima_.GetCurrentAnimatorStateInfo(0);
						}
						break;
					case SummonType.Artemis:
						time=0.57f;
						square_change_state_=
							effect_data_.moon_change_effet_anima_.GetCurrentAnimatorStateInfo(0);
						break;
				}
				// A normalized time above 0 means the Animator has started, so the zero-scaled
				// body can be shown without a first-frame pop.
				if(square_change_state_.normalizedTime>0f)
				{
					switch(summon_type_)
					{
						case SummonType.Normal:
	 						effect_data_.ticket_change_effet_anima_.transform.localScale=Vector3.one;
							break;
						case SummonType.Accounting:
							if(get_rare_==false)
							{
								effect_data_.square_change_anima_.transform.localScale=Vector3.one; 
							}
							else
							{
								effect_data_.rare_square_change_anima_.transform.localScale=Vector3.one; 
							}
							break;
						case SummonType.Artemis:
							effect_data_.moon_change_effet_anima_.transform.localScale=Vector3.one;
							break;
					}
 				}
				// Example: with a rare Accounting draw, once the rare change passes 0.57 the plain
				// square is hidden and the rare square shown.
				if(square_change_state_.normalizedTime>=(time))
				{
 					// Set here and consumed below in the same call, so LoopEnd fires on the frame
 					// the threshold is crossed.
 					square_fade_flag_=true;
 					switch(summon_type_)
 					{
 						case SummonType.Normal:
							if(get_rare_)
							{
	 							effect_data_.square_effect_object_.SetActive(false);
								effect_data_.rare_square_effect_object_.SetActive(true);
							}
 							break;
						case SummonType.Accounting:

							if(get_rare_)
 							{
	 							effect_data_.square_effect_object_.SetActive(false);
								effect_data_.rare_square_effect_object_.SetActive(true);
							}
 							break;
						case SummonType.Artemis:
							// Artemis always swaps to the art square, whatever the rarity.
							effect_data_.square_effect_object_.SetActive(false);
							effect_data_.art_square_effect_object_.SetActive(true);
							break;
 					}
 					effect_data_.square_collider_.enabled=false;
 				}
 				// Ends the loop on whichever square is now visible.
 				if(square_fade_flag_)
 				{
 					switch(summon_type_)
 					{
 						case SummonType.Normal:
							if(get_rare_)
							{
								effect_data_.rare_square_effect_anima_.SetTrigger("LoopEnd");
							}
							else
							{
 								effect_data_.square_effect_anima_.SetTrigger("LoopEnd");
							}
 							break;
						case SummonType.Accounting:
							if(get_rare_)
							{
 								effect_data_.rare_square_effect_anima_.SetTrigger("LoopEnd");
							}
							else
							{
 								effect_data_.square_effect_anima_.SetTrigger("LoopEnd");
							}
 							break;
						case SummonType.Artemis:
							effect_data_.art_square_effect_anima_.SetTrigger("LoopEnd");
							break;
 					}
 					square_fade_flag_=false;
					// The state leaves SquareChange here, so the block above runs only once.
					state_=SummonState.FadeInWait;
 					effect_data_.square_collider_.enabled=false;
 				}
 			}
			/// <summary>アルカナポップのエフェクト開始</summary>
			private void StartArcanaPopEffect()
			{
				// Runs every frame outside ArcanaPopEffect, but acts only in FadeInWait.
				if(state_==SummonState.FadeInWait)
				{
	 				if(GameSystem.fade_controller.IsFade()==false)
	 				{
	 					effect_data_.square_collider_.enabled=false;
	 				}
				}
				else
				{
					return;
				}
 
 				// Reads the visible square's Animator, chosen by type and rarity as in
 				// SquareChangeUpdate.
 				switch(summon_type_){
 				case SummonType.Normal:
 					if(get_rare_)
 					{
 						anima_state_=effect_data_.rare_square_effect_anima_.GetCurrentAnimatorStateInfo(0);
 					}
 					else
 					{
 						anima_state_=effect_data_.square_effect_anima_.GetCurrentAnimatorStateInfo(0);
 					}
 					break;
 				case SummonType.Accounting:
 					if(get_rare_)
 					{
 						anima_state_= effect_data_.rare_square_effect_anima_.GetCurrentAnimatorStateInfo(0);
 					}
 					else
 					{
 						anima_state_= effect_data_.square_effect_anima_.GetCurrentAnimatorStateInfo(0);
 					}
 					break;
 				case SummonType.Artemis:
 					anima_state_= effect_data_.art_square_effect_anima_.GetCurrentAnimatorStateInfo(0);
 					break;
 				}
 
 
 
				// Only the state tagged SummonLoop counts, so the LoopEnd transition has to reach
				// it first.
				if(anima_state_.IsTag("SummonLoop"))
				{
					effect_data_.square_collider_.enabled=false;
					// Bubbles start once that loop reaches square_effect_time_, 0.8 of its length.
					if(anima_state_.normalizedTime>=square_effect_time_)
					{
						state_=SummonState.ArcanaPopEffect;
					}
					
				}
			}
 			/// <summary>アルカナポップのエフェクトの更新</summary>
			private void GetArcanaEffectPopUpdate()
			{
				// Outside the pop step the bubble timer stays at 0 and the pop step's start
				// condition is checked.
				if(state_!=SummonState.ArcanaPopEffect)
				{
					// Resetting here makes the first bubble wait a full delay after the step
					// begins.
					pop_now_time_=0f;
					StartArcanaPopEffect();
					return;
				}
				// In the pop step, bubbles are launched until all are out, then the handler waits
				// for them to finish.
				GetArcanaEffectPop();
			}
			/// <summary>カードの飛び出し演出が終わってから登場演出</summary>
			private void GetArcanaEffectPop()
			{

				// The bubbles are launched first; only after the last one does the end check run.
				if(pop_effect_count_<get_arcana_num_)
				{
					//泡が飛び出す演出
 					ArcanaPopEffectTimer();
				}
				else
				{
					ArcanaEffectPopEndCheck();
				}
			}
			/// <summary>アルカナの泡のTimer演出開始</summary>
			private void ArcanaPopEffectTimer()
			{
				// Artemis bubbles are 1.2 s apart, others 0.2 s.
				if(summon_type_!=SummonType.Artemis)
				{
					pop_effect_delay_time_=0.2f;
				}
				else if(summon_type_==SummonType.Artemis)
				{
					pop_effect_delay_time_=1.2f;
				}
				// Example: a ten-card Normal draw launches one bubble every 0.2 s, the last about
				// 2 s after the step starts.
				pop_now_time_+=Time.deltaTime;
				// The timer resets to 0 after each bubble, so leftover time beyond the delay is
				// dropped.
				if(pop_now_time_>=pop_effect_delay_time_)
				{
					AtomAudioPlayer.Play("SUMMON_BALL_POP",false,false);
					arcana_pop_list_[pop_effect_count_].gameObject.SetActive(true);
 					pop_effect_count_++;
					pop_now_time_=0f;
				}
			}
			/// <summary>アルカナの登場演出の終了</summary>
			private void ArcanaEffectPopEndCheck()
			{
				// Waits until every pop object has gone inactive again before the arrival effect
				// starts.
				for(int i=0;i<arcana_pop_list_.Count;i++)
				{
					if(arcana_pop_list_[i].gameObject.activeSelf==true)
					{

						return;
					}
				}
				GetArcanaEffectPopEnd();
			}
			/// <summary>ガチャを引いた時のアルカナ演出の終了タイミング</summary>
			private void GetArcanaEffectPopEnd()
			{
				// Ends the square's loop and immediately starts the arrival effect.
				switch(summon_type_){
					case SummonType.Normal:
						if(get_rare_)
						{
							effect_data_.rare_square_effect_anima_.SetTrigger("LoopEnd");
						}
						else
						{
							effect_data_.square_effect_anima_.SetTrigger("LoopEnd");
						}
						break;
					case SummonType.Accounting:
						if(get_rare_)
						{
							effect_data_.rare_square_effect_anima_.SetTrigger("LoopEnd");
						}
						else
						{
							effect_data_.square_effect_anima_.SetTrigger("LoopEnd");
						}
						break;
					case SummonType.Artemis:
						effect_data_.art_square_effect_anima_.SetTrigger("LoopEnd");
						break;
				}
				ArcanaArrivalEffectStart();
			}
			/// <summary>アルカナ登場演出開始</summary>
			private void ArcanaArrivalEffectStart()
			{
				// Chooses the arrival effect: SS draws go through a timed cut-in, rare and normal
				// draws use their own arrival, Artemis uses the art arrival.
				switch(summon_type_){
					case SummonType.Normal:
						//SS獲得時は専用演出

						if(get_ss_rare_)
						{
							// The SS path sets SsRareWait itself and only reaches
							// ArcanaArrivalEffect after 0.5 s.
							StartCoroutine(SsRareEffectWait());
						}
						else
						{
							AtomAudioPlayer.Play("SUMMON_START_1_2",false,false);
							if(get_rare_)
							{
								effect_data_.rare_arcana_arrival_object_.SetActive(true);
								effect_data_.rare_arcana_arrival_anima_.transform.localScale=Vector3.zero;
							}
							else
							{
								effect_data_.arcana_arrival_object_.SetActive(true);
								effect_data_.arcana_arrival_anima_.transform.localScale=Vector3.zero;
							}
							state_=SummonState.ArcanaArrivalEffect;
							}

						break;
					case SummonType.Accounting:

						if(get_ss_rare_)
						{
							StartCoroutine(SsRareEffectWait());
						}
						else
						{
							AtomAudioPlayer.Play("SUMMON_START_1_2",false,false);
							if(get_rare_)
							{
								effect_data_.rare_arcana_arrival_object_.SetActive(true);
								effect_data_.rare_arcana_arrival_anima_.transform.localScale=Vector3.zero;
							}
							else
							{
								effect_data_.arcana_arrival_object_.SetActive(true);
								effect_data_.arcana_arrival_anima_.transform.localScale=Vector3.zero;
							}
							state_=SummonState.ArcanaArrivalEffect;
							}
						break;
					// Artemis never takes the SS path because get_ss_rare_ is never set for it.
					case SummonType.Artemis:
						AtomAudioPlayer.Play("SUMMON_START_2_2",false,false);
						effect_data_.art_arcana_arrival_object_.SetActive(true);
						effect_data_.art_arcana_arrival_anima_.transform.localScale=Vector3.zero;
						state_=SummonState.ArcanaArrivalEffect;
						break;
				}
			}
 			/// <summary>
 			/// Holds the SS cut-in for 0.5 s, then starts it unless the state has changed
 			/// meanwhile.
 			/// </summary>
 			private IEnumerator SsRareEffectWait()
 			{
				state_=SummonState.SsRareWait;
 				yield return new WaitForSeconds(0.5f);
				// A skip during the wait moves the state on, so the cut-in is not started
				// afterwards.
				if(state_!=SummonState.SsRareWait)
				{
					yield break;
				}
 				AtomAudioPlayer.Play("SUMMON_GET_SS_RARE",false,false);
 				effect_data_.ss_get_eff_obj_.SetActive(true);
 				effect_data_.ss_get_eff_anima_.transform.localScale=Vector3.zero;
				// From here ArcanaArrivalFadeCheckUpdate follows the SS cut-in Animator.
				state_=SummonState.ArcanaArrivalEffect;
 			}
 			/// <summary>アルカナ登場演出後のフェード処理チェック</summary>
 			private void ArcanaArrivalFadeCheckUpdate()
 			{
 				// Follows the active arrival effect: shows it once it starts, whitens the screen
 				// near its end, and moves to the first card once its object has deactivated.
 				if(state_!=SummonState.ArcanaArrivalEffect)
 				{ return;}
 				// The SS cut-in takes priority over rare, which takes priority over normal.
 				switch(summon_type_){
 				case SummonType.Normal:
 					if(get_ss_rare_)
 					{
 						arrival_anima_state_=effect_data_.ss_get_eff_anima_.GetCurrentAnimatorStateInfo(0);
 					}
 					else if(get_rare_)
 					{
 						arrival_anima_state_= effect_data_.rare_arcana_arrival_anima_.GetCurrentAnimatorStateInfo(0);
 					}
 					else
 					{
 						arrival_anima_state_=effect_data_.arcana_arrival_anima_.GetCurrentAnimatorStateInfo(0);
 					}
 					break;
 				case SummonType.Accounting:
 					if(get_ss_rare_)
 					{
 						arrival_anima_state_=effect_data_.ss_get_eff_anima_.GetCurrentAnimatorStateInfo(0);
 					}
 					else if(get_rare_)
 					{
 						arrival_anima_state_= effect_data_.rare_arcana_arrival_anima_.GetCurrentAnimatorStateInfo(0);
 					}
 					else
 					{
 						arrival_anima_state_= effect_data_.arcana_arrival_anima_.GetCurrentAnimatorStateInfo(0);
 					}
 					break;
 				case SummonType.Artemis:
 					arrival_anima_state_= effect_data_.art_arcana_arrival_anima_.GetCurrentAnimatorStateInfo(0);
 					break;
 				}
 
 				// Same start check as in SquareChangeUpdate: a zero-scaled body is shown once its
 				// animation time is above 0.
 				if(arrival_anima_state_.normalizedTime>0f)
 				{
 					switch(summon_type_){
 					case SummonType.Normal:
 						if(get_ss_rare_)
 						{
 							effect_data_.ss_get_eff_anima_.transform.localScale=Vector3.one;
 						}
 						else if(get_rare_)
 						{
 							effect_data_.rare_arcana_arrival_anima_.transform.localScale=Vector3.one;
 						}
 						else
 						{
 							effect_data_.arcana_arrival_anima_.transform.localScale=Vector3.one;
 						}
 						break;
 					case SummonType.Accounting:
 						if(get_ss_rare_)
 						{
 							effect_data_.ss_get_eff_anima_.transform.localScale=Vector3.one;
 						}
 						else if(get_rare_)
 						{
 							effect_data_.rare_arcana_arrival_anima_.transform.localScale=Vector3.one;
 						}
 						else
 						{
 							effect_data_.arcana_arrival_anima_.transform.localScale=Vector3.one;
 						}
 						break;
 					case SummonType.Artemis:
 						effect_data_.art_arcana_arrival_anima_.transform.localScale=Vector3.one;
 						break;
 					}
 				}
 				// At 95% of a non-SS arrival the flash is hidden and a white fade-on starts; SS
 				// arrivals get no white fade here.
 				if(arrival_anima_state_.normalizedTime>=0.95f)
 				{
 					if(get_ss_rare_==false)	// SSR未満
 					{
 						back_flash_eff_obj_.SetActive(false);
 						GameSystem.fade_controller.FadeOn(0,1f,Color.white);
 					}
 
 					
 				}
 				
 				
 				// The step ends when the active arrival object has deactivated, which
 				// FadeInArcanaChange then follows.
 				switch(summon_type_){
 				case SummonType.Normal:
 					if(get_ss_rare_)
 					{
 						if(effect_data_.ss_get_eff_obj_.activeSelf==false)
 						{
 							FadeInArcanaChange();
 						}
 					}
 					else if(get_rare_)
 					{
 						if(effect_data_.rare_arcana_arrival_object_.activeSelf==false)
 						{
 							FadeInArcanaChange();
 						}
 					}
 					else
 					{
 						if(effect_data_.arcana_arrival_object_.activeSelf==false)
 						{
 							FadeInArcanaChange();
 						}
 					}
 					break;
 				case SummonType.Accounting:
 					if(get_ss_rare_)
 					{
 						if(effect_data_.ss_get_eff_obj_.activeSelf==false)
 						{
 							FadeInArcanaChange();
 						}
 					}
 					else if(get_rare_)
 					{
 						if(effect_data_.rare_arcana_arrival_object_.activeSelf==false)
 						{
 							FadeInArcanaChange();
 						}
 					}
 					else
 					{
 						if(effect_data_.arcana_arrival_object_.activeSelf==false)
 						{
 							FadeInArcanaChange();
 						}
 					}
 					break;
 				case SummonType.Artemis:
 					if(effect_data_.art_arcana_arrival_object_.activeSelf==false)
 					{
 						FadeInArcanaChange();
 					}
 					break;
 				}
 			}
			/// <summary>アルカナが登場した後のフェードインの処理</summary>
			private void FadeInArcanaChange()
			{
				// Disables skip for the card view and shows the first card; also used by skip to
				// jump straight here.
				skip_flag_=true;
				skip_button_.gameObject.SetActive(false);
				GameSystem.fade_controller.FadeIn(0, 0f, 0.3f, Color.white, false);
				arcana_param_.arcana_param_obj_.SetActive(true);
				state_=SummonState.ArcanaTextureView;
				// Depths go back to 3001 now that the card is in front.
				effect_data_.square_effect_depth_.ReSetQueue(3001);
				effect_data_.rare_square_effect_depth_.ReSetQueue(3001);
				effect_data_.art_square_effect_depth_.ReSetQueue(3001);
				effect_data_.square_effect_depth_.enabled=true;
				effect_data_.rare_square_effect_depth_.enabled=true;
				arcana_base_object_.SetActive(true);
				all_tap_button_.gameObject.SetActive(true);
				// Tap delegate is set here, so taps only advance cards once the first one is on
				// screen.
				all_tap_button_.SetDelegate(AllTapButton);
				// arcana_view_count_ must still be the index of the card being shown when this
				// runs; it is advanced right after.
				ArcanaTextureChange();
				// Example: the first card shown is index 0, after which the count becomes 1.
				arcana_view_count_++;
			}
			/// <summary>アルカナを表示しているときの更新処理</summary>
			private void ArcanaTextureViewUpdate()
			{
				// Keeps the square's collider off and loads the next card once a tap's fade-out
				// has finished.
				if(state_!=SummonState.ArcanaTextureView)
				{ return;}
				effect_data_.square_collider_.enabled=false;
				// Waiting for the fade hides the texture swap behind the white screen.
				if(change_arcana_flag_
					&& GameSystem.fade_controller.IsFade()==false)
				{
 					change_arcana_flag_=false;
 					StartCoroutine(ArcanaFileReset());
 				}
 			}
 			/// <summary>アルカナのファイル情報をリセットする</summary>
 			private IEnumerator ArcanaFileReset()
 			{
					// Re-fetches the next card's file, then fades in, decodes and shows it, and
					// advances the count.
					yield return StartCoroutine(GameSystem.binder.LoadFile(this, sprite_name_list_[arcana_view_count_]));
					GameSystem.fade_controller.FadeIn(0, 0f, 0.3f, Color.white, false);
					ArcanaTextureChange();
	 				Resources.UnloadUnusedAssets();
 					System.GC.Collect();
 					// Counting up only after ArcanaTextureChange keeps the index used inside it
 					// equal to the card being shown.
 					arcana_view_count_++;
 			}
			/// <summary>アルカナのテクスチャを変化させる</summary>
			private void ArcanaTextureChange()
			{
				// Shows card arcana_view_count_ from its double-buffer slot, then diverts to the
				// confirm or SP steps when that card needs one.
				arcana_texture_.gameObject.SetActive(true);
				//カードを2枚ごとに切り替えている点
				if(arcana_view_count_>=1)
				{
					// Card 0 was decoded by LoadTextureList; each later card is decoded here as it
					// comes up.
					DivideLoadTexture();
				}
				// Sets null before the new texture so the widget picks up the change.
				arcana_texture_.mainTexture=null;
				arcana_texture_.mainTexture=divide_arcana_texture_list_[arcana_view_count_%2];
				
				ArcanaTexFadeInAnima();
				// The flash behind the card follows this card's server newFlag.
				if(api_summon_data_.get_arcana[arcana_view_count_].newFlag==1)
				{
					back_flash_eff_obj_.SetActive(true);
				}
				else
				{
					back_flash_eff_obj_.SetActive(false);
				}
				ArcanaStatusLabelSet(false);
				arcana_param_.arcana_param_obj_.SetActive(true);

				//最後のカードかつＳ確定ガチャの場合
				if(arcana_view_count_==9)
				{
					// Index 9 is the last card of a ten-card draw; an S-confirm draw first shows
					// the lower-rank confirm image there.
					if(rank_s_confirm_flag_==true)
					{
						ArcanaStatusLabelSet(true);
						all_tap_button_.gameObject.SetActive(false);
						skip_button_.gameObject.SetActive(true);
						// Replaces the real image with the confirm image; ArcanaConfirmUpdate
						// later swaps it back.
						arcana_texture_.mainTexture=confirm_texture_;
						skip_flag_=false;
						// Turns off the tap button and turns skip on until the transform ends.
						state_=SummonState.ConfrimAnima;

					}
				}

				//SPかのチェック SPを引いた場合の画面演出
				if(GameSystem.arcana_manager.IsSPArcana(get_arcana_rank_list_[arcana_view_count_]))
				{
					// Keeps the API entry, card data and S counterpart so the SP steps can label
					// and show them after this method returns.
					sp_summon_arcana_data_=api_summon_data_.get_arcana[arcana_view_count_];
					sp_arcana_data_=arcana_data_list_[arcana_view_count_];
					s_from_sp_arcana_data_=GetSRankArcanaDataFromSP(arcana_data_list_[arcana_view_count_]);
					is_new_sp_arcana_=IsNewSPArcana(api_summon_data_,arcana_view_count_);
 					// The card first appears as its S-rank image with S-rank labels, then evolves
 					// to SP.
 					SetSRankArcanaTextureFromSP(s_from_sp_arcana_data_);
					ArcanaStatusLabelSet(false,s_from_sp_arcana_data_,sp_summon_arcana_data_);
					all_tap_button_.gameObject.SetActive(false);
					skip_button_.gameObject.SetActive(true);
					// Without a decoded S image, a warning is logged and no texture is shown
					// during the cut-in.
					if(s_from_sp_texture_dict_.ContainsKey(s_from_sp_arcana_data_.id))
					{
						arcana_texture_.mainTexture=s_from_sp_texture_dict_[s_from_sp_arcana_data_.id];
					}
					else
					{
						Debug.LogWarningFormat("Failed to set texture. id : {0}.",s_from_sp_arcana_data_.id);
						arcana_texture_.mainTexture=null;
					}
					skip_flag_=false;
					// Hands over to SPArcanaCutInUpdate with the tap button off and skip on.
					state_=SummonState.SPArcanaCutIn;


				}
			}
			/// <summary>S確定時の演出処理</summary>
			private void ArcanaConfirmUpdate()
			{
				// Plays the transform from the lower-rank confirm image to the real last card.
				if(state_!=SummonState.ConfrimAnima)
				{return;}
				// The transform effect starts 1 s after entering the step.
				float confirm_time=1;
 				confirm_timer_+=Time.deltaTime;
				if(confirm_timer_>=confirm_time)
				{
 					// The active check keeps the sound and effect from restarting every frame
 					// after the 1 s mark.
 					if(effect_data_.s_from_effet_object_.activeSelf==false)
					{
 						AtomAudioPlayer.Play("SUMMON_CHANGE_A_S_RANK",false,false);

						effect_data_.s_from_effet_object_.SetActive(true);
		 				effect_data_.s_from_effet_object_.transform.localScale=Vector3.zero;
					}
				}
				if(effect_data_.s_from_effet_object_.activeSelf)
				{
					s_from_state_=effect_data_.s_from_effet_anima_.GetCurrentAnimatorStateInfo(0);
					if(s_from_state_.normalizedTime>=0.01f)
					{
						// Shows the body once its animation has just started, mirroring the other
						// zero-scale starts.
						if(effect_data_.s_from_effet_object_.transform.localScale==Vector3.zero)
						{
							effect_data_.s_from_effet_object_.transform.localScale=Vector3.one;
						}
					}

					// At 61% of the effect the real image is put back and hidden with its labels
					// until the effect ends.
					if(s_from_state_.normalizedTime>=0.61f)
					{
						// arcana_view_count_ is already one past the card, so (count+1)%2 is that
						// card's slot; for count 10 that is slot 1, which holds card 9.
						arcana_texture_.mainTexture=divide_arcana_texture_list_[
							(arcana_view_count_+1)%2];
						arcana_texture_.gameObject.SetActive(false);
						arcana_param_.arcana_param_obj_.SetActive(false);
						// Indexes with count-1 because the count was advanced after the card was
						// shown.
						if(api_summon_data_.get_arcana[arcana_view_count_-1].newFlag==1)
						{
							back_flash_eff_obj_.SetActive(false);
						}
					}

					// At the end of the effect the real card fades in, labels switch to its real
					// data and taps are allowed again.
					if(s_from_state_.normalizedTime>=1f)
					{
						arcana_texture_.gameObject.SetActive(true);
						if(api_summon_data_.get_arcana[arcana_view_count_-1].newFlag==1)
						{
							back_flash_eff_obj_.SetActive(true);
						}
						ArcanaTexFadeInAnima();
						arcana_param_.arcana_param_obj_.SetActive(true);
						state_=SummonState.ArcanaTextureView;
						ArcanaStatusLabelSet(false);
						skip_flag_=true;
						skip_button_.gameObject.SetActive(false);
						// Clearing the flag ends the S-confirm draw so the confirm step is not
						// entered again.
						rank_s_confirm_flag_=false;
						all_tap_button_.gameObject.SetActive(true);
						confirm_timer_=0f;
						effect_data_.s_from_effet_object_.SetActive(false);
						
						
					}
				}
			}
			/// <summary>SPアルカナ登場演出処理</summary>
			private void SPArcanaCutInUpdate()
			{
				// Plays the SP cut-in over the S-rank image, then starts the evolution effect.
				if(state_!=SummonState.SPArcanaCutIn)
				{ return;}
				// As in the confirm step, the effect starts 1 s in, timed with the shared
				// confirm_timer_.
				float confirm_time=1;
 				confirm_timer_+=Time.deltaTime;
				if(confirm_timer_>=confirm_time)
				{
 					if(effect_data_.sp_cutin_effect_object_.activeSelf==false)
					{
 						AtomAudioPlayer.Play("SUMMON_CHANGE_A_S_RANK",false,false);

						effect_data_.sp_cutin_effect_object_.SetActive(true);
		 				effect_data_.sp_cutin_effect_object_.transform.localScale=Vector3.zero;
					}
				}
				if(effect_data_.sp_cutin_effect_object_.activeSelf)
				{
					sp_arcana_cutin_state_=effect_data_.sp_cutin_effect_anima_.GetCurrentAnimatorStateInfo(0);
					if(sp_arcana_cutin_state_.normalizedTime>=0.01f)
					{
						if(effect_data_.sp_cutin_effect_object_.transform.localScale==Vector3.zero)
						{
							effect_data_.sp_cutin_effect_object_.transform.localScale=Vector3.one;
						}
					}

					// At 61% of the cut-in the evolution effect and back sprite start and the
					// state moves on, so this runs once.
					if(sp_arcana_cutin_state_.normalizedTime>=0.61f)
					{
						AtomAudioPlayer.Play("MIXID_RANKUP_START",false,false);
						effect_data_.sp_evolution_anima_effect_object_.SetActive(true);
						// Positions the evolution effect at a fixed local y offset before it
						// plays.
						effect_data_.sp_evolution_anima_effect_object_.transform.localPosition=new Vector3(0f,-2.200704f,0f);
						back_sprite_.cachedGameObject.SetActive(true);
						state_=SummonState.SPArcanaEvolutionAnima;
					}

				}
			}
			/// <summary>SPアルカナ進化演出処理</summary>
			private void SPArcanaEvolutionAnimaUpdate()
			{
				// Plays the evolution: hides labels, whitens the screen at 70%, swaps in the SP
				// image, and after the fade-in starts the scale animation.
				if(state_!=SummonState.SPArcanaEvolutionAnima)
				{ return;}

				sp_arcana_evolution_anima_state_=effect_data_.sp_evolution_anima_effect_anima_.GetCurrentAnimatorStateInfo(0);
				// Labels are hidden on every frame of this step.
				arcana_param_.arcana_param_obj_.SetActive(false);
				// From 70% on, a white fade-on is requested each frame and the SP image is placed
				// but kept hidden.
				if(sp_arcana_evolution_anima_state_.normalizedTime>=0.7f)
				{

					GameSystem.fade_controller.FadeOn(0,1f,Color.white);
					// The same (count+1)%2 slot rule as the confirm step gives the SP card's own
					// decoded image.
					arcana_texture_.mainTexture=divide_arcana_texture_list_[
						(arcana_view_count_+1)%2];
					arcana_texture_.gameObject.SetActive(false);
					if(sp_summon_arcana_data_.newFlag==1)
					{
						back_flash_eff_obj_.SetActive(false);
					}
				}

				// At the end of the effect the back sprite and effect are hidden and the screen
				// fades back in.
				if(sp_arcana_evolution_anima_state_.normalizedTime>=1f)
				{
					back_sprite_.cachedGameObject.SetActive(false);
					GameSystem.fade_controller.FadeIn(0, 0f, 0.3f, Color.white,true);
					// Pops a button layer from the shared button controller as the evolution ends.
					GameSystem.button_controller.BackLayer();
 					effect_data_.sp_evolution_anima_effect_object_.SetActive(false);

				}

 
 				// Moves on only once the fade has ended and the evolution object is inactive, so
 				// the SP card appears after the white screen clears.
 				if(GameSystem.fade_controller.IsFade()==false
					&&effect_data_.sp_evolution_anima_effect_object_.activeSelf==false)
 				{
					state_=SummonState.SPArcanaScaleAnima;
					if(sp_summon_arcana_data_.newFlag==1)
					{
						back_flash_eff_obj_.SetActive(true);
					}
					arcana_param_.arcana_param_obj_.SetActive(true);
 					ArcanaStatusLabelSet(false,sp_arcana_data_,sp_summon_arcana_data_);
 					ArcanaTexFadeInAnima("SPArcanaScaleAnimaEnd");
				}
			}
			/// <summary>SPアルカナ獲得演出終了</summary>
			private void SPArcanaScaleAnimaEnd()
			{
 				// Called by name when the SP card's fade-in tween completes; re-enables taps and
 				// disables skip.
 				skip_flag_=true;
 				skip_button_.gameObject.SetActive(false);
 				all_tap_button_.gameObject.SetActive(true);
 				confirm_timer_=0f;
 
 				effect_data_.sp_cutin_effect_object_.SetActive(false);
 
 				// New SP cards wait in SPArcanaPopup for the notice; others go straight back to
 				// normal card viewing.
 				if(is_new_sp_arcana_)
 				{
 					state_=SummonState.SPArcanaPopup;
 				}
 				else
 				{
 					state_=SummonState.ArcanaTextureView;
 				}
 			}
 			/// <summary>SPアルカナポップアップ</summary>
 			private void SPArcanaPopupUpdate()
 			{
 				// Waits 1 s, then shows the new-SP notice over a black background and returns to
 				// card viewing.
 				if(state_!=SummonState.SPArcanaPopup)
 				{return;}
 
 				float waiting_time=1;
 				confirm_timer_+=Time.deltaTime;
 				// The state changes before the popup opens, so the popup is created only once.
 				if(confirm_timer_>=waiting_time)
 				{
 					state_=SummonState.ArcanaTextureView;
 					confirm_timer_=0f;
 					// The text's placeholder is filled with a fixed literal.
 					string body=string.Format(
						GameTextBank.GameTextList.GetTable("Summon", "SUMMON_GET_SP_ARCANA").text
						,"アルカナ名");
					// Black background behind the popup; ClosePopup removes it when the popup
					// closes.
					GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack,0,299,0.7f);
 					// Popup size is 600 by 400 and ClosePopup is its close callback.
 					GameSystem.popup_manager.SetPopup(
 						0,
 						new Vector2(600,400),
 						true,
 						false,
 						body,
 						null,
 						null,
 						null,
 						true,
 						300,
 						ClosePopup);
 				}
 			}
 			/// <summary>アルカナのポップアップ</summary>
 			private void ArcanaTexFadeInAnima(string oncomplete="ArcanaPopWait")
 			{
 				// Scales the card in from 4x while fading alpha from 0.3 to 1 over 0.2 s, then
 				// calls oncomplete by name on this object.
 				arcana_texture_.alpha=0.3f;
 				arcana_texture_.gameObject.transform.localScale=new Vector3(0.98f,0.98f,1f);
 				arcana_texture_.gameObject.SetActive(true);
 				float time=0.2f;
 				float popup_time=0.199f;
 
 				AtomAudioPlayer.Play("ANSWER_HIT_TEXT",false,false);
 				{
 					Hashtable hash=new Hashtable();
 					// ScaleFrom animates from 4x back to the current scale in 0.199 s.
 					hash.Add("scale",new Vector3(4,4,1));
 					hash.Add("time",popup_time);
 					hash.Add("easetype",iTween.EaseType.easeOutQuart);
 					iTween.ScaleFrom(arcana_texture_.gameObject,hash);
 				}
 				{
 					Hashtable hash=new Hashtable();
 					hash.Add("scale",new Vector3(1,1,1));
 					// The second tween runs for the remaining 0.001 s after a 0.199 s delay,
 					// ending at exactly scale 1.
 					hash.Add("time",(time-popup_time));
 					hash.Add("delay",popup_time);
 					hash.Add("easetype",iTween.EaseType.easeInExpo);
 					iTween.ScaleTo(arcana_texture_.gameObject,hash);
 				}
 				{
 					Hashtable hash=new Hashtable();
 					hash.Add("from",0.3f);
 					hash.Add("to",1f);
 					hash.Add("time",time);
 					// The default callback name is ArcanaPopWait; the SP path passes
 					// SPArcanaScaleAnimaEnd instead.
 					hash.Add("oncomplete",oncomplete);
 					hash.Add("oncompletetarget",this.gameObject);
 					hash.Add("onupdate","ArcanaAlphaUpdate");
 					hash.Add("onupdatetarget",this.gameObject);
 					hash.Add("easetype",iTween.EaseType.easeOutQuart);
 					iTween.ValueTo(arcana_texture_.gameObject,hash);
 				}
 			}
 			/// <summary>アルカナのアルファ値更新</summary>
 			private void ArcanaAlphaUpdate(float value){
 				// iTween onupdate target that applies the tweened alpha to the card texture.
 				arcana_texture_.alpha=value;
 			}
			/// <summary>全画面タップボタンのデリゲート</summary>
			private void AllTapButton(int flag)
			{
				// Handles a full-screen tap: ignored during the SP steps; otherwise runs a pending
				// mix, ends the draw after the last card, or fades out to load the next card.
				switch(state_)
				{
					case SummonState.SPArcanaCutIn:
					case SummonState.SPArcanaEvolutionAnima:
					case SummonState.SPArcanaScaleAnima:
					case SummonState.SPArcanaPopup:
						return;
					default:
						break;
				}

				arcana_param_.arcana_param_obj_.SetActive(true);
 				arcana_texture_.gameObject.SetActive(true);
 
				// Mix is checked before anything else, so a matching card shows the mix
				// presentation before the next card.
				if(summon_data_.user_summon_arcana_data!=null
					&& summon_data_.user_summon_arcana_data.Count!=0)
				{
					search_num_=GameSystem.arcana_manager.GetSuit(arcana_data_list_[(arcana_view_count_-1)].id);
					int miximg_num=GameSystem.arcana_manager.GetSuit(summon_data_.user_summon_arcana_data[0].arcana_id);
					// A mix runs only when the card just shown has the same suit as the first
					// pending mix entry and is not new.
					if(search_num_==miximg_num&&summon_data_.get_summon_arcana_data[(arcana_view_count_-1)].new_flag==0)
 					{
 						ArcanaMixid(arcana_view_count_-1);
 						return;
 					}
				}
				//全て表示した場合にガチャ終了演出へ
				if(arcana_view_count_>=get_arcana_num_)
				{
 					// Example: in a ten-card draw, after card index 9 the count is 10, so the next
 					// tap ends the draw.
 					EndSummonEffect();
 					return;
 				}
				// A second tap while the fade-out is still running is ignored.
				if(change_arcana_flag_
					&& GameSystem.fade_controller.IsFade())
				{
					return;
				}

				// The white fade-out hides the swap; ArcanaTextureViewUpdate loads the next card
				// once it ends.
				GameSystem.fade_controller.FadeOut(0, 1f, 0.3f, Color.white);
				change_arcana_flag_=true;
 
 			}
			/// <summary>合成演出終了後の処理</summary>
			private void ReturnMixidTap(int flag)
			{
				// Mix-return callback; hides the card, then ends the draw or fades to the next
				// card exactly as a normal tap would.
				arcana_param_.arcana_param_obj_.SetActive(false);
				arcana_texture_.gameObject.SetActive(false);
 				// Same end test as AllTapButton, using the already advanced count.
 				if(arcana_view_count_>=get_arcana_num_)
 				{
 					EndSummonEffect();
 					return;
 				}
				if(change_arcana_flag_
					&& GameSystem.fade_controller.IsFade())
				{
					return;
				}
 				GameSystem.fade_controller.FadeOut(0, 1f, 0.3f, Color.white);
 				change_arcana_flag_=true;
 			}
 			/// <summary>アルカナの合成を行う</summary>
 			private void ArcanaMixid(int view_num)
 			{
 				// Starts the mix presentation for the card at view_num against the first pending
 				// mix entry, then removes that entry.
 				int arcana_id=summon_data_.user_summon_arcana_data[0].arcana_id;
 				search_list_.Clear();
 				search_list_.Add(arcana_data_list_[view_num].id);
 
 				arcana_texture_.gameObject.SetActive(false);
 				arcana_param_.arcana_param_obj_.SetActive(false);
 				// Hides the card and labels while the mix plays; ReturnMixidTap is called when it
 				// ends.
 				manager_.arcana_mixid.ArcanaMixedStart(arcana_id,
 					search_list_,
 					summon_data_.user_summon_arcana_data[0],
 					10,
 					ReturnMixidTap);
 				// Removing the first entry means each card can consume at most one pending mix
 				// entry.
 				summon_data_.user_summon_arcana_data.Remove(summon_data_.user_summon_arcana_data[0]);
 			}
			/// <summary>ガチャ演出終了時にガチャリストに戻る</summary>
			private void EndSummonEffect()
			{
 				// Ends the draw: hides all objects, restores the header, launcher, BGM and
 				// background, returns pops to the pool and destroys this draw's textures.
 				state_=SummonState.EndSummon;
 				marseille_param_.marseille_popup_.SetActive(false);
				arcana_base_object_.SetActive(false);
				// Undoes SummonStartObject's hiding of the header and launcher.
				GameSystem.header.HeaderActiveNonDisable(true);
				GameSystem.launcher.LauncherActive(true);
 				// Hides whichever square variant was left visible for this type and rarity.
 				switch(summon_type_)
 				{
					case SummonType.Normal:
						if(get_rare_)
						{
							effect_data_.rare_square_effect_object_.SetActive(false);
						}
						else
						{
							effect_data_.square_effect_object_.SetActive(false);
						}
						break;
					case SummonType.Accounting:
						if(get_rare_)
						{
							effect_data_.rare_square_effect_object_.SetActive(false);
						}
						else
						{
							effect_data_.square_effect_object_.SetActive(false);
						}
						break;
					case SummonType.Artemis:
						effect_data_.art_square_effect_object_.SetActive(false);
						break;
 				}
				all_tap_button_.gameObject.SetActive(false);
 				// ガチャ演出終了
 				DespownSummonEffect();
 
 				// Unloads assets before the list view is rebuilt, as at the start of a draw.
 				Resources.UnloadUnusedAssets();
 				System.GC.Collect();
				// 戻る場所作成
				manager_.summon_list_view.SummonListView();
				arcana_param_.arcana_param_obj_.SetActive(false);
				back_flash_eff_obj_.SetActive(false);
 				// Restores the volume saved in SquareTap.
 				AtomAudioPlayer.SetVolume("bgm",bgm_volume_);
				GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kNonePanel);
 				// All textures created during the draw are destroyed here, including both buffer
 				// slots and the S images.
 				for(int i=0;i<arcana_texture_list_.Count;i++)
 				{
 					Destroy(arcana_texture_list_[i]);
 				}
 				Destroy(confirm_texture_);
 				foreach(KeyValuePair<int ,Texture2D>item in s_from_sp_texture_dict_)
 				{
 					Destroy(item.Value);
 				}
 				for(int i=0;i<divide_arcana_texture_list_.Length;i++)
 				{
 					Destroy(divide_arcana_texture_list_[i]);
 				}
 				arcana_texture_list_.Clear();
 				arcana_texture_.mainTexture=null;
				// A fade still running at this point is cut off with a warning.
				if(GameSystem.fade_controller.IsFade())
				{
					Debug.LogWarningFormat("Fade off.");
					GameSystem.fade_controller.FadeOff();
				}
 			}
			/// <summary>アルカナのパラメータの文字を設定する</summary>
			private void ArcanaStatusLabelSet(bool confirm_status
				,ArcanaData use_arcana_data=null
				,API.ArcanaData use_api_arcana_data=null)
			{
				// Clamps the index: when the count equals the card total, the last card is used.
				int num=arcana_view_count_;
				if(num>=get_arcana_num_)
				{
					num--;
				}
				// Chooses the data to show: an explicit card first, then the confirm data, then
				// the card at the clamped index.
				ArcanaData arcana_data=new ArcanaData();
				if(use_arcana_data!=null)
				{
					arcana_data=use_arcana_data;
				}
				else if(confirm_status)
				{
					arcana_data=confirm_arcana_data_;
				}
				else
				{
					arcana_data=arcana_data_list_[num];
				}

				// Example: week_type 3 gives the sprite name week_03.
				arcana_param_.week_sprite_.spriteName=string.Format("{0}{1,0:D2}",week_name_,arcana_data.week_type);
				arcana_param_.arcana_suit_label_.text=GameSystem.arcana_manager.GetSuitData(arcana_data.suit).name;
				arcana_param_.arcana_name_label_.text=arcana_data.name;
				arcana_param_.arcana_rank_sprite_.spriteName=GameSystem.arcana_manager.GetSpriteNameBattleBeforeRank(arcana_data.rank);
				arcana_param_.arcana_degree_label_.text=arcana_data.degree;
				arcana_param_.arcana_description_label_.text=GameSystem.arcana_manager.GetDescription(arcana_data.suit,arcana_data.rank);
				// Centers the week sprite and suit label after their text is set.
				SetCenterPosition(arcana_param_.week_base_sprite_,
					arcana_param_.arcana_suit_label_);
 
				// An explicit API entry decides the new badge; otherwise the draw entry at the
				// clamped index does.
				if(use_api_arcana_data !=null)
				{
					if(use_api_arcana_data.newFlag==1)
					{
						new_get_obj_.SetActive(true);
					}
					else
					{
						new_get_obj_.SetActive(false);
					}
				}
				else if(api_summon_data_.get_arcana[num].newFlag==1)
				{
					new_get_obj_.SetActive(true);
				}
				else
				{
					new_get_obj_.SetActive(false);
				}
				// Positions the rank sprite and degree label for the new text length.
				SetRankPosition();
			}
			/// <summary>中央配置</summary>
			private void SetCenterPosition(UISprite sprite,UILabel label)
			{
				// Width of the label is estimated as character count times font size; e.g. 4
				// characters at size 20 give 80, so with a 40-wide sprite the sprite goes to x -40
				// and the label to x 20.
				float x_sprite_size=sprite.width;
				float x_label_size=label.text.Length*label.fontSize;
				Vector3 pos=Vector3.zero;
				pos.x=-(x_label_size/2);
				sprite.transform.localPosition=pos;
				pos.x=(x_sprite_size/2);
				label.transform.localPosition=pos;
			}
			/// <summary>ランク位置の修正値</summary>
			private void SetRankPosition()
			{
				// Works out to sprite at -label/2 and label at sprite/2; e.g. a 30-wide sprite (40
				// with margin) and a 3-character size-20 label (60) give x -30 and x 20.
				float sumy=0;
				float sprite_size=0;
				float label_size=0;
				sprite_size=arcana_param_.arcana_rank_sprite_.width+10;
  				label_size=arcana_param_.arcana_degree_label_.text.Length*arcana_param_.arcana_degree_label_.fontSize;
				sumy=sprite_size+label_size;
				Vector3 pos=new Vector3(0,arcana_param_.arcana_rank_sprite_.transform.localPosition.y,arcana_param_.arcana_rank_sprite_.transform.localPosition.z);
				pos.x=((sprite_size-label_size-sumy)/4);
				arcana_param_.arcana_rank_sprite_.transform.localPosition=pos;
				pos.x=((sprite_size-label_size+sumy)/4);
				arcana_param_.arcana_degree_label_.transform.localPosition=pos;
			}
			/// <summary>
			/// ガチャの演出をスキップする関数。
			/// アルカナを引いた時の演出をフェードインしてスルーする演出関数。
			/// </summary>
			private void SummonEffectSkip(int flag)
			{
				// A true skip_flag_ means skip is off; the flag is set again here so one press
				// acts once.
				if(skip_flag_)
				{
					return;
				}
				skip_flag_=true;
				// What a skip does depends on the current step.
				switch(state_)
				{
					// Clears the S-confirm flag and hides the button; the transform itself keeps
					// running to its end.
					case SummonState.ConfrimAnima:
						rank_s_confirm_flag_=false;
						skip_button_.gameObject.SetActive(false);
						break;
					// The SP steps ignore skip apart from setting the flag.
					case SummonState.SPArcanaCutIn:
					case SummonState.SPArcanaEvolutionAnima:
					case SummonState.SPArcanaScaleAnima:
					case SummonState.SPArcanaPopup:
						break;
					// Skipping the wait before the SS cut-in also makes SsRareEffectWait stop,
					// because the state changes.
					case SummonState.SsRareWait:
					default:
						AtomAudioPlayer.StopSe();
						arcana_param_.arcana_param_obj_.SetActive(true);
						skip_button_.gameObject.SetActive(false);
						effect_data_.square_change_eff_obj_.SetActive(false);
						effect_data_.moon_change_effet_object_.SetActive(false);
						effect_data_.rare_square_change_eff_obj_.SetActive(false);
						effect_data_.rare_square_effect_object_.SetActive(false);
						effect_data_.square_effect_object_.SetActive(false);
						effect_data_.art_square_effect_object_.SetActive(false);
						effect_data_.ticket_change_effet_object_.SetActive(false);
						effect_data_.ss_get_eff_obj_.SetActive(false);

		 				// Leaves only the base square of this type and rarity active, as after a
		 				// normal arrival.
		 				switch(summon_type_)
		 				{
							case SummonType.Normal:
								if(get_rare_)
								{
									effect_data_.rare_arcana_arrival_object_.SetActive(false);
									effect_data_.rare_square_effect_object_.SetActive(true);
								}
								else
								{
									effect_data_.arcana_arrival_object_.SetActive(false);
									effect_data_.square_effect_object_.SetActive(true);
								}
								break;
							case SummonType.Accounting:
								if(get_rare_)
								{
									effect_data_.rare_arcana_arrival_object_.SetActive(false);
									effect_data_.rare_square_effect_object_.SetActive(true);
								}
								else
								{
									effect_data_.arcana_arrival_object_.SetActive(false);
									effect_data_.square_effect_object_.SetActive(true);
								}

								break;
							case SummonType.Artemis:
									effect_data_.art_arcana_arrival_object_.SetActive(false);
									effect_data_.art_square_effect_object_.SetActive(true);

								break;
		 				}
						for(int i=0;i<arcana_pop_list_.Count;i++)
						{
		 					arcana_pop_list_[i].gameObject.SetActive(false);
						}
						// Jumps straight to showing the first card.
						FadeInArcanaChange();
						break;

				}
			}
			/// <summary>
			/// Creates each effect instance once, parents it under the effect base, keeps it
			/// inactive and stores its object, body Animator and, for the squares, depth and button
			/// components.
			/// </summary>
			private void EffectDataSet()
			{
				Transform add_obj;
				// The basic square also supplies the collider and button that make it tappable.
				add_obj=effect_manager_.Create("ef_summons_01");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				// The Animator is taken from the child named body for every effect.
				effect_data_.square_effect_anima_=add_obj.FindChild("body").GetComponent<Animator>();
				effect_data_.square_effect_object_=add_obj.gameObject;
				effect_data_.square_collider_=add_obj.GetComponent<Collider>();
				effect_data_.square_effect_depth_=add_obj.GetComponent<EffectDepthSet>();
				effect_data_.square_button_=add_obj.GetComponent<Academy.UI.ButtonTemplate>();

				add_obj=effect_manager_.Create("ef_summons_01_rare");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				effect_data_.rare_square_effect_anima_=add_obj.FindChild("body").GetComponent<Animator>();
				effect_data_.rare_square_effect_object_=add_obj.gameObject;
				effect_data_.rare_square_effect_depth_=add_obj.GetComponent<EffectDepthSet>();

				add_obj=effect_manager_.Create("ef_summons_01_art");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				effect_data_.art_square_effect_object_=add_obj.gameObject;
				effect_data_.art_square_effect_anima_=add_obj.FindChild("body").GetComponent<Animator>();
				effect_data_.art_square_effect_depth_=add_obj.GetComponent<EffectDepthSet>();

				add_obj=effect_manager_.Create("ef_summons_03");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				effect_data_.arcana_arrival_object_=add_obj.gameObject;
				effect_data_.arcana_arrival_anima_=add_obj.FindChild("body").GetComponent<Animator>();

				add_obj=effect_manager_.Create("ef_summons_03 rare");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				effect_data_.rare_arcana_arrival_object_=add_obj.gameObject;
				effect_data_.rare_arcana_arrival_anima_=add_obj.FindChild("body").GetComponent<Animator>();

				add_obj=effect_manager_.Create("ef_summons_03_art");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				effect_data_.art_arcana_arrival_object_=add_obj.gameObject;
				effect_data_.art_arcana_arrival_anima_=add_obj.FindChild("body").GetComponent<Animator>();


				add_obj=effect_manager_.Create("ef_summons_04");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				effect_data_.square_change_eff_obj_=add_obj.gameObject;
				effect_data_.square_change_anima_=add_obj.FindChild("body").GetComponent<Animator>();

				add_obj=effect_manager_.Create("ef_summons_04 rare");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				effect_data_.rare_square_change_eff_obj_=add_obj.gameObject;
				effect_data_.rare_square_change_anima_=add_obj.FindChild("body").GetComponent<Animator>();

				add_obj=effect_manager_.Create("ef_summons_s_from_a");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				effect_data_.s_from_effet_object_=add_obj.gameObject;
				effect_data_.s_from_effet_anima_=add_obj.FindChild("body").GetComponent<Animator>();

				add_obj=effect_manager_.Create("ef_summons_sp_from_s");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				effect_data_.sp_cutin_effect_object_=add_obj.gameObject;
				effect_data_.sp_cutin_effect_anima_=add_obj.FindChild("body").GetComponent<Animator>();

				add_obj=effect_manager_.Create("ef_evolution_01");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				effect_data_.sp_evolution_anima_effect_object_=add_obj.gameObject;
				effect_data_.sp_evolution_anima_effect_anima_=add_obj.FindChild("body").GetComponent<Animator>();

				add_obj=effect_manager_.Create("ef_summons_moon");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				effect_data_.moon_change_effet_object_=add_obj.gameObject;
				effect_data_.moon_change_effet_anima_=add_obj.FindChild("body").GetComponent<Animator>();

				add_obj=effect_manager_.Create("ef_summons_ticket");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				effect_data_.ticket_change_effet_object_=add_obj.gameObject;
				effect_data_.ticket_change_effet_anima_=add_obj.FindChild("body").GetComponent<Animator>();

				// SS獲得演出
				add_obj=effect_manager_.Create("ef_summons_ss_cutin");
				add_obj.parent=effect_base_trans_;
				add_obj.localScale=Vector3.one;
				add_obj.gameObject.SetActive(false);
				effect_data_.ss_get_eff_obj_=add_obj.gameObject;
				effect_data_.ss_get_eff_anima_=add_obj.FindChild("body").GetComponent<Animator>();



				// The pop prefabs come from the effect manager as inactive instances that
				// CreateSummonEffect then pools.
				arcana_pop_trans_=effect_manager_.Create("ef_summons_02");
				arcana_pop_trans_.gameObject.SetActive(false);
				rare_arcana_pop_trans_=effect_manager_.Create("ef_summons_02 rare");
				rare_arcana_pop_trans_.gameObject.SetActive(false);

				add_obj=null;



			}
			/// <summary>
			/// Close callback of the new-SP popup; removes the black background set before it
			/// opened.
			/// </summary>
			private void ClosePopup(int flag)
			{
				GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
			}
			#endregion
			/// <summary>
			/// Clears the serialized references when the object is destroyed.
			/// </summary>
			void OnDestroy()
			{
				all_tap_button_=null;
				skip_button_=null;
				back_sprite_=null;
				arcana_pop_trans_=null;
				rare_arcana_pop_trans_=null;
				marseille_param_.marseille_popup_=null;
				marseille_param_.marseille_label_=null;
				marseille_param_.marseille_texture_=null;
				marseille_param_.tap_text_obj_=null;
				marseille_param_.balloon_obj_=null;
				marseille_param_.curve_anima_=null;
				marseille_param_.curve_scale_=null;
				arcana_param_.arcana_param_obj_=null;
				arcana_param_.arcana_suit_label_=null;
				arcana_param_.arcana_name_label_=null;
				arcana_param_.arcana_rank_sprite_=null;
				arcana_param_.arcana_degree_label_=null;
				arcana_param_.arcana_description_label_=null;
				arcana_param_.week_sprite_=null;
				arcana_param_.week_base_sprite_=null;
			}
		}
	}
}
