/*
 * Updates the summon start screen's description area: it switches between the Oracle and Artemis
 * description panels and sets two counters from the user's item data. SetSummonCounter shows how
 * many times the held amethyst divides by 500, capped at 10, and SetMoonShardNum shows the moon
 * shard count with warning styling at or above WarningMoonShardBorder.
 */
using PathologicalGames;
using UnityEngine;
using Academy.Common;
using Academy.Arcana;

// サモンページの説明表示

namespace Academy.Summon
{
    /// <summary>
    /// サモン初期画面の説明表示の管理・処理を行うクラス
    /// </summary>
    public class SummonDescriptions : MonoBehaviour
    {
		const int WarningMoonShardBorder = 900;
		
		[SerializeField]
    	private GameObject other_sp_description_;
    	[SerializeField]
    	private SpriteNumber possible_summon_counter_;
    	[SerializeField]
    	private GameObject artemis_description_;
    	[SerializeField]
    	private SpriteNumber moon_shard_num_;
		[SerializeField]
		private GameObject moon_limit_balloon_;

        /// <summary>
        /// オラクルサモン初期画面表示
        /// </summary>
        public void ShowOracleUI()
        {
          other_sp_description_.SetActive(true);
          artemis_description_.SetActive(false);
        }

        /// <summary>
        /// Artemisサモン初期画面表示
        /// </summary>
        public void ShowArtemisUI()
        {
          other_sp_description_.SetActive(false);
          artemis_description_.SetActive(true);
        }

        /// <summary>
        /// カウンターのテクスチャをセット
        /// </summary>
        public void SetSummonCounter()
        {
          // Integer division drops the remainder: 2600 amethyst gives 5, and 6000 gives 12, which
          // is then capped to 10.
          int tmp_num = GameSystem.user.item_data.amethyst / 500;

          if (tmp_num >= 10)
          {
            tmp_num = 10;
          }

          // With 0 or 1 the counter's parent object is hidden; nothing in this method activates it
          // again.
          if (tmp_num <= 1)
          {
            possible_summon_counter_.transform.parent.gameObject.SetActive(false);
          }
          else
          {
            possible_summon_counter_.SetNum(tmp_num);
          }         
        }
        
        /// <summary>
        /// 恒星の数を表示
        /// </summary>
        public void SetMoonShardNum()
        {
          // At 900 or more the number uses the other sprite name and the limit balloon is shown;
          // below that the normal sprite name is used and the balloon is hidden.
          if (GameSystem.user.item_data.moon_shard >= WarningMoonShardBorder) 
          {
            moon_shard_num_.SetSpriteName("summon_info_num_03_0");
			moon_limit_balloon_.SetActive(true);
          }
          else 
          {
            moon_shard_num_.SetSpriteName("summon_info_num_0");
			moon_limit_balloon_.SetActive(false);
          }
          moon_shard_num_.SetNum(GameSystem.user.item_data.moon_shard);
        }

        void OnDestroy()
        {
          other_sp_description_ = null;
          possible_summon_counter_ = null;
          artemis_description_ = null;
          moon_shard_num_ = null;
		  moon_limit_balloon_ = null;
        }
    }
}
