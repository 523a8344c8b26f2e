/*
 * Shows a friend card's avatar texture enlarged in a scrollable panel over a black backdrop, and
 * closes it when its button is pressed. Initialize must run first to wire that button to
 * ZoomAvaterClose. Opening raises the button layer and the backdrop and closing lowers both, so
 * each open should be followed by exactly one close.
 */
using UnityEngine;
using Academy.UI;

namespace Academy
{
	namespace MyRoom
	{
		/// <summary>
		/// ユーザー・プロフィールダイアログへ表示するフレンドカードのアバターを、拡大して表示する
		/// </summary>
		public class MyRoomZoomAvater : MonoBehaviour
		{
			/// <summary>
			/// アバター
			/// </summary>
			[SerializeField] private UITexture				zoom_avater_tex_;
			/// <summary>
			/// オブジェクト
			/// </summary>
			[SerializeField] private GameObject				zoom_avater_obj_;
			/// <summary>
			/// ボタン
			/// </summary>
			[SerializeField] private ButtonTemplate			avater_button_;
			/// <summary>
			/// スクロールビュー
			/// </summary>
			[SerializeField] private UIScrollView			zoom_scroll_view_;
			/// <summary>
			/// パネル
			/// </summary>
			[SerializeField] private UIPanel				zoom_panel_;
			/// <summary>
			/// デリゲート
			/// </summary>
			private ButtonTemplate.DelegateFlag				end_delegate_;

			/// <summary>
			///初期化
			/// </summary>
			public void Initialize()
			{
				avater_button_.SetDelegate(ZoomAvaterClose);
			}
			/// <summary>
			///拡大表示
			/// </summary>
			public void ZoomAvaterActive( UITexture avater_tex, ButtonTemplate.DelegateFlag end_delegate = null )
			{
				GameSystem.button_controller.NextLayer();
				GameSystem.fade_controller.BackOn( FadeController.BackType.kBlack,0,299, 0.7f );
				zoom_panel_.clipOffset = Vector2.zero;
				transform.localPosition = Vector3.zero;
				// Clip offset, position and a drag amount of 0.5 on both axes put the view back at
				// the middle; closing does the same, so the next open starts centered.
				zoom_scroll_view_.SetDragAmount(0.5f, 0.5f, false);

				zoom_avater_obj_.SetActive(true);
				zoom_avater_tex_.mainTexture = avater_tex.mainTexture;
				// MakePixelPerfect sizes the widget to the texture's pixels; the 1.3 scale then
				// enlarges it by 30 percent.
				zoom_avater_tex_.MakePixelPerfect();
				zoom_avater_obj_.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);	//アバターサイズを調整

				this.end_delegate_ = end_delegate;
			}
			/// <summary>
			///拡大非表示
			/// </summary>
			private void ZoomAvaterClose(int flag)
			{
				zoom_panel_.clipOffset = Vector2.zero;
				transform.localPosition = Vector3.zero;
				zoom_scroll_view_.SetDragAmount(0.5f, 0.5f, false);

				GameSystem.button_controller.BackLayer();
				GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
				zoom_avater_obj_.SetActive(false);
				// The delegate fires with 0 once per open and is then cleared, so a later close
				// without a new delegate calls nothing.
				if(end_delegate_ != null)end_delegate_(0);
				end_delegate_=null;
			}
		}
	}
}
