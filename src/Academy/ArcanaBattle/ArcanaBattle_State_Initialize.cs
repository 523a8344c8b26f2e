/*
 * Prepares and opens an arcana battle. Entering the state initializes the controller taken from
 * the animator's GameObject and picks the BGM from the enemy arcana id. It then runs Loading on
 * GameSystem.instance, so the coroutine is not tied to the controller's lifetime. Loading frees
 * and reloads atlases and downloads files. For a fresh battle it also reserves the battle and
 * loads deck selection, resolves movie names with fallbacks, and loads effects and enemy data. It
 * then plays either the skippable major intro (battle type 2) or the normal intro. Finally it
 * drives the animator through NextState for a resumed battle or Entry otherwise. PushSkip and
 * PushSkip2 are screen-button delegates that share the skip fields with Loading.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using CRI;

namespace Academy.ArcanaBattle
{
    public class ArcanaBattle_State_Initialize : StateMachine.SceneStateMachine<ArcanaBattleController>
    {
        /// <summary>
        /// Compared with the title animation's normalized time after the first wait loop. A value
        /// at or below 0.8 makes Loading wait again until the animation reaches 1.
        /// </summary>
        private const float skipNoramlizedTime = 0.8f;

        /// <summary>
        /// Starts at 1 and is set to 5 by either skip handler. It is only applied through SetSpeed
        /// when major_skip is true, and the players are reset to speed 1 before the battle starts.
        /// </summary>
        float movie_speed = 1f;
        /// <summary>
        /// Set by either skip handler. It decides between the white and black fade after the title
        /// animation, whether the production meter starts, and whether movie speed is raised.
        /// </summary>
        bool major_skip = false;

        /// <summary>
        /// Stores the state's animator from Loading so PushSkip2 can set Entry and ArcanaType
        /// without an animator parameter.
        /// </summary>
        Animator _animator;
        /// <summary>
        /// Animator on the first child of the major-intro title effect. PushSkip uses it to jump
        /// the animation ahead.
        /// </summary>
        Animator anim;
        /// <summary>
        /// Shared between the wait loops in Loading and PushSkip, which overwrites it with the time
        /// at the moment of the skip.
        /// </summary>
        AnimatorStateInfo stateInfo;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            Academy.Common.JsonControl.Init();

            GameSystem.launcher.LauncherActive(false);
            // Taken from the animator's GameObject here, before Initialize, because the rest of
            // this class goes through controller_.
            controller_ = animator.GetComponent<ArcanaBattleController>();
            controller_.Initialize();

            int MINI_BOSS_M1 = 616;
            int MINI_BOSS_M3 = 618;
            // Enemy arcana ids 616 to 618 inclusive select the alternate BGM track; every other id
            // uses the standard one.
            if( MINI_BOSS_M1 <= controller_.enemy_arcana.arcana.id &&
                controller_.enemy_arcana.arcana.id <= MINI_BOSS_M3)
            {
                AtomAudioPlayer.PlayBGM("BGM_BATTLE_TANPORA_VIEW");
            }
            else
            {
                AtomAudioPlayer.PlayBGM("BGM_BATTLE_ENEMY_VIEW");
            }

            GameSystem.instance.StartCoroutine(Loading(animator));

            // Set after Loading is started, raising the rate to 60 for the battle; the finalize
            // state lowers it to 30.
            Application.targetFrameRate = 60;
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            // Passes the battle type to the animator on exit. PushSkip2 sets the same parameter
            // when it leaves early.
            animator.SetInteger("ArcanaType", AppGameData.temporary.arcana_battle_container.battle_environment.battle_type);
        }

        // 完全に読み込んだらきてくれます //
        void DownloadEnd()
        {
        }

        private IEnumerator BindMovie(string file_name)
        {
            yield return true;
        }

        private IEnumerator Loading(Animator animator)
        {
            _animator = animator;

            var ABC = AppGameData.temporary.arcana_battle_container;
            // Battle type 2 selects the major flow: the title effect, three movies and the skip
            // buttons.
            bool is_major = (ABC.battle_environment.battle_type == 2);
            if(is_major)
            {
                // Before a major battle, a scene object found by this name is destroyed if
                // present.
                var light_effect = GameObject.Find("ef_answer_illuminate_loop");
                if(light_effect)
                {
                    GameObject.Destroy(light_effect);
                }
            }

            // These four atlases are released for the battle; the finalize state loads the same
            // four back.
            GameSystem.atlas_controller.DestroyTexture(AtlasController.TextureType.DailyPrint);
            GameSystem.atlas_controller.DestroyTexture(AtlasController.TextureType.Divination);
            GameSystem.atlas_controller.DestroyTexture(AtlasController.TextureType.Header);
            GameSystem.atlas_controller.DestroyTexture(AtlasController.TextureType.NoticeInfo);
            yield return true;

            // Runs after the textures are destroyed and a frame has passed, so their memory can be
            // reclaimed before the start atlas loads.
            Resources.UnloadUnusedAssets();
            yield return GameSystem.instance.StartCoroutine(controller_.LoadStartAtlasTexture());

            // A resume_state of 2 or more marks a resumed battle. It gets a black back layer here,
            // keeps the loading icon, skips the intro effects and ends with NextState instead of
            // Entry.
            if(ABC.resume_state >= 2)
            {
                GameSystem.fade_controller.BackOn(Academy.UI.FadeController.BackType.kBlack, 100, 100, 1f, 100);
            }

            // 初回DL
            yield return GameSystem.instance.StartCoroutine(controller_.InitFileDownLoad());
            // Only a fresh battle (resume_state up to 1) reserves the battle and loads deck
            // selection; a resumed battle skips both.
            if(ABC.resume_state <= 1)
            {
                yield return GameSystem.instance.StartCoroutine(controller_.reserve_list.ReserveBattleApi());

                // Polls once per frame until the reserve list reports error_code 0. Error code
                // 20112 clears controller_ and ends Loading, so nothing after this point runs.
                do
                {
                    if(controller.reserve_list.error_code == 20112)
                    {
                        controller_ = null;
                        yield break;
                    }
                    yield return true;
                } while(controller.reserve_list == null || controller.reserve_list.error_code != 0);

                yield return GameSystem.instance.StartCoroutine(controller_.arcana_select.LoadDeckSelect());

                // Uses the same polling pattern for deck selection, with the same early exit on
                // 20112.
                do
                {
                    if(controller.arcana_select.error_code == 20112)
                    {
                        controller_ = null;
                        yield break;
                    }
                    yield return true;
                } while(controller.arcana_select == null || controller_.arcana_select.error_code != 0);

            }

            // もう使わないだろうから掃除してください
            System.GC.Collect();
            yield return true;

            //-----------------------------------------------------------------
            //!< @brief movieファイル　存在チェック
            //-----------------------------------------------------------------
            if(is_major)
            {
                // Each enemy movie name is replaced by a default when its file is missing from the
                // install path. The two default sets share the start movie and differ in the wait
                // and effect movies.
                ABC.battle_enemy.start_movie 	= MovieCheck(ABC.battle_enemy.start_movie, 	"16_emergence.usme");
                ABC.battle_enemy.wait_movie 	= MovieCheck(ABC.battle_enemy.wait_movie, 	"16_BG.usme");
                ABC.battle_enemy.effect_movie 	= MovieCheck(ABC.battle_enemy.effect_movie, "16_attack.usme");
            }
            else
            {
                ABC.battle_enemy.start_movie 	= MovieCheck(ABC.battle_enemy.start_movie, 	"16_emergence.usme");
                ABC.battle_enemy.wait_movie 	= MovieCheck(ABC.battle_enemy.wait_movie, 	"leaf_B.usme");
                ABC.battle_enemy.effect_movie 	= MovieCheck(ABC.battle_enemy.effect_movie, "leaf.usme");
            }
            if(is_major)
            {
                yield return GameSystem.instance.StartCoroutine(BindMovie(ABC.battle_enemy.start_movie));
            }
            yield return GameSystem.instance.StartCoroutine(BindMovie(ABC.battle_enemy.wait_movie));
            yield return GameSystem.instance.StartCoroutine(BindMovie(ABC.battle_enemy.effect_movie));

            //-----------------------------------------------------------------
            //!< @brief フォロワーIDsからスキルまでのデータを作る
            //-----------------------------------------------------------------
            yield return GameSystem.instance.StartCoroutine(controller.effect_manager.OpenLoad());

            //-----------------------------------------------------------------
            //!< @brief エネミーの情報をセットする
            //-----------------------------------------------------------------
            controller.enemy_info.SetEnemyData();


            // Waits for the loading started by OpenLoad to finish before hiding the loading icon
            // or starting any intro.
            while(controller.effect_manager.is_loading)
            {
                yield return true;
            }

            if(ABC.resume_state < 2)
            {
                GameSystem.scene_manager.ActiveLoadingIcon(false);
            }

            // リジューム状態「魔法陣」　正規戦闘　のみ演出
            bool event_encount = (ABC.resume_state < 2 && (!is_major && ABC.is_event_battle));

            // event_encount is true only for a non-major event battle that is not resumed. It
            // chooses the spot-light intro and holds back the normal fade-in.
            if(is_major)
            {
                // Covers the screen fully before the title effect is created.
                GameSystem.fade_controller.FadeOn(-1, 1f);

                Transform effect = null;
                AtomAudioPlayer.Play("BATTLE_MAJOR_START", false, false);
                // The discovery flag chooses which of the two title effects is created.
                if(ABC.battle_environment.discovery)
                {
                    effect = controller.effect_manager.CreateSetDepht("ef_battle_arcana_discovery_moji", 4000, 1000);
                }
                else
                {
                    effect = controller.effect_manager.CreateSetDepht("ef_battle_arcana_appearance_moji", 4000, 1000);
                }


                // The Animator used for timing and skipping comes from the effect's first child.
                Transform body = effect.GetChild(0);
                if(body != null)
                {
                    anim = body.GetComponent<Animator>();
                }


                // Waits frame by frame until the screen button exists, so PushSkip can be attached
                // to it.
                while(controller.screen_button == null)
                {
                    yield return new WaitForEndOfFrame();
                }

                if(controller.screen_button != null)
                {
                    controller.screen_button.gameObject.SetActive(true);
                    controller.screen_button.SetDelegate(PushSkip);
                }

                if(anim != null)
                {
                    stateInfo = anim.GetCurrentAnimatorStateInfo(0);
                    // Waits until the title animation reaches its end or a skip sets is_fast_skip.
                    while(stateInfo.normalizedTime < 1f && AppGameData.temporary.arcana_battle_container.is_fast_skip == false)
                    {
                        stateInfo = anim.GetCurrentAnimatorStateInfo(0);
                        yield return new WaitForEndOfFrame();
                    }

                    // Example: a tap at normalized time 0.3 makes PushSkip store 0.3 and restart
                    // the animation at 0.75, and the loop above exits on is_fast_skip. Since 0.3
                    // is at most 0.8, this block waits until the replayed animation reaches 1.
                    if(stateInfo.normalizedTime <= skipNoramlizedTime)
                    {
                        stateInfo = anim.GetCurrentAnimatorStateInfo(0);
                        while(stateInfo.normalizedTime < 1f)
                        {
                            stateInfo = anim.GetCurrentAnimatorStateInfo(0);
                            yield return new WaitForEndOfFrame();
                        }
                    }
                }

                // Second skip phase: the button now calls PushSkip2, and its collider is switched
                // back on because PushSkip disabled it.
                if(controller.screen_button != null)
                {
                    controller.screen_button.DelegateClear();
                    controller.screen_button.gameObject.SetActive(true);
                    controller.screen_button.SetDelegate(PushSkip2);
                    var _collider = controller.screen_button.gameObject.transform.GetComponent<BoxCollider>();
                    if(_collider)
                    {
                        _collider.enabled = true;;
                    }
                }

                if(effect != null)
                {
                    effect.gameObject.SetActive(false);
                }

                // Without a skip the screen fades in from black. After a skip it is set to white
                // and faded in over 0.3.
                if(!major_skip)
                {
                    GameSystem.fade_controller.FadeIn(10, 0.5f, 0.3f, Color.black, false);
                }
                else// スキップ処理
                {
                    GameSystem.fade_controller.FadeOn(-1, 0f, Color.white);
                    GameSystem.fade_controller.FadeIn(true, 0.3f);
                }

                // The movie sequence does not start until the fade has finished.
                while(GameSystem.fade_controller.IsFade())
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            else
            {
                // エネミー出現SE再生
                AtomAudioPlayer.Play("BATTLE_OPEN", false, false);

                // An event encounter keeps the screen covered here; the spot-light block below
                // clears it with FadeOff.
                if(!event_encount)
                {
                    GameSystem.fade_controller.FadeIn(true, 0.3f);
                }
            }

            // 再開時は演出しない
            if(ABC.resume_state < 2)
            {
                // Sets up the spot light, hides both movie players, starts the slide animation and
                // waits one frame before lifting the fade.
                if(event_encount)
                {
                    yield return GameSystem.instance.StartCoroutine(controller_.spot_light.Setup(controller_));
                    controller.movie_player_back.Hide(true);
                    controller.movie_player_effect.Hide(true);
                    controller_.spot_light.StartSlideAnima();
                    yield return 0;
                    GameSystem.fade_controller.FadeOff();
                }
                else
                {
                    // The production meter starts for every non-event, non-resumed battle except a
                    // skipped major intro.
                    if(!(is_major && major_skip))
                    {
                        controller_.production_meter.ProductionStart();
                    }
                }
            }

            if(is_major)
            {
                // The enemy stays hidden through the start movie and is shown 0.5 seconds after
                // the wait movie begins.
                controller.enemy_arcana.Hide(BattleObjectBase.HideStates.Hide);

                string file_path;
                bool is_play;
                file_path = Path.Combine(BindModule.installTargetPath, ABC.battle_enemy.start_movie);
                // When SetFile returns false, the start movie and its white fade are skipped and
                // the flow goes straight to the wait movie.
                is_play = controller.movie_player_back.SetFile(null, file_path, CriManaPlayer.SetMode.New);
                if(is_play)
                {
                    controller.movie_player_back.Prepare(false);
                    if(major_skip)
                    {
                        controller.movie_player_back.SetSpeed(movie_speed);
                    }
                    controller.movie_player_back.SetReverse(false, false);
                    controller.movie_player_back.SetScreenDepth(10);
                    controller.movie_player_back.Play();
                    Debug.LogWarning("play major start movie");

                    CriManaPlayer.Status stat;
                    try
                    {
                        stat = controller.movie_player_back.status;
                    }
                    catch
                    {
                        Debug.LogWarning("play major get status error.");
                    }

                    if(controller.movie_player_back != null)
                    {
                        // Waits first for the player to reach Playing and then for PlayEnd, so the
                        // white fade below follows the end of the start movie.
                        while(controller.movie_player_back.status != CriManaPlayer.Status.Playing)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }

                    try
                    {
                        stat = controller.movie_player_back.status;
                    }
                    catch
                    {
                        Debug.LogWarning("play major get status error.");
                    }

                    if(controller.movie_player_back != null)
                    {
                        while(controller.movie_player_back.status != CriManaPlayer.Status.PlayEnd)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }

                    //---------------------------------------------------------
                    //!< @brief メイジを出す
                    //---------------------------------------------------------
                    GameSystem.fade_controller.FadeOn(-1, 1f, UnityEngine.Color.white);
                    GameSystem.fade_controller.FadeIn_White(true, 2f);
                }

                // スタート待機させる //
                file_path = Path.Combine(BindModule.installTargetPath, ABC.battle_enemy.wait_movie);
                if(controller.movie_player_back.SetFile(null, file_path, CriManaPlayer.SetMode.New))
                {
                    // In the major flow the wait movie is given a 1280 by 1280 screen size; the
                    // normal flow leaves the size as it is.
                    controller.movie_player_back.SetScreenSize(1280, 1280);
                    controller.movie_player_back.Prepare(true);
                    if(major_skip)
                    {
                        controller.movie_player_back.SetSpeed(movie_speed);
                    }
                    controller.movie_player_back.SetScreenDepth(10);
                    controller.movie_player_back.Play();
                    Debug.LogWarning("play major wait movie");
                }

                yield return new WaitForSeconds(0.5f);

                controller.enemy_arcana.Hide(BattleObjectBase.HideStates.Display);
            }
            else
            {
                string file_path;
                file_path = Path.Combine(BindModule.installTargetPath, ABC.battle_enemy.wait_movie);
                if(controller.movie_player_back.SetFile(null, file_path, CriManaPlayer.SetMode.New))
                {
                    controller.movie_player_back.Prepare(true);
                    controller.movie_player_back.Play();

                    controller.movie_player_back.SetReverse(false, false);
                    controller.movie_player_back.SetScreenDepth(10);
                    Debug.LogWarning("play wait movie");
                }
            }

            // アタック用ムービー //
            if(is_major)
            {
                string file_path;
                bool is_play;
                // The major attack movie uses this fixed file name rather than
                // ABC.battle_enemy.effect_movie.
                file_path = Path.Combine(BindModule.installTargetPath, "16_attack.usme");
                is_play = controller.movie_player_effect.SetFile(null, file_path, CriManaPlayer.SetMode.New);
                if(is_play)
                {
                    controller.movie_player_effect.Prepare(false);
                    if(major_skip)
                    {
                        controller.movie_player_effect.SetSpeed(movie_speed);
                    }
                    controller.movie_player_effect.SetReverse(false, false);
                    controller.movie_player_effect.SetScreenDepth(10);
                    controller.movie_player_effect.Play();
                    controller.movie_player_effect.Hide(false);
                    Debug.LogWarning("play effect movie");

                    yield return new WaitForSeconds(0.5f); // メモリ・ロードエラー等対策//
                }

                // Both players are stopped, reset to speed 1 and played again, so a skip speed of
                // 5 does not carry into the battle.
                GameSystem.fade_controller.FadeIn_White(true, 0.3f);
                controller.movie_player_effect.Stop();
                controller.movie_player_effect.SetSpeed(1f);
                controller.movie_player_effect.Play();
                controller.movie_player_back.Stop();
                controller.movie_player_back.SetSpeed(1f);
                controller.movie_player_back.Play();
            }
            else
            {
                string file_path;
                file_path = Path.Combine(BindModule.installTargetPath, ABC.battle_enemy.effect_movie);
                if(controller.movie_player_effect.SetFile(null, file_path, CriManaPlayer.SetMode.New))
                {
                    // The normal effect movie gets panel depth -1 and screen depth 100, where the
                    // back movie uses 10.
                    controller.movie_player_effect.SetPanelDepth( -1 );
                    controller.movie_player_effect.Prepare(true);
                    controller.movie_player_effect.Play();
                    controller.movie_player_effect.Hide(false);
                    controller.movie_player_effect.SetReverse(false, false);
                    controller.movie_player_effect.SetScreenDepth(100);

                    Debug.LogWarning("play effect movie");
                }
            }

            // The skip button is cleared and hidden before the battle starts, so neither skip
            // handler can run after this point.
            if(controller.screen_button != null)
            {
                controller.screen_button.DelegateClear();
                controller.screen_button.gameObject.SetActive(false);
            }

            // もう使わないだろうから掃除してください
            System.GC.Collect();
            yield return true;


            // Loading cannot finish while the spot-light object is active, which holds an event
            // intro until its slide has ended.
            while(controller_.spot_light.gameObject.activeSelf)
            {
                yield return true;
            }

            // A resumed battle advances with NextState. A fresh one sets resume_state to -1 and
            // enters through Entry.
            if(ABC.resume_state >= 2)
            {
                animator.SetTrigger("NextState");
            }
            else
            {
                ABC.resume_state = -1; // 解決フラグ //
                animator.SetBool("Entry", true);
            }
        }



        /// <summary>
        /// Returns default_name when the file is missing under BindModule.installTargetPath. For
        /// example, a missing "foo.usme" passed for the normal wait movie comes back as
        /// "leaf_B.usme".
        /// </summary>
        string MovieCheck(string file_name, string default_name)
        {
            if(!System.IO.File.Exists(System.IO.Path.Combine(BindModule.installTargetPath, file_name)))
            {
                return default_name;
            }
            return file_name;
        }


        /// <summary>
        /// First-phase skip: disables and hides the button, marks the battle as fast-skipped with
        /// resume_state -1, and replays the title animation from normalized time 0.75.
        /// </summary>
        void PushSkip(int flag)
        {
            major_skip = true;
            movie_speed = 5f;

            var _collider = controller.screen_button.gameObject.transform.GetComponent<BoxCollider>();
            if(_collider)
            {
                _collider.enabled = false;
            }

            controller.screen_button.DelegateClear();
            controller.screen_button.gameObject.SetActive(false);

            AppGameData.temporary.arcana_battle_container.resume_state = -1;
            AppGameData.temporary.arcana_battle_container.is_fast_skip = true;

            stateInfo = anim.GetCurrentAnimatorStateInfo(0);
            // Restarts the current title state on layer 0 at 0.75 normalized time, so only the
            // last quarter plays.
            anim.Play(stateInfo.shortNameHash, 0, 0.75f);
        }

        /// <summary>
        /// Second-phase skip: stops sound effects and sets the same skip flags as PushSkip. It then
        /// sets Entry and ArcanaType on the animator directly, without waiting for Loading to reach
        /// its end.
        /// </summary>
        void PushSkip2(int flag)
        {
            AtomAudioPlayer.StopSe();

            major_skip = true;
            movie_speed = 5f;

            var _collider = controller.screen_button.gameObject.transform.GetComponent<BoxCollider>();
            if(_collider)
            {
                _collider.enabled = false;
            }

            controller.screen_button.DelegateClear();
            controller.screen_button.gameObject.SetActive(false);

            AppGameData.temporary.arcana_battle_container.resume_state = -1;
            AppGameData.temporary.arcana_battle_container.is_fast_skip = true;

            _animator.SetBool("Entry", true);
            _animator.SetInteger("ArcanaType", AppGameData.temporary.arcana_battle_container.battle_environment.battle_type);
        }

    }
}
