namespace Academy.Skill
{
	/// <summary>
	/// スキルの効果タイプ. SkillData.type と受けた効果の int に入る値.
	/// The values the battle code compares as plain numbers are kept: 1 normal attack, 3-10 the
	/// statuses (icon v - 3 + 1, texts 3-8 and 10 in BattleInfomation), 15 a debuff hit that
	/// wakes a sleeper, 19/20 PowDown/DefDown, 26 and 32 player items, 33 Recovery, 35 Guard,
	/// 36 Resurrection, 43 fixed damage, 44 a lost action, 45 Death, 46 Resuscitation,
	/// 47 MPRecovery. The Cure*, *Down and *Up groups are contiguous and in the same order as
	/// the statuses they undo or offset (SkillManager.AddResaveSkill counts on it).
	/// </summary>
	public enum SkillType : int
	{
		None = 0,
		Normal = 1,				// 通常攻撃
		Arousal = 2,			// 覚醒

		// 状態異常 (Poison - Amnesia は連続)
		Poison = 3,				// 毒
		DeadlyPoison = 4,		// 猛毒
		Paralysis = 5,			// 麻痺
		Threat = 6,				// 脅し
		Sleep = 7,				// 睡眠
		Curse = 8,				// 呪い
		Bewitching = 9,			// 魅惑
		Admire = 10,			// メロメロ
		Amnesia = Admire,		// the player card's icons 1-8 end here; icon 9 is PowDown's

		Barrier = 11,			// バリア
		BarrierAdd = 12,
		Cure = 13,				// 状態異常回復
		CureKatharsis = 14,		// カタルシス

		// 低下 (AvoidanceDown - DefDown は連続)
		AvoidanceDown = 15,
		CriticalDown = 16,
		BeautyDown = 17,
		AgiDown = 18,
		PowDown = 19,			// 攻撃力低下
		Power_Down = PowDown,
		DefDown = 20,			// 防御力低下
		Defence_Down = DefDown,

		// 上昇 (AvoidanceUp - DefUp は低下と同じ並び)
		AvoidanceUp = 21,
		CriticalUp = 22,
		BeautyUp = 23,
		AgiUp = 24,
		PowUp = 25,
		DefUp = 26,

		// 敵の上昇
		SpUp = 27,
		HitUp = 28,
		AvoidUp = 29,
		Inspiration = 30,		// 鼓舞
		BP = 31,

		SkillPointUp = 32,		// ゲージ上昇
		Recovery = 33,			// 回復
		MpDrain = 34,
		Guard = 35,
		Resurrection = 36,		// 味方の蘇生 (プレイヤー)

		Buff3 = 37,
		Buff4 = 38,
		Buff5 = 39,
		Buff6 = 40,
		Buff7 = 41,
		Buff8 = 42,

		Death = 45,				// 復活したターンの行動不能
		Resuscitation = 46,		// 蘇生
		MPRecovery = 47,		// MP回復
		MPRecoveryShare = 48,	// マジカル・MP回復

		// 状態異常回復 (CurePoison - CureAdmire は状態異常と同じ並び)
		CurePoison = 49,
		CureDeadlyPoison = 50,
		CureParaly = 51,
		CureThreat = 52,
		CureSleep = 53,
		CureCurse = 54,
		CureBewitched = 55,
		CureAdmire = 56,

		AreaPoison = 57,
		AutoSelfRecoverHp = 58,		// 自動HP回復
		ClassmateSkillAttack = 59,	// クラス攻撃
		SurvivalHpUp = 60,			// 生き残り
		Message = 61,				// メッセージのみ
		PlayerTarget = 62,			// 使用者自身が対象
		RoundOption = 63,
		SelfBuff = 64,
	}
}
