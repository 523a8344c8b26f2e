/*
 * Runs the answer-result screen. LoadAnswerEffect loads effects and then builds the production,
 * question panel, answer list, odds result, player result and card-production views, in that
 * order, passing this manager to each so they can call back. Each view is spawned from its prefab
 * pool only while its cached field is null, and is re-initialized on every load, so a second load
 * reuses the same instances. The next and skip buttons and the end of list setup report progress
 * only by writing scene_controller_.next_state. A separate pop-up shows a web page framed by two
 * marker transforms and loads the TEACHER_JEAN texture while it is open.
 */
using System.Collections;
using System.Collections.Generic;
using Academy;
using Academy.Common;
using Academy.GameData;
using Academy.UI;
using PathologicalGames;
using UniLinq;
using UnityEngine;

namespace Academy.Answer
{
    public class AnswerManager : ManagerBase<AnswerController>
    {

        [SerializeField] Transform answer_production_trans_;

        [SerializeField] Transform question_panel_trans_;
        [SerializeField] Transform answer_list_trans_;
        [SerializeField] Transform odds_result_trans_;
        [SerializeField] Transform player_result_trans_;
        [SerializeField] Transform trans_clan_trans_;

        /// <summary>
        /// Needs at least two entries: index 0 marks the web view's top-left corner and index 1 its
        /// bottom-right corner, both projected to screen space in JyanPopView.
        /// </summary>
        [SerializeField] List<Transform> web_view_point_ = new List<Transform>();

        [SerializeField]
        ButtonTemplate all_next_button_;

        [SerializeField]
        ButtonTemplate all_skip_buttin_;

        [SerializeField]
        GameObject jyan_pop_obj_;

        [SerializeField]
        UILabel jyan_pop_label_;

        [SerializeField]
        ButtonTemplate jyan_pop_button_;

        [SerializeField]
        UIPanel jyan_pop_panel_;

        [SerializeField]
        Transform jyan_pop_sprite_;

        [SerializeField]
        UISlider jyan_pop_slider_;

        [SerializeField] WebViewController web_view_controller_;

        [SerializeField] SetBinderTexture jean_binder_;

        #region 他クラスプロパティ

        ProphecyData question_data_ = new ProphecyData();
        List<ProphecyAnswerData> answer_data_ = new List<ProphecyAnswerData>();

        AnswerProduction answer_production_;
        public AnswerProduction answer_production { get { return answer_production_; } }

        AnswerPanel question_panel_;
        public AnswerPanel question_panel { get { return question_panel_;} }

        AnswerOddsResult odds_result_;
        public AnswerOddsResult odds_result { get { return odds_result_; } }

        AnswerPlayerResult player_result_;
        public AnswerPlayerResult player_result { get { return player_result_; } }

        AnswerTransProduction trans_production_;
        public AnswerTransProduction trans_production { get { return trans_production_; } }

        /// <summary>
        /// Filled by AnswerOnListCreate with a fixed eight slots; slots past the number of answers
        /// are spawned but never given data.
        /// </summary>
        AnswerList[] answer_button_;
        public AnswerList[] answer_button_list { get { return answer_button_; } }
        
        /// <summary>
        /// Counts the current answers, not the eight list slots, and loops that index
        /// answer_button_ with it assume it stays within that array.
        /// </summary>
        public int answer_num { get { return answer_data_.Count; } }

        /// <summary>
        /// Runs parallel to answer_button_; a null entry here is what makes AnswerOnListCreate
        /// spawn that slot.
        /// </summary>
        Transform[] answer_list_trans_list_;

        #endregion

        #region 予言大回答カードサイズ

        const float cell_width_ = 280;
        const float cell_height_ = 110;

        #endregion

        #region MonoBehaviour

        /// <summary>
        /// The base setup runs before the button delegates are registered.
        /// </summary>
        public override void Initialize(AnswerController controller)
        {
            // 初期化処理.
            base.Initialize(controller);

            // 全て表示のボタンイベント登録.
            all_next_button_.SetDelegate(NextAllButton);

            // スキップのボタンイベント登録.
            all_skip_buttin_.SetDelegate(SkipAllButton);
        }

        #endregion

        #region 別スクリプトに渡している関数
        
        // 箇条書きリストの表示.
        public void AnswerListActive(bool active)
        {
            // Only slots that hold an answer are toggled, so the unused trailing slots stay hidden
            // as AnswerOnListCreate left them.
            for (int num = 0; num < answer_data_.Count; num++)
            {
                answer_button_[num].ListViewSet(active);
            }
        }

        // 次へボタンの表示.
        public void NextStateButtonActive(bool active)
        {
            all_next_button_.gameObject.SetActive(active);
        }

        // スキップボタンの表示.
        public void SkipStateButtonActive(bool active)
        {
            all_skip_buttin_.gameObject.SetActive(active);
        }

        /// <summary>
        /// The loop keeps overwriting, so the last answer that is both correct and has a
        /// non-negative bet wins. If none qualifies, null is handed to the odds view. The full list
        /// is passed too, so the view can total every bet.
        /// </summary>
        public void AnswerOddsResultStart()
        {
            ProphecyAnswerData confidence_hit_answer = null;
            for (int cnt = 0; cnt < answer_data_.Count; cnt++)
            {
                if (answer_data_[cnt].answer_correct && answer_data_[cnt].bet_price >= 0)
                    confidence_hit_answer = answer_data_[cnt];
            }

            odds_result_.AnswerOddsResultSet(confidence_hit_answer, answer_data_);
        }
        #endregion

        #region 生成消す系

        // エフェクト消す.
        public void DespownCreateEffect()
        {
            // Touches every cached view without null checks, so it assumes LoadAnswerEffect has
            // already created them all.
            for (int cnt = 0; cnt < answer_num; cnt++)
            {
                answer_button_list[cnt].DespownCreateEffect();
            }
            odds_result_.DespownCreateEffect();
            player_result_.DespownCreateEffect();
            answer_production_.DespownCreateEffect();
            trans_production_.DespownCreateEffect();
        }

        #endregion

        #region ジャン！

        public void JyanPopView(string text, ButtonTemplate.DelegateFlag button_end)
        {
            Debug.Log("Jyan_pop:" + text);
            jyan_pop_obj_.SetActive(true);
            // With null text the web view is neither set up nor drawn; only the pop-up, its button
            // and the texture load take effect.
            if (text != null)
            {
                var left_top = scene_controller_.main_camera.WorldToScreenPoint(web_view_point_[0].position);
                var right_bottom = scene_controller_.main_camera.WorldToScreenPoint(web_view_point_[1].position);
                web_view_controller_.Init(false);
                // Margins are left, top, right, bottom in screen pixels; screen y grows upward, so
                // the top margin is the screen height minus the top-left y.
                web_view_controller_.SetMargins((int)left_top.x, Screen.height - (int)left_top.y, Screen.width - (int)right_bottom.x, (int)right_bottom.y);
                web_view_controller_.LoadURL(text);
                web_view_controller_.Draw(true);
            }
            // Puts the sprite's local y back to 0 before each showing, keeping its x.
            jyan_pop_sprite_.localPosition = new Vector3(jyan_pop_sprite_.localPosition.x, 0, jyan_pop_sprite_.localPosition.y);
            jyan_pop_button_.SetDelegate(button_end);

            // The coroutine waits until the pop-up object is active before it starts loading.
            StartCoroutine(LoadTexture());
        }

        public void JyanPopClose()
        {
            // Stops a texture load that is still running, so closing does not leave it writing
            // into the hidden pop-up.
            if (loading_ != null)
            {
                StopCoroutine(loading_);
                loading_ = null;
            }
            // WebViewを使わない場合はこの行をコメントアウト
            web_view_controller_.Draw(false);
            jyan_pop_obj_.SetActive(false);
        }

        #endregion

        #region Jean Texture

        /// <summary>
        /// The running texture-load enumerator, which JyanPopClose or a later LoadTexture can stop;
        /// it is null when nothing is loading.
        /// </summary>
        IEnumerator loading_;

        /// <summary>
        /// Always yields at least one frame, and keeps yielding while the pop-up is inactive. It
        /// then cancels any earlier load before starting its own, and clears loading_ once that
        /// load finishes.
        /// </summary>
        IEnumerator LoadTexture()
        {
            do
            {
                yield return 0;
            } while (!jyan_pop_obj_.activeSelf);
            if (loading_ != null)
            {
                StopCoroutine(loading_);
                loading_ = null;
            }
            loading_ = jean_binder_.LoadTexture(
                TextureList.GetFileName("TEACHER_JEAN"),
                (p) => p.Apply()
                );
            yield return StartCoroutine(loading_);
            loading_ = null;
        }

        #endregion

        /// <summary>
        /// Order matters here. Effects load first. The question panel is built before the list,
        /// because list items are parented under its answer_list_trans and the list lays out its
        /// grid. The back texture loads last, and then in_end is invoked, so it must not be null.
        /// </summary>
        public IEnumerator LoadAnswerEffect(System.Action in_end)
        {
            yield return StartCoroutine(scene_controller_.effect_manager.LoadEffectCri());
            yield return StartCoroutine(ProductionCreate());
            QuestionCreate();
            AnswerOnListCreate();
            OddsResultCreate();
            PlayerResultCreate();
            TransClanCreate();
            yield return StartCoroutine(question_panel_.LoadBackTexture());
            in_end();
        }

        #region 生成処理

        // 演出予言大.
        IEnumerator ProductionCreate()
        {
            // A pool is built on every call but registered only on the first call, while
            // answer_production_ is null. limitAmount 1 caps it at one instance. The other Create
            // methods below follow the same pattern.
            PrefabPool prefab_pool = new PrefabPool(answer_production_trans_);
            prefab_pool.limitAmount = 1;
            if (answer_production_ == null)
            {
                scene_controller_.PrefabPoolCreate(prefab_pool);
                Transform trans = scene_controller_.PoolObjectCreate(answer_production_trans_);
                trans.localScale = Vector3.one;
                answer_production_ = trans.GetComponent<AnswerProduction>();
            }
            // This step is awaited even when the instance is reused, so the production is
            // re-initialized on every load.
            yield return StartCoroutine(answer_production_.Initialize(this));
        }

        // 箇条書きリスト
        void AnswerOnListCreate()
        {
            // This local shadows the answer_num property and fixes the list at eight slots,
            // however many answers arrive.
            int answer_num = 8;
            answer_data_ = scene_controller_.GetAnswerData();
            PrefabPool answer_list_pool = null;
            // The arrays and the pool are created only on the first call; later calls reuse the
            // slots that already exist.
            if (answer_button_ == null)
            {
                answer_button_ = new AnswerList[answer_num];
                answer_list_trans_list_ = new Transform[answer_num];
                answer_list_pool = new PrefabPool(answer_list_trans_);
                scene_controller_.PrefabPoolCreate(answer_list_pool);
            }

            for (int cnt = 0; cnt < answer_num; cnt++)
            {
                if (answer_list_trans_list_[cnt] == null)
                {
                    answer_list_trans_list_[cnt] = scene_controller_.PoolObjectCreate(answer_list_trans_);
                    answer_list_trans_list_[cnt].parent = question_panel_.answer_list_trans;
                    answer_list_trans_list_[cnt].localScale = Vector3.one;
                    answer_button_[cnt] = answer_list_trans_list_[cnt].GetComponent<AnswerList>();
                }

                // With five answers, for example, slots 0–4 receive their data and index, slots
                // 5–7 exist without data, and all eight are then hidden.
                if (cnt < answer_data_.Count)
                {
                    answer_button_[cnt].Initialize(this, answer_data_[cnt], cnt);
                }
                answer_button_[cnt].ListViewSet(false);
            }

            // The grid is laid out only after all eight slots are parented under the panel's list
            // transform.
            question_panel_.AnswerListGridSet();
            transform_.localPosition = new Vector3(-135f, 70, 0f);
            // Tells the scene controller that setup is finished.
            scene_controller_.next_state = AnswerState.EventFlag.FINISH;
        }

        // 回答画面
        void QuestionCreate()
        {
            question_data_ = scene_controller_.GetQuestionData();
            PrefabPool answer_panel_pool = new PrefabPool(question_panel_trans_);
            answer_panel_pool.limitAmount = 1;
            if (question_panel_ == null)
            {
                scene_controller_.PrefabPoolCreate(answer_panel_pool);
                Transform trans = scene_controller_.PoolObjectCreate(question_panel_trans_);
                trans.localScale = Vector3.one;
                trans.localPosition = new Vector3(0f, -30f, 0f);
                question_panel_ = trans.GetComponent<AnswerPanel>();
            }
            // The panel is filled and then hidden; LoadBackTexture later shows it again briefly to
            // load its background.
            question_panel_.Initialize(question_data_);
            question_panel_.AnswerPanelActiveSet(false);
        }

        // 予言大賞金
        void OddsResultCreate()
        {
            PrefabPool answer_odds_pool = new PrefabPool(odds_result_trans_);
            answer_odds_pool.limitAmount = 1;
            if (odds_result_ == null)
            {
                scene_controller_.PrefabPoolCreate(answer_odds_pool);
                Transform trans = scene_controller_.PoolObjectCreate(odds_result_trans_);
                trans.localScale = Vector3.one;
                // The odds view is placed 320 units left of its parent's origin, and only when it
                // is first spawned.
                trans.localPosition = new Vector3(-320, 0f, 0f);
                odds_result_ = trans.GetComponent<AnswerOddsResult>();
            }
            odds_result_.Initialize(this);
        }

        // プレイヤーリザルト
        void PlayerResultCreate()
        {
            PrefabPool answer_result_pool = new PrefabPool(player_result_trans_);
            answer_result_pool.limitAmount = 1;
            if (player_result_ == null)
            {
                scene_controller_.PrefabPoolCreate(answer_result_pool);
                Transform trans = scene_controller_.PoolObjectCreate(player_result_trans_);
                trans.localScale = Vector3.one;
                player_result_ = trans.GetComponent<AnswerPlayerResult>();
            }
            // Re-initialized on every load, whether newly spawned or reused.
            player_result_.Initialize(this);
        }

        // トランプ演出
        void TransClanCreate()
        {
            PrefabPool answer_trans_pool = new PrefabPool(trans_clan_trans_);
            answer_trans_pool.limitAmount = 1;
            if (trans_production_ == null)
            {
                scene_controller_.PrefabPoolCreate(answer_trans_pool);
                Transform trans = scene_controller_.PoolObjectCreate(trans_clan_trans_);
                trans.localScale = Vector3.one;
                trans_production_ = trans.GetComponent<AnswerTransProduction>();
            }
            // Like the other views, it receives this manager so it can reach shared state.
            trans_production_.Initialize(this);
        }

        #endregion

        #region ボタンイベント

        // 全表示
        void NextAllButton(int flag)
        {
            // The flag argument is ignored; any press requests the NEXT state.
            scene_controller_.next_state = AnswerState.EventFlag.NEXT;
        }

        // スキップ
        void SkipAllButton(int flag)
        {
            // The flag argument is ignored; any press requests the SKIP state.
            scene_controller_.next_state = AnswerState.EventFlag.SKIP;
        }

        #endregion

        /// <summary>
        /// Clears all three button delegates so the buttons stop calling into this destroyed
        /// manager.
        /// </summary>
        void OnDestroy()
        {
            all_next_button_.DelegateClear();
            all_skip_buttin_.DelegateClear();
            jyan_pop_button_.DelegateClear();
        }
    }
}
