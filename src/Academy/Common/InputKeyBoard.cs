/*
 * Opens the touch-screen keyboard with the options in InputKeyBoardData and polls it every frame
 * while the component is enabled. Once the keyboard reports done or is no longer visible, text
 * that contains no surrogate characters goes to the result delegate. Other text sends an empty
 * string to the pictogram delegate, or to the result delegate when no pictogram delegate was
 * given. The component is disabled in Awake, enabled by InputStart and disabled again after
 * delivering, and OnDisable clears the delegates and UICamera.fallThrough.
 */
using System.Globalization;

using UnityEngine;

namespace Academy.Common
{
	//	文字入力クラス
	//	PC上での動作では標準のシステム backspace, enter, カーソル移動、主要記号などができません
	public class InputKeyBoard : MonoBehaviour 
	{
		/// 入力用キーボードクラス
		/// 
		TouchScreenKeyboard keyboard_;
		InputKeyBoardData keyboard_data_;


		/// デレゲート引数
		/// スタティックにしていない為、使う際はこのクラスを持つ実体を渡して下さい
		/// 
		DelegateResult delegate_result_;

		DelegateResult pictogram_;

		/// 入力ダイアログ表示
		/// in_kyeboard_data			:		キーボードオプション
		/// in_result_method			:		戻り値を返すデレゲート
		/// in_pictogram		:		絵文字が入力された時に呼ぶデレゲート
		public void InputStart( InputKeyBoardData in_kyeboard_data, DelegateResult in_result_method, DelegateResult in_pictogram = null )
		{
			keyboard_data_			=		in_kyeboard_data;
			delegate_result_		=		in_result_method;
			pictogram_				=		in_pictogram;

			keyboard_				=		TouchScreenKeyboard.Open( keyboard_data_.messge_text_,
				                                               			  keyboard_data_.keyboard_type_,
				                                               			  keyboard_data_.autocorrection_,
				                                               			  keyboard_data_.multiline_,
				                                               			  keyboard_data_.secure_,
				                                               			  keyboard_data_.alert_,
				                                               			  keyboard_data_.text_placeholder_ );

			// Making this object the fall-through target lets taps that no other object handles
			// reach OnClick here, which deactivates the keyboard.
			UICamera.fallThrough	=		gameObject;
			enabled					=		true;

		}


		/// 入力終了取得

		public bool is_cancel
		{
			// This is only valid after InputStart, because keyboard_ is unset before then.
			get{ return keyboard_.wasCanceled; }
		}

		/// ****************************************************************************
		private void KeyboardUpdate()
		{
			if ( keyboard_.done || !TouchScreenKeyboard.visible )
			{
				if ( IsCheckPictogram( keyboard_.text ) )
				{
					if ( null != delegate_result_ )
					{
						delegate_result_( keyboard_.text );
					}
				}
				else
				{
					if ( null != pictogram_ )
					{
						pictogram_( string.Empty );
					}
					else if(null != delegate_result_)
					{
						delegate_result_(string.Empty);
					}
				}


				// Only the result delegate is cleared here. Setting enabled to false runs
				// OnDisable, which clears the rest.
				delegate_result_ = null;
				enabled = false;
			}
		}

		bool IsCheckPictogram( string in_text )
		{
			//	LengthInTextElements 諸外国の文字は内部では文字単位では数えない為を利用する	
			//	例） 文字数　Length　ひらがな ５ 絵文字 ２
			//		 文字数　LengthInTextElements ひらがな ５ 絵文字 １
			StringInfo string_info = new StringInfo( in_text );
			// Combining sequences also make the two counts differ, so they are rejected the same
			// way as emoji.
			if ( string_info.LengthInTextElements != in_text.Length )
			{
				return false;
			}

			//	念のため、foreachで文字の判定
			foreach ( char check_char in in_text )
			{
				// This check catches lone surrogates, which count as their own text element and so
				// pass the length comparison.
				if ( char.IsSurrogate( check_char ) )
					return false;
			}

			Debug.Log( "***** LengthInTextElements : " + string_info.LengthInTextElements + " *****" );
			return true;
		}


		// デレゲート
		//	このクラスの実態を渡してメソッドの戻り値を渡す
		//	このクラスのメソッドを他クラスのUICameraで受け取る際にスタティックな受け口を用意する必要がある
		public delegate void DelegateResult( string in_result );


		/// 入力用オプションクラス
		/// 
		public class InputKeyBoardData
		{
			public string					messge_text_				=	string.Empty;	//	メッセージ
			public TouchScreenKeyboardType	keyboard_type_;				//				キーボード形状
			public bool						autocorrection_				=	true;			//	オートコレクト
			public bool						multiline_;					//				複数行入力するか
			public bool						secure_;					//				AndroidでPasswordタイプか
			public bool						alert_						=	false;
			public string					text_placeholder_			=	string.Empty;
		}

		void Awake()
		{
			// The component starts disabled so Update never reads keyboard_ before InputStart has
			// opened it.
			enabled = false;
		}

		void Update()
		{
			KeyboardUpdate();
		}

		void OnDisable()
		{
			delegate_result_		 = null;
			pictogram_				 = null;
			keyboard_data_			 = null;

			UICamera.fallThrough	 = null;
		}

		void OnClick()
		{
			keyboard_.active = false;
		}
	}
}
