/*
 * Runs the startup flow as nested states owned by BootState, starting at ConnectServerSelect,
 * which requests the connect server API. A maintenance flag or error code -3 shows the maintenance
 * screen, and other failures show an error popup whose close retries. On success without saved
 * game data, UseRuleState lets the terms and privacy buttons open a web view, and the agree button
 * creates the data. With saved data, the data is loaded and MainState runs. Both paths end in
 * LogoEnd, which sets up push and moves to the Title scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameTextBank;
using Academy.UI;
using static Academy.UI.ButtonTemplate;
using FSM;
using mBaas;
using Academy;

namespace Academy.Boot
{
  public class BootState : StateMachine<BootState>
  {
    const int TuneAppId = 0;
    const string TuneAppKey = "YOUR_PARTYTRACK_APP_KEY";

    private WebViewController webViewObject;
    [SerializeField]
    string current_state = string.Empty;
    [SerializeField]
    GameObject logo;
    [SerializeField]
    GameObject skip_button;
    [SerializeField]
    GameObject ues_rule;
    [SerializeField]
    GameObject user_warning;
    [SerializeField]
    Maintenance maintenance;
    [SerializeField]
    DecisionButton button_ues_rule;
    [SerializeField]
    DecisionButton button_privacy;
    [SerializeField]
    DecisionButton button_yes;
    [SerializeField]
    DecisionButton button_next;
    [SerializeField]
    mBaasService push_man;

    /// <summary>
    /// Set by the first LogoEnd call, so later calls return early and the scene change is requested
    /// only once.
    /// </summary>
    bool is_skip = false;

    public void LogoEnd()
    {
      if (is_skip == true) return; // skip中はskipしない
      is_skip = true;
      push_man.Setup();
      GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Title, false, false);
    }

    protected override void onAwake()
    {
      Debug.Log("iAd AppID:" + TuneAppId);
      // Tracking start and owner assignment happen in onAwake, before onStart enters the first
      // state.
      Partytrack.start(TuneAppId, TuneAppKey);
      SetOwner(this);
      Debug.Log (current_state);
    }

    protected override void onStart()
    {
      SetState<Initialize>();
    }

    protected override void onUpdate()
    {
      mainState.OnProc();
    }

    protected override void onRelease()
    {
      base.onRelease();
      // Clears each button's delegate and drops the reference; the null checks let this run when a
      // button was never assigned or was already cleared.
      if( button_ues_rule != null) 
      {
        button_ues_rule.DelegateClear(); button_ues_rule = null;
      }
      if (button_privacy != null) 
      {
        button_privacy.DelegateClear(); button_privacy = null;
      }
      if (button_yes != null) 
      {
        button_yes.DelegateClear(); button_yes = null;
      }
      if (button_next != null) 
      {
        button_next.DelegateClear(); button_next = null;
      }
    }

    private void CreateWebview(string url)
    {
      Debug.Log(url);
      // Only one web view reference is kept; DeleteWebview hides it and releases it through
      // GameSystem.
      webViewObject = GameSystem.CreateWebView();
      webViewObject.Init(true);
      webViewObject.LoadURL(url);
      webViewObject.Draw(true);
    }

    private void DeleteWebview()
    {
      webViewObject.Draw(false);
      GameSystem.DeleteWebView();
    }

    private void CheckAppVersion(BaseAPIResponse data)
    {
      // Game data presence decides the path: without it the terms screen opens, otherwise the data
      // is loaded and MainState leads to the title.
      if (!GameConfig.IsGameData())
      {
        //ここに飛んで、権利を使い始める際に必要になる。
        SetState<UseRuleState>();
      }
      else
      {
        GameConfig.LoadGameData();
        SetState<MainState>();
      }
    }

    private void OpenStorePop()
    {
      string text = "最新版が公開されています。\nGoogle Play（Playストア）から\n更新をお願いします。";
      // Confirming the popup calls OpenStore.
      GameSystem.popup_manager.SetPopup(0, new Vector2(600f, 450f), true, false, text, OpenStore, null, null, false, 100);
    }

    private void OpenStore(int flag)
    {
      GameStore.Open();
      // Reopens the same popup two seconds after the store opens, so it comes back every time it
      // is confirmed.
      Invoke("OpenStorePop", 2f);
    }

    public class Initialize : StateModule
    {
      public override void OnEnter()
      {
        // Moves on at once; this state does nothing else.
        state_machine.owner.SetState<ConnectServerSelect>();
      }

      public override void OnProc()
      {
      }

      public override void OnExit()
      {
      }
    }

    public class ConnectServerSelect : StateModule
    {
      public override void OnEnter()
      {
        API.GetConnectServerAPI user = new API.GetConnectServerAPI(state_machine);
        state_machine.StartCoroutine(Request<API.GetConnectServerAPI.PostParam, API.ConnectServer>(user));
      }

      public override void OnExit()
      {
      }

      protected override void RequestSuccess(BaseAPIResponse in_response)
      {
        base.RequestSuccess(in_response);
        // A positive maintenance value stops the flow at the maintenance screen instead of
        // checking game data.
        if (in_response.maintenance > 0)
        {
          state_machine.owner.maintenance.Activate();
        }
        else
        {
          state_machine.owner.CheckAppVersion(in_response);
        }
      }

      protected override void RequestFailure(BaseAPIResponse in_response)
      {
        base.RequestFailure(in_response);
        switch (in_response.code)
        {
          case -3: state_machine.owner.maintenance.Activate();
              return;
        }
        // Code -1 is shown as -2; every other failing code is passed through unchanged.
        API.ErrorCodeList.ErrorCodePopup(in_response.code == -1 ? -2 : in_response.code , 100, null, ErrorPopupClose);
      }
      //リトライ処理を行っているだけ
      private void ErrorPopupClose(int in_flag)
      {
        GameSystem.fade_controller.FadeOff();
        // Re-entering the state runs OnEnter again, which sends a fresh request.
        state_machine.SetState<ConnectServerSelect>();
      }
    }

    public class MainState : StateModule
    {
      public override void OnEnter()
      {
        // Stores the state's full type name in the serialized field.
        state_machine.owner.current_state = this.GetType().FullName;
        state_machine.owner.LogoEnd();
      }

      public override void OnProc()
      {
      }

      public override void OnExit()
      {
        state_machine.owner.logo.SetActive(false);
        state_machine.owner.skip_button.SetActive(false);
      }

      IEnumerator SkipOn()
      {
        yield return new WaitForSeconds(1.5f);
        state_machine.owner.skip_button.SetActive(true);
      }
    }

    public class UseRuleState : StateModule
    {
      public override void OnEnter()
      {
        GameSystem.scene_manager.StartCoroutine(Init());
      }

      public override void OnProc()
      {
      }

      public override void OnExit()
      {
        state_machine.owner.ues_rule.SetActive(false);
      }

      IEnumerator Init()
      {
        state_machine.owner.ues_rule.SetActive(true);
        // One frame passes after showing the panel before the buttons are wired.
        yield return 0;
        state_machine.owner.button_ues_rule.SetDelegate((int p) =>
        {
          // Release servers open the fixed terms page; other server types open
          // GameConfig.BRIDGE_Information.
          if (GameConfig.ConnectReleaseServer == GameConfig.ConnectReleaseServerType.kRelease)
          {
            //リリースとデバックの切れ目
            state_machine.owner.CreateWebview("http://www.publisher.example/terms");
          }
          else
          {
            state_machine.owner.CreateWebview(GameConfig.BRIDGE_Information);
          }
          // Closing the web view deletes it and re-enables all buttons.
          state_machine.owner.webViewObject.close_call_back = delegate
          {
            state_machine.owner.DeleteWebview();
            GameSystem.button_controller.ResetButtonFlagAll();
          };
        });
        state_machine.owner.button_privacy.SetDelegate((int p) =>
        {
          if (GameConfig.ConnectReleaseServer == GameConfig.ConnectReleaseServerType.kRelease)
          {
            state_machine.owner.CreateWebview("http://www.distributor.example/privacy/");
          }
          else
          {
            state_machine.owner.CreateWebview(GameConfig.BRIDGE_Information);
          }
          state_machine.owner.webViewObject.close_call_back = delegate
          {
            state_machine.owner.DeleteWebview();
            GameSystem.button_controller.ResetButtonFlagAll();
          };
        });
        state_machine.owner.button_yes.SetDelegate((int p) =>
        {
          // Game data is created first, so the next boot takes the loaded-data path in
          // CheckAppVersion.
          GameConfig.CreateGameData();
          state_machine.owner.LogoEnd();
        });
        state_machine.owner.button_ues_rule.ResetLayer();
        state_machine.owner.button_privacy.ResetLayer();
        state_machine.owner.button_yes.ResetLayer();
      }
    }

    public class UserWarningState : StateModule
    {
      public override void OnEnter()
      {
        state_machine.owner.user_warning.SetActive(true);
        GameSystem.scene_manager.StartCoroutine(NextState());
      }

      public override void OnProc()
      {
      }

      public override void OnExit()
      {
        state_machine.owner.ues_rule.SetActive(false);
      }

      IEnumerator NextState()
      {
        // The warning stays up for three seconds, then the scene moves to Title.
        yield return new WaitForSeconds(3f);
        GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Title, false, false);
      }
    }

    public class ExitState : StateModule
    {
      public override void OnEnter()
      {
      }

      public override void OnProc()
      {
      }

      public override void OnExit()
      {
      }
    }


  }
}
