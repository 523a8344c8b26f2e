using UnityEngine;

namespace Academy
{
	/// <summary>
	/// Frend code.
	/// </summary>
	public class FrendCode : MonoBehaviour
	{
		/// <summary>
		/// UIラベル(ID).
		/// </summary>
		[SerializeField]
		private UILabel id_label_;
		
		/// <summary>
		/// コードのラベル.
		/// </summary>
		private UILabel label;
		
		
		
		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{
			label = GetComponent<UILabel>();
		}

		void OnEnable()
		{
			// Without a UILabel on this object, only the ID label gets cleared.
			if(label == null)
			{
				id_label_.text = string.Empty;
				return;
			}

			// A null code blanks both labels. An empty code still shows the "ID" text beside empty
			// text.
			if(GameConfig.game_config_data.frend_code == null)
			{
				label.text = string.Empty;
				id_label_.text = string.Empty;
			}
			else
			{
				label.text = GameConfig.game_config_data.frend_code;
				id_label_.text = "ID";
			}
		}
	}
}
