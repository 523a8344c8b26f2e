namespace Academy.GameData
{
	/// <summary>
	/// バトルの種類. battle_environment.battle_type holds it as int (the server's arcana.type,
	/// sent back as the type of battle/end). The numbers the code compares are kept:
	/// 1 the plain battle (BattleData.EnemyData's default), 2 the big arcana battle (大アルカナ:
	/// the server path PreAttackV2, the participant meter, the event-dungeon result and
	/// bigArcanaBattleId), 3 and up send their battleId to deck/selection and 3 reopens the battle
	/// list in MyRoom, 4 never rolls first strike and has no continue (the story battle),
	/// 4 and 5 get no capture roulette, 6 the battles against arcana 505-526.
	/// The other members have no number in the code and follow on.
	/// </summary>
	public enum BattleType : int
	{
		Tutorial = 0,		// チュートリアル
		Minor = 1,			// 通常 (小アルカナ)
		Major = 2,			// 大アルカナ (白夜降臨, イベント)
		Free = 3,			// バトルリスト
		Story = 4,			// ストーリー
		Special = 5,		// スペシャル
		Dream = 6,			// 夢誘い
		Trans = 7,			// トランス
		ArcanaDeck = 8,		// デッキ (終了時は Tutorial で送る)
		Tower = 9,
		TowerMajor = 10,
		TowerMultiside = 11,
		Rest = 12,			// 休憩所
		TimeAttackRest = 13,
		Intermission = 14,	// インターミッション
		Present = 15,		// プレゼント
		Turi = 16,			// ツーリボーイ
	}
}
