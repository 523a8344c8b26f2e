/*
 * Builds a number display from pooled NGUI sprites, one per character, with three entry points:
 * SetNum for an int or a float, and ZeroPaddingSetNum for an int padded to a set width. Each entry
 * stores the value and depth, then calls a Create method that works out how many sprites are
 * needed. If that count matches the current one, the sprites are reused; otherwise they go back to
 * the pool and new ones are taken. A SpriteSet method then names each sprite from the value's
 * characters and sets pivot and depth, and IntegerNumberPosSet places the sprites for the chosen
 * alignment. DebugParam lets the inspector trigger these calls through Update.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Academy.Common
{
    public class TestSpriteNumber : MonoBehaviour 
    {
        private class NumSymbol
        {
            public const char comma = ',';
            public const char dot = '.';
            public const int comma_num = 10;
            public const int dot_num = 11;
        }
        [Serializable]
        enum SortType
        {
            Left,
            Right,
            Center
        }
        [Serializable]
        enum SpriteNumType
        {
            Num1,
            Num2,
        }
        [SerializeField]
        SpriteNumType num_type_;
        [SerializeField]
        SortType sort_type_;
        [SerializeField]
        Transform create_num_trans_;
        [SerializeField]
        float sprite_space_;
        [SerializeField]
        bool comma_set_;
        [SerializeField]
        private DebugParam debug_ = new DebugParam();
        private int set_num_integer_;
        private int depth_;
        private int degit_num_;
        private float set_num_float_;
        private bool zero_padding_;
        /// <summary>
        /// Indexed by (int)num_type_, so Num1 picks the first prefix and Num2 the second; a sprite
        /// name is the prefix plus a character, or plus "comma".
        /// </summary>
        string[] SpriteNumName = { "number_gold_", "P_result_num_" };
        /// <summary>
        /// Characters of the last formatted value, shared by the SpriteSet methods and
        /// IntegerNumberPosSet.
        /// </summary>
        char[] name_char_;
        List<Transform> num_trans_list_ = new List<Transform>();    // 番号ポジションリスト
        /// <summary>
        /// Kept index-aligned with num_trans_list_: entry i is the UISprite on num_trans_list_[i].
        /// </summary>
        List<UISprite> num_sprite_list_ = new List<UISprite>();     // 番号スプライトリスト

        /// <summary>
        /// ゼロ埋めない数値を指定のdepthでセットする.
        /// </summary>
        /// <param name="num">
        /// セットする数値.
        /// </param>
        /// <param name="depth">
        /// セットするdepth.
        /// </param>
        public void SetNum(int num, int depth)
        {
            // 受け取った数値から生成する文字数を生成する
            set_num_integer_ = num;
            depth_ = depth;
            // Clearing zero_padding_ makes IntegerNumSpriteSet format the value without padding.
            zero_padding_ = false;
            // ナンバーを作る
            CreateNumSprite();
        }
        /// <summary>
        /// Float variant: the sprite count and the characters come from the float's default
        /// ToString, and the decimal point uses the comma sprite.
        /// </summary>
        public void SetNum(float num, int depth)
        {
            // 受け取った数値から生成する文字数を生成する
            set_num_float_ = num;
            depth_ = depth;
            zero_padding_ = false;
            // ナンバーを作る
            CreateFloatNumSprite();
        }
        /// <summary>
        /// ゼロ埋めした数値を指定したdepthでセットする.
        /// </summary>
        /// <param name="num">
        /// セットする数値.
        /// </param>
        /// <param name="depth">
        /// セットするdepth.
        /// </param>
        /// <param name="digit_num">
        /// ゼロ埋めする文字数.
        /// </param>
        public void ZeroPaddingSetNum(int num, int depth,int digit_num)
        {
            set_num_integer_ = num;
            depth_ = depth;
            zero_padding_ = true;
            // degit_num_ is both the sprite count and the width of the D format.
            degit_num_ = digit_num;
            // ナンバーを作る
            CreateZeroNumSprite();
        }
        /// <summary>
        /// ゼロ埋めなし番号生成関数.
        /// </summary>
        void CreateNumSprite()
        {
            // The count is the length of the plain string, plus one per comma when comma_set_ is
            // on.
            int sprite_num = set_num_integer_.ToString().Length;
            // カンマがある場合文字数が3の時とそれ以外の場合に分けてスプライトの個数を足す
            if (comma_set_)
            {
                // len/3 gives one comma per full group of three, which is one too many when len is
                // a multiple of 3. So 1234 gives 4+1=5 for "1,234", 123456 gives 6+2-1=7 for
                // "123,456", and 123 gives 3+1-1=3.
                sprite_num += set_num_integer_.ToString().Length / 3;
                if (set_num_integer_.ToString().Length % 3 == 0)
                {
                    // 3の時だけ多くなっているので1減らす
                    sprite_num--;
                }
            }
            // リストの中の番号位置の数が一緒ならナンバーをセットして返す
            if (sprite_num == num_trans_list_.Count)
            {
                // With an unchanged count the current sprites are only renamed and repositioned,
                // with no pool calls.
                IntegerNumSpriteSet();
                return;
            }
            // サイズが違う場合は位置リストを空にして要素数一緒の位置のオブジェクトを作る
            SpriteListDespown();     // リスト初期化
            // 生成する文字の数分回す
            if (GameSystem.scene_controller != null)
            {
                // The scene controller's pool is used when one exists, otherwise the system pool;
                // SpriteListDespown makes the same check when returning objects.
                for (int i = 0; i < sprite_num; i++)
                {
                    Transform create = GameSystem.scene_controller.PoolObjectCreate(create_num_trans_);
                    create.parent = this.transform;
                    // Each created object goes into both lists at the same index.
                    num_trans_list_.Add(create);
                    num_sprite_list_.Add(create.GetComponent<UISprite>());
                }
            }
            else
            {
                for (int i = 0; i < sprite_num; i++)
                {
                    Transform create = GameSystem.system_pool_manager.PoolObjectCreate(create_num_trans_);
                    create.parent = this.transform;
                    num_trans_list_.Add(create);
                    num_sprite_list_.Add(create.GetComponent<UISprite>());
                }
            }
            // ナンバーをセットする
            IntegerNumSpriteSet();
        }
        /// <summary>
        /// 小数点有り番号生成関数.
        /// </summary>
        void CreateFloatNumSprite()
        {
            // Every character of the float's string counts, so 12.5 needs four sprites, one of
            // them for the point.
            int sprite_num = set_num_float_.ToString().Length;
            // リストの中の番号位置の数が一緒ならナンバーをセットして返す
            if (sprite_num == num_trans_list_.Count)
            {
                FloatNumSpriteSet();
                return;
            }
            // サイズが違う場合は位置リストを空にして要素数一緒の位置のオブジェクトを作る
            SpriteListDespown();     // リスト初期化
            // 生成する文字の数分回す
            if (GameSystem.scene_controller != null)
            {
                for (int i = 0; i < sprite_num; i++)
                {
                    Transform create = GameSystem.scene_controller.PoolObjectCreate(create_num_trans_);
                    create.parent = this.transform;
                    num_trans_list_.Add(create);
                    num_sprite_list_.Add(create.GetComponent<UISprite>());
                }
            }
            else
            {
                for (int i = 0; i < sprite_num; i++)
                {
                    Transform create = GameSystem.system_pool_manager.PoolObjectCreate(create_num_trans_);
                    create.parent = this.transform;
                    num_trans_list_.Add(create);
                    num_sprite_list_.Add(create.GetComponent<UISprite>());
                }
            }
            // ナンバーをセットする
            FloatNumSpriteSet();
        }
        /// <summary>
        /// ゼロ埋め番号生成関数.
        /// </summary>
        void CreateZeroNumSprite()
        {
            // Unlike the other Create methods, this one always returns the old sprites and takes
            // degit_num_ new ones, even when the count is unchanged.
            int sprite_num = degit_num_;
            SpriteListDespown();     // リスト初期化
            // 生成する文字の数分回す
            if (GameSystem.scene_controller != null)
            {
                for (int i = 0; i < sprite_num; i++)
                {
                    Transform create = GameSystem.scene_controller.PoolObjectCreate(create_num_trans_);
                    create.parent = this.transform;
                    num_trans_list_.Add(create);
                    num_sprite_list_.Add(create.GetComponent<UISprite>());
                }
            }
            else
            {
                for (int i = 0; i < sprite_num; i++)
                {
                    Transform create = GameSystem.system_pool_manager.PoolObjectCreate(create_num_trans_);
                    create.parent = this.transform;
                    num_trans_list_.Add(create);
                    num_sprite_list_.Add(create.GetComponent<UISprite>());
                }
            }
            // ナンバーをセットする
            IntegerNumSpriteSet();
        }
        /// <summary>
        /// ゼロ埋めなし番号セット関数.
        /// </summary>
        void IntegerNumSpriteSet()
        {
            // "#,0" inserts the culture's group separator every three digits, and the plain string
            // has none. "D" plus degit_num_ pads with leading zeros, so 42 with 5 digits becomes
            // 00042.
            if (zero_padding_==false)
            {
                if (comma_set_)
                {
                    // カンマ付きで文字を分割する
                    name_char_ = set_num_integer_.ToString("#,0").ToCharArray();
                }
                else
                {
                    // 配列で数値を一文字ずつ分ける
                    name_char_ = set_num_integer_.ToString().ToCharArray();
                }
            }else
            {
                name_char_ = set_num_integer_.
                    ToString("D" + degit_num_.ToString()).
                    ToCharArray();
            }
            

            // 数値スプライトをセットする
            for (int i = 0; i < num_trans_list_.Count; i++)
            {
                // リストの順番にアトラス画像を張り付ける
                if (sort_type_ == SortType.Left)
                {
                    // 分割した最初の要素からスプライトを取る
                    if (name_char_[i] == ',')
                    {
                        // Left maps character i to sprite i with a left pivot, and a ',' gets the
                        // comma sprite.
                        num_sprite_list_[i].spriteName = SpriteNumName[(int)num_type_] + "comma";
                    }
                    else
                    {
                        num_sprite_list_[i].spriteName = SpriteNumName[(int)num_type_] + name_char_[i].ToString();
                    }
                    // 位置調整
                    num_sprite_list_[i].pivot = UIWidget.Pivot.Left;
                }
                // リストの順番にアトラス画像を張り付ける(逆順)
                else if (sort_type_ == SortType.Right)
                {
                    // 分割した最初の要素からスプライトを取る
                    if (name_char_[num_trans_list_.Count - 1 - i] == ',')
                    {
                        // Right reads the characters from the end, so sprite 0 shows the last
                        // character; the right pivot anchors each sprite at its right edge.
                        num_sprite_list_[i].spriteName = SpriteNumName[(int)num_type_] + "comma";
                    }
                    else
                    {
                        num_sprite_list_[i].spriteName = SpriteNumName[(int)num_type_]
                            + name_char_[num_trans_list_.Count - 1 - i].ToString();
                    }
                    // 位置調整
                    num_sprite_list_[i].pivot = UIWidget.Pivot.Right;
                }
                // 桁が増えた場合や減った場合位置と大きさを真ん中にする
                else if (sort_type_ == SortType.Center)
                {
                    // 分割した最初の要素からスプライトを取る
                    if (name_char_[i] == ',')
                    {
                        // Center names sprites in order as Left does and also uses a left pivot;
                        // only the positions differ.
                        num_sprite_list_[i].spriteName = SpriteNumName[(int)num_type_] + "comma";
                    }
                    else
                    {
                        num_sprite_list_[i].spriteName = SpriteNumName[(int)num_type_] + name_char_[i].ToString();
                    }
                    // 位置調整
                    num_sprite_list_[i].pivot = UIWidget.Pivot.Left;
                }
                // 大きさをスプライトの大きさに合わせる
                num_sprite_list_[i].MakePixelPerfect();
                // 深度値セット
                num_sprite_list_[i].depth = depth_;
            }
            // 数値のスプライト表示位置決め関数
            IntegerNumberPosSet();
        }
        /// <summary>
        /// 小数点付き番号セット関数.
        /// </summary>
        void FloatNumSpriteSet()
        {
            // 配列で数値を一文字ずつ分ける
            name_char_ = set_num_float_.ToString().ToCharArray();
            // 数値スプライトをセットする
            for (int i = 0; i < num_trans_list_.Count; i++)
            {
                // リストの順番にアトラス画像を張り付ける
                if (sort_type_ == SortType.Left)
                {
                    // 分割した最初の要素からスプライトを取る
                    if (name_char_[i] == '.')
                    {
                        // In the float version the decimal point, not a comma, maps to the comma
                        // sprite.
                        num_sprite_list_[i].spriteName = SpriteNumName[(int)num_type_] + "comma";
                    }
                    else
                    {
                        num_sprite_list_[i].spriteName = SpriteNumName[(int)num_type_] + name_char_[i].ToString();
                    }
                    // 位置調整
                    num_sprite_list_[i].pivot = UIWidget.Pivot.Left;
                }
                // リストの順番にアトラス画像を張り付ける(逆順)
                else if (sort_type_ == SortType.Right)
                {
                    // 分割した最初の要素からスプライトを取る
                    if (name_char_[num_trans_list_.Count - 1 - i] == '.')
                    {
                        num_sprite_list_[i].spriteName = SpriteNumName[(int)num_type_] + "comma";
                    }
                    else
                    {
                        num_sprite_list_[i].spriteName = SpriteNumName[(int)num_type_]
                            + name_char_[num_trans_list_.Count - 1 - i].ToString();
                    }
                    // 位置調整
                    num_sprite_list_[i].pivot = UIWidget.Pivot.Right;
                }
                // 桁が増えた場合や減った場合位置と大きさを真ん中にする
                else if (sort_type_ == SortType.Center)
                {
                    // 分割した最初の要素からスプライトを取る
                    if (name_char_[i] == '.')
                    {
                        num_sprite_list_[i].spriteName = SpriteNumName[(int)num_type_] + "comma";
                    }
                    else
                    {
                        num_sprite_list_[i].spriteName = SpriteNumName[(int)num_type_] + name_char_[i].ToString();
                    }
                    // 位置調整
                    num_sprite_list_[i].pivot = UIWidget.Pivot.Left;
                }
                // 大きさをスプライトの大きさに合わせる
                num_sprite_list_[i].MakePixelPerfect();
                // 深度値セット
                num_sprite_list_[i].depth = depth_;
            }
            // 数値のスプライト表示位置決め関数
            IntegerNumberPosSet();
        }
        /// <summary>
        /// 数値スプライト表示位置決め関数.
        /// </summary>
        void IntegerNumberPosSet()
        {
            // コンマが有る時の数値ずらし
            float comma_num = 0;
            // Each position assumes every earlier sprite has the width of sprite i; comma_num
            // holds how far earlier commas have pulled the row back.
            for (int i = 0; i < num_trans_list_.Count; i++)
            {
                // リストの順番に数値を並べる
                if (sort_type_ == SortType.Left)
                {
                    Vector3 pos = num_trans_list_[i].localPosition;
                    float pos_x = 0;
                    // コンマなら
                    if (name_char_[i] == ',')
                    {
                        // A comma is pulled back by a quarter of its width, and every later
                        // character by a half, so the comma takes half a slot. With widths of 20
                        // and no spacing, "1,234" places x at 0, 15, 30, 50 and 70.
                        comma_num += num_sprite_list_[i].localSize.x / 4;
                        pos_x = i * num_sprite_list_[i].localSize.x - comma_num;
                        comma_num += num_sprite_list_[i].localSize.x / 4;
                    }
                    else
                    {
                        pos_x = i * num_sprite_list_[i].localSize.x - comma_num;
                    }

                    // sprite_space_ adds one gap per step, so sprite i moves right by i times the
                    // spacing.
                    pos.x = pos_x + sprite_space_ * i;
                    num_trans_list_[i].localPosition = pos;
                }
                // リストの順番に数値を並べる(真逆)
                else if (sort_type_ == SortType.Right)
                {
                    Vector3 pos = num_trans_list_[i].localPosition;
                    float pos_x = 0;
                    // Right mirrors Left: x decreases by a width per step and comma_num is added
                    // back, reading characters from the end as IntegerNumSpriteSet does.
                    if (name_char_[num_trans_list_.Count - 1 - i] == ',')
                    {
                        comma_num += num_sprite_list_[i].localSize.x / 4;
                        pos_x = -i * num_sprite_list_[i].localSize.x + comma_num;
                        comma_num += num_sprite_list_[i].localSize.x / 4;
                    }
                    else
                    {
                        // 右から配置するなら-を付けて右に寄せる
                        pos_x = -i * num_sprite_list_[i].localSize.x + comma_num;
                    }

                    pos.x = (pos_x + sprite_space_ * -i);
                    num_trans_list_[i].localPosition = pos;
                }
                else if (sort_type_ == SortType.Center)
                {
                    // The total length uses sprite 0's width for every sprite plus one spacing
                    // each.
                    Vector2 num_size = num_sprite_list_[0].localSize;
                    // 要素の合計の長さ
                    float all_length = num_size.x * num_trans_list_.Count 
                        + sprite_space_ * num_trans_list_.Count;

                    Vector3 pos = num_trans_list_[i].localPosition;
                    float pos_x = 0;
                    // コンマなら
                    if (name_char_[i] == ',')
                    {
                        comma_num += num_sprite_list_[i].localSize.x / 4;
                        pos_x = i * num_sprite_list_[i].localSize.x 
                            - (all_length / 2 + sprite_space_ * -i) - comma_num;
                        comma_num += num_sprite_list_[i].localSize.x / 4;
                    }
                    else
                    {
                        // This reduces to i times the width plus i times the spacing, minus half
                        // the total and comma_num. For three sprites 20 wide with no spacing, the
                        // total is 60 and x is -30, -10 and 10; with left pivots the row spans -30
                        // to 30.
                        pos_x = i * num_sprite_list_[i].localSize.x
                            - (all_length / 2 + sprite_space_ * -i) - comma_num;
                    }

                    // all_length counts one spacing per sprite, one more than the gaps, so adding
                    // half a spacing centres the actual width n·w + (n-1)·space.
                    pos.x = pos_x + sprite_space_ / 2;
                    num_trans_list_[i].localPosition = pos;
                }
            }
        }
        /// <summary>
        /// 番号位置削除関数.
        /// </summary>
        void SpriteListDespown()
        {
            // 生成した番号位置を削除
            for (int i = 0; i < num_trans_list_.Count; i++)
            {
                // プールマネージャーに戻す
                if (GameSystem.scene_controller != null)
                {
                    // The pool is chosen when each object is returned, by the same
                    // scene_controller check used at creation.
                    GameSystem.scene_controller.PoolDespown(num_trans_list_[i]);
                }
                else
                {
                    GameSystem.system_pool_manager.PoolDespown(num_trans_list_[i]);
                }
            }
            // 後で作った数分スプライトを作るために両方ともクリアする
            num_trans_list_.Clear();
            num_sprite_list_.Clear();
        }
        // Update is called once per frame
        void Update ()  
        {
            // Checks the debug flags every frame.
            DebugPlay();
        }
        /// <summary>
        /// デバック再生関数.
        /// </summary>
        private void DebugPlay()
        {
            if (debug_.play_int_)
            {
                // Each flag is cleared before the call, so ticking it in the inspector runs the
                // action once.
                debug_.play_int_ = false;
                if(debug_.zero_padding_ == false)
                {
                    SetNum(debug_.set_num_int_, debug_.depth_);
                }else
                {
                    // zero_padding_ sends the int test to ZeroPaddingSetNum, with padding_digit_
                    // as the width.
                    ZeroPaddingSetNum(debug_.set_num_int_, debug_.depth_, debug_.padding_digit_);
                }

            }
            if(debug_.play_float_)
            {
                debug_.play_float_ = false;
                SetNum(debug_.set_num_float_, debug_.depth_);
            }
        }

        /// <summary>
        /// Test input edited in the inspector: play_int_ and play_float_ act as one-shot triggers,
        /// and the other fields give the value, depth and padding width.
        /// </summary>
        [Serializable]
        private class DebugParam
        {
            public bool play_int_;
            public int set_num_int_;
            public bool zero_padding_;

            public bool play_float_;
            public float set_num_float_;
            public int padding_digit_;
            public int depth_;
        }
    }
}
