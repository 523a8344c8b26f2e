/*
 * Drives the battle HUD meters. These are a victory meter, which in battle type 2 is replaced by a
 * major barrier meter with on/off wall images and a timed broken-barrier message, and a capture
 * meter, which in type 2 is replaced by a participant count meter once CountMeterOn runs.
 * Preparation must run first: it wires both meter buttons to PushVictoryButton, picks which button
 * is visible for the battle type, and caches the UIPanel. The meters slide in and out through
 * iTween. The is_move flag, shared by VictoryMeterHide, its completion callbacks and
 * PushVictoryButton, drops taps while the victory meter moves. Hide maps the base hide states onto
 * these slides.
 */
using System.Collections;
using UnityEngine;
using Academy.UI;
namespace Academy.ArcanaBattle
{
    [AddComponentMenu("ArcanaBattle/BattleMeter")]
	public class BattleMeter : BattleObjectBase
	{
        /**
         * メンバー定数
         */
        const int MaxClassMember = 40;

        /**
         * インスペクタ設定変数
         */
		[SerializeField] GameObject victoty_meter_obj_;
        [SerializeField] ButtonTemplate victoty_meter_button_;
        [SerializeField] VictoryMeter victory_meter_;
        [SerializeField] UISprite victory_meter_sprite_;
        [SerializeField] GameObject victory_meter_label_;
        [SerializeField] ButtonTemplate major_meter_button_;
        [SerializeField] VictoryMeter major_meter_;
        [SerializeField] GameObject capture_meter_obj_;
        [SerializeField] Academy.UI.MeterBase capture_meter_;

        /**
         * プライベート変数
         */
       
        private UIPanel uipanel_;

        [SerializeField]
        private GameObject bigArcanaWall_on;
        [SerializeField]
        private GameObject bigArcanaWall_off;
        [SerializeField]
        private GameObject count_meter_obj_;
        [SerializeField]
        private Academy.UI.MeterBase count_meter_;

        /// <summary>
        /// Set only when a barrier-broken message is shown, so MajorBarrierMessageOff can clear the
        /// wait flag on that same controller two seconds later.
        /// </summary>
        private ArcanaBattleController _controller;
    
        /// <summary>
        /// Invoked from PushVictoryButton when either meter button is tapped; when it is null, a
        /// tap only plays a sound.
        /// </summary>
        public PushDelegate victory_button { get; set; }

        public override void Preparation(ArcanaBattleController in_controller) {
            base.Preparation(in_controller);
			// Adds the delegate value victory_button holds right now; assigning the property later
			// does not change this list entry.
			delegates_.Add(victory_button);
            // 勝利ボタンにアドレスを登録
            victoty_meter_button_.SetDelegate(PushVictoryButton);
            major_meter_button_.SetDelegate(PushVictoryButton);
            // Only one of the two buttons is active: battle type 2 shows the major meter button,
            // and every other type shows the victory meter button.
            victoty_meter_button_.gameObject.SetActive(
                AppGameData.temporary.arcana_battle_container.battle_environment.battle_type !=2);

            major_meter_button_.gameObject.SetActive(
                AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2);

            // BattleObjectBase requires a UIPanel, so this lookup finds the panel on the same
            // object.
            uipanel_ = GetComponent<UIPanel>();

            // Meter colliders start disabled; callers turn them on with MeterButton(true).
            MeterButton(false);
        }

        /// <summary>
        /// A negative value marks the result as unsettled, so the gauge is drawn empty with the
        /// unsettled sprite and no label. Zero and above pass straight through: 65 shows a gauge of
        /// 65 with the other sprite.
        /// </summary>
        public void SetVictryMeter(int victry_percentage) {
            if (victry_percentage < 0) {
                SimulateUnsettled(true);
                victory_meter_.MeterSet(0, -1f);   
            } else {
                SimulateUnsettled(false);
                victory_meter_.MeterSet(victry_percentage, -1f);
            }	
        }
        /// <summary>
        /// Scheduled by Invoke with its name as a string, so renaming it breaks that call.
        /// </summary>
        private void MajorBarrierMessageOff()
        {
            _controller.major_barrier_message_wait = false;
        }
        /// <summary>
        /// Updates the meter without a controller, so a barrier break still swaps the wall images
        /// but shows no message and sets no wait.
        /// </summary>
        public void SetMajorBarrierMeter(int percentage,bool is_damage) {


            SetMajorBarrierMeter(percentage, is_damage,null);


        }

        public void SetMajorBarrierMeter(int percentage, bool is_damage, ArcanaBattleController controller_)
        {
            // The meter value before this update, rounded up, so a remainder such as 0.3 counts as
            // 1 and is still treated as a live barrier.
            int beforediff = Mathf.CeilToInt(major_meter_.meter_value);
            // Out-of-range input is clamped: -5 becomes 0 and 120 becomes 100.
            percentage = Mathf.Clamp(percentage, 0, 100);
            major_meter_.bigArcana = true;
            major_meter_.bigArcana_value = percentage;
            // Both branches below react only to a transition. The first needs a change from above
            // zero to zero with barrier_params[0].temp_hp at 0. The second needs a change from
            // zero to above zero with temp_hp above 0. Updates that stay on one side, such as 40
            // then 30, change no images.
            major_meter_.MeterSet(percentage, percentage);
            //大アルカナ戦のバリアが耐久値0でなくなったとき
            if ((beforediff> 0&& major_meter_.bigArcana_value==0
                && AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp == 0))
            {
                //メッセージの表示
                if (is_damage && bigArcanaWall_on.gameObject.activeSelf)
                {
                    // Runs only for damage while the intact image is still shown, so the swap and
                    // the message happen once per break.
                    bigArcanaWall_on.gameObject.SetActive(false);
                    bigArcanaWall_off.gameObject.SetActive(true);
                    // Without a controller the images still swap, but no message is shown and no
                    // wait flag is set.
                    if (controller_!=null)
                    {
                        controller_.battle_info.SetMajorBarrierBrokenMessage();
                        _controller = controller_;
                        // The wait flag stays true for two seconds, until MajorBarrierMessageOff
                        // clears it.
                        _controller.major_barrier_message_wait = true;
                        Invoke("MajorBarrierMessageOff", 2);
                        
                    }
                    
                }
                // The check covers a call made before Preparation, when uipanel_ is still unset.
                if (this.uipanel_)
                {
                    uipanel_.Refresh();
                }
                    
                
            }
            //大アルカナ戦のバリアが耐久値1以上になったとき
            else if ((beforediff== 0 && major_meter_.bigArcana_value > 0
                && AppGameData.temporary.arcana_battle_container.barrier_params[0].temp_hp > 0))
            {
                //ON-OFF画像の表示・非表示
                if (!bigArcanaWall_on.gameObject.activeSelf)
                {
                    // Restores the intact wall image when the barrier regains durability, for
                    // example going from 0 to 20.
                    bigArcanaWall_on.gameObject.SetActive(true);
                    bigArcanaWall_off.gameObject.SetActive(false);
                    
                }
                if (this.uipanel_)
                {
                    uipanel_.Refresh();
                }
                   
               
            }
            
        }



        /// <summary>
        /// In battle type 2 the value is a participant count, clamped to 1 through 40 and shown as
        /// a rounded-up percentage. Other types take the value directly as the capture meter's
        /// amount.
        /// </summary>
        public void SetCaptureMeter(int capture_percentage) {
            if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2)
            {
                capture_percentage = Mathf.Clamp(capture_percentage, 1, MaxClassMember);
                count_meter_.bigArcana = true;
                count_meter_.bigArcana_value = capture_percentage;
                // Example: 13 members gives 100 * 13 / 40 = 32.5, rounded up to 33. A count of 0
                // or less is clamped to 1 and shows 3.
                count_meter_.MeterSet(Mathf.CeilToInt(100f * capture_percentage / MaxClassMember), -1f);
                Debug.Log("=====> 大アルカナ戦参戦人数:"+ capture_percentage);
                if (this.uipanel_)
                {
                    uipanel_.Refresh();
                }
            }
            else {
                capture_meter_.MeterSet(capture_percentage, -1f);
                capture_meter_.ToNewest();
            }
        }

        /// <summary>
        /// base.Hide runs first and stores the new state, so the switch below sees the requested
        /// state. Default and MoveHalfHide reach the default case, which logs an error.
        /// </summary>
        public override void Hide(HideStates hide_status) {
            base.Hide(hide_status);

            switch(hide_status_) {
            case HideStates.Hide:
                for(int num = 0; num < buttons_.Length; ++num) {
                    buttons_[num].OutLayer();
                }
                break;
            case HideStates.Display:
                break;
            case HideStates.MoveHideFast:
                // Slides both meters to their shown positions almost at once, over 0.02 seconds.
                MeterHide(false, 0.02f);
                break;
            case HideStates.MoveDisplay:
                MeterHide(false, 0.5f);
                break;
            case HideStates.MoveHide:
                MeterHide(true, 0.5f);
                break;
            case HideStates.VictoryDisplay:
                VictoryMeterHide(false, 0.5f);
                break;
            case HideStates.VictoryHide:
                VictoryMeterHide(true, 0.5f);
                break;
            case HideStates.CptureDisplay:
                CaptureMeterHide(false, 0.5f);
                break;
            case HideStates.CptureHide:
                CaptureMeterHide(true, 0.5f);
                break;
            default:
                Debug.LogError("select hide type none");
				return;
            }
        }

        /// <summary>
        /// Moves the meter to local y -700 only when reversed; passing false leaves the current
        /// position as it is.
        /// </summary>
        public void SetReversPosition(bool is_reverse) {
            if(is_reverse == true) {
                Vector3 tmp_pos = transform.localPosition;
                tmp_pos.y = -700.0f;
                transform.localPosition = tmp_pos;
            }
        }

        /// <summary>
        /// An unsettled meter hides its label and uses the unsettled gauge sprite; a settled one
        /// shows the label with the other sprite.
        /// </summary>
        public void SimulateUnsettled(bool is_unsettled) {
            victory_meter_label_.SetActive(!is_unsettled);
            if(is_unsettled == true) {
                victory_meter_sprite_.spriteName = "btl_rgauge_03";
            }
            else {
                victory_meter_sprite_.spriteName = "btl_rgauge_01";
            }
        }

        /**
         * プライベートメソッド
         */
        private void PushVictoryButton(int flag) {
            //ボタンをつぶす
            if (is_move)
                return;
            // Taps while the victory meter is sliding are dropped by the is_move check above. Flag
            // 0 plays the select sound, and any other flag plays the barrier confirm sound.
            if (flag == 0){
                CRI.AtomAudioPlayer.Play("se_i_v1", "common_select", false, false);
            }
            else
            {
                CRI.AtomAudioPlayer.Play("BATTLE_BARRIER_CONFIRM_TAP", false, false);
            }
            
			if(victory_button != null) {
				victory_button();
                // The auto button flag on the player command is cleared only when a victory
                // callback is present.
                battle_.player_command.PrintClearFlag(PlayerCommand.PrintID.AutoButtole);
            }
        }
        /// <summary>
        /// Slides the victory and capture meters together, using the same time.
        /// </summary>
        private void MeterHide(bool hide, float to_time = 0.5f) {
            VictoryMeterHide(hide, to_time);
            CaptureMeterHide(hide, to_time);
        }
        /// <summary>
        /// Toggles tap colliders on both meters at once, so the victory and major meters always
        /// share this state.
        /// </summary>
        public void MeterButton(bool is_Active) {
            victory_meter_.is_collider = is_Active;
            major_meter_.is_collider = is_Active;
        }
        /// <summary>
        /// Hiding slides the victory meter object to local x 160 and clears both button delegates
        /// at once, so taps stop before the slide ends. Showing slides it to x 0, and MoveCompplate
        /// re-registers the delegates when the tween finishes.
        /// </summary>
        private void VictoryMeterHide(bool hide, float to_time = 0.5f) {
            float pos_x = 0.0f;
            if(hide == true) {
                pos_x = 160;
                victoty_meter_button_.DelegateClear();
                major_meter_button_.DelegateClear();
            }

            Hashtable tween_params = new Hashtable();
            tween_params.Add("x", pos_x);
            tween_params.Add("time", to_time);
            tween_params.Add("islocal", true);
            if (hide != true)
            {
                // iTween calls the completion method by name on gameObject, so MoveCompplate and
                // HideMoveCompplate must keep these names.
                tween_params.Add("oncomplete", "MoveCompplate");
                tween_params.Add("oncompletetarget", gameObject);
            }else
            {
                tween_params.Add("oncomplete", "HideMoveCompplate");
                tween_params.Add("oncompletetarget", gameObject);
            }
            
            tween_params.Add("easetype", iTween.EaseType.easeOutCubic);
            // Stays true until one of the completion callbacks runs, and PushVictoryButton ignores
            // taps in that time.
            is_move = true;
            iTween.MoveTo(victoty_meter_obj_, tween_params);
        }

        /// <summary>
        /// Ends the hide slide without restoring the button delegates, so the hidden meter stays
        /// untappable.
        /// </summary>
        private void HideMoveCompplate()
        {
            is_move = false;
        }
        /// <summary>
        /// Ends the show slide and registers PushVictoryButton again on both buttons, undoing the
        /// clear done when hiding.
        /// </summary>
        private void MoveCompplate() {
            is_move = false;
            victoty_meter_button_.SetDelegate(PushVictoryButton);
            major_meter_button_.SetDelegate(PushVictoryButton);
        }

        /// <summary>
        /// In battle type 2 this moves capture_meter_obj_ only after CountMeterOn, and it ignores
        /// fast skip. For other types, types 4 and 5 force the meter hidden with zero time, and
        /// fast skip makes any slide instant.
        /// </summary>
        private void CaptureMeterHide(bool hide, float to_time = 0.5f) {
            float pos_x = 0.0f;
            //大アルカナ戦のゲージ表示
            if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2)
            {
                // Before CountMeterOn the count meter is not shown, so no slide is made.
                if (!bigArcanaBattleStart)
                    return;

                if (hide == true)
                {
                    // The hidden position is local x -160, on the opposite side from the victory
                    // meter's 160.
                    pos_x = -160;
                }
                Hashtable tween_params_2 = new Hashtable();
                tween_params_2.Add("x", pos_x);
                tween_params_2.Add("time", to_time);
                tween_params_2.Add("islocal", true);
                tween_params_2.Add("easetype", iTween.EaseType.easeOutCubic);
                iTween.MoveTo(capture_meter_obj_, tween_params_2);
                Debug.Log("=====> 参戦人数のアニメーション！");
                return;
            }

            if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 5 ||
                AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 2 ||
                AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == 4)
            {
                // Overrides the caller: these battle types keep the capture meter off screen at
                // once, even for a display request.
                hide = true;
                to_time = 0;
            }
            
            if(hide == true ) {
				
                pos_x = -160;
            }
            //早送りだったら
            if (AppGameData.temporary.arcana_battle_container.is_fast_skip) {
                // Fast skip keeps the target position but snaps there with zero time.
                to_time = 0;
            }

            Hashtable tween_params = new Hashtable();
            tween_params.Add("x", pos_x);
            tween_params.Add("time", to_time);
            tween_params.Add("islocal", true);
            tween_params.Add("easetype", iTween.EaseType.easeOutCubic);
            iTween.MoveTo(capture_meter_obj_, tween_params);
        }

        /// <summary>
        /// Disables the panel, so every meter it draws disappears.
        /// </summary>
        public void UIPaneloff()
        {
            if (uipanel_)
            {
                uipanel_.enabled = false;
                uipanel_.Refresh();
            }                
        }
        /// <summary>
        /// Only CountMeterOn sets this, and it gates the type 2 slide in CaptureMeterHide.
        /// </summary>
        private bool bigArcanaBattleStart = false;
        /// <summary>
        /// Replaces the capture meter with the count meter and lets later CaptureMeterHide calls
        /// slide it in battle type 2.
        /// </summary>
        public void CountMeterOn()
        {
            capture_meter_.transform.gameObject.SetActive(false);
            bigArcanaBattleStart = true;
            count_meter_obj_.transform.gameObject.SetActive(true);
            count_meter_.transform.gameObject.SetActive(true);
            Debug.Log("=====> 参戦人数ゲージ表示開始！");
            if (uipanel_)
            {
                uipanel_.Refresh();
            }
        }




        /// <summary>
        /// True while the victory meter tween runs; set in VictoryMeterHide and cleared by either
        /// completion callback.
        /// </summary>
        bool is_move = false;

        /// <summary>
        /// Clears the meter buttons' delegates after the base class has cleared those of every
        /// cached button, then drops all scene references.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
           
            victoty_meter_button_.DelegateClear();
            major_meter_button_.DelegateClear();
            victoty_meter_obj_ = null;
            victoty_meter_button_ = null;
            victory_meter_ = null;
            victory_meter_sprite_ = null;
            victory_meter_label_ = null;
            major_meter_button_ = null;
            major_meter_ = null;
            capture_meter_obj_ = null;
            capture_meter_ = null;
            bigArcanaWall_on = null;
            bigArcanaWall_off = null;
            count_meter_obj_ = null;
            count_meter_ = null;
        }
    }
}
