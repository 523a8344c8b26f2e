/*
 * Holds the state of one arcana battle: party, support and enemy cards, per-card parameter and
 * barrier snapshots, prophecy flags, the server's turn stacks, and a BattleEnvironment with round,
 * damage, barrier and result values. The constructor creates the party lists, the environment and
 * the object list. The Set methods then fill party, support and enemy, and AddArcanaParameter
 * builds parameters from the entry list. BattleEnd nulls the per-battle collections and
 * BattleFinal nulls what remains, so the list methods cannot be used after those calls. The
 * classes after it are the JSON shapes of the prophecy response and of each turn's action, skill,
 * reaction and end records.
 */
using System.Collections.Generic;
using UnityEngine;
using Academy.Arcana;
using Academy.ArcanaBattle;
using Academy.Skill;

namespace Academy.GameData
{
	//############# アルカナバトルコンテナ #############//
	[System.Serializable]
	public class ArcanaBattleContainer
	{
		//ハピヤの中で固定で取ってくるインデックス
		public const int EnemyIndex = 4;
		/// <summary>
		/// PlayerIndex, ClassmateIndex and EnemyIndex above use the same numbers as the player,
		/// classmate and enemy members of BattleArcanaData.BattleType.
		/// </summary>
		public const int PlayerIndex =5;
		public const int ClassmateIndex =6;
		public const int PlayerItemSkillIndex = 10001;
		
		/// <summary>
		/// Pairs a skill id with a use count; used_skill_id_list holds these.
		/// </summary>
		[System.Serializable]
		public class UseSkillCounter
		{
			public int id;
			public int count;
		}
		
		/// <summary>
		/// Raw image bytes for a card's body and card art.
		/// </summary>
		public class ArcanaTex
		{
			public byte[] body;
			public byte[] card;
		}

		public bool is_event_battle;

		//<summary>
		//編成アルカナのリスト
		//</summary>
		public List<BattleArcanaData> battle_arcana_list { get; private set; }
		/// <summary>
		/// Set only through SetSupportArcana and cleared by BattleFinal, not by BattleEnd.
		/// </summary>
		public BattleArcanaData battle_support { get; private set; }
		//<summary>
		//編成エネミーのリスト
		//<summary>
		public BattleArcanaData battle_enemy { get; private set; }
		//<summary>
		//使用したアルカナのリスト(status1.upしてりやつ)
		//<summary>
		public List<BattleArcanaData> battle_arcana_entry_list { get; set; }
		//<summary>
		//使用したアルカナのステータス
		//<summary>
		public List<ArcanaObject.Parameter> arcana_params = new List<ArcanaObject.Parameter>();

		/// <summary>
		/// Starts at -1, which is below every range tested by IsStateEndAPI, IsStateRoulette and
		/// ResumeState, so a new container counts as not resumed.
		/// </summary>
		public int resume_state = -1;

		/// <summary>
		/// resume_state の比較値. INIT: 0 and above is a resumed battle (BattleSave's own test);
		/// Production1: resumed from the Start save, before the opening production; Battle: resumed
		/// in the battle itself.
		/// </summary>
		public static class ResumeState
		{
			public const int INIT = 0;
			public const int Production1 = (int)BattleResumeState.Start;
			public const int Battle = (int)BattleResumeState.Battle;
		}
		//<summary>
		//使用したバリアのステータス
		//<summary>
		public List<ArcanaObject.ParameterBarrier> barrier_params = new List<ArcanaObject.ParameterBarrier>();
		//<summary>
		//戦闘順
		//<summary>
		public int prior { get; set; }
		//<summary>
		//選択したスキル
		//<summary>
		public int use_player_skill { get; set; }

		/// <summary>
		/// -1 until a value is assigned.
		/// </summary>
		public int player_mp = -1;
		public int player_mp_recovery { get; set; }
		
		/// <summary>
		/// When non-empty, GetPlayerSkills returns this list instead of the user's skills.
		/// </summary>
		public List<int> player_skills = new List<int>();

		//<summary>
		//アルカナオブジェクト用
		//<summary>
		public const uint MaxArcana_Player		=4;
		public const uint MaxArcana_Support	=1;
		public const uint MaxArcana_Enemy		=1;
		public const uint MaxParty			=5;//プレイヤーアルカナとサポートアルカナの数
		/// <summary>
		/// 4 player + 1 support + 1 enemy; MaxParty (5) covers only the first two groups and is the
		/// initial capacity of the party lists.
		/// </summary>
		public const uint MaxArcana			=6;

		public List<ArcanaObject> arcana_objects { get; private set; }
		
		//<summary>
		//予言ターン
		//<summary>
		public bool prophecy_play { get; set; }
		
		//<summary>
		//返信が確率かどうか
		//<summary>
		public bool is_prophecy_probability { get; set; }
		
		//<summary>
		//予言確率修正値
		//<summary>
		public int prophecy_probability { get; set; }
		
		//<summary>
		//予言アクション
		//<summary>
		public BattleTurnActionStack prophecy_turn_action { get; set; }
		
		//演出用の予言ターンスタック
		public List<BattleTurnStack> prophecy_turn_stack = new List<BattleTurnStack>();
		
		//<summary>
		//予言を見なかったことにするか
		//<summary>
		public bool prophecy_nope { get; set; }
		
		//<summary>
		//予言を読み飛ばすか
		///<summary>
		public bool prophecy_skip { get; set; }

		//<summary>
		//予言的中権の発行可能フラグ
		//<summary>
		public bool abs_prophecy_authority { get; set; }
		
		//<summary>
		//捕獲アルカナ
		//<summary>
		public BattleArcanaData capture_arcana { get; private set; }
		
		//<summary>
		//イベントバトル結果
		//<summary>
		public API.BattleEndEventBattle event_battle = new API.BattleEndEventBattle();

		public bool is_none_resume = false;
		public int playerSkillId = 1;
		public List<int> playerSkillTargertArcanaIds = new List<int>();
		public List<int> useDeathblowArcanaIds = new List<int>();
		public int helpArcanaDeckPos = -1;
		public bool is_victory = false;
		public bool is_restart = false;
		public bool is_finalize = false;

		public List<API.SpecialBonusReward> event_present_list = new List<API.SpecialBonusReward>();

		public List<UseSkillCounter> used_skill_id_list = new List<UseSkillCounter>();
		public int current_prophecyCount = 1;
		public List<SkillItem> skillItem = new List<SkillItem>();
		public bool startproduction_skiped { get; set; }
		public int playerItemRollBackSkillID;
		public int battleActiveCount;
		public bool BigArcanaBattleSupportCancel;

		[System.Serializable]
		public class SkillItem
		{
			public int itemId;
			public int quantity;
			public int skillId;
			public int use;
		}
		
		/// <summary>
		/// Round, damage, barrier, classmate, prophecy and result values for the current battle;
		/// the container creates one in its constructor, and BattleFinal nulls only three of its
		/// lists, never the object itself.
		/// </summary>
		[System.Serializable]
		public class BattleEnvironment
		{
			//<summary>
			//使用したキャプチャーアイテム
			//<summary>
			public int capture;

			//<summary>
			//ルーレットの上がった回数
			//</summary>
			public int roulette_up_count;
			public int decision_roulette_up_count;
			
			//<summary>
			//反転ルーレットのフラグ
			//</summary>
			public bool reverse;

			//<summary>
			//メッセージ
			//<summary>
			public string message = string.Empty;
			
			//<summary>
			//バトルのID
			//<summary>
			public int battle_id;
			
			//<summary>
			//バトルのタイプ
			//<summary>
			public int battle_type;

			//<summary>
			//セーブデータ名
			//<summary>
			public bool saved;
			/// <summary>
			/// Starts at 1, and SetPrior sets it back to 1.
			/// </summary>
			public int battle_round = 1;

			//セーブ 中断時に保存するか
			public bool battole_to_saved;
			
			//<summary>
			//戦闘前のバトルID
			//<summary>
			public int before_battle_id;

			//獲得ｱﾒｼﾄの総額
			//</summary>
			public int after_amethyst;
			//獲得金額
			public int return_gold;

			public int gold;
			
			//<summary>
			//予言ID(漏洩版)
			//<summary>
			public int prophecy_id;
			
			//<summary>
			//誰がダメージを食らったかのラウンド合計ダメージ
			//<summary>
			public int round_total_damage;
			
			//<summary>
			//被害を食らったアルカナのラウンド開始時体力
			//<summary>
			public int round_start_hp;
			
			//<summary>
			//総ダメージ
			//<summary>
			public int total_damage;
			

			/// <summary>
			/// 大アルカナバリアの残りHP
			/// </summary>
			public int major_barriar_hp;
			///大アルカナバリア全体体力
			public int major_barriar_max_hp;
			///変なアルカナのステータス
			public int major_barriar_type;
			///ターン開始
			public int major_turn;
			///攻撃待機時間
			public float major_attack_wait;


			/// <summary>
			/// 大アルカナを倒したかの
			/// </summary>
			public bool major_kill;
			//変なアルカナと戦っているときレベル
			public int major_lv;

			//倒したときの大アルカナの大きさ
			public int major_lvMax = 15;

			//大アルカナの名前
			public string major_barriar_name = string.Empty;

			//マスターモードか
			public bool major_isMasterMode;
			
			// 残り体力 主デッキ関連　後々主デッキ用の物に変更予定
			public int enemy_hp;
			public int enemy_max_hp;
			
			//學生駒関連の名前
			public string classmate_name;
			//学生駒が与えたダメージ
			public int classmate_damage;

			//<summary>
			//新規メンバーフラグ
			//<summary>
			public List<string> new_members = new List<string>();
			
			//<summary>
			//トークン着火権判定用フラグ
			//<summary>
			public bool discovery;
			
			//<summary>
			//どちらが勝つか
			//0:見れない勝つ？負ける？
			//1:負ける以上勝つ未満の状態
			//2:勝つ
			//<summary>
			public int win_flag;
			//<summary>
			//アルカナが勝ったか
			//<summary>
			public bool is_win;
			//<summary>
			//チュートリアルフラグ（サーバーに送る為に実装)
			//<summary>
			public bool is_tutorial;
			
			//<summary>
			//戦闘再開ポイント
			//<summary>
			public int return_point;
			//<summary>
			//現在ターン
			//<summary>
			public int current_round;
			public int battle_round_counter_=1;

			//<summary>
			//結果が得られたかどうか
			//<summary>
			public bool is_get_result;


			public bool player_isUseSkill;
			
			public int max_mp;
			//<summary>
			//贋作取り込みフラグ
			//<summary>
			public bool is_support;
			public int support_status;
			public int support_target = -1;
			public string token = string.Empty;
			
			//<summary>
			//トークンの使用数
			//<summary>
			public int bigArcanaPlayerCount = 1;
			/// <summary>
			/// Server responses kept with the environment: the roulette result and a prophecy
			/// response.
			/// </summary>
			public API.GetRouletteResponse roulette_result;
			public BattleGetProphecyResponse getprophecy_recv;
			public int enemy_evol;

			public int resave_battle_num;

			//<summary>
			//バトルエンドデータ
			//<summary>
			public List<API.BattleEndData> battle_end_data_list_ = new List<API.BattleEndData>();

			public List<int> player_skills = new List<int>();
		}
		
		//<summary>
		//戦闘環境
		//<summary>
		public BattleEnvironment battle_environment;

		public int stop_probability;
		
		//<summary>
		//初期奇襲確率
		//<summary>
		public int startArousal;
		
		//<summary>
		//返信の未的中回数
		//<summary>
		public int autoProphecy;
		
		//<summary>
		//返信の確率
		//<summary>
		public int autoProphecyProbability;
		
		//<summary>
		//予言権
		//<summary>
		public int prophecyCount;
		
		//<summary>
		//予言的中権
		//<summary>
		public int useProphecy;
		
		//<summary>
		//予言的中権を追加するかどうか
		//<summary>
		public bool is_add_prophecyCount;
		
		public int ResponseCode;

		//速攻でスキル使用
		public bool is_fast_skip;
																
		//APIから取ったレスポンスの中身のみのシーケンスの格納
		public List<BattleTurnStack> battle_stack = new List<BattleTurnStack>();
		
		//バトル開始API実行フラグ
		public bool is_startGetProphecyAPI;

		//< Constructor
		//-----------------------------------------------------------------
		public	ArcanaBattleContainer()
		{
            // The argument is a capacity, not a count: both lists start empty, so CheangeArcana
            // and AddArcanaParameter throw ArgumentOutOfRangeException until entries exist at the
            // indexes they use.
            battle_arcana_list			=new List<BattleArcanaData>((int)MaxParty);
            battle_arcana_entry_list	=new List<BattleArcanaData>((int)MaxParty);
			battle_environment			=new BattleEnvironment();
			arcana_objects				=new List<ArcanaObject>();
		}

		//-----------------------------------------------------------------
		//< 関数群
		//-----------------------------------------------------------------
		//一括アルカナ設定
		public void SetPartyArcana( List<BattleArcanaData> in_list )
		{
			// Appends the cards after any existing entries, then appends the current
			// battle_support even while it is null. With four cards, the support lands at index 4,
			// the slot SetSupportArcana overwrites. A second call without clearing grows the list
			// past MaxParty.
			battle_arcana_list.AddRange(in_list);
			battle_arcana_list.Add(battle_support);
		}
		//サポートアルカナ設定
		public void SetSupportArcana( BattleArcanaData in_list )
		{
			// Slot 4 exists only once the list holds five or more entries, e.g. after
			// SetPartyArcana with four cards (count 5). Before that, only battle_support is
			// stored, and SetPartyArcana appends it later.
			if(battle_arcana_list.Count > 4)
			{
				battle_arcana_list[4] = in_list;
			}
			battle_support	= in_list;
		}

		//エネミーアルカナ設定
		public void SetEnemyArcana( BattleArcanaData in_data )
		{
			battle_enemy = in_data;
		}


		///編成を変える:入れ替え
		///in_index	：1(アルカナ1)~4(住人)
		///cheang	：変更後に置くもの
		public void CheangeArcana(int index, BattleArcanaData arcana)
		{
			// Replaces an existing slot; the index must already be present in the entry list.
			battle_arcana_entry_list[index] = arcana;
		}
		//使用アルカナ取得
		public BattleArcanaData GetArcana( int index )
		{
			// Returns a copy, so the caller can change stats without touching the party list; a
			// null slot gives null, and an index outside the list throws.
			return battle_arcana_list[index]!=null?battle_arcana_list[index].Clone():null;
		}
		//戦闘順予約
		public void SetPrior( int prior_num )
		{
			// Setting the battle order also restarts the round count at 1.
			battle_environment.battle_round = 1;
			this.prior = prior_num;
		}
		//スキル予約
		public void SetPlayerAction( int skill_id )
		{
			this.use_player_skill = skill_id;
		}

		//よびこ
		public void SetArcanaObject( ArcanaObject arcana )
		{
			this.arcana_objects.Add(arcana);
		}

		//パラメータ操作 使用
		public void AddArcanaParameter( int index )
		{
			// Returns once five parameters exist (Count > 4), so at most MaxParty entries are
			// added; index reads battle_arcana_entry_list, which must already hold that index.
			if(arcana_params.Count>4)
				return;
			ArcanaObject.Parameter add = new ArcanaObject.Parameter();
			// The value stored is what SetData returns, filled from the entry card.
			ArcanaObject.Parameter parameter = add.SetData(battle_arcana_entry_list[index]);
			this.arcana_params.Add( parameter );
		}
		//パラメータ設定
		public void SetArcanaParameter( int index, ArcanaObject.Parameter param )
		{
			this.arcana_params[index] = param;
		}
		//バリア
		public void SetBarrierParameter( int index, ArcanaObject.ParameterBarrier param )
		{
			this.barrier_params[index] = param;
		}
		
		public void AddBarrierParameter( int index )
		{
			// Clearing first leaves barrier_params with exactly one entry after either overload,
			// so 0 is the only index SetBarrierParameter can use afterwards.
			this.barrier_params.Clear();
			// Looks up the enemy card for this index through GameSystem.arcana_manager and wraps
			// it as the barrier parameter.
			BattleArcanaData major_barrier = GameSystem.arcana_manager.GetEnemyArcanaData(index);
			ArcanaObject.ParameterBarrier param = new ArcanaObject.ParameterBarrier(major_barrier);
			this.barrier_params.Add( param );
		}
		
		
		public void AddBarrierParameter( BattleArcanaData arcana )
		{
			this.barrier_params.Clear();
			ArcanaObject.ParameterBarrier param = new ArcanaObject.ParameterBarrier(arcana);
			this.barrier_params.Add( param );
		}
		
		//学生駒
		public void SetCaptureArcana( BattleArcanaData in_data )
		{
			capture_arcana = in_data;
		}

		public List<int> GetPlayerSkills()
		{
			// An empty per-battle list falls back to UserDataManager.GetSkills(); when non-empty,
			// the live list is returned, not a copy.
			if(player_skills.Count>0)
			{
				return player_skills;
			}
			return UserDataManager.GetSkills();
		}
		
		//戦闘終了
		public void BattleEnd()
		{
			// Drops the per-battle collections; after this, SetPartyArcana, CheangeArcana,
			// AddArcanaParameter, SetArcanaObject and the barrier methods throw
			// NullReferenceException. battle_support, capture_arcana, friend_data and the
			// environment remain until BattleFinal.
			battle_arcana_list = null;
			battle_enemy = null;
			battle_arcana_entry_list = null;
			arcana_objects = null;
			prophecy_turn_action = null;
			battle_stack = null;
			arcana_params = null;
			barrier_params = null;
		}
		//最終更新処理
		public void BattleFinal()
		{
			battle_support = null;//メモってない引数削除
			capture_arcana = null;
			friend_data = null;
			// Nulls only these three lists; the BattleEnvironment object and its scalar values
			// remain.
			battle_environment.battle_end_data_list_ = null;
			battle_environment.player_skills = null;
			battle_environment.new_members = null;
		}

		public bool IsStateEndAPI()
		{
			bool ret=true;
			// True only for resume_state 5 or 6; the starting -1 gives false.
			ret&=resume_state>=5;
			ret&=resume_state<=6;
			return ret;
		}

		public bool IsStateRoulette()
		{
			bool ret=true;
			// True for 7, 8 or 9; 10 and above, and the starting -1, give false.
			ret&=resume_state>=7;
			ret&=resume_state<10;
			return ret;
			
		}
		/// <summary>
		/// Auto-property, cleared by BattleFinal.
		/// </summary>
		public BattleFriendData friend_data
		{
			get;
			set;
		}
	}

	//Json用のクラス
    public class BattleGetProphecyResponse
	{
		/// <summary>
		/// Several names here match fields of ArcanaBattleContainer and BattleEnvironment, such as
		/// prophecyCount, battle_stack and is_win; the lists stay null unless the JSON fills them.
		/// </summary>
		public int ResponseCode;
		public string token=string.Empty;

		public List<string> new_members;
		public string classmate_name;
		public int classmate_damage;
		public bool is_win;
		public bool is_get_result;
		public List<API.BattleEndData> battle_end_data_list_;

		public List<API.SkillItem> player_skillItem;
		public int playerSkillId=1;

		public bool player_isUseSkill;
		
		public int player_mp_recovery;
		public int autoProphecy;
		public int autoProphecyProbability;
		public int prophecyCount;
		public bool is_add_prophecyCount;
		public int current_prophecyCount=1;
		public int bigArcanaPlayerCount=1;
		public List<BattleTurnStack> battle_stack;
		public List<BattleTurnStack> prophecy_turn_stack;
		public API.BattleTurn rdata;
		public BattleMajorResult.MajorResultData result_data;
	}

	// アクションスタック
	public class BattleTurnStack
	{
		/// <summary>
		/// One turn's record: actions in order, end-of-turn effects, parameter snapshots, and a
		/// separate seed for each random calculation listed below.
		/// </summary>
		public List<BattleTurnActionStack> action_stack = new List<BattleTurnActionStack>();
		public List<BattleEndStack> end_stack = new List<BattleEndStack>();
		public List<ArcanaObject.Parameter> param_stack = new List<ArcanaObject.Parameter>();
		public bool is_rollback;
		
		public int preemptiveAttack;
		public int predictCharge;

		public int skillRandSeed;
		/**
		* ダメージ計算に使用する乱数値
		*/
		public int damageRandSeed;

		/**
		* 回避計算に使用する乱数値
		*/
		public int avoidRandSeed;
		
		/**
		* 奇襲計算に使用する乱数値
		*/
		public int arousalRandSeed;
		
		/**
		* 先制ダメージ計算に使用する乱数値
		*/
		public int preemptiveAttackRandSeedc;
		
		/**
		* ダメージ依存チャージ計算に使用する乱数値
		*/
		public int chargeByDamageRandSeed;

		/**
		* ターン依存チャージ計算に使用する乱数値
		*/
		public int chargeByRoundRandSeed;

		/**
		* 予言必中チャージ計算に使用する乱数値
		*/
		public int predictChargeRandSeed;
		/**
		* 素早さ計算に使用する乱数値
		*/
		public int speedRandSeed;
	}

	public class BattleTurnStackBarrier
	{
		/// <summary>
		/// Same shape as BattleTurnStack but with barrier parameter snapshots and no seeds.
		/// </summary>
		public List<BattleTurnActionStack> action_stack = new List<BattleTurnActionStack>();
		public List<BattleEndStack> end_stack = new List<BattleEndStack>();
		public List<ArcanaObject.ParameterBarrier> param_stack = new List<ArcanaObject.ParameterBarrier>();
	}

	[System.Serializable]
	public class BattleTurnActionStack
	{
		/// <summary>
		/// One combatant's turn: each skill it used holds its actions, and each action holds the
		/// reactions of its targets.
		/// </summary>
		public int id;						// 行動元ID
		public int action_count;		// 行動回数
		public int skill_seed;		// スキルシード
		public int damage_seed;		// ダメージ変動シード

		public List<int> receive_skill_type = new List<int>();

		public List<BattleSkillStack> skills = new List<BattleSkillStack>();

		public List<List<Academy.Skill.SkillData>> t_receive_skills = new List<List<Academy.Skill.SkillData>>();
	}
	
	[System.Serializable]
	public class BattleSkillStack
	{
		public List<BattleActionStack> actions = new List<BattleActionStack>();
		public bool use_special_skill;
	}
	
	[System.Serializable]
	public class BattleActionStack
	{
		public int damage;
		public int damage_seed;		// スイング幅
		public int damage_seed_count;		// スイング幅
		public int damage_swing;		// スイング幅
		public int skill_num;
		public int skill_id;
		public int skill_seed;
		public int target_type;
		public int critical_probability;
		public int skill_difficulty;
		public bool damage_minimum;		// ダメージ値最小フラグ
		public int priority;		// 行動優先度

		public int target_count;		// 対象数
		/// <summary>
		/// target_count is its own field and is not derived from targets.Count in this class.
		/// </summary>
		public List<int> targets = new List<int>();

		public List<BattleReactionStack> reactions = new List<BattleReactionStack>();
	}
	
	[System.Serializable]
	public class BattleReactionStack
	{
		public int id;						// 対象ID
		public int max_damage;		// 最終最大ダメージ
		public int fix_damage;		// 固定ダメージ
		public int base_damage;		// クリアボーナス・神聖抗体 以外　全て命中時に発生
		public bool buff_only_hit;		// バフのみ命中フラグ
		public bool avoid;
		public int add_skill_point;		// 攻撃回避版
		public int damage_skill_point;	// 被ダメージ版
		public int guard_skill_point;
		public int guard_break_skill_point;	// 守備低下版
		public int arousal_probability;	// 奇襲発生確率(予備)
		public int arousal_seed;	// 奇襲確率乱数シード
		public int arousal_seed_count;	// 奇襲確率乱数シードカウント
		public int beauty_probability;	// 美女度判定結果
		public int survival_difficulty;	// 生存スキル発動難易度
		public int is_miss;	// 命中失敗	回避率・回避度で入りスキルで打ち消し可能
		public int is_die;
		public int is_resuscitation;	// アンチイケメン版
		public bool is_critical;
		public int guard_atatus;		// 脱力状態
		public int barrier_status;	// バリアの状態 0=エンチャントなし, 1==バリアエンチャント, 2=アンチバリアアタック
		public int barrier_damage;	// アンチバリアアタック込みの本来の0を下回ったダメージ量

		public List<int> receive_skill_type = new List<int>();

		public List<Academy.Skill.SkillData> r_receive_skills = new List<Academy.Skill.SkillData>();
		
		// 守りモードに関わる追加項目
		public int manage_probability;

		//限界突破（被）ダメージ
		public int damage_swing;

		//防御時のバリアHP
		public int barriar_hp;
	}

	public class BattleEndStack
	{
		public int id;						// 対象ID
		public int end_skill_point;			// 技ポイント上昇　逃走時は−100 ダメージ反射時は-100 エネミー反射ダメージ　＋100 プレイヤー反射ダメージ
		public int poison_damage;			// 毒状態 ダメージ
		public int poison_type;			// 毒状態 0 = なし 1 = 毒で死亡 2 = エナジードレインで死亡 3 = 核言
	}

	public class BattleFriendData
	{
		/// <summary>
		/// Profile of a friend tied to the battle, held in friend_data.
		/// </summary>
		public string friendId;
		public string name;
		public string degree;
		public int level;
		public int connection;
		public int sex;
		public string iconSrc;
	}
}
