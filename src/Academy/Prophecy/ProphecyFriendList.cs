/*
 * Shows the friends who bet on one answer choice as a pooled, scrollable list and handles choosing
 * one of them to free ride on. FriendListView sets the helper balloon text and button visibility
 * from the selected prophecy's state. CreateFriendList then collects, sorts and spawns one
 * ProphecyFriend row for each matching friend entry. Tapping a row opens either a confirm popup or
 * a no-ticket popup; confirm, cancel and dismiss each restore the panel depths and pop the button
 * layer. Leaving through next or confirm plays the balloon close animation, and only then passes
 * control back to ProphecyPopup.FreeRideNext, with or without the chosen friend.
 */
namespace Academy.Prophecy
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using PathologicalGames;
    using Academy.GameData;
    using Academy.UI;
    using GameTextBank;

    public class ProphecyFriendList : MonoBehaviour
    {
        private const string TextBankSceneName = "Prophecy";

        [SerializeField] private Transform friend_list_trans_;      // フレンドリストの生成
        [SerializeField] private Transform list_parent_trans_;      // フレンドリストの生成親
        [SerializeField] private UIScrollView scroll_view_;         // svスクロール
        [SerializeField] private UILabel jyan_label_;               // ん？表記
        [SerializeField] private GameObject friend_list_object_;    // フレンドリスト
        [SerializeField] private ButtonTemplate next_button_;       // ボタンぽん
        [SerializeField] private UIGrid grid_;                      // グリッド
        [SerializeField] private ButtonTemplate friend_select_button_;  // 選択ボタンぽん
        [SerializeField] private ButtonTemplate friend_cancel_button_;  // 選択ボタンぽん
        [SerializeField] private UISprite friend_select_pop_sprite_;    // 選択確認ポップ
        [SerializeField] private ButtonTemplate friend_non_button_;     // フレンド非決定でポップ消すボタンぽん
        [SerializeField] private GameObject non_ticket_pop_;            // ポップ親
        [SerializeField] private ProphecyFriend select_friend_;         // 選択中のフレンド表示
        [SerializeField] private UIPanel jyan_panel_;
        [SerializeField] private UILabel non_ticket_pop_text_;
        [SerializeField] private UISprite ticket_sprite_;               // ボタンラベル
        [SerializeField] private GameObject jyan_balloon_object_;       // ん？吹き出し

        private ProphecyPopup prophecy_popup_;                      // 予想UIクラス
        /// <summary>
        /// Zero-based index of the answer choice; friend answer ids equal this value plus one.
        /// </summary>
        private int select_num_;
        private IEnumerator loading_;

        /// <summary>
        /// Callback for the close animation. Each CloseBalloonPopAnima call replaces it, so only
        /// the latest callback runs.
        /// </summary>
        private Action balloon_close_end_;

        private List<FriendProphecyData> friend_data_list_ = new List<FriendProphecyData>();
        /// <summary>
        /// The friend picked in the confirm popup, which FriendSelectOkButton passes to
        /// FreeRideNext.
        /// </summary>
        private FriendProphecyData select_friend_data_ = new FriendProphecyData();
        /// <summary>
        /// These three lists are filled in step with friend_data_list_, so index i in each refers
        /// to the same row.
        /// </summary>
        private List<Transform> friend_trans_list_ = new List<Transform>();
        private List<ButtonTemplate> friend_button_list_ = new List<ButtonTemplate>();
        private List<ProphecyFriend> prophecy_friend_list_ = new List<ProphecyFriend>();        

        public void FriendListView(ProphecyPopup prophecy_popup, int select_num)
        {
            // フレンドリスト前処理
            prophecy_popup_ = prophecy_popup;
            select_num_ = select_num;
            // Runs before GetFriendData clears the lists, so rows spawned by the previous call go
            // back to the pool first. On the first call the list is empty and nothing is
            // despawned.
            PrefabListDespown();

            // ん？テキスト設定
            if (AppGameData.temporary.select_prophecy_data.answer_list_type != 0) // ベット期間外
            {
                // The cases are tested in order: outside the betting period, then already
                // answered, then no choices, then no tickets. Example: during the betting period,
                // with choices present, the choice unanswered and 0 tickets, the label is
                // PROPHECY_JAN_TEXT_01 and the ticket sprite is prophecytest_ticket_03.
                jyan_label_.text = GameTextList.GetTable(TextBankSceneName, "PROPHECY_JAN_TEXT_11").text;
            }
            else if (ProphecyUtil.IsAlreadyAnswer(AppGameData.temporary.select_prophecy_data, select_num_)) // 回答済み
            {
                jyan_label_.text = GameTextList.GetTable(TextBankSceneName, "PROPHECY_JAN_TEXT_10").text;
            }
            else if (!ProphecyUtil.HasAnswerChoices(AppGameData.temporary.select_prophecy_data)) // 選択肢なし
            {
                jyan_label_.text = GameTextList.GetTable(TextBankSceneName, "PROPHECY_JAN_TEXT_11").text;
            }
            else if (GameSystem.user.item_data.ticket <= 0) // チケット持ってない
            {
                jyan_label_.text = GameTextList.GetTable(TextBankSceneName, "PROPHECY_JAN_TEXT_01").text;
                ticket_sprite_.spriteName = "prophecytest_ticket_03";
            }
            else // 普通のフレンド選択
            {
                jyan_label_.text = GameTextList.GetTable(TextBankSceneName, "PROPHECY_JAN_TEXT_02").text;
                ticket_sprite_.spriteName = "prophecytest_ticket_02";
            }

            // ボタンとか、非表示とかそういう
            if (!CanAnswer())
            {
                // CanAnswer does not look at tickets, so with no tickets the next button and
                // ticket sprite stay visible; the missing ticket is handled when a row is tapped.
                ticket_sprite_.cachedGameObject.SetActive(false);
                next_button_.gameObject.SetActive(false);
            }
            else
            {
                ticket_sprite_.cachedGameObject.SetActive(true);
                next_button_.gameObject.SetActive(true);
            }
            // Preset to the no-ticket message; FriendSelectButton replaces it with
            // PROPHECY_POP_TEXT_02 for special categories.
            non_ticket_pop_text_.text = GameTextList.GetTable(TextBankSceneName, "PROPHECY_POP_TEXT_01").text;

            // ボタンデリゲ
            next_button_.SetDelegate(NextButton);
            friend_select_button_.SetDelegate(FriendSelectOkButton);
            friend_cancel_button_.SetDelegate(FriendSelectCancelButton);
            friend_non_button_.SetDelegate(FriendNonButton);

            // Panel
            jyan_panel_.depth = 10;
            // 10 and 4 are the resting depths. FriendSelectButton raises both to 103 for the
            // confirm popup, and the close handlers set them back to these values.
            prophecy_popup_.jyan_popup.SetBasePanelDepth(4);

            // フレンドリスト処理
            friend_list_object_.SetActive(true);
            // Rows are spawned before Reposition and ResetPosition so that both work on the new
            // children.
            CreateFriendList();

            grid_.Reposition();         // グリッドの再構築
            scroll_view_.ResetPosition();   // スクロールのリセット

            // ブラック出す
            GameSystem.launcher.LauncherBlackActive(true);
        }

        // フレンド一覧終了処理
        public void FriendListViewReset()
        {
            // Hides the list and the confirm popup without despawning rows; those rows return to
            // the pool on the next FriendListView call.
            friend_list_object_.SetActive(false); // 全非表示
            friend_select_pop_sprite_.alpha = 0f;
        }

        private void CreateFriendList()
        {
            // 回答済みかどうか
            var isAlreadyAnswer = ProphecyUtil.IsAlreadyAnswer(AppGameData.temporary.select_prophecy_data, select_num_);

            // フレンドデータの作成（ソート済み）
            GetFriendData();

            // プレハブリストの生成
            PathologicalGames.PrefabPool pool_infomation = new PathologicalGames.PrefabPool(friend_list_trans_);
            // The row prefab's pool is registered on each call, before rows are spawned from it.
            GameSystem.scene_controller.PrefabPoolCreate(pool_infomation);

            // フレンドリストの生成
            for (int i = 0; i < friend_data_list_.Count; i++)
            {
                // Assigning parent keeps the world scale, so localScale is reset to one
                // afterwards.
                Transform tra = GameSystem.scene_controller.PoolObjectCreate(friend_list_trans_);
                tra.parent = list_parent_trans_;
                tra.localScale = Vector3.one;

                friend_trans_list_.Add(tra);
                friend_button_list_.Add(tra.GetComponent<ButtonTemplate>());
                prophecy_friend_list_.Add(tra.GetComponent<ProphecyFriend>());

                // フレンドデータの初期化
                prophecy_friend_list_[i].Initialize(friend_data_list_[i], select_num_, scroll: scroll_view_, is_already_answer: isAlreadyAnswer);

                // ボタンフラグ登録
                friend_button_list_[i].return_flag = i;

                // ボタン登録
                friend_button_list_[i].SetDelegate(FriendSelectButton);
            }
        }

        // ベット可能かどうか
        private bool CanAnswer()
        {
            // Betting is allowed only in the betting period (answer_list_type 0), when answer
            // choices exist and this choice is not yet answered.
            if (AppGameData.temporary.select_prophecy_data.answer_list_type != 0)
                return false;
            if (!ProphecyUtil.HasAnswerChoices(AppGameData.temporary.select_prophecy_data))
                return false;
            if (ProphecyUtil.IsAlreadyAnswer(AppGameData.temporary.select_prophecy_data, select_num_))
                return false;

            return true;
        }

        // つぎへ
        private void NextButton(int flag)
        {
            // The button layer is popped at once. The list is hidden and FreeRideNext(false, null)
            // is called only when the close animation completes.
            GameSystem.button_controller.BackLayer();
            CloseBalloonPopAnima(() => {
                // 予想ポップの進行
                prophecy_popup_.FreeRideNext(false, null);
                
                friend_list_object_.SetActive(false);
                friend_select_pop_sprite_.alpha = 0f;
            });
        }

        // フレンド選択時時処理
        private void FriendSelectButton(int flag)
        {
            // ベット不可なら選択不可
            if (!CanAnswer())
                return;
            
            // Pushes a button layer that FriendSelectOkButton, FriendSelectCancelButton or
            // FriendNonButton later pops.
            GameSystem.button_controller.NextLayer();

            // ブラックの表示
            GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 102, 0.7f, 0);

            // ボタンリセット
            friend_select_button_.ResetLayer();
            friend_cancel_button_.ResetLayer();

            // スペシャルカテゴリの場合
            if (ProphecyUtil.IsSpecialProphecyCategory(AppGameData.temporary.select_prophecy_data))
            {
                // Special categories always get this popup, whatever the ticket count, because
                // this test comes first.
                non_ticket_pop_text_.text = GameTextList.GetTable(TextBankSceneName, "PROPHECY_POP_TEXT_02").text;
                non_ticket_pop_.SetActive(true);
            }
            // 普通のケース
            else if (GameSystem.user.item_data.ticket >= 1)
            {
                // flag indexes the sorted friend_data_list_, so it matches the tapped row. The
                // confirm popup's ProphecyFriend is filled without a scroll view.
                select_friend_.Initialize(friend_data_list_[flag], select_num_);
                select_friend_data_ = friend_data_list_[flag];
                friend_select_pop_sprite_.alpha = 1f;

                // 103 lifts the helper panel and the jyan popup for the confirm state.
                jyan_panel_.depth = 103;
                prophecy_popup_.jyan_popup.SetBasePanelDepth(103);
                jyan_label_.text = GameTextList.GetTable(TextBankSceneName, "PROPHECY_JAN_TEXT_03").text;
            }
            else if (GameSystem.user.item_data.ticket <= 0)
            {
                // Together the two ticket tests cover every count, so one of the three branches
                // always runs.
                non_ticket_pop_text_.text = GameTextList.GetTable(TextBankSceneName, "PROPHECY_POP_TEXT_01").text;
                non_ticket_pop_.SetActive(true);
            }

        }

        // フレンド確定
        private void FriendSelectOkButton(int flag)
        {
            // Restores the depths and pops the layer first, then waits for the balloon to close
            // before FreeRideNext(true, select_friend_data_) resolves the free ride and the list
            // is hidden.
            GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, -2, 3, 0.7f,0);

            jyan_panel_.depth = 10;
            prophecy_popup_.jyan_popup.SetBasePanelDepth(4);

            GameSystem.button_controller.BackLayer();

            CloseBalloonPopAnima(() => {
                // 便乗解決
                prophecy_popup_.FreeRideNext(true, select_friend_data_);
                
                friend_list_object_.SetActive(false);
                friend_select_pop_sprite_.alpha = 0f;
            });
        }

        // フレンド変更時選択ボタン
        private void FriendSelectCancelButton(int flag)
        {
            // Returns to the list without a choice, resetting the label to the no-ticket or normal
            // text based on the current ticket count.
            friend_select_pop_sprite_.alpha = 0f;
            GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, -2, 3, 0.7f, 0);

            jyan_panel_.depth = 10;
            prophecy_popup_.jyan_popup.SetBasePanelDepth(4);
            if (GameSystem.user.item_data.ticket <= 0)
            {
                jyan_label_.text = GameTextList.GetTable(TextBankSceneName, "PROPHECY_JAN_TEXT_01").text;
            }
            else
            {
                jyan_label_.text = GameTextList.GetTable(TextBankSceneName, "PROPHECY_JAN_TEXT_02").text;
            }
            
            GameSystem.button_controller.BackLayer();
        }

        private void FriendNonButton(int flag) // ポップなんか否定的なやつ
        {
            // Closes the no-ticket or special-category popup and restores the same depths and
            // layer as cancel.
            non_ticket_pop_.SetActive(false);
            GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, -2, 3, 0.7f, 0);

            jyan_panel_.depth = 10;
            prophecy_popup_.jyan_popup.SetBasePanelDepth(4);
            
            GameSystem.button_controller.BackLayer();
        }

        // 制御に必要なフレンドデータを作成
        private void GetFriendData()
        {
            // 初期化
            friend_trans_list_.Clear();
            // Drops references to the rows despawned in FriendListView; CreateFriendList refills
            // these lists.
            friend_data_list_.Clear();
            friend_button_list_.Clear();
            prophecy_friend_list_.Clear();

            // プロフェシーデータの探索
            for (int friend = 0; friend < AppGameData.temporary.select_prophecy_friend_data.Count; friend++)
            {
                // A friend is added once for each of its answer entries whose id equals
                // select_num_ + 1, so two such entries list that friend twice.
                for (int bet = 0; bet < AppGameData.temporary.select_prophecy_friend_data[friend].friend_answer_data.Count; bet++)
                {
                    // 番号比較
                    if (select_num_ + 1 == AppGameData.temporary.select_prophecy_friend_data[friend].
                                                                        friend_answer_data[bet].friend_anser_id)
                    {
                        friend_data_list_.Add(AppGameData.temporary.select_prophecy_friend_data[friend]);
                    }
                }
            }
            // 優先順位でソート
            friend_data_list_ = SortFriendData(friend_data_list_);
        }

        /// <summary>
        /// LINQ OrderByDescending is a stable sort, so the last pass is the primary key and earlier
        /// passes break ties. The result is friends who free ride on the player first, then
        /// confidence flag 1 before 0, then the higher bet, then the higher total hit rate.
        /// Example: two friends without free ride and with flag 0, betting 500 and 300, are ordered
        /// by bet; if both bet 500, the higher all_percent comes first.
        /// </summary>
        private List<FriendProphecyData> SortFriendData(List<FriendProphecyData> list)
        {
            //総合ソート
            list = list.OrderByDescending(d => d.all_percent).ToList();

            // ベット数ソート
            list = list.OrderByDescending(d => ProphecyUtil.GetFriendAnswerData(d.friend_answer_data, select_num_, true).friend_amount).ToList();

            // 即死チケ
            list = list.OrderByDescending(d => ProphecyUtil.GetFriendAnswerData(d.friend_answer_data, select_num_, true).friend_confident_flg).ToList();

            // 便乗貰うソート
            list = list.OrderByDescending(d => ProphecyUtil.IsFriendFreeRideToMe(d, select_num_) ? 1 : 0).ToList();
            return list;
        }

        // リストをプールに返す
        private void PrefabListDespown()
        {
            // Returns each row spawned by the previous CreateFriendList call; the lists themselves
            // are cleared later in GetFriendData.
            for (int i = 0; i < friend_trans_list_.Count; i++)
            {
                GameSystem.scene_controller.PoolDespown(friend_trans_list_[i]);
            }
        }

        // 吹き出し出現処理
        public void BalloonPopAnima()
        {
            // iTween ScaleFrom jumps to the given scale and tweens back to the current one.
            // Setting the scale to one first therefore makes the balloon grow from zero to one
            // over 0.5 seconds.
            jyan_balloon_object_.transform.localScale = Vector3.one;
            jyan_balloon_object_.SetActive(true);

            Hashtable balloon_ani_ht = new Hashtable();
            balloon_ani_ht.Clear();
            balloon_ani_ht.Add("islocal", true);
            balloon_ani_ht.Add("scale", Vector3.zero);
            balloon_ani_ht.Add("time", 0.5f);
            balloon_ani_ht.Add("easetype", iTween.EaseType.easeOutQuint);

            iTween.ScaleFrom(jyan_balloon_object_, balloon_ani_ht);
        }

        // 吹き出し終了アニメーション
        public void CloseBalloonPopAnima(Action in_end)
        {
            // Here the current scale is zero and the from-scale is one, so the balloon shrinks
            // from one to zero over 0.2 seconds.
            balloon_close_end_ = in_end;
            jyan_balloon_object_.transform.localScale = Vector3.zero;

            Hashtable balloon_ani_ht = new Hashtable();
            balloon_ani_ht.Clear();
            balloon_ani_ht.Add("islocal", true);
            balloon_ani_ht.Add("scale", Vector3.one);
            balloon_ani_ht.Add("time", 0.2f);
            balloon_ani_ht.Add("easetype", iTween.EaseType.easeOutQuint);

            // When the tween ends, iTween sends CloseBalloonComplete to this GameObject, which
            // runs the stored callback.
            balloon_ani_ht.Add("oncomplete", "CloseBalloonComplete");
            balloon_ani_ht.Add("oncompletetarget", base.gameObject);

            iTween.ScaleFrom(jyan_balloon_object_, balloon_ani_ht);
        }

        private void CloseBalloonComplete()
        {
            // A null callback is skipped.
            if (balloon_close_end_ != null)
                balloon_close_end_();
        }
    }
}
