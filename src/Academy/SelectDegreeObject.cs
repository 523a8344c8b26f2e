/*
 * Button for one degree (title) in a selection list. SetData looks the degree up by id, shows its
 * name, and shows a check when the id is in the given list or, without one, in the user's
 * registered degrees. SetNoneData turns the button into the remove option, a click forwards to the
 * owner's delegate, and Update forces the collider size every frame.
 */
using API;
using UnityEngine;
using System.Linq;

namespace Academy
{
    public class SelectDegreeObject : UI.ButtonTemplate
    {
        [SerializeField]
        UILabel name_ = null;
        [SerializeField]
        BoxCollider box_collider_ = null;
        [SerializeField]
        UISprite check_ = null;

        const float collider_size_x = 230;
        const float collider_size_y = 50;
        const float collider_center_y = 0;

        // 選択肢ボタンのセットアップの際の仕様はこちら-----
        // ■ノーマル
        //  名前は黒字、チェックは付けない

        // ■saveボタン
        //  名前は選択状態に応じて色を変える
        // ・未選択「黒」
        // ・すでに本登録されている「グレー」
        // （本登録済み！ってのが分かると魂小さく見えるしね！）
        // ・現在未登録状態への変更中「青」
        // ・現在登録状態への変更中「黄色」

        //  チェックは本登録されている場合か、
        //  本登録状態を更新する為に一時的に登録されている場合に表示

        //■はずすボタン
        //　名前は黒字、チェックはつけない

        GameData.DegreeData data;

        public override void Click()
        {
            CallDelegate();
        }

        // このボタンに表示する肩書を設定する
        public void SetData(int id, int[] save_degree_list = null)
        {
            // data must be set here before SetActiveCheck runs, since that method reads data.id.
            data = GameSystem.degree_list_data.GetDegreeData(id);
            name_.text = data.name;
            SetActiveCheck(save_degree_list);
        }

        public void SetNoneData()
        {
            name_.text = "（はずす）";
            check_.alpha = 0;
            name_.color = Color.black;
        }

        public void SetActiveCheck(int[] save_degree_list = null)
        {
            bool flag = false;
            if (save_degree_list == null)
            {
                // With no list passed, the user's registered degree list is checked instead.
                flag = GameSystem.user.degree_list.degree_id.Exists(d => d == data.id);
            }
            else
            {
                flag = save_degree_list.ToList().Exists(d => d == data.id);
            }

            // The name is reset to black on every call, so SetColor must come afterwards to apply
            // any other color.
            name_.color = Color.black;

            if (!flag)
            {
                check_.alpha = 0;
            }
            else
            {
                check_.alpha = 1;
            }
        }

        public void SetColor(Color color)
        {
            name_.color = color;
        }

        void Update()
        {
            // The collider is reset to 230 by 50, centered, every frame, overriding any other size
            // change.
            Vector3 size = new Vector3(collider_size_x, collider_size_y, 0);
            Vector3 center = new Vector3(0, collider_center_y, 0);

            box_collider_.size = size;
            box_collider_.center = center;
        }

    }
}
