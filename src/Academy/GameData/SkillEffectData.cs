/*
 * Plain data record of four integer fields with a no-argument constructor.
 */
using UnityEngine;

namespace Academy.GameData
{
	public class SkillEffectData
	{
		public int		id;
		public int		effect_id;
		public int		se_id;
		public int		type;

		//!	@brief		コンストラクタ
		public SkillEffectData()
		{
		}
	} // class SkillEffectData
} // namespace Academy
