/*
 * Runs the special-event battle entry dialogue in the my-room scene as a chain of state modules.
 * Each step writes talk settings into the owner's shared talk_data_ struct and switches to
 * ProcessTalkState<NEXT>. That state shows the character's balloon with an OK button, a yes/no
 * prompt or a choice, stores the answer in talk_data_.select_result_, and hands over to NEXT,
 * which branches on that answer. With at least 5 battle tickets the player is first asked about
 * using a ticket; otherwise, or after declining, about spending amethyst, with a reconfirmation or
 * a store visit depending on whether the balance reaches 500. A confirmed path ends in
 * EventBattleAPIState, which posts the start request and on success saves a resume point and loads
 * the battle scene; on failure it shows ShowPopup and, once the popup closes, retries, resets, or
 * moves to the gacha scene.
 */
using System.Collections;
using System.Collections.Generic;
using FSM;

namespace Academy.MyRoom
{
    using Academy.ArcanaBattle;
    using Academy.Shop;
    using Academy.SpecialEvent;
    using Academy.UI;
    using UnityEngine;

    // ====================================================
    // ====================================================
    public class MyRoomSpecialEventState : StateMachine<MyRoomSpecialEventState>
    {
        /// <summary>
        /// シーンコントローラー
        /// </summary>
        [SerializeField]
        private MyRoomSpecialEventController scene_controller_ = null;

        /// <summary>
        /// ボタンアニメーター
        /// </summary>
        private Animator button_anim_ = null;

        /// <summary>
        /// ワンオフの初期化
        /// </summary>
        private bool one_off_setup_ = false;

        /// <summary>
        /// 隠したボタン
        /// </summary>
        private bool slide_in_backbutton_ = false;

        /// <summary>
        /// ログの色
        /// </summary>
        private int csLogType = 0;

        /// <summary>
        /// イベント特点 ボーナスの情報
        /// </summary>
        private API.EventSpecialBonus event_special_bonus_data_ = null;

        /// <summary>
        /// 投票プレバトジュエリー総獲得数
        /// </summary>
        public int vote_total_num_ = 0;

        /// <summary>
        /// SPイベント開催判定
        /// </summary>
        private bool is_event_open_ = false;

        /// <summary>
        /// 1位から順番にembryosIdを入れたもの
        /// </summary>
        private List<Arcana.ArcanaData> vote_list_ = null;

        /// <summary>
        /// 投票プレバトの集計結果データ
        /// </summary>
        private API.EventVoteResultData vote_result_data_ = null;

        /// <summary>
        /// 投票結果総合報酬リスト
        /// </summary>
        public List<API.EventVoteRewards> rewards_vote_total_list_ = null;

        /// <summary>
        /// 選択推しの現在の総合投票報酬データ
        /// </summary>
        public API.EventVoteRewards current_total_reward_data_ = null;

        /// <summary>
        /// 受け渡しによるゲーム開始報酬ID
        /// </summary>
        private int decided_total_reward_id_ = 0;

        /// <summary>
        /// トーク設定
        /// </summary>
        private MyRoomSpecialEventState.TalkSetting talk_data_ = default(MyRoomSpecialEventState.TalkSetting);

        // ====================================================
        // ====================================================
        /// <summary>
        /// プール名
        /// </summary>
        public string PoolName
        {
            get
            {
                // The pool name is the runtime type name of the instance, so a derived class
                // reports its own name rather than this class's.
                return base.GetType().ToString();
            }
        }

        // ====================================================
        /// <summary>
        /// 起動
        /// </summary>
        protected override void onAwake()
        {
            // Registering this component as owner is what lets every nested state module reach the
            // private scene_controller_, talk_data_, ShowPopup and SetState members through
            // state_machine.owner.
            SetOwner(this);
        }

        // ====================================================
        /// <summary>
        /// 開始
        /// </summary>
        protected override void onStart()
        {
            // Only the balloon auto-close flag is preset here. Every other talk setting starts at
            // its default and is written by the battle entry states before each dialogue, and
            // values persist between dialogues because the struct is never reset as a whole.
            talk_data_.auto_close_balloon_ = true;
        }

        // ====================================================
        /// <summary>
        /// 更新
        /// </summary>
        protected override void onUpdate()
        {
            // Only the current state's OnProc is polled each frame. EventBattleAPIState depends on
            // this polling to notice when its error popup has closed, while the other states do
            // their work in OnEnter or in coroutines.
            if (mainState != null)
            {
                mainState.OnProc();
            }
        }

        // ====================================================
        /// <summary>
        /// 解放
        /// </summary>
        protected override void onRelease()
        {
        }

        // ====================================================
        // ====================================================
        /// <summary>
        /// ポップアップ文字列取得
        /// </summary>
        /// <param name="tag">タグ</param>
        /// <returns>文字列</returns>
        private string GetEventTextBack(string tag)
        {
            // Every popup and balloon text in this class is looked up through the scene controller
            // by tag, including the talk_text_bank_base_ tags set by the states.
            return scene_controller_.GetEventTextBack(tag);
        }

        /// <summary>
        /// エラーダイアログの表示
        /// </summary>
        /// <param name="error_code">エラーコード</param>
        private void ShowPopup(int error_code, bool is_battle = false)
        {
            // message stays empty for any code without a case below, and that empty result is what
            // sends the code to the generic API error popup at the end.
            string message = string.Empty;

            // Each known error code maps to one event text tag. Only OutsidePeriodOfTime also
            // depends on is_battle, which selects the battle-specific wording.
            switch (error_code)
            {
                //============================
                // 本イベント配信対象期間外
                case (int)API.ErrorCodeList.ErrorCodeType.OutsidePeriodOfTime:
                    {
                        // is_battle is true only for the OutsidePeriodOfTime failure of the battle
                        // start request. The other calls in this class pass false or leave the
                        // default.
                        if (is_battle == false)
                        {
                            message = GetEventTextBack("EVENT_OUTSIDE_PERIOD_OF_TIME");
                        }
                        else
                        {
                            message = GetEventTextBack("EVENT_OUTSIDE_ARCANA_TIME");
                        }
                    }
                    break;

                //============================
                // データ不正エラー
                case (int)API.ErrorCodeList.ErrorCodeType.DataException:
                    {
                        message = GetEventTextBack("EVENT_DATA_EXCEPTION");
                    }
                    break;

                //============================
                // 称号報酬配布済み
                case (int)API.ErrorCodeList.ErrorCodeType.AlreadyAgainSpecialPrint:
                    {
                        message = GetEventTextBack("EVENT_ALREADY_AGAIN_SPECIAL_PRINT");
                    }
                    break;

                //============================
                // ランクが規定値未満のため、報酬受取不可
                case (int)API.ErrorCodeList.ErrorCodeType.NotYetGetSpPrint:
                    {
                        message = GetEventTextBack("EVENT_NOT_YET_GET_SP_PRINT");
                    }
                    break;

                //============================
                // 参加券が不足
                case (int)API.ErrorCodeList.ErrorCodeType.ShortageTicket:
                    {
                        message = GetEventTextBack("EVENT_SHORTAGE_TICKET");
                    }
                    break;

                //============================
                // 報酬受取済み
                case (int)API.ErrorCodeList.ErrorCodeType.AlreadySpRewardInfo:
                    {
                        message = GetEventTextBack("EVENT_ALREADY_SP_REWARD_INFO");
                    }
                    break;

                //============================
                // SPイベント専用エラー：アメジストが不足
                case (int)API.ErrorCodeList.ErrorCodeType.ShortageAmethyst:
                    {
                        message = GetEventTextBack("EVENT_SHORTAGE_AMETHYST");
                    }
                    break;
                // The vote-result error uses the shared vote error text. The battle request
                // reaches this case only through RequestFailure's default branch.
                case (int)API.ErrorCodeList.ErrorCodeType.InitialVoteResultNone:
                    {
                        message = GetEventTextBack("EVENT_VOTE_ERROR");
                    }
                    break;
                // Any other code leaves message empty. For example, ArcanaFinish, which
                // RequestFailure passes here, has no case, so it reaches SetApiErrorPopup with the
                // raw code.
                default:
                    break;
            }

            // A mapped code shows the event text popup. An unmapped one falls back to the
            // controller's API error popup, which receives the numeric code itself rather than
            // text.
            if (0 < message.Length)
            {
                scene_controller_.SetPopup(message);
            }
            else
            {
                scene_controller_.SetApiErrorPopup(error_code);
            }
        }

        // ====================================================
        // ====================================================
        /// <summary>
        /// 初期化状態
        /// </summary>
        public class InitState : StateModule
        {
            // ================================================
            // ================================================
            /// <summary>
            /// 開始
            /// </summary>
            public override void OnEnter()
            {
                // Initialize runs synchronously before the setup coroutine starts, so SetupState's
                // Setup call works on an already initialized controller.
                state_machine.owner.scene_controller_.Initialize();
                // Unity runs a coroutine up to its first yield inside StartCoroutine, so the
                // switch to SetupState happens before this OnEnter returns.
                state_machine.StartCoroutine(DirectionSync());
            }

            // ================================================
            /// <summary>
            /// 更新
            /// </summary>
            public override void OnProc()
            {
            }

            // ================================================
            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }

            // ================================================
            /// <summary>
            /// 演出同期
            /// </summary>
            /// <returns>反復型コルーチンインターフェース</returns>
            private IEnumerator DirectionSync()
            {
                // セットアップステートへ
                state_machine.SetState<SetupState>();

                // 終了待ち
                yield return null;
            }
        }

        // ====================================================
        // ====================================================
        /// <summary>
        /// セットアップ状態
        /// </summary>
        private class SetupState : StateModule
        {
            // ================================================
            /// <summary>
            /// 開始
            /// </summary>
            public override void OnEnter()
            {
                // Setup runs as a nested coroutine that this one waits on. SetupState does not
                // pick a next state itself, so the machine stays here until a caller sets one;
                // only the public nested state classes can be named from outside this class.
                state_machine.StartCoroutine(DirectionSync());
            }

            // ================================================
            /// <summary>
            /// 更新
            /// </summary>
            public override void OnProc()
            {
            }

            // ================================================
            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }

            // ================================================
            /// <summary>
            /// 演出同期
            /// </summary>
            /// <returns>反復型コルーチンインターフェース</returns>
            private IEnumerator DirectionSync()
            {
                // セットアップする
                yield return state_machine.StartCoroutine(state_machine.owner.scene_controller_.Setup());

                // 終わり
                yield return 0;
            }
        }  

        // ====================================================
        /// <summary>
        /// カーナベ設定
        /// </summary>
        private struct TalkSetting
        {
            /// <summary>
            /// トーク状態有効か
            /// </summary>
            public bool talkable_state_;

            /// <summary>
            /// 自動で閉じるか
            /// </summary>
            public bool auto_close_;

            /// <summary>
            /// 吹き出し自体の自動で閉じるか
            /// </summary>
            public bool auto_close_balloon_;

            /// <summary>
            /// 選択肢3つ有効か
            /// </summary>
            public bool selectable_;

            /// <summary>
            /// イエスノー有効か
            /// </summary>
            public bool yesnotable_;

            /// <summary>
            /// 逆方向に出現するか
            /// </summary>
            public bool select_reverse_;

            /// <summary>
            /// 結果
            /// </summary>
            public bool select_result_;

            /// <summary>
            /// 戻るタイプ
            /// </summary>
            public int select_backtype_;

            /// <summary>
            /// メイン入りアニメーションアクティブ
            /// </summary>
            public bool active_main_in_animation_;

            /// <summary>
            /// バトル入りアニメーションアクティブ
            /// </summary>
            public bool active_battle_in_animation_;

            /// <summary>
            /// メイン出アニメーションアクティブ
            /// </summary>
            public bool active_main_out_animation_;

            /// <summary>
            /// バトル出アニメーションアクティブ
            /// </summary>
            public bool active_battle_out_animation_;

            /// <summary>
            /// 選択肢を使うアメジストの現在数を出す
            /// </summary>
            public bool visible_select_now_amethyst_;

            /// <summary>
            /// 選択肢を使うアメジストの数を出す数
            /// </summary>
            public int show_use_amethyst_num_;

            /// <summary>
            /// トークのテキストパラメータ
            /// </summary>
            public object[] talk_text_params_;

            /// <summary>
            ///  トークのテキストバンク名
            /// </summary>
            public string talk_text_bank_base_;

            /// <summary>
            /// チケット使用か
            /// </summary>
            public bool is_useTicket;
        }

        // ====================================================
        // ====================================================
        /// <summary>
        /// メッセージ処理状態
        /// </summary>
        /// <typeparam name="NEXT_STATE">メッセージ選択肢終了後の次状態</typeparam>
        private class ProcessTalkState<NEXT_STATE> : StateModule where NEXT_STATE : StateModule, new()
        {
            /// <summary> 選択肢の表示クラス </summary>
            private SpecialEventSelectables selectables_ = null;

            /// <summary> イエスノーの表示クラス </summary>
            private SpecialEventYesnotables yesnotables_ = null;

            /// <summary>
            /// 関連した状態
            /// </summary>
            private MyRoomSpecialEventState.TalkSetting talk_data_ = new MyRoomSpecialEventState.TalkSetting();

            // ================================================
            // ================================================
            /// <summary>
            /// 開始
            /// </summary>
            public override void OnEnter()
            {
                //========================
                // オブジェクトを取る
                selectables_ = state_machine.owner.scene_controller_.selectables;
                // The controller's single selection widget and single yes/no widget are reused by
                // every dialogue rather than created for each state.
                yesnotables_ = state_machine.owner.scene_controller_.yesnotables;
                // TalkSetting is a struct, so this takes a snapshot of the owner's settings at
                // entry. The button callbacks below write the answer to the owner's field instead,
                // and the next state reads it from there. The snapshot only fixes which mode this
                // dialogue runs in.
                talk_data_ = state_machine.owner.talk_data_;
                //========================
                // 同期開始
                state_machine.StartCoroutine(DirectionSync());
            }

            // ================================================
            /// <summary>
            /// 更新
            /// </summary>
            public override void OnProc()
            {
            }

            // ================================================
            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }

            // ================================================
            /// <summary>
            /// 演出同期
            /// </summary>
            /// <returns>反復型コルーチンインターフェース</returns>
            private IEnumerator DirectionSync()
            {
                // 短縮
                var ctrl = state_machine.owner.scene_controller_;


                // 戻るのを服用
                GameSystem.button_controller.NextLayer();

                // テキスト
                string text = ctrl.GetEventTextBack(talk_data_.talk_text_bank_base_);
                // The balloon text comes from the tag that the previous state placed in
                // talk_text_bank_base_. For example, the ticket prompt sets
                // EVENT_BATTLE_READY_ISUSETICKET_01_R.
                ctrl.jack_text_.text = text;

                //=====================
                // ジャック黒くしてテクスチャの後ろに移動する
                ctrl.jack_blackback_.SetActive(true);
                // Raising the character's widgets to depths 21 to 25 puts them above the dark
                // backdrop just enabled, while keeping the texture, the three balloon parts and
                // the text in their usual relative order. The resting depths 0 and 3 to 6 are
                // restored when a choice is declined, when the store closes, and when an error
                // leads to a reset.
                ctrl.jack_texture_.depth = 21;
                ctrl.jack_baloon1_.depth = 22;
                ctrl.jack_baloon2_.depth = 23;
                ctrl.jack_text_.depth = 24;
                ctrl.jack_baloon3_.depth = 25;

                //=====================
                // イエスノー選択肢
                if (talk_data_.yesnotable_ == true)
                {
                    // Yes/no mode is checked first, so it wins when several mode flags are set.
                    // The callback turns the decision flag into a bool that is true only for
                    // DecideFlag.YES.
                    yesnotables_.gameObject.SetActive(true);
                    yesnotables_.Setup(
                            talk_data_.select_reverse_, talk_data_.select_backtype_,
                            (flag) =>
                            {
                                // The callback writes to the owner's struct, not to the local
                                // snapshot, so the answer survives the state change and
                                // LastMessage can read it.
                                state_machine.owner.talk_data_.select_result_ = (flag == (int)ButtonController.DecideFlag.YES);
                            });


                    // 待ち
                    while (yesnotables_.is_busy == true)
                    {
                        // The loop yields once per frame until the widget stops reporting busy.
                        // This branch leaves the character's depths raised whatever the answer,
                        // because the states that follow continue the dialogue.
                        yield return 0;
                    }
                }
                //=====================
                // 選択肢なし
                else if (talk_data_.selectable_ == false)
                {
                    // With neither yes/no nor a choice, only the OK button is shown.
                    // select_result_ is not touched in this branch, so the next state sees the
                    // answer from the previous dialogue; for example, the final message keeps the
                    // earlier Yes.
                    ctrl.jack_ok_.gameObject.SetActive(true);
                    ctrl.jack_ok_.SetDelegate(
                            (flag) =>
                            {
                                // The delegate clears itself and hides the button, and that hidden
                                // state is the only thing that ends the wait loop below.
                                ctrl.jack_ok_.DelegateClear();
                                ctrl.jack_ok_.gameObject.SetActive(false);
                            });

                    // The loop checks activeSelf of the OK button, so anything else that
                    // deactivates the button also ends the wait.
                    while (ctrl.jack_ok_.gameObject.activeSelf)
                    {
                        yield return null;
                    }
                }
                //=====================
                // 選択肢
                else
                {
                    // Choice mode shows the current amethyst balance, with show_use_amethyst_num_
                    // as the amount to display. The first prompts pass 500, and the shortage
                    // prompt passes 0.
                    selectables_.gameObject.SetActive(true);
                    selectables_.VisibleAmethyst(
                            talk_data_.visible_select_now_amethyst_,
                            talk_data_.show_use_amethyst_num_);

                    // select_reverse_ is passed through unchanged. The two follow-up amethyst
                    // prompts set it true, and the first amethyst prompt sets it false.
                    selectables_.Setup(
                            talk_data_.select_reverse_, talk_data_.select_backtype_,
                            (flag) =>
                            {
                                state_machine.owner.talk_data_.select_result_ = (flag == (int)ButtonController.DecideFlag.YES);
                            });

                    // 待ち
                    while (selectables_.is_busy == true)
                    {
                        // The wait ends when the selection widget is no longer busy, by which time
                        // the callback has set select_result_ to true or false.
                        yield return 0;
                    }

                    // やめた
                    if (state_machine.owner.talk_data_.select_result_ == false)
                    {
                        //=====================
                        // ジャック黒くしてテクスチャの後ろに移動する
                        ctrl.jack_blackback_.SetActive(false);
                        // On a declined choice the backdrop is hidden and the widgets return to
                        // their resting depths here. Every state that follows a declined choice
                        // goes straight to ResetState, which does not restore them.
                        ctrl.jack_texture_.depth = 0;
                        ctrl.jack_baloon1_.depth = 3;
                        ctrl.jack_baloon2_.depth = 4;
                        ctrl.jack_text_.depth = 5;
                        ctrl.jack_baloon3_.depth = 6;

                        // フレーバーが存在しているか
                        var is_big_arcana = !string.IsNullOrEmpty(GameSystem.user.user_info.bigArcana);

                        // The idle text depends on whether the user's bigArcana value is
                        // non-empty: MYROOM_JACK_TEXT_04 if so, MYROOM_JACK_TEXT_01 otherwise. The
                        // same choice is repeated after the store closes and after an error reset.
                        if (is_big_arcana == true)
                        {
                            ctrl.jack_text_.text = GameTextBank.GameTextList.GetTable("MyRoom", "MYROOM_JACK_TEXT_04").text;
                        }
                        else
                        {
                            ctrl.jack_text_.text = GameTextBank.GameTextList.GetTable("MyRoom", "MYROOM_JACK_TEXT_01").text;
                        }
                    }
                }

                // 戻るのを終了
                GameSystem.button_controller.BackLayer();

                // 結果ステートへ
                state_machine.SetState<NEXT_STATE>();

                // By this point the BackLayer call has matched the NextLayer made at the start of
                // the coroutine, and NEXT_STATE has been entered. Any further dialogue runs in a
                // new coroutine started by the next ProcessTalkState.
                yield break;
            }
        }

        // ====================================================
        /// <summary>
        /// リセット状態
        /// </summary>
        public class ResetState : StateModule
        {
            // ================================================
            /// <summary>
            /// 開始
            /// </summary>
            public override void OnEnter()
            {
                //================
                // 戻るを終了する
                GameSystem.button_controller.BackLayer();
            }
            // ================================================
            /// <summary>
            /// 更新
            /// </summary>
            public override void OnProc()
            {
            }

            // ================================================
            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }
        }

        // ====================================================
        /// <summary>
        /// 参加券が不足しています状態
        /// </summary>
        private class Code70000State : StateModule
        {
            // ================================================
            /// <summary>
            /// 開始
            /// </summary>
            public override void OnEnter()
            {
                // ガチャシーンへ
                GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Gacha);
            }
            // ================================================
            /// <summary>
            /// 更新
            /// </summary>
            public override void OnProc()
            {
            }

            // ================================================
            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }
        }

        // ====================================================
        /// <summary>
        /// バトル状態
        /// </summary>
        public class MyRoomProcessEventBattleState : StateModule
        {
            // ================================================
            /// <summary>
            /// 開始
            /// </summary>
            public override void OnEnter()
            {
                // 使用者の保持
                var pthis = state_machine.owner;

                // This entry state branches only on the event battle ticket count, not on the
                // amethyst balance. For example, 5 or more tickets lead to the ticket yes/no
                // prompt, while 4 lead straight to the amethyst choice.
                int ticket_num = GameSystem.user.item_data.event_battle_ticket;

                //================
                // チケット使用設定
                // 参加券が足りているか
                if (5 <= ticket_num)
                {
                    // Ticket path: a yes/no prompt with is_useTicket set. LastMessage reads the
                    // answer; Yes leads to the final message, and No leads on to the amethyst
                    // question.
                    pthis.talk_data_.talkable_state_ = true;
                    pthis.talk_data_.auto_close_ = false;
                    pthis.talk_data_.selectable_ = false;
                    pthis.talk_data_.yesnotable_ = true;

                    // The animation flag is set for the talk, but it does not change which widget
                    // ProcessTalkState shows.
                    pthis.talk_data_.active_battle_in_animation_ = true;
                    // is_useTicket survives the later dialogue steps unchanged and decides the use
                    // type posted by EventBattleAPIState.
                    pthis.talk_data_.is_useTicket = true;

                    pthis.talk_data_.talk_text_bank_base_ = "EVENT_BATTLE_READY_ISUSETICKET_01_R";
                    // LastMessage tests yesnotable_ together with select_result_ to tell a
                    // declined ticket prompt from an accepted one, so yesnotable_ must stay true
                    // until LastMessage runs.
                    pthis.SetState<ProcessTalkState<LastMessage>>();
                }
                else
                {
                    // Amethyst path: a choice that shows the current balance with 500 as the
                    // displayed amount. is_useTicket is cleared so that a later start request
                    // posts the stone use type.
                    pthis.talk_data_.talkable_state_ = true;
                    pthis.talk_data_.auto_close_ = false;
                    pthis.talk_data_.selectable_ = true;
                    pthis.talk_data_.yesnotable_ = false;
                    // select_reverse_ and select_backtype_ are set explicitly because the struct
                    // still holds whatever an earlier dialogue left in it.
                    pthis.talk_data_.select_reverse_ = false;
                    pthis.talk_data_.select_backtype_ = 0;

                    pthis.talk_data_.active_battle_in_animation_ = true;

                    // Showing the balance with the amount to be used lets the player compare them
                    // before answering.
                    pthis.talk_data_.visible_select_now_amethyst_ = true;
                    pthis.talk_data_.show_use_amethyst_num_ = 500;
                    pthis.talk_data_.is_useTicket = false;

                    pthis.talk_data_.talk_text_bank_base_ = "EVENT_BATTLE_READY_AMETHYST_01_R";
                    // ReconfirmBattleAmethistState reads the answer, and only a Yes leads on to
                    // the amethyst balance check.
                    pthis.SetState<ProcessTalkState<ReconfirmBattleAmethistState>>();
                }
            }

            // ================================================
            /// <summary>
            /// 更新
            /// </summary>
            public override void OnProc()
            {
            }

            // ================================================
            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }

            // ================================================
            // ================================================
            /// <summary>
            /// 圧縮タイムライン最後の時間描画直前
            /// </summary>
            private void OnEndAnimation()
            {
                // 使用者の保持
                var pthis = state_machine.owner;
            }
        }

        // ====================================================
        /// <summary>
        /// アメジストを使用しますか状態
        /// </summary>
        public class IsAmethistUse : StateModule
        {
            // ================================================
            /// <summary>
            /// 開始
            /// </summary>
            public override void OnEnter()
            {
                // 使用者の保持
                var pthis = state_machine.owner;

                //================
                // チケット使用設定

                pthis.talk_data_.talkable_state_ = true;
                // This state repeats the settings of the amethyst branch of
                // MyRoomProcessEventBattleState and differs only in its text tag. LastMessage
                // enters it after the ticket prompt is declined.
                pthis.talk_data_.auto_close_ = false;
                pthis.talk_data_.selectable_ = true;
                // yesnotable_ must be cleared here; otherwise a later LastMessage could mistake
                // the amethyst answer for the ticket prompt's.
                pthis.talk_data_.yesnotable_ = false;
                pthis.talk_data_.select_reverse_ = false;
                pthis.talk_data_.select_backtype_ = 0;

                pthis.talk_data_.active_battle_in_animation_ = true;
                pthis.talk_data_.visible_select_now_amethyst_ = true;
                pthis.talk_data_.show_use_amethyst_num_ = 500;
                // Clearing is_useTicket is required, because the ticket path set it true and a
                // later request would otherwise still post the ticket use type.
                pthis.talk_data_.is_useTicket = false;

                pthis.talk_data_.talk_text_bank_base_ = "EVENT_BATTLE_READY_ISUSEAMETHYST_01_R";
                // The answer goes to the same follow-up as when tickets are short, so both routes
                // share one balance check.
                pthis.SetState<ProcessTalkState<ReconfirmBattleAmethistState>>();
            }

            // ================================================
            /// <summary>
            /// 更新
            /// </summary>
            public override void OnProc()
            {
            }

            // ================================================
            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }

            // ================================================
            // ================================================
            /// <summary>
            /// タイムライン終了
            /// </summary>
            private void OnEndAnimation()
            {
                // 使用者の保持
                var ctrl = state_machine.owner;
            }
        }

        // ====================================================
        /// <summary>
        /// 再確認アメジスト状態
        /// </summary>
        private class ReconfirmBattleAmethistState : StateModule
        {
            // ================================================
            /// <summary>
            /// 開始
            /// </summary>
            public override void OnEnter()
            {
                // 使用者の保持
                var pthis = state_machine.owner;

                // 使用確定なら
                if (pthis.talk_data_.select_result_ == true)
                {
                    // ここはアメジストの所持確認
                    if (GameSystem.user.header_data.user_item_.amethyst >= 500)
                    {
                        // A balance of exactly 500 is enough and 499 is not. With 499, the player
                        // is sent to the shortage prompt instead of the reconfirmation.
                        pthis.talk_data_.talkable_state_ = true;
                        pthis.talk_data_.auto_close_ = false;
                        pthis.talk_data_.selectable_ = true;
                        pthis.talk_data_.yesnotable_ = false;

                        // Both follow-up prompts set select_reverse_ true, unlike the first
                        // amethyst prompt.
                        pthis.talk_data_.select_reverse_ = true;
                        pthis.talk_data_.select_backtype_ = 0;

                        // The reconfirmation shows the balance again with the same 500, so the
                        // player sees the amount once more before committing.
                        pthis.talk_data_.visible_select_now_amethyst_ = true;
                        pthis.talk_data_.show_use_amethyst_num_ = 500;

                        pthis.talk_data_.is_useTicket = false;

                        // 再確認してよろしいですか
                        pthis.talk_data_.talk_text_bank_base_ = "EVENT_BATTLE_READY_RE_AMETHYST_01_R";
                        // LastMessage sees selectable_ true with yesnotable_ false here. A No
                        // therefore ends in ResetState, and a Yes leads to the final message.
                        pthis.SetState<ProcessTalkState<LastMessage>>();
                    }
                    else
                    {
                        // Shortage path: the prompt offers a purchase and shows 0 as the amount to
                        // use. auto_close_ is set true only in this branch.
                        pthis.talk_data_.talkable_state_ = true;
                        pthis.talk_data_.auto_close_ = true;
                        pthis.talk_data_.selectable_ = true;
                        pthis.talk_data_.yesnotable_ = false;

                        pthis.talk_data_.select_reverse_ = true;
                        pthis.talk_data_.select_backtype_ = 0;

                        pthis.talk_data_.visible_select_now_amethyst_ = true;
                        pthis.talk_data_.show_use_amethyst_num_ = 0;

                        pthis.talk_data_.is_useTicket = false;

                        // アメジスト不足
                        pthis.talk_data_.talk_text_bank_base_ = "EVENT_BATTLE_READY_SHORTAGE_01_R";
                        // BuyAmethystState opens the store on Yes and resets on No.
                        pthis.SetState<ProcessTalkState<BuyAmethystState>>();
                    }
                }
                // キャンセルなら
                else
                {
                    // Any answer other than Yes on the first amethyst prompt ends the dialogue.
                    // ProcessTalkState has already restored the character's depths for this case.
                    pthis.SetState<ResetState>();
                }
            }

            // ================================================
            /// <summary>
            /// 更新
            /// </summary>
            public override void OnProc()
            {
            }

            // ================================================
            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }
        }

        // ====================================================
        /// <summary>
        /// アメジスト購入状態
        /// </summary>
        private class BuyAmethystState : StateModule
        {
            // ================================================
            /// <summary>
            /// 開始
            /// </summary>
            public override void OnEnter()
            {

                // 購入が確定しているなら
                if (state_machine.owner.talk_data_.select_result_ == true)
                {
                    // The store takes over from the talk flow, and control comes back through
                    // OnCloseStore, which ends in ResetState. A purchase does not lead on to the
                    // battle request from here.
                    AmethystListOpen();
                }
                // キャンセルなら
                else
                {
                    // The shortage prompt was declined, and the character was already restored
                    // when the choice closed.
                    state_machine.owner.SetState<ResetState>();
                }
            }
            // ================================================
            /// <summary>
            /// 更新
            /// </summary>
            public override void OnProc()
            {
            }

            // ================================================
            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {

            }

            // ================================================
            // ================================================
            /// <summary>
            /// アメジスト購入開始
            /// </summary>
            private void AmethystListOpen()
            {
                // 戻るを設定
                GameSystem.button_controller.NextLayer();

                // エラーイベント指定
                GameSystem.store_manager.end_product_ = AmethystBuyCancelError;

                // ストア初めのチェック後オープン
                GameSystem.store_manager.BirthCheckOpen(
                        true,
                        OnCloseStore,
                        600,
                        10,
                        false,
                        AmethystBuyError);
            }

            // ================================================
            /// <summary>
            /// ストアを閉じたときの処理
            /// </summary>
            /// <param name="f">無視</param>
            private void OnCloseStore(int f)
            {
                // Closing runs in a fixed order: the store is closed, a button layer is released,
                // the backdrop fade is applied, and the character is restored before the machine
                // moves to ResetState.
                GameSystem.store_manager.Close();

                GameSystem.button_controller.BackLayer();

                // The fade arguments are the same as the ones EventBattleAPIState uses before it
                // resets, leaves for the gacha scene, or retries.
                GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f, 0);

                var ctrl = state_machine.owner.scene_controller_;

                //=====================
                // ジャック黒くしてテクスチャの後ろに移動する
                ctrl.jack_blackback_.SetActive(false);
                // The resting depths are restored here, as in ProcessTalkState's declined-choice
                // branch, because the store path exits through ResetState, which leaves the
                // widgets as they are.
                ctrl.jack_texture_.depth = 0;
                ctrl.jack_baloon1_.depth = 3;
                ctrl.jack_baloon2_.depth = 4;
                ctrl.jack_text_.depth = 5;
                ctrl.jack_baloon3_.depth = 6;

                // フレーバーが存在しているか
                var is_big_arcana = !string.IsNullOrEmpty(GameSystem.user.user_info.bigArcana);

                if (is_big_arcana == true)
                {
                    ctrl.jack_text_.text = GameTextBank.GameTextList.GetTable("MyRoom", "MYROOM_JACK_TEXT_04").text;
                }
                else
                {
                    ctrl.jack_text_.text = GameTextBank.GameTextList.GetTable("MyRoom", "MYROOM_JACK_TEXT_01").text;
                }

                // The store visit ends in ResetState, the same end point used by declined prompts
                // and by error resets.
                state_machine.owner.SetState<ResetState>();
            }

            // ================================================
            /// <summary>
            /// ストアのキャンセル
            /// </summary>
            private void AmethystBuyCancelError(string error)
            {
                // A null error does nothing here. Otherwise the error is logged and an error popup
                // is opened with OnCloseStore handed to it as its callback.
                if (error != null)
                {
                    Debug.LogError(error);

                    API.ErrorCodeList.ErrorCodePopup(-1, 550, null, OnCloseStore, 100, null);
                }
            }

            // ================================================
            /// <summary>
            /// API切断時のエラープログラム
            /// </summary>
            private void AmethystBuyError(int flag)
            {
                // A disconnect during the store check reopens the store from the start. Each
                // attempt goes through AmethystListOpen again, including its NextLayer call and
                // the callback setup.
                AmethystListOpen();
            }

        }

        // ====================================================
        /// <summary>
        /// 最後のメッセージ状態
        /// </summary>
        public class LastMessage : StateModule
        {
            // ================================================
            /// <summary>
            /// 開始
            /// </summary>
            public override void OnEnter()
            {
                // 使用者の保持
                var pthis = state_machine.owner;

                // 取得したフラグを取得
                var talk_data = state_machine.owner.talk_data_;

                //================
                // ものによって遷移先がかわる

                //================
                // アメジストを使用しますか
                if (talk_data.yesnotable_ == true && talk_data.select_result_ == false)
                {
                    // LastMessage is reached from the ticket prompt and from the amethyst
                    // reconfirmation, and the mode flags tell the two apart. A declined yes/no
                    // prompt can only be the ticket question, so the player moves on to the
                    // amethyst question.
                    state_machine.owner.SetState<IsAmethistUse>();
                }
                //================
                // 使用アメジストの確認
                else if (talk_data.selectable_ == true && talk_data.select_result_ == false)
                {
                    // A declined amethyst reconfirmation ends the dialogue. ProcessTalkState has
                    // already hidden the backdrop and restored the depths for this case.
                    state_machine.owner.SetState<ResetState>();
                }
                //================
                // 最後のメッセージ
                else
                {
                    // Any Yes reaches this branch; for example, a Yes on the ticket prompt has
                    // yesnotable_ true and select_result_ true. Both mode flags are then cleared
                    // so that the final message shows only the OK button.
                    pthis.talk_data_.talkable_state_ = true;
                    pthis.talk_data_.auto_close_ = false;
                    pthis.talk_data_.selectable_ = false;
                    pthis.talk_data_.yesnotable_ = false;

                    pthis.talk_data_.active_battle_in_animation_ = true;

                    // is_useTicket is left as the earlier prompt set it. EventBattleAPIState
                    // therefore posts the ticket type after the ticket prompt and the stone type
                    // after the amethyst reconfirmation.
                    pthis.talk_data_.talk_text_bank_base_ = "EVENT_BATTLE_READY_01_R";
                    // The start request is sent only after the player dismisses the final message
                    // with OK.
                    pthis.SetState<ProcessTalkState<EventBattleAPIState>>();
                }
            }

            // ================================================
            /// <summary>
            /// 更新
            /// </summary>
            public override void OnProc()
            {
            }

            // ================================================
            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }

            // ================================================
            // ================================================
            /// <summary>
            /// 圧縮タイムライン最後の時間描画直前
            /// </summary>
            private void OnEndAnimation()
            {
                // 使用者の保持
                var pthis = state_machine.owner;
            }
        }

        // ====================================================
        /// <summary>
        /// イベントバトル通信状態
        /// </summary>
        private class EventBattleAPIState : StateModule
        {
            // ================================================
            /// <summary>
            /// 参加券不足エラー発火
            /// </summary>
            private bool enabled_code70000_popup_ = false;

            /// <summary>
            /// 通信失敗発火
            /// </summary>
            private bool enabled_failure_popup_ = false;

            /// <summary>
            /// バトルに失敗かイベントの期間が終了
            /// </summary>
            private bool enabled_non_clear_popup_ = false;

            /// <summary>
            /// ある一定のエラー時、リセットへ戻す
            /// </summary>
            private bool enabled_popup_goto_reset_ = false;

            // ================================================
            // ================================================
            /// <summary>
            /// 開始
            /// </summary>
            public override void OnEnter()
            {
                // 戻るを設定
                GameSystem.button_controller.NextLayer();

                // 使用者の保持
                var pthis = state_machine.owner;

                // The use type for the request comes from is_useTicket as the dialogue set it, not
                // from a fresh ticket count.
                bool is_useTicket = state_machine.owner.talk_data_.is_useTicket;

                EventBattleAPI(is_useTicket);
            }

            // ================================================
            /// <summary>
            /// 更新
            /// </summary>
            public override void OnProc()
            {
                // 参加券不足エラー発火
                if (enabled_code70000_popup_ == true)
                {
                    // Each branch waits until the event popup opened by ShowPopup is closed before
                    // acting. Because OnProc is polled every frame, the transition happens on the
                    // first frame the popup is no longer active.
                    if (state_machine.owner.scene_controller_.active_event_popup == false)
                    {
                        // The layer added in OnEnter is released, the backdrop fade is applied,
                        // and the machine leaves for the gacha scene through Code70000State.
                        GameSystem.button_controller.BackLayer();

                        GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f, 0);

                        state_machine.owner.SetState<Code70000State>();
                    }
                }
                // リセットへ戻す
                else if ((enabled_popup_goto_reset_ == true) || (enabled_non_clear_popup_ == true))
                {
                    // Both reset flags share one path. The character's depths and idle text are
                    // restored here because ResetState does not restore them.
                    if (state_machine.owner.scene_controller_.active_event_popup == false)
                    {
                        GameSystem.button_controller.BackLayer();

                        GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f, 0);

                        var ctrl = state_machine.owner.scene_controller_;

                        //=====================
                        // ジャック黒くしてテクスチャの後ろに移動する
                        ctrl.jack_blackback_.SetActive(false);
                        ctrl.jack_texture_.depth = 0;
                        ctrl.jack_baloon1_.depth = 3;
                        ctrl.jack_baloon2_.depth = 4;
                        ctrl.jack_text_.depth = 5;
                        ctrl.jack_baloon3_.depth = 6;

                        // フレーバーが存在しているか
                        var is_big_arcana = !string.IsNullOrEmpty(GameSystem.user.user_info.bigArcana);

                        if (is_big_arcana == true)
                        {
                            ctrl.jack_text_.text = GameTextBank.GameTextList.GetTable("MyRoom", "MYROOM_JACK_TEXT_04").text;
                        }
                        else
                        {
                            ctrl.jack_text_.text = GameTextBank.GameTextList.GetTable("MyRoom", "MYROOM_JACK_TEXT_01").text;
                        }

                        state_machine.owner.SetState<ResetState>();
                    }
                }
                // 通信失敗
                else if (enabled_failure_popup_ == true)
                {
                    // A failed request retries once its popup closes. EventBattleAPI clears
                    // enabled_failure_popup_ first, so each failure triggers exactly one new
                    // attempt, and the button layer from OnEnter is kept for that attempt.
                    if (state_machine.owner.scene_controller_.active_event_popup == false)
                    {
                        GameSystem.fade_controller.BackOn(FadeController.BackType.kBlack, 0, 201, 0.7f, 0);

                        // 　再開
                        var pthis_ = state_machine.owner;
                        bool is_useTicket = state_machine.owner.talk_data_.is_useTicket;
                        EventBattleAPI(is_useTicket);
                    }
                }
            }

            // ================================================
            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }

            // ================================================
            // ================================================
            /// <summary>
            /// イベントバトル開始通信
            /// </summary>
            private void EventBattleAPI(bool use_ticket)
            {
                //=====================
                // エラーの管理
                enabled_failure_popup_ = false;

                // The loading icon stays on until RequestSuccess or RequestFailure turns it off.
                GameSystem.scene_manager.ActiveLoadingIcon(true);
                int ticket_num = GameSystem.user.item_data.event_battle_ticket;

                // A new API object and post body are built for every attempt, including retries,
                // so no parameters carry over from a failed request.
                API.StartEventBattleAPI api = new API.StartEventBattleAPI(state_machine);

                API.EventBattlePost post_params = new API.EventBattlePost();

                // eventFlag carries the controller's arcanaId, cast to uint.
                post_params.eventFlag = (uint)state_machine.owner.scene_controller_.arcana_info.arcanaId;
                // A ticket-flow request posts ETICKET_TYPE, and an amethyst-flow request posts
                // ESTONE_TYPE.
                if (use_ticket)
                {
                    post_params.useType = (uint)API.EventBattlePost.EStoneType.ETICKET_TYPE;
                }
                else
                {
                    post_params.useType = (uint)API.EventBattlePost.EStoneType.ESTONE_TYPE;
                }

                api.SetPostParam(post_params);
                // The request runs as a coroutine on the state machine, typed with the event
                // battle post and response classes.
                state_machine.StartCoroutine(Request<API.EventBattlePost, API.EventBattleResponse>(api));
            }

            // ================================================
            /// <summary>
            /// 成功
            /// </summary>
            /// <param name="in_response">レスポンス情報</param>
            protected override void RequestSuccess(BaseAPIResponse in_response)
            {
                // 親を実行
                base.RequestSuccess(in_response);

                // base.RequestSuccess runs before the loading icon is hidden, a button layer is
                // added, and the state changes.
                GameSystem.scene_manager.ActiveLoadingIcon(false);

                GameSystem.button_controller.NextLayer();
                
                // On success no popup flag is raised. ResultEventBattleState saves the resume
                // point and makes the scene change.
                state_machine.owner.SetState<ResultEventBattleState>();
            }

            // ================================================
            /// <summary>
            /// 失敗
            /// </summary>
            /// <param name="in_response">レスポンス情報</param>
            protected override void RequestFailure(BaseAPIResponse in_response)
            {
                // 親を実行
                base.RequestFailure(in_response);
                GameSystem.scene_manager.ActiveLoadingIcon(false);
                // Each handled code shows its popup and raises one flag, which OnProc acts on
                // after that popup closes.
                if (in_response.code != 0)
                {
                    switch ((API.ErrorCodeList.ErrorCodeType)in_response.code)
                    {
                        // 本イベント配信対象期間外
                        case API.ErrorCodeList.ErrorCodeType.OutsidePeriodOfTime:
                            // Passing is_battle as true makes ShowPopup choose
                            // EVENT_OUTSIDE_ARCANA_TIME over the general period text, and the flow
                            // then resets.
                            state_machine.owner.ShowPopup(in_response.code, true);
                            enabled_popup_goto_reset_ = true;
                            break;
                        // データ不正エラー
                        case API.ErrorCodeList.ErrorCodeType.DataException:
                            state_machine.owner.ShowPopup(in_response.code, false);
                            enabled_code70000_popup_ = true;
                            break;
                        // 参加券が足りない
                        case API.ErrorCodeList.ErrorCodeType.ShortageTicket:
                            state_machine.owner.ShowPopup(in_response.code, false);
                            enabled_non_clear_popup_ = true;
                            break;
                        // アメジスト不足エラー
                        case API.ErrorCodeList.ErrorCodeType.ShortageAmethyst:
                            // A server-side amethyst shortage shows EVENT_SHORTAGE_AMETHYST and
                            // resets the dialogue; the store is not opened from here.
                            state_machine.owner.ShowPopup(in_response.code, false);
                            enabled_popup_goto_reset_ = true;
                            break;
                        //================
                        // イベントが終了していた
                        case API.ErrorCodeList.ErrorCodeType.ArcanaArgumentFindException:
                        case API.ErrorCodeList.ErrorCodeType.ArcanaEndTimer:
                        case API.ErrorCodeList.ErrorCodeType.ArcanaFinish:
                            // These event-ended codes show a popup and return to the reset after
                            // the popup closes.
                            state_machine.owner.ShowPopup(in_response.code);
                            enabled_popup_goto_reset_ = true;
                            break;
                        // その他のAPIエラー
                        default:
                            // Any other code shows the mapped or generic popup and is retried once
                            // the popup closes. For example, InitialVoteResultNone arriving here
                            // shows EVENT_VOTE_ERROR and then triggers a new request.
                            state_machine.owner.ShowPopup(in_response.code, false);
                            // 再取得
                            enabled_failure_popup_ = true;
                            break;
                    }
                }
            }
        }


        // ====================================================
        /// <summary>
        /// イベントバトル開始状態
        /// </summary>
        private class ResultEventBattleState : StateModule
        {
            // ================================================
            /// <summary>
            /// 開始
            /// </summary>
            public override void OnEnter()
            {
                // The resume state is saved as Start before the scene change to the arcana battle
                // is requested.
                ArcanaBattleResume.BattleSave(BattleResumeState.Start);

                // バトルシーンへ
                GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ArcanaBattle);
            }

            // ================================================
            /// <summary>
            /// 更新
            /// </summary>
            public override void OnProc()
            {
            }

            // ================================================
            /// <summary>
            /// 終了
            /// </summary>
            public override void OnExit()
            {
            }
        }
    }
}
