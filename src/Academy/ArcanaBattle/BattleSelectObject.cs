/*
 * Shows the command buttons at the start of an arcana battle and forwards presses to delegates set
 * by the caller. SetSelectButton reads the battle type from the shared battle environment, shows
 * one of three button panels (major, trans or minor) and wires its buttons to the matching Push
 * methods. Those methods call the battle, escape, reserve or avoidance delegates. Hide slides
 * whichever panel matches the stored type, and the fast-skip methods enable panels and buttons and
 * place the major or minor panel directly.
 */
using System;
using System.Collections;
using UnityEngine;
using Academy;
using Academy.GameData;
using Academy.UI;

namespace Academy.ArcanaBattle
{
	[AddComponentMenu("ArcanaBattle/BattleSelectObject")]
	public class BattleSelectObject : BattleObjectBase
    {
		/// <summary>
		/// Each Buttons group is one panel: major for Major, trans for Trans, and minor for Story,
		/// Special and every other type.
		/// </summary>
		[SerializeField]Buttons major_;
		[SerializeField]Buttons minor_;
        [SerializeField]Buttons trans_;

        public PushDelegate push_battle { get; set; }
        public PushDelegate push_escape { get; set; }
        public PushDelegate push_reserve { get; set; }
		public PushDelegate push_avoidance { get; set;}
        /// <summary>
        /// Defaults to Minor until SetSelectButton reads the real type; Hide and PushBattle choose
        /// their panel from it.
        /// </summary>
        Academy.GameData.BattleType arcana_type_ = Academy.GameData.BattleType.Minor;

        /// <summary>
        /// 準備
        /// </summary>
        /// <param name="in_controller"></param>
        public override void Preparation(ArcanaBattleController in_controller)
        {
            base.Preparation(in_controller);

            // The list receives the delegate values held at this moment; assigning new ones later
            // in SetSelectButton does not change these entries.
            delegates_.Add(push_battle);
            delegates_.Add(push_escape);
            delegates_.Add(push_reserve);
            delegates_.Add(push_avoidance);
        }

        /// <summary>
        /// 選択ボタン設定
        /// </summary>
        /// <param name="battle"></param>
        /// <param name="escape"></param>
        /// <param name="reserve"></param>
        /// <param name="avoidance"></param>
		public void SetSelectButton(PushDelegate battle, PushDelegate escape, PushDelegate reserve, PushDelegate avoidance)
		{
            push_battle = battle;
            push_escape = escape;
            push_reserve = reserve;
            push_avoidance = avoidance;

			// battle_type is stored as an int and cast to BattleType here.
			arcana_type_ = (BattleType)AppGameData.temporary.arcana_battle_container.battle_environment.battle_type;
            if(arcana_type_ == BattleType.Major)
			{
                minor_.main_obj.SetActive(false);
				major_.main_obj.SetActive(true);
               
                trans_.main_obj.SetActive(false);

				major_.battle.SetDelegate(PushBattle);
				major_.escape.SetDelegate(PushEscape);
				// On Major, the third button triggers avoidance instead of reserve.
				major_.other.SetDelegate(PushAvoidance);
			}
            else if(arcana_type_ == Academy.GameData.BattleType.Trans)
			{
				minor_.main_obj.SetActive(false);
				major_.main_obj.SetActive(false);
                trans_.main_obj.SetActive(true);

				// Trans wires only battle and escape; its other button gets no delegate here.
				trans_.battle.SetDelegate(PushBattle);
				trans_.escape.SetDelegate(PushEscape);
			}
			else if (arcana_type_ == BattleType.Story)
			{
				major_.main_obj.SetActive(false);
				minor_.main_obj.SetActive(true);
				trans_.main_obj.SetActive(false);

				minor_.battle.SetDelegate(PushBattle);
				// Story keeps only the battle button: escape and the third button are hidden.
				minor_.escape.gameObject.SetActive(false);
				minor_.other.gameObject.SetActive(false);
				SetButtonSprite();
			}
			else if (arcana_type_ == BattleType.Special)
			{
				major_.main_obj.SetActive(false);
				minor_.main_obj.SetActive(true);
                trans_.main_obj.SetActive(false);

				minor_.battle.SetDelegate(PushBattle);
				minor_.escape.SetDelegate(PushEscape);
                // Special wires the same three actions as the default branch; only the sprite
                // chosen in SetButtonSprite can differ.
                minor_.other.SetDelegate(PushReserve);
				SetButtonSprite();
			}
			else
			{
				major_.main_obj.SetActive(false);
				minor_.main_obj.SetActive(true);
                trans_.main_obj.SetActive(false);

				minor_.battle.SetDelegate(PushBattle);
				minor_.escape.SetDelegate(PushEscape);
				minor_.other.SetDelegate(PushReserve);

				SetButtonSprite();
			}
        }

        /// <summary>
        /// 表示の状態
        /// </summary>
        /// <param name="hide_status"></param>
        public override void Hide(HideStates hide_status)
        {
            base.Hide(hide_status);

            // Fast skip makes the slide instant.
            float time = 0.5f;
            int pos_y = 0;
            if(AppGameData.temporary.arcana_battle_container.is_fast_skip)
            {
                time = 0.0f;

            }
            // hide_status_ is read after base.Hide. MoveDisplay slides to local y 250, while
            // MoveHide, Display and Hide all slide to y 0. An unknown value logs an error and
            // returns without moving the panel.
            switch (hide_status_)
            {
                case HideStates.Display:
                    break;
                case HideStates.Hide:
                    break;
                case HideStates.MoveDisplay:
                    pos_y = 250;
                    break;
                case HideStates.MoveHide:
                    pos_y = 0;
                    break;
                default:
                    Debug.LogError("select hide type none");
                    return;
            }

            Hashtable h_table = new Hashtable();
            h_table.Add("y", pos_y);
            h_table.Add("time", time);
            h_table.Add("islocal", true);
            h_table.Add("easetype", iTween.EaseType.easeInOutCubic);

			if(arcana_type_ == Academy.GameData.BattleType.Major)
			{
				// Stopping first keeps an earlier tween from running against the new move.
				iTween.Stop(major_.main_obj);
				iTween.MoveTo(major_.main_obj, h_table);
			}
            else if(arcana_type_ == Academy.GameData.BattleType.Trans)
			{
				iTween.Stop(trans_.main_obj);
				iTween.MoveTo(trans_.main_obj, h_table);
			}
			else
			{
                iTween.Stop(minor_.main_obj);
                iTween.MoveTo(minor_.main_obj, h_table);
			}

        }

		/// <summary>
		/// Re-enables the panels and button input, then places the major panel at a fixed local
		/// position and shows it without a tween.
		/// </summary>
		public void MajorFastSkip()
		{

            if (ui_panels_ != null)
            {
                for (int i = 0; i < ui_panels_.Length; i++)
                {
                    ui_panels_[i].enabled = true;

                }
            }

            if (buttons_ != null)
            {
                for (int i = 0; i < buttons_.Length; i++)
                {
                    buttons_[i].ResetLayer();

                }
            }
			major_.main_obj.transform.localPosition = new Vector3(0, -5430, 0);
			major_.main_obj.SetActive(true);
		}

        /// <summary>
        /// Same steps as MajorFastSkip, applied to the minor panel.
        /// </summary>
        public void MinorFastSkip()
        {

            if (ui_panels_ != null)
            {
                for (int i = 0; i < ui_panels_.Length; i++)
                {
                    ui_panels_[i].enabled = true;

                }
            }

            if (buttons_ != null)
            {
                for (int i = 0; i < buttons_.Length; i++)
                {
                    buttons_[i].ResetLayer();

                }
            }

			minor_.main_obj.transform.localPosition = new Vector3(0, -5430, 0);
            minor_.main_obj.SetActive(true);
        }

		void SetButtonSprite()
		{
			// The third minor button shows sprite btlst_btn_00 when the environment is marked
			// saved or the battle is Special, and btlst_btn_03 otherwise.
			if (AppGameData.temporary.arcana_battle_container.battle_environment.saved == true
                || AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)BattleType.Special)
			{
                minor_.other.SetSprite("btlst_btn_00");

			} 
			else
			{
				minor_.other.SetSprite("btlst_btn_03");
			}

		}

		/// <summary>
		/// Takes the pressed battle button off its input layer before calling push_battle; Story,
		/// Special and the default types all use the minor battle button.
		/// </summary>
		void PushBattle(int flag)
		{
			if (arcana_type_ == Academy.GameData.BattleType.Major)
			{
				major_.battle.OutLayer();
			}
			else if (arcana_type_ == Academy.GameData.BattleType.Trans)
			{
				trans_.battle.OutLayer();
			}
			else if (arcana_type_ == Academy.GameData.BattleType.Story)
			{
				minor_.battle.OutLayer();
			}
			else if (arcana_type_ == Academy.GameData.BattleType.Special)
			{
				minor_.battle.OutLayer();
			}
            else
            {
                minor_.battle.OutLayer();
            }

            push_battle();
		}
		/// <summary>
		/// These handlers ignore the flag and call their delegate without a null check, so
		/// SetSelectButton must have set the delegates first.
		/// </summary>
		void PushEscape(int flag)
        { 
            push_escape();

        }
        void PushReserve(int flag)
        {
            push_reserve();

        }
        void PushAvoidance(int flag)
		{
            push_avoidance();

        }

        /// <summary>
        /// Serializable so each panel's root object and its three buttons can be assigned in the
        /// Unity inspector.
        /// </summary>
        [Serializable]
		private class Buttons
		{
			public GameObject main_obj;
			public ButtonTemplate battle;
			public ButtonTemplate escape;
			public ButtonTemplate other;

            public void DelegateClear()
            {
                if(battle != null)
                {
                    battle.DelegateClear();
                }
                if(escape != null)
                {
                    escape.DelegateClear();
                }
                if(other != null)
                {
                    other.DelegateClear();
                }
            }
        }

        /// <summary>オブジェクト破棄</summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Each group clears only the delegates of buttons that are assigned.
            major_.DelegateClear();
            minor_.DelegateClear();
            trans_.DelegateClear();

            push_battle = null;
            push_escape = null;
            push_reserve = null;
            push_avoidance = null;

            major_ = null;
            minor_ = null;
            trans_ = null;
        }


    }
}
