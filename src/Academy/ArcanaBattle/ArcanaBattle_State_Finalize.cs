/*
 * Runs the post-battle wrap-up and then chooses the next scene. On entry it lowers the frame rate,
 * starts a fade-out and launches a coroutine on the controller. The coroutine refreshes user info,
 * reloads the four atlases that the initialize state destroys, posts one log request per recorded
 * skill use and clears the player command display, awaiting each step in turn. While this runs,
 * `is_finalize` is true. When `is_restart` is set, the save is kept and the coroutine stops before
 * any scene change. Otherwise `controller_` is dropped and the next scene is chosen from battle
 * data read before the atlas and log waits.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

namespace Academy.ArcanaBattle
{
    public class ArcanaBattle_State_Finalize : StateMachine.SceneStateMachine<ArcanaBattleController>
    {
        public ArcanaBattle_State_Finalize()
        {
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            // Caps the frame rate at 30 for the wrap-up; the initialize state raises it to 60 for
            // the battle.
            Application.targetFrameRate = 30;
            GameSystem.fade_controller.FadeOut(1000, 1f, 0.3f);
            // The coroutine is hosted by the controller MonoBehaviour, so Unity stops it if that
            // component's GameObject is destroyed or deactivated.
            controller_.StartCoroutine(Async());
        }

        private IEnumerator Async()
        {
            // Stays true across every awaited step below and is reset to false only once they have
            // all completed.
            AppGameData.temporary.arcana_battle_container.is_finalize = true;

            // 戦闘後処理(終了中の戦闘も行うため) //
            yield return new WaitForSeconds(0.3f);
            // A restart keeps the resume save; every other ending deletes it before the server
            // refresh.
            if(!AppGameData.temporary.arcana_battle_container.is_restart)
            {
                ArcanaBattleResume.DeleteSave();
            }
            // 更新 XPとか

            API.GetUserInfoAPI api = new API.GetUserInfoAPI(controller_);
            // Waits for the user-info request to finish before loading atlases or sending logs.
            yield return controller_.StartCoroutine(api.RequestToPost());

            // 必要な情報を残しておく
            int l_battle_type = AppGameData.temporary.arcana_battle_container.battle_environment.battle_type;
            bool l_is_tutorial = AppGameData.temporary.arcana_battle_container.battle_environment.is_tutorial;
            bool l_is_win = AppGameData.temporary.arcana_battle_container.battle_environment.is_win;
            int l_return_point = AppGameData.temporary.arcana_battle_container.battle_environment.return_point;

            // 必要なアトラスのロード
            yield return controller_.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.DailyPrint ) );
            // These are the same four atlas types that ArcanaBattle_State_Initialize.Loading
            // destroys when the battle starts, so they are restored here one after another.
            yield return controller_.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.Divination ) );
            yield return controller_.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.Header ) );
            yield return controller_.StartCoroutine( GameSystem.atlas_controller.LoadTexture( AtlasController.TextureType.NoticeInfo ) );

            // csログAPI::使用したスキルの総数をAPIに送る
            yield return controller_.StartCoroutine(AsyncCSLog(controller_));

            // Unity's object bool check skips the clear when `player_command` is null or already
            // destroyed.
            if(controller_.player_command)
            {
                yield return controller_.StartCoroutine(controller_.player_command.PrintClear(controller_));
            }


            // The flag is cleared before the restart branch, so a restarting battle also sees
            // `is_finalize` false.
            AppGameData.temporary.arcana_battle_container.is_finalize = false;
            if(AppGameData.temporary.arcana_battle_container.is_restart){
                yield break;
            } else {
                // Only a non-restart ending releases the controller reference; a restart leaves it
                // in place and changes no scene.
                controller_ = null;
            }

            AppGameData.temporary.is_none_resume_event_battle = false;

            // fadeの有効化をつける
            bool enabled_fade = (GameSystem.fade_controller.FadeAlpha() == 0f);
            // Battle type 4 has its own routing and returns early. A tutorial goes to Prophecy, a
            // win goes back to the previous scene and a loss goes to BookShelf, so the
            // return_point rules below never apply to it.
            if(l_battle_type == 4){
                if(l_is_tutorial){
                    GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Prophecy, enabled_fade);
                } else {
                    if(l_is_win){
                        GameSystem.scene_manager.NextScene(GameSystem.scene_manager.before_scene_id, enabled_fade);
                    } else {
                        GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.BookShelf, enabled_fade);
                    }
                }
                yield break;
            }

            // Checks run in order: return_point 7 wins first. For example, a tutorial battle with
            // return_point 7 goes to ProphecyList, not Prophecy. Next come tutorial or
            // return_point 3, and otherwise the previous scene.
            if(l_return_point == 7)
            {
                GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.ProphecyList, enabled_fade);
            }
            else if(l_is_tutorial || l_return_point == 3)
            {
                GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Prophecy, enabled_fade);
            }
            else
            {
                int l_next_scene = GameSystem.scene_manager.before_scene_id;
                // When the previous scene was Answer, scene id 11 is used instead of going back to
                // it.
                if(GameSystem.scene_manager.before_scene_id == (int)Academy.Common.SceneName.Answer)
                {
                    l_next_scene = 11;
                }
                GameSystem.scene_manager.NextScene(l_next_scene, enabled_fade);

            }
        }

        // csログAPI::使用したスキルの総数をAPIに送る
        private IEnumerator AsyncCSLog(MonoBehaviour mono)
        {
            // Holds a reference to the container's list, so the Clear below empties the shared
            // list itself.
            List<Academy.GameData.ArcanaBattleContainer.UseSkillCounter> used_skill_id_list = AppGameData.temporary.arcana_battle_container.used_skill_id_list;

            if(used_skill_id_list.Count > 0)
            {
                foreach(var cnt in used_skill_id_list)
                {
                    // Sends one request per use and awaits each in turn. For example, an entry
                    // with id 5 and count 3 produces three posts, each with param 5.
                    for(int i = 0; i < cnt.count; i++)
                    {
                        API.CSLogAPI api = new API.CSLogAPI(controller_);
                        API.CSLogPostData param = new API.CSLogPostData();
                        param.csLogType = 66;
                        param.param = cnt.id;
                        api.SetPostParam(param);
                        yield return mono.StartCoroutine(api.RequestToPost());
                    }
                }

                // Cleared only after every post has completed; if the coroutine stops midway, the
                // counts are left in place.
                used_skill_id_list.Clear();
            }
            else
            {
                // With an empty list nothing is sent and the coroutine just yields once.
                yield return 0;
            }
        }
    }
}
