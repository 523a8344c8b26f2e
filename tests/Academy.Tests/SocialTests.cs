using System;
using System.Linq;
using Academy.CharacterDetail;
using Academy.Common;
using Academy.Profile;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>The social jobs: class room, friends, another player's detail, own profile edit.</summary>
	[Collection("Engine")]
	public sealed class SocialTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();

		public void Dispose() {
			Engine.Reset();
			GameConfig.SetConnectServer("", "", 1);	// the addresses the code starts with
			Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", null);
			folder_.Dispose();
		}

		static ProfileContrller BuildProfile(Transform center) {
			GameObject go = SocialScene.Blank("Profile", null, typeof(ProfileContrller), typeof(ProfileState));
			SocialScene.Set(go.GetComponent<ProfileContrller>(), "character_detail_contrller_prefab_", SocialScene.CharacterDetailPrefab().GetComponent<CharacterDetailController>());
			SocialScene.Fill(go.GetComponent<ProfileContrller>(), go.transform);
			return go.GetComponent<ProfileContrller>();
		}

		[Fact]
		public void ProfileEditSendsTheIntroductionAndShowsIt() {
			using (GameServer.Server server = SocialScene.Boot(folder_.path)) {
				SocialScene.Load(SceneName.Profile, BuildProfile);
				CharacterDetailController detail = null;
				Assert.True(Engine.RunUntil(() => (detail = UnityEngine.Object.FindObjectOfType<ProfileContrller>()?.character_detail_contrller) != null
					&& detail.GetComponentInChildren<CharacterDetailState>().mainState is CharacterDetailState.IdleState, Host.WaitFrames), string.Join("\n", Engine.Log.TakeLast(40)));
				Assert.Contains("class/classmate", server.requests);

				// The own profile's edit button opens the keyboard; what is typed is sent and shown.
				ProfileWindow window = detail.profile_window;
				Assert.True(Engine.RunUntil(() => detail.user_profile.gameObject.activeSelf, Host.WaitFrames), string.Join("\n", Engine.Log.TakeLast(30)));
				Assert.True(SocialScene.Click(window.edit_button, () => SocialScene.Get(SocialScene.Get(window, "input_"), "keyboard_") != null));
				var keyboard = (TouchScreenKeyboard)SocialScene.Get(SocialScene.Get(window, "input_"), "keyboard_");
				keyboard.text = "Tarot every morning";
				keyboard.active = false;
				Assert.True(Engine.RunUntil(() => detail.character_detail_data.introduction == "Tarot e\nvery mo\nrning", Host.WaitFrames), string.Join("\n", Engine.Log.TakeLast(30)));
				Assert.Equal("Tarot every morning", server.Social(new System.Text.Json.Nodes.JsonObject()).me.introduction);
				Assert.Equal("Tarot e\nvery mo\nrning", window.profile_label);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	}
}
