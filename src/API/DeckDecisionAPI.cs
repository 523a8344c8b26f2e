/*
 * Posts the chosen arcana ids to deck/decide and handles failures with popups that either retry or
 * leave for the MyRoom scene. GetRequestData turns post_data.arcanaId into a JSON array under
 * p["data"]. OnError shows a retry popup for code -1 and raises ReTryFlg. While that flag is up,
 * the end-type error codes and the parse failure caught in OnComplete show no popup. The retry
 * path runs RetryProc as a coroutine, which clears ReTryFlg once the network is connected again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using API;
using Academy.UI;

namespace API
{
	public class DeckDecisionAPI : APIBase<DeckDecisionPost, DeckDecision>
	{
		public const string	RequestPoint = "deck/decide";
		public bool ReTryFlg = false;						// 通信エラーのリトライフラグ(ＡＰＩ発行中はリトライしない、通信が切れたタイミングでリトライ)

		bool AbnormalExceptionError = false;				// List.Splitタイミングでの異常キャッチフラグ(これが出力されたら即時リターンして落とす)

		public DeckDecisionAPI(MonoBehaviour in_mono) : base(in_mono)
		{
			RetryCnt = 9999;
			// RequestWaitTime is the pause in seconds RetryProc takes before it checks the
			// network.
			RequestWaitTime = 2.0f;
			SetAPIPath(RequestPoint);

			error = OnError;
			complete = OnComplete;
		}

		public int RetryCnt;

		public float RequestWaitTime;
		
		protected override byte[] GetRequestData()
		{
			AES((p) =>
			{
				JsonData json = new JsonData();
				JsonData jarr = new JsonData();

				json.SetJsonType(JsonType.Object);
				jarr.SetJsonType(JsonType.Array);
				
				for (int i = 0; i < this.post_data.arcanaId.Count; ++i)
				{
					jarr.Add(this.post_data.arcanaId[i]);
				}
				json["arcanaId"] = jarr;
				p["data"] = json;
			});
			
			return this.form.data;
		}

		protected override void OnError (ErrorData in_error_data)
		{
			base.OnError(in_error_data);

			//異常シチュエーション
			if(in_error_data.code == -1)
			{
				//無条件でエラーポップアップとリトライフラグを立てる
				ReTryFlg = true;
				
				ErrorCodeList.ErrorCodePopup(-1,
					100, null, PushErrorRetry, 100, null);
				return;
			}
			
			bool EndFlg = false;

			// Each listed code ends the flow through a popup whose callback is PushErrorEnd. Any
			// other code gets only the base handling.
			switch (in_error_data.code)
			{
			case 30002:
			case 30003:
			case 30004:
			case 30005:
			case 30007:
			case 30008:
			case 30010:
			case 30015:
			case 30017:
			case 30018:
			case 30019:
			case 30100:
				EndFlg = true;
				break;
			default:
				EndFlg = false;
				break;
			}

			// Skipped while a -1 retry is pending, so the end popup does not stack on top of the
			// retry popup.
			if (EndFlg && !ReTryFlg)
			{
				ErrorCodeList.ErrorCodePopup(
										in_error_data.code,
										100, null, PushErrorEnd,
										100, null);
				return;
			}
		}

		void PushErrorRetry(int ErrCode)
		{
			// The coroutine is hosted by Academy.GameSystem.instance.
			Academy.GameSystem.instance.StartCoroutine(RetryProc(ErrCode));
		}

		void PushErrorEnd(int ErrCode)
		{
			// Overwrites the reply code with -999. The four texture loads are then started on
			// scene_manager coroutines before the switch to MyRoom.
			this.data.code = -999;

			CRI.AtomAudioPlayer.StopBGM();
			Academy.GameSystem.scene_manager.StartCoroutine(Academy.GameSystem.atlas_controller.LoadTexture(Academy.AtlasController.TextureType.DailyPrint));
			Academy.GameSystem.scene_manager.StartCoroutine(Academy.GameSystem.atlas_controller.LoadTexture(Academy.AtlasController.TextureType.Divination));
			Academy.GameSystem.scene_manager.StartCoroutine(Academy.GameSystem.atlas_controller.LoadTexture(Academy.AtlasController.TextureType.Header));
			Academy.GameSystem.scene_manager.StartCoroutine(Academy.GameSystem.atlas_controller.LoadTexture(Academy.AtlasController.TextureType.NoticeInfo));
			for (float t = 6.0f; t > 0.0f; t -= Time.deltaTime)
			{
				
			}

			Academy.GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.MyRoom);
		}

		private IEnumerator RetryProc(int ErrCode)
		{

			yield return new WaitForSeconds(RequestWaitTime);

			// Without a connection, shows the -1 popup again with the same retry callback, so the
			// wait-and-check cycle repeats until the network returns. ReTryFlg stays set
			// meanwhile.
			if (!Utility.IsNetworkConnecting())
			{
				ErrorCodeList.ErrorCodePopup(-1,
				100, null, PushErrorRetry, 100, null);

				yield break;
			}

			// Clearing the flag lets later end-type errors and parse failures show their popups
			// again.
			ReTryFlg = false;

			yield break;
		}
		
		protected override void OnComplete(byte[] in_response)
		{
			// Only ArgumentOutOfRangeException is caught here; any other exception from
			// base.OnComplete propagates to the caller.
			try
			{
				base.OnComplete(in_response);
			}
			catch (System.ArgumentOutOfRangeException)
			{
				AbnormalExceptionError = true;

				if (!ReTryFlg)
				{
					// Uses code 20000 and ends through PushErrorEnd, unless a -1 retry is pending.
					ErrorCodeList.ErrorCodePopup(20000,	//(20000 == AbnormalError)
						100, null, PushErrorEnd,
						100, null);
				}

				return;
			}
		}
	}
}
