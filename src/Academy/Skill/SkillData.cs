using UnityEngine;

namespace Academy.Skill
{
	[System.Serializable]
	public class SkillData
	{
		// ID
		public int id;						
		//実際の名前
		public string name = string.Empty;
		// 内容
		public string description = string.Empty;
		// 消費MP
		public int mp;
		// タイプ
		public int type;
		// 効果値
		public int value;
		// 効果値最小値
		public int min_value;
		// 効果値最大値
		public int max_value;
		// 発動確率
		public int probability;
		// 行動回数
		public int attack_count;
		// ターゲット 0:敵単体 1:無し 2:敵全体 3:無しランダム 4:味方単体 5:無し 6:味方全体 7:無しランダム 8:ターゲット数ランダム敵・ランダム味方
		public int target;
		// 継続ターン
		public int turn;
		// 継続ターン最小
		public int min_turn;
		// 継続ターン最大
		public int max_turn;
		// ターン回復無効フラグ
		public bool def_no;
		// 攻撃属性
		public bool physics_attack;
		public bool magic_attack;
		public bool coin_attack;
		public bool none_attr_attack;
		public bool normal_attack;
		// 行動タイプ ターゲット用
		public bool buff_only;
		public bool target_ally;
		public bool target_mine_onry;
		public bool target_other_onry;
		// ソートID
		public int sort_id;

		///effectのジャンプ用のindext
		public int barrier_id;

		//星の大きさ
		public int color;

		/// <summary>
		/// Defaults to 100 when not assigned.
		/// </summary>
		public int damage_swing = 100;

		//アイテム消えてもスキル持ってる用
		public bool playerItem=false;
		//スキルアイテム用
		public int playerItemID=-1;
		/// <summary>
		/// playerItemID starts at -1 and playerItemCount at 0 until they are assigned.
		/// </summary>
		public int playerItemCount=0;

		/// <summary>
		/// Every field is a value type or a string, so the shallow copy shares nothing mutable. It
		/// is virtual so subclasses can return their own type.
		/// </summary>
		public virtual SkillData clone()
		{
			return (SkillData)MemberwiseClone();
		}
	}
}
