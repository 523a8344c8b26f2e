/*
 * Plays the equipment merge presentation, or a sale notice, and then returns control through an
 * end callback. EquipMixidStart stores the three equipment records, pushes a button layer and
 * starts LoadEffect, which picks the path from get_equip_.addGold. Update drives a state machine
 * that moves Start → MixidView → MixidMove → Result (or Buy) by polling animator progress and
 * tweened alphas, and ends in Wait with an OK button shown. MixidSkip jumps straight to that final
 * popup, and MixidOkButton despawns the effects, pops the layer and calls the end delegate.
 */
using UnityEngine;
using System.Collections;
using API;
using Academy.GameData;
using GameTextBank;
using Academy.UI;

namespace Academy.Shop
{
  public class EquipMixid : MonoBehaviour
  {
    /// <summary>
    /// Wait is the idle state: Update does nothing in it, and every path ends there.
    /// </summary>
    private enum MixidState
    {
      Wait,
      Start,
      MixidView,
      MixidMove,
      Result,
      Buy
    }

    [System.Serializable]
    private class MixidObj
    {
      public GameObject               base_obj_;
      public GameObject               new_obj_;
      public EquipMixidList           new_mixid_;
      public UITexture                new_sprite_;
      public GameObject               now_obj_;
      public EquipMixidList           now_mixid_;
      public UITexture                now_sprite_;
      /// <summary>
      /// alpha_curve_ shapes each 0.5 s fade in this component; move_curve_ shapes the 2.2 s slide
      /// of both items.
      /// </summary>
      public AnimationCurve           alpha_curve_;
      public AnimationCurve           move_curve_;
    }

    [System.Serializable]
    private class MixidResultObj
    {
      public GameObject               base_obj_;
      public UISprite                 result_sprite_;
      public EquipMixidList           result_mixid_;
      public ButtonTemplate           ok_button_;
    }

    [System.Serializable]
    private class MixidBuyResultObj
    {
      public GameObject               base_obj_;
      public UISprite                 result_sprite_;
      public EquipMixidList           result_mixid_;
      public ButtonTemplate           ok_button_;
      public UILabel                  title_label_;
      public UILabel                  buy_gold_label_;
    }

    [SerializeField]
    private UIPanel               base_panel_;
    [SerializeField]
    private GameObject            black_obj_;
    [SerializeField]
    private Transform             effect_base_trans_;
    [SerializeField]
    private MixidObj              mixid_obj_        = new MixidObj();
    [SerializeField]
    private MixidResultObj        result_obj_       = new MixidResultObj();
    [SerializeField]
    private MixidBuyResultObj     buy_obj_          = new MixidBuyResultObj();
    [SerializeField]
    private ButtonTemplate        skip_button_;

    [SerializeField]
    private EquipMixidEffectManager  effect_manager_;

    private ButtonTemplate.DelegateFlag  end_delegate_;

    /// <summary>
    /// Starts as Wait, the enum's first value, so Update idles until a path sets another state.
    /// </summary>
    private MixidState                   state_;

    TweenAlpha                    new_obj_alpha_;
    TweenAlpha                    now_obj_alpha_;
    TweenAlpha                    result_alpha_;

    TweenPosition                 new_obj_position_;
    TweenPosition                 now_obj_position_;

    AnimatorStateInfo             anima_state_;

    /// <summary>
    /// old_equip_ is the item being merged and, together with user_equip_, fills the result view.
    /// get_equip_ is the outcome shown as the new item, and it also carries addGold and totalGold
    /// for the sale path.
    /// </summary>
    UserEquipData                 old_equip_        = new UserEquipData();
    UserEquipData                 get_equip_        = new UserEquipData();
    UserEquipData                 user_equip_       = new UserEquipData();

    private MixidEffectData       mixid_data_       = new MixidEffectData();
    private MixidCreateEffect     effect_           = new MixidCreateEffect();
    /// <summary>
    /// Set before the first effect load, so later starts on this component skip LoadEffectCri.
    /// </summary>
    bool                          load_cri_flag_    = false;

    /// <summary>
    /// Pushes a button layer that only MixidOkButton pops, then loads the effects; the panel stays
    /// transparent until loading ends.
    /// </summary>
    public void EquipMixidStart(UserEquipData old_equip, UserEquipData get_equip, UserEquipData user_equip, int panel_depth = 100, ButtonTemplate.DelegateFlag end_delegate = null)
    {
      GameSystem.button_controller.NextLayer();

      base_panel_.depth  = panel_depth;
      end_delegate_      = end_delegate;

      old_equip_         = old_equip;
      get_equip_         = get_equip;
      user_equip_        = user_equip;

      result_obj_.ok_button_.SetDelegate(MixidOkButton);

      skip_button_.SetDelegate(MixidSkip);

      StartCoroutine(LoadEffect());
    }

    IEnumerator LoadEffect()
    {
      base_panel_.alpha = 0;

      if(load_cri_flag_ == false ) {
        load_cri_flag_ = true;
        yield return StartCoroutine(effect_manager_.LoadEffectCri());
      }
      
      yield return null;

      base_panel_.alpha = 1;

      // addGold selects the path: a value above 0 means the item was sold, and -1 plays the merge.
      // Any other value, such as 0, starts neither path and leaves state_ unchanged.
      if (get_equip_.addGold > 0)
      {
        BuyEquipDataSet();
      } else
      if (get_equip_.addGold == -1)
      {
        MixidAnimaStart();
      }
    }

    /// <summary>
    /// Sale path: sets the header's money to the new total, shows the sale panel with its OK button
    /// hidden, and fades it in over 0.5 s. The Buy state then waits for that fade before
    /// BuyResultPopup shows the button.
    /// </summary>
    private void BuyEquipDataSet()
    {
      GameSystem.user.header_data.user_item_.money = get_equip_.totalGold;
      GameSystem.header.SetData(false);
      black_obj_.SetActive(true);
      buy_obj_.base_obj_.SetActive(true);
      buy_obj_.result_sprite_.alpha = 0;
      buy_obj_.result_mixid_.EquipDataSet(get_equip_, null);

      buy_obj_.ok_button_.SetDelegate(MixidOkButton);
      buy_obj_.title_label_.text = string.Format("合成限界に達したため\n{0}Gで売却されました。", get_equip_.addGold);
      // For example, a totalGold of 12345 shows as "12,345 G".
      buy_obj_.buy_gold_label_.text = get_equip_.totalGold.ToString("0,0") + " G";

      result_obj_.base_obj_.SetActive(false);
      mixid_obj_.base_obj_.SetActive(false);

      buy_obj_.ok_button_.gameObject.SetActive(false);

      result_alpha_       = TweenAlpha.Begin(buy_obj_.base_obj_, 0.5f, 0);
      result_alpha_.from  = 0;
      result_alpha_.to    = 1;
      result_alpha_.animationCurve = mixid_obj_.alpha_curve_;

      state_            = MixidState.Buy;
    }

    /// <summary>
    /// Merge path setup: the result view is prepared but kept hidden. The new item waits 200 units
    /// above centre and the current item 200 below, both transparent, and their group stays off
    /// until the start effect finishes.
    /// </summary>
    private void MixidAnimaStart()
    {
      state_            = MixidState.Start;

      CRI.AtomAudioPlayer.Play("MIXID_ITEM_1", false, false);

      // 背景を黒くする
      black_obj_.SetActive(true);

      // 強化結果オブジェクト
      buy_obj_.base_obj_.SetActive(false);
      result_obj_.base_obj_.SetActive(false);
      result_obj_.result_sprite_.alpha  = 0;
      result_obj_.result_mixid_.EquipDataSet(old_equip_, user_equip_);

      // 合成オブジェクト
      mixid_obj_.base_obj_.SetActive(false);

      // 新しい装備
      mixid_obj_.new_mixid_.EquipDataSet(get_equip_, null);
      mixid_obj_.new_obj_.SetActive(true);
      mixid_obj_.new_sprite_.alpha      = 0;
      mixid_obj_.new_obj_.transform.localPosition = new Vector3(0f, 200f, 0f);

      // 今合成する装備
      mixid_obj_.now_mixid_.EquipDataSet(old_equip_, null);
      mixid_obj_.now_obj_.SetActive(true);
      mixid_obj_.now_sprite_.alpha      = 0;
      mixid_obj_.now_obj_.transform.localPosition = new Vector3(0f, -200f, 0f);

      // 開始エフェクト作成
      mixid_data_.start_trans_ = effect_manager_.Create("ef_synthetic_item_start");
      // The effect stays inactive while it is parented and reset, then it is switched on at zero
      // scale. StartAnimationUpdate scales it to one once its animator has started, so it stays
      // invisible until then.
      mixid_data_.start_trans_.gameObject.SetActive( false );
      mixid_data_.start_trans_.parent         = effect_base_trans_;
      mixid_data_.start_trans_.localScale     = Vector3.zero;
      mixid_data_.start_trans_.localPosition  = Vector3.zero;
      mixid_data_.start_anima_ = mixid_data_.start_trans_.FindChild("body").GetComponent<Animator>();
      mixid_data_.start_trans_.gameObject.SetActive( true );
    }

    /// <summary>
    /// Final merge view: hides skip, shows the result with its OK button, and adds the slide
    /// effect, which unlike the other effects is created at full scale.
    /// </summary>
    private void MixidResultPopup()
    {
      skip_button_.gameObject.SetActive(false);

      mixid_obj_.base_obj_.SetActive(false);
      result_obj_.base_obj_.SetActive(true);
      result_obj_.ok_button_.gameObject.SetActive(true);
      result_obj_.ok_button_.ResetLayer();

      // 結果ベゼルスライド開始エフェクト作成
      mixid_data_.slide_trans_                = effect_manager_.Create("ef_synthetic_item_slide");
      mixid_data_.slide_trans_.gameObject.SetActive( false );
      mixid_data_.slide_trans_.parent         = effect_base_trans_;
      mixid_data_.slide_trans_.localScale     = Vector3.one;
      mixid_data_.slide_trans_.localPosition  = Vector3.zero;
      mixid_data_.slide_anima_ = mixid_data_.slide_trans_.FindChild("body").GetComponent<Animator>();
      mixid_data_.slide_trans_.gameObject.SetActive( true );
      
      CRI.AtomAudioPlayer.Play("MIXID_ITEM_2", false, false);
    }

    /// <summary>
    /// Final sale view: hides skip and shows the OK button that the sale fade kept hidden.
    /// </summary>
    private void BuyResultPopup()
    {
      skip_button_.gameObject.SetActive(false);
      buy_obj_.base_obj_.SetActive(true);
      buy_obj_.ok_button_.gameObject.SetActive(true);
      buy_obj_.ok_button_.ResetLayer();
    }

    /// <summary>
    /// Returns each created effect to effect_manager_; effects hidden by the state updates or by
    /// skip are switched back on before Despawn. Clearing every reference afterwards means a repeat
    /// call, or the next run, finds nothing left to despawn.
    /// </summary>
    private void EquipMixidEnd()
    {
      //各エフェクトの破棄
      if(mixid_data_.flash_trans_ != null)
      {
        mixid_data_.flash_trans_.gameObject.SetActive(true);
        effect_manager_.Despawn(mixid_data_.flash_trans_);
      }
      if(mixid_data_.slide_trans_ != null)
      {
        mixid_data_.slide_trans_.gameObject.SetActive(true);
        effect_manager_.Despawn(mixid_data_.slide_trans_);
      }
      if(mixid_data_.start_trans_ != null)
      {
        mixid_data_.start_trans_.gameObject.SetActive(true);
        effect_manager_.Despawn(mixid_data_.start_trans_);
      }

      result_obj_.base_obj_.SetActive(false);

      mixid_data_.flash_trans_ = null;
      mixid_data_.slide_trans_ = null;
      mixid_data_.start_trans_ = null;
      mixid_data_.flash_anima_ = null;
      mixid_data_.slide_anima_ = null;
      mixid_data_.start_anima_ = null;
    }

    /// <summary>
    /// Bound to both OK buttons. Pops the layer pushed in EquipMixidStart and reports 0 to the
    /// caller.
    /// </summary>
    private void MixidOkButton(int flag)
    {
      //3Dエフェクトの終焉
      EquipMixidEnd();

      GameSystem.button_controller.BackLayer();

      if (end_delegate_ != null)
      {
        end_delegate_(0);
      }
    }

    /// <summary>
    /// Called each frame from Update. Wait has no case, so nothing advances once a final popup is
    /// shown or skip was pressed.
    /// </summary>
    private void AnimationStateUpdate()
    {
      switch (state_)
      {
      case MixidState.Start:
        StartAnimationUpdate();
        break;

      case MixidState.MixidView:
        MixidViewAnimationUpdate();
        break;

      case MixidState.MixidMove:
        MixidMoveAnimationUpdate();
        break;

      case MixidState.Result:
        MixidResultAnimationUpdate();
        break;

      case MixidState.Buy:
        MixidBuyAnimationUpdate();
        break;
      }
    }

    private void StartAnimationUpdate()
    {
      ///< Update direction
      anima_state_ = mixid_data_.start_anima_.GetCurrentAnimatorStateInfo(0);

      // Any progress reveals the zero-scaled start effect and the skip button, so skip appears
      // only after the start animation has begun.
      if (anima_state_.normalizedTime > 0f)
      {
        mixid_data_.start_trans_.localScale = Vector3.one;
        skip_button_.gameObject.SetActive(true);
      }

      // At normalizedTime 1 the start animation has played through once. Both items then fade in
      // over 0.5 s, and MixidView waits for them.
      if (anima_state_.normalizedTime >= 1f)
      {
        // アニメーション終わり
        mixid_data_.start_trans_.gameObject.SetActive( false );
        mixid_obj_.base_obj_.SetActive(true);

        new_obj_alpha_                  = TweenAlpha.Begin(mixid_obj_.new_obj_, 0.5f, 0);
        new_obj_alpha_.from             = 0;
        new_obj_alpha_.to               = 1;
        new_obj_alpha_.animationCurve   = mixid_obj_.alpha_curve_;

        now_obj_alpha_                  = TweenAlpha.Begin(mixid_obj_.now_obj_, 0.5f, 0);
        now_obj_alpha_.from             = 0;
        now_obj_alpha_.to               = 1;
        now_obj_alpha_.animationCurve   = mixid_obj_.alpha_curve_;

        state_            = MixidState.MixidView;
      }
    }

    private void MixidViewAnimationUpdate()
    {
      // Both item sprites must be fully opaque before the flash starts and the items slide from
      // ±200 to the centre over 2.2 s.
      if (mixid_obj_.now_sprite_.alpha >= 1f &&
          mixid_obj_.new_sprite_.alpha >= 1f)
      {
        // フラッシュエフェクト作成
        mixid_data_.flash_trans_ = effect_manager_.Create("ef_synthetic_item_flash");
        mixid_data_.flash_trans_.gameObject.SetActive( false );
        mixid_data_.flash_trans_.parent         = effect_base_trans_;
        mixid_data_.flash_trans_.localScale     = Vector3.zero;
        mixid_data_.flash_trans_.localPosition  = Vector3.zero;
        mixid_data_.flash_anima_ = mixid_data_.flash_trans_.FindChild("body").GetComponent<Animator>();
        mixid_data_.flash_trans_.gameObject.SetActive( true );

        new_obj_position_     = UITweener.Begin<TweenPosition>(mixid_obj_.new_obj_, 2.2f);
        new_obj_position_.from.y    = 200f;
        new_obj_position_.to.y      = 0f;
        new_obj_position_.animationCurve = mixid_obj_.move_curve_;

        now_obj_position_     = UITweener.Begin<TweenPosition>(mixid_obj_.now_obj_, 2.2f);
        now_obj_position_.from.y    = -200f;
        now_obj_position_.to.y      = 0f;
        now_obj_position_.animationCurve = mixid_obj_.move_curve_;

        state_            = MixidState.MixidMove;
      }
    }

    private void MixidMoveAnimationUpdate()
    {
      // The flash animator's progress drives all three steps below.
      anima_state_ = mixid_data_.flash_anima_.GetCurrentAnimatorStateInfo(0);

      if (anima_state_.normalizedTime > 0f)
      {
        mixid_data_.flash_trans_.localScale = Vector3.one;
      }

      // From 0.8 onward, the slide tweens are destroyed and the item group is hidden. The
      // activeSelf check makes this happen once, even though the condition stays true on later
      // frames.
      if (anima_state_.normalizedTime >= 0.8f)
      {
        if (mixid_obj_.base_obj_.activeSelf)
        {
          Destroy(new_obj_position_);
          Destroy(now_obj_position_);

          mixid_obj_.base_obj_.SetActive(false);
        }
      }

      // At 1, the flash is hidden and the result fades in, with its OK button held back until
      // MixidResultAnimationUpdate sees full alpha.
      if (anima_state_.normalizedTime >= 1f)
      {
        // フラッシュ終了
        mixid_data_.flash_trans_.gameObject.SetActive(false);
        result_obj_.base_obj_.SetActive(true);
        result_obj_.ok_button_.gameObject.SetActive(false);

        result_alpha_       = TweenAlpha.Begin(result_obj_.base_obj_, 0.5f, 0);
        result_alpha_.from  = 0;
        result_alpha_.to    = 1;
        result_alpha_.animationCurve = mixid_obj_.alpha_curve_;

        state_            = MixidState.Result;
      }
    }

    private void MixidResultAnimationUpdate()
    {
      // Switches to Wait in the same frame, so the popup is built once.
      if (result_obj_.result_sprite_.alpha >= 1f)
      {
        MixidResultPopup();
        state_            = MixidState.Wait;
      }
    }

    private void MixidBuyAnimationUpdate()
    {
      if (buy_obj_.result_sprite_.alpha >= 1f)
      {
        BuyResultPopup();
        state_ = MixidState.Wait;
      }
    
    }

    // スキップ機能
    private void MixidSkip(int flag)
    {
      // Cuts every tween and the start and flash effects, forces the result sprite opaque, and
      // sets the state to Wait so Update cannot resume the sequence. It then opens the same final
      // popup LoadEffect would have led to, chosen again from addGold.
      skip_button_.gameObject.SetActive(false);

      CRI.AtomAudioPlayer.StopSe();

      Destroy(new_obj_alpha_);
      Destroy(now_obj_alpha_);
      Destroy(result_alpha_);
      Destroy(new_obj_position_);
      Destroy(now_obj_position_);

      if (mixid_data_.flash_trans_ != null)
      {
        mixid_data_.flash_trans_.gameObject.SetActive( false );
      }
      if (mixid_data_.start_trans_ != null)
      {
        mixid_data_.start_trans_.gameObject.SetActive( false );
      }

      result_obj_.result_sprite_.alpha = 1;
      state_                           = MixidState.Wait;

      if (get_equip_.addGold > 0)
      {
        BuyResultPopup();
      } else
      if (get_equip_.addGold == -1)
      {
        MixidResultPopup();
      }
    }

    private void Update()
    {
      AnimationStateUpdate();
    }

    private void OnDestory()
    {
    }

    private class MixidCreateEffect
    {
      public Transform    start_create_trans_;
      public Transform    flash_create_trans_;
      public Transform    slide_create_trans_;
    }

    /// <summary>
    /// Transforms and animators of the start, flash and slide effects, shared by the state updates,
    /// MixidSkip and EquipMixidEnd; a null entry means that effect was not created in the current
    /// run.
    /// </summary>
    [System.Serializable]
    private class MixidEffectData
    {
      public Transform    start_trans_;
      public Transform    flash_trans_;
      public Transform    slide_trans_;

      public Animator     start_anima_;
      public Animator     flash_anima_;
      public Animator     slide_anima_;

    };
  }
}
