/*
 * Shows a classmate's profile card: degrees, equipment names, private ranking rank and points, a
 * ranking button and a friend marker. StartFriendProfile activates the object, stores the data,
 * fills each label, chooses the friend icon and sprite, and ends by starting the move animation
 * with in_end. The choice depends on whether the target is another user, on in_is_already and on
 * isFriend. CloseFriendProfiel plays the animation with argument 0 and deactivates the object in
 * its callback. SetFriendGoal only toggles the goal section.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Academy.CharacterDetail
{
    public class FriendProfile : CharacterDetailBase
    {
        [SerializeField]
        private Academy.Common.MoveCurveAnimation move_animation_ = null;
        /// <summary>
        /// お友達か登録されているか
        /// </summary>
        [SerializeField]
        private UISprite already_friend_sprite_ = null;
        /// <summary>
        /// フレンド名ラベル
        /// </summary>
        [SerializeField]
        private UILabel friend_name_label_ = null;
        /// <summary>
        /// プライベートランキング順位テキスト
        /// </summary>
        [SerializeField]
        private UILabel private_ranking_rank_label_ = null;
        /// <summary>
        /// プライベートランキングポイントテキスト
        /// </summary>
        [SerializeField]
        private UILabel private_ranking_point_label_ = null;
        /// <summary>
        /// プライベートランキングボタン
        /// </summary>
        [SerializeField]
        private UI.DecisionButton ranking_button_ = null;
        /// <summary>
        /// フレンドアイコンオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject friend_icon_object_ = null;
        /// <summary>
        /// ゴールオフセット
        /// </summary>
        [SerializeField]
        private Transform goal_offset_ = null;
        /// <summary>
        /// ゴールルート
        /// </summary>
        [SerializeField]
        private GameObject goal_root_ = null;
        /// <summary>
        /// 学位ラベルリスト
        /// </summary>
        [SerializeField]
        private List<UILabel> degree_label_list_ = new List<UILabel>();
        /// <summary>
        /// 装備ラベルリスト
        /// </summary>
        [SerializeField]
        private List<UILabel> equipment_label_list_ = new List<UILabel>();
        /// <summary>
        /// ゴールトランスフォームリスト
        /// </summary>
        [SerializeField]
        private List<Transform> goal_transform_list_ = new List<Transform>();
        /// <summary>
        /// フレンドデータ
        /// </summary>
        private API.ClassMateData class_mate_data_;

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // Local to the parent assigned before Initialize: x -330 at unit scale.
            transform.localPosition = new Vector3(-330.0f, 0.0f, 0.0f);
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// 解放
        /// </summary>
        public override void Release()
        {
        }
        /// <summary>
        /// フレンドプロフィール開始
        /// </summary>
        /// <param name="in_user_id"></param>
        /// <param name="in_class_mate_data"></param>
        public void StartFriendProfile(
            int in_user_id,
            API.ClassMateData in_class_mate_data,
            UI.ButtonTemplate.DelegateFlag in_push,
            System.Action in_end,
            bool in_is_already
            )
        {
            // Activated first, since the controller hides this panel after creating it.
            gameObject.SetActive(true);
            class_mate_data_ = in_class_mate_data;
            
            List<API.ClassMateData.DegreeData> l_degree = in_class_mate_data.degrees;

            // Each degree label is cleared, then filled by index while a degree exists. For
            // example, three labels and one degree leave the second and third empty; extra degrees
            // are not shown, and a null list leaves every label empty.
            for (int i = 0; i < degree_label_list_.Count; i++)
            {
                degree_label_list_[i].text = string.Empty;
                          
                if (l_degree != null && i < l_degree.Count)
                {
                    degree_label_list_[i].text = l_degree[i].degreeName;
                }
            }
            // Clearing first means a classmate without equipments shows none of the previous
            // classmate's names.
            foreach (var degree in equipment_label_list_)
            {
                degree.text = string.Empty;
            }
            API.ClassMateData.EquipmentsData l_equipment = in_class_mate_data.equipments;
            if (l_equipment != null)
            {
                // Fixed order, wand through left mascot, at indices 0 to 6, so the list needs at
                // least seven labels; face, hair and hat get no label.
                equipment_label_list_[0].text = l_equipment.wand == null ? string.Empty : l_equipment.wand.equipName;
                equipment_label_list_[1].text = l_equipment.overcoat == null ? string.Empty : l_equipment.overcoat.equipName;
                equipment_label_list_[2].text = l_equipment.wear == null ? string.Empty : l_equipment.wear.equipName;
                equipment_label_list_[3].text = l_equipment.shoes == null ? string.Empty : l_equipment.shoes.equipName;
                equipment_label_list_[4].text = l_equipment.accessory == null ? string.Empty : l_equipment.accessory.equipName;
                equipment_label_list_[5].text = l_equipment.mascotR == null ? string.Empty : l_equipment.mascotR.equipName;
                equipment_label_list_[6].text = l_equipment.mascotL == null ? string.Empty : l_equipment.mascotL.equipName;
            }

            ranking_button_.SetDelegate(in_push);

            string l_text;
            GameTextBank.TextTable l_table = GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_05");
            l_text = l_table.text;

            // A positive rank gets group separators, e.g. 1234 becomes 1,234, followed by the
            // suffix; 0 or below shows a dash and the suffix.
            private_ranking_rank_label_.text = class_mate_data_.dispPrivateRank > 0 ? 
                class_mate_data_.dispPrivateRank.ToString("#,0") + l_text : "-" + l_text;
            // Points use the same grouping, e.g. 12345 becomes 12,345, followed by a second
            // ClassRoom text.
            private_ranking_point_label_.text = class_mate_data_.contribution.ToString("#,0") +
                GameTextBank.GameTextList.GetTable("ClassRoom", "CLASS_ROOM_TEXT_04").text;

            ranking_button_.gameObject.SetActive(in_is_already);
            // The goal section moves 15 units down and its first two transforms get fixed
            // positions, so goal_transform_list_ needs at least two entries.
            goal_offset_.localPosition = Vector3.down * 15.0f;
            ranking_button_.gameObject.SetActive(false);
            goal_transform_list_[0].localPosition = new Vector3(72.0f, 29.0f, 0.0f);
            goal_transform_list_[1].localPosition = new Vector3(62.0f, -32.0f, 0.0f);

            // For another user, isFriend true shows the icon with sprite classmate01 whatever
            // in_is_already is. A non-friend gets classmate00 only when in_is_already is true, and
            // no sprite otherwise. Your own id hides both the icon and the sprite.
            if (in_user_id != GameSystem.user.parameter.user_id)
            {
                friend_icon_object_.gameObject.SetActive(false);
                already_friend_sprite_.gameObject.SetActive(true);

                if (in_is_already)
                {
                    if (class_mate_data_.isFriend)
                    {
                        friend_icon_object_.gameObject.SetActive(true);
                        already_friend_sprite_.spriteName = "classroom_classmate01";
                    }
                    else
                    {
                        already_friend_sprite_.spriteName = "classroom_classmate00";
                    }
                }
                else
                {
                    if (class_mate_data_.isFriend)
                    {
                        friend_icon_object_.gameObject.SetActive(true);
                        already_friend_sprite_.spriteName = "classroom_classmate01";
                    }
                    else
                    {
                        already_friend_sprite_.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                friend_icon_object_.gameObject.SetActive(false);
                already_friend_sprite_.gameObject.SetActive(false);
            }

            // in_end is handed to the animation unchecked, so it runs whenever the animation calls
            // back.
            move_animation_.StartAnimation(1, in_end);
        }
        /// <summary>
        /// フレンドプロフィールを閉じる
        /// </summary>
        /// <param name="in_end"></param>
        public void CloseFriendProfiel(System.Action in_end)
        {
            // in_end is optional here and runs before deactivation, so the callback still sees
            // this object active.
            System.Action l_action = () =>
                {
                    if (in_end != null)
                    {
                        in_end();
                    }
                    gameObject.SetActive(false);
                };
            move_animation_.StartAnimation(0, l_action);
        }
        public void SetFriendGoal(bool in_active)
        {
            // The controller calls this on each StartCharacterDetail with in_is_big_arcana.
            goal_root_.gameObject.SetActive(in_active);
        }
    }
}
