/*
 * Builds and drives the prophecy question screen: answer buttons in a grid, the question panel
 * with its tweet timeline, the bet popup and the special popup, all spawned from prefab pools
 * through the scene controller. Initialize must run first. It creates these in a fixed order, and
 * later calls such as PushAnswerButton, AnswerFrendBalloonActive and DespownProphecyPrefab use the
 * references it stores. Each answer button receives its answer data, its free-ride datum, the
 * friends who bet on it and whether the player already answered it. The remaining methods refresh
 * button data, save answers, toggle the friend balloons and decide whether another bet may be
 * placed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

using Academy.Common;
using Academy.UI;
using Academy.GameData;

namespace Academy.Prophecy
{
    public class ProphecyManager : ManagerBase<ProphecyController>
    {
        private const string TextBankSceneName_ = "Prophecy";

        [SerializeField] private GameObject answer_button_object_;
        [SerializeField] private GameObject prophecy_panel_object_;
        [SerializeField] private GameObject answer_popup_object_;
        [SerializeField] private GameObject timeline_object_;
        [SerializeField] private Transform amethyst_pop_trans_;
        [SerializeField] private Transform special_pop_trans_;
        private UIGrid ui_grid_;

        /// <summary>
        /// Passed to every spawned component; set through GetComponent in Initialize.
        /// </summary>
        private ProphecyManager manager_;
        /// <summary>
        /// One entry per answer choice, where index i is the choice with id i + 1.
        /// </summary>
        private List<ProphecyAnswerData> answer_data_ = new List<ProphecyAnswerData>();

        private AnswerButton[] answer_button_;                          // プレハブ
        private ProphecyQuestion prophecy_question_;
        private ProphecyPopup prophecy_popup_;                          // 予想UIクラス
        private ProphecySpecialPopup special_pop_ ;                     // スペシャルポップ
        private TimeLineScroll time_line_;                              // タイムラインバーナー
        private ProphecyData question_data_ = new ProphecyData();       // 問題文用の情報
        private API.PredictionTweetData tweet_api_data_;

        /// <summary>
        /// Grid cell size applied in AnswerButtonCreate.
        /// </summary>
        private float cell_width_ = 280f;
        private float cell_height_ = 110f;

        /// <summary>
        /// Scratch list rebuilt for each answer button in AnswerButtonCreate.
        /// </summary>
        private List<FriendProphecyData> friend_data_list_ = new List<FriendProphecyData>();

        public ProphecyPopup prophecy_popup { get { return prophecy_popup_; } }
        public string TextBankSceneName { get { return TextBankSceneName_; } }
        public ProphecySpecialPopup special_pop { get { return special_pop_; } }
        public ProphecyQuestion prophecy_question { get { return prophecy_question_; } }

        #region 初期化,生成処理等

        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Initialize(ProphecyController controller)
        {
            base.Initialize(controller);
            transform_.localScale = Vector3.one;

            ui_grid_ = GetComponent<UIGrid>();
            // manager_ must be set before the create calls, which pass it to the spawned
            // components.
            manager_ = GetComponent<ProphecyManager>();

            AnswerButtonCreate();
            QuestionCreate();
            AnswerPopupCreate();
            AmethystPopupPool();
            SpecialPopupCreate();
        }

        /// <summary>
        /// プレハブ群の開放処理
        /// </summary>
        public void DespownProphecyPrefab()
        {
            // Returns each spawned instance to its pool. The amethyst pool only gets registered in
            // this class and has no instance spawned here.
            for (int i = 0; i < answer_button_.Length; i++)
            {
                scene_controller_.PoolDespown(answer_button_[i].transform);
            }

            scene_controller_.PoolDespown(prophecy_question_.transform);
            scene_controller_.PoolDespown(time_line_.transform);
            scene_controller_.PoolDespown(prophecy_popup_.transform);
            scene_controller_.PoolDespown(special_pop_.transform);
        }

        /// <summary>
        /// 回答ボタンにデータを反映
        /// </summary>
        public void AnswerButtonDataReflection()
        {
            // Refreshes the existing buttons in place without spawning; answer_data_ must hold at
            // least as many entries as there are buttons.
            answer_data_ = scene_controller_.GetAnswerData();
            var free_ride_api_data = scene_controller_.GetFriendFreeNumData();
            for (int i = 0; i < answer_button_.Length; i++)
            {
                // Ids are one-based, so button 0 takes the datum with answerId 1.
                var datum = free_ride_api_data.Find(d => d.answerId == i + 1);
                answer_button_[i].Initialize(manager_, answer_data_[i], i, datum);
            }
        }

        /// <summary>
        /// 回答択が押されたかどうか
        /// </summary>
        public void PushAnswerButton(int button_num)
        {
            // The popup receives the whole answer list along with the pressed index.
            prophecy_popup_.ActivePopup(answer_data_, button_num);
        }

        /// <summary>
        /// ファイルに回答データの保存
        /// </summary>
        public void SaveAnswerData(List<ProphecyAnswerData> answer_data, int save_num)
        {
            scene_controller_.SaveAnswerData(answer_data, save_num);
        }
        #endregion

        #region アニメーション処理等

        /// <summary>
        /// フレンド用の吹き出し出現処理
        /// </summary>
        public void AnswerFrendBalloonActive(bool active)
        {
            // With no friend data, the question panel plays its no-friend animation; otherwise
            // each answer button toggles its balloon. The loop counts answer_data_ but indexes
            // answer_button_, so both must have the same length.
            if (AppGameData.temporary.select_prophecy_friend_data.Count == 0)
            {
                prophecy_question_.NonFriendPopAnima(active);
            }
            else if (AppGameData.temporary.select_prophecy_friend_data.Count > 0)
            {
                for (int i = 0; i < answer_data_.Count; i++)
                {
                    answer_button_[i].BalloonActive(active);
                }
            }
        }

        /// <summary>
        /// 空ベット出来るかを調査
        /// </summary>
        public bool OnecAnswerCheck()
        {
            //1つでも0ベットがあるか調べる
            bool Check = false;
            // Check is true when any answer already has a bet placed; bet_price -1 means none.
            for (int i = 0; i < answer_data_.Count; i++)
            {
                if (answer_data_[i].bet_price >= 0)
                {
                    Check = true;
                }
            }

            // Worked case: bet prices -1, 500, -1 with onceAnswerFlag 1 return false; all -1, or
            // any flag other than 1, return true.
            if (Check && question_data_.onceAnswerFlag == 1)
            {
                //0ベットがなく、onceAnswerFlagが有効になっているか
                return false;
            }
            return true;
        }

        /// <summary>
        /// 問題文のテクスチャロードアニメ
        /// </summary>
        public IEnumerator QuestionPanelLoadTexture()
        {
            // Yields until the question panel's texture coroutine finishes, so a caller that
            // yields on this also waits for the load.
            yield return StartCoroutine(prophecy_question_.LoadTexture());
        }

        #endregion

        #region プレハブ生成処理

// 各種プレハブ生成

        /// <summary>
        /// 回答ボタン生成
        /// </summary>
        private void AnswerButtonCreate()
        {
            answer_data_ = scene_controller_.GetAnswerData();

            //回答ボタンの生成
            answer_button_ = new AnswerButton[answer_data_.Count];
            PrefabPool pool_infomation = new PrefabPool(answer_button_object_.transform);
            // The pool limit equals the answer count, which is also the number of buttons spawned
            // below.
            pool_infomation.limitAmount = answer_data_.Count;
            scene_controller_.PrefabPoolCreate(pool_infomation);

            var free_ride_api_data = scene_controller_.GetFriendFreeNumData();
            for (int i = 0; i < answer_data_.Count; i++)
            {
                var datum = free_ride_api_data.Find(d => d.answerId == i + 1);  // あまりにも嫌な方法だがAPI側がfindを採用しているので問題なかろう
                // Each button is parented to this grid object and given unit scale before
                // Initialize runs.
                Transform tra = scene_controller_.PoolObjectCreate(answer_button_object_.transform);
                tra.parent = transform_;
                tra.localScale = Vector3.one;
                answer_button_[i] = tra.GetComponent<AnswerButton>();
                answer_button_[i].Initialize(manager_, answer_data_[i], i, datum);

                //フレンドが回答しているか調査
                friend_data_list_.Clear();

                // プロフェシーデータの探索
                for (int friend = 0; friend < AppGameData.temporary.select_prophecy_friend_data.Count; friend++)
                {
                    // Collects every friend with an entry whose id is i + 1. The list is cleared
                    // for each button before BalloonNameSet receives it.
                    for (int bet = 0; bet < AppGameData.temporary.select_prophecy_friend_data[friend].friend_answer_data.Count; bet++)
                    {
                        // 番号比較
                        if (i + 1 == AppGameData.temporary.select_prophecy_friend_data[friend].friend_answer_data[bet].friend_anser_id)
                        {
                            //フレンドデータがあればリストに追加
                            friend_data_list_.Add(AppGameData.temporary.select_prophecy_friend_data[friend]);
                        }
                    }
                }

                answer_button_[i].BalloonNameSet(friend_data_list_);

                //回答済み判定
                if (AppGameData.temporary.select_prophecy_data.answer_id_list != null)
                {
                    for (int j = 0; j < AppGameData.temporary.select_prophecy_data.answer_id_list.Count; j++)
                    {
                        if (i + 1 == AppGameData.temporary.select_prophecy_data.answer_id_list[j].id)
                        {
                            // A button is marked when any id in answer_id_list equals i + 1; a
                            // null list leaves every button unmarked.
                            answer_button_[i].AnswerHieEffectActive(true);
                        }
                    }
                }
            }
            ui_grid_.cellWidth = cell_width_;
            ui_grid_.cellHeight = cell_height_;
            // NGUI's Vertical arrangement with maxPerLine 4 stacks buttons down a column and
            // starts a new column after four. So six answers give one column of four and one of
            // two, 280 apart.
            ui_grid_.arrangement = UIGrid.Arrangement.Vertical;
            ui_grid_.maxPerLine = 4;
            ui_grid_.Reposition();
            transform_.localPosition = new Vector3(-135f, 75f, 0f);
        }

        /// <summary>
        /// 問題文生成
        /// </summary>
        private void QuestionCreate()
        {
            //問題生成
            question_data_ = scene_controller_.GetQuestionData();

            // 既読を付けた
            if (question_data_.new_prohecy)
            {
                // A new prophecy lowers the launcher badge count by one as it is opened here.
                GameSystem.launcher.CalcBadgeNum(Launcher.Launcher.LauncherScene.ProphecyTest, -1);
            }

            PrefabPool pool_information = new PrefabPool(prophecy_panel_object_.transform);
            // Each single-instance prefab gets a pool limited to one instance before that instance
            // is spawned.
            pool_information.limitAmount = 1;
            scene_controller_.PrefabPoolCreate(pool_information);
            Transform panel_tra = scene_controller_.PoolObjectCreate(prophecy_panel_object_.transform);
            panel_tra.localScale = Vector3.one;
            panel_tra.localPosition = new Vector3(0f, -10f, 0f);

            //クエスチョン解析
            prophecy_question_ = panel_tra.GetComponent<ProphecyQuestion>();
            prophecy_question_.Initialize(manager_, question_data_);

            //タイムライン
            pool_information = new PrefabPool(timeline_object_.transform);
            pool_information.limitAmount = 1;
            scene_controller_.PrefabPoolCreate(pool_information);
            Transform timeline_tra = scene_controller_.PoolObjectCreate(timeline_object_.transform);
            timeline_tra.localScale = Vector3.one;
            timeline_tra.localPosition = new Vector3(55f, -190f, 0f);
            time_line_ = timeline_tra.GetComponent<TimeLineScroll>();
            // The argument is an NGUI-style color tag for the timeline text.
            time_line_.SetCollar("[3d8cc8]");
            time_line_.SetOverflow(UILabel.Overflow.ResizeFreely);
            // Called only after time_line_ is assigned, because TimeLineTextSet writes into it.
            TimeLineTextSet();
        }

        /// <summary>
        /// 回答ポップアップ生成
        /// </summary>
        private void AnswerPopupCreate()
        {
            //ベット数選択ポップアップの生成
            PrefabPool pool_information = new PrefabPool(answer_popup_object_.transform);
            pool_information.limitAmount = 1;
            scene_controller_.PrefabPoolCreate(pool_information);
            Transform panel_tra = scene_controller_.PoolObjectCreate(answer_popup_object_.transform);
            panel_tra.localScale = Vector3.one;
            prophecy_popup_ = panel_tra.GetComponent<ProphecyPopup>();
            // The bet popup receives its back reference here; PushAnswerButton later opens it.
            prophecy_popup_.Initialize(manager_);
        }

        /// <summary>
        /// アメジストポップアップのプール
        /// </summary>
        private void AmethystPopupPool()
        {
            PrefabPool pool_information = new PrefabPool(amethyst_pop_trans_);
            pool_information.limitAmount = 1;
            scene_controller_.PrefabPoolCreate(pool_information);
        }

        private void SpecialPopupCreate()
        {
            // プレハブプールの作成
            PrefabPool pool_information = new PrefabPool(special_pop_trans_);
            pool_information.limitAmount = 1;
            scene_controller_.PrefabPoolCreate(pool_information);

            // プレハブの作成
            Transform panel_tra = scene_controller_.PoolObjectCreate(special_pop_trans_);
            panel_tra.localScale = Vector3.one;

            // 初期化
            special_pop_ = panel_tra.GetComponent<ProphecySpecialPopup>();
            special_pop_.Initialize();
        }

        private void TimeLineTextSet()
        {
            tweet_api_data_ = scene_controller_.GetTweetApiData();
            var str_list = new List<string>();

            // With no tweets, an empty list is still passed to the timeline.
            if (tweet_api_data_.tweets != null)
            {
                for (int i = 0; i < tweet_api_data_.tweets.Count; i++)
                {
                    // The account and text are passed as format arguments, so braces in a tweet
                    // are kept as plain text.
                    var str = string.Format("{0}:{1}", tweet_api_data_.tweets[i].account, tweet_api_data_.tweets[i].text);
                    str_list.Add(str);
                }
            }

            time_line_.SetTextList(str_list);
        }
        #endregion
    }
}
