using System.IO;
using Xunit;

namespace Academy.Tests {
	public class GameConfigTests {
		[Fact]
		public void CreateGameDataSavesAConfigThatLoadsBackAndKeepsOnlyTheStorySaves() {
			using (var folder = new PersistentFolder()) {
				File.WriteAllText(Path.Combine(folder.path, "story_data"), "s");
				File.WriteAllText(Path.Combine(folder.path, "resource_list"), "r");
				Assert.False(GameConfig.IsGameData());

				GameConfig.CreateGameData();

				Assert.True(GameConfig.IsGameData());
				Assert.True(File.Exists(Path.Combine(folder.path, "story_data")));
				Assert.False(File.Exists(Path.Combine(folder.path, "resource_list")));
				string uuid = GameConfig.UUID, key = GameConfig.ResourceKey;
				Assert.NotNull(uuid);
				Assert.Equal(32, key.Length);
				Assert.DoesNotContain(uuid, File.ReadAllText(Path.Combine(folder.path, "game_data")));

				GameConfig.NewUser();
				GameConfig.LoadGameData();
				Assert.Equal(uuid, GameConfig.UUID);
				Assert.Equal(key, GameConfig.ResourceKey);
			}
		}

		[Fact]
		public void FriendCodeIsGroupedThreeThreeFourAndShortCodesAreIgnored() {
			using (new PersistentFolder()) {
				GameConfig.CreateGameData();
				GameConfig.SetFrendCode("123456");
				Assert.Null(GameConfig.game_config_data.frend_code);
				GameConfig.SetFrendCode("1234567890");
				Assert.Equal("123,456,7890", GameConfig.game_config_data.frend_code);
			}
		}
	}
}
