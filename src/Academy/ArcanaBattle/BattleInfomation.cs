/*
 * Builds the text of the battle's one-line information window and fades that window in and out.
 * Each public Set...Infomation method gets names from the arcana battle container's entry list or
 * from the user data. It formats them with entries from the "Battle" text table and often wraps
 * the result in a header/footer frame through SetPlayerArcanaInfomation, SetEnemyInfomation or
 * SetProphecyInfomation. SetInfomation then writes the result to the label. Visibility is handled
 * apart from the text: Hide tweens the shared alpha through HideInfomation and, for the hiding
 * states, clears the label text and outline through ResetInfomation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Academy.Skill;
using UnityEngine;

using System.Linq;

using Academy.UI;


namespace Academy.ArcanaBattle
{
	public class BattleInfomation:BattleObjectBase
	{
		/// <summary>
		/// Its alpha is set to 0.8 times the label alpha by SetInfomationAlpha, but to the same
		/// alpha by SetHideInformationAlpha.
		/// </summary>
		[SerializeField]
		private AnimatedAlpha base_alpha_				= null;
		[SerializeField]
		private AnimatedAlpha label_alpha_				= null;

		[SerializeField]
		private UILabel skill_info_label_				= null;

		/// <summary>
		/// Prepares the information window.
		/// </summary>
		/// <param name="in_controller">Controller.</param>
		public override void Preparation( ArcanaBattleController in_controller )
		{
			base.Preparation(in_controller);

			// The window starts fully visible, with the background at 0.8 and the label at 1.0.
			SetInfomationAlpha(1.0f);

			// In a reversed battle layout the label and both alpha objects move to world y 0.105.
			// All three also take the label's x and z, so they end up at one point.
			if( AppGameData.temporary.arcana_battle_container.battle_environment.reverse  )
			{
				var pos = skill_info_label_.transform.position;
				pos.y = 0.105f;
				skill_info_label_.transform.position = pos;
				base_alpha_.transform.position = pos;
				label_alpha_.transform.position = pos;
			}
		
		}

		/// <summary>
		/// Hide the specified hide_status.
		/// </summary>
		/// <param name="hide_status">Hide status.</param>
		public override void Hide( HideStates hide_status )
		{
			base.Hide(hide_status);
			// Only MoveDisplay keeps the current text; the three hiding states first clear the
			// text and any outline effect.
			switch (hide_status) 
			{
			case HideStates.MoveDisplay:
				HideInfomation(false);

				break;
			case HideStates.MoveHide:
				ResetInfomation();

				HideInfomation(true);
				break;
			case HideStates.Hide:
				
				ResetInfomation();

				// This sets both alphas straight to 0, with no tween and without the 0.8
				// background ratio.
				SetHideInformationAlpha(0.0f);
				break;

			case HideStates.MoveHideFast:
				ResetInfomation();

				// With fast set, HideInfomation forces from to 0, so the tween runs from 0 to 0
				// and the window is invisible at once.
				HideInfomation(true, true);
				break;
			}


		}




		/// <summary>
		/// Shows which arcana used which skill. A negative id returns early, except -4, which
		/// builds a name plus BATTLE_TEXT_51 line. Index 5 takes the name from the user's fix_data
		/// and index 6 from the classmate name; both are framed here with BATTLE_TEXT_17/18 and
		/// sent to SetInfomation. Any other index reads the battle entry list.
		/// </summary>
		public void SetArcanaSkillInfomation(Int32 index, Int32 skill_id)
		{
			if (skill_id < 0 && skill_id != -4)
			{
				return;
			}

			var battle_container = AppGameData.temporary.arcana_battle_container;

			var skill_name = Academy.Skill.SkillManager.GetSkillData(skill_id).name;

			if (index == 5)
			{

				var arcana_name = GameSystem.user.fix_data.name;

				GameTextBank.TextTable tbl;
				tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_17");
				string win_text = tbl.text;

				tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_18");
				string end_text = tbl.text;


				tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_07");
				string message = String.Format(tbl.text, arcana_name, skill_name, win_text, end_text);

				SetInfomation(message);
			}
			else if (index == 6)
			{

				var arcana_name = battle_container.battle_environment.classmate_name;
				// The classmate name is used up: it is cleared after reading, so a second index-6
				// call shows an empty name.
				battle_container.battle_environment.classmate_name = string.Empty;

				GameTextBank.TextTable tbl;
				tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_17");
				string win_text = tbl.text;

				tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_18");
				string end_text = tbl.text;

				tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_50");
				string chousen_text = tbl.text;

				// The literal format reorders the arguments: win text, name, BATTLE_TEXT_50, end
				// text.
				string message = String.Format("{2}{0}{1}{3}", arcana_name, chousen_text, win_text, end_text);

				SetInfomation(message);
			}
			else if (skill_id == -4)
			{

				var arcana_name = battle_container.battle_arcana_entry_list[index].name;
				
				GameTextBank.TextTable tbl;
				tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_51");
				string end_text = tbl.text;
				
				var message = String.Format("{0}{1}", arcana_name, end_text);
				
				// Indices 0–3 get the player frame (BATTLE_TEXT_16/12); any other index gets the
				// enemy frame (BATTLE_TEXT_15/13).
				if ( index < 4 )
				{	
					SetPlayerArcanaInfomation(message);
				}
				else
				{
					SetEnemyInfomation(message);
				}

			}
			else
			{
				var arcana_name = battle_container.battle_arcana_entry_list[index].name;

				string message;
				// Skill 36 uses the BATTLE_TEXT_08 template and every other id uses
				// BATTLE_TEXT_09; both take the name first, then the skill name.
				if (skill_id == 36)
				{
					GameTextBank.TextTable tbl;
					tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_08");
					message = String.Format(tbl.text, arcana_name, skill_name);
				}
				else
				{
					message = String.Format(GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_09").text, arcana_name, skill_name);
				}
				
				if ( index < 4 )
				{	
					SetPlayerArcanaInfomation(message);
				}
				else
				{
					SetEnemyInfomation(message);
				}
			}

			
		}

		/// <summary>
		/// The skill name shown is always the BATTLE_TEXT_10 entry, not a SkillManager lookup.
		/// Index 5 uses the user's name and goes straight to SetInfomation; other indices use the
		/// entry list and the player or enemy frame.
		/// </summary>
		public void SetArcanaSpecialSkillInfomation(Int32 index)
		{
			GameTextBank.TextTable tbl;
			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_10");
			string skill_name = tbl.text;

			if (index == 5)
			{
				var arcana_name = GameSystem.user.fix_data.name;
				tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_11");
				string message = string.Format( tbl.text, arcana_name, skill_name);

				
				SetInfomation(message);
			}
			else
			
			{
				var arcana_name = AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list[index].name;
				var message = string.Format( GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_11").text , arcana_name, skill_name);

				if ( index < 4 )
				{	
					SetPlayerArcanaInfomation(message);
				}
				else
				{
					SetEnemyInfomation(message);
				}
			}

			
		}

		/// <summary>
		/// For -4 the line uses the player frame and returns. Any other id looks up the skill name
		/// and gets the prophecy frame.
		/// </summary>
		public void SetProphecySkillInfomation(Int32 index, Int32 skill_id)
		{
			string arcana_name = string.Empty;
			string skill_name = string.Empty;
			string message  = string.Empty;
			
			if( skill_id == -4 )
			{
				arcana_name = AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list[index].name;
				
				GameTextBank.TextTable tbl;
				tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_51");
				string end_text = tbl.text;
				
				message = string.Format("{0}{1}", arcana_name, end_text);

				SetPlayerArcanaInfomation(message);
				
				return;
			}
				
			arcana_name = AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list[index].name;
			skill_name = Academy.Skill.SkillManager.GetSkillData(skill_id).name;

			message = string.Format( GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_09").text , arcana_name, skill_name);
			SetProphecyInfomation(message);
		}

		public void SetProphecySkillInfomationOfDead(Int32 index)
		{
			var arcana_name = AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list[index].name;

			// The name is joined directly to BATTLE_TEXT_52 and then given the prophecy frame.
			string message = arcana_name + GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_52").text;

			SetProphecyInfomation(message);
		}

		



		/// <summary>
		/// Builds a status notice for in_arcana_id. The default in_target_arcana of -1 means no
		/// target, leaving the target name empty. The status list is checked against fixed ids in a
		/// fixed order and the first match picks the action text, so a list holding 5 and 10 takes
		/// the 10 branch. An empty list, or one with none of these ids, keeps the plain name +
		/// BATTLE_TEXT_19 text and logs a debug line.
		/// </summary>
		public void SetAbnormalStatusInfomation(List<Int32> status, Int32 in_arcana_id, Int32 in_target_arcana = -1)
		{
	
			GameTextBank.TextTable tbl;
			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_18");
			string last_text = tbl.text;

			var arcana_name = AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list[in_arcana_id].name;

			var target_arcana_name = string.Empty;
			if ( in_target_arcana != -1 )
			{
				target_arcana_name = AppGameData.temporary.arcana_battle_container.battle_arcana_entry_list[in_target_arcana].name;
			}

			

			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_12");
			string arcana_text = tbl.text;

			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_16");
			string win_text = tbl.text;

			// Arcana id 4 switches to the header pair BATTLE_TEXT_15/13, the pair the enemy and
			// prophecy frames use; every other id keeps 16/12.
			if (in_arcana_id == 4)
			{
				tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_15");
				win_text = tbl.text;

				tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_13");
				arcana_text = tbl.text;
			}

			var action_text = arcana_name + GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_19").text;

			if( status.Exists(s => s == 10 ) )
			{
				// The id-10 branch drops the header label and builds the text from the target's
				// name, so it needs in_target_arcana to be passed.
				arcana_text = string.Empty;
				action_text = string.Empty + target_arcana_name + GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_20").text;
			}
			else if( status.Exists(s => s == 5 ) )
			{
				action_text += GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_21").text;
			}
			else if( status.Exists(s => s == 7 ) )
			{
				action_text += GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_22").text;
			}
			else if( status.Exists(s => s == 8 ) )
			{
				action_text += GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_23").text;
			}
			else if( status.Exists(s => s == 6 ) )
			{
				action_text += GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_24").text;
			}
			else if( status.Exists(s => s == 3 ) )
			{
				// Ids 3 and 4 replace action_text entirely and drop the arcana name, while the
				// branches above append to it.
				action_text = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_25").text;
			}
			else if( status.Exists(s => s == 4 ) )
			{
				action_text = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_26").text;
			}
			else if( status.Exists(s => s == 44 ) || status.Exists(s => s == 45 ) )
			{
				action_text +=" 何もできない！";
			}
			else
			{
				Debug.Log("none action none status");

			}
			
			// BATTLE_TEXT_14 gets win text, header label, action text and closing text as
			// arguments 0 to 3, the same layout the frame helpers use.
			var message = String.Format(GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_14").text, win_text, arcana_text, action_text, last_text);						

			SetInfomation(message);
		}

	
	



		/// <summary>
		/// Wraps the caller's text in BATTLE_TEXT_15 and BATTLE_TEXT_18, with no header label.
		/// </summary>
		public void SetEnemyMessage(string text)
		{
		
			GameTextBank.TextTable tbl;
			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_15");
			string win_text = tbl.text;

			var last_text = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_18").text;

			text = String.Format("{0}{1}{2}", win_text, text, last_text);

			SetInfomation(text);
		}

		public void SetPlayerWatchMessage()
		{
			GameTextBank.TextTable tbl;
			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_17");
			
			string win_text = tbl.text;
			
			
			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_37");
			
			string base_text = tbl.text;
			
			
			var last_text = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_18").text;
			
			// BATTLE_TEXT_37 gets win text, the user's name, the container's player_mp_recovery
			// value and closing text as arguments 0 to 3.
			base_text = string.Format(base_text, win_text, GameSystem.user.fix_data.name, AppGameData.temporary.arcana_battle_container.player_mp_recovery,  last_text);
			
			SetInfomation(base_text);
		}

		public void SetMajorBarrierBrokenMessage()
		{

			GameTextBank.TextTable tbl;
			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_17");
			string win_text = tbl.text;

			var last_text = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_18").text;

			var message = win_text + GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_59").text + last_text;

			// The outline stays on until a hiding state calls ResetInfomation; MoveDisplay does
			// not remove it.
			skill_info_label_.effectStyle = UILabel.Effect.Outline;

			SetInfomation(message);
		}


		/// <summary>
		/// Only index 5 produces a message (skill name + BATTLE_TEXT_67 + BATTLE_TEXT_18); any
		/// other index changes nothing.
		/// </summary>
		public void SetPlayerSkillItemNotAvalableMessage(Int32 index, Int32 skill_id)
		{
			var skill_name = Academy.Skill.SkillManager.GetSkillData(skill_id).name;

			if (index == 5)
			{
				var arcana_name = GameSystem.user.fix_data.name;

				GameTextBank.TextTable tbl;
				tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_67");
				string end_text = tbl.text;

				string last_text = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_18").text;



				string message = skill_name +  end_text + last_text;

				SetInfomation(message);
			}
		}




		/// <summary>
		/// Each message path ends here. It replaces the label text without touching alpha, so the
		/// text is seen only while the window is visible.
		/// </summary>
		public void SetInfomation(string text)
		{
			skill_info_label_.text = text;
		}



		/// <summary>
		/// This prophecy frame is built the same way as SetEnemyInfomation's.
		/// </summary>
		void SetProphecyInfomation(string text)
		{
			GameTextBank.TextTable tbl;
			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_15");
			string win_text = tbl.text;

			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_18");
			string last_text = tbl.text;

			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_13");
			string prophecy_text = tbl.text;

			var message = string.Format(GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_14").text, win_text, prophecy_text, text, last_text);

			SetInfomation(message);
		}

		void SetPlayerArcanaInfomation(string text)
		{
			GameTextBank.TextTable tbl;
			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_16");
			string win_text = tbl.text;

			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_18");
			string last_text = tbl.text;

			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_12");
			string arcana_text = tbl.text;

			var message = string.Format(GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_14").text, win_text, arcana_text, text, last_text);

			SetInfomation(message);
		}

		void SetEnemyInfomation(string text)
		{
			GameTextBank.TextTable tbl;
			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_15");
			string win_text = tbl.text;

			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_18");
			string last_text = tbl.text;

			tbl = GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_13");
			string arcana_text = tbl.text;

			var message = string.Format(GameTextBank.GameTextList.GetTable( "Battle", "BATTLE_TEXT_14").text, win_text, arcana_text, text, last_text);

			SetInfomation(message);
		}



		/// <summary>
		/// Tweens alpha over 0.5 s with cubic easing. Showing first snaps alpha to 0, then tweens
		/// from 0 to 1; hiding tweens from 1 to 0. iTween calls SetInfomationAlpha by name on each
		/// update, so renaming that method stops the fade.
		/// </summary>
		void HideInfomation(bool hide, bool fast=false)
		{
			float speed = 0.5f;
			int from = 0;
			int to = 0;
			if ( hide == true )
			{
				from = 1;
			}
			else
			{
				SetInfomationAlpha(0.0f);
				to = 1;
			}

			if ( fast == true )
			{
				from = 0;
			}

			Hashtable hash = new Hashtable();
			hash.Add("from", from);
			hash.Add("to", to);
			hash.Add("time", speed);
			hash.Add("onupdate", "SetInfomationAlpha");
			hash.Add("easetype", iTween.EaseType.easeInOutCubic);
			iTween.ValueTo(this.gameObject, hash);

		}

		void SetInfomationAlpha(float value)
		{
			// For example, a value of 0.5 gives the background 0.4 and the label 0.5.
			base_alpha_.alpha = value *0.8f;
			label_alpha_.alpha = value;
		}

		void SetHideInformationAlpha(float in_alpha)
		{
			base_alpha_.alpha = in_alpha;
			label_alpha_.alpha = in_alpha;
		}



		void ResetInfomation()
		{
			// Clears the text and any outline left by SetMajorBarrierBrokenMessage.
			skill_info_label_.text = string.Empty;

			if( skill_info_label_.effectStyle == UILabel.Effect.Outline )
			{
				skill_info_label_.effectStyle = UILabel.Effect.None;
			}
		}

		/// <summary>
		/// Drops the serialized references after the base teardown.
		/// </summary>
		public override void DestroyStanby()
		{
			base.DestroyStanby();

			base_alpha_ = null;
			label_alpha_=null;
			skill_info_label_ =null;
		}
	}
}
