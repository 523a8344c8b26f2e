/*
 * Bobs an icon up and down while this object is active. iTween runs endless 0.3-second tweens from
 * 0 to 1 and back again, chained through their oncomplete callbacks. Each tween value moves the
 * icon's y position, and disabling or destroying the object stops the tweens.
 */
using System.Collections;
using UnityEngine;

namespace Academy.Story
{
	public class StoryEnterIcon : MonoBehaviour
	{
		[SerializeField] private UISprite icon_ = null;

		/// <summary>アルファ値</summary>
		public float alpha
		{
			get
			{
				return icon_.alpha;
			}
			set
			{
				icon_.alpha = value;
			}
		}
		/// <summary>表示状態</summary>
		public bool visible
		{
			get
			{
				return gameObject.activeSelf;
			}
			set
			{
				gameObject.SetActive(value);
			}
		}

		/// <summary>フェードイン完了</summary>
		private void OnCompleteFadeIn()
		{
			Hashtable hash_table = new Hashtable();
			hash_table.Add("from", 0.0f);
			hash_table.Add("to", 1.0f);
			hash_table.Add("time", 0.3f);
			// iTween calls these methods by name on this object, so renaming them breaks the
			// cycle.
			hash_table.Add("onupdate", "OnUpdate");
			hash_table.Add("oncomplete", "OnCompleteFadeOut");
			iTween.ValueTo(gameObject, hash_table);
		}
		/// <summary>フェードアウト完了</summary>
		private void OnCompleteFadeOut()
		{
			Hashtable hash_table = new Hashtable();
			hash_table.Add("from", 1.0f);
			hash_table.Add("to", 0.0f);
			hash_table.Add("time", 0.3f);
			hash_table.Add("onupdate", "OnUpdate");
			hash_table.Add("oncomplete", "OnCompleteFadeIn");
			iTween.ValueTo(gameObject, hash_table);
		}
		/// <summary>更新</summary>
		private void OnUpdate(float value)
		{
			Vector3 pos = Vector3.zero;
			pos.x = icon_.transform.localPosition.x;
			// y is rebuilt from zero on each update: a value of 0 gives -3, 0.5 gives 0 and 1
			// gives +3. x is kept and z becomes 0.
			pos.y += 6.0f * (value - 0.5f);
			icon_.transform.localPosition = pos;
		}

		/// <summary>有効にされた時</summary>
		private void OnEnable()
		{
			// Places the icon at the bottom of its range before the first tween starts.
			OnUpdate(0.0f);
			OnCompleteFadeIn();
		}
		/// <summary>無効にされた時</summary>
		private void OnDisable()
		{
			iTween.Stop(gameObject);
		}
		/// <summary>終了時</summary>
		private void OnDestroy()
		{
			icon_ = null;

			if (gameObject != null)
			{
				iTween.Stop(gameObject);
			}
		}
	}
}
