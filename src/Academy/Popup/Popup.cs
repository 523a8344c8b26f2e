/*
 * Lays out a pooled message window with optional ok and cancel buttons. SetData places the
 * buttons, picks the ok sprite, sets colors and depths, and calls Optimization. Optimization sizes
 * the window and text panel from the line count and turns on the scroll slider only when the text
 * is too tall to fit. A button click runs the button's delegate and then Close, which hides the
 * window, clears both delegates and returns it to the pool as PopupID.Default.
 */
using UnityEngine;

namespace Academy.Popup
{
    public class Popup : MonoBehaviour
    {
        [SerializeField]
        private UISprite sprite_;

        [SerializeField]
        private PopupButton ok_button_;

        [SerializeField]
        private PopupButton cancel_button_;

        [SerializeField]
        private UISprite ok_button_sprite_;

        [SerializeField]
        private UIGrid grid_;

        [SerializeField]
        private UILabel text_;

        [SerializeField]
        private UIPanel text_panel_;

        [SerializeField]
        private Transform slider_;

        [SerializeField]
        private UISprite slider_scroll_;

        [SerializeField]
        private UIPanel pop_panel_;

        [SerializeField]
        private AndroidBackKey android_back_key_;

        GameObject prefab_;

        public void SetData(Vector2 window_size ,bool use_ok, bool use_cancel, string text = null,  Academy.UI.ButtonTemplate.DelegateFlag ok_method = null, Academy.UI.ButtonTemplate.DelegateFlag cancel_method = null, UnityEngine.Object prefab_obj = null , bool ok_button_text = false, int panel_depth = 100, Color font_color = new Color(), Vector3 in_window_position  = new Vector3())
        {
            //ポップアップの状態を変化
            //有効になる方のボタンを配置
            if (use_cancel == false)
            {
                // A button that is not in use moves out of the grid to the popup root, so the grid
                // spaces only the visible ones. The back key targets cancel when it is shown,
                // otherwise ok.
                android_back_key_.SetSendMessageObject(ok_button_.gameObject);
                cancel_button_.transform.parent = this.transform;
            }
            else
            {
                android_back_key_.SetSendMessageObject(cancel_button_.gameObject);
                cancel_button_.transform.parent = grid_.transform;
                // Inside the grid the button's y is reset to 0 so both buttons sit on one row.
                cancel_button_.transform.localPosition = new Vector3(cancel_button_.transform.localPosition.x, 0, cancel_button_.transform.localPosition.z);
            }
            
            if (use_ok == false)
            {
                ok_button_.transform.parent = this.transform;
            }
            else
            {
                ok_button_.transform.parent = grid_.transform;
                ok_button_.transform.localPosition = new Vector3(ok_button_.transform.localPosition.x, 0, ok_button_.transform.localPosition.z);
            }

            if (ok_button_text == true)
            {
                ok_button_sprite_.spriteName = "button_ok";
                ok_button_sprite_.MakePixelPerfect();
            }
            else
            {
                ok_button_sprite_.spriteName = "yes";
                ok_button_sprite_.MakePixelPerfect();
            }

            //指定のボタンの配置を修正
            //グリッド修正
            //親に配置すると２つ目の座標が崩れるのでここで表示位置を調整
            if (font_color == Color.clear)
            {
                font_color = Color.black;
            }
            sprite_.transform.localPosition = in_window_position;
            pop_panel_.depth = panel_depth;
            // The text panel sits one depth above the window panel, so the text draws over the
            // window.
            text_panel_.depth = panel_depth + 1;
            text_.color = font_color;
            text_.text = text;

            //行数に基づき表示を切り替える
            Optimization(window_size);
            

            //作成済みのポップアップにボタンを配置しても上手く表示されない為セッティング
            ok_button_.gameObject.SetActive(use_ok);
            ok_button_.SetDelegate(ok_method);
            // ok_button_ carries return_flag 1 and cancel_button_ carries 0.
            ok_button_.return_flag = 1;
            cancel_button_.gameObject.SetActive(use_cancel);
            cancel_button_.SetDelegate(cancel_method);
            cancel_button_.return_flag = 0;
            sprite_.gameObject.SetActive(true);
            //画像を書き換えた時にキチンとレイアウトを変える為
            cancel_button_.ui_sprite.MakePixelPerfect();
            ok_button_.ui_sprite.MakePixelPerfect();
        }

        /// <summary>
        /// 最適化
        /// </summary>
        /// <param name="window_size"></param>
        void Optimization(Vector2 window_size)
        {
            UISlider ui_slider = slider_.GetComponent<UISlider>();
            UIScrollView scroll_view = text_panel_.GetComponent<UIScrollView>();
                
            //ウインドウサイズを決定
            //初期化
            sprite_.width = (int)window_size.x;
            sprite_.height = (int)window_size.y;
            //画面サイズを代入
            text_.width = (int)window_size.x - 40;
            //行数取得
            text_.height = text_.fontSize * LineCount(text_.text);

            //入力した行数を計算し行数が画面からはみ出るかを調べる
            text_.transform.localPosition = Vector3.zero;
            float size = 0f;
            // Example for a 600x400 window and a font size of 30. Three lines give a height of 90,
            // which is under 250, so the panel is 110 tall and the slider is hidden. Ten lines
            // give 300, so the panel is capped at 250 and scrolling is enabled.
            if (text_.height < window_size.y - 150f)
            {
                size = text_.height + 20;
                slider_.gameObject.SetActive(false);
                ui_slider.enabled = false;
                scroll_view.enabled = false;
            }
            else
            {
                size = (float)window_size.y - 150f;
                slider_.gameObject.SetActive(true);
                ui_slider.enabled = true;
                scroll_view.enabled = true;
            }

            //テキストパネルパネルのサイズ変更
            text_panel_.SetRect(0f, 0f, text_.width, size);
            //強制的に描画範囲を決める
            text_panel_.baseClipRegion = new Vector4(0f, 0f, text_panel_.baseClipRegion.z, text_panel_.baseClipRegion.w);
            // Clears any scroll offset left over from a previous use of this pooled window.
            text_panel_.clipOffset = Vector2.zero;
            text_panel_.transform.localPosition = new Vector3(0f, 50f, 0f);

            //スライダーを含める座標修正
            slider_scroll_.height = (int)window_size.y - 150;
            // For a 600-wide window the slider sits at x 280, at the right edge of the text, and
            // at the panel's height of 50.
            slider_.localPosition = new Vector3((int)window_size.x / 2 - 20, text_panel_.transform.localPosition.y, 0f);
            //スライダーの初期座標
            ui_slider.value = 0f;

            //ボタンのグリッドの配置を修正
            grid_.transform.localPosition = new Vector3(0f, -window_size.y / 2f + 60f, 0f);
            //間隔を均等
            grid_.cellWidth = -(window_size.x / 2f - 20f);

            // With a 600x400 window the grid sits at y -140 with a cellWidth of -280. A negative
            // cellWidth places each later button 280 to the left of the one before.
            grid_.Reposition();
            grid_.enabled = true;

            //プレハブ指定しなかった時に勝手に動くのを防ぐ
            if (prefab_ == null)
            {
                return;
            }
            else
            {
                prefab_.transform.localPosition = new Vector3(0f, 50f, 0f);
            }
        }

        /// <summary>
        /// sortingOrder変更
        /// </summary>
        public void SetDepth(int depth, int sort_order)
        {
            // Each panel gets both a depth and a sorting order, with the text panel one above the
            // window panel in each.
            pop_panel_.depth = depth;
            text_panel_.depth = depth + 1;
            pop_panel_.sortingOrder = sort_order;
            text_panel_.sortingOrder = sort_order + 1;
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void Close()
        {
            // Clearing both delegates keeps the pooled instance from calling back into the
            // previous caller when it is reused.
            ok_button_.gameObject.SetActive(false);
            cancel_button_.gameObject.SetActive(false);
            sprite_.gameObject.SetActive(false);
            ok_button_.SetDelegate(null);
            cancel_button_.SetDelegate(null);
            GameSystem.popup_manager.Despawn(this.transform, PopupManager.PopupID.Default);
        }

        /// <summary>
        /// 入力された文字数から行数を計算します
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private int LineCount(string str)
        {
            //null行、改行の行を読み込まないため+1
            int line = 1;
            // Counts newlines from the end of the string. For example, "a\nb\nc" removes two tails
            // and returns 3. A string with no newline returns 1.
            while (str.LastIndexOf("\n") > 0)
            {
                int s = 0;
                s = str.LastIndexOf("\n");
                str = str.Remove(s);
                line++;
            }
            
            return line;
        }

        void OnDestory()
        {
            sprite_ = null;

            ok_button_ = null;

            cancel_button_ = null;

            ok_button_sprite_ = null;

            grid_ = null;

            text_ = null;

            text_panel_ = null;

            slider_ = null;

            slider_scroll_ = null;

            pop_panel_ = null;

            prefab_ = null;
        }
    }
}
