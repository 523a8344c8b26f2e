/*
 * Moves the level-up sprite up 50 units over one second with an ease-out curve and destroys it
 * when the move ends. PopStart also sets the sprite's draw depth.
 */
using System.Collections;
using UnityEngine;

namespace Academy {
	namespace UI {
		public class LevelUpPop : MonoBehaviour {
			public void PopStart(int depth){
				transform.GetComponent<UISprite>().depth = depth;

				Vector3 vector = transform.localPosition;
				Hashtable hashtable = new Hashtable();
				hashtable.Add("y", vector.y + 50.0f);
				hashtable.Add("a", 0);

				hashtable.Add("time", 1);
				hashtable.Add("islocal", true);
				// iTween calls End on this object by name when the move finishes.
				hashtable.Add("oncomplete", "End");
				hashtable.Add("oncompletetarget", this.gameObject);
				hashtable.Add("easetype", iTween.EaseType.easeOutQuad);

				iTween.MoveTo(this.gameObject, hashtable);
			}

			//! I—¹
			private void End() {
				Destroy(this.gameObject);
			}

		}
	}
}
