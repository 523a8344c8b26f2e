/*
 * Shows a list of up to ten saved battles and restarts one of them when it is chosen.
 * ReserveBattleApi fetches the saved list and, on success, builds one pooled button per entry.
 * OpenList shows the list over a black backdrop and pushes a button layer, and CloseList reverses
 * both. A chosen button passes its index to SelectBattle, which loads that battle's enemy data,
 * posts the previously current battle to the save API, marks the environment as resumed from a
 * save and switches scene. Failed requests show an error popup and are retried in a loop until the
 * server returns code 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Academy;
using Academy.UI;
using Academy.MyRoom;
using Academy.GameData;

namespace Academy.ArcanaBattle
{
    /// <summary>バトル予約リスト</summary>
	public class BattleReserveList : BattleObjectBase
    {
        /// <summary>刻まれし記憶</summary>
        [SerializeField]
        GameObject reserve_button_obuject_;

        /// <summary>ベース</summary>
        [SerializeField]
        Transform list_base_;

        /// <summary>ベーススプライト</summary>
        [SerializeField]
        GameObject list_base_sprite_;

        /// <summary>グリッド</summary>
        [SerializeField]
        UIGrid grid_;

        /// <summary>スライダー</summary>
        [SerializeField]
        UISlider slider_;

        /// <summary>戻るボタン</summary>
        [SerializeField]
        DecisionButton back_button_;

        /// <summary>記憶カウントラベル</summary>
        [SerializeField]
        UILabel reserve_count_label_;

        /// <summary>リストベースUIパネル</summary>
        [SerializeField]
        UIPanel list_base_panel_;

        /// <summary>エラーポップアップ</summary>
        bool error_popup_;

        /// <summary>ボタンリスト</summary>
        ReserveBattleButton[] list_button_;

        /// <summary>
        /// Starts as an empty response so the savedBattle null checks work before ReserveBattleApi
        /// has succeeded; a successful request replaces it.
        /// </summary>
        API.SavedBattle saved_battle_data_ = new API.SavedBattle();

        /// <summary>リスト開くデリゲート</summary>
        public PushDelegate push_list { get; set; }

        /// <summary>戻るデリゲート</summary>
        public PushDelegate push_back { get; set; }

        /// <summary>エラーコード</summary>
        public int error_code { get; set; }
        /// <summary>
        /// Number of saved battles from the last successful list request; stays 0 until then.
        /// </summary>
        public int save_count { get; set; }

        /// <summary>
        /// 準備
        /// </summary>
        /// <param name="in_controller"></param>
        public override void Preparation(ArcanaBattleController in_controller)
        {

            base.Preparation(in_controller);

            // The back button closes the list; CloseList ignores the int it receives.
            back_button_.SetDelegate(CloseList);
            // Keeps the list panel drawn one depth above this object's own panel.
            list_base_panel_.depth = GetComponent<UIPanel>().depth + 1;
            list_base_sprite_.SetActive(false);

            // Reset so callers polling these values see no error and no saved battles until
            // ReserveBattleApi has run.
            this.error_code = 0;
            this.save_count = 0; }

        /// <summary>
        /// リスト開く
        /// </summary>
        public void OpenList()
        {
            // The black backdrop sits two depths below the list panel, so it covers the screen
            // behind the list but not the list itself.
            GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, list_base_panel_.depth - 2, 0.7f, 0);
            // Opens a new button layer for the list; CloseList and BattleStartApi call BackLayer
            // to leave it.
            GameSystem.button_controller.NextLayer();

            // When the list API has not succeeded, savedBattle may be null; the label then keeps
            // its previous text and no button is shown.
            if (saved_battle_data_.savedBattle != null)
            {
                // The fixed maximum of ten matches the cap in ButtonCreate; for example, three
                // saved battles read "3/10".
                reserve_count_label_.text = saved_battle_data_.savedBattle.Count + "/10";

            }
            list_base_.gameObject.SetActive(true);
            list_base_sprite_.SetActive(true);

            // Re-enables the buttons that CloseList disabled; like ButtonCreate, it stops after
            // the first ten entries.
            for(int i = 0; saved_battle_data_.savedBattle != null && i < saved_battle_data_.savedBattle.Count; i++)
            {
                if(i >= 10)
                {
                    break;
                }
                list_button_[i].ButtonActive(true);
            }

            // Re-lays out the grid and scrolls back to the top each time the list opens.
            grid_.Reposition();
            slider_.value = 0;

            // Button input is enabled only after the short wait in OnButton.
            StartCoroutine(OnButton());

        }
        /// <summary>
        /// Builds buttons from saved_battle_data_ after each successful list request and does
        /// nothing while savedBattle is null. Each button's return_flag is its list index, which
        /// SelectBattle uses to look up the battle id. The pool limit is the full entry count, but
        /// at most ten buttons are created.
        /// </summary>
        void ButtonCreate()
        {

            if (saved_battle_data_.savedBattle == null)
            {
                return;
            }

            PathologicalGames.PrefabPool prefab_pool = new PathologicalGames.PrefabPool(reserve_button_obuject_.transform);
            prefab_pool.limitAmount = saved_battle_data_.savedBattle.Count;
            GameSystem.scene_controller.PrefabPoolCreate(prefab_pool);

            list_button_ = new ReserveBattleButton[saved_battle_data_.savedBattle.Count];

            Transform prefab_obj;
            for (int i = 0; i < saved_battle_data_.savedBattle.Count; i++)
            {
                if(i >= 10)
                {
                    break;
                }

                prefab_obj = GameSystem.scene_controller.PoolObjectCreate(reserve_button_obuject_.transform);
                prefab_obj.parent = list_base_;
                prefab_obj.localScale = Vector3.one;

                list_button_[i] = prefab_obj.GetComponent<ReserveBattleButton>();
                list_button_[i].return_flag = i;
                list_button_[i].SetDelegate(SelectBattle);
                list_button_[i].Initialize(saved_battle_data_.savedBattle[i]);
                list_button_[i].ButtonActive(true);

            }
        }

        /// <summary>
        /// ボタンタグにいれる
        /// </summary>
        /// <returns></returns>
        IEnumerator OnButton()
        {
            // ボタン操作可能まで待機//
            for (int i = 0; i < 10; i++)
            {
                // Yields for ten frames before the buttons are put back on the active input layer.
                yield return true;
            }

            // Relies on list_button_ having been filled by ButtonCreate.
            for(int i = 0; i < list_button_.Length; i++)
            {
                list_button_[i].ResetLayer();
            }
            back_button_.ResetLayer();

        }

        /// <summary>
        /// エラー確認
        /// </summary>
        /// <param name="f"></param>
        void ErrorPopupClose(int f)
        {
            // Clearing this flag ends the wait loop in BattleStartApi, so the save request is sent
            // again.
            error_popup_ = false;

        }

        /// <summary>
        /// 保存したバトル選択
        /// </summary>
        /// <param name="flag"></param>
        void SelectBattle(int flag)
        {
            // flag is the button's return_flag, the index into savedBattle assigned in
            // ButtonCreate.
            StartCoroutine(BattleStartApi(saved_battle_data_.savedBattle[flag].id));
        }

        /// <summary>
        /// 保存バトルスタートAPI
        /// </summary>
        /// <param name="battle_id"></param>
        /// <returns></returns>
        IEnumerator BattleStartApi(int battle_id)
        {

            // Leaves the list's button layer, opened by OpenList, before loading starts.
            GameSystem.button_controller.BackLayer();


            // Captured before LoadEnemyData runs; this id, not the selected saved one, is posted
            // to the save API and stored as before_battle_id.
            int before_battle_id = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;


            // Retries loading the chosen battle's enemy data until arcana_manager reports error
            // code 0. It pauses while that manager's error popup is open, so each retry starts
            // only after the player closes it.
            do
            {
                GameSystem.scene_manager.ActiveLoadingIcon(true);

                yield return StartCoroutine(GameSystem.arcana_manager.LoadEnemyData(true, -1, -1, battle_id, true, true));

                if (GameSystem.arcana_manager.is_active_error_popup)
                {
                    GameSystem.scene_manager.ActiveLoadingIcon(false);
                    while (GameSystem.arcana_manager.is_active_error_popup)
                    {
                        yield return 0;
                    }
                }

            } while (GameSystem.arcana_manager.error_code != 0);

            yield return 0;
            // Posts the previous battle id to the save API until the response code is 0; a nonzero
            // code shows a popup and waits for ErrorPopupClose before looping.
            do
            {
                GameSystem.scene_manager.ActiveLoadingIcon(true);


                var success_api = new API.SavedBattleSaveAPI(this);
                success_api.SetPostParam(new API.BattleSavePost { id = before_battle_id });

                yield return StartCoroutine(success_api.RequestToPost());


                // The code comes from data if present, else from error_data, else -1, so a
                // response with neither body counts as a failure and is retried.
                error_code = 0;

                if (success_api == null)
                {
                    error_code = -1;
                }
                else if (success_api.data != null)
                {
                    error_code = success_api.data.code;
                }
                else if (success_api.error_data != null)
                {
                    error_code = success_api.error_data.code;

                }
                else
                {
                    error_code = -1;
                }

                if (error_code != 0)
                {
                    error_popup_ = true;
                    GameSystem.scene_manager.ActiveLoadingIcon(false);
                    API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, ErrorPopupClose, 100, null);

                    while (error_popup_)
                    {
                        yield return 0;
                    }
                }
                else
                {
                    // Flags the environment as a battle resumed from a save and records which
                    // battle was current before it.
                    AppGameData.temporary.arcana_battle_container.battle_environment.saved = true;
                    AppGameData.temporary.arcana_battle_container.battle_environment.battole_to_saved = true;

                    AppGameData.temporary.arcana_battle_container.battle_environment.before_battle_id = before_battle_id;
                    GameSystem.fade_controller.FadeOut(100, 1f, 0.3f, new Color());
                    // Started by name; NextScene waits for this fade-out to finish before changing
                    // scene.
                    StartCoroutine("NextScene");
                }


            } while (error_code != 0);
        }

        /// <summary>
        /// 次シーン
        /// </summary>
        /// <returns></returns>
        IEnumerator NextScene()
        {
            while (GameSystem.fade_controller.IsFade())
            {
                yield return null;
            }
            // Holds a black backdrop at depth 8 across the scene change, then removes it one
            // second after push_list is called.
            GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 8, 0.7f, 0);


            GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ArcanaBattle);

            if (push_list != null)
            {
                push_list();
            }
            yield return new WaitForSeconds(1.0f);

            GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);


        }

        /// <summary>
        /// リスト閉じる
        /// </summary>
        /// <param name="flag"></param>
        void CloseList(int flag)
        {
            // Undoes OpenList: removes the backdrop, pops the button layer and hides the list and
            // its buttons.
            GameSystem.fade_controller.BackOff(FadeController.BackType.kBlack);
            GameSystem.button_controller.BackLayer();
            list_base_.gameObject.SetActive(false);
            list_base_sprite_.SetActive(false);

            if (list_button_ != null)
            {
                for (int i = 0; i < list_button_.Length; i++)
                {
                    if (i >= 10)
                    {
                        break;
                    }
                    list_button_[i].ButtonActive(false);
                }
            }
            // push_back is called without a null check, so it has to be assigned before the back
            // button can be pressed.
            push_back();


        }

        /// <summary>
        /// リザーブバトルAPI
        /// </summary>
        /// <returns></returns>
        public IEnumerator ReserveBattleApi()
        {
            // Starts at -1 so a caller polling error_code sees a failure value until the response
            // has been read.
            error_code = -1;

            var success_api = new API.SavedBattleListAPI(this);

            yield return StartCoroutine(success_api.RequestToPost());

            if (success_api == null)
            {
                error_code = -1;
            }
            else if (success_api.data != null)
            {
                error_code = success_api.data.code;
            }
            else if (success_api.error_data != null)
            {
                error_code = success_api.error_data.code;

            }
            else
            {
                error_code = -1;
            }


            // On code 0 the response replaces the stored list and buttons are built from it. Any
            // other code shows a popup whose close callback, PushReserveErrorEnd, restarts this
            // request, so it repeats until it succeeds.
            if (error_code == 0)
            {
                saved_battle_data_ = success_api.data;
                ButtonCreate();

                if (saved_battle_data_.savedBattle != null)
                {
                    save_count = saved_battle_data_.savedBattle.Count;
                }
            }
            else
            {
                API.ErrorCodeList.ErrorCodePopup(error_code, 100, PushReserveErrorEnd, null, 500, null);

            }

        }

        /// <summary>
        /// エラー閉じる
        /// </summary>
        /// <param name="flag"></param>
        private void PushReserveErrorEnd(int flag)
        {
            StartCoroutine(ReserveBattleApi());

        }

        /// <summary>オブジェクト破棄</summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Clears the back button's delegate and drops every reference, so the destroyed object
            // keeps no callbacks alive.
            back_button_.DelegateClear();

            push_list = null;
            push_back = null;

            reserve_button_obuject_ = null;
            list_base_ = null;
            list_base_sprite_ = null;
            grid_ = null;
            slider_ = null;
            back_button_ = null;
            reserve_count_label_ = null;
            list_base_panel_ = null;
            list_button_ = null;
            saved_battle_data_ = null;

        }
    }
}
