/*
 * Scene controller for the record screen. Initialize creates its pool, activates the record
 * manager and instantiates the character detail prefab. It then passes itself to
 * MyRecordManager.Initialize, which builds the pages. The remaining members expose serialized
 * references and switch the background alpha.
 */
using UnityEngine;
using Academy.Common;
using Academy.CharacterDetail;
using Academy.UI;

namespace Academy.MyRecord
{
	/// <summary>
	/// 自分の記録controller.
	/// </summary>
	public class MyRecordController : SceneControllerBase
	{
        [SerializeField]
        private MyRecordManager manager_;
        public MyRecordManager myrecord_manager_
        {
            get { return manager_; }
        }

        [SerializeField]
        private MyRecordState state_;
        public MyRecordState state
        {
            get { return state_; }
        }

        [SerializeField]
        private UITexture bg_texture_;

        /// <summary>
        /// The character_detail_controller.
        /// </summary>
        [SerializeField]
        private CharacterDetailController character_detail_controller_prefab_;
        /// <summary>
        /// Gets the character_detail_controller.
        /// </summary>
        /// <value>The character_detail_controller.</value>
        public CharacterDetailController character_detail_controller { get; private set; }

        /// <summary>
        /// The reward_button.
        /// </summary>
        [SerializeField]
        private DecisionButton reward_button_;
        public DecisionButton reward_button
        {
            get { return reward_button_; }
        }

        /// <summary>
        /// The reward_button_moves.
        /// </summary>
        [SerializeField]
        MoveCurveAnimation reward_button_move_;
        public MoveCurveAnimation reward_button_move
        {
            get { return reward_button_move_; }
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        public override void Initialize()
        {
            PoolCreate("MyRecordsManager", this.gameObject, false);
            manager_.gameObject.SetActive(true);
            // The detail controller is created and initialized before the manager, so it already
            // exists when manager_.Initialize runs.
            character_detail_controller = CreateObject(character_detail_controller_prefab_, transform);
            character_detail_controller.Initialize();
            manager_.transform.localScale = Vector3.one;
            manager_.Initialize(this);
        }

        /// <summary>
        /// 背景の透明度をいじる.
        /// </summary>
        public void ChangeBg(bool in_active)
        {
            // The background is either fully opaque or fully hidden, never partly faded.
            if (in_active)
            {
                bg_texture_.alpha = 1;
            }
            else
            {
                bg_texture_.alpha = 0;
            }
        }

        T CreateObject<T>(T prefab, Transform root) where T : MonoBehaviour
        {
            // Instantiate returns an Object, and the as-cast gives the clone back typed as T.
            T obj = Instantiate(prefab) as T;
            // Setting parent keeps the world transform, so localScale is forced back to one to
            // undo the scale change from reparenting under root.
            obj.transform.parent = root;
            obj.transform.localScale = Vector3.one;
            return obj;
        }
	}
}
