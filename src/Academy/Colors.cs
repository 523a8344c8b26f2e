namespace Academy
{
	/// <summary>
	/// 色の種類: the colour number a skill carries (Skill.SkillData.color), which ShopCoordinateList
	/// turns into the colour of a skill item's icon. The code names the members only; their order is
	/// not shown by any caller.
	/// </summary>
	public class Colors
	{
		public enum kType
		{
			kRed,
			kBlue,
			kGreen,
			kYellow,
			kPurple,
		}
	}
}
