using System.Runtime.CompilerServices;

namespace Academy
{
	/// <summary>
	/// UISprite拡張(シーン内アトラス)
	/// </summary>
	public static class UISpriteExtension
	{
		// スプライト毎の外部アトラス名
		private static ConditionalWeakTable<UISprite, string> ex_atlas_names_ = new ConditionalWeakTable<UISprite, string>();

		extension(UISprite in_sprite)
		{
			/// <summary>
			/// 外部アトラス名(SceneAtlasManagerが読み込むアトラスの名前、無ければ空)
			/// </summary>
			public string exAtlasName
			{
				get
				{
					string name;
					return ex_atlas_names_.TryGetValue(in_sprite, out name) ? name : string.Empty;
				}
				set { ex_atlas_names_.AddOrUpdate(in_sprite, value ?? string.Empty); }
			}

			/// <summary>
			/// 外部アトラス名からアトラスを設定
			/// </summary>
			public void SetAtlasFromName()
			{
				if (string.IsNullOrEmpty(in_sprite.exAtlasName))
				{
					return;
				}
				in_sprite.atlas = SceneAtlasManager.GetAtlas(in_sprite.exAtlasName);
			}
		}
	}
}
