/*
 * Fills one friend row of the prophecy friend list for the chosen answer: the friend's name,
 * level, hit rates, and the bet, confidence flag and free-ride count from that friend's answer
 * entry for the choice. The base sprite and the marker icon then show whether the friend free
 * rides on the player's answer or the player free rides on the friend's. Last, it binds the row to
 * a scroll view and starts a coroutine that loads the friend's icon and sizes it once the texture
 * arrives. The same component also renders the chosen friend in the confirm popup, where it is
 * called without a scroll view.
 */
namespace Academy.Prophecy
{
    using System;
    using System.Collections;
    using UnityEngine;
    using Academy.GameData;
    using Academy.UI;
    using Academy.Launcher;
    using Academy.Common;

    public class ProphecyFriend : MonoBehaviour
    {
        private const string SpriteNameFriendBase = "prophecytest_friendlist";
        private const string SpriteNameFormatFriendBase = "prophecytest_friendlist_0{0}";

        [SerializeField] private UIDragScrollView drag_scroll_view_;

        private IEnumerator enumerator_;

        [SerializeField] private ParameterOpj param_obj_ = new ParameterOpj();

        /// <summary>
        /// Marked Serializable so that its widget references are assigned in the Inspector as one
        /// group on this component.
        /// </summary>
        [Serializable]
        private class ParameterOpj
        {
            public UILabel name_label_;
            public SpriteNumber level_number_;
            public UILabel bet_label_;
            public GameObject confident_object_;
            public UISprite confident_sprite_;
            public GameObject batch_object_;
            public UILabel batch_num_;
            public SpriteNumber genre_hit_sprite_;
            public SpriteNumber all_hit_sprite_;
            public SetBinderTexture icon_binder_;
            public UISprite base_sprite_;
        }

        public void Initialize(FriendProphecyData friend_data, int select_num, UIScrollView scroll = null, bool is_already_answer = false)
        {
            var friend_dataList = new System.Collections.Generic.List<FriendAnswerData>();
            // select_num is zero-based while friend_anser_id is one-based, so choice index 2
            // matches entries with id 3. Only the first match is read below, so the friend needs
            // at least one entry for this choice; an empty result makes friend_dataList[0] throw
            // ArgumentOutOfRangeException.
            friend_dataList = friend_data.friend_answer_data.FindAll(data => data.friend_anser_id == select_num + 1);

            // フレンド名
            param_obj_.name_label_.text = friend_data.name;

            // フレンドベット数
            param_obj_.bet_label_.text = friend_dataList[0].friend_amount.ToString("#,0") + "G";

            // フレンドレベル
            param_obj_.level_number_.SetNum(friend_data.level);

            // 即死フラグ
            if (friend_dataList[0].friend_confident_flg == 0)
            {
                // A flag of 0 hides the marker and 1 shows the flag icon; any other value leaves
                // the marker as it was.
                param_obj_.confident_object_.SetActive(false);
            }
            else if (friend_dataList[0].friend_confident_flg == 1)
            {
                param_obj_.confident_sprite_.spriteName = "prophecytest_flag_icon";
                param_obj_.confident_sprite_.MakePixelPerfect();
                param_obj_.confident_object_.SetActive(true);
            }

            // ジャンル的中率
            param_obj_.genre_hit_sprite_.SetNum((int)friend_data.genre_percent);

            // 総合的中率
            param_obj_.all_hit_sprite_.SetNum((int)friend_data.all_percent);

            // 便乗数
            if (friend_dataList[0].friend_free_ridden <= 0)
            {
                param_obj_.batch_object_.SetActive(false);
            }
            else
            {
                param_obj_.batch_object_.SetActive(true);
                param_obj_.batch_num_.text = friend_dataList[0].friend_free_ridden.ToString();
            }

            // 便乗アイコン
            if (ProphecyUtil.IsFriendFreeRideToMe(friend_data, select_num))
            {
                // Receiving a free ride is checked before giving one. Here the format yields
                // prophecytest_friendlist_01, and the marker switches to the ticket sprite,
                // replacing any flag icon set above.
                param_obj_.base_sprite_.spriteName = string.Format(SpriteNameFormatFriendBase, "1");
                param_obj_.confident_sprite_.spriteName = "prophecytest_ticket_02";
                param_obj_.confident_sprite_.MakePixelPerfect();
                param_obj_.confident_object_.SetActive(true);
            }
            else if (ProphecyUtil.IsMyFreeRideToFriend(AppGameData.temporary.select_prophecy_data, friend_data, select_num))
            {
                // The player free rides on this friend, giving prophecytest_friendlist_02 with the
                // marker left as set above.
                param_obj_.base_sprite_.spriteName = string.Format(SpriteNameFormatFriendBase, "2");
            }
            else
            {
                param_obj_.base_sprite_.spriteName = SpriteNameFriendBase;
            }

            // The confirm popup calls Initialize without a scroll view, so null is assigned in
            // that case.
            drag_scroll_view_.scrollView = scroll;

            // The callback runs after the texture loads. TextureApply applies and sizes the
            // UITexture first, then p.Apply() runs on the object handed to the callback. The
            // coroutine runs on this component, so it stops if this GameObject is deactivated.
            enumerator_ = param_obj_.icon_binder_.LoadTexture(friend_data.iconSrc + ".png", p =>
            {
                TextureApply();
                p.Apply();
            }, null);

            StartCoroutine(enumerator_);
        }

        private void TextureApply()
        {
            param_obj_.icon_binder_.Apply();
            param_obj_.icon_binder_.ui_tex.alpha = 1;
            // MakePixelPerfect sizes the texture to its native pixels. The fixed 110 by 157
            // dimensions set next then decide the final size.
            param_obj_.icon_binder_.ui_tex.MakePixelPerfect();
            param_obj_.icon_binder_.ui_tex.SetDimensions(110, 157);
            param_obj_.icon_binder_.ui_tex.aspectRatio = 0.70093f;
        }
    }
}
