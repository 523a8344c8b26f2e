/*
 * Plays the EVP gain bar after a mix. ArcanaMixidEvpUp takes the arcana's current data from
 * GameSystem.arcana_manager and the post-mix result, and ArcanaEvpRankUpCheck works out the gain,
 * the bar range for the current rank and whether a rank-up will follow. Update then drives
 * ArcanaEvpBarAnima each frame until the bar reaches the result or the rank's cap. Three flags tie
 * the bar, skip button and effect together: bar_anima_flag_ runs the animation, skip_flag_ gates
 * SkipEvpBarAnima, and evp_up_flag_ marks that the gain is done. When the cap is crossed while the
 * base rank is still below the result rank minus one, the manager ranks the arcana up and the bar
 * stops until ArcanaEvpBarRestart turns it on again.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.Arcana;
using Academy.Summon;

namespace Academy.ArcanaMixed
{
    public class ArcanaEvpUp : MonoBehaviour
    {
        [SerializeField]
        private Academy.UI.ButtonTemplate skip_button_;
        [SerializeField]
        private GameObject evp_bar_eff_;
        [SerializeField]
        private ParameterOpj param_obj_ = new ParameterOpj();  
       
        /// <summary>
        /// Inspector-set bar widgets: the slider gets the fill fraction for the current rank and
        /// the label gets the matching current/range numbers.
        /// </summary>
        [System.Serializable]
        private class ParameterOpj
        {
            [SerializeField]
            public UISlider evp_slider_;
            [SerializeField]
            public UILabel evp_label_;
        }

        /// <summary>
        /// Arcana entry returned by arcana_list; evp and rank are written on this object while the
        /// bar runs, and it is read again from the list after each rank-up.
        /// </summary>
        private ArcanaData base_arcana_data_;
        /// <summary>
        /// EVP gained from the mix, the result evp minus the base evp, never below 0.
        /// </summary>
        private int get_evp_;
        private bool rankup_flag_;
        private bool bar_anima_flag_;
        /// <summary>
        /// EVP left before the current rank's max_evp; also caps the fill speed.
        /// </summary>
        private int next_need_evp_;
        /// <summary>
        /// Target EVP the bar ends on, the base evp plus the gain.
        /// </summary>
        private int mixid_total_evp_;
        private bool evp_up_flag_;
        /// <summary>
        /// Fill progress in EVP units since the bar last started; Update zeroes it every frame
        /// while bar_anima_flag_ is false.
        /// </summary>
        private float evp_bar_num_;
        /// <summary>
        /// EVP the bar started from for the current rank.
        /// </summary>
        private int mixid_now_evp_;
        private bool skip_flag_;
        /// <summary>
        /// EVP that maps to an empty bar for the current rank, from GetArcanaNeedEvp; the slider
        /// shows (evp - need_evp_) / (max_evp - need_evp_).
        /// </summary>
        private int need_evp_;

        private UserSummonArcanaData result_arcana_data_ = new UserSummonArcanaData();

        /// <summary>
        /// Entry point for the gain bar; it must run before Update can animate, since it sets the
        /// base data and every value the animation reads.
        /// </summary>
        public void ArcanaMixidEvpUp(int arcana_id, List<int> mixid_rank_list, UserSummonArcanaData result_arcana_data)
        {
            int suit = GameSystem.arcana_manager.GetSuit(arcana_id);

            //今のアルカナのデータを取得
            base_arcana_data_ = GameSystem.arcana_manager.arcana_list[suit];
            result_arcana_data_ = result_arcana_data;

            //表示姿勢と深度
            evp_bar_eff_.GetComponent<Academy.Common.EffectDepthSet>().ReSetSortingOrder(10);

            // Cleared first; ArcanaEvpRankUpCheck sets it true again and leaves it true only when
            // there is something to fill.
            bar_anima_flag_ = false;
            ArcanaEvpRankUpCheck();

            skip_button_.SetDelegate(SkipEvpBarAnima);
        }

        //進化のフラグのゲット 
        public bool ArcanaMixidRankUpFlag()
        {
            return rankup_flag_;
        }

        public bool ArcanaEvpBarAnimaFlag()
        {
            return bar_anima_flag_;
        }

        //UI上の数値をもとに戻す
        public void ArcanaEvpBarRestart()
        {
            bar_anima_flag_ = true;
            skip_flag_ = true;

            skip_button_.gameObject.SetActive(true);

            // Switched off before on so that SetActive(true) always takes the effect from inactive
            // to active.
            if (evp_bar_eff_.activeSelf == true)
            {
                evp_bar_eff_.SetActive(false);
            }

            evp_bar_eff_.SetActive(true);
        }
        
        public bool ArcanaEvpEndFlag()
        {
            return evp_up_flag_;
        }

        public void EndEvpBarEffect()
        {
            evp_bar_eff_.SetActive(false);
        }

        //進化するかどうかのチェックとここで設定しとく
        private void ArcanaEvpRankUpCheck()
        {  
            //取得したEvp分を計算したarcana_listの値から元にもどす
            get_evp_ = result_arcana_data_.evp - base_arcana_data_.evp;
            get_evp_ = Mathf.Max(get_evp_, 0);
            rankup_flag_ = false;
            evp_up_flag_ = false;
            bar_anima_flag_ = true;
            skip_flag_ = true;

            skip_button_.gameObject.SetActive(true);

            need_evp_ = GameSystem.arcana_manager.GetArcanaNeedEvp(base_arcana_data_.rank);
            mixid_now_evp_ = base_arcana_data_.evp;
            mixid_total_evp_ = base_arcana_data_.evp + get_evp_;
            next_need_evp_ = base_arcana_data_.max_evp - base_arcana_data_.evp;
            next_need_evp_ = Mathf.Max(next_need_evp_, 0);
            
            float start_view_value = mixid_now_evp_;
            float start_rank_evp = base_arcana_data_.max_evp;
                       
            // Example: need_evp_ 100, max_evp 300 and evp 150 give (150 - 100) / (300 - 100) =
            // 0.25.
            param_obj_.evp_slider_.value = (start_view_value - need_evp_) / (start_rank_evp - need_evp_);
            
            if (evp_bar_eff_.activeSelf == true)
            {
                evp_bar_eff_.SetActive(false);
            }

            evp_bar_eff_.SetActive(true);

            // No gain, or the arcana already at its cap: the bar does not animate and no rank-up
            // is flagged.
            if (get_evp_ <= 0 || next_need_evp_ <= 0)
            {
                bar_anima_flag_ = false;
                return;
            }

            // Example: evp 250, max_evp 300 and a gain of 80 give a total of 330, which reaches
            // the cap.
            if (mixid_total_evp_ >= base_arcana_data_.max_evp)
            {
                // Rank 3 with a result rank of 4 or less, and rank 5, get no rank-up even when the
                // cap is reached.
                if ( base_arcana_data_.rank == 3 && result_arcana_data_.rank - 1 <= 3)
                {
                    return;
                }

                if (base_arcana_data_.rank == 5)
                {
                    return;
                }

                rankup_flag_ = true;
            }
        }
                            
        //Evpバーが行くところまで行ったら進化キャラに
        private void ArcanaEvpBarAnima()
        {
            if (bar_anima_flag_ == false)
            {
                evp_bar_num_ = 0;
                return;
            }

            int anima_evp = get_evp_;

            // Speed is the gain capped at what is left in this rank, so a fill takes about one
            // second: with a gain of 80 and 50 left, evp_bar_num_ grows by 50 per second.
            if (anima_evp > next_need_evp_)
                anima_evp = next_need_evp_;

            evp_bar_num_ += Time.deltaTime * anima_evp;

            // The shown value is written back to the arcana data, with the float progress
            // truncated.
            base_arcana_data_.evp = mixid_now_evp_ + (int)evp_bar_num_;
            param_obj_.evp_label_.text = string.Format("{0}/{1}", base_arcana_data_.evp - need_evp_, base_arcana_data_.max_evp - need_evp_);
            float now_evp_bar = mixid_now_evp_ + evp_bar_num_ - need_evp_;
            float max_evp_bar = (float)base_arcana_data_.max_evp - (float)need_evp_;
            param_obj_.evp_slider_.value = now_evp_bar / max_evp_bar;
            // Played on every frame the bar moves.
            CRI.AtomAudioPlayer.Play("MIXID_ARCANA_EXP_COUNT", false, false);

            if (base_arcana_data_.evp >= base_arcana_data_.max_evp)
            {
                // At rank 5 the arcana keeps the full total even past max_evp, and the run ends.
                if (base_arcana_data_.rank == 5)
                {
                    base_arcana_data_.evp = mixid_total_evp_;
                    bar_anima_flag_ = false;
                    evp_up_flag_ = true;
                    skip_flag_ = false;
                    skip_button_.gameObject.SetActive(false);
                    return;
                }

                base_arcana_data_.evp = base_arcana_data_.max_evp;
                param_obj_.evp_label_.text = string.Format("{0}/{1}", base_arcana_data_.evp - need_evp_, base_arcana_data_.max_evp - need_evp_);

                // Ranks up again only while the base rank is below the result rank minus one; the
                // manager's RankUp runs before the entry is read again, so the new max_evp and evp
                // are picked up.
                if (base_arcana_data_.rank < result_arcana_data_.rank - 1)
                {
                    GameSystem.arcana_manager.RankUp(base_arcana_data_.suit);
                    ++base_arcana_data_.rank;
                    base_arcana_data_ = GameSystem.arcana_manager.arcana_list[base_arcana_data_.suit];
                    next_need_evp_ = base_arcana_data_.max_evp - base_arcana_data_.evp;
                    need_evp_ = GameSystem.arcana_manager.GetArcanaNeedEvp(base_arcana_data_.rank);
                    mixid_now_evp_ = base_arcana_data_.evp;
                }
                else
                {
                    base_arcana_data_.evp = mixid_total_evp_;
                    bar_anima_flag_ = false;
                    evp_up_flag_ = true;
                    skip_flag_ = false;
                    skip_button_.gameObject.SetActive(false);
                    return;
                }

                // The bar stops here without setting evp_up_flag_ and waits for
                // ArcanaEvpBarRestart to fill the next rank.
                bar_anima_flag_ = false;
                skip_flag_ = false;
                skip_button_.gameObject.SetActive(false);
            }
            else if (base_arcana_data_.evp >= mixid_total_evp_)
            {
                // Total reached below the cap: snap to the exact total and finish.
                base_arcana_data_.evp = mixid_total_evp_;
                param_obj_.evp_label_.text = string.Format("{0}/{1}", base_arcana_data_.evp - need_evp_, base_arcana_data_.max_evp - need_evp_);

                bar_anima_flag_ = false;
                evp_up_flag_ = true;
                skip_flag_ = false;
                skip_button_.gameObject.SetActive(false);
            }
        }

        void Update()
        {
            ArcanaEvpBarAnima();
        }

        //Evpバーのアニメーションスキップ
        private void SkipEvpBarAnima(int flag)
        {
            // Accepted only while skip_flag_ is set; the finish and rank-up paths clear it.
            if (skip_flag_ == false)
            {
                return;
            }

            evp_bar_eff_.SetActive(false);
            skip_flag_ = false;
            skip_button_.gameObject.SetActive(false);

            base_arcana_data_.evp = mixid_total_evp_;
            //数値補正
            evp_bar_num_ = mixid_total_evp_;
            param_obj_.evp_label_.text = string.Format("{0}/{1}", base_arcana_data_.evp - need_evp_, base_arcana_data_.max_evp - need_evp_);
            float now_evp_bar = (float)evp_bar_num_ - need_evp_;
            float max_evp_bar =  (float)base_arcana_data_.max_evp - (float)need_evp_;
            param_obj_.evp_slider_.value = now_evp_bar / max_evp_bar;


            if (base_arcana_data_.evp >= base_arcana_data_.max_evp)
            {
                evp_bar_eff_.SetActive(false);

                if (base_arcana_data_.rank == 5)
                {
                    base_arcana_data_.evp = mixid_total_evp_;
                    bar_anima_flag_ = false;
                    evp_up_flag_ = true;
                    return;
                }

                base_arcana_data_.evp = base_arcana_data_.max_evp;
                param_obj_.evp_label_.text = string.Format("{0}/{1}", base_arcana_data_.evp - need_evp_, base_arcana_data_.max_evp - need_evp_);

                // Same rank-up step as in ArcanaEvpBarAnima; afterwards the bar stays stopped
                // until ArcanaEvpBarRestart.
                if (base_arcana_data_.rank < result_arcana_data_.rank - 1)
                {
                    GameSystem.arcana_manager.RankUp(base_arcana_data_.suit);
                    ++base_arcana_data_.rank;
                    //残りもしかしたらある
                    base_arcana_data_ = GameSystem.arcana_manager.arcana_list[base_arcana_data_.suit];
                    next_need_evp_ = base_arcana_data_.max_evp - base_arcana_data_.evp;
                    need_evp_ = GameSystem.arcana_manager.GetArcanaNeedEvp(base_arcana_data_.rank);
                    mixid_now_evp_ = base_arcana_data_.evp;
                }
                else
                {
                    base_arcana_data_.evp = mixid_total_evp_;
                    bar_anima_flag_ = false;
                    evp_up_flag_ = true;
                    return;
                }

                bar_anima_flag_ = false;
            }
            else if (base_arcana_data_.evp >= mixid_total_evp_)
            {
                evp_bar_eff_.SetActive(false);

                base_arcana_data_.evp = mixid_total_evp_;
                param_obj_.evp_label_.text = string.Format("{0}/{1}", base_arcana_data_.evp - need_evp_, base_arcana_data_.max_evp - need_evp_);

                bar_anima_flag_ = false;
                evp_up_flag_ = true;
            }
        }
    }
}
