using System.Security.Cryptography;
using UnityEngine;

namespace Academy.Common
{
	/// <summary>
	/// ゲーム中に使用するデータベースを管理する
	/// </summary>
	public class GameData
	{
		public class FilePath
		{
			public const string	scene_name_					= "Assets/Scripts/Common/SceneName.cs";
			public const string ArcanaGraphic				= "Assets/Graphic/2D/Atlas/ArcanaUp/";
			public const string GameConfig					= "Assets/Scripts/GameSystem/GameConfig.cs";
		};

		/// <summary>
		/// 占術のランク表示
		/// </summary>
		public class ArcanaRankString
		{
			/// <summary>
			/// Indexed by ArcanaRank, one entry for each of the nine ranks. SP1 to SP3 all display
			/// as "S+".
			/// </summary>
			public string[] RankNameList = { "C", "B", "A", "S", "SS", "S3", "S+", "S+", "S+" };
		}

		/// <summary>
		/// 占術の種類枚数.
		/// </summary>
		public class ArcanaCount
		{
			public const int Minor				= 56;	// マイナー
			public const int Major				= 22;	// メジャー
			public const int Defense			= 56;	// 防御
			public const int Trans				= 7;	// 支援
		}

		/// <summary>
		/// 逆位置関連のパラメータ.
		/// </summary>
		public class ReversArcana
		{
			public const int LimitLevel			= 9;	// 上限突破回数
			public const float PowRate			= 1.25f;// 攻撃力補正
			public const float HpRate			= 1.25f;// HP補正
			public const float ExpRate			= 10.0f;// 経験値補正
		}

		/// <summary>
		/// 消費琥珀.
		/// </summary>
		public class AmethystCostData
		{
			public const int PpRecovery		= 100;	// PP回復
			public const int BattleContinue	= 100;	// バトルコンテニュー
			public const int BattleRoulette	= 50;	// ルーレットスキップ
			public const int AccountingSummon = 500;	// 占術目次召喚スキップ
			public const int PrintAgain		= 250;	// ユーザ情報再発行
			public const int BattleEndResave = 300;	// バトルエンドReSave
			public const int BattleRestRecover = 30;	// バトルメニューHp回復
		}

		/// <summary>
		/// 消費月の欠片.
		/// </summary>
		public class MoonShardCostData
		{
			public const int summon			=	12;			// 召喚コスト
		}

		/// <summary>
		/// ランク毎の上限レベル.
		/// </summary>
		public class ArcanaLimitLevel
		{
			public const int RankC			=	20;
			public const int RankB			=	30;
			public const int RankA			=	40;
			public const int RankS			=	50;
			public const int RankSS			=	60;
			public const int RankS3			=	70;
			public const int RankS4			=	80;
			public const int RankS5			=	90;
			public const int RankS6			=	100;

			public static int GetLimitLevel( int rank )
			{
				// Indexed by ArcanaRank value 0..8, so rank 3 (S) gives 50. MaxNum or any other
				// out-of-range value throws IndexOutOfRangeException.
				int[] limit_list	=	{
											RankC,
											RankB,
											RankA,
											RankS,
											RankSS,
											RankS3,
											RankS4,
											RankS5,
											RankS6,
										};
				return limit_list[ rank ];
			}
		}

		/// <summary>
		/// ItemIDSkillIDの保存用クラス
		/// </summary>
		public class SkillItem
		{
			public int			itemId;		// アイテムID
			public int			quantity;	// 保有数
			public int			skillId;	// スキルID
			public int			use;		// 1:消費あり 3:消費なし
		}


		/// <summary>
		/// 占術のランク列挙
		/// </summary>
		public enum ArcanaRank :int
		{
			C = 0,
			B,
			A,
			S,
			SS,
			S3,
			SP1,
			SP2,
			SP3,
			/// <summary>
			/// MaxNum is the count of ranks (9), not a rank. RankNameList and the limit list must
			/// stay the same length.
			/// </summary>
			MaxNum,
		}

		/// <summary>
		/// ボタンタグ 全てをこの中に収める想定
		/// </summary>
		public enum ButtonTag :int
		{
			Default = 0,
			Launcher,			//< Launcher専用
			Battle,				//< ルーレットでイベントのどれかが始まってるから今は使わなくていいかと 
			BattleCommand,		//< バトルのコマンド専用
			PopUp,				//< ポップアップ専用（ドアを閉めるため）
			Adventure,			//< アドベンチャー専用
			UI,					//< 各UI専用
			MaxSize,
		}

		/// <summary>
		/// ユーザ占い度数設定状態
		/// </summary>
		public enum UserDegreeSetState :int
		{
			NonSet = -1,			// 未設定.
			MaxSetNum = 5,			// 設定数.
		}

		/// <summary>
		/// 占術の性格の列挙
		/// </summary>
		public enum ArcanaPersonality :int
		{
			Normal = 0,
			ShortTemper,
			Calm,
		}

		public enum SummonType : int
		{
			Normal = 0,
			Accounting,
			Artemis,
		}

		public enum ProphecyCategory : int
		{
			CurrentEvents = 0,	//時事ネタ
			Hobby = 1,	//趣味
			PoliticsEconomy = 2,	//政治・経済
			AnimeGame = 3,	//アニメ・ゲーム
			Entertainment = 4,	//芸能
			Sport = 5,	//スポーツ
			Gourmet = 6,	//グルメ
			NonGenre = 7,	//ジャンル指定なし
			Special = 8,	//スペシャル

			/// <summary>
			/// MaxSize is the count of categories (9), not a category.
			/// </summary>
			MaxSize,
		}

		/// <summary>
		/// 神からのお告げリスト取得タイプ.
		/// </summary>
		public enum ProphecyListType : int
		{
			Normal = 0,	//ノーマル.
			Wait,		//待ち.
			Old,		//古いやつ.
		}

		/// <summary>
		/// 無料占い状態.
		/// </summary>
		public enum FreeProphecyStatus : int
		{
			FreeProphecyNo = 0,		//無料占いは行ってない.
			FreeProphecyOk,			//無料占い終了.
			FreeProphecyReserved,	//無料占い予約中.
		}

		/// <summary>
		/// プレイヤーの情報
		/// </summary>
		public enum PlayerData :int
		{
			ppRecoveryTime = 180,	// PPの回復時間　1ポイント貯まるのにかかる時間
		}
	};
}
