/*
 * Keeps per-event progress for special events in a singleton that ResumeBase stores under the name
 * event_data. Instance builds it and loads the stored data on first access; SetupCurrentEventData
 * then finds or creates the record for the event being shown. Each record holds the date of the
 * last special print as yyyy-MM-dd, a flag for today's reward and a flag for whether the story was
 * read. The Set methods change memory only, so Save must follow for their changes to be stored.
 * CheckSpecialPrintParam clears the reward flag once the date has moved past the stored print
 * date.
 */
using System;
using System.IO;
using System.Globalization;
using static Academy.Common.ExternalData;

namespace Academy.SpecialEvent
{
    [Serializable]
    public class SpecialEventExternalData : ResumeBase<Data>
    {
        /// <summary>
        /// Shared by SetFlagSpecialPrint for writing and by both date checks for parsing, so stored
        /// dates round-trip.
        /// </summary>
        const string date_format_ = "yyyy-MM-dd";

        /// <summary>
        /// Private, so instances come only from Instance.
        /// </summary>
        private SpecialEventExternalData() : base("event_data") {
            data_ = new Data();
            current_event_data_ = null;
        }

        [UnityEngine.SerializeField]
        private Data data_;

        [UnityEngine.SerializeField]
        private SpecialEventPrintData current_event_data_;

        public SpecialEventPrintData current_event_data { get { return current_event_data_; } }

        /// <summary>
        /// 現在のイベント情報を登録します
        /// </summary>
        /// <param name="event_number">イベント番号</param>
        public void SetupCurrentEventData(int event_number)
        {
            // A new record is saved at once, while an existing one is reused, so repeated calls
            // for the same number never create a second record.
            var event_data = data_.eventData.Find(p => p.eventNumber == event_number);
            if (event_data == null)
            {
                event_data = new SpecialEventPrintData();
                event_data.eventNumber = event_number;
                data_.eventData.Add(event_data);
                Save();
            }

            current_event_data_ = event_data;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            return Save(data_);
        }

        /// <summary>
        /// 読込
        /// </summary>
        /// <returns></returns>
        public bool Load()
        {
            // CRIWARE読込ディレクトリ（非セキュア領域）
            string install_full_path = Path.Combine(CRI.BindModule.installTargetPath, this.filename);

            // データ保存先（セキュア領域）
            string save_full_path = Path.Combine(CRI.BindModule.saveDataTargetPath, this.filename);

            // When the secure save folder differs from the install folder, any copy of the file in
            // the install folder is deleted before loading.
            if (save_full_path != install_full_path)
            {
                // CRIWARE読込ディレクトリにファイルがある場合は削除
                if (File.Exists(install_full_path))
                {
                    File.Delete(install_full_path);
                }
            }

            // If data_ ends up null after loading, a fresh Data is created and saved; the returned
            // value is still the result of the base load.
            var rc = Load(ref data_);
            if (data_ == null)
            {
                data_ = new Data();
                Save();
            }
            return rc;
        }

        /// <summary>
        /// 読込を許可するか
        /// </summary>
        /// <param name="out_data"></param>
        /// <returns></returns>
        protected override bool IsLoadable(Data out_data)
        {
            // Whether loading is allowed is decided by the base class's user ID check.
            return IsLoadableUserID(out_data);
        }

        /// <summary>
        /// スペシャルプリントパラメーターの更新チェック
        /// </summary>
        public void CheckSpecialPrintParam(int event_number)
        {
            var event_data = data_.eventData.Find(p => p.eventNumber == event_number);
            if (event_data != null)
            {
                // Once today is later than the stored print date, gotTodayEventReward is cleared
                // and saved, so the reward flag lasts only for the day of the print.
                if(IsChangeDate(event_data.againSpecialPrintDate))
                {
                    event_data.gotTodayEventReward = false;
                    Save();
                }
            }
        }
        
        /// <summary>
        /// スペシャルプリントを引いた日付を記録する
        /// </summary>
        public void SetFlagSpecialPrint(int event_number)
        {
            // Uses the local date; it is not written to storage until Save is called.
            var today = DateTime.Today.ToString(date_format_);
            var event_data = data_.eventData.Find(p => p.eventNumber == event_number);
            if (event_data != null)
            {
                event_data.againSpecialPrintDate = today;
            }
        }
        
        /// <summary>
        /// 本日のイベント報酬を入手したか記録する
        /// </summary>
        public void SetFlagTodayEventReward(int event_number)
        {
            var event_data = data_.eventData.Find(p => p.eventNumber == event_number);
            if (event_data != null)
            {
                event_data.gotTodayEventReward = true;
            }
        }
        
        /// <summary>
        /// イベント内容を読んだか記録する
        /// </summary>
        public void SetReadEventStory(int event_number)
        {
            var event_data = data_.eventData.Find(p => p.eventNumber == event_number);
            if (event_data != null)
            {
                event_data.readEventStory = true;
            }
        }
        
        /// <summary>
        /// 本日スペシャルプリントを引いたか
        /// </summary>
        /// <returns></returns>
        public bool IsGotTodaySpecialPrint(int event_number)
        {
            var event_data = data_.eventData.Find(p => p.eventNumber == event_number);
            return event_data != null && IsEqualDate(event_data.againSpecialPrintDate);
        }
        
        /// <summary>
        /// 本日イベント報酬を入手したか
        /// </summary>
        /// <returns></returns>
        public bool IsGotTodayEventReward(int event_number)
        {
            var event_data = data_.eventData.Find(p => p.eventNumber == event_number);
            return event_data != null && event_data.gotTodayEventReward;
        }

        /// <summary>
        /// 本日スペシャルプリント引いていて報酬未所得
        /// </summary>
        public bool HasTodaySpecialPrint(int event_number)
        {
            // True only when a print was drawn today and today's reward has not yet been
            // collected.
            if (!IsGotTodaySpecialPrint(event_number))
            {
                return false;
            }
            if (IsGotTodayEventReward(event_number))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// イベント内容を読んだか
        /// </summary>
        /// <returns></returns>
        public bool IsReadEventStory(int event_number)
        {
            var event_data = data_.eventData.Find(p => p.eventNumber == event_number);
            return event_data != null && event_data.readEventStory;
        }
        
        /// <summary>
        /// 本日か
        /// </summary>
        public bool IsEqualDate(int event_number)
        {
            var event_data = data_.eventData.Find(p => p.eventNumber == event_number);
            return event_data != null && IsEqualDate(event_data.againSpecialPrintDate);
        }

        /// <summary>
        /// 本日か
        /// </summary>
        private bool IsEqualDate(string date_string)
        {
            // Compares calendar dates against the local date; the stored string must match
            // yyyy-MM-dd exactly or ParseExact throws.
            var todey     = DateTime.Today;
            var date_data = DateTime.ParseExact(date_string,
                                                date_format_,
                                                CultureInfo.InvariantCulture,
                                                DateTimeStyles.None);
            return todey.Date == date_data.Date;
        }

        /// <summary>
        /// 日付が変更されているか確認する
        /// </summary>
        /// <param name="event_number">イベント番号</param>
        /// <returns>日付が変更されているか</returns>
        public bool IsChangeDate(int event_number)
        {
            var event_data = data_.eventData.Find(p => p.eventNumber == event_number);
            return event_data != null && IsChangeDate(event_data.againSpecialPrintDate);
        }

        /// <summary>
        /// 日付が変更されているか確認する
        /// </summary>
        /// <param name="date_string">判定する日付</param>
        /// <returns>日付が変更されているか</returns>
        private bool IsChangeDate(string date_string)
        {
            var todey     = DateTime.Today;
            var date_data = DateTime.ParseExact(date_string,
                                                date_format_,
                                                CultureInfo.InvariantCulture,
                                                DateTimeStyles.None);
            // The comparison is strictly later, so the same day gives false, and a stored date
            // ahead of today also gives false.
            return todey.Date > date_data.Date;
        }

        //
        // シングルトン
        //
        /// <summary>
        /// シングルトン用
        /// </summary>
        private static SpecialEventExternalData instance_;

        /// <summary>
        /// シングルトンのインスタンスを取得
        /// </summary>
        public static SpecialEventExternalData Instance
        {
            get
            {
                // The first access constructs the object and calls Load, so the stored data is
                // read only once unless instance_ is reset.
                if (instance_ == null)
                {
                    instance_ = new SpecialEventExternalData();
                    instance_.Load();
                }
                return instance_;
            }
        }
    }
}
