/*
 * Runs an Animator state that shows the character popup for the escape, rollback, cancel and end
 * confirmations. On entering, it pushes a button layer, disables player card colliders, picks the
 * message from state and wires the popup's Yes, No and OK buttons; a state of 4 or more skips the
 * popup, sets BattleSelect and cancels at once. Yes starts Escape, which deletes the resume save
 * and, for arcana battles, posts a battle-end request before firing NextState; a failed request
 * shows an error popup that restarts Escape. OnStateExit undoes the layer, collider and name-alpha
 * changes.
 */
using UnityEngine;
using System.Collections;
using Academy.UI;
using Academy.Skill;
using StateMachine;

namespace Academy
{
  namespace ArcanaBattle
  {
    /// <summary>
    /// キャラクターポップアップ表示(スキルキャンセル等
    /// </summary>
    public class ArcanaBattle_OpenCharaPopup : SceneStateMachine<ArcanaBattleController>
    {

      /// ポップアップにおくテキスト.
      [SerializeField]
      private int state;

      /// ボタンの有無.
      [SerializeField]
      private bool isButton = true;

      /// Okボタンを使用(true).
      [SerializeField]
      private bool isOkButton = true;

      /// Yesボタンを使用(true).
      [SerializeField]
      private bool isYesButton = true;

      /// Noボタンを使用(true).
      [SerializeField]
      private bool isNoButton = true;

      /// <summary>
      /// B.ステートに入った時のコールバック関数
      /// </summary>
      public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
      {
        // Paired with BackLayer in OnStateExit; the layer stays pushed while this state is active.
        GameSystem.button_controller.NextLayer();
        base.OnStateEnter(animator, stateInfo, layerIndex);
        Debug.Log("==========> ArcanaBattle_OpenCharaPopup state:" + state);
        // States 0 to 3 show a popup, so a leftover NextState trigger is cleared first; from 4 on,
        // the trigger is left as it is.
        if (state < 4)
        {
          animator.ResetTrigger("NextState");
        }

        //プレイヤーのボタン押せないように
        if (controller_.player_party != null)
        {
          foreach (var player in controller_.player_party.card_list)
          {
            player.SetColliderEnable(false);
          }
        }

        string s = string.Empty;
        //逃走
        if (state == 0)
        {
          // The escape message depends on save_count, e.g. 9 saves gives BATTLE_TEXT_44 and 10 or
          // more gives BATTLE_TEXT_45.
          if (controller.reserve_list.save_count >= 10)
          {
            var text = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_45");
            s = text.text;
          }
          else
          {
            var text = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_44");
            s = text.text;
          }
        }
        //巻き戻し
        else if (state == 1)
        {
          // The rollback message differs for Major battles.
          if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major)
          {
            var text = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_43");
            s = text.text;
          }
          else
          {
            var text = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_42");
            s = text.text;
          }
        }
        //逃走まき戻しキャンセル
        else if (state == 2)
        {
          var text = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_46");
          s = text.text;
        }
        //終了
        else if (state == 3)
        {
          s = GameTextBank.GameTextList.GetTable("Battle", "BATTLE_TEXT_47").text;
        }
        //その他
        else
        {
          // Any other state is passed to the animator as BattleSelect and handled like a No press,
          // which fires Cancel before any popup data is set.
          _animator.SetInteger("BattleSelect", state);
          PushCansel();
          return;
        }

        // In Major battles the enemy name is dimmed to half alpha while the popup is open;
        // PushCansel and OnStateExit set it back to 1.
        if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major)
        {
          controller_.enemy_info.NameDisplayAlpha(0.5f);
        }


        // Yes, No and OK map to PushYes, PushCansel and PushOK; which buttons appear comes from
        // the serialized flags.
        controller_.chara_popup.SetData
        (
          s,
          isButton,
          new BattleObjectBase.PushDelegate(PushYes),
          new BattleObjectBase.PushDelegate(PushCansel),
          new BattleObjectBase.PushDelegate(PushOK),
          isYesButton,
          isNoButton,
          isOkButton,
          false
        );

        controller_.chara_popup.Hide(BattleObjectBase.HideStates.Display);
      }

      /// <summary>
      /// C.ステートから出るときのコールバック関数
      /// </summary>
      public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
      {
        base.OnStateExit(animator, stateInfo, layerIndex);


        // Clearing the delegates on exit leaves the popup with no callbacks into this state.
        if (controller != null)
        {
          controller.chara_popup.AllDelegateClear();
        }

        // Like OnStateEnter, player_party itself is null-checked here.
        if (controller_.player_party != null && controller_.player_party.card_list != null)
        {
          foreach (var player in controller_.player_party.card_list)
          {
            player.SetColliderEnable(true);
          }
        }

        // Alpha is restored for every battle type, including those where it was never dimmed.
        controller_.enemy_info.NameDisplayAlpha(1f);
        GameSystem.button_controller.BackLayer();
      }

      /// <summary>
      /// OKボタンを押された時の処理
      /// </summary>
      void PushOK()
      {
        // OK hides the popup and advances the state machine through NextState.
        controller_.chara_popup.Hide(BattleObjectBase.HideStates.Hide);
        _animator.SetTrigger("NextState");
      }

      /// <summary>
      /// はいボタンを押された時の処理
      /// </summary>
      void PushYes()
      {
        // Yes only starts the escape coroutine; advancing the state happens inside Escape.
        controller_.StartCoroutine(Escape());
      }

      /// <summary>
      /// いいえボタンを押された時の処理
      /// </summary>
      void PushCansel()
      {
        if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major)
        {
          controller_.enemy_info.NameDisplayAlpha(1f);
        }

        controller_.chara_popup.Hide(BattleObjectBase.HideStates.Hide);
        _animator.SetTrigger("Cancel");
      }

      IEnumerator Escape()
      {
        // The resume save is deleted before any request is sent, so it is gone even if the end
        // request then fails.
        ArcanaBattleResume.DeleteSave();

        // Major battles with arcana parameters use the v2 end request, and other battles with
        // arcana parameters use BattleEndAPI; with no arcana parameters, the escape only fires
        // NextState.
        if (AppGameData.temporary.arcana_battle_container.battle_environment.battle_type == (int)GameData.BattleType.Major
          && AppGameData.temporary.arcana_battle_container.arcana_params.Count > 0)//ビッグアルカナの逃走
        {
          GameSystem.button_controller.OutButtonFlagAll();
          API.BattleEndAPIv2 api = new API.BattleEndAPIv2(controller_);
          API.BattleEndRequestV2 post = new API.BattleEndRequestV2();
          post.type = AppGameData.temporary.arcana_battle_container.battle_environment.battle_type;
          post.endFlag = 1;
          post.token = AppGameData.temporary.arcana_battle_container.battle_environment.token;
          post.bigArcanaBattleId = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;

          // リクエストを投げる前にスキルアイテム情報の作成
          APIrequestSkillItem toSkillItemData = new APIrequestSkillItem();
          // SetPostSkillItem appends to the list it receives and returns it, so clearing first
          // keeps stale entries out of the request.
          post.skillItemData.Clear();
          post.skillItemData = toSkillItemData.SetPostSkillItem(post.skillItemData);

          api.SetPostParam(post);

          yield return controller_.StartCoroutine(api.RequestToPost());

          int error_code = 0;
          // Waits in steps of RequestWaitTime until the API clears ReTryFlg; only this v2 path
          // waits this way before reading the result.
          while (api.ReTryFlg)
          {
            yield return new WaitForSeconds(api.RequestWaitTime);
          }
          if (api == null)
          {
            error_code = -1;
          }
          else if (api.data != null)
          {
            error_code = api.data.code;
          }
          else if (api.error_data != null)
          {
            error_code = api.error_data.code;
          }
          else
          {
            error_code = -1;
          }
          // Besides 0, a fixed set of codes counts as success here; item use counts are reset only
          // on that path, so a retry still reports the same counts.
          if (error_code == 0 || error_code == 10000
            || error_code == 30019 || error_code == 30022
            || error_code == 30024 || error_code == 20051)
          {
            // アイテムカウント値のリセット
            toSkillItemData.UsedItemCountReset();

            controller_.chara_popup.Hide(BattleObjectBase.HideStates.Hide);
            controller_.DeleteLoseEff();
            _animator.SetTrigger("NextState");
          }
          else
          {
            // On failure, the error popup's button leads to PushErrorEnd, which reruns Escape from
            // the top, deleting the save again and rebuilding the request from the counts that
            // were not reset.
            API.ErrorCodeList.ErrorCodePopup(error_code, 100, null, new ButtonTemplate.DelegateFlag(PushErrorEnd), 100, null);
          }
        }
        else if (AppGameData.temporary.arcana_battle_container.arcana_params.Count > 0)//アルカナの逃走
        {
          GameSystem.button_controller.OutButtonFlagAll();
          API.BattleEndAPI api = new API.BattleEndAPI(controller_);
          API.BattleEndRequest post = new API.BattleEndRequest();
          post.id = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;
          post.arcanaId = AppGameData.temporary.arcana_battle_container.battle_enemy.id;
          post.predictId = AppGameData.temporary.arcana_battle_container.battle_environment.prophecy_id;
          post.damage = 0;
          post.type = AppGameData.temporary.arcana_battle_container.battle_environment.battle_type;
          post.winFlag = 0;
          post.endFlag = 1;
          post.escapedFlag = 1;
          post.token = AppGameData.temporary.arcana_battle_container.battle_environment.token;
          post.bigArcanaBattleId = AppGameData.temporary.arcana_battle_container.battle_environment.battle_id;

          // リクエストを投げる前にスキルアイテム情報の作成
          APIrequestSkillItem toSkillItemData = new APIrequestSkillItem();
          post.skillItemData.Clear();
          post.skillItemData = toSkillItemData.SetPostSkillItem(post.skillItemData);

          api.SetPostParam(post);

          yield return controller_.StartCoroutine(api.RequestToPost());

          int error_code = 0;
          if (api == null)
          {
            error_code = -1;
          }
          else if (api.data != null)
          {
            error_code = api.data.code;
          }
          else if (api.error_data != null)
          {
            error_code = api.error_data.code;
          }
          else
          {
            error_code = -1;
          }
          // Same accepted codes as the v2 path except 20051, and there is no retry wait before the
          // result is read.
          if (error_code == 0 || error_code == 10000
            || error_code == 30019 || error_code == 30022
            || error_code == 30024)
          {
            // アイテムカウント値のリセット
            toSkillItemData.UsedItemCountReset();

            controller_.chara_popup.Hide(BattleObjectBase.HideStates.Hide);
            controller_.DeleteLoseEff();
            _animator.SetTrigger("NextState");
          }
          else
          {
            API.ErrorCodeList.ErrorCodePopup(error_code, 100, new ButtonTemplate.DelegateFlag(PushErrorEnd), null, 100, null);
          }
        }
        else//通常時の逃走
        {
          // With no arcana parameters no request is sent and the popup is not hidden here; only
          // NextState fires.
          _animator.SetTrigger("NextState");
        }
      }

      /// <summary>
      /// エラー時に逃走処理をやり直す
      /// </summary>
      void PushErrorEnd(int flag)
      {
        // The flag argument is ignored; any error button press retries the whole escape.
        controller_.StartCoroutine(Escape());
      }

    }
  }
}
