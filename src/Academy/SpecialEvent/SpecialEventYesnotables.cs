/*
 * Manages a modal yes/no dialog. Initialize gives the OK button flag 1 and the cancel button flag
 * 0, routes both to one handler, and hides the object. Setup stores the callback and background
 * type, then shows the object. A button press passes its flag to the callback and hides the object
 * again. is_busy is simply whether the object is active, so it is true from Setup until a button
 * is pressed.
 */
using UnityEngine;
using Academy;
using Academy.UI;

namespace Academy.SpecialEvent
{
	/// <summary>
	/// イエス・ノータブルの管理
	/// </summary>
	public class SpecialEventYesnotables : MonoBehaviour
	{
        // 背景のタイプ
        public enum BackType
        {
            /// <summary>
            /// Pop is 0 and Black is 1. Default is an alias that has the same value as Pop.
            /// </summary>
            kBackTypePop = 0,
            kBackTypeBlack,
            kBackTypeDefault = kBackTypePop,
        }

        [System.Serializable]
        private struct BackObject
        {
            public UISprite back_sprite_;
            public Transform button_pos_base_trans_;
        }

        // パネル・ボタン
        [SerializeField] private UIPanel panel_ = null;
        [SerializeField] private DecisionButton ok_button_ = null;
        [SerializeField] private DecisionButton cancel_button_ = null;

        // 保存
        Transform ok_parent_trans_;
        Transform cancel_parent_trans_;

        // パーツ
		GameObject now_amethyst_parent_obj_ = null;						// 現在の所持数開始位置
        GameObject use_amethyst_parent_obj_ = null;                     // 消費数の開始位置

        // ボタン
        ButtonTemplate.DelegateFlag callback_button_ = null;

        // 背景
        private BackType current_back_type_ = BackType.kBackTypeDefault;

        /// <summary>
        /// ビジー状態
        /// </summary>
        public bool is_busy { get { return(gameObject.activeSelf); } }

        /// <summary>
        /// 深度
        /// </summary>
        public int panel_depth { get { return(panel_.depth); } set { panel_.depth = value; } }

        
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // ボタンの情報を設定
            ok_button_.return_flag = 1;
            // These flag values are what the Setup callback receives.
            cancel_button_.return_flag = 0;
			ok_button_.SetDelegate(OnButton);
			cancel_button_.SetDelegate(OnButton);
			
			ok_parent_trans_ = ok_button_.transform.parent;
			// Stores each button's parent at initialization.
			cancel_parent_trans_ = cancel_button_.transform.parent;
			
			// 一時停止
			gameObject.SetActive(false);
		}

        /// <summary>
        /// ボタン
        /// </summary>
        /// <param name="f"></param>
        private void OnButton(int f)
        {
            // The callback runs while the dialog is still active. If it calls Setup again, the
            // SetActive(false) that follows hides the new dialog.
            if(callback_button_ != null) { callback_button_(f); }
		    gameObject.SetActive(false);
	    }

		/// <summary>
		/// セットアップ
		/// </summary>
		/// <param name="reverse"></param>
		/// <param name="back_type"></param>
		/// <param name="callback"></param>
		public void Setup(bool reverse, int back_type, ButtonTemplate.DelegateFlag callback)
		{
            // 保存
            callback_button_ = callback;

            // The int is cast without a range check, so values outside the enum are stored as
            // given.
            current_back_type_ = (BackType)back_type;

            gameObject.SetActive(true);
		}

        /// <summary>
        /// 解放
        /// </summary>
        public void Release()
        {
			// Delegates are cleared before the button references are dropped, while the buttons
			// can still be reached.
			ok_button_.DelegateClear();
			cancel_button_.DelegateClear();
			
			// インスペクタから内包しているので、
			// 都度解放しない
			panel_ = null;
			ok_button_ = null;
			cancel_button_ = null;

			ok_parent_trans_ = null;
			cancel_parent_trans_ = null;

            now_amethyst_parent_obj_ = null;
            use_amethyst_parent_obj_ = null;
            callback_button_ = null;
		}

	}
}
