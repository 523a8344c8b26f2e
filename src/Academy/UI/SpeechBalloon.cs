/*
 * A speech balloon that pops open and shrinks closed with iTween. Open with a message sets the
 * text and body size and marks the message as set, so Start leaves it alone. Both forms of Open
 * reset the scale, activate the object and scale it up from zero.
 */
using UnityEngine;
using System.Collections;

namespace Academy.UI
{
	public class SpeechBalloon : MonoBehaviour
	{
		//吹き出し本体
		[SerializeField]
		private UISprite balloon_base_;
		//吹き出し先端
		[SerializeField]
		private UISprite balloon_name_;
		//本文
		[SerializeField]
		private UILabel message_label_;
		//本文が設定済みか
		private bool has_message_;
		
		/*！
        初期化関数。
        
		本文と吹き出し本体の大きさを指定して開く
        */
		public void Open(string in_message, int in_from_width, int in_from_height, System.Action in_end = null)
		{
			message_label_.text = in_message;
			has_message_ = true;
			balloon_name_.MakePixelPerfect();
			balloon_base_.SetDimensions( in_from_width ,in_from_height );

			// has_message_ is set before the animated Open, so a Start that runs later does not
			// clear the text that was just given.
			Open();
		}
		
		private void Initialize()
		{
			message_label_.text = string.Empty;
		}
		public void Open()
		{
			transform.localScale = Vector3.one;
			
			// このオブジェクトを有効にする
			gameObject.SetActive(true);


			// 風船演出用 iTweenパラメータ
			Hashtable in_hash = new Hashtable();
			in_hash.Clear();
			in_hash.Add("islocal", true);
			in_hash.Add("scale", Vector3.zero);
			in_hash.Add("time", 0.5f);			// 時間
			in_hash.Add("easetype", iTween.EaseType.easeOutQuint);
			// ScaleFrom animates from the given scale back to the current one. Here that means 0
			// to 1 over 0.5 seconds.
			iTween.ScaleFrom(gameObject, in_hash);
		}
		
		public void Close()
		{
			// The scale is set to zero first, so ScaleFrom shrinks the balloon from 1 to 0 over
			// 0.2 seconds. The object stays active at scale zero.
			transform.localScale = Vector3.zero;
			
			// 風船演出用 iTweenパラメータ
			Hashtable in_hash = new Hashtable();
			in_hash.Clear();
			in_hash.Add("islocal", true);
			in_hash.Add("scale", Vector3.one);
			in_hash.Add("time", 0.2f);			// 時間
			in_hash.Add("easetype", iTween.EaseType.easeOutQuint);
			iTween.ScaleFrom(gameObject, in_hash);
		}
		
		private void Start()
		{
			// Start clears the text unless Open has already set a message.
			if (!has_message_)
			{
				Initialize();
			}
		}
	}
}
