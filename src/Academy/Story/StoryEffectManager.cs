/*
 * Builds story effect objects from one prefab. Each is parented under a shared root, reset to zero
 * position, identity rotation and unit scale, initialized with this manager and loaded with the
 * named effect template. It exposes three depth values and a public asset bundle table. When
 * disabled it unloads every bundle in that table and destroys each effect in its own list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Academy.Story 
{
	// エフェクトマネージャ.
	public class StoryEffectManager : MonoBehaviour
	{
		[SerializeField]
		private Transform effect_parent_ = null;
		[SerializeField]
		private StoryEffectObject prefab_ = null;
		[SerializeField]
		private List<Transform> effects_ = null;
		[SerializeField]
		private int depth_forefront_ = 3010;	// バトルでも使える画像のための最前面.
		[SerializeField]
		private int depth_front_ = 3008;
		[SerializeField]
		private int depth_back_ = 3000;

		// プロパティ.
		public Transform effect_root { get { return effect_parent_; } }
		public int depth_forefront { get { return depth_forefront_; } }
		public int depth_front { get { return depth_front_; } }
		public int depth_back { get { return depth_back_; } }

		private List<StoryEffectObject> effect_list_ = new List<StoryEffectObject>();

		public Dictionary<string, AssetBundle> asset_bundle_list_ = new Dictionary<string, AssetBundle>();

		//!< エフェクトのオブジェクトを生成する.
		public StoryEffectObject CreateEffect(string target_effect_name)
		{
			StoryEffectObject obj = null;
			
			// 名前が一致したエフェクトを取得する.
			Transform target_effect = GetEffect(target_effect_name);

			// エフェクトの初期化処理（キャラクターの生成やレイヤの割り当てなどを行う）.
			obj = GameObject.Instantiate(prefab_) as StoryEffectObject;
			// The instance is deactivated before parenting and initialization.
			obj.gameObject.SetActive(false);

			Transform obj_transform = obj.transform;
			obj_transform.parent = effect_parent_;
			obj_transform.localPosition = Vector3.zero;
			obj_transform.localRotation = Quaternion.identity;
			obj_transform.localScale = Vector3.one;

			obj.Initialize(this);
			
			// エフェクト情報の読み込み.
			obj.LoadEffect(target_effect_name, target_effect);
			
			return obj;
		}

		//!< ファイルの名称からエフェクトの取得.
		private Transform GetEffect(string target_effect_name)
		{
			Transform ret_effect = null;
			// The first exact name match wins and null entries are skipped.
			foreach(Transform effect in effects_)
			{
				if(effect != null && effect.name == target_effect_name)
				{
					ret_effect = effect;
					break;
				}
			}

			return ret_effect;
		}

		public void OnDestroy()
		{
			effect_parent_ = null;
			prefab_ = null;
			effects_.Clear();
		}

		private void OnDisable()
		{
			foreach(AssetBundle asset in asset_bundle_list_.Values)
			{
				// Unload(true) also destroys objects loaded from each bundle.
				asset.Unload(true);	// 空の状態のアセットバンドルを開放.
			}

			asset_bundle_list_.Clear();


			foreach(StoryEffectObject effect in effect_list_)
			{
				if(effect != null)
				{
					Destroy(effect.gameObject);
				}
			}

			effect_list_.Clear();
		}
	} // class StoryEffectManager.
} // namespace Story.
