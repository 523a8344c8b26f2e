/*
 * Builds the table of popup texts keyed by error code that ErrorCodeList.ErrorCodeMessage loads
 * once and keeps. GetErrorText creates a new dictionary on every call and fills it with Add, one
 * entry per code, grouped in the same code ranges as the constants in ErrorCodeList. Where a text
 * contains {0}, ErrorCodeMessage puts the code in its place with String.Format; texts without {0}
 * show no code. Codes missing from the table, such as 0 and -3, make ErrorCodeMessage return null.
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// Holds no state; the constructor does nothing, and all the work happens in GetErrorText.
	/// </summary>
	public class ErrorText
	{
		public ErrorText()
		{
		}

		/// <summary>
		/// Add throws ArgumentException on a duplicate key, so adding a code twice breaks the first
		/// lookup. A brace pair other than {0} in a text would make String.Format in
		/// ErrorCodeMessage throw FormatException.
		/// </summary>
		public Dictionary<int, string> GetErrorText()
		{
			Dictionary<int, string> error_msg_list = new Dictionary<int, string>();

			// The -2 text has no placeholder, so it is shown exactly as written, while the -1 text
			// below ends with the code line.
			error_msg_list.Add(-2, "通信が繋がりづらいようです。\nリトライを行います。");
			error_msg_list.Add(-1, "通信が繋がりづらいようです。\nリトライを行います。\nエラーコード : {0}");
			// ErrorCodePopup makes closing this popup go to the title scene and then open the
			// store, which matches what the text asks the player to do.
			error_msg_list.Add(20113, "最新版が公開されています。\nGoogle Play（Playストア）から\n更新をお願いします。");
			// The text promises a return to the title, and ErrorCodePopup sets ErrorTitleBack as
			// the close action for 20112.
			error_msg_list.Add(20112, "リソースの更新があります。\nタイトル画面に戻ります。");

			#region box 1000-1019
			// This range separates label and code with a plain colon and spaces, while the later
			// ranges use a full-width colon, so any code that matches these texts as strings must
			// allow for both forms.
			error_msg_list.Add(1000, "予期せぬエラーが発生しました。\nエラーコード : {0}");
			error_msg_list.Add(1001, "予期せぬエラーが発生しました。\nエラーコード : {0}");
			error_msg_list.Add(1002, "予期せぬエラーが発生しました。\nエラーコード : {0}");
			error_msg_list.Add(1003, "予期せぬエラーが発生しました。\nエラーコード : {0}");
			#endregion

			#region box 10000-10999
			error_msg_list.Add(10000, "予期せぬエラーが発生しました。\nエラーコード : {0}");
			error_msg_list.Add(10001, "予期せぬエラーが発生しました。\nエラーコード : {0}");
			error_msg_list.Add(10002, "予期せぬエラーが発生しました。\nエラーコード : {0}");
			error_msg_list.Add(10003, "予期せぬエラーが発生しました。\nエラーコード : {0}");
			error_msg_list.Add(10004, "予期せぬエラーが発生しました。\nエラーコード : {0}");
			error_msg_list.Add(10005, "予期せぬエラーが発生しました。\nエラーコード : {0}");
			error_msg_list.Add(11001, "予期せぬエラーが発生しました。\nエラーコード : {0}");
			error_msg_list.Add(19001, "予期せぬエラーが発生しました。\nエラーコード : {0}");
			#endregion

			#region box 20000-29999
			// Generic unexpected-error text with the code filled in; most of the 20000 range uses
			// it, and the entries with their own wording are the ones to check when texts change.
			error_msg_list.Add(20000, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20001, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20002, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20003, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20004, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20005, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20006, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20007, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20008, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20009, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20010, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			// 20011 and 20017 share this deadline text, which contains no {0}, so the player is
			// not shown which of the two codes it was.
			error_msg_list.Add(20011, "この予言テストは〆切が過ぎています。");
			error_msg_list.Add(20012, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20013, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20014, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			// A specific message without the code, so the popup for 20015 shows only the full-PP
			// notice.
			error_msg_list.Add(20015, "PPが満タンです！\nこれ以上回復できません");
			error_msg_list.Add(20016, "マスターデータ存在しないエラー\nエラーコード：{0}");
			error_msg_list.Add(20017, "この予言テストは〆切が過ぎています。");
			error_msg_list.Add(20018, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20019, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20020, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20021, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20022, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20023, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20024, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20025, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20026, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			// 20027 to 20031 are friend-search results; 20028, 20029 and 20030 share one text, and
			// 20031 asks the player to check the friend ID instead.
			error_msg_list.Add(20027, "すでにフレンド登録済みか\n承認または申請中のプレイヤーです。");
			error_msg_list.Add(20028, "該当プレイヤーはいませんでした。");
			error_msg_list.Add(20029, "該当プレイヤーはいませんでした。");
			error_msg_list.Add(20030, "該当プレイヤーはいませんでした。");
			error_msg_list.Add(20031, "フレンドIDの指定が間違っています。もう一度お確かめください。");
			error_msg_list.Add(20032, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20033, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20034, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20035, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20036, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20037, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20038, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20039, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20040, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			// The text says the game returns to the title, and ErrorCodePopup does set
			// ErrorTitleBack as the close action for 20041 and closes the tutorial popup first.
			error_msg_list.Add(20041, "日付が変わりました。\nタイトル画面に戻ります。");
			error_msg_list.Add(20042, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20043, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20044, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20045, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			// 20046 reports that the player's own friend slots are full, and 20047 that the other
			// player's are; neither shows the code.
			error_msg_list.Add(20046, "あなたのフレンド枠に空きがありません。");
			error_msg_list.Add(20047, "相手のフレンド数が上限に達しています。");
			error_msg_list.Add(20048, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20049, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20050, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20051, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20052, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20053, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20054, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20055, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20056, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20057, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20058, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20059, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20060, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20061, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20062, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20063, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20064, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20065, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20066, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20067, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20068, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20069, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20070, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20071, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20072, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20073, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20074, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20075, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20076, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20077, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20078, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20079, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			// 20080 and 20081 reject entered text with their own wording and no code.
			error_msg_list.Add(20080, "不正な文字列が使用されています。");
			error_msg_list.Add(20081, "使用できない文字が含まれています。");
			error_msg_list.Add(20082, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20083, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20084, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20085, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20086, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20087, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20088, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20089, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20090, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20091, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20092, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20093, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20094, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20095, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20096, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20097, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20098, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20099, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20100, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20101, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20102, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			// The monthly-spending limit message carries no code, unlike the generic entries
			// around it.
			error_msg_list.Add(20103, "今月の課金額が\n年齢制限の上限に達しました。");
			error_msg_list.Add(20104, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20105, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20106, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			// 20107 and 20108 are friend-request limits for the player and the other side; both
			// are shown without a code.
			error_msg_list.Add(20107, "フレンド申請数がいっぱいです。");
			error_msg_list.Add(20108, "すでに相手の\nフレンド承認待ち数がいっぱいです。");
			error_msg_list.Add(20109, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20110, "");
			// ErrorCodePopup closes the tutorial popup for 20111 and makes closing this popup go
			// to the title scene.
			error_msg_list.Add(20111, "データが別の端末に引き継がれています。\n\nこの端末で引き続きプレイする場合は\nタイトル画面でデータ引き継ぎを選び\nDALTALOR BRIDGEにログインしてください。");
			error_msg_list.Add(20114, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20115, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			// Message for an invalid birth year and month; it shows no code.
			error_msg_list.Add(20116, "入力された生年月は無効です。");
			error_msg_list.Add(20117, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			// Message for running out of special refills; it shows no code.
			error_msg_list.Add(20118, "これ以上\nプリントの特別おかわりはできません。");
			error_msg_list.Add(20119, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20120, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(20121, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			// The only specific text in this range that still shows the code through {0}.
			error_msg_list.Add(20122, "既に受け取っている報酬です。\nエラーコード：{0}");
			// The text mentions a return to the title, but ErrorCodePopup has no case for 20124,
			// so any title change has to come from the delegates the caller passes.
			error_msg_list.Add(20124, "召喚の期間外です。\nタイトル画面に戻ります。");
			#endregion

			#region box 30000-39999
			// The 30000 range uses the generic text throughout except for 30022, whose text shows
			// no code.
			error_msg_list.Add(30000, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30001, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30002, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30003, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30004, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30005, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30006, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30007, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30008, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30009, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30010, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30011, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30012, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30013, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30014, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30015, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30016, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30017, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30018, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30019, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30020, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30021, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30022, "大アルカナは異界へと去っていった……");
			error_msg_list.Add(30023, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30024, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(30100, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			#endregion

			#region box 40000-49999
			error_msg_list.Add(40000, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(40001, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(40002, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(40003, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(40004, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(40005, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			#endregion

			#region box 50000-59999
			error_msg_list.Add(50000, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(50001, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			#endregion

			#region box 60000-69999
			error_msg_list.Add(60001, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(60002, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			#endregion

			#region box 70000-79999
			// These codes get the generic text here, while ErrorCodeList.ErrorCodeType gives most
			// of them names for the event screens.
			error_msg_list.Add(70000, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(70001, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(70002, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(70003, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(70004, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(70005, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(70006, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			error_msg_list.Add(70007, "予期せぬエラーが発生しました。\nエラーコード：{0}");
			#endregion

			// The caller owns the returned dictionary; ErrorCodeList stores it in a static field
			// and never calls this again.
			return error_msg_list;
		}

	}
}
