/*
 * Turns numeric error codes into popup text and shows that text to the player. ErrorCodeMessage
 * fills a static dictionary from ErrorText on its first call, then formats the text it finds with
 * the code itself. ErrorCodePopup takes that text and applies handling for a few codes: it closes
 * the tutorial popup and sends the close action to the title scene or the store. It then shows the
 * popup at once or, for -1 and -2, through the WaitErrorPop coroutine after a one-second wait.
 * ErrorTitleBack is the close action these paths share, and a constant has text only if ErrorText
 * adds the same number as a key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Academy;
using Academy.UI;

namespace API
{
	/// <summary>
	/// Every member below is static or const, so callers reach all of it through the type name and
	/// no instance state is involved.
	/// </summary>
	public class ErrorCodeList : MonoBehaviour
	{
		/// <summary>
		/// ErrorCodePopup sends the player straight to the title scene for this code and returns
		/// before any popup is built; ErrorText has no text for it, so ErrorCodeMessage(-3) returns
		/// null.
		/// </summary>
		public const int codeMaintenance = -3;		//データベースがメンテナンス中
			
		
		/// <summary>
		/// ErrorCodePopup shows both -2 and -1 through WaitErrorPop, one second late, instead of
		/// showing them at once.
		/// </summary>
		public const int codeErrorBoot = -2;		//ブート時のエラー用
		/// <summary>
		/// Its text differs from that of -2 only by the extra line with the code, so the popup
		/// reads "…エラーコード : -1".
		/// </summary>
		public const int codeError = -1;		//リトライをするエラー
		/// <summary>
		/// ErrorText adds no entry for 0, so ErrorCodeMessage(0) logs its warning and returns null.
		/// </summary>
		public const int code0 = 0;		//報酬取得

		#region box 1000-1099					
		/// <summary>
		/// Each constant from here down has exactly one entry in ErrorText; most get the generic
		/// unexpected-error text with the code filled in.
		/// </summary>
		public const int code1000 = 1000;			// プレイヤーID形式不一致
		public const int code1001 = 1001;			// プレイヤーID不明
		public const int code1002 = 1002;			// Request形式不一致
		public const int code1003 = 1003;			// du形式不一致
		#endregion

		#region box 10000-10999
		public const int code10000 = 10000;		// UUID形式不一致
		public const int code10001 = 10001;		// daltalorID形式不一致
		public const int code10002 = 10002;		// UUID不明
		public const int code10003 = 10003;		// daltalorID不明
		public const int code10004 = 10004;		// daltalorID，engage正当性異常
		public const int code10005 = 10005;		// daltalorID，engage付与不完全
		public const int code11001 = 11001;		// DaltalorID取得モード不一致
		public const int code19001 = 19001;		// シーン異常検知
		#endregion

		#region box 20000-29999
		public const int code20000 = 20000;		// タイトルシーン異常検知時
		public const int code20001 = 20001;		// タイトルシーン異常検知時
		public const int code20002 = 20002;		// タイトルシーン異常検知時
		public const int code20003 = 20003;		// ホームシーン異常検知時
		public const int code20004 = 20004;		// ホームシーン異常検知時
		public const int code20005 = 20005;		// ログインボーナス受取異常検知
									// ①ホームシーン表示より早く通信に成功してしまった場合
									// ②端末時刻を変更した場合
		public const int code20006 = 20006;		// ログインボーナス受取異常検知
									// ①ホームシーン表示より早く通信に成功してしまった場合
									// ②端末時刻を変更した場合
		public const int code20007 = 20007;		// ログインボーナス受取異常検知
									// ①ホームシーン表示より早く通信に成功してしまった場合
									// ②端末時刻を変更した場合
		public const int code20008 = 20008;		// StageClear処理異常検知時
		public const int code20009 = 20009;		// StageReset処理異常検知時
		public const int code20010 = 20010;		// マスターデータ不整合時
		public const int code20011 = 20011;		// Vote選択時の時間異常検知
		public const int code20012 = 20012;		// Vote選択時のマスターデータ不整合
		public const int code20013 = 20013;		// Vote選択時の内容異常検知
		public const int code20014 = 20014;		// セーブデータ初期化時のマスターデータ不整合
		public const int code20015 = 20015;		// PPが満タン
		public const int code20016 = 20016;		// マスターデータ存在エラー
		/// <summary>
		/// Has the same deadline text in ErrorText as code20011, and that text shows no code.
		/// </summary>
		public const int code20017 = 20017;
		public const int code20018 = 20018;
		public const int code20019 = 20019;
		public const int code20020 = 20020;		// ヴォーパル武器取得失敗エラー
		public const int code20021 = 20021;		// 武器固有アビリティ取得失敗エラー
		public const int code20022 = 20022;		// ペルソナ固有アビリティ取得失敗エラー
		public const int code20023 = 20023;		// 組織のレア度取得失敗エラー
		public const int code20024 = 20024;		// マスターデータ存在エラー(キャラボード)
		public const int code20025 = 20025;		// ペルソナ召喚コストが0(チケットのランクアップペルソナ)
		public const int code20026 = 20026;		// マスターデータ存在エラー
		public const int code20027 = 20027;		// すでにフレンド登録済みか申請中のプレイヤーだった
		public const int code20028 = 20028;		// 該当するプレイヤーが見つからなかった
		public const int code20029 = 20029;		// 該当するプレイヤーが見つからなかった(旧Request)
		public const int code20030 = 20030;		// 該当するプレイヤーが見つからなかった(旧 Alaut)
		public const int code20031 = 20031;		// 該当するプレイヤーが見つからなかった(新アカウント)
		public const int code20032 = 20032;		// 予期せぬエラー
		public const int code20033 = 20033;		// 予期せぬエラー
		public const int code20034 = 20034;		// 予期せぬエラー
		public const int code20035 = 20035;		// 予期せぬエラー
		public const int code20036 = 20036;		// 予期せぬエラー
		public const int code20037 = 20037;		// 該当レイドは未開催
		public const int code20038 = 20038;		// 該当レイドは未開放
		public const int code20039 = 20039;		// 該当レイドに参戦権がない
		public const int code20040 = 20040;		// 該当レイドボス想定HP未到達
		/// <summary>
		/// In ErrorCodePopup this code closes the tutorial popup, drops the caller's button
		/// delegate and makes closing the popup go to the title scene.
		/// </summary>
		public const int code20041 = 20041;		// リロード必須の日付変更
		public const int code20042 = 20042;		// 該当レイドに見合ったレア度シノンがない
		public const int code20043 = 20043;		// 召喚結果にレア度5系データ不整合(アルカナユニット)		
		public const int code20044 = 20044;		// 容器付与用エラー
		public const int code20045 = 20045;		// 外部勧誘 待機中の依頼数のみエラー
		public const int code20046 = 20046;
		public const int code20047 = 20047;		// フレンド登録を受けた側のフレンド数が上限に達している
		public const int code20048 = 20048;		// 現時刻をもとに決定する日付の変更に情報を更新 使用物:BattleUtility.CurrentTime()
		public const int code20049 = 20049;		// としょかんエラー
		public const int code20050 = 20050;		// 付与したアイテムが0
		public const int code20051 = 20051;		// 経験値の上限到達
		public const int code20052 = 20052;		// JSONにエラーデータが入っていない
		public const int code20053 = 20053;		// 「showEpisode」がない
		public const int code20054 = 20054;		// 指定されたエピソードのデータを発見できない
		public const int code20055 = 20055;		// 初武器のランクアップ開始時関数に召喚コスト0のペルソナ武器が引数として入力された
		public const int code20056 = 20056;		// ペルソナの報酬抽選が失敗
		public const int code20057 = 20057;		// セーブデータのコンバートに失敗
		public const int code20058 = 20058;		// Bridgeでの使用制限により召喚プレミアムペルソナの候補から除外された
		public const int code20059 = 20059;		// 起動時点GameDetaがあるのにAccountがない
		public const int code20060 = 20060;		// 所持上限を超えるアイテムの追加
		public const int code20061 = 20061;		// 所持上限を超えるアイテムの追加
		public const int code20062 = 20062;		// 召喚ボタンの指定が規定外
		public const int code20063 = 20063;		// マスターデータと候補出現値に齟齬がある
		public const int code20064 = 20064;		// 所持アイテムが0未満
		public const int code20065 = 20065;		// GameDetaが存在しない
		public const int code20066 = 20066;		// 予言プレイしているが、結果が報酬条件を満たしていない
		public const int code20067 = 20067;		// 予言タイプが不正
		public const int code20068 = 20068;		// キャラボード情報が未解放なのに獲得している
		public const int code20069 = 20069;		// ストーリー非表示データが非表示期間外だった。
		public const int code20070 = 20070;		// ヴォーパル武器は一つのペルソナにしかセットできない
		public const int code20071 = 20071;		// ヴォーパル武器は降格不可
		public const int code20072 = 20072;		// 端末に保持しているスキルはマスターデータのバージョンと相性がいい状態
		public const int code20073 = 20073;		// スキルは最大値よりSPを余計に使わない状態であるはず
		public const int code20074 = 20074;		// プレイヤーが稼いだお金の入れ替え時の依頼数が0
		public const int code20075 = 20075;		// 図書館の達成状況が未処理
		public const int code20076 = 20076;		// メインストーリーが未完遂の状態に関わらず開放などの処理を行った
		public const int code20077 = 20077;		// エクストラ召喚のヴォーパル武器でチケットで交換したペルソナ以外の武器が実装されたらエラー
		public const int code20078 = 20078;		// ツイートの回数が８以上
		public const int code20079 = 20079;		// ツイートの回数が負の数
		public const int code20080 = 20080;		// 使っては行けない文字列
		public const int code20081 = 20081;		// 記号の使用禁止
		public const int code20082 = 20082;
		public const int code20083 = 20083;
		public const int code20084 = 20084;
		public const int code20085 = 20085;
		public const int code20086 = 20086;
		public const int code20087 = 20087;
		public const int code20088 = 20088;
		public const int code20089 = 20089;
		public const int code20090 = 20090;
		public const int code20091 = 20091;
		public const int code20092 = 20092;
		public const int code20093 = 20093;
		public const int code20094 = 20094;
		public const int code20095 = 20095;
		public const int code20096 = 20096;
		public const int code20097 = 20097;
		public const int code20098 = 20098;
		public const int code20099 = 20099;
		public const int code20100 = 20100;
		public const int code20101 = 20101;
		public const int code20102 = 20102;
		public const int code20103 = 20103;		// 今月の課金額が上限に達した
		public const int code20104 = 20104;		// MasterDataにLatestVersionが存在しない
		public const int code20105 = 20105;
		public const int code20106 = 20106;
		public const int code20107 = 20107;
		public const int code20108 = 20108;
		public const int code20109 = 20109;
		public const int code20110 = 20110;		// Pray開催中の取得武器の数が規定外
		/// <summary>
		/// Handled in ErrorCodePopup the same way as code20041: closing the popup returns to the
		/// title scene.
		/// </summary>
		public const int code20111 = 20111;		// 開放済みBridgeのサイトでゲームをプレイしている
		public const int code20112 = 20112;		// サーバと端末にて判別したアセットバンドルのバージョンが異なる
		/// <summary>
		/// ErrorCodePopup makes closing this popup go to the title scene and then open the store.
		/// </summary>
		public const int code20113 = 20113;		// 端末のOSとLATEST_BUILD_VERSIONから判別したストアアプリの最新版と比較して、サーバ側のVARSION_CODEが新しそうだった
		public const int code20114 = 20114;		// 10進数の重み付けから参加済みの予言を見たさい、0-37の範囲が取得できなかった
		public const int code20115 = 20115;
		public const int code20116 = 20116;		// BridgeのServerDateにおける生年月の取得が間違っていた
		public const int code20117 = 20117;		// 規定外の文字列でサーバに送ろうとした
		public const int code20118 = 20118;		// プリントの特別おかわりの使用回数が0
		public const int code20119 = 20119;		// アビリティws23 直前にセリフ+「魔力纏い」からのみ発動
		public const int code20120 = 20120;		// nostリクエスト前の触媒データ更新確認のmd5チェックが通らなかった
		public const int code20121 = 20121;		// マーリン追加依頼が存在しない依頼Idを指定していた
		public const int code20122 = 20122;		// 報酬受取済み
		/// <summary>
		/// No case in ErrorCodePopup handles this code, so it gets the ordinary popup with whatever
		/// delegates the caller passed.
		/// </summary>
		public const int code20124 = 20124;		// 召喚の期間外
		#endregion

		#region box 30000-39999
		public const int code30000 = 30000;
		public const int code30001 = 30001;
		public const int code30002 = 30002;
		public const int code30003 = 30003;
		public const int code30004 = 30004;
		public const int code30005 = 30005;
		public const int code30006 = 30006;
		public const int code30007 = 30007;
		public const int code30008 = 30008;
		public const int code30009 = 30009;
		public const int code30010 = 30010;
		public const int code30011 = 30011;
		public const int code30012 = 30012;
		public const int code30013 = 30013;
		public const int code30014 = 30014;
		public const int code30015 = 30015;
		public const int code30016 = 30016;
		public const int code30017 = 30017;
		public const int code30018 = 30018;
		public const int code30019 = 30019;
		public const int code30020 = 30020;
		public const int code30021 = 30021;
		/// <summary>
		/// One of the few codes outside the 20000 range whose text is specific rather than the
		/// generic one, and it shows no code.
		/// </summary>
		public const int code30022 = 30022;		// 外部からログアウトを受けた際のエラーID
		public const int code30023 = 30023;
		public const int code30024 = 30024;
		public const int code30100 = 30100;		// RandomIDのRandom 生成失敗
		#endregion

		#region box 40000-49999
		public const int code40000 = 40000;
		public const int code40001 = 40001;
		public const int code40002 = 40002;
		public const int code40003 = 40003;
		public const int code40004 = 40004;
		public const int code40005 = 40005;
		#endregion

		#region box 50000-59999
		public const int code50000 = 50000;
		public const int code50001 = 50001;
		#endregion

		#region box 60000-69999
		public const int code60001 = 60001;
		public const int code60002 = 60002;
		#endregion

		#region box 70000-79999
		/// <summary>
		/// Codes 70000, 70001 and 70003–70007 are also reused as ErrorCodeType values below.
		/// </summary>
		public const int code70000 = 70000;		// 移行引き継ぎの Request Hash と Response Hash の不一致
		public const int code70001 = 70001;		// 通信を曝された場合
		public const int code70002 = 70002;		// エンゲージ速度判定エラー
		public const int code70003 = 70003;		// 予期せぬエラー `DALTALOR` ユーザに参加権が付与されていない(招待)
		public const int code70004 = 70004;
		public const int code70005 = 70005;
		public const int code70006 = 70006;
		public const int code70007 = 70007;
		#endregion

		/// <summary>
		/// Codes of the special-event APIs (the event screens show their own texts for them).
		/// </summary>
		public enum ErrorCodeType
		{
			/// <summary>
			/// Each value is the same int as a constant above, so (int)ErrorCodeType.ShortageTicket
			/// is 70005 and compares directly with a code from a response.
			/// </summary>
			OutsidePeriodOfTime = code70000,		// イベント時間外
			DataException = code70001,				// イベントデータ不整合
			AlreadyAgainSpecialPrint = code70003,
			NotYetGetSpPrint = code70004,
			ShortageTicket = code70005,				// 参加券が不足
			AlreadySpRewardInfo = code70006,		// 報酬受取済み
			ShortageAmethyst = code70007,			// アメジストが不足
			/// <summary>
			/// These values reuse 20000-range codes; 20041, 20111 and 20112 also have their own
			/// cases in ErrorCodePopup.
			/// </summary>
			InitialVoteResultNone = code20120,		// 更新待ち状態
			ArcanaArgumentFindException = code20041,	// イベントが終了していた
			ArcanaEndTimer = code20111,
			ArcanaFinish = code20112,
		}

		/// <summary>
		/// Shared cache for every call; it stays null until the first ErrorCodeMessage call and
		/// then keeps the table ErrorText built.
		/// </summary>
		static Dictionary<int, string> error_msg_list = null;

		/// <summary>
		///		エラーメッセージの取得
		/// </summary>
		/// <param name="code"></param>
		public static string ErrorCodeMessage(int code)
		{
			// Runs on every call, cached or not, so each popup that looks up text logs its code.
			Debug.LogWarning("Error" + code);
			// The table is built only once; later calls reuse the same dictionary.
			if (error_msg_list == null)
			{
				ErrorText error_text = new ErrorText();
				error_msg_list = error_text.GetErrorText();
			}

			// An unknown code gives null rather than an exception, and that null is passed on as
			// the popup message.
			if(!error_msg_list.ContainsKey(code)) {
				
				return null;
			}
			// {0} becomes the code, e.g. 1000 gives "予期せぬエラーが発生しました。\nエラーコード : 1000"; texts
			// without {0} come back unchanged.
			return String.Format(error_msg_list[code], code);
		}

		/// <summary>
		///		エラーコードポップアップ
		/// </summary>
		/// <param name="code"></param>
		public static void ErrorCodePopup(int code, int pop_depth = 550, Academy.UI.ButtonTemplate.DelegateFlag button_delegate = null, Academy.UI.ButtonTemplate.DelegateFlag close_delegate = null, int sort_order = 100, string in_error_message = null)
		{
			// Fetched before the switch; for -1 and -2 this value is not used, because
			// WaitErrorPop fetches the text again after its wait.
			string message = ErrorCodeMessage(code);

			// The lambda writes the captured parameters, so once it runs, button_delegate stays
			// null for the rest of this method and only close_delegate reacts to the popup.
			Action code_20041 = () =>
			{
				GameSystem.tutorial_contrller.CloseTutorialPopup();

				button_delegate = null;
				pop_depth = 550;
				return;
			};

			// These overwrite the arguments for every code, so the popup always gets depth 550 and
			// sort order 2000 whatever the caller passed.
			pop_depth = 550;
			sort_order = 2000;
			switch (code)
			{
				case code20111:
					code_20041();
					close_delegate = ErrorTitleBack;
					break;
				case code20112:
					code_20041();
					close_delegate = ErrorTitleBack;
					break;
				// ストアへ誘導
				case code20113:
					code_20041();
					close_delegate = (int in_flag) =>
					{
						ErrorTitleBack(0);
						GameStore.Open();
					};
					break;
				// Returns before SetCode and SetPopup, so no popup appears and the delegates and
				// message passed in are ignored.
				case codeMaintenance: //メンテナンスの日付変更
					ErrorTitleBack(0);
					return;
				case code20041: //日付変更
					code_20041();
					close_delegate = ErrorTitleBack;
					break;
			}

			// On the delayed path in_error_message is ignored; WaitErrorPop always uses the text
			// from the table.
			if (code == codeError || code == codeErrorBoot)
			{
				GameSystem.scene_manager.StartCoroutine(WaitErrorPop(code, pop_depth, button_delegate, close_delegate, sort_order));
			}
			else
			{
				// A caller-supplied message replaces only the text; the code still goes to SetCode
				// below.
				if (in_error_message != null)
				{
					message = in_error_message;
				}
				GameSystem.popup_manager.SetCode(code);
				var obj = GameSystem.popup_manager.SetPopup(0, new Vector2(600, 350), true, false, message, button_delegate, null, null, true, pop_depth, close_delegate);
				// SetDepth is applied to the new popup's Popup component after creation, with the
				// fixed values set above.
				obj.GetComponent<Academy.Popup.Popup>().SetDepth(pop_depth, sort_order);
			}
		}

		/// <summary>
		/// ErrorCodePopup always passes depth 550 and sort order 2000 here, so these defaults apply
		/// only to other callers.
		/// </summary>
		static IEnumerator WaitErrorPop(int code, int pop_depth = 100, Academy.UI.ButtonTemplate.DelegateFlag button_delegate = null, Academy.UI.ButtonTemplate.DelegateFlag close_delegate = null, int sort_order = 50)
		{
			// NextLayer and BackLayer bracket the one-second wait; BackLayer runs only if the
			// coroutine resumes after the wait.
			GameSystem.button_controller.NextLayer();
			yield return new WaitForSeconds(1.0f);
			GameSystem.button_controller.BackLayer();

			// The text is looked up after the wait, so this call logs the code a second time.
			string message = ErrorCodeMessage(code);
			GameSystem.popup_manager.SetCode(code);
			var obj = GameSystem.popup_manager.SetPopup(0, new Vector2(600, 350), true, false, message, button_delegate, null, null, true, pop_depth, close_delegate);
			obj.GetComponent<Academy.Popup.Popup>().SetDepth(pop_depth, sort_order);
		}

		/// <summary>
		///		エラーコードポップアップ
		/// </summary>
		/// <param name="code"></param>
		public static void ErrorCodeSelectPopup(int code, int pop_depth = 100, Academy.UI.ButtonTemplate.DelegateFlag select_delegate = null, Academy.UI.ButtonTemplate.DelegateFlag cancel_delegate = null, Academy.UI.ButtonTemplate.DelegateFlag close_delegate = null)
		{
			// Unlike ErrorCodePopup there is no per-code handling, no fixed depth and no SetDepth
			// call, so pop_depth is used as passed (100 by default).
			string message = ErrorCodeMessage(code);
			GameSystem.popup_manager.SetCode(code);
			// Passes true as the fourth argument and fills the cancel slot, where ErrorCodePopup
			// passes false and null; the select delegate takes the button-delegate slot.
			GameSystem.popup_manager.SetPopup(0, new Vector2(600, 350), true, true, message, select_delegate, cancel_delegate, null, false, pop_depth, close_delegate);
		}

		/// <summary>
		/// The flag argument is ignored; the int parameter only lets this method be assigned as a
		/// close delegate.
		/// </summary>
		static void ErrorTitleBack(int flag)
		{
			CRI.AtomAudioPlayer.StopSe();
			GameSystem.fade_controller.BackOff(Academy.UI.FadeController.BackType.kBlack);
			AppGameData.temporary.is_none_resume_event_battle = false;
			// The scene change is delayed only when the fade alpha is not exactly 1.0 after
			// BackOff, e.g. 0.5 gives is_delay true and 1.0 gives false.
			bool is_delay = GameSystem.fade_controller.FadeAlpha() != 1.0f;
			GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Title, is_delay);
		}
	}
}
