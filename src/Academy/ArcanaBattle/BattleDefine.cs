namespace Academy.ArcanaBattle
{
	/// <summary>
	/// バトル参加者の番号 (battle ids): 0-3 the party from PLAYER_0_, 4 the enemy.
	/// </summary>
	public enum BattleParticipantType : int
	{
		PLAYER_0_ = 0,
		ENEMY_0_ = Academy.GameData.ArcanaBattleContainer.EnemyIndex,
	}

	/// <summary>
	/// 行動者の番号 (BattleTurnActionStack.id): the party and the enemy act with their battle ids,
	/// the classmate with 6.
	/// </summary>
	public enum BattleActionType : int
	{
		PLAYER_COUNTER_ATTACK = (int)BattleParticipantType.PLAYER_0_,
		ENEMY_SKILL_B = (int)BattleParticipantType.ENEMY_0_,
		CLASSMATE_SKILL = Academy.GameData.ArcanaBattleContainer.ClassmateIndex,
	}

	/// <summary>
	/// スキル番号 (BattleActionStack.skill_num): the special skill is number 6 (BattleSimulate).
	/// </summary>
	public enum BattleSkillType : int
	{
		SPECIAL = 6,
	}

	/// <summary>
	/// スキルの対象側. A skill's target holds either the number of single picks or Player, the
	/// whole party (as many as the party holds).
	/// </summary>
	public enum BattleSideType : int
	{
		Player = Academy.GameData.BattleConst.PartyCount,
	}

	/// <summary>
	/// 敵のデバフ表示の番号 (0-based). The statuses take 0-7, the two PowDown icons 8-9 and the
	/// two DefDown icons 10-11 (ArcanaObject's icon numbers less 1).
	/// </summary>
	public enum DebugStatusType : int
	{
		PowDown1 = 8,
		PowDown2 = 9,
		DefDown1 = 10,
		DefDown2 = 11,
	}

	/// <summary>
	/// 敵アルカナのアニメーション (index into EnemyArcana's animation list).
	/// </summary>
	public enum AnimationType : int
	{
		WAIT_ANIMATION = 0,
	}

	/// <summary>
	/// フェードの深度.
	/// </summary>
	public static class FadeIndex
	{
		/// <summary> バトルの再開時のフェード (the battle's other resume fades use 10 too) </summary>
		public const int kLocal_Battle_Transition = 10;
	}
}
