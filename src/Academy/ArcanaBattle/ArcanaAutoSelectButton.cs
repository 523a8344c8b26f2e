/*
 * Auto-mode arcana picker. SetData stores the BattleArcanaSelect and the suit list, then spawns up
 * to four pooled card buttons under the grid, each filled from the arcana_data entry its suit
 * indexes. Update refreshes every spawned card's rest display each frame. Click is ignored while
 * cards are loading; otherwise it turns all stored suits into arcana data, hands that list to the
 * selector and starts its DeckDecision coroutine. The battle property must be set before SetData,
 * because card creation draws from its pool.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Academy;
using Academy.Arcana;
using static Academy.ArcanaBattle.ArcanaObject;
using Academy.Skill;
using Academy.UI;

namespace Academy.ArcanaBattle
{
    /// <summary>
    /// アルカナバトル オート用選択.
    /// </summary>
    public class ArcanaAutoSelectButton : ButtonTemplate
    {
        #region Field.

        /// <summary>
        /// 表示するスート数.
        /// </summary>
        private const int select_num_ = 4;

        /// <summary>
        /// 表示位置計算.
        /// </summary>
		[SerializeField]
        private UIGrid grid_;

        /// <summary>
        /// 生成するプレハブ類.
        /// </summary>
        [System.Serializable]
        private class CreatePrefab
        {
            public Transform arcana_card;

            public CreatePrefab() { }
        }

        /// <summary>
        /// 生成するプレハブ.
        /// </summary>
        [SerializeField]
        private CreatePrefab create_prefab_;

        /// <summary>
        /// 選択用アルカナボタン群.
        /// </summary>
		[SerializeField]
		private List<ArcanaBattleSelectButton> arcanas_ = new List<ArcanaBattleSelectButton>();

        /// <summary>
        /// 選択スート.
        /// </summary>
        private List<BattleArcanaData> select_arcana_list_ = new List<BattleArcanaData>();

        /// <summary>
        /// 選択済みのスート.
        /// </summary>
        private List<int> select_arcana_suit_ = new List<int>();

        /// <summary>
        /// アルカナバトルコントローラー参照.
        /// </summary>
        public ArcanaBattleController battle{ get; set; }

        /// <summary>
        /// アルカナ選択スクリプト参照.
        /// </summary>
        private BattleArcanaSelect arcana_select_;
            
        #endregion.

      
        #region ButtonTemplateProperty.
        /// <summary>
        /// Click houndler.
		/// 上記で用意したスートを更新して送る
        /// </summary>
        public override void Click()
        {
			//ロード中だったら選択できない
			if(arcana_select_.is_card_loading) return;

			// The list is rebuilt on every click so that repeated clicks don't append duplicates;
			// the selector receives this same list object, not a copy.
			select_arcana_list_.Clear ();
			for(int i = 0; i < select_arcana_suit_.Count; i++)
            {
				// Every stored suit is sent, including any beyond the four cards shown, and each
				// suit value is used directly as an index into arcana_data.
				select_arcana_list_.Add(GameSystem.arcana_manager.arcana_data[select_arcana_suit_[i]]);
			}

			arcana_select_.select_arcana_list = select_arcana_list_;
			StartCoroutine(arcana_select_.DeckDecision());
		}
		#endregion.

		/// <summary>
		/// BattleArcanaSelectからのデータ初期化
		/// </summary>
		/// <param name="arcana_select">Rule.</param>
		public void SetData (BattleArcanaSelect arcana_select, List<int> suits)
        {
			arcana_select_ = arcana_select;
            // The list is kept by reference, so the Clear in OnDestroy also empties the list the
            // caller passed in.
            select_arcana_suit_ = suits;

			SetArcanaIcon ();
		}

        /// <summary>
        /// 生成したカードを動かないように.
        /// </summary>
        /// <param name="is_lock">If set to <c>true</c> is lock.</param>
        public void SelectButtonLock(bool is_lock)
        {
            //グレー化するために生成した自由形カードを動作させない．
            for (int i = 0; i < arcanas_.Count; i++)
            {
                // The lock reaches only cards already created by SetData; calling this earlier has
                // no effect.
                arcanas_[i].button_lock = is_lock;
            }
        }

        #region GenerationFunction.

        /// <summary>
        /// カードを生成.
        /// </summary>
        void SetArcanaIcon()
        {
            for (int i = 0; i < select_arcana_suit_.Count; i++)
            {
                Transform card = battle.PoolObjectCreate(create_prefab_.arcana_card);
                card.parent = grid_.transform;
                // The card is reparented under the grid and its local scale is then reset, because
                // Unity's parent setter preserves world scale, which can leave a local scale other
                // than one.
                card.localScale = Vector3.one;

                ArcanaBattleSelectButton arcana_battle_select = card.GetComponent<ArcanaBattleSelectButton>();
                arcana_battle_select.is_auto = true;
				arcana_battle_select.SetData ();
				arcana_battle_select.SetRest ();
				arcana_battle_select.SetData (GameSystem.arcana_manager.arcana_data[select_arcana_suit_[i]]);

				arcanas_.Add(arcana_battle_select);

                // The loop stops after select_num_ cards. With six suits, indices 0 to 3 are added
                // and the loop breaks at i = 3, so only four cards appear.
                if (i >= select_num_ - 1)
                {
                    break;
                }
            }

            //UIの表に自由形カードを格納する
            grid_.enabled = true;
        }
        

        /// <summary>
        /// 休息の残り時間表示.
        /// </summary>
        void Update()
        {
			// Each card's rest time is re-read every frame so its countdown stays current.
			for(int i = 0; i < arcanas_.Count; i++)
			{
				arcanas_[i].SetRest();
			}			
        }
        #endregion.

        #region Unity4.6.Event.
        /// <summary>
        /// less OnDestroy.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnEnable();
            grid_ = null;
            create_prefab_ = null;
			arcanas_.Clear ();
			arcana_select_ = null;
			select_arcana_list_.Clear ();
			select_arcana_suit_.Clear ();
        }
        #endregion.
    }
}
