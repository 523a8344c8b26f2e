/*
 * Loads one story effect prefab under this object and keeps it hidden until Play. The prefab comes
 * either from cloning a given Transform or from an asset bundle cached on the manager; once loaded
 * it is scaled and given an end-of-animation watcher. Initialize must supply the manager first,
 * because the load coroutine waits frame by frame until manager_ is set. is_loading stays true
 * until OnLoadCompletedTexture finishes, and playing mirrors the flag kept by the attached
 * StoryEffectOnEndAnimation. Play, Pause, Hide, LoopEnd and SetDepth then act on the loaded effect
 * and its Animator.
 */
using System.Collections;
using UnityEngine;
using Academy.Common;

namespace Academy.Story
{
	/// <summary>ストーリー演出オブジェクト</summary>
	public class StoryEffectObject : MonoBehaviour
	{
		/// <summary>管理クラス</summary>
		private StoryEffectManager manager_ = null;
        /// <summary>Animator</summary>
        private Animator animator_ = null;
        /// <summary>演出オブジェクト</summary>
        private GameObject effect_game_object_ = null;
        /// <summary>演出Transform</summary>
        private Transform effect_transform_ = null;
        /// <summary>The transform_.</summary>
        private Transform transform_ = null;
		/// <summary>The effect_depth_.</summary>
		private EffectDepthSet effect_depth_ = null;
		/// <summary>
		/// Watcher added to the loaded effect in SetupOnEndAnimation; it is null until the first
		/// load completes, so playing reads false before then.
		/// </summary>
		private StoryEffectOnEndAnimation on_end_callback_ = null;

		/// <summary>読み込み済み</summary>
		private bool exist_effect_ = false;
		/// <summary>ロード中</summary>
		public bool is_loading { get { return !exist_effect_; } }
		/// <summary>再生中</summary>
		public bool playing { get { return on_end_callback_ == null ? false : on_end_callback_.playing_; } }

		/// <summary>エフェクトを読み込む</summary>
		public void LoadEffect(string filename, Transform target)
		{
			// The object is activated before the coroutine starts, since Unity cannot start a
			// coroutine on an inactive GameObject.
			gameObject.SetActive(true);
			StartCoroutine(LoadTextureCoroutine(filename, target));
		}

		/// <summary>読み込みコルーチン</summary>
        private IEnumerator LoadTextureCoroutine(string filename, Transform target)
        {
			// Marks loading again, so is_loading is also true during a reload.
			exist_effect_ = false;

			// Spins until Initialize supplies the manager, since both the bundle cache and the
			// depth values are read from it.
			while (manager_ == null)
			{
				yield return 0;
			}

			// A supplied template takes priority: it is cloned directly and the filename is not
			// used at all.
			if (target != null)
			{
				Transform effect = Instantiate(target) as Transform;
				effect.parent = transform_;
				effect.localPosition = Vector3.zero;
				effect.localRotation = Quaternion.identity;
				OnLoadCompletedTexture(effect.gameObject);

				yield break;
			}

			yield return StartCoroutine(LoadEffectAssetBundle(filename, target));
        }
		/// <summary>エフェクトのAsset Bundleから読み込む</summary>
		private IEnumerator LoadEffectAssetBundle(string filename, Transform target)
		{
			// The container name is chosen by substring of filename, tested in order: battle, then
			// story, then event. For example, a name containing "story" gives "Story_Android.cpk".
			// A name matching none keeps the template text unchanged.
			string cpk_name = "***_Android.cpk";
			if (filename.Contains("battle"))
			{
				cpk_name = "BattleEffectsANDROID.cpk";
			}
			else if (filename.Contains("story"))
			{
				cpk_name = cpk_name.Replace("***", "Story");
			}
			else if (filename.Contains("event"))
			{
				cpk_name = cpk_name.Replace("***", "SpecialEvent");
			}

			// アセットバンドルの読込
			while (!manager_.asset_bundle_list_.ContainsKey(filename))
			{
				// Repeats until the callback has stored a bundle under filename; the bundle stays
				// cached on the manager, so later effects with the same filename skip this loop.
				yield return StartCoroutine(EffectForAssetBundle.LoadAssetBundle(GameSystem.binder, this, cpk_name, filename,
																				 (AssetBundle ab) =>
																				 {
					manager_.asset_bundle_list_[filename] = ab;
				}
				));
			}
			// プレハブを展開
			AssetBundleRequest request_asset = manager_.asset_bundle_list_[filename].LoadAssetAsync(filename + ".prefab");
			// Polls the async request once per frame until the prefab asset is available.
			while (!request_asset.isDone)
			{
				yield return 0;
			}
			GameObject obj = Instantiate(request_asset.asset) as GameObject;
			// プレハブをロードし終わったので解放する
			request_asset = null;

			// Parented to this object with zero local position and identity rotation, the same as
			// the cloned-template path.
			Transform trans = obj.transform;
			trans.parent = transform_;
			trans.localPosition = Vector3.zero;
			trans.localRotation = Quaternion.identity;
			OnLoadCompletedTexture(obj);
		}

		/// <summary>読み込み完了した時</summary>
        private void OnLoadCompletedTexture(GameObject obj)
        {
			// Shared finishing step for both load paths; it renames this object to include the
			// loaded effect's name.
			name = "Effect : " + obj.name;

            effect_game_object_ = obj;

			effect_transform_ = obj.transform;
            // The effect must have a direct child named body carrying an Animator; Play, Pause and
            // LoopEnd all drive that Animator.
            animator_ = effect_transform_.FindChild("body").GetComponent<Animator>();

			// スケール調整
			float effect_scale = 1.0f / transform_.lossyScale.x;
			// Cancels this object's world scale along x so the effect keeps unit world size; e.g.
			// a lossyScale.x of 0.5 gives a local scale of 2 on every axis.
			effect_transform_.localScale = Vector3.one * effect_scale;

			// Must run after animator_ and effect_game_object_ are set, since it copies both onto
			// the watcher.
			SetupOnEndAnimation();

			// Depth is set from the manager's back value only when the loaded effect carries no
			// depth component of its own.
			if (effect_transform_.GetComponent<EffectDepthSet>() == null)
			{
				SetDepth(0);
			}

            // Leaves the effect hidden after loading; it appears only once Play is called.
            Hide();

			gameObject.SetActive(true);

			// Set last, so is_loading turns false only after every field above is ready.
			exist_effect_ = true;
        }

		/// <summary>再生</summary>
        public void Play()
        {
			// Hiding first deactivates the effect, so the activation below fires the watcher's
			// OnEnable and restarts its timing from the current state.
			Hide();
			Pause(false);

			effect_game_object_.SetActive(true);
        }
		/// <summary>再生・ポーズ切り替え</summary>
        public void Pause(bool pause)
        {
            if (animator_ != null)
            {
                // Pausing works by disabling the Animator, and the watcher's countdown also stops
                // while it is disabled.
                animator_.enabled = !pause;
            }
        }
		/// <summary>非表示</summary>
        public void Hide()
        {
            if (effect_game_object_ != null)
            {
                effect_game_object_.SetActive(false);
            }

			// Runs after deactivation; OnEndAnimation only logs when playing is still true.
			OnEndAnimation();
        }

		/// <summary>ループ終了</summary>
		public void LoopEnd()
		{
			if (effect_game_object_ != null)
			{
				// Sets the LoopEnd trigger on the effect's Animator; its effect depends on that
				// Animator's controller.
				animator_.SetTrigger("LoopEnd");
			}
		}

		/// <summary>表示深度つける</summary>
		public void SetDepth(int queue_index)
        {
			if (effect_game_object_ != null)
			{
				// Maps 0, 1 and 2 to the manager's back, front and forefront depths; any other
				// value falls back to back.
				switch (queue_index)
				{
					case 0:
						effect_depth_.ReSetQueue(manager_.depth_back);
						break;
					case 1:
						effect_depth_.ReSetQueue(manager_.depth_front);
						break;
					case 2:
						effect_depth_.ReSetQueue(manager_.depth_forefront);
						break;
					default:
						effect_depth_.ReSetQueue(manager_.depth_back);
						break;
				}
			}
		}

		/// <summary>
		/// Adds the watcher only once per object; later calls only refresh its Animator and effect
		/// references.
		/// </summary>
		private void SetupOnEndAnimation()
		{
			if (on_end_callback_ == null)
			{
				on_end_callback_ = effect_game_object_.AddComponent<StoryEffectOnEndAnimation>();
				on_end_callback_.parent_ = this;
			}
			on_end_callback_.animator_ = animator_;
			on_end_callback_.effect_game_object_ = effect_game_object_;
		}

		/// <summary>演出終了</summary>
		public void OnEndAnimation()
		{
			if (playing)	// 直前まで再生中だった
			{
				Debug.Log("OnEndAnimation!");
			}
		}

		/// <summary>初期化</summary>
		public void Initialize(StoryEffectManager manager)
		{
			// Only the first call takes effect; later calls with another manager are ignored.
			if (manager_ == null)
			{
				manager_ = manager;
				transform_ = transform;
				// The depth component is read from this object, not from the loaded effect.
				effect_depth_ = GetComponent<EffectDepthSet>();
			}
		}
		/// <summary>解放 : MonoBehaviour</summary>
		private void OnDestroy()
		{
			// The loaded effect is destroyed together with this object, and the references are
			// then cleared.
			if (effect_game_object_ != null)
			{
				Destroy(effect_game_object_);
			}

			manager_ = null;
			animator_ = null;
			effect_game_object_ = null;
			effect_transform_ = null;
			transform_ = null;
			effect_depth_ = null;
			on_end_callback_ = null;
		}
	}
}
