/*
 * Shows the daily fortune card in a pooled popup object when today's fortune data is present. Open
 * creates the object hidden, wires its close action to Close, and starts a coroutine that loads
 * the card image, fills in the text and then shows the object. is_finish is false only while the
 * popup is open, so callers can poll it. With no fortune data, Open finishes at once.
 */
using Academy;
using Academy.Common;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Academy.DailyDivination
{
	/// <summary>
	/// DailyDivination.
	/// </summary>
	public class DailyDivination
	{

		/// <summary>
		/// 終了したかどうか.
		/// </summary>
		public bool is_finish{ get; set; }

		/// <summary>
		/// 生成するプレハブのデータ.
		/// </summary>
		public Transform create_prefab_{ get; set; }

		/// <summary>
		/// 奥行き.
		/// </summary>
		private int depth_;

		/// <summary>
		/// 表示オブジェクト.
		/// </summary>
		private DailyDivinationObject divination_obj_;

		private int id_;

		public void SetDepth( int depth )
		{
			// A depth set before the object exists is kept here and applied when Display fills the
			// object in.
			depth_ = depth;

			if ( divination_obj_ != null )
			{
				divination_obj_.SetPanelDepth( depth );
			}
		}

		public void Open()
		{
			if ( AppGameData.temporary.daily_fortune != null )
			{
				is_finish = false;
			
				//Close時にBackで帰ってこれるように追加
				GameSystem.button_controller.NextLayer();
				// オブジェクト生成.
				Transform create_obj = GameSystem.scene_controller.PoolObjectCreate( create_prefab_ );
				create_obj.localScale = Vector3.one;

				divination_obj_ = create_obj.GetComponent<DailyDivinationObject>();
				divination_obj_.Preparation();
				divination_obj_.push_close = Close;
				// Hidden until the card texture has loaded in Display.
				divination_obj_.gameObject.SetActive( false );

				GameSystem.scene_controller.StartCoroutine( Display() );
			}
            else
            {
                is_finish = true;
				divination_obj_ = null;
            }
		}

		/// <summary>
		/// 表示処理.
		/// ここでカード画像を変えているので、秒数待つ系はここに置いちゃ駄目.
		/// </summary>
		/// <returns></returns>
		private IEnumerator Display()
		{
			// カードのIDを求める.
			id_ = AppGameData.temporary.daily_fortune.id - AppGameData.temporary.daily_fortune.position - 1;
			// Both positions of a card give the same id. For example, id 9 at position 0 gives (9
			// - 0 - 1) / 2 = 4, and id 10 at position 1 gives (10 - 1 - 1) / 2 = 4.
			id_ /= 2;

			// カードの読み込み
			yield return GameSystem.scene_controller.StartCoroutine( divination_obj_.LoadCard( id_, GameSystem.scene_controller ) );

			// オブジェクトを表示.
			divination_obj_.gameObject.SetActive( true );

			string name = AppGameData.temporary.daily_fortune.number + " " + AppGameData.temporary.daily_fortune.arcanaName;
			// Position 1 labels the card as reversed, and any other value labels it upright.
			if( AppGameData.temporary.daily_fortune.position == 1 )
			{
				name += "\n(逆位置)";
			}
			else
			{
				name += "\n(正位置)";
			}

			int bonus_num = 0;
			// Reward ranks below 7 give bonus 0, ranks 7 to 11 give 1, and ranks of 12 or more
			// give 2. For example, rank 9 selects "fortune_bonus_01".
			if( AppGameData.temporary.daily_fortune.rewardRank >= 7
			 && AppGameData.temporary.daily_fortune.rewardRank <= 11 )
			{
				bonus_num = 1;
			}
			else if( AppGameData.temporary.daily_fortune.rewardRank >= 12 )
			{
				bonus_num = 2;
			}

			string bonus_name = string.Format( "fortune_bonus_0{0}", bonus_num );
			divination_obj_.SetData
			(
				AppGameData.temporary.daily_fortune.detail,
				AppGameData.temporary.daily_fortune.poComment,
				id_,
				AppGameData.temporary.daily_fortune.position,
				name,
				bonus_name
			);
			divination_obj_.SetPanelDepth( depth_ );
		}

		private void Close()
		{
			is_finish = true;
			if( divination_obj_ != null )
			{
				GameSystem.scene_controller.PoolDespown( divination_obj_.transform );
			}
			// Cleared so that a later SetDepth does not touch a despawned object.
			divination_obj_ = null;
		}
	}
}
