/*
 * Plays a spotlight intro over the enemy. Setup copies the enemy body image onto an overlay,
 * switches buttons off, and returns the background-load coroutine for the caller to run.
 * StartSlideAnima then chains steps: an opening pop, three searchlight pops at fixed spots, and a
 * final zoom whose finish calls EndLightAnima. animation_coroutine_ always holds the running step,
 * so the skip button can stop it and jump to the end. The end fades out the background, frees its
 * texture, switches buttons back on and deactivates the object.
 */
using System.Collections;
using Academy.UI;
using UnityEngine;

namespace Academy.ArcanaBattle
{
	public class EventBattleSpotLight : MonoBehaviour 
  {
    [SerializeField]
    private UITexture                 trans_enemy_tex_;

    [SerializeField]
    private Transform                 mask_trans_;

    [SerializeField]
    private Transform                 trans_enemy_trans_;

    [SerializeField]
    private GameObject                base_object_;

    [SerializeField]
    private AnimationCurve            move_curve_;

    [SerializeField]
    private GameObject                black_obj_;

    [SerializeField]
    private ButtonTemplate            skip_button_;

    [SerializeField]
    private Academy.Common.SetBinderTexture  temp_background_;

    /// <summary>
    /// Stored by Setup; its movie players are unhidden at the end.
    /// </summary>
    private ArcanaBattleController    controller_;

    /// <summary>
    /// Each step replaces this with a new scale tween on the mask.
    /// </summary>
    private TweenScale                trans_scale_tween_;

    /// <summary>
    /// コールチンの制御コール用
    /// </summary>
    private IEnumerator               animation_coroutine_;

    /// <summary>
    /// セットアップ
    /// </summary>
    public IEnumerator Setup( ArcanaBattleController ctrl )
    {
      controller_ = ctrl;

      // The matching ResetButtonFlagAll runs only at the end of OnFadeBackground, so buttons stay
      // off until the sequence finishes or is skipped.
      GameSystem.button_controller.OutButtonFlagAll();    // ボタン無効化

      skip_button_.ResetLayer();

      UITexture tex = ctrl.enemy_arcana.arcana_body;

      // Texture, size and world position are all copied so that the overlay sits exactly over the
      // enemy's body image.
      trans_enemy_tex_.mainTexture = tex.mainTexture;
      trans_enemy_tex_.width = tex.width;
      trans_enemy_tex_.height = tex.height;

      trans_enemy_tex_.transform.position = tex.transform.position;

      skip_button_.SetDelegate(SkipButton);

      mask_trans_.localScale = Vector3.one;
      mask_trans_.localPosition = new Vector3(-110.0f, 350.0f, -2);

      skip_button_.gameObject.SetActive(true);
      gameObject.SetActive(true);

      // The IEnumerator is returned rather than yielded here; the background loads only if the
      // caller runs it, and Apply runs in the callback once loading is done.
      return temp_background_.LoadTexture(TextureList.GetFileName("BATTLE_SPOTLIGHT_BG"), delegate(Common.SetBinderTexture p) { p.Apply(); }, this);
    }

    /// <summary>
    /// スポットライトアニメ開始
    /// </summary>
    public void StartSlideAnima()
    {
      // Kept so that SkipButton can stop the running step.
      animation_coroutine_ = SlideAnima();
      StartCoroutine(animation_coroutine_);
    }

    /// <summary>
    /// スライドアニメ
    /// </summary>
    private IEnumerator SlideAnima()
    {
      base_object_.SetActive(true);

      mask_trans_.localScale = Vector3.zero;
      // Pops the mask from 0 to 0.7 scale in 0.1 s.
      trans_scale_tween_ = UITweener.Begin<TweenScale>(mask_trans_.gameObject, 0.1f);
      trans_scale_tween_.from = Vector3.zero;
      trans_scale_tween_.to = new Vector3(0.7f, 0.7f, 0.7f);
      trans_scale_tween_.style = UITweener.Style.Once;


      yield return new WaitForSeconds(0.5f);

      // Total run time: 0.5 s here, 1.3 s for each of three pops, then 0.8 s and a 0.5 s zoom,
      // about 5.7 s in all.
      SpotLightAnime1();
    }

    /// <summary>
    /// スポットライトアニメ１
    /// </summary>
    private void SpotLightAnime1()
    {
      // The first pop plays this sound here and again in SpotLightAnime1Play.
      CRI.AtomAudioPlayer.Play("ANSWER_TRANS_SEARCH_LIRHT", false, false);

      mask_trans_.localScale = Vector3.zero;
      mask_trans_.localPosition = new Vector3(150.0f, 50.0f, -2);
      // Hidden and moved while waiting, then shown at scale zero and popped 0.5 s later.
      mask_trans_.gameObject.SetActive(false);

      animation_coroutine_ = SpotLightAnime1Play();
      StartCoroutine(animation_coroutine_);
    }
    private IEnumerator SpotLightAnime1Play()
    {
      yield return new WaitForSeconds(0.5f);

      CRI.AtomAudioPlayer.Play("ANSWER_TRANS_SEARCH_LIRHT", false, false);

      mask_trans_.localScale = Vector3.zero;
      mask_trans_.gameObject.SetActive(true);

      trans_scale_tween_ = UITweener.Begin<TweenScale>(mask_trans_.gameObject, 0.1f);
      trans_scale_tween_.from = Vector3.zero;
      trans_scale_tween_.to = new Vector3(0.7f, 0.7f, 0.7f);
      trans_scale_tween_.style = UITweener.Style.Once;

      yield return new WaitForSeconds(0.8f);

      SpotLightAnime2();
    }
    /// <summary>
    /// スポットライトアニメ2
    /// </summary>
    private void SpotLightAnime2()
    {
      // Next position for the second pop; each pop follows the same pattern of waiting 0.5 s,
      // playing the sound, popping in 0.1 s and holding 0.8 s.
      mask_trans_.localPosition = new Vector3(-100.0f, -50.0f, -2);
      mask_trans_.gameObject.SetActive(false);

      animation_coroutine_ = SpotLightAnime2Play();
      StartCoroutine(animation_coroutine_);
    }
    private IEnumerator SpotLightAnime2Play()
    {
      yield return new WaitForSeconds(0.5f);

      CRI.AtomAudioPlayer.Play("ANSWER_TRANS_SEARCH_LIRHT", false, false);

      mask_trans_.localScale = Vector3.zero;
      mask_trans_.gameObject.SetActive(true);

      trans_scale_tween_ = UITweener.Begin<TweenScale>(mask_trans_.gameObject, 0.1f);
      trans_scale_tween_.from = Vector3.zero;
      trans_scale_tween_.to = new Vector3(0.7f, 0.7f, 0.7f);
      trans_scale_tween_.style = UITweener.Style.Once;

      yield return new WaitForSeconds(0.8f);

      SpotLightAnime3();
    }
    /// <summary>
    /// スポットライトアニメ3
    /// </summary>
    private void SpotLightAnime3()
    {
      mask_trans_.localPosition = new Vector3(120.0f, 300.0f, -2);
      mask_trans_.gameObject.SetActive(false);

      animation_coroutine_ = SpotLightAnime3Play();
      StartCoroutine(animation_coroutine_);
    }
    private IEnumerator SpotLightAnime3Play()
    {
      yield return new WaitForSeconds(0.5f);

      CRI.AtomAudioPlayer.Play("ANSWER_TRANS_SEARCH_LIRHT", false, false);

      mask_trans_.localScale = Vector3.zero;
      mask_trans_.gameObject.SetActive(true);

      trans_scale_tween_ = UITweener.Begin<TweenScale>(mask_trans_.gameObject, 0.1f);
      trans_scale_tween_.from = Vector3.zero;
      trans_scale_tween_.to = new Vector3(0.7f, 0.7f, 0.7f);
      trans_scale_tween_.style = UITweener.Style.Once;

      yield return new WaitForSeconds(0.8f);

      SpotLightAnime4();
    }
    /// <summary>
    /// スポットライトアニメ4
    /// </summary>
    private void SpotLightAnime4()
    {
      mask_trans_.localPosition = new Vector3(0.0f, 100.0f, -2);
      // The mask sits at scale zero for 0.3 s after showing, then the tween sets it to 1 and grows
      // it to 5 over 0.5 s.
      mask_trans_.localScale = Vector3.one;
      mask_trans_.gameObject.SetActive(false);


      animation_coroutine_ = SpotLightAnime4Play();
      StartCoroutine(animation_coroutine_);
    }
    private IEnumerator SpotLightAnime4Play()
    {
      yield return new WaitForSeconds(0.5f);

      CRI.AtomAudioPlayer.Play("ANSWER_TRANS_SEARCH_LIRHT", false, false);

      mask_trans_.localScale = Vector3.zero;
      mask_trans_.gameObject.SetActive(true);


      yield return new WaitForSeconds(0.3f);

      trans_scale_tween_ = UITweener.Begin<TweenScale>(mask_trans_.gameObject, 0.5f);
      trans_scale_tween_.from = Vector3.one;
      trans_scale_tween_.to = Vector3.one * 5;
      trans_scale_tween_.style = UITweener.Style.Once;
      // Normal end of the sequence; SkipButton reaches EndLightAnima directly.
      trans_scale_tween_.onFinished.Add(new EventDelegate(EndLightAnima));
    }

    /// <summary>
    /// スポットライトアニメ４最後
    /// </summary>
    private void EndLightAnima()
    {
      skip_button_.gameObject.SetActive(false);

      black_obj_.SetActive(false);
      mask_trans_.gameObject.SetActive(false);

      // Replacing animation_coroutine_ makes the fade the running step.
      animation_coroutine_ = OnFadeBackground();
      StartCoroutine( animation_coroutine_);
    }

    private IEnumerator OnFadeBackground()
    {
      skip_button_.OutLayer();
      // The skip button is hidden and its delegate cleared first, so a press can no longer stop
      // the fade.
      skip_button_.DelegateClear();

      controller_.movie_player_back.Hide(false);
      controller_.movie_player_effect.Hide(false);

      while (temp_background_.ui_tex.alpha > 0.0f)
      {
        // Alpha falls by the frame time, so a fade from 1 takes about one second; the loop ends
        // once alpha is at or below 0.
        temp_background_.ui_tex.alpha -= Time.deltaTime;
        yield return null;
      }

      // The loaded background texture is destroyed here, while the enemy texture below is only
      // unreferenced.
      if (temp_background_.ui_tex.mainTexture != null)
      {
        Destroy(temp_background_.ui_tex.mainTexture);
        temp_background_.ui_tex.mainTexture = null;
      }

      trans_enemy_tex_.mainTexture = null;

      GameSystem.button_controller.ResetButtonFlagAll();

      gameObject.SetActive(false);
    }

    private void SkipButton(int flag)
    {
      // Before StartSlideAnima has run, this is null and a press does nothing.
      if (animation_coroutine_ != null)
      {
        StopCoroutine(animation_coroutine_);

        EndLightAnima();
      }
    }

    private void OnDestroy()
    {
      skip_button_.DelegateClear();

      trans_enemy_tex_ = null;                  
      mask_trans_ = null;               
      trans_enemy_trans_ = null;        
      base_object_ = null;              
      move_curve_ = null;               
      black_obj_ = null;                
      skip_button_ = null;              
      temp_background_ = null;          
      controller_ = null;               
      trans_scale_tween_ = null;        
      animation_coroutine_ = null;      
    }
	}
}
