/*
 * Shows a classmate's avatar on the character detail screen. It places itself, prepares a
 * CharacterCoordinator, and for each classmate feeds that coordinator one AvatarData per part
 * before asking it to render a texture. LoadResorce is the main path: it sets whether the friend
 * request button shows, resets the base parts, applies the muffler and each equipment slot through
 * the SetAvaterData overloads, then runs MakeTex. The running MakeTex enumerator is kept in
 * make_tex_ so that a new load can stop the previous one. Initialize must run first, because it
 * sets up the coordinator and starts its LoadBind coroutine.
 */
using UnityEngine;
using Academy.UI;
using CharacterAvatar = Academy.CharacterAvatar;

namespace Academy.CharacterDetail
{
    /// <summary>
    /// キャラ詳細表示 アバター
    /// </summary>
    public class CharacterDetailAvater : CharacterDetailBase
    {
        [SerializeField]
        private CharacterCoordinator coordinator_ = null;
        [SerializeField]
        private UITexture texture_ = null;
        [SerializeField]
        private DecisionButton friend_request_button_ = null;
        [SerializeField]
        private DecisionButton avater_button_ = null;
        [SerializeField]
        private Common.MoveCurveAnimation move_animation_ = null;
        [SerializeField]
        private Transform offset_transform_ = null;
        [SerializeField]
        private BoxCollider box_collider_ = null;
        /// <summary>
        /// テクスチャー
        /// </summary>
        public UITexture texture { get { return texture_; } }
        /// <summary>
        /// フレンド申請ボタン
        /// </summary>
        public DecisionButton friend_request_button { get { return friend_request_button_; } }
        /// <summary>
        /// モーションカーブアニメ
        /// </summary>
        public Common.MoveCurveAnimation move_animation { get { return move_animation_; } }
        /// <summary>
        /// アバターボタン
        /// </summary>
        public DecisionButton avater_button { get { return avater_button_; } }
        /// <summary>
        /// ボックスコライダー
        /// </summary>
		public BoxCollider box_collider{ get{ return box_collider_; } }
        /// <summary>
        /// テクスチャー作成コルーチン
        /// </summary>
        private System.Collections.IEnumerator make_tex_ = null;

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // This is local to the parent that CreateObject assigns before calling Initialize: x
            // 480, with x and y shrunk to 80 percent.
            transform.localPosition = new Vector3(480.0f, 0.0f, 0.0f);
            transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            // The coordinator is initialized with false, then LoadBind runs as a coroutine on this
            // component, so Initialize returns at once and the coroutine stops if this object is
            // deactivated or destroyed.
            coordinator_.Init(false);

            StartCoroutine(coordinator_.LoadBind());
        }

        /// <summary>
        /// 解放
        /// </summary>
        public override void Release()
        {
        }

        /// <summary>
        /// リソースの読み込み
        /// </summary>
        /// <returns></returns>
        public System.Collections.IEnumerator LoadResorce(API.ClassMateData in_class_mate_data, CharacterCoordinator.MakeFinish in_make_finish)
        {
            // Stops a MakeTex run left from an earlier call so it does not keep building alongside
            // the new one; make_tex_ is null before the first load.
            if (make_tex_ != null)
            {
                StopCoroutine(make_tex_);
                make_tex_ = null;
            }
            friend_request_button_.gameObject.SetActive(true);
            // The button is hidden when the classmate is already a friend or has the current
            // user's id, so your own detail and a friend's both hide it; any other classmate shows
            // it.
            if (in_class_mate_data.isFriend == true||in_class_mate_data.userId==GameSystem.user.parameter.user_id)
            {
                friend_request_button_.gameObject.SetActive(false);
            }
            else
            {
                friend_request_button_.gameObject.SetActive(true);
            }
            int l_sex = in_class_mate_data.sex;
            int l_class_color = in_class_mate_data.colorId;

            // Body, student and ornament are set directly and skip the id split: body uses id 0,
            // the other two use -1, all with color 0.
            coordinator_.SetAvatarData(new CharacterAvatar.AvatarData
            {
                avatar_sex = l_sex,
                avatar_category_id = (int)CharacterAvatar.AvatarCategory.body,
                avatar_id = 0,
                avatar_color_id = 0,
            });
            coordinator_.SetAvatarData(new CharacterAvatar.AvatarData
            {
                avatar_sex = l_sex,
                avatar_category_id = (int)CharacterAvatar.AvatarCategory.student,
                avatar_id = -1,
                avatar_color_id = 0,
            });
            coordinator_.SetAvatarData(new CharacterAvatar.AvatarData
            {
                avatar_sex = l_sex,
                avatar_category_id = (int)CharacterAvatar.AvatarCategory.ornament,
                avatar_id = -1,
                avatar_color_id = 0
            });
            // equipments, face and hair are read below without a null check, so the data must
            // carry all three.
            API.ClassMateData.EquipmentsData l_equipment = in_class_mate_data.equipments;

            // A flag of 1 uses the class color as the muffler id, e.g. colorId 3 gives muffler id
            // 3; any other flag gives -1, the same value used for empty slots.
            if (in_class_mate_data.mufflerFlag == 1)
            {
                coordinator_.SetAvatarData(new CharacterAvatar.AvatarData
                {
                    avatar_sex = l_sex,
                    avatar_category_id = (int)CharacterAvatar.AvatarCategory.muffler,
                    avatar_id = l_class_color,
                    avatar_color_id = 0
                });
            }
            else
            {
                coordinator_.SetAvatarData(new CharacterAvatar.AvatarData
                {
                    avatar_sex = l_sex,
                    avatar_category_id = (int)CharacterAvatar.AvatarCategory.muffler,
                    avatar_id = -1,
                    avatar_color_id = 0,
                });
            }
            // A missing slot passes -1, except wear, which falls back to id 1. That id then takes
            // the split path unless the cloth category value is 5. The mascot slots use
            // EquipCategory and reach the same int setter.
            SetAvaterData(l_sex, l_equipment.face.equipId, CharacterAvatar.AvatarCategory.head);
            SetAvaterData(l_sex, l_equipment.hair.equipId, CharacterAvatar.AvatarCategory.hair);
            SetAvaterData(l_sex, l_equipment.wear != null ? l_equipment.wear.equipId : 1, CharacterAvatar.AvatarCategory.cloth);
            SetAvaterData(l_sex, l_equipment.overcoat != null ? l_equipment.overcoat.equipId : -1, CharacterAvatar.AvatarCategory.cloak);
            SetAvaterData(l_sex, l_equipment.shoes != null ? l_equipment.shoes.equipId : -1, CharacterAvatar.AvatarCategory.Shoes);
            SetAvaterData(l_sex, l_equipment.hat != null ? l_equipment.hat.equipId : -1, CharacterAvatar.AvatarCategory.hat);
            SetAvaterData(l_sex, l_equipment.wand != null ? l_equipment.wand.equipId : -1, CharacterAvatar.AvatarCategory.cane);
            SetAvaterData(l_sex, l_equipment.accessory != null ? l_equipment.accessory.equipId : -1, CharacterAvatar.AvatarCategory.accessory);
            SetAvaterData(l_sex, l_equipment.mascotR != null ? l_equipment.mascotR.equipId : -1, CharacterAvatar.EquipCategory.MascotR);
            SetAvaterData(l_sex, l_equipment.mascotL != null ? l_equipment.mascotL.equipId : -1, CharacterAvatar.EquipCategory.MascotL);
            // Every part is set before MakeTex is created. The enumerator is stored before it
            // starts so that a later call can stop it. in_make_finish goes to the coordinator and
            // is not called here.
            make_tex_ = coordinator_.MakeTex(in_make_finish);
            yield return StartCoroutine(make_tex_);
        }
        public void SetFriendButtonOffsetScale()
        {
            // Sets a fixed uniform scale of 1.2, so repeated calls give the same result.
            offset_transform_.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        /// <summary>
        /// アバターデータの設定
        /// </summary>
        /// <param name="in_sex"></param>
        /// <param name="in_avater_id"></param>
        /// <param name="in_category"></param>
        private void SetAvaterData(int in_sex, int in_avater_id, CharacterAvatar.AvatarCategory in_category)
        {
            // Both enum overloads only cast the category to int, so both enum types share one
            // setter.
            SetAvaterData(in_sex, in_avater_id, (int)in_category);
        }
        private void SetAvaterData(int in_sex, int in_avater_id, CharacterAvatar.EquipCategory in_category)
        {
            SetAvaterData(in_sex, in_avater_id, (int)in_category);
        }
        private void SetAvaterData(int in_sex, int in_avater_id, int in_category)
        {
			// An id of -1, or id 1 with category value 5, is stored unchanged with color 0. Any
			// other id is split by AvaterIdSplit: element 0 becomes the part id and element 1 the
			// color id.
			if (in_avater_id == -1 ||
				(in_category == 5 && in_avater_id == 1))//顔じゃないのに顔をつけようとするときはすべて普通の顔
            {
                coordinator_.SetAvatarData(new CharacterAvatar.AvatarData
                {
                    avatar_sex = in_sex,
                    avatar_category_id = in_category,
                    avatar_id = in_avater_id,
                    avatar_color_id = 0
                });
            }
            else
            {
                int[] l_is_array = Common.Utility.AvaterIdSplit(in_avater_id);
                coordinator_.SetAvatarData(new CharacterAvatar.AvatarData
                {
                    avatar_sex = in_sex,
                    avatar_category_id = in_category,
                    avatar_id = l_is_array[0],
                    avatar_color_id = l_is_array[1]
                });
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        private void OnDestroy()
        {
            // Delegates are cleared before the references are dropped, so the buttons keep no
            // callback into this object.
            if (friend_request_button_ != null)
            {
                friend_request_button_.SetDelegate(null);
                friend_request_button_ = null;
            }
            if (avater_button_ != null)
            {
                avater_button_.SetDelegate(null);
                avater_button_ = null;
            }
            if (coordinator_ != null)
            {
                // Dispose runs while the coordinator still exists. Destroy then removes it at the
                // end of the frame.
                coordinator_.Dispose();
                UnityEngine.Object.Destroy(coordinator_);
                coordinator_ = null;
            }
        }
    }
}
