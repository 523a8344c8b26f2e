/*
 * Runs a summon request against the server for one of three summon types, copies the reply into a
 * shared RareGachaData, and rebuilds local lists of drawn and owned arcana from it. Other code
 * reads the results through GetApiSummonData and GetSummonData, so SummonApi has to finish before
 * those are used. While building the drawn list it also registers arcana for suits the arcana
 * manager has no entry for yet. On a failed request it shows an error popup whose close callback
 * restores the matching summon screen from the popup, type and count remembered at the start of
 * the call. A vote ticket count from paid summons is held until CheckSummonItemData shows and
 * clears it.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Academy;
using Academy.Common;
using Academy.UI;

namespace Academy.Summon
{
  /// <summary>
  /// サモンのServerからのデータをローカル配列に保存
  /// </summary>
  public class SummonArcanaDataSet : MonoBehaviour
  {
    /// <summary>
    /// Raw server result of the latest summon; SummonApi overwrites its fields in place and
    /// ClearApiSummonData swaps in a fresh instance.
    /// </summary>
    private API.RareGachaData api_gacha_data_ = new API.RareGachaData();

    /// <summary>
    /// Local lists built from api_gacha_data_; both lists are replaced with new ones each time
    /// SummonApi completes.
    /// </summary>
    private SummonArcanaData summon_data_ = new SummonArcanaData();
    
    /// <summary>
    /// The popup, summon type and count are remembered so CloseNomalErrorPopup can restore the
    /// right summon screen after a failed request.
    /// </summary>
    private SummonMarseillePopup summon_marseille_popup_;
    private Academy.Common.GameData.SummonType summon_type_;
    private int num_;
    /// <summary>
    /// Vote tickets granted by the last paid summon; only the Accounting branch sets it above zero,
    /// and CheckSummonItemData resets it after reading.
    /// </summary>
    private int event_vote_ticket_ = 0;

    /// <summary>
    /// サモンのデータ取得
    /// </summary>
    /// <param name="in_summon">サモンポップアップ</param>
    /// <returns></returns>
    public IEnumerator SummonApi(SummonMarseillePopup in_summon, Academy.Common.GameData.SummonType type, int summon_num, int gacha_type = -1)
    {
      Debug.Log("SummonApi");
      // Stored before the request because the error close callback needs them if the request
      // fails.
      summon_marseille_popup_ = in_summon;
      summon_type_ = type;
      num_ = summon_num;
      // Reset so a ticket count from an earlier summon is never shown for this one.
      event_vote_ticket_ = 0;

      if (type == Academy.Common.GameData.SummonType.Normal)
      {
        Debug.Log("SummonType.Normal");
        var api = new API.GachaNormalAPI(this);

        var post_data = new API.GachaPostData();
        post_data.cnt = summon_num;
        api.SetPostParam(post_data);
        yield return StartCoroutine(api.RequestToPost());
        // A reply with a non-zero code or any error object counts as failure; the popup code comes
        // from the reply when there is one, else from error_data. The NextLayer here is popped
        // again by BackLayer in CloseNomalErrorPopup.
        if ((api.data != null && api.data.code != 0) || api.error_data != null)
        {
          GameSystem.fade_controller.FadeOn((int)FadeController.BackType.kBlack, 0.5f, Color.clear);
          API.ErrorCodeList.ErrorCodePopup(api.data == null ? api.error_data.code : api.data.code, 100, null, CloseNomalErrorPopup, 100, null);
          GameSystem.button_controller.NextLayer();
          yield break;
        }

        // The normal reply carries no amethyst counts, so both are zeroed rather than left at
        // values from an earlier paid summon.
        api_gacha_data_.amethyst = 0;
        api_gacha_data_.freeAmethyst = 0;
        api_gacha_data_.get_arcana = api.data.get_arcana;
        api_gacha_data_.user_arcana = api.data.user_arcana;
        Debug.Log("SummonType.Normal");
      }
      else if (type == Academy.Common.GameData.SummonType.Accounting)
      {
        Debug.Log("SummonType.Accounting");
        var api = new API.GachaRareAPI(this);
        var post_data = new API.GachaPostData();
        post_data.cnt = summon_num;
        // A negative gacha_type, the default, leaves post_data.type at whatever GachaPostData
        // starts with.
        if (gacha_type >= 0)
        {
          post_data.type = gacha_type;
        }
        api.SetPostParam(post_data);
        yield return StartCoroutine(api.RequestToPost());
        if ((api.data != null && api.data.code != 0) || api.error_data != null)
        {
          GameSystem.fade_controller.FadeOn((int)FadeController.BackType.kBlack, 0.5f, Color.clear);
          API.ErrorCodeList.ErrorCodePopup(api.data == null ? api.error_data.code : api.data.code, 100, null, CloseNomalErrorPopup, 100, null);
          GameSystem.button_controller.NextLayer();
          yield break;
        }
        api_gacha_data_.amethyst = api.data.amethyst;
        api_gacha_data_.freeAmethyst = api.data.freeAmethyst;
        api_gacha_data_.get_arcana = api.data.get_arcana;
        api_gacha_data_.user_arcana = api.data.user_arcana;
        // Only this branch reads voteTicket, so Normal and Artemis summons never lead to the
        // ticket popup.
        event_vote_ticket_ = api.data.voteTicket;
        Debug.Log("SummonType.Accounting");
      }
      else if (type == Academy.Common.GameData.SummonType.Artemis)
      {
        Debug.Log("SummonType.Artemis");
        var api = new API.GachaRareAPI(this);
        var post_data = new API.GachaPostData();
        post_data.cnt = summon_num;
        post_data.type = 7;// アルテミス
        api.SetPostParam(post_data);
        yield return StartCoroutine(api.RequestToPost());
        if ((api.data != null && api.data.code != 0) || api.error_data != null)
        {
          GameSystem.fade_controller.FadeOn((int)FadeController.BackType.kBlack, 0.5f, Color.clear);
          API.ErrorCodeList.ErrorCodePopup(api.data == null ? api.error_data.code : api.data.code, 100, null, CloseNomalErrorPopup, 100, null);
          GameSystem.button_controller.NextLayer();
          yield break;
        }
        api_gacha_data_.amethyst = api.data.amethyst;
        api_gacha_data_.freeAmethyst = api.data.freeAmethyst;
        api_gacha_data_.get_arcana = api.data.get_arcana;
        api_gacha_data_.user_arcana = api.data.user_arcana;
        // Only the Artemis branch copies moonFragment; the other branches leave the earlier value
        // in place.
        api_gacha_data_.moonFragment = api.data.moonFragment;
        Debug.Log("SummonType.Artemis");
      }

      // If type matched no branch, the lists below are built from whatever api_gacha_data_ already
      // holds.
      Debug.Log("****** ListCreate *****");
      // New lists are assigned rather than cleared, so a list obtained earlier through
      // GetSummonData keeps its old contents.
      summon_data_.get_summon_arcana_data = new List<GetSummonArcanaData>();
      summon_data_.user_summon_arcana_data = new List<UserSummonArcanaData>();
      for (int i = 0; i < api_gacha_data_.get_arcana.Count; i++)
			{
				// Each server value is cast to int field by field; newFlag exists only on drawn
				// entries, while evolution and mix counts exist only on owned entries.
				GetSummonArcanaData get_summon = new GetSummonArcanaData();
				
				get_summon.arcana_id = (int)api_gacha_data_.get_arcana[i].arcanaId;
				get_summon.evp = (int)api_gacha_data_.get_arcana[i].evp;
				get_summon.exp = (int)api_gacha_data_.get_arcana[i].exp;
				get_summon.level = (int)api_gacha_data_.get_arcana[i].level;
				get_summon.number = (int)api_gacha_data_.get_arcana[i].number;
				get_summon.rank = (int)api_gacha_data_.get_arcana[i].rank;
				get_summon.suit = (int)api_gacha_data_.get_arcana[i].suitId;
				get_summon.new_flag = (int)api_gacha_data_.get_arcana[i].newFlag;

        //*----- SUMMON時のファイル追加処理 -----*
        int arcana_suit = GameSystem.arcana_manager.GetSuit((int)api_gacha_data_.get_arcana[i].arcanaId);
        // The arcana manager is indexed by suit; the rank is shifted to zero-based, so a server
        // rank of 1 becomes 0.
        int arcana_rank = (int)api_gacha_data_.get_arcana[i].rank - 1;
        // Only suits with no entry yet are registered; a rank that IsSPArcana accepts is replaced
        // by 3 before AddArcanaData, which also gets the server's allDispRank.
        if (GameSystem.arcana_manager.arcana_data[arcana_suit] == null)
        {
          if (GameSystem.arcana_manager.IsSPArcana(arcana_rank)) arcana_rank = 3;
          GameSystem.arcana_manager.AddArcanaData(arcana_suit, arcana_rank, 0, api_gacha_data_.get_arcana[i].allDispRank);
        }
        //*-----

				summon_data_.get_summon_arcana_data.Add(get_summon);
			}

		// When the reply has no user_arcana the owned list stays empty; get_arcana gets no such
		// check.
		if (api_gacha_data_.user_arcana != null)
		{
			for (int i = 0; i < api_gacha_data_.user_arcana.Count; i++)
			{
				UserSummonArcanaData user_summon = new UserSummonArcanaData();
				
				user_summon.arcana_id = (int)api_gacha_data_.user_arcana[i].arcanaId;
				user_summon.evp = (int)api_gacha_data_.user_arcana[i].evp;
				user_summon.exp = (int)api_gacha_data_.user_arcana[i].exp;
				user_summon.level = (int)api_gacha_data_.user_arcana[i].level;
				user_summon.number = (int)api_gacha_data_.user_arcana[i].number;
				user_summon.rank = (int)api_gacha_data_.user_arcana[i].rank;
				user_summon.suit = (int)api_gacha_data_.user_arcana[i].suitId;
				user_summon.evolution_flag = (int)api_gacha_data_.user_arcana[i].evolutionFlag;
				user_summon.mixid_count = (int)api_gacha_data_.user_arcana[i].mixedCnt;

				summon_data_.user_summon_arcana_data.Add(user_summon);
			}
		}
		Debug.Log("****** ListCreate *****");

      yield return new WaitForSeconds(0);
    }

    /// <summary>
    /// APIから返ってきたデータを返す
    /// </summary>
    /// <returns></returns>
    public API.RareGachaData GetApiSummonData()
    {
      // Returns the stored instance itself, so callers see later changes that SummonApi makes to
      // its fields.
      return api_gacha_data_;
    }

    /// <summary>
    /// API関連のデータをクリアー
    /// </summary>
    public void ClearApiSummonData()
    {
      // The instance is replaced rather than reset, so a reference obtained earlier from
      // GetApiSummonData keeps the old data.
      api_gacha_data_ = null;
      api_gacha_data_ = new API.RareGachaData();
    }

    /// <summary>
    /// ローカル配列に保存したサモンのデータを返す
    /// </summary>
    /// <returns></returns>
    public SummonArcanaData GetSummonData()
    {
      return summon_data_;
    }

    /// <summary>
    /// イベントチケットを配っているか確認し配っている場合はポップアップを表示する
    /// </summary>
    public void CheckSummonItemData()
    {
      // The popup appears only when the last paid summon granted tickets; the count is reset
      // either way, so it shows at most once per summon.
      if (event_vote_ticket_ > 0)
      {
        var text = "";
        var text_table = GameTextBank.GameTextList.GetTable("Summon", "SUMMON_GET_VOTE_TICKET_INFO_FORMAT");
        // The item name text is formatted with the ticket count first, and that string is then
        // inserted into the info format text.
        text = string.Format(text_table.text, string.Format(GameTextBank.GameTextList.GetTable("Summon", "SUMMON_VOTE_ITEM_NAME").text, event_vote_ticket_));

        // The black back panel opened here is closed by ClosePopup when the popup is dismissed.
        GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 299, 0.7f, 0);
        GameSystem.popup_manager.SetPopup(
          0,
          new Vector2(600, 400),
          true,
          false,
          text,
          null,
          null,
          null,
          true,
          300,
          ClosePopup,
          Color.clear,
          Vector3.zero
        );
      }
      event_vote_ticket_ = 0;
    }

    /// <summary>
    /// ポップアップを閉じる
    /// </summary>
    /// <param name="flag"></param>
    private void ClosePopup(int flag)
    {
      GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
    }

    /// <summary>
    /// API2重デッキなどの場合はもう一度ガチャを回せるようにする。
    /// </summary>
    /// <param name="in_code"></param>
    private void CloseNomalErrorPopup(int in_code)
    {
      // Reverses the fade and button layer set up when SummonApi opened the error popup.
      GameSystem.fade_controller.FadeOff();
			GameSystem.button_controller.BackLayer();
			switch (in_code) 
			{
			// Reopens the selection for the summon type that failed; for Accounting a count of 1
			// goes to the single button and any other count to the multi button.
			case -1:
				switch (summon_type_)
				{
				case Academy.Common.GameData.SummonType.Normal:
					summon_marseille_popup_.NormalSummonSelect();
					break;
				case Academy.Common.GameData.SummonType.Accounting:
					if (num_ == 1)
						summon_marseille_popup_.AccountingOneButton(0);
					else
						summon_marseille_popup_.AccountingMultiButton(0);
					break;
				case Academy.Common.GameData.SummonType.Artemis:
					summon_marseille_popup_.ArtemisSummonSelect();
					break;
				}
				break;
			// This code closes the black back panel and sends the player to the Title scene
			// instead of back to summoning.
			case 20124:
				GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
				GameSystem.scene_manager.NextScene((int)SceneName.Title, true, false);
        break;

			// Any other code only re-enables the normal summon controls on the popup.
			default:
				summon_marseille_popup_.NormalSummonActive(true);
				break;
			}
			
    }

    void OnDestroy()
    {
      // Only reference fields are dropped; the type, count and ticket values stay as they are.
      api_gacha_data_ = null;
      summon_data_ = null;
      summon_marseille_popup_ = null;
    }
  }

}
