/*
 * Owns the contest screen's vote list, confirmation popup and vote reward button, and loads two
 * textures into materials. Setup runs as a coroutine. It wires the reward button to the controller
 * and initializes VoteArcanaList. It then waits until that list's texture loading has finished and
 * its card list is hidden again. Finally it loads the book and list-number images through
 * GameSystem.binder, one after the other, and assigns them. The created textures belong to this
 * object and are destroyed in Clear or OnDestroy.
 */
using UnityEngine;
using System.Collections;

namespace Academy.SpecialEvent {
    public class SpecialEventContestObject : MonoBehaviour {

        [SerializeField]
        private VoteArcanaList main_arcana_list_;
        [SerializeField]
        private SpecialEventVoteConfirmPop vote_pop_;
        [SerializeField]
        private Academy.UI.DecisionButton vote_reward_button_;
        [SerializeField]
        private Material material_book_;
        [SerializeField]
        private Material material_list_;

        private SpecialEventController controller_;
        private Texture2D texture_book_;
        private Texture2D texture_list_;

        public VoteArcanaList arcana_list
        {
            get { return main_arcana_list_; }
        }

        public SpecialEventVoteConfirmPop vote_pop
        {
            get { return vote_pop_; }
        }

        public void OpenPop(string name_text, string vote_text) {
            // A null name hides the popup, but SetData is still called with the given texts.
            vote_pop_.gameObject.SetActive(name_text != null);
            vote_pop_.SetData(name_text, vote_text);
        }

        public void SetActiveVoteRewardButton(bool active, bool layer) {
            // Layer handling runs before the button is shown or hidden: ResetLayer for true,
            // OutLayer for false.
            if (layer) {
                vote_reward_button_.ResetLayer();
            }
            else {
                vote_reward_button_.OutLayer();
            }
            vote_reward_button_.gameObject.SetActive(active);
        }

        public IEnumerator Setup(MonoBehaviour mono, SpecialEventController controller) {
            controller_ = controller;
            vote_pop_.gameObject.SetActive(false);
            vote_reward_button_.SetDelegate(OnVoteRewardButton);
            vote_reward_button_.gameObject.SetActive(false);

            main_arcana_list_.Initialize(controller_);

            // VoteArcanaList.LoadTexture activates the card list and deactivates it at the end, so
            // this loop lasts until that coroutine has finished as well as until every binder
            // reports End.
            while (main_arcana_list_.is_busy || main_arcana_list_.vote_arcana_list.gameObject.activeSelf) {
                yield return 0;
            }

            // A 1x1 texture is created first; LoadImage resizes it to the decoded image.
            texture_book_ = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            string file_name = TextureList.GetFileName("ARCANA_BOOK");
            yield return mono.StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
            // The loaded bytes are read from binder.load_files by file name and then removed from
            // the binder's store.
            texture_book_.LoadImage(GameSystem.binder.load_files[file_name]);
            GameSystem.binder.RemoveFile(file_name);

            material_book_.mainTexture = texture_book_;


            texture_list_ = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            file_name = TextureList.GetFileName("ARCANA_LIST_NUMBER");
            yield return mono.StartCoroutine(GameSystem.binder.LoadFile(this, file_name));
            texture_list_.LoadImage(GameSystem.binder.load_files[file_name]);
            GameSystem.binder.RemoveFile(file_name);

            material_list_.mainTexture = texture_list_;

            yield return 0;
        }

        /// <summary>
        /// Destroys the textures and drops most references; the controller and the reward button
        /// delegate are released only in OnDestroy.
        /// </summary>
        public void Clear() {
            if (texture_book_ != null) {
                Destroy(texture_book_);
            }
            if (texture_list_ != null) {
                Destroy(texture_list_);
            }
            main_arcana_list_ = null;
            vote_pop_ = null;
            material_book_ = null;
            material_list_ = null;
            texture_book_ = null;
            texture_list_ = null;
        }

        /// <summary>
        /// f is the reward button's return flag, forwarded to the controller unchanged after the
        /// button leaves its layer.
        /// </summary>
        private void OnVoteRewardButton(int f) {
            vote_reward_button_.OutLayer();
            controller_.OnVoteSpRewardDicisionIcon(f);
        }

        private void OnDestroy() {
            if (texture_book_ != null) {
                Destroy(texture_book_);
            }
            if (texture_list_ != null) {
                Destroy(texture_list_);
            }
            vote_reward_button_.DelegateClear();
            texture_book_ = null;
            texture_list_ = null;

            main_arcana_list_ = null;
            vote_pop_ = null;
            vote_reward_button_ = null;
            material_book_ = null;
            material_list_ = null;
            controller_ = null;
        }
    }
}
