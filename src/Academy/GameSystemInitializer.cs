/*
 * Sets up each scene: Awake makes sure GameSystem exists, waits for the scene's atlas manager to
 * finish when one is assigned, then hands this object's settings to LoadInstance and destroys
 * itself.
 */
using UnityEngine;
using System.Collections;

/// <summary>GameSystem初期化クラス</summary>
namespace Academy
{
	///<summary>GameSystem初期化</summary>
	/// <remarks>GameSystemクラスはここを経由して使用します。</remarks>
	public class GameSystemInitializer : MonoBehaviour
	{
		///<summary>ランチャー利用の有無</summary>
		[SerializeField]
		private bool use_launcher_;

		///<summary>画面内にヘッダーを持つ場合の破棄設定</summary>
		[SerializeField]
		private bool destroy_header_;

		///<summary>UIのルートアンカー</summary>
		[SerializeField]
		private Transform ui_root_;

		///<summary>シーンコントローラ</summary>
		[SerializeField]
		private Common.SceneControllerBase scene_controller_;

		/// <summary>Atlasのマネージャ</summary>
		[SerializeField]
		SceneAtlasManager atlas_manager_;
		
		///<summary>Managerの生成と管理</summary>
		private void Awake ()
		{
			GameSystem.Initialize();

			if( atlas_manager_ != null )
			{
				StartCoroutine( LoadAtlasManager() );
				return;
			}
			
			OnLoadComplete();
		}

		/// <summary>AtlasManagerの準備完了を待つ</summary>
		IEnumerator LoadAtlasManager()
		{
			// Checked once per frame; if the atlas manager is destroyed while waiting, the loop
			// ends and loading goes on anyway.
			while( atlas_manager_ != null && atlas_manager_.is_complete == false )
			{
				yield return 0;
			}
			
			OnLoadComplete();
		}
		
		/// <summary>GameSystemの準備完了後の処理</summary>
		void OnLoadComplete()
		{
			// Initialize in Awake has ensured instance exists by the time this runs.
			GameSystem.instance.LoadInstance( use_launcher_, ui_root_, scene_controller_, destroy_header_ );
			//不要なので削除
			Destroy( gameObject );
		}
	}
}
