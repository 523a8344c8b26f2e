/*
 * Shows an integer as a row of pooled NGUI sprites, one per digit, each named sprite_name_ plus
 * the digit, with optional comma sprites between groups of three. sprite_list_ holds every sprite
 * in creation order, num_sprite_ only the digits and comma_sprite_ only the commas. The first
 * sprite created sits at the right and each later one further left. SetNum creates sprites on
 * demand through CreateNumObj and renames them from the leftmost down; when the digit count
 * changes, it calls SortNum to toggle commas and lay the row out again. Despown returns the
 * sprites to their pool and resets the state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Academy.Common
{
    /// <summary>
    /// NGUIを用いたイメージフォントの作成を行います.
    /// </summary>
    public class SpriteNumber : MonoBehaviour
    {
        /// <summary>
        /// NGUIで文字を並び方の型を定義する.
        /// </summary>
        [System.Serializable]
        enum SortType
        {
            Center, // 中央揃え
            Left,   // 左側から
            Right   // 右側から
        };
        [SerializeField]
        Transform sprite_obj_;
        [SerializeField]
        SortType sort_type_;
        [SerializeField]
        string num_ = string.Empty;
        [SerializeField]
        string sprite_name_ = string.Empty;
        [SerializeField]
        bool system_obj_;
        [SerializeField]
        float space_;
        [SerializeField]
        int depth_ = 0;
        [SerializeField]
        int limit_digit_ = 0;   // 桁数固定用数値
        [SerializeField]
        bool num_comma_;
        [SerializeField]
        bool start_play_;
        [SerializeField]
        int start_num_;
        List<UISprite> num_sprite_ = new List<UISprite>();
        List<UISprite> comma_sprite_ = new List<UISprite>();
        /// <summary>
        /// With commas the order is digit, digit, digit, comma, digit and so on; SortNum depends on
        /// this pattern.
        /// </summary>
        List<UISprite> sprite_list_ = new List<UISprite>();
        int current_digit_ = 0; // 現在の数値の桁数
        int before_digit_ = 0;  // 前回の数値の桁数
        string num_str;
        /// <summary>
        /// Caches a successful CheckSpriteName result.
        /// </summary>
        public bool is_check = false;
        public bool is_battle = false;

        // 記号のバンドル名
        enum Bymbol
        {
            Comma = 10,     // カンマ 10ナンバー
            Point = 11
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        public void Initialize(int limit_digit = 0)
        {
            // 桁数固定だったら
            limit_digit_ = limit_digit;

            // 表示数が少なかったら指定数まで増やす
            while (num_sprite_.Count < limit_digit_)
            {
                // With a fixed digit count, that many digit sprites exist before any SetNum, so
                // SetNum creates no more and pads with zeros instead.
                CreateNumObj();
            }

            // 文字列の位置を調整する
            SortNum();
        }

        /// <summary>
        /// 表示の数値を設定.
        /// </summary>
        /// <param name="num">設定する数値</param>
        public void SetNum(int num)
        {
            // 文字列確定
            num_str = Mathf.Abs(num).ToString();

            // 数字の桁数を取得(記号は別)
            current_digit_ = num_str.Length;

            // 同じ表示なら処理を飛ばす
            if (num_ == num_str) return;

            // 文字列分のイメージを生成
            while (num_sprite_.Count < num_str.Length && limit_digit_ <= 0)
            {
                // The row grows only when no digit count is fixed. Each call adds one digit
                // sprite, plus a comma sprite before the 4th, 7th, ... digit when num_comma_ is
                // on, until every character has a sprite.
                CreateNumObj();
            }

            // スプライトの名前を変更
            for (int i = 0; i < num_sprite_.Count; i++)
            {
                // 位置は最後尾から
                int len = num_sprite_.Count - i - 1;

                // 指定の桁数より少なく、桁数固定が設定されていたら
                if (num_str.Length < num_sprite_.Count && limit_digit_ > 0)
                {
                    // Character i goes to sprite Count-1-i, so the leading character lands on the
                    // leftmost sprite. Each pass here prepends one zero until the string matches
                    // the sprite count, which keeps i aligned. With 3 sprites and 5, the string
                    // becomes "05" then "005", and the sprites receive 0, 0 and finally 5 on the
                    // rightmost.
                    num_str = "0" + num_str;
                    num_sprite_[len].spriteName = sprite_name_ + num_str[i];

                    continue;
                }

                // 桁数が合わなかった場合の処理
                if (num_str.Length < num_sprite_.Count && limit_digit_ <= 0)
                {
                    // カンマ表示なら
                    if (num_comma_)
                    {
                        // In comma mode the extra leading sprites stay but are blanked to the bare
                        // sprite_name_, and a zero is prepended to keep indices aligned. Going
                        // from four digit sprites to 56, sprites 3 and 2 are blanked, and 5 and 6
                        // go to sprites 1 and 0.
                        num_sprite_[len].spriteName = sprite_name_;
                        num_str = "0" + num_str;
                    }
                    // カンマ表示でなければ
                    else
                    {
                        // spriteを削除
                        UISprite sprite = num_sprite_[len];
                        // Without commas the extra leading sprite is removed from both lists and
                        // destroyed, and i-- repeats the pass on the shorter list. Going from
                        // three sprites to 7, sprites 2 and 1 are removed and 7 lands on sprite 0.
                        num_sprite_.Remove(sprite);
                        sprite_list_.Remove(sprite);
                        Destroy(sprite.gameObject);
                        // 書き換えた回数を戻す
                        i--;
                    }
                    continue;
                }

                // 数値のスプライトの表名を変更
                num_sprite_[len].spriteName
                    = sprite_name_ + num_str[i];
            }

            // 桁数が変わっていたら
            if (current_digit_ != before_digit_)
            {
                // Commas and positions are rebuilt only when the digit count differs from the last
                // layout; a change that keeps the length only renames sprites.
                SortNum();
                before_digit_ = current_digit_;
            }

            // num_ keeps the string as written to the sprites, padding zeros included, and the
            // same-value check at the top compares against it.
            num_ = num_str;
        }

        public int GetNum()
        {
            // Leading padding zeros parse away. SetNum has already dropped the sign, and 0 is
            // returned before the first SetNum.
            return num_str != null ? int.Parse(num_str) : 0;
        }

        #region ラップメソッド.

        /// <summary>
        /// 深度値の設定.
        /// </summary>
        /// <param name="depth">変更する深度値</param>
        public void SetDepth(int depth)
        {
            // Stored so that sprites created later get the same depth.
            depth_ = depth;

            foreach (var i in sprite_list_)
            {
                i.depth = depth;
            }
        }

        /// <summary>
        /// sprite透過
        /// </summary>
        public void SetAlpha(float alpha)
        {
            // Alpha and color are not stored, so sprites created by a later SetNum keep whatever
            // values they bring from the pool.
            foreach (var i in sprite_list_)
            {
                i.alpha = alpha;
            }
        }

        /// <summary>
        /// sprite色味
        /// </summary>
        public void SetColor(Color color)
        {
            foreach (var i in sprite_list_)
            {
                i.color = color;
            }
        }

        /// <summary>
        /// 生成するスプライトの名前.
        /// </summary>
        public void SetSpriteName(string sprite_name)
        {
            // Affects only names assigned afterwards; existing sprites keep theirs until SetNum
            // renames them.
            sprite_name_ = sprite_name;
        }

        /// <summary>
        /// 終着点の座標
        /// </summary>
        /// <returns>中央寄せの開始ポイント</returns>
        public Vector3 EndPositon()
        {
            // sprite_list_[0] is the first sprite created and the rightmost one; the list must not
            // be empty here.
            return sprite_list_[0].transform.localPosition;
        }

        /// <summary>
        /// スプライトのサイズを設定する.
        /// </summary>
        public void SetSpriteSize(int in_w, int in_h)
        {
            foreach (var i in sprite_list_)
            {
                i.SetDimensions(in_w, in_h);
            }

            // Widths have changed, so the row is laid out again.
            SortNum();
        }

        /// <summary>
        /// スプライトを整理する
        /// </summary>
        public void AlignmentSprites()
        {
            foreach (var i in num_sprite_)
            {
                // Only digit sprites are moved; comma sprites keep their positions.
                i.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// スプライトをリフレッシュする
        /// </summary>
        public void Refresh()
        {
            foreach (var i in num_sprite_)
            {
                i.MakePixelPerfect();
            }
        }

        /// <summary>
        /// プールマネージャーに戻すスプライト.
        /// </summary>
        public void Despown()
        {
            // スプライトを入れていたリストを回す
            for (int i = 0; i < sprite_list_.Count; i++)
            {
                // システムのResouceにあるかを調べる
                if (system_obj_)
                    GameSystem.system_pool_manager.PoolDespown(sprite_list_[i].transform);
                else
                    GameSystem.scene_controller.PoolDespown(sprite_list_[i].transform);
            }

            // The next SetNum takes new sprites from the pool and lays them out again.
            sprite_list_.Clear();
            num_sprite_.Clear();
            comma_sprite_.Clear();
            // Clearing num_ and before_digit_ keeps SetNum's same-value check from skipping the
            // redraw and forces SortNum to run.
            num_ = string.Empty;
            before_digit_ = 0;
        }

        #endregion ラップメソッド.

        /// <summary>
        /// 数値の表示数を増やす.
        /// </summary>
        void CreateNumObj()
        {
            Transform sprite_obj = null;

            // プールから使用していないスプライトを取得
            if (!system_obj_)
                sprite_obj = GameSystem.scene_controller.PoolObjectCreate(sprite_obj_);
            else
                sprite_obj = GameSystem.system_pool_manager.PoolObjectCreate(sprite_obj_);

            sprite_obj.gameObject.layer = gameObject.layer;
            sprite_obj.parent = transform;
            // Setting parent keeps the world transform, so the local scale is reset to one
            // afterwards.
            sprite_obj.localScale = Vector3.one;

            var sprite = sprite_obj.GetComponent<UISprite>();
            // A new digit shows 0 until SetNum renames it.
            sprite.spriteName = sprite_name_ + "0";
            sprite.MakePixelPerfect();
            sprite.depth = depth_;

            // Placed before it is added to num_sprite_, so a count of zero there marks the first
            // digit.
            AlignmentAddObject(sprite);

            num_sprite_.Add(sprite);

            // After the add, a count of 4, 7, 10 and so on means this digit starts a new group of
            // three. A comma sprite is then created and put into sprite_list_ ahead of the digit.
            if (num_comma_ && num_sprite_.Count > 1 && num_sprite_.Count % 3 == 1)
            {
                // プールから使用していないスプライトを取得
                if (!system_obj_)
                    sprite_obj = GameSystem.scene_controller.PoolObjectCreate(sprite_obj_);
                else
                    sprite_obj = GameSystem.system_pool_manager.PoolObjectCreate(sprite_obj_);

                sprite_obj.gameObject.layer = gameObject.layer;
                sprite_obj.parent = transform;
                sprite_obj.localScale = Vector3.one;

                var spr = sprite_obj.GetComponent<UISprite>();
                spr.spriteName = sprite_name_ + "comma";
                spr.depth = depth_;
                spr.MakePixelPerfect();
                comma_sprite_.Add(spr);
                sprite_list_.Add(spr);
            }

            sprite_list_.Add(sprite);
        }

        /// <summary>
        /// 数字の位置や向きをソードする.
        /// </summary>
        void SortNum()
        {
            float prev_width = 0;
            Vector3 localPos = Vector3.zero;
            float posLength = 0;

            // Comma i is shown only when the number has at least 3(i+1)+1 digits, so the first
            // comma needs 4 digits and the second 7. With a fixed digit count the loop exits at
            // once and the commas keep their state.
            for (int i = 0; i < comma_sprite_.Count; i++)
            {
                // 桁数固定だったら抜ける
                if (limit_digit_ > 0) break;

                // カンマを表示するかを判定する(3桁以下ならカンマを表示しない)
                if (current_digit_ < (i + 1) * 3 + 1)
                {
                    comma_sprite_[i].enabled = false;
                    continue;
                }
                comma_sprite_[i].enabled = true;
            }

            // Each sprite is centred further left of the previous one by half its own width, half
            // the previous width and space_, and posLength sums the row width. For two sprites 20
            // wide with space 2, x is -10 then -32 and posLength is 42.
            for (int i = 0; i < sprite_list_.Count; i++)
            {
                // 最初のイメージだったら
                if (i == 0)
                {
                    posLength = sprite_list_[i].width;
                    localPos.x = -sprite_list_[i].width / 2;
                }
                // カンマモードのカンマタイム
                else if (num_comma_ && (i % 4 == 3 || i % 4 == 0))
                {
                    // With commas, sprite_list_ indices 3, 7, ... are commas and 4, 8, ... are the
                    // digits right after them. Both step by a third of their width instead of a
                    // half, which tightens the row around each comma.
                    posLength += sprite_list_[i].width / 3 + space_;
                    localPos.x -= prev_width / 2 + sprite_list_[i].width / 3 + space_;
                }
                else
                {
                    posLength += sprite_list_[i].width + space_;
                    localPos.x -= prev_width / 2 + sprite_list_[i].width / 2 + space_;
                }

                // 座標移動
                sprite_list_[i].transform.localPosition = localPos;
                // 直前の幅を保持
                prev_width = sprite_list_[i].width;
            }

            // 左側.
            if (sort_type_ == SortType.Left)
            {
                // Shifting by the full row width puts the left edge at the origin, so the
                // example's -10 and -32 become 32 and 10. Right alignment keeps the unshifted row,
                // whose right edge is at the origin.
                for (int i = 0; i < sprite_list_.Count; i++)
                {
                    var pos = sprite_list_[i].transform.localPosition;
                    pos.x += posLength;
                    sprite_list_[i].transform.localPosition = pos;
                }
            }

            // 中央揃えだったら
            if (sort_type_ == SortType.Center)
            {
                // Shifting by half the row width centres it on the origin: -10 and -32 become 11
                // and -11.
                for (int i = 0; i < sprite_list_.Count; i++)
                {
                    var pos = sprite_list_[i].transform.localPosition;
                    pos.x += posLength / 2;
                    sprite_list_[i].transform.localPosition = pos;
                }
            }
        }

        /// <summary>
        /// Spriteを引数の位置の後ろに追加する
        /// </summary>
        /// <param name="sprite">追加対象のスプライト</param>
        void AlignmentAddObject(UISprite sprite)
        {
            Vector3 localPos = Vector3.zero;

            // 最初のイメージだったら
            if (num_sprite_.Count == 0)
            {
                // The first digit goes a full width left of the origin; SortNum overwrites
                // positions whenever it runs.
                localPos.x = -sprite.width;
                sprite.transform.localPosition = localPos;
                return;
            }
            // 最初以外
            localPos = sprite.transform.localPosition;
            // A later sprite steps left from its own current local position by half the width of
            // sprite_list_[num_sprite_.Count - 1], half its own width and space_.
            localPos.x -= sprite_list_[num_sprite_.Count - 1].width / 2 + sprite.width / 2 + space_;
            sprite.transform.localPosition = localPos;
        }

        void Start()
        {
            // When start_play_ is set, start_num_ is shown once at start.
            if (start_play_) SetNum(start_num_);
        }

        void OnEnable()
        {
            foreach (var i in num_sprite_)
            {
                // On re-enable, each digit sprite is resized to its sprite's pixel size.
                i.MakePixelPerfect();
            }
        }

        /// <summary>
        /// スプライト名をチェックする
        /// </summary>
        /// <returns>
        /// <c>true</c> スプライト名あり
        /// <c>false</c> スプライト名なし
        /// </returns>
        public bool CheckSpriteName()
        {
            // Once true, the result is cached and no further check is made; a false result is
            // checked again on every call.
            if (is_check) return is_check;

            // GetComponentInChildren also checks this object itself and returns the first UISprite
            // it finds, so only that one name is compared.
            var spr_obj = transform.GetComponentInChildren<UISprite>();
            if (spr_obj == null) return false;

            var len = sprite_name_.Length;
            // A name shorter than the prefix cannot start with it, and this check also keeps
            // Substring within range.
            if (spr_obj.spriteName.Length < len) return is_check;
            var name = spr_obj.spriteName.Substring(0, len);
            if (sprite_name_.Equals(name)) is_check = true;

            return is_check;
        }
    }
}
