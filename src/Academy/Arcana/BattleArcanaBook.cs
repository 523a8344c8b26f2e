/*
 * Builds a book of arcana buttons as 4 rows of 14, giving 56 slots filled in order from the arcana
 * manager's arcana_data. SetArcanaBook records the button type, shows the slider and then builds
 * or refills the rows. CloseArcanaBook hides the rows and the slider without despawning anything.
 * Row and button objects come from the scene controller's pool through CreateObj, and AllDespawn
 * returns the buttons to it. scene_controller_ is assigned only in Start, so the pooling calls
 * need Start to have run first.
 */
using UnityEngine;
using System.Collections.Generic;
using Academy.Arcana;

namespace Academy.Arcana
{
    public class BattleArcanaBook : MonoBehaviour
    {
        const int max_line_ = 4;
        /// <summary>
        /// A slot index is row * 14 + column, so row 2, column 3 reads arcana_data[31].
        /// </summary>
        const int max_line_arcana_ = 14;

        public List<ArcanaButton> arcana_list
        {
            get
            {
                return arcana_list_;
            }
        }

        /// <summary>
        /// Element 0 is the row prefab, and each ArcanaType value cast to int picks a button
        /// prefab. Capture is 9, so the list needs at least 10 entries.
        /// </summary>
        [SerializeField]
        List<Transform> pool_item_ = new List<Transform>();

        [SerializeField]
        UIGrid line_grid_ = null;
        List<Transform> line_list_ = new List<Transform>();
        List<ArcanaButton> arcana_list_ = new List<ArcanaButton>();
        [SerializeField]
        GameObject slider_object_ = null;

        [SerializeField]
        UIAtlas atlas_ = null;
        public UIAtlas atlas
        {
            get
            {
                return atlas_;
            }
        }
        [SerializeField]
        UIAtlas atlas_death_ = null;
        public UIAtlas atlas_death
        {
            get
            {
                return atlas_death_;
            }
        }

        Academy.Common.SceneControllerBase scene_controller_;

        /// <summary>
        /// These values are indexes into pool_item_, not positions; Icon, for example, spawns
        /// pool_item_[7].
        /// </summary>
        public enum ArcanaType
        {
            Default = 4,

            Icon = 7,
            BattleSelect = 1,
            Battle = 5,
            Select = 6,
            Result = 8,
            Capture = 9,
        }

        ArcanaType arcana_type_ = ArcanaType.Default;

        /// <summary>
        /// The type is set before CreateArcanaLine because CreateArcanaList reads arcana_type_. The
        /// grid is enabled again so the rows are repositioned.
        /// </summary>
        public void SetArcanaBook(ArcanaType type)
        {
            SliderActiveSet(true);
            arcana_type_ = type;
            CreateArcanaLine();
            line_grid_.enabled = true;
        }

        /// <summary>
        /// Steps the button controller back one layer and returns the object to the pool.
        /// </summary>
        public void DetailDespawn(Transform obj)
        {
            GameSystem.button_controller.BackLayer();
            scene_controller_.PoolDespown(obj);
        }

        /// <summary>
        /// Indexes all four rows, so it expects SetArcanaBook to have built them already.
        /// </summary>
        public void CloseArcanaBook()
        {
            SliderActiveSet(false);

            for (int i = 0; i < max_line_; i++)
            {
                line_list_[i].gameObject.SetActive(false);
            }
        }

        public void SliderActiveSet(bool active)
        {
            slider_object_.SetActive(active);
        }

        void CreateArcanaLine()
        {
            // Once all rows exist, reopening shows them again. The previous buttons are returned
            // to the pool and the rows are refilled for the current type.
            if (line_list_.Count == max_line_)
            {
                AllDespawn();
                for (int i = 0; i < max_line_; i++)
                {
                    line_list_[i].gameObject.SetActive(true);
                    line_list_[i].GetComponent<UIGrid>().enabled = true;
                    CreateArcanaList(line_list_[i].transform, i);
                }
                return;
            }

            // On the first build, only the missing rows are created; existing rows are reused.
            for (int i = 0; i < max_line_; i++)
            {
                if (line_list_.Count == i)
                {
                    Transform line = CreateObj(pool_item_[0], line_grid_.transform);

                    line_list_.Add(line);		//ライン
                }
                // Each row's grid is re-enabled so its new children get laid out.
                line_list_[i].GetComponent<UIGrid>().enabled = true;
                CreateArcanaList(line_list_[i].transform, i);
            }
        }

        void CreateArcanaList(Transform parent, int line_count = 0)
        {
            // The row number becomes the offset of its first slot in arcana_data.
            line_count *= max_line_arcana_;

            for (int i = 0; i < max_line_arcana_; i++)
            {
                Transform arcana = CreateArcana(arcana_type_, parent);
                ArcanaButton arcana_button = arcana.GetComponent<ArcanaButton>();
                arcana_button.arcana_book = this;
                // arcana_data must have at least 56 entries, because the index reaches 55 on the
                // last row.
                arcana_button.SetData(GameSystem.arcana_manager.arcana_data[i + line_count]);

                arcana_list_.Add(arcana_button);
            }
        }

        /// <summary>
        /// When parent is null, the button is placed under this book.
        /// </summary>
        public Transform CreateArcana(ArcanaType icon_type = ArcanaType.Default, Transform parent = null)
        {
            if (parent == null)
            {
                parent = transform;
            }

            var arcana = CreateObj(pool_item_[(int)icon_type], parent);
            return arcana;
        }

        /// <summary>
        /// Returns the buttons to the pool and empties arcana_list_.
        /// </summary>
        public void AllDespawn()
        {
            foreach (var arcana in arcana_list_)
            {
                scene_controller_.PoolDespown(arcana.transform);
            }
            arcana_list_.Clear();
        }

        /// <summary>
        /// Takes an object from the pool, reparents it and resets its local scale to one, so a
        /// reused object doesn't keep an earlier scale.
        /// </summary>
        Transform CreateObj(Transform create_obj, Transform parent_obj = null)
        {
            if (parent_obj == null)
            {
                parent_obj = transform;
            }

            var obj = scene_controller_.PoolObjectCreate(create_obj);
            obj.parent = parent_obj;
            obj.localScale = Vector3.one;
            return obj;
        }

        void Start()
        {
            scene_controller_ = GameSystem.scene_controller;
        }
    }
}
