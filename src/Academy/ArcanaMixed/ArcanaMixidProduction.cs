/*
 * Runs the mix result sequence for one arcana. ArcanaMixidStart stores the inputs, sets panel and
 * effect depths, resets state, starts loading the mixed card's texture and fades the status panel
 * in. Once the texture is loaded, the fade-in callback shrinks the card with a tween and a ball
 * effect plays at small scale; when its animation ends, ArcanaEvpStart hands the result to the
 * shared ArcanaEvpUp bar and reads whether a rank-up follows. After the bar stops, Update waits
 * about a second, shows the back flash and the view animation, then the next button. Pressing it
 * either hands over to the rank-up production or closes the screen and calls the caller's end
 * delegate. Skip jumps straight to the bar stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Academy.Arcana;
using Academy.UI;
using Academy.Summon;

namespace Academy.ArcanaMixed
{
    public class ArcanaMixidProduction : MonoBehaviour
    {
        [System.Serializable]
        private class IconPosition
        {
            [SerializeField]
            public Vector3[] icon_pos_;
        }

        /*フィールド変数*/

        [SerializeField]
        private UITexture base_arcana_texture_;            //基本アルカナテクスチャ
        [SerializeField]
        private GameObject mixid_start_popup_;             //popup
        [SerializeField]
        private GameObject base_arcana_effect_;             //合成効果カード
        [SerializeField]
        private GameObject card_center_end_effect_;         //終了時表示アルカナ後ろにエフェクトを表示
        [SerializeField]
        private GameObject arcana_status_object_;           //獲得Evpページオブジェクト
        [SerializeField]
        private ArcanaMixidStatus arcana_status_;           //経験値獲得ページスクリプト
        [SerializeField]
        private ButtonTemplate evp_up_end_button_;          //獲得したら載せるボタン
        [SerializeField]
        private ButtonTemplate skip_button_;
        [SerializeField]
        private AnimationCurve arcana_scale_curve_;         //アルカナ用カーブ
        /// <summary>
        /// Shown once the shrinking card drops below 0.4 scale; the end of its animator's state
        /// moves the sequence on.
        /// </summary>
        [SerializeField]
        private GameObject arnaca_scale_eff_obj_;
        [SerializeField]
        private Animator arcana_scale_anima_;               //拡縮アニメータ
        [SerializeField]
        private UISprite back_sprite_;
        [SerializeField]
        private GameObject status_flash_obj_;               //ステータスの時のエフェクトオブジェクト

        [SerializeField]
        private ArcanaViewBase arcana_view_base_;

        [SerializeField]
        private ButtonTemplate next_button_;                //ページ送りボタン
        [SerializeField]
        private GameObject arcana_back_eff_obj_;            //アルカナ背後にエフェクトを表示させる

        [SerializeField]
        private Academy.Common.EffectDepthSet ball_eff_depth_;          //ボールのエフェクト

        private ArcanaMixedControl mixid_control_;      //自身を呼んだコントロールスクリプト

        private int base_arcana_id_;                    //ベースになるアルカナ
        
        private ArcanaData base_arcana_data_;		    //アルカナのデータ
        private List<int> mixis_arcana_id_list_ = new List<int>();          //通信が終わったときの成長したアルカナIDのリスト

        private ArcanaEvpState state_;                  //どこまで演出したかの状態
        private bool rankup_flag_;                      //進化するかどうか

        private float arcana_status_time_ = 1.0f;              //EVP取得ページの表示時間
        private float timer_;                           //経過時間

        private List<Transform> arcana_icon_list_ = new List<Transform>();
        private List<MixidArcanaIcon> arcana_icon_ = new List<MixidArcanaIcon>();
        private List<Transform> arcana_effect_list_ = new List<Transform>();

        private AnimatorStateInfo card_center_effect_state_;

        private ButtonTemplate.DelegateFlag end_method_;

        /// <summary>
        /// Panel depth from the start call; reused for the rank-up hand-off and to pick the back
        /// effect's queue.
        /// </summary>
        private int rankup_panel_depth_;

        /// <summary>
        /// Texture created from the loaded file; owned here and freed by ArcanaTextureDestroy.
        /// </summary>
        private Texture2D arcana_tex_;

        private UserSummonArcanaData result_arcana_data_ = new UserSummonArcanaData();

        private bool skip_acceptance_;          //スキップが受け付けられるかどうか

        private TweenScale arcana_scale_tween_;        //ステータスが移動する用の補間アニメーションスクリプト

        private AnimatorStateInfo scale_state_info_;
        /*列挙型*/

        enum ArcanaEvpState
        {
            /// <summary>
            /// Update acts only on ArcanaScale, which runs the shrink, and ArcanaStatusView, which
            /// waits for the bar; the other states only mark progress.
            /// </summary>
            Wait,               //待機
            PopupView,          //演出開始
            BaseArcanaView,     //ベースアルカナの表示
            ArcanaCardAnima,
            ArcanaCardView,
            ArcanaStatusView,   //ステータスの表示

            ArcanaScale,        //アルカナの拡縮

            ArcanaAnimaWait,    //アルカナアニメーション待ち
        }

        /*関数*/

        //スタート
        public void ArcanaMixidStart(ArcanaMixedControl control, int arcana_id, List<int> mixid_arcana_id_list, UserSummonArcanaData result_arcana_data, int panel_depth = 10, ButtonTemplate.DelegateFlag end_method = null)
        {
            // The shared gain bar's effect is switched off first; ArcanaEvpUp turns it back on
            // when the bar starts.
            control.arcana_evp_up.EndEvpBarEffect();

            back_sprite_.alpha = 0.0f;

            base_arcana_id_ = arcana_id;
            // The list is kept by reference, not copied; only its first id is read, to pick the
            // texture to load.
            mixis_arcana_id_list_ = mixid_arcana_id_list;
            mixid_control_ = control;
            end_method_ = end_method;
            rankup_panel_depth_ = panel_depth;

            int suit = GameSystem.arcana_manager.GetSuit(base_arcana_id_);

            result_arcana_data_ = result_arcana_data;

            skip_button_.SetDelegate(MixidSkip);

            next_button_.SetDelegate(MixidNextButton);
            // Hidden until the view animation ends in ArcanaAnimationEnd.
            next_button_.gameObject.SetActive(false);

            //表示姿勢と深度
            ball_eff_depth_.ReSetQueue(2991 + panel_depth);
            

            //今のアルカナのデータを取得
            base_arcana_data_ = GameSystem.arcana_manager.arcana_list[suit];

            //今のアルカナの表示
            arcana_view_base_.ArcanaViewPanelDepth(panel_depth, 1);
            // The arcana view starts fully transparent; ArcanaViewAnimation later plays on it from
            // WaitArcanaStatus.
            arcana_view_base_.ArcanaViewPanelAlpha(0.0f);
            arcana_view_base_.ArcanaTextureActiveSet(true);
            arcana_view_base_.ArcanaDataActiveSet(true);
            arcana_view_base_.ArcanaDataSet(base_arcana_data_.id);
            
            //アルカナステータス表示
            status_flash_obj_.GetComponent<Academy.Common.EffectDepthSet>().ReSetSortingOrder(10);
                        
            // The card stays hidden until MixidArcanaView shows it.
            base_arcana_texture_.gameObject.SetActive(false);

            // Must run before the load coroutine starts, because it clears skip_acceptance_, which
            // LoadTexture sets once the texture is ready.
            ArcanaMixidReset();
            StartCoroutine(GetMixidArcanaTexture());


            // The status fade-in starts at once; its callback ArcanaMixidEffect acts only after
            // the texture load has finished.
            ArcanaMixidPopup();
        }

        public void ArcanaTextureDestroy()
        {
            // The null check and reset let this run any number of times; it is called before each
            // load, on texture reset, through ArcanaMixedControl and on destroy.
            if(arcana_tex_ != null)
            {
                Destroy(arcana_tex_);
                arcana_tex_ = null;
            }
        }

        IEnumerator GetMixidArcanaTexture()
        {
            yield return StartCoroutine(LoadCpk());
        }

        IEnumerator LoadCpk()
        {
            skip_button_.gameObject.SetActive(true);
            yield return StartCoroutine(LoadTexture());
            // Status data is set only after the texture coroutine has completed.
            arcana_status_.DataSet(base_arcana_data_);
        }

        //画像の読み込み
        IEnumerator LoadTexture()
        {
            // Frees the previous texture so a repeated start does not leave one behind.
            ArcanaTextureDestroy();
            string name = string.Empty;
            //素材画像
            name = GameSystem.arcana_manager.GetArcanaUpSpriteName(mixis_arcana_id_list_[0]);
            yield return StartCoroutine(GameSystem.binder.LoadFile(this, name));
            // The texture object is created even when the file is missing, so the card still gets
            // a texture, with no image loaded into it.
            arcana_tex_ = new Texture2D(0, 0, TextureFormat.ARGB32, false);
            arcana_tex_.name = string.Format("MixidArcana_{0}", name);
            if (!GameSystem.binder.load_files.ContainsKey(name))
            {
                Debug.LogError(string.Format("Failed to load file({0})", name));
            }
            else
            {
                arcana_tex_.LoadImage(GameSystem.binder.load_files[name]);
                // Apply(true, true) builds mipmaps and makes the texture no longer readable,
                // dropping its CPU-side copy.
                arcana_tex_.Apply(true, true);
            }
            base_arcana_texture_.mainTexture = arcana_tex_;

            // From here skip and the shrink step are allowed; until now MixidSkip and
            // ArcanaMixidEffect return at once.
            skip_acceptance_ = true;

            yield return new WaitForSeconds(0.0f);
            skip_button_.gameObject.SetActive(true);

            // The loaded bytes are dropped from the binder once decoded into the texture.
            GameSystem.binder.RemoveFile(name); 
        }

        //変数のリセット
        private void ArcanaMixidReset()
        {
            state_ = ArcanaEvpState.Wait;
            mixid_start_popup_.SetActive(false);
            base_arcana_effect_.SetActive(false);
            card_center_end_effect_.SetActive(false);
            arcana_status_.StatusActiveSet(false);
            back_sprite_.alpha = 0.0f;

            timer_ = 0.0f;
            rankup_flag_ = false;
            skip_acceptance_ = false;

            base_arcana_texture_.transform.localScale = Vector3.one;
            skip_button_.gameObject.SetActive(false);
            
            arcana_icon_list_.Clear();
            arcana_icon_.Clear();
            arcana_effect_list_.Clear();
        }

        //アイコン移動リセット
        private void ArcanaMixidPopup()
        {
            // Goes straight to the card view; the start popup stays hidden on this path.
            state_ = ArcanaEvpState.BaseArcanaView;

            MixidArcanaView();
        }

        private void MixidArcanaView()
        {
            base_arcana_texture_.gameObject.SetActive(true);
            ArcanaStatusView();
        }

        

        //EVPバーの表示
        private void ArcanaStatusView()
        {
            // Hidden here; LoadTexture shows it again after the texture is loaded, so the button
            // appears only once skipping is accepted.
            skip_button_.gameObject.SetActive(false);

            arcana_status_.StatusFadeIn(new EventDelegate(ArcanaMixidEffect));
            arcana_status_object_.transform.localPosition = new Vector3(0.0f, -415.0f, 0.0f);
        }

        private void ArcanaEvpStart()
        {
            //EVPコントロールに育成したアルカナデータ渡す
            mixid_control_.arcana_evp_up.ArcanaMixidEvpUp(base_arcana_id_, mixis_arcana_id_list_, result_arcana_data_);
            //進化するかどうか EVPの演出が始まるまで待機
            rankup_flag_ = mixid_control_.arcana_evp_up.ArcanaMixidRankUpFlag();
            // The flash is turned off here; ArcanaScaleUpdate turns it on right after this call,
            // while MixidSkip leaves it off.
            status_flash_obj_.SetActive(false);
            // ArcanaStatusView lets WaitArcanaStatus start waiting for the bar; the rank-up flag
            // read above is already final because ArcanaMixidEvpUp sets it before returning.
            state_ = ArcanaEvpState.ArcanaStatusView;
        }

        //ドゥルルル使う
        private void ArcanaMixidEffect()
        {
            // Does nothing if the fade ends before the texture load has set skip_acceptance_.
            if (skip_acceptance_ == false)
            {
                return;
            }

            // Begin's target is overridden below, so the card shrinks from full size to zero over
            // 0.5 s along arcana_scale_curve_.
            arcana_scale_tween_ = TweenScale.Begin(base_arcana_texture_.gameObject, 0.5f, Vector3.one);
            arcana_scale_tween_.from = Vector3.one;
            arcana_scale_tween_.to = Vector3.zero;
            arcana_scale_tween_.animationCurve = arcana_scale_curve_;

            state_ = ArcanaEvpState.ArcanaScale;
        }

        //進化するアニメーション
        private void ArcanaEvolutionOn(int flag)
        {
            // Pops this production's button layer and clears its state before ArcanaRankUpStart
            // pushes a new layer; the black background stays on across the hand-off.
            GameSystem.button_controller.BackLayer();
            ArcanaMixidReset();
            mixid_control_.ArcanaRankUpStart(base_arcana_id_, rankup_panel_depth_, end_method_);
        }

        //ゴール
        private void ArcanaEvolutionNon(int flag)
        {
            ArcanaMixidReset();
            base_arcana_texture_.gameObject.SetActive(false);
            // Hiding the black background is what makes ArcanaMixidEndCheck report the sequence as
            // finished.
            mixid_control_.BlackBackActive(false);
            TextureReset();

            GameSystem.button_controller.BackLayer();
            
            // The caller's end delegate runs through evp_up_end_button_, after the layer is
            // popped.
            evp_up_end_button_.SetDelegate(end_method_);
            evp_up_end_button_.CallDelegate();
        }

        //拡縮
        private void ArcanaScaleUpdate()
        {
            // Runs only in the ArcanaScale state set by ArcanaMixidEffect.
            if (state_ != ArcanaEvpState.ArcanaScale)
                return;

            // The ball effect and its sound start on the first frame the shrinking card's x scale
            // is below 0.4, and only once, since the effect is active from then on.
            if (base_arcana_texture_.transform.localScale.x < 0.4f && arnaca_scale_eff_obj_.activeSelf == false)
            {
                arnaca_scale_eff_obj_.SetActive(true);
                CRI.AtomAudioPlayer.Play("MIXID_BALL_IN", false, false);
            }

            if (arnaca_scale_eff_obj_.activeSelf == true)
            {
                scale_state_info_ = arcana_scale_anima_.GetCurrentAnimatorStateInfo(0);

                // When the ball animation's first pass ends, the gain bar starts; ArcanaEvpStart
                // changes the state, so this block runs once.
                if (scale_state_info_.normalizedTime >= 1.0f)
                {
                    ArcanaEvpStart();
                    arnaca_scale_eff_obj_.SetActive(false);
                    status_flash_obj_.SetActive(true);
                    CRI.AtomAudioPlayer.Play("MIXID_RESULT", false, false);
                }
            }
        }

        //ステータス表示されたら合わせて動かして通知
        private void WaitArcanaStatus()
        {
            // Does nothing before ArcanaMixidStart has set the control.
            if (mixid_control_ == null)
                return;

            //evpバーのアニメが終わってなかったらか演出的にevp表示中じゃなかったら
            if (mixid_control_.arcana_evp_up.ArcanaEvpBarAnimaFlag()
                || state_ != ArcanaEvpState.ArcanaStatusView)
            {
                return;
            }

            // Skip is refused from the moment the bar is no longer animating.
            skip_acceptance_ = false;

            //アルカナ背後のエフェクトを表示
            timer_ += Time.deltaTime;
            // With arcana_status_time_ at 1.0, the back flash starts at 0.9 s; the activeSelf
            // check keeps it to a single start.
            if (timer_ >= arcana_status_time_ - 0.1f && arcana_back_eff_obj_.activeSelf == false)
            {
                BackFlashCall();
            }

            //タイマーが切れたら次に行くボタンON
            if (timer_ >= arcana_status_time_)
            {
                // The timer restarts, and the state stays ArcanaStatusView until
                // ArcanaAnimationEnd moves it to ArcanaAnimaWait.
                arcana_view_base_.ArcanaViewAnimation(new EventDelegate(ArcanaAnimationEnd));
                timer_ = 0.0f;
            }
        }

        private void ArcanaAnimationEnd()
        {
            next_button_.gameObject.SetActive(true);
            state_ = ArcanaEvpState.ArcanaAnimaWait;
        }

        private void BackFlashCall()
        {
            StartCoroutine(WaitBackFlashEffect());
        }

        IEnumerator WaitBackFlashEffect()
        {
            if (rankup_panel_depth_ == 500)
            {
                arcana_back_eff_obj_.GetComponent<Academy.Common.EffectDepthSet>().ReSetQueue(3000);
            }
            else
            {
                arcana_back_eff_obj_.GetComponent<Academy.Common.EffectDepthSet>().ReSetQueue(3001);
            }


            // Activated at zero scale and resized only on the next frame.
            arcana_back_eff_obj_.SetActive(true);
            arcana_back_eff_obj_.transform.localScale = Vector3.zero;
            yield return null;

            arcana_back_eff_obj_.transform.localScale = new Vector3(568, 568, 568);
        }

        private void MixidNextButton(int flag)
        {
            next_button_.gameObject.SetActive(false);

            arcana_view_base_.ArcanaTextureDestroy();
            arcana_view_base_.ArcanaDataActiveSet(false);

            arcana_back_eff_obj_.SetActive(false);

            // Uses the flag read when the bar started, not the bar's final state.
            if (rankup_flag_)
            {
                ArcanaEvolutionOn(0);
            }
            else
            {
                ArcanaEvolutionNon(0);
            }
        }

        private void TextureReset()
        {
            ArcanaTextureDestroy();

            base_arcana_texture_.mainTexture = null;
        }

        private void MixidSkip(int flag)
        {
            // Accepted from the end of the texture load until the bar stops or a skip has run.
            if (skip_acceptance_ == false)
            {
                return;
            }

            // Stops any iTween on the card, as well as the TweenScale disabled below.
            iTween.Stop(base_arcana_texture_.gameObject);

            // The card is briefly enabled to set full alpha, then hidden, so it is opaque the next
            // time it is shown.
            base_arcana_texture_.gameObject.SetActive(true);
            base_arcana_texture_.alpha = 1.0f;
            base_arcana_texture_.gameObject.SetActive(false);
            card_center_end_effect_.SetActive(false);
            base_arcana_effect_.SetActive(false);
            mixid_start_popup_.SetActive(false);
            arcana_status_.StatusActiveSet(true);
            arnaca_scale_eff_obj_.SetActive(false);
            status_flash_obj_.SetActive(false);

            if (arcana_scale_tween_ != null)
            {
                arcana_scale_tween_.enabled = false;
            }

            // Starts the gain bar directly, skipping the shrink and ball effect; ArcanaEvpUp's own
            // skip button then covers the bar.
            ArcanaEvpStart();

            state_ = ArcanaEvpState.ArcanaStatusView;
            skip_acceptance_ = false;
            skip_button_.gameObject.SetActive(false);
        }

        /// <summary>
        /// ArcanaScaleUpdate runs first each frame, so a state change it makes is seen by
        /// WaitArcanaStatus in the same frame.
        /// </summary>
        void Update()
        {
            ArcanaScaleUpdate();
            WaitArcanaStatus();
        }

        /// <summary>
        /// Frees the created texture, which destroying the component does not release, and clears
        /// the delegates of the three buttons.
        /// </summary>
        public void OnDestroy()
        {
            ArcanaTextureDestroy();

            evp_up_end_button_.DelegateClear();

            skip_button_.DelegateClear();

            next_button_.DelegateClear();

            mixis_arcana_id_list_.Clear();
            arcana_icon_list_.Clear();
            arcana_icon_.Clear();
            arcana_effect_list_.Clear();

            base_arcana_texture_ = null;
            mixid_start_popup_ = null;
            base_arcana_effect_ = null;
            card_center_end_effect_ = null;
            arcana_status_object_ = null;
            arcana_status_ = null;
            evp_up_end_button_ = null;
            next_button_ = null;
            skip_button_ = null;
            arcana_scale_curve_ = null;
            arnaca_scale_eff_obj_ = null;
            arcana_scale_anima_ = null;
            back_sprite_ = null;
            status_flash_obj_ = null;

            mixid_control_ = null;
            base_arcana_data_ = null;
            end_method_ = null;
            result_arcana_data_ = null;
            arcana_scale_tween_ = null;
            arcana_back_eff_obj_ = null;
            ball_eff_depth_ = null;

            arcana_view_base_ = null;
        }        
    }
}
