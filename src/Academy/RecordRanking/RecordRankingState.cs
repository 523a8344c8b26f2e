/*
 * State machine that drives ranking requests and button input for its RecordRankingController.
 * InitializeState passes straight to RankingConnectionState, which shows the loading icon and
 * posts begin_rank and rank_count from the controller. On success the list is rebuilt, inserted
 * into or appended to according to the controller's list_create_type, and the machine goes to
 * IdleState. IdleState wires two jump buttons that set a new range and request again, and it also
 * requests when the scroll goes past the end. On failure an error popup lets the user retry or
 * return to idle.
 */
namespace Academy.RecordRanking
{
    #region using

    using Common;
    using System;
    using UI;
    using UnityEngine;

    #endregion // using

    /// <summary>
    /// 記録ステート.
    /// </summary>
    public class RecordRankingState : FSM.StateMachine<RecordRankingState>
    {
        #region field

        [SerializeField]
        private RecordRankingController controller_;

        string current_state_ = String.Empty;

        #endregion // field

        #region protected method

        /// <summary>
        /// 初期化時に呼ばれる関数.
        /// </summary>
        protected override void onAwake()
        {
            // Registers this component as owner so every state reaches controller_ through
            // state_machine.owner.
            SetOwner( this );
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        protected override void onStart()
        {
            // Resets the controller, so begin_rank and rank_count stay 0 until a button handler
            // sets them.
            controller_.Initialize();
        }

        /// <summary>
        /// 実行.
        /// </summary>
        protected override void onUpdate()
        {
            // States get OnProc calls only from here; before any state is set, nothing runs.
            if( null != mainState )
            {
                mainState.OnProc();
            }
        }

        /// <summary>
        /// 解放.
        /// </summary>
        protected override void onRelease()
        {
            base.onRelease();
        }

        #endregion // protected method

        #region private class

        /// <summary>
        ///  ステート.
        /// </summary>
        public class IdleState : FSM.StateMachine<RecordRankingState>.StateModule
        {
            /// <summary>
            /// 入場.
            /// </summary>
            public override void OnEnter()
            {
                var self             = state_machine.owner.controller_;
                // Buttons are wired only while idle, so presses during a request start nothing
                // from here.
                self.firest_button.SetDelegate( PushFirestButton );
                self.my_button.SetDelegate( PushMyButton );
            }

            /// <summary>
            /// 実行.
            /// </summary>
            public override void OnProc()
            {
                var controller = state_machine.owner.controller_;

                // Polled every frame; the request reuses whatever list_create_type and range the
                // controller holds at that moment.
                if( controller.IsScrollOver() == true )
                {
                    state_machine.SetState<RecordRankingState.RankingConnectionState>();
                }
            }

            /// <summary>
            /// 退場.
            /// </summary>
            public override void OnExit()
            {
                var self             = state_machine.owner.controller_;
                // Clearing the delegates keeps a press from starting a second request while one is
                // in flight.
                self.firest_button.SetDelegate( null );
                self.my_button.SetDelegate( null );
            }

            /// <summary>
            /// 1位から表示.
            /// </summary>
            void PushFirestButton( int in_flag )
            {
                GameSystem.button_controller.NextLayer();
                var self = state_machine.owner.controller_;
                // eCreate makes the success handler close and rebuild the list instead of adding
                // to it.
                self.list_create_type = ListCreateType.eCreate;
                self.begin_rank = 1;
                // Requests 30 entries starting at rank 1.
                self.rank_count = 30;
                state_machine.SetState<RecordRankingState.RankingConnectionState>();
            }

            /// <summary>
            /// 自分の順位から表示.
            /// </summary>
            void PushMyButton( int in_flag )
            {
                GameSystem.button_controller.NextLayer();
                var self = state_machine.owner.controller_;
                self.list_create_type = ListCreateType.eCreate;
                self.begin_rank = self.highest_data.id;

                // Starts two ranks before highest_data.id but never below 0: an id of 10 gives 8,
                // and an id of 1 gives -1, which becomes 0.
                if( self.highest_data.id - 2 < 0 )
                {
                    self.begin_rank = 0;
                }
                else
                {
                    self.begin_rank = self.highest_data.id - 2;
                }

                // This jump asks for 20 entries.
                self.rank_count = 20;
                state_machine.SetState<RecordRankingState.RankingConnectionState>();
            }
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        public class InitializeState : FSM.StateMachine<RecordRankingState>.StateModule
        {
            /// <summary>
            /// 入場.
            /// </summary>
            public override void OnEnter()
            {
                // Moves on at once, so starting the ranking sends a request without an idle frame
                // first.
                state_machine.SetState<RecordRankingState.RankingConnectionState>();
            }

            /// <summary>
            /// 退場.
            /// </summary>
            public override void OnExit()
            {
            }
        }

        /// <summary>
        /// 記録ランキング通信ステート.
        /// </summary>
        public class RankingConnectionState : FSM.StateMachine<RecordRankingState>.StateModule
        {
            /// <summary>
            /// 入場.
            /// </summary>
            public override void OnEnter()
            {
                // Hidden both in OnExit and in each result callback, so every way out of this
                // state clears it.
                GameSystem.scene_manager.ActiveLoadingIcon( true );

                var self = state_machine.owner.controller_;

                var postData = new API.GetRecordRankingAPI.PostParam();
                postData.beginRank = self.begin_rank;
                postData.rankingCount = self.rank_count;
                // The API object gets the state machine, and the request coroutine runs on that
                // component rather than on this state object.
                var api = new API.GetRecordRankingAPI( state_machine );
                api.SetPostParam( postData );

                state_machine.StartCoroutine( Request<API.GetRecordRankingAPI.PostParam, API.RecodeRankingData>( api ) );
            }

            /// <summary>
            /// 退場.
            /// </summary>
            public override void OnExit()
            {
                GameSystem.scene_manager.ActiveLoadingIcon( false );
            }

            /// <summary>
            /// 成功コールバック.
            /// </summary>
            /// <param name="in_response">成功情報.</param>
            protected override void RequestSuccess( BaseAPIResponse in_response )
            {
                base.RequestSuccess( in_response );

                GameSystem.scene_manager.ActiveLoadingIcon( false );

                var self = state_machine.owner.controller_;
                var data = in_response as API.RecodeRankingData;

                // Chooses how data.ranks reaches the list; any other value leaves the list
                // unchanged but still returns to idle.
                switch( self.list_create_type )
                {
                case ListCreateType.eCreate:
                    // Closing first clears the old entries before the new range is built.
                    self.Close();
                    self.CreateRecodeList( data.ranks );
                    break;
                case ListCreateType.eInsert:
                    self.CreateInsertRecodeList( data.ranks );
                    break;
                case ListCreateType.eAdd:
                    self.CreateAddRecodeList( data.ranks );
                    break;
                default :
                    break;
                }

                state_machine.SetState<RecordRankingState.IdleState>();
            }

            /// <summary>
            /// 失敗コールバック.
            /// </summary>
            /// <param name="in_response">失敗情報.</param>
            protected override void RequestFailure( BaseAPIResponse in_response )
            {
                base.RequestFailure( in_response );

                GameSystem.scene_manager.ActiveLoadingIcon( false );

                API.ErrorCodeList.ErrorCodePopup( in_response.code,
                                                  550,
                                                  null,
                                                  ( int in_code ) => 
                                                  {
                                                      // A popup answer of -1 retries with the same
                                                      // begin_rank and rank_count; any other answer goes
                                                      // back to idle.
                                                      if( in_code == -1 )
                                                      {
                                                          state_machine.SetState<RecordRankingState.RankingConnectionState>();
                                                      }
                                                      else
                                                      {
                                                          state_machine.SetState<RecordRankingState.IdleState>();
                                                      }
                                                  },
                                                  100,
                                                  null );
            }
        }

        #endregion // private class
    }
}
