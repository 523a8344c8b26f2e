/*
 * Collects a player's birth year and month, posts it to the server, and separately fetches and
 * shows the stored birth month together with this month's charged amount. SetBirthPopupActive
 * opens the registration step. InputCheckButton builds a "YYYY-MM" string and switches to the
 * confirmation step, whose select button runs SetBirthApi; on code 0 that coroutine hides the
 * popup and calls the finish callback. BirthInformationPopupActive instead runs GetBirthApi, which
 * reveals the information step only on success. Both entry points first call TextDataSet to fill
 * labels and wire the buttons, and both share one panel that stays at alpha 0 while its texture
 * loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Academy.Common;
using API;
using Academy.GameData;
using GameTextBank;
using Academy.UI;

namespace Academy.Shop
{
  public class AccountingAgePopup : MonoBehaviour
  {
    /// <summary>
    /// Scene references for the first step, where the birthday pulldowns are picked; its select
    /// button leads to InputCheckButton.
    /// </summary>
    [System.Serializable]
    public class RegistrationObj
    {
      public GameObject      base_obj_;
      public UILabel         text1_;
      public UILabel         text2_;
      public ButtonTemplate  cancel_button_;
      public ButtonTemplate  select_button_;
      public StoreBirthdayInput birthday_input_;
    }

    /// <summary>
    /// Second step, which echoes the chosen year and month; select posts them through
    /// AgeInputEndButton, and cancel closes the whole popup.
    /// </summary>
    [System.Serializable]
    public class ConfirmationObj
    {
      public GameObject     base_obj_;
      public UILabel        text1_;
      public UILabel        text2_;
      public UILabel        year_text_;
      public UILabel        month_text_;
      public ButtonTemplate cancel_button_;
      public ButtonTemplate select_button_;
    }

    /// <summary>
    /// Read-only view filled by GetBirthApi with the stored year, month and this month's charged
    /// amount; its one button runs InfometionCancel.
    /// </summary>
    [System.Serializable]
    public class InformationObj
    {
      public GameObject     base_obj_;
      public UILabel        money_text_;
      public UILabel        year_text_;
      public UILabel        month_text_;
      public ButtonTemplate select_button_;
    }

    [SerializeField]
    UIPanel         base_panel_;
    [SerializeField]
    UILabel limit_money_text1_;
    [SerializeField]
    UILabel limit_money_text2_;
    [SerializeField]
    UILabel limit_money_text3_;

    [SerializeField]
    AndroidBackKey  android_back_key_;
    [SerializeField]
    RegistrationObj registration_  = new RegistrationObj();
    [SerializeField]
    ConfirmationObj confirmation_  = new ConfirmationObj();
    [SerializeField]
    InformationObj  infomation_    = new InformationObj();
    /// <summary>
    /// Tag and loader for the panel's texture; LoadTexture uses them on every open.
    /// </summary>
    [SerializeField]
    BinderFile          binders_;

    /// <summary>
    /// Birth month as sent to the server, for example year 1990 and month 4 become "1990-04"; it is
    /// set only in InputCheckButton.
    /// </summary>
    private string birth_data_ = string.Empty;
    private string input_year_ = string.Empty;
    private string input_month_ = string.Empty;

    /// <summary>
    /// Callbacks handed in by the caller. SetBirthPopupActive resets both on each open, so
    /// callbacks from an earlier open do not fire; BirthInformationPopupActive resets only the
    /// cancel one.
    /// </summary>
    private ButtonTemplate.DelegateFlag cancel_button_delegate_;
    private ButtonTemplate.DelegateFlag finish_button_delegate_;

    /// <summary>
    /// Opens the registration step after pushing a button layer. CancelButton or a successful
    /// SetBirthApi pops that layer again, so the layer count stays balanced only when the popup
    /// closes through one of them.
    /// </summary>
    public void SetBirthPopupActive(int panel_depth, ButtonTemplate.DelegateFlag cancel_delegate = null, ButtonTemplate.DelegateFlag finish_delegate = null, int sort_oder = 0 , bool launcher_active = false)
    {
      GameSystem.button_controller.NextLayer();
      if (launcher_active == true) {
        GameSystem.launcher.ActiveButton();
      }

      base_panel_.depth    = panel_depth;
      base_panel_.sortingOrder = sort_oder;
      base_panel_.gameObject.SetActive(true);

      TextDataSet();

      cancel_button_delegate_  = null;
      finish_button_delegate_  = null;
      if (cancel_delegate != null) {
        cancel_button_delegate_  = cancel_delegate;
      }
      if (finish_delegate != null) {
        finish_button_delegate_  = finish_delegate;
      }

      registration_.base_obj_.SetActive(true);
      registration_.birthday_input_.PullDownItemCollider(false);

      // The Android back key is routed to the registration cancel button, so pressing it runs
      // CancelButton; InputCheckButton later points it at the confirmation cancel instead.
      android_back_key_.SetSendMessageObject(registration_.cancel_button_.gameObject, "OnClick");

      StartCoroutine(SetBirthPopupLoadWait());
    }

    /// <summary>
    /// Opens the information step but does not show the panel yet; GetBirthApi shows it only once
    /// the fetch succeeds. Unlike SetBirthPopupActive, this pushes no button layer and leaves the
    /// finish callback unchanged.
    /// </summary>
    public void BirthInformationPopupActive(int panel_depth, ButtonTemplate.DelegateFlag cancel_delegate = null)
    {
      base_panel_.depth    = panel_depth;

      TextDataSet();

      cancel_button_delegate_  = null;
      if (cancel_delegate != null) {
        cancel_button_delegate_  = cancel_delegate;
      }

      StartCoroutine(GetBirthApi());
    }

    public void SetDepth(int depth, int sort_order)
    {
      base_panel_.depth    = depth;
      base_panel_.sortingOrder = sort_order;
    }

    /// <summary>
    /// Keeps the panel invisible while LoadTexture runs, so the popup does not appear without its
    /// texture, then makes it visible.
    /// </summary>
    private IEnumerator SetBirthPopupLoadWait()
    {
      base_panel_.alpha  = 0;

      yield return StartCoroutine(LoadTexture());

      base_panel_.alpha  = 1;
    }

    IEnumerator LoadTexture()
    {
      // The file name is resolved from the serialized tag, and the loaded texture is applied in
      // the binder's callback.
      var filename  = TextureList.GetFileName(binders_.tag_);
      yield return StartCoroutine(binders_.binder_.LoadTexture(filename,
        delegate(SetBinderTexture p) {
          p.Apply();
        })
      );
    }

    private const string TextBankSceneName = "Shop";

    /// <summary>
    /// Fills every label from the Shop text bank and binds the button handlers; both open methods
    /// call it before showing any step.
    /// </summary>
    void TextDataSet()
    {    
      registration_.text1_.text = GameTextList.GetTable(TextBankSceneName, "ACCOUNTING_AGE_TEXT_01").text;
      registration_.text2_.text = GameTextList.GetTable(TextBankSceneName, "ACCOUNTING_AGE_TEXT_02").text;
      registration_.cancel_button_.SetDelegate(CancelButton);
      registration_.select_button_.SetDelegate(InputCheckButton);

      confirmation_.text1_.text = GameTextList.GetTable(TextBankSceneName, "ACCOUNTING_AGE_TEXT_03").text;
      confirmation_.text2_.text = GameTextList.GetTable(TextBankSceneName, "ACCOUNTING_AGE_TEXT_04").text;
      confirmation_.cancel_button_.SetDelegate(CancelButton);
      confirmation_.select_button_.SetDelegate(AgeInputEndButton);

			limit_money_text1_.text   = GameTextList.GetTable(TextBankSceneName, "ACCOUNTING_AGE_TEXT_05").text;
      limit_money_text1_.text   = limit_money_text1_.text.Replace("、", ",");
			limit_money_text2_.text   = GameTextList.GetTable(TextBankSceneName, "ACCOUNTING_AGE_TEXT_06").text;
      limit_money_text2_.text   = limit_money_text2_.text.Replace("、", ",");
      
			limit_money_text3_.text   = GameTextList.GetTable(TextBankSceneName, "ACCOUNTING_AGE_TEXT_07").text;

      infomation_.select_button_.SetDelegate(InfometionCancel);
    }

    /// <summary>
    /// Posts birth_data_ while an extra button layer is held, and pops that layer as soon as the
    /// response is in.
    /// </summary>
    IEnumerator SetBirthApi()
    {
      GameSystem.button_controller.NextLayer();

      BridgeSetBirthAPI            api       = new BridgeSetBirthAPI(this);
      BridgeSetBirthAPI.PostParam  post_data = new BridgeSetBirthAPI.PostParam();

      post_data.birthYearMonth = birth_data_;
      api.SetPostParam(post_data);
      
      yield return StartCoroutine(api.RequestToPost());

      // The result code comes from data.code, or else from error_data.code, or else -1 when
      // neither arrived.
      int error_code = 0;

      if (api == null)
      {
        error_code  = -1;
      } else if (api.data != null)
      {
        error_code  = api.data.code;
      } else
      if (api.error_data != null)
      {
        error_code  = api.error_data.code;
      } else
      {
        error_code  = -1;
      }

      GameSystem.button_controller.BackLayer();

      // On -1 (no response), the error popup receives AgeInputEndButton as its callback, which
      // restarts this coroutine and resends the same birth_data_. Any other nonzero code gets a
      // plain error popup and leaves the confirmation step open.
      if (error_code == -1)
      {
        ErrorCodeList.ErrorCodePopup(error_code, 100, null, AgeInputEndButton, 100, null);
      } else
      if (error_code != 0)
      {
        ErrorCodeList.ErrorCodePopup(error_code);
      } else
      if(error_code == 0 && finish_button_delegate_ != null)
      {
        // The popup closes on success only when a finish callback exists. The second BackLayer
        // pops the layer pushed in SetBirthPopupActive.
        registration_.base_obj_.SetActive(false);
        confirmation_.base_obj_.SetActive(false);
        infomation_.base_obj_.SetActive(false);

        base_panel_.gameObject.SetActive(false);

        GameSystem.button_controller.BackLayer();

        finish_button_delegate_(0);
      }
    }

    /// <summary>
    /// Fetches the stored birth month while the loading icon is shown, and derives the result code
    /// the same way SetBirthApi does.
    /// </summary>
    IEnumerator GetBirthApi()
    {
      BridgeGetBirthAPI   api = new BridgeGetBirthAPI(this);

      GameSystem.scene_manager.ActiveLoadingIcon(true);
      yield return StartCoroutine(api.RequestToPost());

      int error_code = 0;

      if (api == null)
      {
        error_code  = -1;
      } else if (api.data != null)
      {
        error_code  = api.data.code;
      } else
      if (api.error_data != null)
      {
        error_code  = api.error_data.code;
      } else
      {
        error_code  = -1;
      }

      if (error_code == 0) {

        GameSystem.scene_manager.ActiveLoadingIcon(false);

        // The amount is grouped by thousands and followed by the yen sign, for example 12345
        // becomes "12,345 円".
        infomation_.money_text_.text = string.Format("{0:#,##0} {1}", api.data.chargeMoneyThisMonth, "円");
        // birthYearMonth is read as "YYYY-MM": characters 0-3 give the year and characters 5-6 the
        // month. "1990-04" shows year "1990" and month "4", because the month is parsed back to an
        // int and printed without padding.
        infomation_.year_text_.text  = int.Parse(api.data.birthYearMonth.Substring(0, 4)).ToString("D4");
        infomation_.month_text_.text = int.Parse(api.data.birthYearMonth.Substring(5, 2)).ToString();

        base_panel_.gameObject.SetActive(true);
        infomation_.base_obj_.SetActive(true);

        // A layer is pushed while the texture loads and popped afterwards, so input is held during
        // the fade-in.
        GameSystem.button_controller.NextLayer();

        base_panel_.alpha  = 0;
        yield return StartCoroutine(LoadTexture());

        base_panel_.alpha  = 1;

        GameSystem.button_controller.BackLayer();
        infomation_.select_button_.ResetLayer();
      } else
      {
        // On failure, the error popup calls InfometionCancel, so the caller's cancel callback
        // still runs.
        ErrorCodeList.ErrorCodePopup(error_code, 100, null, InfometionCancel);
        GameSystem.scene_manager.ActiveLoadingIcon(false);
      }
    }

    /// <summary>
    /// Closes every step and the panel, pops the layer pushed by SetBirthPopupActive and unroutes
    /// the back key. The cancel callback runs once and is then cleared, so a later cancel only
    /// closes the popup.
    /// </summary>
    public void CancelButton(int flag)
    {
      registration_.birthday_input_.AllBirthdayClose();
      registration_.base_obj_.SetActive(false);
      confirmation_.base_obj_.SetActive(false);
      infomation_.base_obj_.SetActive(false);

      base_panel_.gameObject.SetActive(false);

      GameSystem.button_controller.BackLayer();

      android_back_key_.SetSendMessageObject(null, "OnClick");

      if (cancel_button_delegate_ != null)
      {
        cancel_button_delegate_(0);
        cancel_button_delegate_ = null;
      }
    }

    /// <summary>
    /// Hides the popup without running any callback and without touching button layers or the back
    /// key.
    /// </summary>
    public void InfometionClose()
    {
      registration_.base_obj_.SetActive(false);
      confirmation_.base_obj_.SetActive(false);
      infomation_.base_obj_.SetActive(false);

      base_panel_.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs the cancel callback but keeps it set, unlike CancelButton, and pushes or pops no layer.
    /// The information button and the fetch error popup both use it.
    /// </summary>
    private void InfometionCancel(int flag)
    {
      if (cancel_button_delegate_ != null)
      {
        cancel_button_delegate_(0);
      }

      registration_.base_obj_.SetActive(false);
      confirmation_.base_obj_.SetActive(false);
      infomation_.base_obj_.SetActive(false);

      base_panel_.gameObject.SetActive(false);
    }

    void InputCheckButton(int flag)
    {
      Debug.LogWarning("registration_.birthday_input_.year = " + registration_.birthday_input_.year);
      Debug.LogWarning("registration_.birthday_input_.month = " + registration_.birthday_input_.month);
      input_year_  = registration_.birthday_input_.year.ToString();
      input_month_ = registration_.birthday_input_.month.ToString();

      // If either text is empty, nothing changes and the registration step stays open.
      if (input_year_ == string.Empty || input_month_ == string.Empty)
      {
        return;
      }

      // Both values are zero-padded, for example 1990 and 4 give "1990-04", which matches the
      // fixed offsets GetBirthApi reads from birthYearMonth.
      birth_data_  = string.Format("{0,0:D4}-{1,0:D2}", int.Parse(input_year_), int.Parse(input_month_));

      confirmation_.year_text_.text  = input_year_;
      confirmation_.month_text_.text = input_month_;
      // From here on, the back key cancels through the confirmation step's button.
      android_back_key_.SetSendMessageObject(confirmation_.cancel_button_.gameObject, "OnClick");

      registration_.base_obj_.SetActive(false);
      confirmation_.base_obj_.SetActive(true);
    }

    void AgeInputEndButton(int flag)
    {
      StartCoroutine(SetBirthApi());
    }

    [System.Serializable]
    struct BinderFile
    {
      public  string               tag_;
      public  SetBinderTexture     binder_;
    }

    /// <summary>
    /// Sets up the birthday pulldowns when the component wakes, before the open methods use them.
    /// </summary>
    void Awake()
    {
      registration_.birthday_input_.Init();
    }
  }
}
