using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Academy.Common
{
	/// <summary>
	///ユーザーデータクラス.
	/// </summary>
	[System.Serializable]
	public class UserParameter
	{
		/// <summary>
		/// ユーザデータ全体.
		/// </summary>
		[SerializeField] private AllData all_data_ = new AllData();

		#region property

		/// <summary>
		/// Replacing all_data swaps every derived property below at once, since each one reads
		/// through all_data_.
		/// </summary>
		public AllData all_data{ get{ return all_data_; } set{ all_data_ = value; } }

		public FixData fix_data{ get{ return all_data_.fix_data_; } set{ all_data_.fix_data_ = value; } }

		public HeaderData header_data{ get{ return all_data_.header_data_; } set{ all_data_.header_data_ = value; } }

		/// <summary>
		/// Goes through header_data_, so a null header makes every parameter access throw.
		/// </summary>
		public Parameter parameter{ get{ return all_data_.header_data_.user_param_; } set{ all_data_.header_data_.user_param_ = value; } }

		public UserItemData item_data{ get{ return all_data_.header_data_.user_item_; } set{ all_data_.header_data_.user_item_ = value; } }

		public BattleParameter battle_param{ get{ return all_data_.battle_param_; } set{ all_data_.battle_param_ = value; } }

		public UserInfoData user_info{ get{ return all_data_.user_info_; } set{ all_data_.user_info_ = value; } }

		public API.PersonalInfo personal_info{ get{ return all_data_.personal_info_; } set{ all_data_.personal_info_ = value; } }

		public List<API.BannerInformationData> banner_info{ get{ return all_data_.banner_info_; } set{ all_data_.banner_info_ = value; } }

		public List<API.LauncherInfoData> launcher_info{ get{ return all_data_.launcher_info_; } set{ all_data_.launcher_info_ = value; } }

		public Avatar avatar{ get{ return all_data_.avatar_; } set{ all_data_.avatar_ = value; } }

		public UserDegree degree_list{ get{ return all_data_.header_data_.user_param_.degree_list; } set{ all_data_.header_data_.user_param_.degree_list = value; } }

		public bool is_first_login{ get{ return all_data_.is_first_login_; } set{ all_data_.is_first_login_ = value; } }

		#endregion property

		/// <summary>
		/// 次のレベルアップに必要な経験値を取得.
		/// </summary>
		public int GetNextExp()
		{
			// Returns 0 before the level table is loaded.
			if ( AppGameData.temporary.user_data_table == null )
			{
				return 0;
			} // if

			// The table is indexed by the current level, so level must be below the table length;
			// the result is also cached in max_exp.
			parameter.max_exp = AppGameData.temporary.user_data_table[ parameter.level ].exp;
			return parameter.max_exp;
		} // method

		/// <summary>
		/// 現在のレベルで獲得した経験値を取得.
		/// </summary>
		public int GetCurrentExp()
		{
			if ( AppGameData.temporary.user_data_table == null )
			{
				return 0;
			} // if

			// Level 0 would index -1 here, so the level must be at least 1. For example, exp 150
			// with the previous total at 100 gives 50.
			int current_exp = parameter.exp - AppGameData.temporary.user_data_table[ parameter.level - 1 ].total_exp;
			return current_exp;
		} // method

		/// <summary>
		/// 経験値からレベルを反映.
		/// </summary>
		public int LevelReflection()
		{
			// Counts the rows whose total_exp is already reached. Totals 0, 100, 300 with exp 150
			// give level 2.
			if ( AppGameData.temporary.user_data_table == null )
			{
				return parameter.level;
			} // if

			int level = 0;
			// Stops at the table end, so exp at or above the last row's total_exp gives the
			// highest level.
			while ( level < AppGameData.temporary.user_data_table.Count() && parameter.exp >= AppGameData.temporary.user_data_table[ level ].total_exp )
			{
				level++;
			} // while

			parameter.level = level;
			return parameter.level;
		} // method

		/// <summary>
		/// データ設定.
		/// </summary>
		public void SetData()
		{
			// Called only for its side effect of filling max_exp.
			GetNextExp();
		} // method

		/// <summary>
		/// フリーチケットの増減.
		/// </summary>
		public void IncreaseFreeTicketNum( int num )
		{
			// The count is clamped so it never goes below zero; a large negative num simply
			// empties the tickets.
			item_data.ticket += num;
			if ( item_data.ticket <= 0 )
			{
				item_data.ticket = 0;
			} // if
		} // method

		/// <summary>
		/// 装備込みの魔力.
		/// </summary>
		public int GetTotalMP()
		{
			int total = battle_param.max_mp;
			// The avatar slot index is passed as the category, so the slot order must match
			// category numbers.
			for ( int i = 0; i < avatar.avatars.Count; i++ )
			{
				total += GetEquipData( i ).mp;
			} // for
			return total;
		} // method

		/// <summary>
		/// 装備込みの速力.
		/// </summary>
		public int GetTotalSpeed()
		{
			int total = parameter.speed;
			for ( int i = 0; i < avatar.avatars.Count; i++ )
			{
				total += GetEquipData( i ).agi;
			} // for
			return total;
		} // method

		/// <summary>
		/// 装備込みの予言力.
		/// </summary>
		public int GetTotalProphecy()
		{
			int total = parameter.prophecy;
			for ( int i = 0; i < avatar.avatars.Count; i++ )
			{
				total += GetEquipData( i ).propecy;
			} // for
			return total;
		} // method

		/// <summary>
		/// 装備込みの加護.
		/// </summary>
		public int GetTotalProtection()
		{
			int total = parameter.protection;
			for ( int i = 0; i < avatar.avatars.Count; i++ )
			{
				total += GetEquipData( i ).protection;
			} // for
			return total;
		} // method

		/// <summary>
		/// 装備データの取得.
		/// </summary>
		public Equipment.EquipmentData GetEquipData( int category )
		{
			List<Equipment.EquipmentData> equip_list = null;
			if ( CharacterAvatar.AvatarUtil.IsMascotCategory( category ) )
			{
				// Mascot slots map the category id and also filter by the player's sex, while
				// other slots compare the category id directly.
				equip_list = AppGameData.temporary.equipment_data_list
					.Where( eq => eq.category == CharacterAvatar.AvatarUtil.GetAvatarCategory( avatar.avatars[ category ].avatar_category_id ) )
					.Where( eq => eq.sex == GameSystem.user.parameter.sex )
					.Where( eq => eq.id == avatar.avatars[ category ].avatar_id )
					.Where( eq => eq.color == avatar.avatars[ category ].avatar_color_id )
					.ToList();
			}
			else
			{
				equip_list = AppGameData.temporary.equipment_data_list
					.Where( eq => eq.category == avatar.avatars[ category ].avatar_category_id )
					.Where( eq => eq.id == avatar.avatars[ category ].avatar_id )
					.Where( eq => eq.color == avatar.avatars[ category ].avatar_color_id )
					.ToList();
			} // if

			// When several entries match, the first one in list order wins.
			if ( equip_list.Count > 0 )
			{
				return equip_list[ 0 ];
			} // if

			// An unmatched slot yields id -1 with default (zero) stats, so totals are unaffected.
			Equipment.EquipmentData empty_data = new Equipment.EquipmentData();
			empty_data.category = category;
			empty_data.id = -1;
			return empty_data;
		} // method

		#region user_param

		#region data

		/// <summary>
		/// ユーザデータ全体.
		/// </summary>
		[Serializable]
		public class AllData
		{
			/// <summary>
			/// ログインしたフラグ.
			/// </summary>
			public bool is_first_login_ = false;

			/// <summary>
			/// FIXデータ.
			/// </summary>
			public FixData fix_data_ = new FixData();

			/// <summary>
			/// ヘッダー情報.
			/// </summary>
			public HeaderData header_data_ = new HeaderData();

			/// <summary>
			/// バトルパラメータ.
			/// </summary>
			public BattleParameter battle_param_ = new BattleParameter();

			/// <summary>
			/// アバター.
			/// </summary>
			public Avatar avatar_ = new Avatar();

			/// <summary>
			/// 追加したユーザデータ.
			/// </summary>
			public UserInfoData user_info_ = new UserInfoData();

			/// <summary>
			/// パーソナルデータ.
			/// </summary>
			public API.PersonalInfo personal_info_ = new API.PersonalInfo();

			/// <summary>
			/// バナー情報.
			/// </summary>
			public List<API.BannerInformationData> banner_info_ = new List<API.BannerInformationData>();

			/// <summary>
			/// ランチャー情報.
			/// </summary>
			public List<API.LauncherInfoData> launcher_info_ = new List<API.LauncherInfoData>();
		} // class

		/// <summary>
		/// FIXデータ.
		/// </summary>
		[Serializable]
		public class FixData
		{
			/// <summary>
			/// MasterUserNAME.
			/// </summary>
			public string name;
		} // class

		/// <summary>
		/// パラメータ.
		/// </summary>
		[Serializable]
		public class Parameter
		{
			/// <summary>
			/// SEX 0:male 1:female.
			/// </summary>
			public int sex;

			/// <summary>
			/// 現在の髪型ID.
			/// </summary>
			public int hair_id;

			/// <summary>
			/// 現在の顔パーツID.
			/// </summary>
			public int face_id;

			/// <summary>
			/// User名.
			/// </summary>
			public string user_name = string.Empty;

			/// <summary>
			/// 現在のレベル.
			/// </summary>
			public int level;

			/// <summary>
			/// 所持経験値.
			/// </summary>
			public int exp;

			/// <summary>
			/// 次のレベルアップまでの所持経験値.
			/// </summary>
			public int next_exp;

			/// <summary>
			/// レベルアップに必要な経験値.
			/// </summary>
			public int max_exp;

			/// <summary>
			/// 現在の予知力.
			/// </summary>
			public int pp;

			/// <summary>
			/// 予知力の最大値.
			/// </summary>
			public int max_pp;

			/// <summary>
			/// 予言力.
			/// </summary>
			public int prophecy;

			/// <summary>
			/// 速力.
			/// </summary>
			public int speed;

			/// <summary>
			/// 加護.
			/// </summary>
			public int protection;

			/// <summary>
			/// ユーザ番号.
			/// </summary>
			public int user_id = -1;

			/// <summary>
			/// クラス名.
			/// </summary>
			public string class_name = string.Empty;

			/// <summary>
			/// 予知力回復分のタイム.
			/// </summary>
			public int pp_recovery_time_ = 1444000;

			/// <summary>
			/// 予知力復活1分あたりの時間.
			/// </summary>
			public int one_pp_recovery_time_ = 180;

			/// <summary>
			/// フレンドID.
			/// </summary>
			public string friendId = string.Empty;

			/// <summary>
			/// に襲名網羅リスト.
			/// </summary>
			public UserDegree degree_list = new UserDegree();

			/// <summary>
			/// メイン称号ID.
			/// </summary>
			public int main_degree;
		} // class

		/// <summary>
		/// ユーザー情報.
		/// </summary>
		[Serializable]
		public class UserInfoData
		{
			//----------------------------------------
			// 転移承認バッジ数
			//----------------------------------------
			public int battleBadge;

			//----------------------------------------
			// フレンド申請バッジ数
			//----------------------------------------
			public int friendBadge;

			//----------------------------------------
			// プロローグ転移バッジ数
			//----------------------------------------
			public int storyBadge;

			//----------------------------------------
			// 予言のバッジ数
			//----------------------------------------
			public int newPredictionBadge;

			//----------------------------------------
			// 回答待ちバッジ数
			//----------------------------------------
			public int answerWaitBadge;

			//----------------------------------------
			// プレゼントバッジ数
			//----------------------------------------
			public int presentBadge;

			//----------------------------------------
			// クラストピックスの閲覧が可能かどうか
			//----------------------------------------
			public bool classBadge;
			//----------------------------------------
			// サロンバナー秒数
			//----------------------------------------
			public int bannerSec;
			//----------------------------------------
			// サロンバナー
			//----------------------------------------
			public List<string> BannerUrl;

			// 得意ジャンルID・芸能	[]
			public List<int> Entertainment;
			// 得意ジャンルID・アニメ	[]
			public List<int> anime;
			// 得意ジャンルID・時事	[]
			public List<int> currentEvents;
			// 得意ジャンルID・趣味	[]
			public List<int> hobby;
			// 得意ジャンルID・グルメ	[]
			public List<int> gourmet;
			// 得意ジャンルID・指定なし	[]
			public List<int> non;
			// 得意ジャンルID・政治	[]
			public List<int> politics;
			// 得意ジャンルID・スポーツ	[]
			public List<int> sport;
			// 通常予言実施回数
			public int totalPrediction;
			// 的中率
			public double hitrate;
			// 的中回数
			public int hittimes;
			// 連続的中数
			public int continuation;
			// 不的中回数
			public int subdualtimes;
			// 成功数
			public int successtimes;
			// 成功率
			public double successHitRate;
			// 的中対戦回数
			public int totalBattle;
			// 秘奥覚醒をさせた回数
			public int arcanaCaptureCnt;

			// GACHA

			// 介入石ガチャの出現回数
			public int rareGachaCnt;
			// クラス予告順位.
			public int classRanking;
			// 個人予告順位.
			public int privateRanking;
			// クラスポイント.
			public int classPoint;
			// プライベートポイント.
			public int privatePoint;
			// クラス最高順位.
			public int classMaxRanking;
			// 最高順位
			public int maxRanking;
			// 最高得点
			public int bestRecordRanking;
			// 的中倍率
			public double bestHitMagnification;
			// ログイン回数
			public int loginCnt;
			//-----------------------------------------------------------
			//特別な秘奥システムに使用。次のHOMEに来たとき使用予定
			//大秘奥の名前
			public string bigArcana;
			//大秘奥のHP
			public int bigArcanaHp;
			//大秘奥ID
			public int bigArcanaId;
			//大秘奥発見しているか
			public bool bigArcanaFound;
			//大秘奥の出現可能解放時間
			public string bigArcana_appearTimeEnd;

			//------------------------------------------------------------
			//秘奥図鑑または対戦から潜入したとき、本日の運トップ3を見れるようになったかどうか
			public bool opend_major_info;
			//お知らせのHTML.
			public string information;

			public int eventSpRecovaryRest;

			// 週間成績
			public WeeklyInfo weekly_info = new WeeklyInfo();
		} // class

		/// <summary>
		/// 週間成績.
		/// </summary>
		[Serializable]
		public class WeeklyInfo
		{
			/// <summary>
			/// 週間成績集計開始日.
			/// </summary>
			public string startDate;

			/// <summary>
			/// 週間成績集計終了日.
			/// </summary>
			public string endDate;

			/// <summary>
			/// 的中率.
			/// </summary>
			public int hitrate;

			/// <summary>
			/// 成功数.
			/// </summary>
			public int successtimes;

			/// <summary>
			/// 現在の記録.
			/// </summary>
			public int nowRecord;
		} // class

		/// <summary>
		/// アイテム情報.
		/// </summary>
		[Serializable]
		public class UserItemData
		{
			/// <summary>
			/// 魔石の数.
			/// </summary>
			public int amethyst;

			/// <summary>
			/// 金貨の数.
			/// </summary>
			public int money;

			/// <summary>
			/// フリーチケットの数.
			/// </summary>
			public int ticket;

			/// <summary>
			/// イベント予言チケットの所持数.
			/// </summary>
			public int event_battle_ticket;

			/// <summary>
			/// イベントアーカナ確認チケットの所持数.
			/// </summary>
			public int event_queen_contest_ticket;

			/// <summary>
			/// 介入石ガチャチケット（レア）.
			/// </summary>
			public int summon_ticket;

			/// <summary>
			/// 混沌石の数.
			/// </summary>
			public int moon_shard;
		} // class

		#endregion data

		/// <summary>
		/// バトルデータ系.
		/// </summary>
		[Serializable]
		public class BattleParameter
		{
			/// <summary>
			/// 現在の魔力.
			/// </summary>
			public int mp;

			/// <summary>
			/// 魔力の最大値.
			/// </summary>
			public int max_mp;

			/// <summary>
			/// ユーザーに現在セットされているアルカナの情報.
			/// </summary>
			public Arcana.ArcanaData use_arcana_data_ = new Arcana.ArcanaData();
		}

		/// <summary>
		/// ユーザのヘッダー情報.
		/// </summary>
		[Serializable]
		public class HeaderData
		{
			/// <summary>
			/// ユーザー情報.
			/// </summary>
			public Parameter user_param_ = new Parameter();

			/// <summary>
			/// ユーザ所有アイテム情報.
			/// </summary>
			public UserItemData user_item_ = new UserItemData();
		} // class

		/// <summary>
		/// フレンドデータ.
		/// </summary>
		[Serializable]
		public class FriendData
		{
			/// <summary>
			/// フレンド名.
			/// </summary>
			public string name;

			/// <summary>
			/// セットアルカナ.
			/// </summary>
			public Arcana.ArcanaData use_arcana_data_ = new Arcana.ArcanaData();
		}

		//---------------------
		// ユーザ称号リスト
		//---------------------
		[Serializable]
		public class UserDegree
		{
			/// <summary>
			/// Empty by default rather than null, so the list can be iterated without a check.
			/// </summary>
			public List<int> degree_id = new List<int>();
		}

		/// <summary>
		/// ユーザアバター.
		/// </summary>
		[Serializable]
		public class Avatar
		{
			/// <summary>
			/// マフラー表示フラグ.
			/// </summary>
			public bool muffler;

			/// <summary>
			/// クラスカラー.
			/// </summary>
			public int class_color;

			/// <summary>
			/// アバター.
			/// </summary>
			public List<CharacterAvatar.AvatarData> avatars = new List<CharacterAvatar.AvatarData>();
		}
		#endregion user_param
	} // class
} // namespace
