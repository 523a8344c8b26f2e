/*
 * Extension that resolves a sprite's atlas from its exAtlasName through SceneAtlasManager; a null
 * or empty name leaves the current atlas untouched.
 */
namespace Academy
{
	/// <summary>
	/// UISprite拡張(シーン内アトラス)
	/// </summary>
	public static class UISpriteExtension
	{
		/// <summary>
		/// 外部アトラス名からアトラスを設定
		/// </summary>
		public static void SetAtlasFromName(this UISprite in_sprite)
		{
			if (string.IsNullOrEmpty(in_sprite.exAtlasName))
			{
				return;
			}
			in_sprite.atlas = SceneAtlasManager.GetAtlas(in_sprite.exAtlasName);
		}
	}
}
