using UnityEngine;

namespace Academy
{
	namespace Equipment
	{
		/// <summary>
		/// Fields shared by every equipment entry; category is mapped to an avatar category in the
		/// outfit screen.
		/// </summary>
		public class EquipmentBaseData
		{
			// 名前
			public string name;

			// 装備カテゴリー
			public int category;

			// ID
			public int id;

			// 装備箇所
			public int equip_category;

			// 色情報
			public int color;

			public EquipmentBaseData() { }
		}

		/// <summary>
		/// Full item record; mp, agi, propecy and protection are the stats compared on the outfit
		/// screen.
		/// </summary>
		public class EquipmentData : EquipmentBaseData
		{
			// 装備ID
			public int equip_id;

			// 性別
			public int sex;

			// 成長タイプ
			public int growth_type;

			// レベル
			public int level;

			// 魔力
			public int mp;

			// 予知
			public int propecy;

			// 防御
			public int protection;

			// 敏捷
			public int agi;

			// スキル
			public int skill;

			// ゴールド価格
			public int gold_buy;

			// ポイント価格
			public int amethyst_buy;

			// 売却価格
			public int sell;

			// 未発売
			public int soldout;

			// 説明文
			public string description;

			// NEWマーク
			public bool is_new;

			// 購入時の数量
			public int quantity;

			// 装備にあるスキルID
			public int skill_id;
		}
	}
}
