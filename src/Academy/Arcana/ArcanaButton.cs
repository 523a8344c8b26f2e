/*
 * Binds one arcana card to a pooled UI button and drives the button's rest-time gauge. Both
 * SetData overloads store a BattleArcanaData in arcana_data, pass the card to the card widget and
 * set chara_id from the suit. SetRest reads arcana_data on every call to refresh the timer, the
 * bar and the effect. LoadTexture loads the card image into load_texture_ and then calls the
 * overridable TextureLoadEnd hook. DestroyTexture and OnDestroy release that texture.
 */
using UnityEngine;
using System.Collections;
using Academy.Arcana;

namespace Academy.Arcana
{
    public class ArcanaButton : Academy.UI.ButtonTemplate
    {
        [SerializeField]
        protected ArcanaCard arcana_card_;
        public BattleArcanaBook arcana_book
        {
            get;
            set;
        }

        public BattleArcanaData arcana_data
        {
            get;
            set;
        }

        public UITexture texture_
        {
            get
            {
                return arcana_card_.arcana_tex;
            }
        }

        public ArcanaCard card
        {
            get
            {
                return arcana_card_;
            }
        }

        public int chara_id
        {
            get;
            set;
        }

        [SerializeField]
        protected GameObject rest_obj_;
        [SerializeField]
        protected UISprite rest_bar_;
        [SerializeField]
        protected GameObject rest_ef_;
        [SerializeField]
        protected UILabel rest_timer_;

        [SerializeField]
        protected UIPanel status_ui_panel_;

        Texture2D load_texture_;

        public virtual void TextureLoadEnd() { }

        public void SetData(ArcanaData arcana)
        {
            // Raw data is converted through the arcana manager using suit, rank and exp. A null
            // input yields a null arcana_data, so the null branch below leaves the button empty.
            BattleArcanaData l_arcana = arcana == null ? null : GameSystem.arcana_manager.CreateArcanaData(arcana.suit, arcana.rank, arcana.exp);

            arcana_data = l_arcana;

            if (arcana == null)
            {
                arcana_card_.SetArcanaCard(null);
                // A chara_id of -1 marks a slot with no card; otherwise chara_id takes the suit
                // value.
                chara_id = -1;
            }
            else
            {
                arcana_card_.SetArcanaCard(arcana);
                chara_id = arcana.suit;
            }
        }

        /// <summary>
        /// Works like the ArcanaData overload but stores the given object as is, with no
        /// conversion.
        /// </summary>
        public void SetData(BattleArcanaData arcana)
        {
            arcana_data = arcana;


            if (arcana == null)
            {
                arcana_card_.SetArcanaCard(null);
                chara_id = -1;
            }
            else
            {
                arcana_card_.SetArcanaCard(arcana);
                chara_id = arcana.suit;
            }
        }

        /// <summary>
        /// arcana_data must already be set, because its id gives the file name. The coroutine waits
        /// for the binder to load the file, then builds the texture from those bytes.
        /// </summary>
        IEnumerator LoadTexture()
        {
            string name = GameSystem.arcana_manager.GetArcanaCardSpriteName(arcana_data.id);

            yield return GameSystem.instance.StartCoroutine(GameSystem.binder.LoadFile(GameSystem.instance, name));
            // The previous texture is destroyed first, so repeated loads don't leave textures
            // behind.
            DestroyTexture();
            // The 0x0 size is temporary, because LoadImage resizes the texture to the image's
            // dimensions.
            load_texture_ = new Texture2D(0, 0, TextureFormat.ARGB32, false);
            load_texture_.name = "ArcanaBookIcon " + name;
            load_texture_.LoadImage(GameSystem.binder.load_files[name]);
            // The second argument frees the CPU-side copy after the upload, so the pixels can no
            // longer be read from script.
            load_texture_.Apply(true, true);
            // The loaded bytes are removed from the binder once they have been decoded.
            GameSystem.binder.RemoveFile(name);

            TextureLoadEnd();
        }

        void DestroyTexture()
        {
            if (load_texture_ != null)
            {
                Destroy(load_texture_);
                load_texture_ = null;
            }
        }

        /// <summary>
        /// Exits when no bar is wired in, and hides the rest group for an empty slot.
        /// </summary>
        public void SetRest()
        {
            if (rest_bar_ == null)
            {
                return;
            }

            float rate = 0.0f;

            if(arcana_data == null)
            {
                if(rest_obj_.activeSelf)
                {
                    rest_obj_.SetActive(false);
                }
                return;
            }
            else
            {
                if(!rest_obj_.activeSelf)
                {
                    rest_obj_.SetActive(true);
                }
            }

            int l_time = GameSystem.arcana_manager.GetRestTime(arcana_data.id);
            // The value is split as a minute count: 135 gives 15 and 2, shown as "02:15".
            int minutes = l_time % 60;
            int hours = (l_time - minutes) / 60;
            rest_timer_.text = string.Format("{0:D2}:{1:D2}", hours, minutes);

            // rate is the fill fraction: 1 minus the remaining percentage. It is exactly 1 only
            // when the percentage is 0.
            rate = 1.0f - GameSystem.arcana_manager.GetRestTimePercentage(arcana_data.id);

            // A full gauge shows the effect and hides the timer, and a partial gauge does the
            // reverse. The activeSelf checks skip redundant SetActive calls.
            if (rate == 1.0f)
            {
                if(!rest_ef_.activeSelf)
                {
                    rest_ef_.SetActive(true);
                }
                if(rest_timer_.cachedGameObject.activeSelf)
                {
                    rest_timer_.cachedGameObject.SetActive(false);
                }
                rate = 1.0f;
            }
            else
            {
                if(rest_ef_.activeSelf)
                {
                    rest_ef_.SetActive(false);
                }
                if(!rest_timer_.cachedGameObject.activeSelf)
                {
                    rest_timer_.cachedGameObject.SetActive(true);
                }
            }

            rest_bar_.fillAmount = rate;
        }

        /// <summary>
        /// Destroys the loaded texture, then clears the serialized references.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            DestroyTexture();

            arcana_card_ = null;
            rest_obj_ = null;
            rest_bar_ = null;
            rest_ef_ = null;
            status_ui_panel_ = null;
            load_texture_ = null;
        }
    }
}
