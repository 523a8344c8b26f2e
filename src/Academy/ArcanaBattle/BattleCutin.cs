/*
 * Shows the cut-in for a quick attack: CreateCutin sets the attacker label and spawns the player
 * or enemy effect under this object with a sound, and Hide resets or hides it for the battle's
 * hide states.
 */
using UnityEngine;
using Academy.GameData;

namespace Academy.ArcanaBattle
{
	public class BattleCutin : BattleObjectBase
	{
		[SerializeField]
		private UILabel			attacker_name_;

		[SerializeField]
		private GameObject		cutin_effect_player_prefab_;

		[SerializeField]
		private GameObject		cutin_effect_enemy_prefab_;

		private GameObject eff;

		public override void Preparation( ArcanaBattleController in_controller )
		{
			base.Preparation( in_controller );
		}
		
		public override void Hide( BattleObjectBase.HideStates hide_status )
		{
			base.Hide( hide_status );

			switch(hide_status)
			{
			case BattleObjectBase.HideStates.Display:
				// The object returns to world origin only when hide_status_ reads Hide after the
				// base call.
				if(hide_status_ == BattleObjectBase.HideStates.Hide)
				{
					this.transform.position = Vector3.zero;
				}
				break;
			case BattleObjectBase.HideStates.MoveHalfHide:
				// Uses the eff that an earlier CreateCutin assigned.
				eff.gameObject.SetActive(false);
				this.transform.gameObject.SetActive(false);
				break;
			}
		}

		public void CreateCutin( TargetType target )
		{
			string player, enemy;

			GameTextBank.TextTable table = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_31");
			// The player label is BATTLE_TEXT_31 formatted with the user's name; the enemy label
			// is BATTLE_TEXT_32 as is.
			player = string.Format( table.text, GameSystem.user.fix_data.name );

			table = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_32");
			enemy = table.text;

			switch( target )
			{
			case TargetType.player:
				attacker_name_.text = player;
				eff = GameObject.Instantiate( cutin_effect_player_prefab_ ) as GameObject;
				break;

			case TargetType.enemy:
				attacker_name_.text = enemy;
				eff = GameObject.Instantiate( cutin_effect_enemy_prefab_ ) as GameObject;
				break;

			default:
				// Any other target returns before a sound plays or an effect is created.
				return;
			}
			CRI.AtomAudioPlayer.Play("BATTLE_QUICK_ATTACK_CUTIN");
			eff.transform.parent = this.transform;
			// With a local position of zero under this transform, the effect sits on the cut-in
			// object.
			eff.transform.localPosition = Vector3.zero;
		}

		public override void DestroyStanby()
		{
			base.DestroyStanby();
			
			attacker_name_ = null;
			cutin_effect_player_prefab_ = null;
			cutin_effect_enemy_prefab_ = null;
		}
	}
}
