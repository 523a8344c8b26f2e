namespace Academy.ArcanaBattle
{
	/// <summary>
	/// 途中保存の段階. ArcanaBattleResume.BattleSave stores it as int in battle_state and BattleLoad
	/// puts it in arcana_battle_container.resume_state (-1 when the battle was not resumed).
	/// A fresh save's 0 must compare below Start. 2-4 restart at the point the battle was decided,
	/// 4 is a resume into a defeat, 5-6 are while the end request is sent (IsStateEndAPI), 7-9 the
	/// roulette and 10 the result.
	/// </summary>
	public enum BattleResumeState : int
	{
		Start = 1,			// 開始前 (出撃情報のみ)
		Battle = 2,			// コマンド選択
		InBattle = 3,		// 行動再生中
		Continue = 4,		// 全滅 コンティニュー待ち
		EndAPIStart = 5,	// 終了API送信前
		EndAPIResult = 6,	// 終了API結果受信
	}
}
