using System.Collections.Generic;
using System.Linq;

namespace Academy
{
	public partial class CharacterIconBindLoad : UnityEngine.MonoBehaviour
	{
		public System.Collections.IEnumerator SetCRI(System.Action in_end = null)
		{
			List<string> key_name_list = new List<string>()
			{
				"name_l",
				"name_r",
			};

			// Pairs each key with its index so the last entry can be recognised and receive the
			// completion callback.
			var ei =  key_name_list.Select((value, index) => new { value, index }).GetEnumerator();
			while(ei.MoveNext())
			{
				int i = ei.Current.index;
				string key_name = ei.Current.value;

				// Only the last icon passes in_end, so the callback runs once, after every earlier
				// icon load has been awaited.
				bool is_end = (ei.Current.index == (key_name_list.Count - 1)) ? true : false;

				this.ui_info[i].cri_bind = new CRI.BindModule(this.cri_cue);

				// A missing name or avatar skips the load, but the last slot still calls in_end so
				// the caller is not left waiting.
				if ((this.icon_name != null) && (this.avatar_data[i] != null))
				{
					this.ui_info[i].cri_bind.id = string.Format("{0}_{1}", this.icon_name, key_name);

					if (is_end)
					{
						yield return StartCoroutine(UpdateIcon(
							this.avatar_data[i],
							this.ui_info[i].icon,
							this.ui_info[i].cri_bind,
							in_end
						));
					}
					else
					{
						yield return StartCoroutine(UpdateIcon(
							this.avatar_data[i],
							this.ui_info[i].icon,
							this.ui_info[i].cri_bind
						));
					}
				} else {
					if (is_end && in_end != null)
					{
						in_end();
					}
				}
			}
		}
	}
}
