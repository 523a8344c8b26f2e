/*
 * Keeps the player's owned arcana in two parallel 112-slot lists indexed by suit. It resolves ids,
 * suits, ranks, levels, experience and evolution points against the shared master tables in
 * AppGameData.temporary, tracks rest timers and week-up ids, and runs battle-start requests for
 * enemy data as coroutines. Initialize must run first so the slot lists exist, and
 * ImportArcanaData must have filled the master arcana list before any lookup, because GetSuit,
 * GetRank and GetID index the first match of that list. Owned entries are built by SetData, which
 * clones a master record and derives level, stats and evp caps from exp and rank. The enemy-data
 * coroutines report through error_code, and all but the story variant start a resume save on
 * success.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

using Academy.ArcanaBattle;
using Academy.Battle;
using Academy.GameData;
using static Academy.Common.GameData;
using Academy.Common;

namespace Academy.Arcana
{
	public class ArcanaDataManager
	{
		/// <summary>
		/// Same slots as arcana_data_, typed as the base ArcanaData; every write in this class puts
		/// the same object into both lists at the index of its suit, and a null slot means that
		/// suit is not held.
		/// </summary>
		List<ArcanaData> arcana_list_ = new List<ArcanaData>();

		/// <summary>
		/// Returns the live list, so a caller writing into it changes the slots here.
		/// </summary>
		public List<ArcanaData> arcana_list { get { return this.arcana_list_; } }

		/// <summary>
		/// Owned arcana indexed by suit, filled with 112 nulls by Initialize; IsPossession and the
		/// stat setters index it directly, so a suit outside 0..111 throws.
		/// </summary>
		List<BattleArcanaData> arcana_data_ = new List<BattleArcanaData>();

		public List<BattleArcanaData> arcana_data { get { return this.arcana_data_; } }

		/// <summary>
		/// Rest timers per arcana id; entries leave through RestTimeUpdate or RestRecover.
		/// </summary>
		List<RestData> rest_list_ = new List<RestData>();

		public List<RestData> rest_list { get { return this.rest_list_; } }

		/// <summary>
		/// Arcana ids currently in the week-up state; SetWeekUpList replaces it with the caller's
		/// list and IsWeekUp only checks membership.
		/// </summary>
		List<int> week_up_list_ = new List<int>();
		/// <summary>
		/// Fallback card texture loaded by Initialize and returned by GetCardDefaultTexture; null
		/// until Initialize has run.
		/// </summary>
		Texture2D default_texture_ = null;

		/// <summary>
		/// Full rest length in seconds, used as the denominator of GetRestTimePercentage, so a
		/// remaining time of 900 gives 0.5.
		/// </summary>
		const float max_time = 1800;
		/// <summary>
		/// Sprite name prefixes: the minor ones end in a zero digit followed by the D2-padded suit,
		/// rank and number, the major ones by a five-digit id.
		/// </summary>
		const string minor_arcana_card = "CardMinorArcana_0";
		const string arcana_card = "CardArcana_";
		const string minor_arcana_detail = "UpMinorArcana_0";
		const string arcana_detail = "Arcana_";

		/// <summary>
		/// Set true at the start of each enemy-data coroutine; this class never sets it back, so
		/// clearing it goes through the setter.
		/// </summary>
		bool is_enemy_data_loading_ = false;

		public bool is_enemy_data_loading{ get{ return this.is_enemy_data_loading_; } set{ this.is_enemy_data_loading_ = value; } }

		/// <summary>
		/// Only PushErrorEnd writes this field, setting it false.
		/// </summary>
		bool is_active_error_popup_ = false;

		public bool is_active_error_popup { get{ return this.is_active_error_popup_; } }

		/// <summary>
		/// Result of the last enemy-data request: 0 on success, the server's code from data or
		/// error_data, or -1 when neither arrived or retries got nothing; Initialize resets it to
		/// 0.
		/// </summary>
		public int error_code { get; set; }

		public ArcanaDataManager ()
		{

		}

		~ArcanaDataManager (){
			if( this.default_texture_ != null ) {
				this.default_texture_ = null;
			}
			
			this.arcana_list_.Clear();
			this.arcana_data_.Clear();
			this.rest_list_.Clear();
			this.week_up_list_.Clear();
		}

		///<summary>
		///<para>アルカナデータの初期化</para>
		///</summary>
		public void Initialize ()
		{
			// Fills only when empty, so a second call keeps existing slots; AllRefresh clears the
			// lists first so this refills them with 112 null slots.
			if( this.arcana_data_.Count <= 0 ) {
				for( int i = 0; i < 112; i++ ) {
					this.arcana_data_.Add(null);
					this.arcana_list_.Add(null);
				}
			}

			if (this.default_texture_ == null)
			{
				string path = "DefaultCardIcon/arcana_card_s_";
				// Resources.Load returns null when no asset exists at that path, leaving the field
				// null so the next Initialize tries again.
				this.default_texture_ = (Texture2D)Resources.Load(path);
			}

			this.error_code = 0;
		}

		/// <summary>
		/// ユーザーが持っているスート・ランクのデータをセットする
		/// </summary>
		public void SetUserArcanaData (int id,int exp,int evp,int is_new = -1,int is_evolve = -1,int disp_rank = -1,
		                               string all_disp_rank = "",int target_rank = -1)
		{
			// Suit and rank come from the master record of id; a target_rank other than -1
			// replaces the rank, so the stored data comes from the master entry of that suit and
			// rank rather than the one id names.
			int suit = this.GetSuit(id);
			int rank = this.GetRank (id);

			if(target_rank != -1){
				rank = target_rank;
			}

			// CreateArcanaData clones the master record and derives level and stats from exp; the
			// following lines then override evp and, when not -1, the flags that were passed in.
			BattleArcanaData arcana = this.CreateArcanaData(suit,rank,exp);
			arcana.evp = evp;
			if( is_new != -1 ) arcana.isNew = is_new;
			if( is_evolve != -1 ) arcana.isEvolve = is_evolve;
			if( disp_rank != -1 ) arcana.dispRank = disp_rank;
			// Parses the comma list into the arcana's own allDispRank list; an empty string leaves
			// that list as cloned.
			this.SetArcanaAllDispRank(arcana.allDispRank,all_disp_rank);
			arcana.all_disp_rank = all_disp_rank;

			// Both lists get the same object, so changes through either are seen by both.
			this.arcana_data_[suit] = arcana;
			this.arcana_list_[suit] = arcana;
		}
		/// <summary>
		/// ユーザーが持っているアルカナデータを返す
		/// </summary>
		/// <returns>持っている場合はアルカナデータ、範囲外の場合はnull</returns>
		public BattleArcanaData GetHasArcanaData(int id){
			int suit = this.GetSuit (id);
			// Returns null for a suit outside the slot range, while an id missing from the master
			// list already throws inside GetSuit, which indexes an empty match.
			if (suit < 0 || this.arcana_data.Count <= suit) return null;
			return this.arcana_data_[suit];
		}
		public void SetArcanaAllDispRank(List<int> disp_rank_list,string all_disp_rank)
		{
			// Empty input and a null list return before the clear, so the old ranks stay;
			// otherwise "1,3,x,5" yields [1,3,5] and logs one error that quotes the whole string.
			if( string.IsNullOrEmpty(all_disp_rank) ) return ;
			if( disp_rank_list == null ) return ;
			disp_rank_list.Clear();
			
			string[] rank_string_list = all_disp_rank.Split(',');
			foreach(var rank_string in rank_string_list){
				int id = 0;
				if( int.TryParse(rank_string, out id) ) {
					disp_rank_list.Add(id);
				} else {
					Debug.LogErrorFormat("Invalid value in all_disp_rank : {0}",all_disp_rank);
				}
			}
		}

		public void SetUserArcanaParameter(int id,int hp,int pow,int def,int beauty,int agi,int eval = 0)
		{
			// Writes the given parameters into the slot of the id's suit, which must already hold
			// an arcana; eval_point goes only through arcana_data_, which holds the same object as
			// arcana_list_ when filled by this class.
			int suit = this.GetSuit(id);

			this.arcana_data_[suit].hp = hp;
			this.arcana_data_[suit].pow = pow;
			this.arcana_data_[suit].def = def;
			this.arcana_data_[suit].beauty = beauty;
			this.arcana_data_[suit].agi = agi;
			this.arcana_data_[suit].eval_point = eval;

			this.arcana_list_[suit].hp = hp;
			this.arcana_list_[suit].pow = pow;
			this.arcana_list_[suit].def = def;
			this.arcana_list_[suit].beauty = beauty;
			this.arcana_list_[suit].agi = agi;
		}

		/// <summary>
		/// アルカナデータを全部返す
		/// </summary>
		public List<ArcanaData> GetArcanaDataList ()
		{
			// Live list including null slots for suits not held.
			return this.arcana_list;
		}

		/// <summary>
		/// ユーザーが持っているかチェック
		/// </summary>
		public bool IsPossession(int suit)
		{
			// True only for a suit whose slot has been filled; a suit outside 0..111 throws from
			// the list indexer.
			bool flg = this.arcana_data_[suit] != null;
			return flg;
		}

		public bool IsPossessProtectionArcana()
		{
			// True when any held arcana has suit 56 or above; the two badge counts use the same
			// split at 56.
			bool flag = this.arcana_data_.Where( ar => ar != null ).ToList().Exists( ar => ar.suit >= 56 );
			return flag;
		}

		/// <summary>
		/// 大アルカナデータを返す
		/// </summary>
		public ArcanaData GetMajorArcanaData (int id)
		{
			// Zero and negative ids return null before the search; the match returned is the
			// master record itself, not a clone, so writing to it changes the shared table.
			if (id <= 0)
				return null;

			List<BattleArcanaData> datalist = AppGameData.temporary.arcana_data.Where (ar => ar.id == id).ToList ();
			if (datalist.Count <= 0) {
				Debug.LogError ("none major arcana data");
				return null;
			}
			return datalist [0];
		}

		/// <summary>
		/// 大アルカナの出現演出動画を返す
		/// </summary>
		public string GetMajorArcanaMovie (int id)
		{
			if (id <= 0)
				return null;

			// Same lookup as GetMajorArcanaData, returning the wait_movie of the first master
			// match.
			List<BattleArcanaData> datalist = AppGameData.temporary.arcana_data.Where (ar => ar.id == id).ToList ();
			if (datalist.Count <= 0) {
				Debug.LogError ("none major arcana data");
				return null;
			}
			return datalist [0].wait_movie;
		}

		/// <summary>
		/// 大アルカナデータセット
		/// </summary>
		public void SetMajoArcanaData (API.BigArcanaData data)
		{
			// The arcana id resolves to its suit, then to the suit record's number, which is the
			// slot in major_arcana_list.
			int number = this.GetSuitData (this.GetSuit (data.arcanaId)).number;

			// A slot already holding an arcanaId other than -1 is kept, so the first data written
			// for a number wins and later calls for it do nothing.
			if (AppGameData.temporary.major_arcana_list.Count > number && AppGameData.temporary.major_arcana_list [number].arcanaId != -1) {
				return;
			}
			AppGameData.temporary.major_arcana_list [number] = data;
		}

		/// <summary>
		/// ユーザーが取得した小アルカナのバッジ数を取得
		/// </summary>
		/// <returns>バッジ数</returns>
		public int GetMinorArcanaBadgeNum()
		{
			// Counts held arcana with suit below 56 whose isNew or isEvolve is 1; an arcana with
			// both flags counts once.
			List<ArcanaData> data_list = this.arcana_list_.Where( d => d != null ).ToList().Where( d => d.suit < 56 ).ToList().Where( d => d.isNew == 1 || d.isEvolve == 1 ).ToList();
			return data_list.Count;
		}

		public int GetProtectionMinorArcanaBadgeNum()
		{
			// Same count for held arcana with suit 56 or above.
			List<ArcanaData> data_list = this.arcana_list_.Where(d => d != null).ToList().Where(d => d.suit >= 56).ToList().Where(d => d.isNew == 1 || d.isEvolve == 1).ToList();
			return data_list.Count;
		}

		/// <summary>
		/// ユーザーが取得した大アルカナのバッジ数を取得
		/// </summary>
		/// <returns>バッジ数</returns>
		public int GetMajorArcanaBadgeNum()
		{
			// Counts non-null major entries with isNew 1; isEvolve is not checked here.
			List<API.BigArcanaData> data_list = AppGameData.temporary.major_arcana_list.Where(d => d != null).ToList().Where(d => d.isNew == 1).ToList();
			return data_list.Count;
		}

		/// <summary>
		/// スートと数字とレアリティでアルカナのIDを返す
		/// </summary>
		/// <returns>The I.</returns>
		/// <param name="suit">Suit.</param>
		/// <param name="rank">Rank.</param>
		public int GetID (int suit, int rank ,string degree = null) {
			// A negative rank is clamped to 0 before matching.
			if (rank < 0) rank = 0;

			List<BattleArcanaData> arcanalist = AppGameData.temporary.arcana_data.Where (ar => ar.suit == suit).ToList ();
			arcanalist = arcanalist.Where (ar => ar.rank == rank).ToList ();
			// degree narrows the match only when given; with several matches the first in master
			// order is used, and no match throws from the indexer.
			if (string.IsNullOrEmpty (degree) == false) {
				arcanalist = arcanalist.Where (ar => ar.degree == degree).ToList ();
			}
			int id = arcanalist [0].id;
			return id;
		}

		public int GetID (int suit_id, int suit_num, int rank) {
			// Finds the suit record whose suit and number both match, then passes its id as the
			// suit to the other overload; no match throws.
			List<SuitData> suitlist = AppGameData.temporary.arcana_suit_data.Where (s => s.suit == suit_id).ToList ();
			suitlist = suitlist.Where (s => s.number == suit_num).ToList ();
			int suit = suitlist [0].id;
			int id = this.GetID(suit,rank);
			return id;
		}

		/// <summary>
		/// アルカナIDからスートを返す
		/// </summary>
		/// <returns>The suit.</returns>
		/// <param name="id">Identifier.</param>
		public int GetSuit (int id) {
			// First master record with this id; GetRank does the same lookup, so an id missing
			// from the master list throws ArgumentOutOfRangeException in both.
			List<BattleArcanaData> arcanalist = AppGameData.temporary.arcana_data.Where (ar => ar.id == id).ToList ();
			int suit = arcanalist [0].suit;
			return suit;
		}

		/// <summary>
		/// アルカナIDから数字を返す
		/// </summary>
		/// <returns>The number.</returns>
		/// <param name="id">Identifier.</param>
		public int GetRank (int id) {
			List<BattleArcanaData> arcanalist = AppGameData.temporary.arcana_data.Where (ar => ar.id == id).ToList ();
			int rank = arcanalist [0].rank;
			return rank;
		}
		/// <summary>
		/// 指定したアルカナIDののスートで最も弱いランクの数字取得
		/// </summary>
		/// <returns>数字</returns>
		/// <param name="id">アルカナID</param>
		public int GetMinRank (int id)
		{
			int suit = this.GetSuit (id);
			var tempRank = AppGameData.temporary.arcana_data.Where (ar => ar.suit == suit).ToList ();
			// Sorts ascending by rank so index 0 is the lowest rank of the suit; GetMaxRank sorts
			// descending to get the highest.
			tempRank.Sort((a,b) => a.rank - b.rank);
			int rank = tempRank [0].rank;
			return rank;
		}
		/// <summary>
		/// 指定したアルカナIDののスートで最も強いランクの数字取得
		/// </summary>
		/// <returns>数字</returns>
		/// <param name="id">アルカナID</param>
		public int GetMaxRank (int id) {
			int suit = this.GetSuit (id);
			var tempRank = AppGameData.temporary.arcana_data.Where (ar => ar.suit == suit).ToList ();
			tempRank.Sort((a,b) => b.rank - a.rank);
			int rank = tempRank [0].rank;
			return rank;
		}

		/// <summary>
		/// レストデータリストセット
		/// </summary>
		public void SetRestDataList(List<RestData> rest_list)
		{
			// Stores the caller's list itself, so RestTimeUpdate and RestRecover later remove
			// entries from that same list.
			this.rest_list_ = rest_list;
		}

		/// <summary>
		/// リストに乗っているレストデータをタイムを進める
		/// </summary>
		public void RestTimeUpdate()
		{
			System.DateTime now = System.DateTime.Now;
			// Walks backwards so RemoveAt does not shift unvisited entries; remaining time is
			// default_time minus the whole seconds since recover_time, e.g. 1800 minus 600 elapsed
			// gives 1200.
			for (int i = this.rest_list_.Count-1; i >= 0; i--) {
				System.TimeSpan ts = now - this.rest_list_[i].recover_time;
				this.rest_list_[i].time = this.rest_list_[i].default_time - (int)ts.TotalSeconds;
				// Entries at zero or below are dropped, which makes IsRest false for that id.
				if( this.rest_list_[i].time <= 0 ) {
					this.rest_list_.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// 対象のアルカナが休息中かどうか判定
		/// </summary>
		/// <returns><c>true</c>,休息中の場合、<c>false</c> 休息中でない場合。</returns>
		/// <param name="id">対象のアルカナのID</param>
		public bool IsRest (int id)
		{
			// Entries stay until RestTimeUpdate drops them or RestRecover removes them, so a timer
			// that has run out still counts as rest until the next update.
			bool is_rest = this.rest_list_.Exists (r => r.id == id);
			return is_rest;
		}

		/// <summary>
		/// レストを回復
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void RestRecover (int id)
		{
			// Removes only the first entry with this id; duplicates stay.
			List<RestData> datalist = this.rest_list_.Where(r => r.id == id).ToList ();
			if (datalist.Count > 0) {
				this.rest_list_.Remove (datalist.First ());
			}
		}

		/// <summary>
		/// 残り時間の割合を返す
		/// </summary>
		/// <returns><c>true</c>,残り時間の割合(0~1)<c>false</c> 0を返す</returns>
		/// <param name="id">Identifier.</param>
		public float GetRestTimePercentage (int id)
		{
			bool is_rest = IsRest (id);
			float time = 0;
			if (is_rest) {
				RestData data = this.rest_list_.Where (r => r.id == id).First ();
				// data.time is an int, and dividing by the float max_time keeps the fraction, e.g.
				// 1200 / 1800 gives about 0.667; a time above 1800 gives more than 1.
				time = data.time / max_time;
			}
			return time;
		}

		/// <summary>
		/// 残り時間を返す
		/// </summary>
		/// <returns><c>true</c>, 残り時間<c>false</c> 0を返す。</returns>
		/// <param name="id">Identifier.</param>
		public int GetRestTime (int id)
		{
			// Returns the time as of the last RestTimeUpdate, not recomputed now; 0 when not
			// resting.
			bool is_rest = IsRest (id);
			int time = 0;
			if (is_rest) {
				RestData data = this.rest_list_.Where (r => r.id == id).First ();
				time = data.time;
			}
			return time;
		}
		/// <summary>
		/// ウィークアップ状態のリストをセットする	
		/// </summary>
		public void SetWeekUpList (List<int> week_up_list)
		{
			this.week_up_list_ = week_up_list;
		}

		/// <summary>
		/// 対象のアルカナがウィークアップ状態か判定
		/// </summary>
		/// <returns><c>true</c>,ウィークアップ状態の場合、<c>false</c> ウィークアップ状態でない場合。</returns>
		/// <param name="id">対象のアルカナのID</param>
		public bool IsWeekUp(int id)
		{
			// Exact id membership; an empty list makes every id not week-up.
			bool is_week_up = this.week_up_list_.Exists (we => we == id);
			return is_week_up;
		}

		public SuitData GetSuitData(int suit_id)
		{
			// Indexes the suit list by position, so a suit id works only when it equals its
			// record's index in arcana_suit_data.
			return AppGameData.temporary.arcana_suit_data[suit_id];
		}

		public SuitData GetSuitData(int suitId, int number, int rank)
		{
			// Builds an arcana id with GetArcanaId, then reads the suit data of that id's master
			// record.
			int arcanaId = this.GetArcanaId(suitId, number, rank);
			return this.GetSuitData(this.GetSuit(arcanaId));
		}

		/// <summary>
		/// Example: suitId 2, number 3, rank 4 gives 1*126 + 9*2 + 4 = 148; within one number the
		/// ids of successive ranks are consecutive, matching the id + 1 step RankUp uses.
		/// </summary>
		public int GetArcanaId(int suitId, int number, int rank)
		{
			// アルカナＩＤ計算式 = (スート - 1) * 9 * 14 + 9 * (番号 - 1) + ランク
			return (suitId - 1) * 9*14 + 9 * (number - 1) + rank;
		}

		/// <summary>
		/// アルカナデータのランクと経験値からレベルを求める
		/// </summary>
		/// <returns>The level.</returns>
		/// <param name="rank">アルカナのランク</param>
		/// <param name="exp">アルカナの経験値</param>
		public int GetLevel (int rank, int exp)
		{
			// Level is the count of table rows whose total is at most exp, e.g. totals 0, 100, 250
			// and exp 120 give level 2; the result is capped at ArcanaLimitLevel for the rank.
			List<ExpData> datalist = AppGameData.temporary.arcana_exp_table.tables [rank].table.Where (e => e.total <= exp).ToList ();
			int level = datalist.Count;

			int limitLevel = ArcanaLimitLevel.GetLimitLevel(rank);
			if( level > limitLevel ) {
				level = limitLevel;
			}

			return level;
		}

		public bool IsMaxLevel(int rank, int level)
		{
			// Reaching or passing the rank's limit level counts as max.
			bool is_max = level >= ArcanaLimitLevel.GetLimitLevel (rank);
			return is_max;
		}

		/// <summary>
		/// 次のレベルに必要な経験値
		/// </summary>
		/// <returns>The needExp.</returns>
		/// <param name="rank">Rank.</param>
		/// <param name="exp">Exp.</param>
		/// <param name="level">Level.</param>
		public int GetNextExp (int rank, int exp, int level)
		{
			int ret = 0;
			// At max level the result stays 0; otherwise it is the need of the first row whose
			// total exceeds exp, and exp past the last row throws from the indexer.
			if(this.IsMaxLevel(rank, level) == false) {
				List<ExpData> datalist = AppGameData.temporary.arcana_exp_table.tables[rank].table.Where (e => e.total > exp).ToList ();
				ret = datalist [0].need;
			}
			return ret;
		}


		/// <summary>
		/// 現在のレベルの到達するのに必用な経験値
		/// </summary>
		/// <param name="rank">Rank.</param>
		/// <param name="leevl">Leevl.</param>
		/// <param name="exp">Exp.</param>
		public int GetCurrentExp (int rank, int leevl, int exp)
		{
			// Rows are read by level - 1, so level 2 reads row 1; with totals 0, 100, 250 and exp
			// 120 the result is 20, and level 0 throws.
			ExpData data = AppGameData.temporary.arcana_exp_table.tables [rank].table [leevl - 1];
			int result_exp = exp - data.total;
			return result_exp;
		}

		public int GetArcanaNeedEvp(int rank)
		{
			// Rank indexes the rank table directly, so a negative rank throws here and in
			// GetArcanaMixidEvp, unlike GetArcanaTotalEvp.
			int ret = AppGameData.temporary.arcana_rank_table[rank].need_evp;
			return ret;
		}

		public int GetArcanaTotalEvp(int rank)
		{
			int ret = 0;
			// A negative rank returns 0, so SetData's rank - 1 lookup gives rank 0 an evp of 0.
			if( rank >= 0 ) {
				ret = AppGameData.temporary.arcana_rank_table[rank].next_total_evp;
			}
			return ret;
		}

		public int GetArcanaMixidEvp(int rank)
		{
			int ret = AppGameData.temporary.arcana_rank_table[rank].get_evp;
			return ret;
		}

		/// <summary>
		/// 効果テキストを返す
		/// </summary>
		/// <returns>効果テキスト</returns>
		/// <param name="suit">Suit.</param>
		/// <param name="rank">ランク</param>
		public string GetDescription (int suit, int rank) {
			// Resolves the id for suit and rank, then reads the master record; GetDegree does the
			// same for degree.
			int id = this.GetID (suit, rank);
			List<BattleArcanaData> arcanalist = AppGameData.temporary.arcana_data.Where (ar => ar.id == id).ToList ();
			return arcanalist [0].description;
		}

		/// <summary>
		/// アルカナの説明を返す
		/// </summary>
		/// <returns>The degree.</returns>
		/// <param name="suit">Suit.</param>
		/// <param name="rank">Rank.</param>
		public string GetDegree (int suit, int rank) {
			int id = this.GetID (suit,rank);
			List<BattleArcanaData> arcanalist = AppGameData.temporary.arcana_data.Where (ar => ar.id == id).ToList ();
			return arcanalist [0].degree;
		}

		public string GetArcanaWeekSpriteName(int week_type)
		{
			// week_type 2 gives "week_02"; values of 10 or more still get the 0, as in "week_010",
			// and GetCardRankSpriteName works the same way.
			return string.Format("week_0{0}",week_type);
		}

		public string GetCardRankSpriteName(int rank)
		{
			return string.Format("card_rank_0{0}",rank);
		}

		/// <summary>
		/// アルカナデータを追加する
		/// </summary>
		public void AddArcanaData (int suit = -1, int rank = -1, int exp = 0,string all_disp_rank = "")
		{
			// Adds only when the suit's slot is empty, so an arcana already held keeps its data;
			// new ones are marked isNew = 1.
			if (this.arcana_data_[suit] == null) {
				int id = this.GetID (suit, rank);	
				BattleArcanaData data = this.SetData (id,exp);
				data.isNew = 1;
				if( string.IsNullOrEmpty(all_disp_rank) == false ) {
					this.SetArcanaAllDispRank(data.allDispRank,all_disp_rank);
				}
				this.arcana_data_ [suit] = data;
				this.arcana_list_ [suit] = data;
			}
		}

		public void AddArcanaData(BattleArcanaData arcana)
		{
			// Replaces whatever the suit's slot held with this object in both lists.
			this.arcana_data_ [arcana.suit] = arcana;
			this.arcana_list_ [arcana.suit] = arcana;
		}

		/// <summary>
		/// アルカナインスタンスを作成する
		/// </summary>
		public BattleArcanaData CreateArcanaData (int suit, int rank, int exp = 0)
		{
			// Resolves the id of the suit and rank, then clones and grows the master record
			// through SetData.
			int id = this.GetID (suit, rank);	
			BattleArcanaData data = this.SetData (id,exp);
			return data;
		}

		/// <summary>
		/// idから対象のアルカナデータを返す（戦闘専用)
		/// </summary>
		/// <returns>アルカナインスタンス</returns>
		/// <param name="id">アルカナデータのid</param>
		public BattleArcanaData CreateArcanaData(int id)
		{
			// Battle instance with level and stats derived from exp 0.
			BattleArcanaData data = this.SetData (id,0);
			return data;
		}

		/// <summary>
		/// 敵データを複製して返す
		/// </summary>
		/// <returns>敵データのインスタンス</returns>
		/// <param name="id">アルカナIＤ</param>
		public BattleArcanaData GetEnemyArcanaData (int id)
		{
			BattleArcanaData enemy_arcana;

			List<BattleArcanaData> data = AppGameData.temporary.arcana_data.Where (ar => ar.id == id).ToList ();
			if (data.Count > 0) {
				// An unknown id yields a fresh BattleArcanaData rather than null, so callers get
				// an object either way.
				enemy_arcana = (BattleArcanaData)data [0].Clone ();
			} else {
				enemy_arcana = new BattleArcanaData ();
			}

			return enemy_arcana;
		}

		/// <summary>
		/// 対象のアルカナIDのデータを返す
		/// </summary>
		/// <returns>アルカナインスタンス</returns>
		/// <param name="id">アルカナID.</param>
		public ArcanaData GetArcanaData(int id)
		{
			int suit = this.GetSuit (id);
			int rank = this.GetRank (id);
			// Both overloads return a freshly built instance for exp 0, not the owned arcana.
			ArcanaData data = this.CreateArcanaData (suit,rank);	
			return data;
		}

		/// <summary>
		/// スートから対象のアルカナデータを返す
		/// </summary>
		/// <returns>アルカナインスタンス</returns>
		/// <param name="suit">スートID</param>
		/// <param name="rank">ランク</param>
		public ArcanaData GetArcanaData (int suit, int rank)
		{
			ArcanaData data = this.CreateArcanaData (suit, rank);	
			return data;
		}
		/// <summary>
		/// IDからバトル用のアルカナデータを返す
		/// </summary>
		public BattleArcanaData GetBattleArcanaData (int id)
		{
			List<BattleArcanaData> data = AppGameData.temporary.arcana_data.Where (ar => ar.id == id).ToList ();
			// Clones the first master match; an unknown id throws.
			return (BattleArcanaData)data [0].Clone ();
		}

		/// <summary>
		/// 対象のアルカナのアップ画像のスプライト名を返す
		/// </summary>
		/// <returns>The arcana up sprite name.</returns>
		/// <param name="id">Identifier.</param>
		public string GetArcanaUpSpriteName (int id)
		{
			string path;
			// The master record's sprite_id chooses the name: below 504 it is passed as an arcana
			// id to the minor naming, otherwise e.g. sprite_id 510 gives "Arcana_00510.png".
			int sprite_id = GameSystem.arcana_manager.GetBattleArcanaData (id).sprite_id;
			if (sprite_id < 504) {
				//小アルカナの場合
				path = GetMinorArcanaUpSpriteName (sprite_id);
			} else {
				path = string.Format ("{0}{1:D5}.png", arcana_detail, sprite_id);
			}

			return path;
		}
		/// <summary>
		/// 対象のアルカナのカード画像のスプライト名を返す
		/// </summary>
		/// <returns>The arcana card sprite name.</returns>
		/// <param name="id">Identifier.</param>
		public string GetArcanaCardSpriteName (int id)
		{
			string path;
			// Below 504 the id is treated as minor, the same threshold as IsMinorArcana; e.g. id
			// 510 gives "CardArcana_00510.png".
			if (id < 504) {
				//小アルカナの場合
				path = GetMinorArcanaCardSpriteName (id);
			} else {
				path = string.Format ("{0}{1:D5}.png", arcana_card, id);
			}

			return path;
		}

		/// <summary>
		/// カードのデフォルト(指定したバトルカードがない場合に使う)テクスチャを返す
		/// </summary>
		/// <returns>テクスチャ</returns>
		public Texture2D GetCardDefaultTexture()
		{
			return default_texture_;
		}
		/// <summary>
		/// 対象の小アルカナのカード画像のスプライト名を返す
		/// </summary>
		/// <returns>The minor arcana card sprite name.</returns>
		/// <param name="id">Identifier.</param>
		private string GetMinorArcanaCardSpriteName (int id)
		{
			int suit = this.GetSuit (id);
			int rank = this.GetRank (id);
			SuitData suit_data = GetSuitData (suit);
			// Example: suit 1, rank 3, number 7 gives "CardMinorArcana_0010307.png"; values of 100
			// or more widen the name because D2 only pads.
			string path = string.Format ("{0}{1:D2}{2:D2}{3:D2}.png",minor_arcana_card, suit_data.suit, rank, suit_data.number);
			return path;
		}

		/// <summary>
		/// 対象の小アルカナのアップ画像のスプライト名を返す
		/// </summary>
		/// <returns>The sprite image name.</returns>
		/// <param name="id">Identifier.</param>
		private string GetMinorArcanaUpSpriteName (int id)
		{
			int suit = this.GetSuit (id);
			int rank = this.GetRank (id);
			SuitData suit_data = GetSuitData (suit);
			// Same layout as the card name, with the UpMinorArcana_0 prefix.
			string path = string.Format ("{0}{1:D2}{2:D2}{3:D2}.png",minor_arcana_detail, suit_data.suit, rank, suit_data.number);
			return path;
		}

		/// <summary>
		/// アルカナデータ上書きする
		/// </summary>
		/// <param name="arcana">バトル用のアルカナデータ</param>
		public void SetArcanaData (BattleArcanaData arcana)
		{
			// Recomputes level, stats, exp cap and evp on the given object in place from its own
			// id and exp.
			this.SetData (arcana.id,arcana.exp,arcana);
		}
		/// <summary>
		/// アルカナデータ上書きする(バトル外専用)
		/// </summary>
		/// <param name="arcana">アルカナデータ</param>
		public BattleArcanaData SetArcanaData (ArcanaData arcana)
		{
			int evp = arcana.evp;
			// Recalculates the held object at arcana.suit from arcana's id and exp, then puts back
			// arcana's evp, since SetData overwrites evp with the total of the previous rank.
			BattleArcanaData data = this.arcana_data_ [arcana.suit];
			this.SetData(arcana.id,arcana.exp,data);
			data.evp = evp;
			return data;
		}

		public void RankUp(int suit)
		{
			BattleArcanaData old_arcana = this.arcana_data_ [suit];
			int isNew = old_arcana.isNew;
			List<int> allDispRank = old_arcana.allDispRank;
			// Builds the next rank from id + 1, carrying exp so level and stats are recomputed
			// against the new rank's tables; disp ranks carry over, isNew is kept and isEvolve
			// becomes 1.
			BattleArcanaData new_arcana = this.SetData(old_arcana.id + 1,old_arcana.exp,null,allDispRank,old_arcana.all_disp_rank);
			new_arcana.isEvolve = 1;
			new_arcana.isNew = isNew;
			this.AddArcanaData(new_arcana);
		}

		/// <summary>
		/// Jsonから持っている全アルカナデータを取得する
		/// </summary>
		public void ImportArcanaData (string data)
		{
			// Replaces the shared master list that every lookup here searches; GetSuit, GetRank
			// and SetData need it loaded first.
			AppGameData.temporary.arcana_data = JsonControl.ToObject<List<BattleArcanaData>> (data);
		}

		/// <summary>
		/// 敵アルカナのデータを取得する。
		/// </summary>
		public System.Collections.IEnumerator LoadEnemyData (bool is_major = true, int battle_id = -1,int predict_id = -1,int saved_battle_id = -1,bool is_error = true,bool in_re_connect = true)
		{
			// Coroutine: run it through StartCoroutine and read error_code after it ends.
			this.is_enemy_data_loading_ = true;

			API.BattleStartAPI api = new API.BattleStartAPI (GameSystem.instance);
			API.BattleStartPost post_data = new API.BattleStartPost();
			post_data.predictId = predict_id;
			post_data.storyId = -1;
			post_data.escape = -1;
			post_data.battleId = battle_id;
			post_data.savedBattleId = saved_battle_id;
			api.SetPostParam(post_data);

			yield return GameSystem.instance.StartCoroutine (api.RequestToPost ());
			bool ReConnect = false;
			// Waits while the API flags a retry and records that one happened.
			while (api.ReTryFlg) {
				yield return new WaitForSeconds(api.RequestWaitTime);
				ReConnect = true;
			}
			// After such a retry, and only when in_re_connect is set, posts once more with a new
			// API object and the same parameters.
			if (in_re_connect) {
				if (ReConnect) {
					Debug.Log("リトライ...");
					api = new API.BattleStartAPI (GameSystem.instance);
					api.SetPostParam(post_data);
					yield return GameSystem.instance.StartCoroutine (api.RequestToPost ());
				}
			}

			//エラーコードを取得する
			this.error_code = 0;
			// The code comes from the success payload, then the error payload, else -1 when
			// neither arrived.
			if(api == null) {
				this.error_code = -1;
			} else if(api.data != null) {
				this.error_code = api.data.code;
			} else if(api.error_data != null) {
				this.error_code = api.error_data.code;
			} else {
				this.error_code = -1;
			}

			//エラーが起きない場合、またはエラーを表示させないパラメータが立っている場合
			if (this.error_code == 0 || is_error == false) {	
				
				// Resume state is saved only on code 0; with is_error false an error code is kept
				// and nothing else happens.
				if (this.error_code == 0) {
					// スレッドでバトルステータスを保存する
					ArcanaBattleResume.BattleSave(BattleResumeState.Start);
				}
				
			} else {
				//30014　上限を超過して、アブホラニール本格稼働のエラーなので、弾いておく
				if( this.error_code == 30014) {
					// Error code 30014 ends the coroutine at once, with no wait, resume call or
					// retry, and error_code stays 30014.
					yield break;
				}

				yield return new WaitForSeconds(api.RequestWaitTime);

				//エラーが起きた、かつBigArcanaBattleの場合は再接続処理に進入する
				if(is_major && this.APIretry(api,post_data,api.api_path)) {

					// Reached only when is_major is set and APIretry returned true: reposts up to
					// RetryCnt times, waiting before each, and stops once data arrives; with still
					// no data afterwards error_code becomes -1.
					for( int retry_cnt = api.RetryCnt; retry_cnt > 0 && api.data == null; retry_cnt-- ) {
						yield return new WaitForSeconds(api.RequestWaitTime);

						api.SetPostParam(post_data);
						yield return GameSystem.instance.StartCoroutine (api.RequestToPost ());
					}
					
					//これでもAPIから返答がないならエラーにする
					if(api.data == null) {
						this.error_code = -1;
					}
					
				} else {
					// is_major false, or APIretry returning false after copying a resume response,
					// ends with error_code -1.
					this.error_code = -1;
				}
			}
		}

		/// <summary>
		/// 解析用のAPIの再接続処理
		/// </summary>
		/// <returns>The API retry.</returns>
		/// <param name="_api">API.</param>
		/// <param name="post_data">API送信用パラメータ</param>
		/// <param name="EndPointAPI">URL/API/の後ろの文字列</param>
		private bool APIretry(API.BattleStartAPI _api, API.BattleStartPost post_data, string EndPointAPI)
		{
			// Returns true, asking the caller to retry, unless the resume API's data names the
			// same endpoint as the failed call; then its response fields are copied into the
			// failed API's re_BattleStartData and false is returned.
			bool ret = true;
			API.BattleStartResumeAPI api = new API.BattleStartResumeAPI (GameSystem.instance);
			// Copies the caller's predict, story, escape, battle and saved battle ids into a new
			// post object for the resume call.
			API.BattleStartPost ApiData = new API.BattleStartPost();
			ApiData.predictId = post_data.predictId;
			ApiData.storyId = post_data.storyId;
			ApiData.escape = post_data.escape;
			ApiData.battleId = post_data.battleId;
			ApiData.savedBattleId = post_data.savedBattleId;
			api.SetPostParam(ApiData);

			api.RequestToPost ();

			//指定したAPIから返答がある
			if (api != null && api.data != null && api.data.apiName != null && api.data.apiName.Equals (EndPointAPI)) {
				ret = false;
			_api.re_BattleStartData.arcana= api.data.response.arcana;
			_api.re_BattleStartData.barrier= api.data.response.barrier;
			_api.re_BattleStartData.discovery= api.data.response.discovery;
			_api.re_BattleStartData.majorTurn = api.data.response.majorTurn;
			_api.re_BattleStartData.message= api.data.response.message;
			_api.re_BattleStartData.playerSkills= api.data.response.playerSkills;
			_api.re_BattleStartData.response = api.data.response;
			_api.re_BattleStartData.token= api.data.response.token;
			_api.re_BattleStartData.user_info= api.data.response.user_info;
			}
			return ret;
		}

		public System.Collections.IEnumerator RestartLoadMinorEnemyData(int battle_id)
		{
			this.is_enemy_data_loading_ = true;

			API.BattleStartAPI api = new API.BattleStartAPI (GameSystem.instance);
			API.BattleStartPost post_data = new API.BattleStartPost();
			// NonErrorPop is the only difference from LoadMinorEnemyData: same post fields, same
			// error code logic and resume save on success.
			api.NonErrorPop = true;	// エラーポップをでないように
			post_data.predictId = -1;
			post_data.storyId = -1;
			post_data.escape = -1;
			post_data.battleId = -1;
			post_data.bigArcanaEscapeFlag = 1;
			post_data.bigArcanaBattleId = battle_id;
			api.SetPostParam(post_data);

			yield return GameSystem.instance.StartCoroutine (api.RequestToPost ());

			//エラーコードを取得する
			this.error_code = 0;
			if(api == null) {
				this.error_code = -1;
			} else if(api.data != null) {
				this.error_code = api.data.code;
			} else if(api.error_data != null) {
				this.error_code = api.error_data.code;
			} else {
				this.error_code = -1;
			}

			// リスタート処理
			if (this.error_code == 0) {
				// スレッドでバトルステータスを保存する
				ArcanaBattleResume.BattleSave(BattleResumeState.Start);
			}
		}
		/// <summary>
		/// Posts battleId -1 with the given big-arcana battle id and escape flag 1, without setting
		/// NonErrorPop.
		/// </summary>
		public System.Collections.IEnumerator LoadMinorEnemyData(int battle_id)
		{
			this.is_enemy_data_loading_ = true;

			API.BattleStartAPI api = new API.BattleStartAPI (GameSystem.instance);
			API.BattleStartPost post_data = new API.BattleStartPost();
			post_data.predictId = -1;
			post_data.storyId = -1;
			post_data.escape = -1;
			post_data.battleId = -1;
			post_data.bigArcanaEscapeFlag = 1;
			post_data.bigArcanaBattleId = battle_id;
			api.SetPostParam(post_data);

			yield return GameSystem.instance.StartCoroutine (api.RequestToPost ());

			//エラーコードを取得する
			this.error_code = 0;
			if(api == null) {
				this.error_code = -1;
			} else if(api.data != null) {
				this.error_code = api.data.code;
			} else if(api.error_data != null) {
				this.error_code = api.error_data.code;
			} else {
				this.error_code = -1;
			}

			// リスタート処理
			if (this.error_code == 0) {
				// スレッドでバトルステータスを保存する
				ArcanaBattleResume.BattleSave(BattleResumeState.Start);
			}
		}

		public System.Collections.IEnumerator LoadStoryEnemyData(int story_id)
		{
			this.is_enemy_data_loading_ = true;

			API.BattleStartAPI api = new API.BattleStartAPI (GameSystem.instance);
			API.BattleStartPost post_data = new API.BattleStartPost();
			post_data.predictId = -1;
			// Sets only predictId, the escape flag and storyId; the error code is derived as in
			// the other loaders, but no resume state is saved.
			post_data.bigArcanaEscapeFlag = 1;
			post_data.storyId = story_id;
			api.SetPostParam(post_data);

			yield return GameSystem.instance.StartCoroutine (api.RequestToPost ());

			//エラーコードを取得する
			this.error_code = 0;
			if(api == null) {
				this.error_code = -1;
			} else if(api.data != null) {
				this.error_code = api.data.code;
			} else if(api.error_data != null) {
				this.error_code = api.error_data.code;
			} else {
				this.error_code = -1;
			}
		}

		public void AllRefresh()
		{
			// Lists are cleared before Initialize because Initialize refills only when
			// arcana_data_ is empty; it then adds 112 null slots and resets error_code.
			this.arcana_list_.Clear();
			this.arcana_data_.Clear();
			this.rest_list_.Clear();
			this.week_up_list_.Clear();
			this.Initialize();
			AppGameData.temporary.major_arcana_list.Clear ();
		}

		/// <summary>
		/// SPアルカナかどうかを判定
		/// </summary>
		/// <returns>The SP arcana.</returns>
		/// <param name="rank">Rank.</param>
		public bool IsSPArcana (int rank) {
			// Ranks 6 to 8 inclusive count as SP; every other rank, negatives included, does not.
			if (rank < 6 || rank > 8) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// バトル演出前、玄室漂う情報の表示用スプライトのスプライト名を返す
		/// </summary>
		/// <returns>名前</returns>
		/// <param name="rank">ランク。</param>
		public string GetSpriteNameBattleBeforeRank(int rank)
		{
			if (GameSystem.arcana_manager.IsSPArcana (rank)) {
				// SP ranks share index 9, e.g. rank 7 gives "battlebefore_rank_09" while rank 3
				// gives "battlebefore_rank_03".
				return string.Format ("battlebefore_rank_0{0}", 9);
			}
			return string.Format ("battlebefore_rank_0{0}", rank);
		}

		/// <summary>
		/// アルカナバック背景用スプライトスプライト名を返す
		/// </summary>
		/// <returns>名前</returns>
		/// <param name="rank">ランク。</param>
		public string GetSpriteNameArcanaBkHd(int rank)
		{
			if (GameSystem.arcana_manager.IsSPArcana (rank)) {
				return string.Format ("arcana_bk_hd_{0}", 11);
			}
			// Non-SP names use rank + 1, e.g. rank 2 gives "arcana_bk_hd_03"; SP ranks all use
			// "arcana_bk_hd_11".
			return string.Format ("arcana_bk_hd_0{0}", rank + 1);
		}

		/// <summary>
		/// 指定したアルカナIDが小アルカナかどうか
		/// </summary>
		/// <returns><c>true</c>, 小アルカナ、<c>false</c> 大アルカナ.</returns>
		/// <param name="arcana_id">Arcana identifier.</param>
		public bool IsMinorArcana (int arcana_id)
		{
			// Same 504 threshold that the sprite name methods use.
			return arcana_id < 504;
		}

		void PushErrorEnd (int flag) {
			//ポップアップを消す
			GameSystem.button_controller.BackLayer();
			// Runs after BackLayer has closed the popup layer.
			this.is_active_error_popup_ = false;
		}

		/// <summary>
		/// アルカナデータをセットする
		/// </summary>
		/// <returns>設定した後のアルカナデータ</returns>
		/// <param name="id">Identifier.</param>
		/// <param name="exp">EXP.</param>
		/// <param name="arcana">Arcana.</param>
		/// <param name="allDispRank">All disp rank.</param>
		/// <param name="all_disp_rank">All disp rank.</param>
		private BattleArcanaData SetData (int id, int exp, BattleArcanaData arcana = null, List<int> allDispRank = null,string all_disp_rank = "")
		{
			List<BattleArcanaData> arcanalist = AppGameData.temporary.arcana_data.Where (ar => ar.id == id).ToList ();

			if (arcana == null) {
				// Without a target object, a clone of the first master match is grown; with one,
				// that object is overwritten in place.
				arcana = (BattleArcanaData)arcanalist [0].Clone ();
			}

			BattleArcanaData master_data = arcanalist [0];
			arcana.exp = exp;
			// Level uses arcana.rank, which is the target's own rank when one is passed, while
			// stats come from the master record of id.
			arcana.level = this.GetLevel (arcana.rank, exp);
			// Growth row for the computed level; the first match is used.
			List<ArcanaGrowthData> growthData = AppGameData.temporary.arcana_growth_table.Where (g => g.lebel == arcana.level).ToList ();
			// Each stat is the master base times the growth factor picked by that stat's growth
			// index, in thousandths and truncated: base 200 with factor 1500 gives 300.
			arcana.hp = (int)(master_data.hp * growthData [0].growth [master_data.hp_growth] / 1000f);
			arcana.pow = (int)(master_data.pow * growthData [0].growth [master_data.pow_growth] / 1000f);
			arcana.def = (int)(master_data.def * growthData [0].growth [master_data.def_growth] / 1000f);
			arcana.agi = (int)(master_data.agi * growthData [0].growth [master_data.agi_growth] / 1000f);
			arcana.beauty = (int)(master_data.beauty * growthData [0].growth [master_data.beauty_growth] / 1000f);
			arcana.exp = exp;
			// Exp cap is the need of the next level, or 0 at max level; evp starts at the previous
			// rank's total and max_evp is this rank's total.
			arcana.max_exp = this.GetNextExp (arcana.rank, exp, arcana.level);
			arcana.evp = this.GetArcanaTotalEvp (arcana.rank - 1);
			arcana.max_evp = this.GetArcanaTotalEvp (arcana.rank);

			// The disp rank list and string are replaced only when given; otherwise the cloned or
			// existing values stay.
			if (allDispRank != null) {
				arcana.allDispRank = allDispRank;
			}
			if (string.IsNullOrEmpty (all_disp_rank) == false) {
				arcana.all_disp_rank = all_disp_rank;
			}

			return arcana;
		}
	}
}
