/*
 * Coroutines load an asset bundle from a CPK bound through CRI.BindModule, then load a prefab out
 * of that bundle, handing each result to a callback. stack_count counts loads in progress: it
 * rises on entry and falls only after the callback returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Academy.Common
{
	public static class EffectForAssetBundle
	{
		public static int stack_count { get; private set; }


		public static IEnumerator LoadAssetBundle(CRI.BindModule binder, MonoBehaviour mono, string bind_name, string bundle_path, Action<AssetBundle> callback)
		{
			stack_count++;

			string path = CRI.BindModule.installTargetPath;
			yield return mono.StartCoroutine(binder.BindCpk(mono, path, bind_name, false));

			yield return mono.StartCoroutine(binder.LoadFile(mono, bundle_path));

			var bytes = binder.load_files[bundle_path];

			var request_bundle = AssetBundle.CreateFromMemory(bytes);
			while (!request_bundle.isDone) { yield return 0; }

			callback(request_bundle.assetBundle);

			request_bundle = null;

			bytes = null;

			stack_count--;
		}

		public static IEnumerator LoadPrefabFromAssetBundle(AssetBundle ab, MonoBehaviour mono, string prefab_name, Action<GameObject> callback)
		{
			stack_count++;

			var request_asset = ab.LoadAssetAsync(prefab_name + ".prefab");
			while (!request_asset.isDone) { yield return 0; }

			var obj = request_asset.asset as GameObject;

			// The bundle is unloaded with false right after the prefab is taken. The returned
			// GameObject stays usable, but this bundle cannot serve further loads.
			ab.Unload(false);

			request_asset = null;

			callback(obj);

			stack_count--;
		}
	}
}
