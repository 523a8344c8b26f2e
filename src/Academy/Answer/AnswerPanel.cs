/*
 * Shows the question header, meaning its title, index number and category artwork, and provides
 * the list transform and grid that AnswerManager fills with answer items. It also loads two
 * textures through binders. The background file comes from a serialized tag and loads while the
 * panel is invisible. The TEACHER_JEAN texture loads whenever the jyan binder is shown, and its
 * load is cancelled when the binder is hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Academy.GameData;
using Academy.Common;

namespace Academy.Answer
{
    public class AnswerPanel : MonoBehaviour
    {
        [SerializeField]
        UILabel question_label_;
        [SerializeField]
        UISprite category_sprite_;
        [SerializeField]
        UISprite category_line_;

        [SerializeField]
        SpriteNumber index_sprite_num_;

        [SerializeField]
        UILabel jyan_label_;
        [SerializeField]
        SetBinderTexture jyan_binder_;

        [SerializeField]
        Transform answer_list_trans_;

        [SerializeField]
        UIGrid ui_grid_;

        [SerializeField]
        BinderFile binders_;

        /// <summary>
        /// Pairs a TextureList tag, which resolves to a file name, with the binder that displays
        /// that file.
        /// </summary>
        [System.Serializable]
        struct BinderFile
        {
            public string tag_;
            public SetBinderTexture binder_;
        }

        [SerializeField]
        UIPanel ui_panel_;

        ProphecyData question_data_;

        IEnumerator loading_;

        const float cell_width_ = 280;
        const float cell_height_ = 110;

        public Transform answer_list_trans { get { return answer_list_trans_ ; } }

        public void Initialize(ProphecyData data)
        {
            jyan_label_.text = GameTextBank.GameTextList.GetTable("AnswerOn", "ANSWERON_JAN_TEXT_02").text;
            question_data_ = data;
            // The title is wrapped in NGUI colour markup.
            question_label_.text = "[000000]" + question_data_.test_title + "[-]";
            index_sprite_num_.SetNum(question_data_.index);
            // Category numbers start at 1 while sprite suffixes start at 0; category 3, for
            // example, selects "prophecytest_genre_02".
            category_line_.spriteName = "prophecytest_bar2_0" + (question_data_.category - 1).ToString();
            category_sprite_.spriteName = "prophecytest_genre_0" + (question_data_.category - 1).ToString();
            category_sprite_.MakePixelPerfect();
        }

        public void AnswerPanelActiveSet(bool active)
        {
            gameObject.SetActive(active);
        }

        public void AnswerPanelJyanActiveSet(bool active)
        {
            jyan_binder_.gameObject.SetActive(active);
            // Showing starts a new load that waits for the binder to be active. Hiding stops a
            // load that is still in progress.
            if (active)
                StartCoroutine(LoadTexture());
            else if (loading_ != null)
            {
                StopCoroutine(loading_);
                loading_ = null;
            }
        }

        /// <summary>
        /// Coroutines need an active object, so the panel is enabled with alpha 0 during the load,
        /// then made opaque and hidden again.
        /// </summary>
        public IEnumerator LoadBackTexture()
        {
            gameObject.SetActive(true);
            ui_panel_.alpha = 0;
            var filename = TextureList.GetFileName(binders_.tag_);
            yield return StartCoroutine(binders_.binder_.LoadTexture(filename, (p)=> p.Apply()));
            ui_panel_.alpha = 1;
            gameObject.SetActive(false);
        }

        IEnumerator LoadTexture()
        {
            do
            {
                yield return 0;
            } while (!jyan_binder_.gameObject.activeSelf);
            // A load already in progress is stopped before the new one starts, so only one load
            // writes to the binder.
            if (loading_ != null)
            {
                StopCoroutine(loading_);
                loading_ = null;
            }
            loading_ = jyan_binder_.LoadTexture(
                TextureList.GetFileName("TEACHER_JEAN"), 
                (p) => p.Apply()
                );
            yield return StartCoroutine(loading_);
            loading_ = null;
        }

        public void JyanSlideInAnima()
        {
        }

        /// <summary>
        /// Eight items fall into two columns of four, each cell 280 by 110.
        /// </summary>
        public void AnswerListGridSet()
        {
            ui_grid_.cellWidth = cell_width_;
            ui_grid_.cellHeight = cell_height_;
            ui_grid_.arrangement = UIGrid.Arrangement.Vertical;
            ui_grid_.maxPerLine = 4;
            ui_grid_.Reposition();
        }
    }
    
}
