/*
 * Runs the prophecy cut-in. BattleProphecyStart locks the player's cards, marks prophecy_play on
 * the shared battle container, shows a cached cut-in effect and opens the skip area.
 * DisplayPercentage then shows the probability panel with the finish and continue buttons.
 * ContinueSelect either ends the sequence and reports the probability through push_end, or reopens
 * the skip area and calls push_continue. The skip area only sets prophecy_skip on the container,
 * which Continue and End reset to false; Preparation must run first.
 */
using UnityEngine;
using Academy.Common;
using Academy.UI;
namespace Academy.ArcanaBattle
{
    [AddComponentMenu("ArcanaBattle/BattleProphecy")]
    public class BattleProphecyObject : BattleObjectBase
    {
        /**
         * インスペクタ設定変数
         */
        [SerializeField] ButtonTemplate continue_button_;
        [SerializeField] ButtonTemplate finish_button_;
        [SerializeField] SpriteNumber probability_num_;
        [SerializeField] Transform effect_anchor_0_;
        [SerializeField] Transform effect_anchor_1_;
        [SerializeField] GameObject confirm_;
        [SerializeField] GameObject not_confirm_;
        [SerializeField] AndroidBackKey android_back_key_;
        [SerializeField] ButtonTemplate skip_area_;

        /**
         * プライベート変数
         */
        private GameObject cutin_st_;
        private GameObject cutin_st_confirm_;
        private GameObject cutin_confirm_;

        private GameObject button_parent_;
        private GameObject panel_parent_;

        /// <summary>
        /// Clamped to 0 through 100 in BattleProphecyStart; exactly 100 shows the confirm panel,
        /// and anything lower shows the not-confirm panel.
        /// </summary>
        private int probability_;

        /**
         * 公開メソッド
         */
		public PushBackDelegate<int> push_end { get; set; }
		public PushDelegate push_continue { get; set; }

        public override void Preparation(ArcanaBattleController in_controller) {
            base.Preparation(in_controller);
            // Parents of the finish button and of the confirm panel, shown and hidden as whole
            // groups.
            button_parent_ = finish_button_.transform.parent.gameObject;
            panel_parent_ = confirm_.transform.parent.gameObject;

            // Adds the delegate value push_continue holds right now; later assignments to the
            // property are not reflected here.
            delegates_.Add(push_continue);

            finish_button_.SetDelegate(ContinueSelect);
            continue_button_.SetDelegate(ContinueSelect);
            // ContinueSelect ends on flag 0 and continues otherwise, so these values decide which
            // button finishes.
            finish_button_.return_flag = 0;
            continue_button_.return_flag = 1;
            skip_area_.SetDelegate(SkipButton);
            // The skip area stays hidden until Continue shows it.
            skip_area_.gameObject.SetActive(false);
        }

		public void BattleProphecyStart(bool is_reverse, bool prophecy_type, int probability) {
            // Card colliders stay off for the whole sequence until End turns them on again.
            foreach(ArcanaCardObject card in battle_.player_party.card_list) {
				card.SetColliderEnable(false);
            }

            AppGameData.temporary.arcana_battle_container.prophecy_play = true;
            // For example, 150 becomes 100 and later shows the confirm panel, while -10 becomes 0.
            probability_ = Mathf.Clamp(probability,0,100);

            CRI.AtomAudioPlayer.Play("BATTLE_PROPHECY_CUTIN_01", false, false);

            confirm_.SetActive(false);
            not_confirm_.SetActive(false);

            // Both buttons are moved to local y 0 each time the sequence starts.
            Vector3 pos = finish_button_.transform.localPosition;
            pos.y = 0.0f;
            finish_button_.transform.localPosition = pos;
            pos = continue_button_.transform.localPosition;
            pos.y = 0.0f;
            continue_button_.transform.localPosition = pos;
            // Only the reversed view moves this object, to local y -160; false leaves any earlier
            // shift in place.
            if(is_reverse == true) {
                pos = transform.localPosition;
                pos.y = -160.0f;
                transform.localPosition = pos;
            }

            probability_num_.SetNum(probability_);

            // Each effect is created once and cached, so later calls reuse it. This one is
            // anchored to effect_anchor_1_ at scale 568 and is not toggled here.
            if (cutin_confirm_ == null)
            {
                Transform cache_cutin_confirm = battle_.effect_manager.CreateSetDepht("ef_battle_cutin_foretel_01", 4000, 0);
                cache_cutin_confirm.parent = effect_anchor_1_;
                cache_cutin_confirm.localPosition = Vector3.zero;
                cache_cutin_confirm.localScale =new Vector3( 568f,568f,568f);
                cutin_confirm_ = cache_cutin_confirm.gameObject;
            }
            


            // prophecy_type picks which of two start cut-ins is shown on effect_anchor_0_.
            if (!prophecy_type) {
                if(cutin_st_confirm_ == null) {
                    Transform cache_cutin_st_confirm = battle_.effect_manager.CreateSetDepht("ef_battle_cutin_foretel_02", 4000, 0);
                    cache_cutin_st_confirm.parent = effect_anchor_0_;
                    cache_cutin_st_confirm.localPosition = Vector3.zero;
                    cache_cutin_st_confirm.localScale = Vector3.one;
                    cutin_st_confirm_ = cache_cutin_st_confirm.gameObject;
                }
                cutin_st_confirm_.SetActive(true);
            }
            else
            {
                if (cutin_st_ == null) {
                    Transform cache_cutin_st = battle_.effect_manager.CreateSetDepht("ef_battle_cutin_foretel_00", 4000, 0);
                    cache_cutin_st.parent = effect_anchor_0_;
                    cache_cutin_st.localPosition = Vector3.zero;
                    cache_cutin_st.localScale = Vector3.one;
                    cutin_st_ = cache_cutin_st.gameObject;
                }
                cutin_st_.SetActive(true);
            }
            // Ends by clearing prophecy_skip and showing the skip area.
            Continue();
        }

        /// <summary>
        /// Passing true hides the skip area and both start cut-ins, and the end sound plays in
        /// either case. The Android back key is routed to the continue button's OnClick, so back
        /// acts as continue.
        /// </summary>
        public void DisplayPercentage(bool isActive) {
            if(isActive == true) {
                skip_area_.gameObject.SetActive(false);
                if(cutin_st_confirm_ != null) {
                    cutin_st_confirm_.SetActive(false);
                }
                if (cutin_st_ != null) {
                    cutin_st_.SetActive(false);
                }
            }
            CRI.AtomAudioPlayer.Play("BATTLE_PROPHECY_END_CUTIN", false, false);
            panel_parent_.SetActive(isActive);
            button_parent_.SetActive(isActive);
            // At most one of the two panels is active, with confirm shown only at exactly 100.
            confirm_.SetActive(probability_ == 100);
            not_confirm_.SetActive(probability_ < 100);
            android_back_key_.SetSendMessageObject(continue_button_.gameObject, "OnClick");
        }

        /// <summary>
        /// Undoes BattleProphecyStart: it clears both container flags, re-enables the card
        /// colliders, sets the mono tone volume to 0, and hides the start cut-ins and both groups.
        /// </summary>
        public void End() {
            AppGameData.temporary.arcana_battle_container.prophecy_skip = false;
            foreach(ArcanaCardObject card in battle_.player_party.card_list) {
				card.SetColliderEnable(true);
            }
            AppGameData.temporary.arcana_battle_container.prophecy_play = false;
            battle_.mono_tone.tone_volume = 0;
            if(cutin_st_ != null) {
                cutin_st_.SetActive(false);
            }
            if(cutin_st_confirm_ != null) {
                cutin_st_confirm_.SetActive(false);
            }
            button_parent_.SetActive(false);
            panel_parent_.SetActive(false);
        }

        private void Continue() {
            AppGameData.temporary.arcana_battle_container.prophecy_skip = false;
            StartSkipArea();
        }

		/// <summary>
		/// State is updated before each callback runs, so push_end sees prophecy_play already false
		/// and push_continue sees the skip area open again.
		/// </summary>
		private void ContinueSelect(int flag) {
			if(flag == 0) {
                End();
				if(push_end != null) {
					push_end(probability_);
				}
			}
			else {
                Continue();
				if(push_continue != null) {
					push_continue();
				}
			}
		}

        private void StartSkipArea()
        {
            Debug.Log("==> prophecy_skip start.");
            skip_area_.gameObject.SetActive(true);
        }

        /// <summary>
        /// The flag value is ignored; any tap hides the area and sets prophecy_skip until the next
        /// Continue or End.
        /// </summary>
        private void SkipButton(int flag) {
            Debug.Log("==> prophecy_skip!!");
            skip_area_.gameObject.SetActive(false);            
            AppGameData.temporary.arcana_battle_container.prophecy_skip = true;
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            continue_button_.DelegateClear();
            finish_button_.DelegateClear();
            skip_area_.DelegateClear();

            continue_button_ = null;
            finish_button_ = null;
            cutin_st_ = null;
            cutin_st_confirm_ = null;
            probability_num_ = null;
            button_parent_ = null;
            panel_parent_ = null;
            skip_area_ = null;
            effect_anchor_0_ = null;
            effect_anchor_1_ = null;
            confirm_ = null;
            not_confirm_ = null;
            // The back key target is cleared before the reference is dropped.
            android_back_key_.SetSendMessageObject(null, "OnClick");
            android_back_key_ = null;

        }
    }
}
