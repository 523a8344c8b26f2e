/*
 * Runs a character introduction scene on top of the story manager base. Initialize stores the
 * scene controller. SetupCoroutine then runs the base setup, gathers the AdvCharacter components
 * under the controller's character root in id order, and waits until the resource list for the
 * static category id has been handled. OnCompleteDownloadList turns story/character resource codes
 * into sprite names and loads one per character slot. It then hides unused slots, greys out locked
 * characters and places the rest using a serialized x-position table picked by how many were
 * loaded. SetId must set the category before the scene starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Academy.Story;
using Academy.Story.BaseClass;

namespace Academy.Introduce {
    // 人物紹介のシーン管理クラス.
    public class IntroduceManager : StoryManagerBase {
        public enum CharacterColor {
            kCharacterColorActive = 0,
            kCharacterColorSilhouette,
        }
        [System.Serializable]
        private struct PosList {
            /// <summary>
            /// One layout of x positions, indexed by on-screen order; entry n of characters_ is
            /// used when n+1 characters are loaded.
            /// </summary>
            public List<float> pos_x_;
        };
        [SerializeField] private List<PosList> characters_;
        public List<AdvCharacter> character_list { get { return this.character_list_; } }
        public Color color_active { get { return Color.white; } }
        public Color color_silhouette { get { return new Color(0.2f, 0.2f, 0.2f); } }
        /// <summary>
        /// First resource code that contains story/background, or null when the list has none.
        /// </summary>
        public string back_ground_name { get { return this.resource_code_list.Find(s => s.Contains("story/background")); } }

        private IntroduceSceneController scene_controller_;
        private List<AdvCharacter> character_list_;
        private bool on_complete_;

        /// <summary>
        /// Static, so the value set by SetId outlives the previous scene; zero or below means no
        /// category, and the download is skipped.
        /// </summary>
        private static int category_id_ = -1;       // 選択オブジェクトのカテゴリID

        // 初期化.
        public void Initialize(IntroduceSceneController ctrl) {
            this.Initialize();
            this.scene_controller_ = ctrl;
            this.character_list_ = new List<AdvCharacter>();
            
            Debug.Log("Introduce : No." + category_id_);
        }

        public override IEnumerator SetupCoroutine() {
            yield return StartCoroutine(base.SetupCoroutine());
            this.scene_controller_.characters_root_transform.GetComponentsInChildren<AdvCharacter>(true, this.character_list_);
            this.character_list_.RemoveAll(item => item == null);
            // Ascending id order decides which resource name each slot receives in
            // OnCompleteDownloadList.
            this.character_list_.Sort((a, b) => {
                return a.id - b.id;
            });
            yield return StartCoroutine(SetupCharacters());

            // on_complete_ is set only at the end of OnCompleteDownloadList, so setup does not
            // finish until every sprite has loaded and been positioned.
            while (this.on_complete_ == false) {
                yield return null;
            }

            if (this.font_type_manager_ != null) {
                this.font_type_manager.Refresh();
            }            
        }
        public override void Final() {
            base.Final();
            this.character_list_.Clear();
        }

        // キャラクターの色設定
        public void SetCharacterColorType(string character_name, CharacterColor type) {
            // Matches the name given to the object in OnCompleteDownloadList, which is the
            // resource name without its path and extension.
            AdvCharacter character = this.character_list_.Find(c => c.name == character_name);
            
            switch (type) {
            case CharacterColor.kCharacterColorActive: character.SetColor(this.color_active); break;
            case CharacterColor.kCharacterColorSilhouette: character.SetColor(this.color_silhouette); break;
            }
        }

        public IEnumerator SetColorCoroutine(AdvCharacter target, float change_time, Color to_color) {
            // Waits until the character is not busy and has a sprite, so from_color is read from
            // the loaded sprite.
            while(target.busy || !target.exist_sprite) {
                yield return 0;
            }
            float elapse_time = 0.0f;
            Color from_color = target.sprite_color;
            Color amount_color = to_color - from_color;
            while (elapse_time <= change_time) {
                // Linear blend: with change_time 0.5 and 0.25 s elapsed, rate is 0.5 and the color
                // sits halfway between the two.
                float rate = Mathf.Min(elapse_time / change_time, 1.0f);
                Color elapse_color = from_color + amount_color * rate;
                target.SetColor(elapse_color);
                elapse_time += Time.deltaTime;
                yield return null;
            }
            target.SetColor(to_color);
        }

        // #のキャラクターが開放されているか
        public bool IsUnlockCharacter(int character_id) {
            return AppGameData.temporary.open_character_introduce_list_.Contains(character_id);
        }

        private IEnumerator SetupCharacters() {
            this.on_complete_ = false;
            // Without a category all slots are hidden and nothing is downloaded, but
            // OnCompleteDownloadList still runs so on_complete_ gets set.
            if (category_id_ <= 0) {
                // 該当カテゴリが無ければ非アクティブにして終了
                for (int i = 0; i < character_list_.Count; ++i) {
                    AdvCharacter character = this.character_list_[i];
                    character.gameObject.SetActive(false);
                }
                yield return StartCoroutine(this.OnCompleteDownloadList());
                yield break;
            }
            // Two-digit zero padding: category 3 gives introduce_03, and category 12 gives
            // introduce_12.
            string file_name = String.Format("introduce_{0:00}", category_id_);
            yield return StartCoroutine(this.DownloadList(file_name, this.OnCompleteDownloadList()));
        }      
        public IEnumerator OnCompleteDownloadList() {
            this.scene_controller_.loading_animation.visible_progress_icon = false;
            List<string> name_list = this.resource_code_list.FindAll(s => s.Contains("story/character"));
            name_list = name_list.ConvertAll(s => s.Replace("story/character/", string.Empty).Replace(".cpk", string.Empty));

            // Keeps only the player sprite matching the user's sex; any value other than 1 removes
            // the male entry.
            if(GameSystem.user.parameter.sex == 1) { // 1:male 2:female
                name_list.Remove("player_female");
            }else {
                name_list.Remove("player_male");
            }
            Debug.Log(name_list.Count);

            int chara_count = 0;
            for (int i = 0; i < character_list_.Count; ++i) {
                AdvCharacter character = this.character_list_[i];
                // Names are handed out in list order to slots in id order; slots beyond the name
                // count are hidden.
                if (i < name_list.Count) {
                    character.LoadSprite(name_list[i], character.id, true);
                    while (character.exist_sprite == false) {
                        yield return null;
                    }
                    character.name = name_list[i];
                    ++chara_count;
                } else {
                    character.gameObject.SetActive(false);
                }
            }
            
            int index = 0;
            foreach (AdvCharacter character in this.character_list_) {
                if (character.gameObject.activeSelf == false) {continue;}
                bool unlock = this.IsUnlockCharacter(character.character_id);
                if (!unlock) {
                    character.SetColor(this.color_silhouette);
                }
                Vector3 pos = character.transform.localPosition;
                // The row is chosen by the number of loaded characters and the column by position
                // among active slots. For example, with three loaded, the active slots take
                // characters_[2].pos_x_[0], [1] and [2].
                pos.x = characters_[chara_count - 1].pos_x_[index];
                character.transform.localPosition = pos;
                ++index;
            }

            yield return null;
            this.on_complete_ = true;
        }

        public static int category_id { get { return category_id_; } }
        public static void SetId(int id) { category_id_ = id; }
    }
}
