/*
 * Extends the API friend list entry with the list type it was fetched for, plus display values.
 * SetFriendData copies the base fields from an API entry, and FriendItem later fills hit_rate_.
 */
using API;
using LitJson;

namespace Academy.Friend
{
    /// <summary>
    /// リストのデータクラス
    /// </summary>
    public class FriendData : FriendInformationData.FriendListData
    {
        /// <summary>
        /// フレンドのリスト種別
        /// </summary>
        public int list_type;

        /// <summary>
        /// クラスのテーマカラー
        /// </summary>
        public int class_color_id;

        /// <summary>
        /// 運気率
        /// </summary>
        public float hit_rate_;

        /// <summary>
        /// IDデータのセット
        /// </summary>
        /// <param name="in_list_type"></param>
        /// <param name="in_data"></param>
        public void SetFriendData(int in_list_type, FriendInformationData.FriendListData in_data)
        {
            // List_type values used elsewhere are 2 friend, 3 awaiting approval and 4 applying;
            // class_color_id and hit_rate_ are not set here.
            this.list_type = in_list_type;
            this.friendInfo = in_data.friendInfo;
            this.charaMakeData = in_data.charaMakeData;
            this.level = in_data.level;
            this.name = in_data.name;
            this.lastLoginDate = in_data.lastLoginDate;
            this.friendRegistDate = in_data.friendRegistDate;
            this.friendId = in_data.friendId;
            this.equipment = in_data.equipment;
        }
    }
}
