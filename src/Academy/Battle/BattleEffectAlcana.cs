/*
 * A battle effect built on an arcana button. Play shows the object, starts an iTween scale to
 * to_scale, and resets the alpha to 1. After the delay, Update lowers the alpha each frame.
 * TextureLoadEnd hides the object once the image has loaded, so it stays hidden until Play.
 */
using UnityEngine;
using System.Collections;
using Academy.Arcana;


namespace Academy.Battle
{
    public class BattleEffectAlcana : ArcanaButton
    {
        [SerializeField]
        AnimatedAlpha alpha_;

        /// <summary>
        /// alpha_time_ is the fade duration, and carrent_time_ is the time elapsed since the delay
        /// ended.
        /// </summary>
        float alpha_time_ = 0.3f;
        float carrent_time_ = 0.0f;
        float delay_time_;
        GameObject this_object_;
        public GameObject this_object
        {
            get
            {
                if (this_object_ == null)
                {
                    this_object_ = gameObject;
                }
                return this_object_;
            }
        }

        Transform this_transform_;
        public Transform this_transform
        {
            get
            {
                if (this_transform_ == null)
                {
                    this_transform_ = transform;
                }
                return this_transform_;
            }
        }

        public override void TextureLoadEnd()
        {
            base.TextureLoadEnd();
            this_object.SetActive(false);
        }

        /// <summary>
        /// Resets the texture's scale and makes both its tint and the effect's alpha fully
        /// transparent.
        /// </summary>
        public void SetColor()
        {
            texture_.transform.localScale = Vector3.one;
            texture_.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
            alpha_.alpha = 0.0f;
        }

        public void SetAlpha(float value)
        {
            alpha_.alpha = value;
        }

        /// <summary>
        /// Example: Play(0.5, 2, 0.2) waits 0.2 s, then fades to alpha 0 over 0.5 s while the tween
        /// scales to 2 over the same 0.5 s.
        /// </summary>
        public void Play(float time, float to_scale, float delay = 0.0f)
        {
            alpha_time_ = time;
            delay_time_ = delay;
            this_object.SetActive(true);
            carrent_time_ = 0.0f;
            alpha_.alpha = 1.0f;
            this_transform.localScale = Vector3.one;
            Hashtable hash = new Hashtable();
            hash.Add("x", to_scale);
            hash.Add("y", to_scale);
            hash.Add("delay", delay);
            hash.Add("time", time);
            hash.Add("islocal", true);
            hash.Add("easetype", iTween.EaseType.easeOutQuad);
            iTween.ScaleTo(this_object, hash);
        }

        void Update()
        {
            // While the delay runs, the alpha stays at 1.
            if (delay_time_ > 0.0f)
            {
                delay_time_ -= Time.deltaTime;
                return;
            }

            // The alpha keeps falling past 0. It drops below -1 once the elapsed time passes twice
            // the fade time (for 0.3 s, after 0.6 s), and then the object is hidden and its scale
            // reset.
            if (alpha_.alpha < -1.0f)
            {
                gameObject.SetActive(false);
                this_transform.localScale = Vector3.one;
            }

            carrent_time_ += Time.deltaTime;
            // With the default 0.3 s, the alpha is 0.5 after 0.15 s.
            alpha_.alpha = 1.0f - (carrent_time_ / alpha_time_);
        }
    }
}
