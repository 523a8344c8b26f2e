/*
 * Fetches the tarot campaign's state from the server and builds the campaign panel from the reply.
 * Init must run first: it clears every label and hides the panel, and Success later shows only the
 * parts that apply. Request posts the campaign id. A reply with code 0 goes to Success. Success
 * stores the reply, passes the open flag to Campaign so the registered CampaignActivity is shown
 * or hidden, and reports that flag to the caller. Any other outcome goes to Failure, which shows
 * an error popup whose retry button starts Request again with the same callback.
 */
using System.Collections;
using CampaignInfoAPI = API.CampaignInfoAPI;
using CampaignInfoRequest = API.CampaignInfoRequest;
using CampaignInfoResponse = API.CampaignInfoResponse;
using Academy.UI;
using UnityEngine;

namespace Academy
{
	/// <summary>
	/// タロットキャンペーンActivityクラス
	/// </summary>
	public class TarotCampaign : MonoBehaviour
	{
		/// <summary>
		/// レスポンス
		/// </summary>
		private CampaignInfoResponse responce_;

		/// <summary>
		/// タイトル
		/// </summary>
		[SerializeField] private GameObject 	title_;
		/// <summary>
		/// 承認グループ
		/// </summary>
		[SerializeField] private GameObject 	approv_group_;
		/// <summary>
		/// メッセージ
		/// </summary>
		[SerializeField] private UILabel 		msg_;
		/// <summary>
		/// ヘルプ
		/// </summary>
		[SerializeField] private UILabel 		help_;
		/// <summary>
		/// ユニークコード
		/// </summary>
		[SerializeField] private UILabel 		unique_code_;
		/// <summary>
		/// コードコピーボタン
		/// </summary>
		[SerializeField] private ButtonTemplate button_copy_;
		/// <summary>
		/// フォーム移行ボタン
		/// </summary>
		[SerializeField] private ButtonTemplate button_form_;
		/// <summary>
		/// 未承認メッセージ
		/// </summary>
		[SerializeField] private UILabel		unapprov_msg_;

		/// <summary>
		/// ゲームテキストバンク名
		/// </summary>
		private readonly string TEXT_BANK_NAME = "Campaign";
		/// <summary>
		/// Keys looked up in the text bank named by TEXT_BANK_NAME.
		/// </summary>
		private readonly string CAMPAIGN_TAROT_MSG  = "CAMPAIGN_TAROT_MSG";
		private readonly string CAMPAIGN_TAROT_MSG_UNAPPROV = "CAMPAIGN_TAROT_MSG_UNAPPROV";
		private readonly string CAMPAIGN_TAROT_HELP = "CAMPAIGN_TAROT_HELP";

		/// <summary>
		/// False after Init and until a Success reply sets it. It stays false after a failed
		/// request.
		/// </summary>
		public bool isCampaignOpen
		{
			get;
			private set;
		}
		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			// Clears the previous result so that reusing this panel never shows stale campaign
			// data.
			isCampaignOpen = false;

			//各要素を事前に整形する
			System.Func<UILabel, bool> In_Label = (UILabel in_label) => 
			{
				// Encoding support must be on because Success wraps the unique code in bracket
				// tags that the label has to parse rather than print.
				in_label.applyGradient = false;
				in_label.supportEncoding = true;
				in_label.text = string.Empty;
				return true;
			};
			In_Label (msg_);
			In_Label (help_);
			In_Label (unique_code_);
			In_Label (unapprov_msg_);
			// Every section starts hidden. Success re-enables only the ones that match the reply.
			title_.SetActive (false);
			approv_group_.SetActive (false);
			msg_.gameObject.SetActive (false);
			unapprov_msg_.gameObject.SetActive (false);
		}

		/// <summary>
		/// ボタンレイヤー初期化
		/// </summary>
		public void ButtonActiveReset()
		{
			// Both buttons' layers are reset together. A maintainer adding a button here must also
			// give it a delegate in Success.
			button_copy_.ResetLayer ();
			button_form_.ResetLayer ();
		}

		/// <summary>
		/// リクエスト(タロット状態)
		/// </summary>
		/// <returns>The request.</returns>
		public IEnumerator Request(System.Action <bool> success)
		{ //項目追加
			//リクエスト作成
			var api = new CampaignInfoAPI(this);
			// The campaign id sent is the enum's integer value, so tarot is sent as 1.
			api.SetPostParam (new CampaignInfoRequest {
				campaignId = (int)Campaign.CampaignType.tarot
			});
			//リクエストシーケンス
			yield return GameSystem.instance.StartCoroutine (api.RequestToPost ());
			// When no data is parsed, the error code comes from error_data instead, so both paths
			// end in Failure with some code.
			if (api.data != null) 
			{
				switch (api.data.code) 
				{
				// Only code 0 counts as success. Every other server code is treated as a failure
				// and offers a retry.
				case 0:
					//処理終了
					Success(api.data, success);
					break;
				default:
					//処理失敗
					Failure(api.data.code, success);
					break;
				}
			} 
			else 
			{
				//異常処理
				Failure (api.error_data.code, success);
			}
		}

		/// <summary>
		/// 成功
		/// </summary>
		/// <param name="in_response">In response.</param>
		private void Success(CampaignInfoResponse in_response, System.Action <bool> success)
		{
			//レスポンス情報を確認
			responce_ = in_response;
			// The server reports the campaign as an int, and only the value 1 counts as open.
			isCampaignOpen = (responce_.isCampaignOngoing == 1);

			//キャンペーンマネージャーへキャンペーン状況を伝える
			Campaign.SetCampaignStatus(Campaign.CampaignType.tarot, isCampaignOpen);
			//親に結果を教える
			success (isCampaignOpen);
			// The callback has already run at this point. When the campaign is closed, the panel
			// stays in the hidden state Init left it in.
			if (!isCampaignOpen) {
				//キャンペーンへの登録を受け付けてない
				return;
			}
			title_.SetActive (true);
			msg_.gameObject.SetActive (true);
			msg_.text = GameTextBank.GameTextList.GetTable (TEXT_BANK_NAME, CAMPAIGN_TAROT_MSG).text;

			//承認状況によって分ける
			if (responce_.uniqueCode != string.Empty)
			{
				//承認済み
				approv_group_.SetActive (true);
				help_.text = GameTextBank.GameTextList.GetTable (TEXT_BANK_NAME, CAMPAIGN_TAROT_HELP).text;
				// The code is wrapped as "[tag]code[-]". This only renders as intended because
				// Init enabled supportEncoding on the label.
				unique_code_.text = string.Format("[{0}]{1}[-]", "3D2206FF", responce_.uniqueCode);
				button_copy_.SetDelegate (ButtonCopy);
				button_form_.SetDelegate (ButtonForm);
			}
			else
			{
				//未承認
				unapprov_msg_.gameObject.SetActive (true);
				// The localized text receives the remaining amount as {0}. For example,
				// mustEntryMoney 3000 and chargeMoneyInWorld 1200 insert 1800.
				unapprov_msg_.text = 
					string.Format(GameTextBank.GameTextList.GetTable (TEXT_BANK_NAME, CAMPAIGN_TAROT_MSG_UNAPPROV).text, 
						responce_.mustEntryMoney - responce_.chargeMoneyInWorld);
			}
		}

		/// <summary>
		/// 失敗
		/// </summary>
		private void Failure(int in_error_code, System.Action <bool> success)
		{
			//リトライ設定
			var In_Retry = new ButtonTemplate.DelegateFlag(
				(p) =>
				{
					//リトライ処理
					StartCoroutine (Request (success));
				});
			//エラー表示
			API.ErrorCodeList.ErrorCodePopup (in_error_code, 550, null, In_Retry, 100, null);
		}

		/// <summary>
		/// ボタン選択処理
		/// </summary>
		/// <param name="value"></param>
		private void ButtonCopy(int value)
		{
			// Copies the code from the last successful reply. This button only gets a delegate
			// when that reply had a unique code.
			var clip = new ClipBoard();
			clip.ExportString (responce_.uniqueCode);
		}

		private void ButtonForm(int value)
		{
			Debug.Log ("CALL");
			//URL 特定
			var url = URLList.GetUrl ("TarotCampaign");
			var link = url.GetURL ();
			// The URL entry's view type decides between the external browser and an in-game web
			// view.
			if (url.GetViewType () == URL.ViewType.Browser)
			{
				//ブラウザ起動
				Application.OpenURL (link);
			} 
			else 
			{
				//レイヤー戻る
				GameSystem.button_controller.NextLayer ();
				//内部ブラウザ起動
				var webview = GameSystem.CreateWebView ();
				// NextLayer before the web view opens is paired with BackLayer in the close
				// callback, so button input returns to this layer when the view closes. The
				// callback then clears itself so it cannot run twice.
				webview.Init (true);
				webview.LoadURL (link);
				webview.Draw (true);
				webview.close_call_back = () => 
				{
					//ブラウザ削除
					GameSystem.DeleteWebView ();
					//レイヤー戻る
					GameSystem.button_controller.BackLayer ();
					webview.close_call_back = null;
				};
			}
		}
	}
}
