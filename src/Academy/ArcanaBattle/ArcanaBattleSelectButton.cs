/*
 * Drives one card button in the battle arcana selection. A click either toggles selection through
 * the shared BattleArcanaSelect, with the badge sprite showing the result, or opens a rest
 * recovery popup whose callbacks restore the button layer and fade. Holding the button for over
 * one second with little movement opens the card detail. After SetSwipe, press and release instead
 * drag the parent and ask the selector to sort. SetData must run before any selection so that
 * arcana_select_ is set, and Start sets battle_, which the popup methods need.
 */
using UnityEngine;
using Academy.GameData;
using Academy.Arcana;
using Academy.UI;

namespace Academy.ArcanaBattle
{
	[AddComponentMenu("ArcanaBattle/ArcanaBattleSelectButton")]
	public class ArcanaBattleSelectButton : ArcanaButton
    {
		public	BattleArcanaSelect		_BattleArcanaSelect;

		[SerializeField]
		private UILabel                 eval_point;
		[SerializeField]
		private UISprite				batch_icon_;
		[SerializeField]
		private	GameObject				week_effect_;	// 状態変動でのエフェクト
		private ArcanaBattleController	battle_;
		private BattleArcanaSelect      arcana_select_;
		private bool                    is_auto_;		// 自動カードフラグ
		public bool is_auto { get { return is_auto_; } set { is_auto_ = value; } }
		private bool                    is_press_move_;
		private bool                    is_press_;
		private bool                    is_swipe_;
		private Transform				parent_obj_;
		private float                   press_time_;
		private Vector3					old_mouse_pos	= Vector3.zero;
		private Vector3					current_mouse_pos = Vector3.zero;


        private const string TextBankSceneName = "Battle";

		private bool list_ist_obj_;		//ブック編成リスト内にあるか

		public bool list_ist_obj {
			get {
				return list_ist_obj_;
			}
			set {
				list_ist_obj_ = value;
			}
		}

		public Transform list_parent { get; set; }

		private bool button_lock_;		//ボタン非アクティブフラグ

		public bool button_lock {
			get {
				return button_lock_;
			}
			set {
				button_lock_ = value;
			}
		}

		public int index { get; set; }

		/// <summary>
		/// Reads parent_obj_, which only SetSwipe assigns.
		/// </summary>
		public Vector3 local_pos
		{
			get
			{
				return(parent_obj_.transform.localPosition);
			}
		}

		public void SetData()
		{
			//----ユーザーデータ設定
			var bc = (GameSystem.scene_controller as ArcanaBattleController);
			arcana_select_ = bc.arcana_select;

		}

        /// <summary>
        /// In swipe mode clicks are ignored, because press and release drive dragging instead. An
        /// auto card opens the recovery popup only when it is resting. A held card is selected
        /// unless _BattleArcanaSelect is set and already reports it as selected.
        /// </summary>
        public override void Click()
        {
			if(is_swipe_)
			{
				return;
			}

			if( is_auto_ ) {						// タッチ位置がオートの位置
				RestRecoveryOpen();				// リカバリー確認

			} else if( arcana_data != null )
			{						// アルカナを所持している場所

				if( _BattleArcanaSelect == null || _BattleArcanaSelect.isSelected(this.arcana_data) == false)
				{
					Select();					// 選択を変更
				}
			
			}

        }

        /// <summary>
        /// Starts the long-press timer, which Update measures against this press position.
        /// </summary>
        public override void Press()
        {
            base.Press();

			this.is_press_ = true;
			this.press_time_ = 0f;
			this.old_mouse_pos = Input.mousePosition;
        }

        public override void Release()
        {
            base.Release();

			this.is_press_ = false;
			this.old_mouse_pos = Vector3.zero;
        }

		/// <summary>
		/// Switches the button to drag mode. TrackingToMouse moves the parent transform, so the
		/// button must have a parent.
		/// </summary>
		public void SetSwipe()
		{
			this.SetPressDelegate(PushPress);
			this.SetReleaseDelegate(PushRelease);

			this.is_swipe_ = true;
			this.parent_obj_ = this.transform.parent;
		}

		public void SerectRemove()
		{
			this.SetBatch(false);
		}

		/// <summary>
		/// A resting card without the badge asks for recovery first. A resting card that already
		/// has the badge toggles directly, so it can be deselected without the popup.
		/// </summary>
		public void Select()
		{
            bool isReston = GameSystem.arcana_manager.IsRest(this.arcana_data.id);

            if (isReston && !batch_icon_.enabled)
            {
                OpenRecoveryPop();
            }else
            {
                bool result = arcana_select_.Select(this);
                SetBatch(result);
            }
			
		}

        private void RestRecoveryOpen()
        {
            bool isReston = GameSystem.arcana_manager.IsRest(this.arcana_data.id);
            if (isReston)
            {
                OpenRecoveryPop();
            }
        }

        /// <summary>
        /// Moves input to a new button layer under a dark fade. Both popup callbacks undo the fade,
        /// the popup and the layer in the same order.
        /// </summary>
        private void OpenRecoveryPop()
        {
            GameSystem.button_controller.NextLayer();
            GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 14, 14, 0.7f, 0);
			battle_.chara_popup.Hide(BattleObjectBase.HideStates.Display);

            string text = GameTextBank.GameTextList.GetTable(TextBankSceneName, "BATTLE_TEXT_27").text;
            int textSize = 30;

            battle_.chara_popup.SetDataPopup(text, true, RestSelect, CanselSelect, null, true, true, false, true, textSize);
        }

        //選択する
        private void RestSelect()
        {
            // Recovery runs as a coroutine on this component, so it stops if the button is
            // destroyed. A non-auto card is then toggled as in Select.
            GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
            battle_.chara_popup.Hide(BattleObjectBase.HideStates.Hide);
            GameSystem.button_controller.BackLayer();
            StartCoroutine(arcana_select_.RestRecover(this.arcana_data.id));
            if (!is_auto_)
            {
                
                bool result = arcana_select_.Select(this);
                SetBatch(result);
            }
        }

        //選択解除する
        private void CanselSelect()
        {
            // Declining recovery still toggles a non-auto card, with the same call as in
            // RestSelect but without the coroutine.
            GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
            battle_.chara_popup.Hide(BattleObjectBase.HideStates.Hide);
            GameSystem.button_controller.BackLayer();
            if (!is_auto_)
            {
                bool result = arcana_select_.Select(this);
                SetBatch(result);
            }
            
        }

		private void SetBatch(bool active)
		{
			batch_icon_.enabled = active;
		}

		private void PushPress()
		{
			if(arcana_data == null)
			{
				return;
			}

			// While this is set, Update moves the parent to the mouse every frame.
			is_press_move_ = true;		

			this.arcana_select_.SwipeCard(this.index);
		}

		private void PushRelease()
		{
			if(arcana_data == null)
			{
				return;
			}

			is_press_move_ = false;

			this.arcana_select_.Sort(this.index);
		}

		/// <summary>
		/// Moves the parent, not the button, to the mouse position converted by the scene's main
		/// camera.
		/// </summary>
		private void TrackingToMouse()
		{
			this.parent_obj_.position = GameSystem.scene_controller.main_camera.ScreenToWorldPoint( Input.mousePosition );
		}

		private void Start()
		{
			this.battle_ = (ArcanaBattleController) GameSystem.scene_controller;

			this.batch_icon_.enabled = false;

		}

        private void Update()
		{

			// A locked button skips all per-frame work, including the label and effect refresh.
			if(this.button_lock == true)
			{
				return;
			}

			if( eval_point != null )
			{
				if(this.arcana_data != null)
				{
                	eval_point.text = string.Format("{0}", this.arcana_data.eval_point);	
				}
				else
				{
					eval_point.text = "0";
				}
			}

			if(this.arcana_data == null)
			{
				this.week_effect_.SetActive(false);
				return;
			}

            if (is_press_move_)
            {				
                TrackingToMouse();
            }

			if(this.is_press_)
			{
				this.press_time_ += Time.deltaTime;

				// Example: held for 1.2 s and moved 10 units from the press point, the detail
				// opens once and the timer stops. Moved 30 units, it keeps checking each frame
				// until release, or until the pointer comes back within 24.
				if(this.press_time_ > 1f)
				{
					this.current_mouse_pos = Input.mousePosition;

					float distance = Vector3.Distance(this.old_mouse_pos, this.current_mouse_pos);

					if( Mathf.Abs(distance) < 24f)
					{
						this.press_time_ = 0f;
						this.is_press_ = false;
						this.arcana_select_.CreateArcanaDetail(this.arcana_data);
					}
				}
			}

			// Inside the list, the effect shows only when the card's y plus the list's y lies
			// between -137 and 265. For example, a list at 100 and a card at 200 give 300, so the
			// effect is hidden.
			if(list_ist_obj == true)
			{
				float stop_pos_top = 205;
				float stop_pos_bottom = 119;

				if(this.list_parent.localPosition.y + this.transform.localPosition.y > (146 + stop_pos_bottom) || this.list_parent.localPosition.y + this.transform.localPosition.y < (-342 + stop_pos_top))
				{
					this.week_effect_.SetActive(false);
				}
				else
				{
					this.week_effect_.SetActive(GameSystem.arcana_manager.IsWeekUp(this.arcana_data.id));
				}
			}
			else
			{
				this.week_effect_.SetActive(GameSystem.arcana_manager.IsWeekUp(this.arcana_data.id));
			}
		}		

		/// <summary>
		/// Clears the references after the base cleanup.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();

			this.eval_point = null;
			this.batch_icon_ = null;
			this.battle_ = null;
			this.arcana_select_ = null;
			this.parent_obj_ = null;
		}

	}
}
