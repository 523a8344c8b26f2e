/*
 * State machine for the profile scene. onAwake sets the owner and takes the current scene
 * controller as a ProfileContrller. onStart initializes that controller, which creates the
 * character detail view, then enters InitializeState. InitializeState records the previous scene
 * as the return target, points the launcher and header at the profile page, initializes the detail
 * view and moves to IdleState. IdleState opens the current user's detail, and its completion
 * callback moves to NextSceneState, which asks the scene manager to load the recorded scene.
 */
using UnityEngine;
using API;
using Academy.Common;

namespace Academy.Profile
{
    public class ProfileState : FSM.StateMachine<ProfileState>
    {
        #region Inspector
        [SerializeField]
        private ProfileContrller controller_ = null;            //!< シーンコントローラ
        #endregion

        #region Accessor
        /// <summary>
        /// プロフィール終了後に遷移するシーン
        /// </summary>
        public SceneName next_scene_name { get; set; }
        #endregion

        #region State
        #region IdleState
        public class IdleState : StateModule
        {
            public override void OnEnter()
            {
                // Nested states can read the owner's private controller_ because they are declared
                // inside ProfileState.
                ProfileContrller controller = state_machine.owner.controller_;

                // プロフィールスクリプトを開く
                controller.character_detail_contrller.StartCharacterDetail(
                    GameSystem.user.parameter.user_id, 
                    false, 
                    true, 
                    false,
                    ()=> {},
                    (ClassMateData in_character_detail_data_) => {
                        // The detail data passed to the callback is ignored; any completion leads
                        // back to the recorded scene.
                        state_machine.SetState<NextSceneState>();
                    },
                    null);					
            }

            public override void OnExit()
            {
                
            }
        }
        #endregion

        #region InitializeState
        public class InitializeState : StateModule
        {
            public override void OnEnter()
            {
                // The previous scene id is cast straight to SceneName, so this assumes the scene
                // manager's ids match SceneName values.
                state_machine.owner.next_scene_name = (SceneName)GameSystem.scene_manager.before_scene_id;

                GameSystem.launcher.ChangeLauncherInformation(Launcher.Launcher.InfomationPage.Profile, null);
                // プロフィールのタイトルに
                GameSystem.header.PageTitleIdSet(Header.Header.PageTitle.Profile);

                ProfileContrller controller = state_machine.owner.controller_;

                // プロフィールスクリプトも初期化
                controller.character_detail_contrller.Initialize();

                // The detail view is initialized before IdleState's OnEnter starts it.
                state_machine.SetState<IdleState>();
            }

            public override void OnExit()
            {

            }
        }
        #endregion

        #region NextSceneState
        public class NextSceneState : StateModule
        {
            public override void OnEnter()
            {
                // next_scene_name can be changed through its public setter before this point to
                // send the user somewhere other than the previous scene.
                GameSystem.scene_manager.NextScene((int)state_machine.owner.next_scene_name);
            }

            public override void OnExit()
            {

            }
        }
        #endregion

        #endregion

        #region statemachine_functions
        protected override void onAwake()
        {
            SetOwner(this);

            // The explicit cast throws if the active scene controller is not a ProfileContrller,
            // so this machine only works in the profile scene.
            controller_ = (ProfileContrller)GameSystem.scene_controller;
        }

        protected override void onStart()
        {
            // The controller must be initialized before the first state, because InitializeState
            // uses the detail view that Initialize creates.
            controller_.Initialize();

            SetState<InitializeState>();
        }

        protected override void onUpdate()
        {
            // mainState stays null until the first SetState, so frames before that are skipped.
            if (mainState != null)
            {
                mainState.OnProc();
            }
        }

        protected override void onRelease()
        {
            base.onRelease();
        } 
        #endregion
    }
}
