using UnityEngine;

namespace Academy.Common
{
	/// <summary>
	/// UILabel不随オブジェクト.
	/// </summary>
	public class UiLabelSet : MonoBehaviour
	{
		#region Serialize

		// UiLabel
		[SerializeField] private GameObject label_object_;

		// UiLabel
		private UILabel ui_label_;

		// UiWidget
		private UIWidget ui_widget_;

		#endregion Serialize

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialization()
		{
			// Lookups are cached, so repeated calls are cheap; label_object_ must be assigned in
			// the inspector.
			if ( ui_label_ == null )
			{
				ui_label_ = label_object_.GetComponent<UILabel>();
			} // if

			if ( ui_widget_ == null )
			{
				ui_widget_ = label_object_.GetComponent<UIWidget>();
			} // if
		} // method

		/// <summary>
		/// テキスト設定
		/// </summary>
		public void LabelTextSet( string text )
		{
			// All setters require Initialization first, otherwise the cached references are null.
			ui_label_.text = text;
		} // method

		/// <summary>
		/// フォントサイズ設定.
		/// </summary>
		public void LabelFontSizeSet( int size )
		{
			ui_label_.fontSize = size;
		} // method

		/// <summary>
		/// フォントカラー設定.
		/// </summary>
		public void LabelFontColorSet( Color color )
		{
			ui_label_.color = color;
		} // method

		/// <summary>
		/// フォントアライメント設定.
		/// </summary>
		public void LabelAlignmentSet( NGUIText.Alignment alignment )
		{
			ui_label_.alignment = alignment;
		} // method

		/// <summary>
		/// ラベル表示領域設定
		/// </summary>
		public void LabelWidgetSet( int width, int height )
		{
			// The label and widget come from the same object, so these sizes set the label's own
			// area.
			ui_widget_.width = width;
			ui_widget_.height = height;
		} // method
	} // class
} // namespace
