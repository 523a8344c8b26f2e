namespace Academy.GameData
{
	/// <summary>
	/// バトルの定数.
	/// </summary>
	public class BattleConst
	{
		/// <summary> クラス攻撃のスキルID (SkillManager.GetClassmateSkill) </summary>
		public const int ClassmateSkillId = -3;
		/// <summary> パーティの人数 (battle ids 0-3) </summary>
		public const int PartyCount = 4;

		/// <summary>
		/// 受けた効果のうちスキル演出を差し替えるもの (ArcanaBattleSkill.PlaySkill): Blind plays
		/// StatusAdmire (-1), guard the last defence (-2: the simulator marks that action with
		/// MpDrain), FireWall (a guard up on the side) stops the effect.
		/// </summary>
		public enum StatusEffectValueComb : int
		{
			StatusEffectValue_Blind = (int)Academy.Skill.SkillType.Admire,
			StatusEffectValue_guard = (int)Academy.Skill.SkillType.MpDrain,
			StatusEffectValue_FireWall = (int)Academy.Skill.SkillType.Guard,
		}
	}

	/// <summary>
	/// アルカナバトルの定数.
	/// </summary>
	public class ArcanaBattleConst
	{
		/// <summary>
		/// 行動者のリスト (battle ids): the party's list starts at 0, the enemy is 4.
		/// </summary>
		public enum ListType : int
		{
			Arcana = 0,
			Enemy = ArcanaBattleContainer.EnemyIndex,
		}
	}
}
