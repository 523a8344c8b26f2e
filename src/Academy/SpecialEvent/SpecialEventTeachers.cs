/*
 * Shows two helper characters on a main panel and a single jackman character on a battle panel.
 * Initialize caches both panels' starting depths and each binder's MoveCurveAnimation, so it has
 * to run before Setup, the priority setters or any animation call. Setup loads the left and right
 * textures, parks them off screen beyond the wider of the two, and sets each move curve from that
 * off-screen point to the target x. The StartAnimation methods run those curves and track how many
 * are still running. battle_panel_enabled switches which textures and balloon names the public
 * properties report.
 */
using System.Collections;
using UnityEngine;
using Academy;
using Academy.UI;

namespace Academy.SpecialEvent
{
    /// <summary>
    /// おたすけキャラ表示
    /// </summary>
    public class SpecialEventTeachers : MonoBehaviour
    {
        [SerializeField] private UIPanel main_panel_ = null;
        [SerializeField] private UIPanel battle_panel_ = null;
        [SerializeField] private Common.SetBinderTexture left_chara_binder_ = null;
        [SerializeField] private Common.SetBinderTexture right_chara_binder_ = null;
        [SerializeField] private Common.SetBinderTexture jackman_binder_ = null;

        Common.MoveCurveAnimation left_chara_animation_ = null;
        Common.MoveCurveAnimation right_chara_animation_ = null;
        Common.MoveCurveAnimation jackman_animation_ = null;
		
        /// <summary>
        /// Goes up by one for each animation started and down by one in that animation's completion
        /// callback, so is_busy_animation stays true until every started animation has ended.
        /// </summary>
        int busy_animation_counter_ = 0;
		
        // インガメ設定
        SpecialEventSettingData settings_ = null;
        
        // デフォルトデプス
        int default_main_panel_depth_ = 0;
        /// <summary>
        /// These two cached depths act as the low and high values for both priority setters, so
        /// either panel can be given the other panel's starting depth.
        /// </summary>
        int default_battle_panel_depth_ = 0;

        /// <summary>
        /// 現在のキャラクター取得
        /// </summary>
        public UITexture current_left_teacher { get { if(battle_panel_enabled) { return null; } return(left_chara_binder_.ui_tex); } }
        /// <summary>
        /// In battle mode the left slot reports null and the right slot reports the jackman
        /// texture. Otherwise the two character binders' textures are returned.
        /// </summary>
        public UITexture current_right_teacher { get { if(battle_panel_enabled) { return(jackman_binder_.ui_tex); } return(right_chara_binder_.ui_tex); } }

        /// <summary>
        /// 現在のバルーンのタイプ
        /// </summary>
        public string left_balloon_sprite_name { get { if(battle_panel_enabled) { return("null"); } return(EventsReplaceList.GetFileName(settings_.leftChara.balloonTag)); } }
        /// <summary>
        /// Balloon names follow the same switch. In battle mode the left name is the literal text
        /// "null", not a null reference. Main mode reads tags from settings_, which is only
        /// assigned in Setup.
        /// </summary>
        public string right_balloon_sprite_name { get { if(battle_panel_enabled) { return(EventsReplaceList.GetFileName("BalloonJackman")); } return(EventsReplaceList.GetFileName(settings_.rightChara.balloonTag)); } }

        /// <summary>
        /// キャラのアニメ判定
        /// </summary>
        public bool is_busy_animation { get { return(busy_animation_counter_ > 0); } }


        // めんどくさいから外部プロパティで処理
		public bool battle_panel_enabled { get { return(battle_panel_.enabled); } set { battle_panel_.enabled = value; } }

		//------------------------------------------------------------------

		public void Initialize()
		{
			// デフォルトデプス
			default_main_panel_depth_ = main_panel_.depth;
			// Cached before anything changes the depths, so later priority calls always map to the
			// scene's original values.
			default_battle_panel_depth_ = battle_panel_.depth;
			
			// アニメアクセス
			left_chara_animation_ = left_chara_binder_.GetComponent<Common.MoveCurveAnimation>();
			right_chara_animation_ = right_chara_binder_.GetComponent<Common.MoveCurveAnimation>();
			// GetComponent returns null if a binder has no MoveCurveAnimation, and the
			// StartAnimation methods would then throw.
			jackman_animation_ = jackman_binder_.GetComponent<Common.MoveCurveAnimation>();
			
			// Starting at zero keeps is_busy_animation false until an animation is started.
			busy_animation_counter_ = 0;
		}
		
		/// <summary>
		/// Only drops references, because the objects belong to the scene. Every member that uses
		/// them throws after this call.
		/// </summary>
		public void Release()
		{
			// インスペクタから設定して外部からとびこんでくることもあるため
			// インスタンスの解放はしない
			main_panel_ = null;
			battle_panel_ = null;
			
			left_chara_binder_ = null;
			right_chara_binder_ = null;
			jackman_binder_ = null;
			left_chara_animation_ = null;
			right_chara_animation_ = null;
			jackman_animation_ = null;
			
			settings_ = null;
		}
		
		/// <summary>
		/// キャラ画像セットアップ
		/// </summary>
		public IEnumerator Setup(SettingCharaData in_left, SettingCharaData in_right)
		{
			// インガメセッティング
			settings_ = (GameSystem.scene_controller as SpecialEventController).settings;
			
            // ロード
            float screen_out_x = 0.0f;

            // The left side is handled first because its width seeds screen_out_x, which the right
            // side then compares against.
            if(in_left != null)
            {
                left_chara_binder_.gameObject.SetActive(true);
                yield return StartCoroutine(left_chara_binder_.LoadTexture(in_left.bodyFile, 
					delegate(Common.SetBinderTexture p){ p.Apply(); p.ui_tex.MakePixelPerfect(); } ));
                // Puts the centre half a texture width past x = 320, so the near edge sits at 320.
                // For example, a texture 400 wide gives 320 + 200 = 520.
                screen_out_x = 320.0f + left_chara_binder_.ui_tex.width / 2.0f;
                if(in_left.bodyFile == TextureList.GetFileName("TEACHER_CAITLYN"))
                {
                    left_chara_binder_.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
                }
            }
            else
            {
                // An inactive binder is skipped by the activeSelf check in StartAnimationMain.
                left_chara_binder_.gameObject.SetActive(false);
            }

            if(in_right != null)
            {
                right_chara_binder_.gameObject.SetActive(true);
                yield return StartCoroutine(right_chara_binder_.LoadTexture(in_right.bodyFile, 
					delegate(Common.SetBinderTexture p){ p.Apply(); p.ui_tex.MakePixelPerfect(); } ));
                float r_screen_out_x = 320.0f + right_chara_binder_.ui_tex.width / 2.0f;
                // Both characters share the larger offset. For example, a left result of 520 and a
                // right result of 620 start both characters at ±620. With no left character,
                // screen_out_x is still 0, so the right side's own value is used.
                screen_out_x = Mathf.Max(r_screen_out_x, screen_out_x);
            }
            else
            {
                right_chara_binder_.gameObject.SetActive(false);
            }

            // アニメカーブを設定
            if(in_left != null)
            {
                // The start position uses position_y, but both curve points are given y 0. Point 0
                // is the off-screen x and point 1 is the target x.
                left_chara_binder_.transform.localPosition = new Vector3(-screen_out_x, in_left.position_y);
                left_chara_animation_.SetPoint(0, new Vector3(-screen_out_x, 0));
                left_chara_animation_.SetPoint(1, new Vector3(in_left.position_x, 0));
            }

            if(in_right != null)
            {
                right_chara_binder_.transform.localPosition = new Vector3(screen_out_x, in_right.position_y);
                right_chara_animation_.SetPoint(0, new Vector3(screen_out_x, 0));
                right_chara_animation_.SetPoint(1, new Vector3(in_right.position_x, 0));
            }

            // ジャックマンを端によけておく
            var pos = jackman_binder_.transform.localPosition;
            // Parks the jackman half its width past x = 320 on the right, keeping its current y
            // and z.
            pos.x = 320.0f + jackman_binder_.ui_tex.width / 2.0f;
            jackman_binder_.transform.localPosition = new Vector3(pos.x, pos.y, pos.z);
			
			// デフォルト設定
			battle_panel_enabled = false;
			// Defaults: battle panel hidden, main panel at its own starting depth, battle panel at
			// the battle starting depth.
			SetMainPanelPriority(false);
			SetBattlePanelPriority(true);

			yield return 0;
		}
		
		public void StartAnimationMain(int index, System.Action in_end = null)
		{
            // A disabled animation component counts as idle. A call made while an animation is
            // still running is therefore ignored and not counted twice.
            if(left_chara_binder_.gameObject.activeSelf && left_chara_animation_.enabled == false)
            {
				busy_animation_counter_++;
				left_chara_animation_.StartAnimation(index, delegate(){
					busy_animation_counter_--;
				});
			}
			
            // in_end is attached only to the right animation. If the right binder is inactive or
            // still animating, in_end is not called even when the left animation starts.
            if(right_chara_binder_.gameObject.activeSelf && right_chara_animation_.enabled == false)
            {
				busy_animation_counter_++;
				right_chara_animation_.StartAnimation(index, delegate(){
					busy_animation_counter_--;
					
					if(in_end != null)
					{
						in_end();
					}
				});
			}
		}
		
		public void StartAnimationBattle(int index, System.Action in_end = null)
		{
            // Uses the same idle check as the main characters. in_end fires only if this animation
            // actually starts.
            if(jackman_binder_.gameObject.activeSelf && jackman_animation_.enabled == false)
			{
				busy_animation_counter_++;
				jackman_animation_.StartAnimation(index, delegate(){
					busy_animation_counter_--;
					if(in_end != null)
					{
						in_end();
					}
				});
			}
		}
		
		public void SetMainPanelPriority(bool high)
		{
			// false gives the main panel's starting depth, and true gives the battle panel's
			// starting depth.
			main_panel_.depth = (high == false)? default_main_panel_depth_: default_battle_panel_depth_;
		}
		
		public void SetMainPanelPriority(int depth)
		{
			main_panel_.depth = depth;
		}
		
		public void SetBattlePanelPriority(bool high)
		{
			// Uses the same mapping as the main panel, so passing the same flag to both setters
			// gives both panels the same depth.
			battle_panel_.depth = (high == false)? default_main_panel_depth_: default_battle_panel_depth_;
		}
	}
}
