using UnityEngine;

/*
UIScrollBarのセットアップ
実行すると以下のチェックが行われます。

・親にUIScrollView関連のコンポーネントが設定されているか
・UIScrollBarにThumb、Backgroundオブジェクトが指定されているか
・UIScrollBarに指定されているオブジェクト（自分、Thumb、Background）にBoxColliderが付いているか

足りないコンポーネントがあれば自動的にセットしてくれます
ScrollBarが指定されていない場合は処理をしません

添付したオブジェクトに実行する場合は、Startで値入れタイミングの処理が動かないのか、位置調整が動きません

*/

namespace Academy.UI
{
	public class ScrollBarSetup : MonoBehaviour
	{
		
		bool is_started = false;

		void Update()
		{
			// The flag makes Setup run only once, on the first frame this object updates.
			if (!is_started) { is_started = true; Setup(); }
		}
		
		public void Setup()
		{
			GameObject g = gameObject;
			bool horizontal_flag = true;
			
			UIScrollView scroll_view = g.GetComponent<UIScrollView>();
			if (scroll_view == null)
			{
				Debug.LogWarning("UIScrollView is null.", g);
				return;
			}
			
			UIProgressBar bar;
			// The vertical bar wins when both exist. Note that horizontal_flag is true for the
			// vertical bar and false for the horizontal one.
			if (scroll_view.verticalScrollBar != null)
			{
				bar = scroll_view.verticalScrollBar;
				horizontal_flag = true;
			} else if (scroll_view.horizontalScrollBar != null)
			{
				bar = scroll_view.horizontalScrollBar;
				horizontal_flag = false;
			}
			else
			{
				Debug.LogWarning("ScrollBar is null.", g); return;
			}
			
			GameObject foreground_object = null;
			// The thumb is preferred as the foreground. If there is no thumb, foregroundWidget is
			// used instead.
			if (bar.thumb != null)
			{
				foreground_object = bar.thumb.gameObject;
			} else if (bar.foregroundWidget != null)
			{
				foreground_object = bar.foregroundWidget.gameObject;
			}
			
			if (foreground_object == null)
			{
				Debug.LogWarning("Foreground object is null.", g); return;
			}
			
			GameObject background_object = null;
			if (bar.backgroundWidget != null)
			{
				background_object = bar.backgroundWidget.gameObject;
			}
			if (background_object == null)
			{
				Debug.LogWarning("Background object is null.", g); return;
			}

			// If the foreground step fails, the background is never processed.
			if (!SetBarWidget(foreground_object)) { return; }
			if (!SetBarWidget(background_object)) { return; }
			
			if (bar.foregroundWidget == null)
			{
				GameObject fore = new GameObject("Fore(dummy)");
				fore.transform.parent = background_object.transform.parent;
				fore.transform.position = background_object.transform.position;
				fore.transform.localScale = background_object.transform.localScale;
				UIWidget fore_widget = fore.AddComponent<UIWidget>();
				
				UISprite background_sprite = background_object.GetComponent<UISprite>();
				if (background_sprite == null)
				{
					Debug.LogWarning("Background sprite is null.", background_object); return;
				}
				
				if (horizontal_flag)
				{
					fore_widget.SetDimensions(background_sprite.width, background_sprite.height - 80);
				}
				else
				{
					fore_widget.SetDimensions(background_sprite.width - 80, background_sprite.height);
				}
				
				fore_widget.enabled = false;
				fore_widget.gameObject.SetActive(false);
				
				bar.foregroundWidget = fore_widget;
			} 
			
			// The scroll view is switched off while the bar receives OnStart, and switched back on
			// afterwards. The message is only sent when the bar is active in the hierarchy.
			scroll_view.enabled = false;
			
			if (bar.gameObject.activeInHierarchy)
			{
				bar.SendMessage("OnStart", SendMessageOptions.DontRequireReceiver);
			}
			
			scroll_view.enabled = true;
			
		}
		
		/// <summary>
		/// Adds a trigger BoxCollider sized to the object's UISprite when no collider exists, and
		/// returns false only if that sprite is missing. An existing collider is left as it is. A
		/// UIEventListener is always ensured.
		/// </summary>
		bool SetBarWidget(GameObject g)
		{
			BoxCollider box = g.GetComponent<BoxCollider>();
			if (box == null)
			{
				box = g.AddComponent<BoxCollider>();
				box.isTrigger = true;
				
				UISprite sprite = g.GetComponent<UISprite>();
				if (sprite == null)
				{
					Debug.LogWarning("Sprite is null.", g); return false;
				}
				box.size = new Vector3(sprite.width, sprite.height);
			}
			
			UIEventListener event_listener = g.GetComponent<UIEventListener>();
			if (event_listener == null) { event_listener = g.AddComponent<UIEventListener>(); }

			int scene_id = GameSystem.scene_manager.current_scene_id;
			
			// A ButtonTemplate is added only in the Shop scene; other scenes get just the collider
			// and listener.
			if( scene_id != (int)Academy.Common.SceneName.Shop )
			{
				return true;
			}
			
			ButtonTemplate button = g.GetComponent<ButtonTemplate>();
			if (button == null) { button = g.AddComponent<ButtonTemplate>(); }

			return true;
		}
	}
}
