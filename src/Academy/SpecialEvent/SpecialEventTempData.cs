/*
 * Holds event progress on disk as one fixed-layout record: the date and time, progress flags and
 * the last played event version. StructConverter turns the struct into bytes using each field's
 * FixedSize width. The record is reached through a singleton created on first access, which loads
 * its data from the "event_data" storage name. The flag helpers SetHaveSpecialPrint and ResetFlag
 * write to disk at once, while Initialize only zeroes fields in memory.
 */
using System;

namespace Academy.SpecialEvent
{
    /// <summary>
    /// SpecialEvent用テンポラリセーブデータ
    /// </summary>
    public class SpecialEventTempData : TempSaveBinaryFileBase
    {
        /// <summary>
        /// データ
        /// </summary>
        public Data data_;

        /// <summary>
        /// データ構造体
        /// </summary>
        public struct Data
		{
            /// <summary>
            /// 日付
            /// </summary>
            [StructConverter.FixedSize(4)]
            public int date_y_;
            /// <summary>
            /// The declared widths add up to 32 bytes, including both dummy fields.
            /// </summary>
            [StructConverter.FixedSize(2)]
            public short date_m_;
            [StructConverter.FixedSize(2)]
            public short date_d_;

            /// <summary>
            /// 時間
            /// </summary>
            [StructConverter.FixedSize(2)]
            public short time_h_;
            [StructConverter.FixedSize(2)]
            public short time_m_;
            [StructConverter.FixedSize(2)]
            public short time_s_;

            /// <summary>
            /// ダミー
            /// </summary>
            [StructConverter.FixedSize(2)]
            public short dummy_01_;

            /// <summary>
            /// フラグ
            /// </summary>
            [StructConverter.FixedSize(2)]
            public short flag_read_event_story_;                // イベントストーリーを既読しているかどうか？
            /// <summary>
            /// Flags are stored as short values. The setters in this class write only 0 or 1.
            /// </summary>
            [StructConverter.FixedSize(2)]
            public short flag_recobary_sp_print_;               // 最終プリント復活したか
            [StructConverter.FixedSize(2)]
            public short flag_got_event_reward_;                // イベント報酬をもらったか
            [StructConverter.FixedSize(2)]
            public short flag_have_event_special_print_;        // イベント報酬のスペシャルプリントをもらった？
            [StructConverter.FixedSize(2)]
            public short flag_already_clear_sp_print_;          // スペシャルプリント(しかもお助けキャラ)のクリア済みか
            [StructConverter.FixedSize(2)]
            public short event_version_;                        // 前回にプレイしたイベントのバージョン（毎回イベントが変わるときのため）

            /// <summary>
            /// ダミー
            /// </summary>
            [StructConverter.FixedSize(4)]
            public int dummy_02_;
		}

        /// <summary>
        /// サイズ
        /// TempSaveManagerが使用する
        /// </summary>
        public override int dataSize
        {
            // TempSaveManager reads this size, which is worked out from the struct layout by
            // StructConverter.
            get{ return(StructConverter.GetDataSize<Data>(data_)); }
        }


		// スペシャルプリント取得フラグの設定
		public void SetHaveSpecialPrint(bool have)
		{
			// true is stored as 1 and false as 0, and the change is saved immediately.
			data_.flag_have_event_special_print_ = (short)((have == false)? 0: 1);
			Save();
		}
		
		//イベント問題ループ条件
		public bool IsOneMoreSpecialEventPrint()
		{
			// Returns true only when the recovery flag is exactly 1 and the reward flag is exactly
			// 0. Any other values return false.
			if(	(data_.flag_recobary_sp_print_ == 1) && 	// 全部クリアした
				(data_.flag_got_event_reward_ == 0))		// イベント報酬は未受取
			{
				return(true);
			}
			
			return(false);
		}
		
		// フラグ初期化
		public void ResetFlag()
		{
			// Clears only these three flags. The story-read flag, the cleared-print flag, the
			// version and the date are left as they are.
			data_.flag_recobary_sp_print_ = 0;		    // 最終復活フラグのクリア
			data_.flag_got_event_reward_ = 0;			// イベント報酬フラグのクリア
			data_.flag_have_event_special_print_ = 0;	// スペシャルプリント取得フラグのクリア

            Save();
		}


        /// <summary>
        /// 日付が変わった？
        /// </summary>
        /// <returns></returns>
		public bool IsChangeDate()
		{
			DateTime now_d = DateTime.Today;
			// Compares each part separately and returns true if any part of today's date is
			// greater than the stored part. After Initialize every stored part is 0, so any real
			// date returns true.
			return( (now_d.Year  > data_.date_y_) ||
                    (now_d.Month > data_.date_m_) ||
                    (now_d.Day   > data_.date_d_) );
		}

        /// <summary>
        /// 日付が同じ？
        /// </summary>
        /// <returns></returns>
		public bool IsEqualDate()
		{
			// Requires year, month and day to all match exactly. The stored time is not compared.
			DateTime now_d = DateTime.Today;
			return
			(
				(now_d.Year  == data_.date_y_) &&
                (now_d.Month == data_.date_m_) &&
                (now_d.Day   == data_.date_d_)
			);
		}
		

        // 初期化
        public override void Initialize()
        {
            // Resets the record in memory without calling Save.
            data_.event_version_ = 0;

            data_.date_y_ = 0;
            data_.date_m_ = 0;
            data_.date_d_ = 0;
            data_.time_h_ = 0;
            data_.time_m_ = 0;
            data_.time_s_ = 0;

            data_.flag_read_event_story_         = 0;
            data_.flag_recobary_sp_print_        = 0;
            data_.flag_got_event_reward_         = 0;
            data_.flag_have_event_special_print_ = 0;
        }

        
        // 取得
        protected override byte[] GetDataBytes() { return(StructConverter.GetBytes<Data>(data_)); }

        // 書き戻し
        protected override void SetDataBytes(byte[] bin) { StructConverter.SetBytes<Data>(out data_, bin); }

        /// <summary>
        /// シングルトン
        /// </summary>
        private static SpecialEventTempData instace_ = null;

        public static SpecialEventTempData Instace
        {
            get
            {
                // Created lazily, and the first access loads the stored data before returning.
                if(instace_ == null) { instace_ = new SpecialEventTempData(); instace_.Load(); }
                return(instace_);
            }
        }

        /// <summary>
        /// The constructor is private, so Instace is the only way to get an object. "event_data" is
        /// the storage name passed to the base class.
        /// </summary>
        private SpecialEventTempData() : base("event_data")
        {
        }

    }
}
