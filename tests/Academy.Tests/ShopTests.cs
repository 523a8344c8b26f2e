using System;
using System.Collections.Generic;
using System.Linq;
using Academy.Shop;
using UnityEngine;
using Xunit;

namespace Academy.Tests {
	/// <summary>The shop group's jobs: summon, shop, amethyst purchase and age limits, options, CS log.</summary>
	[Collection("Engine")]
	public sealed class ShopTests : IDisposable {
		readonly PersistentFolder folder_ = new PersistentFolder();

		public void Dispose() {
			Engine.Reset();
			folder_.Dispose();
		}

		/// <summary>Opens the shop (OpenShop) and taps its amethyst button, which asks the server for the birth month and opens
		/// the amethyst store (GameSystem.store_manager, its rows spawned in the shop controller's pool) or first the shop's
		/// age popup: the store.</summary>
		ItemStoreManager Store() {
			var shop = OpenShop();
			Assert.True(SceneKit.Tap(() => SceneKit.Get<List<Academy.UI.ButtonTemplate>>(shop.shop_manager.shop_main_menu, "main_button_list_")[0]));
			return GameSystem.store_manager;
		}

		static List<ShopAmethystList> Items(ItemStoreManager store) { return SceneKit.Get<List<ShopAmethystList>>(store, "item_list"); }

		[Fact]
		public void AmethystPurchasePaidByTheStoreIsRecordedByTheServerAndShownInTheHeader() {
			using (GameServer.Server server = ShopScene.Boot(folder_.path, (_, player) => player.free_amethyst = 100)) {
				server.ShopUserOf(GameConfig.SessionID).birth_year_month = "1990-04";
				// The test's own call: the store will complete the next purchase of this product.
				GoogleIAB.CompleteNextPurchaseForTest(new GoogleSkuInfo { productId = "amethyst_500", title = "500 Amethyst (Academy)", price = "¥980", priceCurrencyCode = "JPY" });
				ItemStoreManager store = Store();
				Assert.True(Engine.RunUntil(() => Items(store).Count == 1, 300));
				Assert.Contains("bridge/getBirth", server.requests);
				Assert.Contains("product/getIdAndroid", server.requests);

				object row = SceneKit.Get<object>(Items(store)[0], "param_obj_");
				SceneKit.Click(SceneKit.Get<Component>(row, "buy_button_"));
				BuyPopObject popup = SceneKit.Get<BuyPopObject>(store, "popup");
				SceneKit.Click(SceneKit.Get<Academy.UI.DecisionButton>(popup, "buy_ok_button"));
				Assert.True(Engine.RunUntil(() => server.requests.Contains("buy/amethystAndroidEnd") && GameConfig.game_config_data.purchase_trans_list.Count == 0, 300));

				Assert.Equal(500, server.AccountOf(GameConfig.SessionID).amethyst);
				Assert.Equal(500 + 50 + 100, GameSystem.user.header_data.user_item_.amethyst);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Opens the summon scene up to its top (Marseille's counter), the wallet as a login left it: its manager.</summary>
		static Academy.Summon.SummonManager OpenSummon() {
			Academy.Summon.SummonState state = null;
			SummonScene.Register(s => state = s);
			GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Gacha);
			Assert.True(Engine.RunUntil(() => state != null && SceneKit.Get<string>(state, "current_state").EndsWith("Top"), 900));
			return ((Academy.Summon.SummonController)GameSystem.scene_controller).manager;
		}

		/// <summary>Plays a summon's effect from the tap on the square (once Marseille's balloon has grown), skips it, steps
		/// through the cards (a card mixed into one held: through its mixing, whose evolve points it adds to mixes, and the
		/// rank-up a mix to the rank's cap plays, left by its end button), opens the first drawn card's detail (its picture
		/// shown) and closes it, and leaves the list of the drawn cards by its next button: the suit names the list showed.</summary>
		static List<string> PlaySummon(Academy.Summon.SummonManager manager, List<string> mixes = null) {
			var view = manager.summon_effect_view;
			object effects = SceneKit.Get<object>(view, "effect_data_");
			Assert.True(Engine.RunUntil(() => SceneKit.Get<GameObject>(SceneKit.Get<object>(view, "marseille_param_"), "balloon_obj_").transform.localScale.x == 1f, 300));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Collider>(effects, "square_collider_").enabled ? SceneKit.Get<Component>(effects, "square_button_") : null));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(view, "skip_button_")));
			var list = manager.summon_list_view;
			Func<bool> listed = () => SceneKit.Get<GameObject>(list, "list_object_").activeInHierarchy;
			for (int i = 0; i < 20 && !listed(); i++) {
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(view, "all_tap_button_")));
				var mix = SceneKit.Get<Academy.ArcanaMixed.ArcanaMixidProduction>(manager.arcana_mixid, "mixid_production_");
				if (SceneKit.Get<object>(mix, "state_").ToString() == "Wait") continue;
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(mix, "next_button_")));
				mixes?.Add(SceneKit.Get<UILabel>(SceneKit.Get<object>(manager.arcana_mixid.arcana_evp_up, "param_obj_"), "evp_label_").text);
				if (manager.arcana_mixid.ArcanaMixidEndCheck()) Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(SceneKit.Get<object>(manager.arcana_mixid, "rankup_production_"), "rank_up_end_button_")));
				Assert.True(Engine.RunUntil(() => listed() || SceneKit.Ready(SceneKit.Get<Component>(view, "all_tap_button_")), 600));
			}
			var shown = SceneKit.Get<List<Transform>>(list, "summon_list_").Where(row => row.gameObject.activeSelf)
				.Select(row => SceneKit.Get<UILabel>(row.GetComponent<Academy.Summon.SummonArcanaList>(), "arcana_suit_label_").text).ToList();
			var detail = SceneKit.Get<Academy.ArcanaBook.ArcanaDetileView>(list, "arcana_detile_");
			Assert.True(SceneKit.Tap(() => SceneKit.Get<List<Academy.UI.ButtonTemplate>>(list, "arcana_button_list_")[0],
				() => detail.gameObject.activeInHierarchy && SceneKit.Get<UITexture[]>(detail, "ui_tex_")[0].mainTexture != null));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(detail, "back_button_"), () => !detail.gameObject.activeInHierarchy));
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(list, "next_button_"), () => !listed()));
			return shown;
		}

		/// <summary>The button of a special summon's banner on the type select: the rare summon's (the oracle's) unless another is named.</summary>
		static Component RareBanner(Academy.Summon.SummonManager manager, Academy.Summon.SummonSpBanner.SummonBannerType type = Academy.Summon.SummonSpBanner.SummonBannerType.kSummonKindOracle) {
			var banner = SceneKit.Get<List<Academy.Summon.SummonSpBanner>>(SceneKit.Get<object>(manager.summon_type_select, "special_summon_param_"), "banner_list_")
				.Single(b => b.summon_type == type);
			return SceneKit.Get<Component>(banner, "button_");
		}

		/// <summary>The server's draws taken in turn (the pool's first card, then the next, ...), for a summon whose order matters.</summary>
		class InTurn : System.Random {
			int next_;
			public override int Next(int count) { return next_++ % count; }
		}

		[Fact]
		public void SummonDrawsTheServersCardsForATicketAndForAmethyst() {
			using (GameServer.Server server = ShopScene.Boot(folder_.path, (_, player) => (player.amethyst, player.free_amethyst, player.items[2]) = (5500, 100, 2))) {
				var account = server.AccountOf(GameConfig.SessionID);
				server.summon_pool.Add(new GameServer.Server.Card { arcanaId = 136, suitId = 2, number = 2, rank = 1 });
				var manager = OpenSummon();
				Func<GameServer.Server.BattleArcana, string> name = a => { var card = server.CardOf(a.arcana_id); return GameServer.Server.SuitName(card.suit, card.number); };

				// The normal summon, for the ticket.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(SceneKit.Get<object>(manager.summon_type_select, "normal_summon_param_"), "summon_button_")));
				Assert.Equal(new[] { name(account.arcana.Values.Single()) }, PlaySummon(manager));
				Assert.Equal(1, account.items[2]);
				Assert.Equal(1, GameSystem.user.item_data.summon_ticket);

				// The rare summon (the oracle's banner), one card for amethyst: a card not owned yet (an owned one is mixed).
				server.summon_pool.RemoveAll(c => c.arcanaId == account.arcana.Values.Single().arcana_id);
				Assert.True(SceneKit.Tap(() => RareBanner(manager)));
				// Its rates (the probability button; the header's back closes them) name the two cards listed as the scene opened, by
				// their arcana rows' and suits' names, at 50 % each.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(manager.summon_marseille_popup, "probability_button_")));
				Assert.Equal(new[] { "arcana1 (wands 1) 50.00", "arcana136 (cups 2) 50.00" }, UnityEngine.Object.FindObjectsOfType<Academy.Summon.SummonGachaRateDetailItem>()
					.Select(r => SceneKit.Get<UILabel>(r, "arcana_name_label_").text + " " + SceneKit.Get<UILabel>(r, "rate_label_").text).OrderBy(r => r));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(GameSystem.header, "back_button_"), () => manager.summon_marseille_popup.gameObject.activeSelf));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(manager.summon_marseille_popup, "accounting_one_button_")));
				Assert.Equal(new[] { name(account.arcana.Values.Last()) }, PlaySummon(manager));
				Assert.Equal((2, 1), (account.arcana.Count, account.rare_summons));
				Assert.Equal(5500 + 100 - GameServer.Server.RareSummonCost, account.amethyst + account.free_amethyst);
				Assert.Equal(account.amethyst + account.free_amethyst, GameSystem.user.item_data.amethyst);

				// The last ticket draws that card again: the server mixes it into the one held (5 evolve points), and the
				// summon plays that mix (the drawn cards' mixes, the answer's user_arcana) though another card is held too.
				GameServer.Server.BattleArcana again = account.arcana.Values.Last();
				server.summon_pool.RemoveAll(c => c.arcanaId != again.arcana_id);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(SceneKit.Get<object>(manager.summon_type_select, "normal_summon_param_"), "summon_button_")));
				var mixes = new List<string>();
				Assert.Equal(new[] { name(again) }, PlaySummon(manager, mixes));
				Assert.Equal((2, 5), (account.arcana.Count, again.evp));
				Assert.Equal(new[] { "5/10" }, mixes);

				// Ten cards for amethyst, the two held drawn again first, one after the other: the first mix adds its 5 evolve
				// points, the second fills the other card's rank (10) and ranks it up; eight new cards follow.
				server.summon_pool.Clear();
				server.summon_random = new InTurn();
				int other = account.arcana.Keys.Single(id => id != again.arcana_id);
				foreach (int id in new[] { other, again.arcana_id, 19, 28, 37, 46, 55, 64, 73, 82 }) {
					var (suit, number, rank) = server.CardOf(id);
					server.summon_pool.Add(new GameServer.Server.Card { arcanaId = id, suitId = suit, number = number, rank = rank });
				}
				Assert.True(SceneKit.Tap(() => RareBanner(manager)));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(manager.summon_marseille_popup, "accounting_multi_button_")));
				mixes.Clear();
				Assert.Equal(10, PlaySummon(manager, mixes).Count);
				Assert.Equal(new[] { "5/10", "10/10" }, mixes);
				Assert.Equal((5, 10, 2), (account.arcana[other].evp, again.evp, again.rank));
				Assert.Equal(new[] { 5, 10 }, new[] { other, again.arcana_id }.Select(id => GameSystem.arcana_manager.arcana_list[GameSystem.arcana_manager.GetSuit(id)].evp));
				Assert.Equal((10, 100), (account.arcana.Count, account.amethyst + account.free_amethyst));
				Assert.Equal(100, GameSystem.user.item_data.amethyst);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The special summons: with the moon shards for two, the moon-shard (Artemis) banner summons a card for
		/// 12 of them and no amethyst; the limited summon the server lists has its banner (login's summon banner naming it),
		/// which Marseille names and which summons for amethyst, and during the vote event it gives the event's vote tickets,
		/// which a popup names after the drawn cards.</summary>
		[Fact]
		public void MoonShardAndLimitedSummonsTakeTheirCostsAndTheLimitedGivesVoteTickets() {
			using (GameServer.Server server = ShopScene.Boot(folder_.path, (s, player) => {
				(player.amethyst, player.items[3], player.items[5]) = (1000, 2 * GameServer.Server.ArtemisSummonCost + 1, 2);
				s.summons.Add(new GameServer.Server.Summon { id = 3, name = "Limited", limited = 1 });
				s.summon_vote_tickets = 3;
			})) {
				var account = server.AccountOf(GameConfig.SessionID);
				var manager = OpenSummon();
				Assert.True(SceneKit.Tap(() => RareBanner(manager, Academy.Summon.SummonSpBanner.SummonBannerType.kSummonKindArtemis)));
				Assert.Single(PlaySummon(manager));
				Assert.Equal((13, 1300), (account.items[3], account.amethyst + account.free_amethyst));
				Assert.Equal((13, 1300), (GameSystem.user.item_data.moon_shard, GameSystem.user.item_data.amethyst));

				Assert.True(SceneKit.Tap(() => RareBanner(manager, Academy.Summon.SummonSpBanner.SummonBannerType.kSummonKindLimited)));
				Assert.Equal("A summon for a short time only!", SceneKit.Get<UILabel>(manager.summon_marseille_popup, "chara_popup_label_").text);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(manager.summon_marseille_popup, "accounting_one_button_")));
				Assert.Single(PlaySummon(manager));
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() != null, 600));
				Assert.Equal("You also got 3 vote tickets.", SceneKit.PopupText());
				Assert.True(SceneKit.TapPopup(() => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() == null));
				Assert.Equal((5, 1300 - GameServer.Server.RareSummonCost), (account.items[5], account.amethyst + account.free_amethyst));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void RareSummonWithTooLittleAmethystShowsTheShortageAndAsksNothing() {
			using (GameServer.Server server = ShopScene.Boot(folder_.path, (_, player) => player.free_amethyst = GameServer.Server.RareSummonCost - 1)) {
				var manager = OpenSummon();
				Assert.True(SceneKit.Tap(() => RareBanner(manager)));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(manager.summon_marseille_popup, "accounting_one_button_")));
				Engine.Run(30);

				Assert.True(SceneKit.Get<GameObject>(manager.summon_marseille_popup, "non_amethyst_obj_").activeInHierarchy);
				Assert.Equal("Not enough amethyst.", SceneKit.Get<UILabel>(manager.summon_marseille_popup, "chara_popup_label_").text);
				Assert.DoesNotContain("gacha/rare", server.requests);
				Assert.Equal(GameServer.Server.RareSummonCost - 1, server.AccountOf(GameConfig.SessionID).free_amethyst);

				// The header's amethyst button opens the store after the header's own age popup (no birth month on record): an
				// age entered, a pack paid (the test's own call) as in the shop.
				GoogleIAB.CompleteNextPurchaseForTest(new GoogleSkuInfo { productId = "amethyst_500", title = "500 Amethyst (Academy)", price = "¥980", priceCurrencyCode = "JPY" });
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(GameSystem.header, "amethyst_buy_button_")));
				Assert.True(ShopScene.BuyPack(server, SceneKit.Get<AccountingAgePopup>(SceneKit.Get<object>(GameSystem.header, "amethyst_buy_menu_"), "accounting_age_")));
				Assert.Equal("1985-04", server.ShopUserOf(GameConfig.SessionID).birth_year_month);
				Assert.Equal(500, server.AccountOf(GameConfig.SessionID).amethyst);
				Assert.Equal(500 + 50 + GameServer.Server.RareSummonCost - 1, GameSystem.user.header_data.user_item_.amethyst);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Opens the other menu up to its main state.</summary>
		static Academy.Other.OtherState OpenOther() {
			Academy.Other.OtherState state = null;
			SceneKit.Register(Academy.Common.SceneName.Other, center => ShopScene.Other(center, go => state = go.GetComponent<Academy.Other.OtherState>()), true);
			GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Other);
			Assert.True(Engine.RunUntil(() => state != null && state.current_state == "MainState", 600));
			Engine.Run(30);
			return state;
		}

		/// <summary>Opens the other menu's buy history: its tarot campaign part.</summary>
		static TarotCampaign BuyHistory() {
			var state = OpenOther();
			SceneKit.Click(SceneKit.Get<Academy.UI.DecisionButton>(state, "buy_history_button_"));
			Assert.True(Engine.RunUntil(() => state.mainState is Academy.Other.OtherState.BuyHistoryIdleState, 300));
			return SceneKit.Get<TarotCampaign>(state.GetComponent<Academy.Other.OtherController>().buy_history_object, "tarot_campaign_");
		}

		/// <summary>Short of the campaign's entry charge, the buy history tells what is left; once it is charged, the account's
		/// code to enter on the form, the same at a later launch.</summary>
		[Fact]
		public void BuyHistoryShowsWhatIsLeftToChargeForTheTarotCampaign() {
			using (GameServer.Server server = ShopScene.Boot(folder_.path)) {
				server.ShopUserOf(GameConfig.SessionID).charge_this_month = 980;
				var campaign = BuyHistory();
				Assert.Equal("2020 yen to go", SceneKit.Get<UILabel>(campaign, "unapprov_msg_").text);
				Assert.False(SceneKit.Get<GameObject>(campaign, "approv_group_").activeSelf);
				Assert.True(Campaign.campaign_status(Campaign.CampaignType.tarot));
				Assert.Equal(0, Engine.ExceptionCount);

				server.ShopUserOf(GameConfig.SessionID).charge_this_month = 3000;
				var codes = new List<string>();
				for (int launch = 0; launch < 2; launch++) {
					SceneKit.Login(folder_.path, server: server);
					campaign = BuyHistory();
					Assert.True(SceneKit.Get<GameObject>(campaign, "approv_group_").activeSelf);
					codes.Add(SceneKit.Get<UILabel>(campaign, "unique_code_").text);
				}
				Assert.Matches("^\\[3D2206FF\\]TAROT-.+\\[-\\]$", codes[0]);
				Assert.Equal(codes[0], codes[1]);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void OptionsShowTheAccountsPushSettingsAndLeavingSavesTheChange() {
			using (GameServer.Server server = ShopScene.Boot(folder_.path)) {
				var state = OpenOther();
				SceneKit.Click(SceneKit.Get<Academy.UI.DecisionButton>(state, "option_button_"));
				Assert.True(Engine.RunUntil(() => state.mainState is Academy.Other.OtherState.OptionState, 300));
				// A new account's push notices are off.
				var menu = SceneKit.Get<Academy.Other.OptionMenu>(state, "option_menu_");
				Assert.False(menu.push_major_arcana.value);
				Assert.False(menu.push_prodict_answer.value);

				Engine.Run(30);
				SceneKit.Click(menu.push_major_arcana);
				SceneKit.Click(SceneKit.Get<Academy.UI.DecisionButton>(GameSystem.header, "back_button_"));
				Assert.True(Engine.RunUntil(() => state.mainState is Academy.Other.OtherState.MainState && server.requests.Contains("common/optionSave"), 300));
				Assert.Equal(1, server.ShopUserOf(GameConfig.SessionID).big_arcana_push);
				Assert.Equal(1, AppGameData.temporary.big_arcana_push_notice_flag_);
				Assert.Equal(0, AppGameData.temporary.open_answer_push_notice_flag_);

				// A second visit loads the saved options (the font saved as 2 turns its toggle on) and shows them again.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Academy.UI.DecisionButton>(state, "option_button_"), () => state.mainState is Academy.Other.OtherState.OptionState && menu.gm_font.value),
					state.mainState + " " + string.Join("\n", Engine.Log.Where(l => l.StartsWith("Exception")).Take(3)));
				Assert.True(menu.push_major_arcana.value);
				Assert.Equal(0, Engine.ExceptionCount);

				// The next launch's login loads them again.
				SceneKit.Login(folder_.path, server: server);
				Assert.Equal((1, 0), (AppGameData.temporary.big_arcana_push_notice_flag_, AppGameData.temporary.open_answer_push_notice_flag_));
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Opens the shop scene up to its greeting (the daily print's stamp comes next).</summary>
		static Academy.Shop.ShopController OpenShop() {
			Academy.Shop.ShopState state = null;
			SceneKit.Register(Academy.Common.SceneName.Shop, center => {
				state = ShopScene.Shop(center);
				return state.GetComponent<Academy.Shop.ShopController>();
			}, true);
			GameSystem.scene_manager.NextScene((int)Academy.Common.SceneName.Shop);
			Assert.True(Engine.RunUntil(() => state != null && state.mainState is Academy.Shop.ShopState.DailyPrintState, 900));
			Engine.Run(30);
			return state.GetComponent<Academy.Shop.ShopController>();
		}

		/// <summary>The list's card (the first unless told), then its gold or amethyst button, then yes on the cost check (once
		/// the teacher's balloon asks the question given).</summary>
		static void Buy(Academy.Shop.ShopCoordinateBuyMenu menu, string buy_button, string asked = null, int card = 0) {
			Card(menu, card);
			var buy = SceneKit.Get<Academy.UI.ButtonTemplate>(SceneKit.Get<object>(menu, "select_product_data_obj_"), buy_button);
			// The button can be pressed once the card's view (and a try-on curtain) has settled.
			Assert.True(Engine.RunUntil(() => buy.flag == 1 && buy.gameObject.activeInHierarchy, 300));
			SceneKit.Click(buy);
			var ok = SceneKit.Get<Academy.UI.ButtonTemplate>(SceneKit.Get<object>(menu, "cost_check_obj_"), "ok_button_");
			var balloon = SceneKit.Get<UILabel>(GameSystem.scene_controller.GetComponent<Academy.Shop.ShopController>().shop_manager.shop_teacher.speech_balloon, "message_label_");
			Assert.True(Engine.RunUntil(() => ok.flag == 1 && ok.gameObject.activeInHierarchy && (asked == null || balloon.text == asked), 300), balloon.text);
			SceneKit.Click(ok);
		}

		/// <summary>Taps the list's card (the first unless told), once the list holds it.</summary>
		static void Card(Academy.Shop.ShopCoordinateBuyMenu menu, int card = 0) {
			Assert.True(Engine.RunUntil(() => SceneKit.Get<List<Academy.UI.ButtonTemplate>>(menu, "item_button_list_").Count > card, 300));
			Engine.Run(10);
			SceneKit.Click(SceneKit.Get<List<Academy.UI.ButtonTemplate>>(menu, "item_button_list_")[card]);
			Engine.Run(10);
		}

		/// <summary>One shop visit: clothes the shop marks new show their NEW mark; bought for gold they are kept with the
		/// equipment and worn at once (the choice that follows the purchase); the header's back button then leads to the menu, and a skill item bought for gold shows
		/// its new quantity; from its done panel back to the list, an amethyst-only item is bought twice, and a third is
		/// out of reach of the amethyst left.</summary>
		[Fact]
		public void ShopSellsClothesAndThenSkillItemsForGoldAndAmethyst() {
			using (GameServer.Server server = ShopScene.Boot(folder_.path, (s, player) => { (player.gold, player.free_amethyst) = (10000, 35); s.shop_new.Add(10500200); })) {
				var shop = OpenShop();
				Assert.Equal(10500200, shop.shop_list_api_data.equip.Single().equipId);
				var menu = shop.shop_manager.coordinate_buy_menu;
				var main_buttons = SceneKit.Get<List<Academy.UI.ButtonTemplate>>(shop.shop_manager.shop_main_menu, "main_button_list_");
				// Clothes shop → wands → the list's cloak tab (none for sale) → its page's right arrow: clothes.
				SceneKit.Click(main_buttons[1]);
				SceneKit.Click(SceneKit.Get<List<Academy.UI.ButtonTemplate>>(shop.shop_manager.shop_main_menu, "coordinate_buy_button_list_")[0]);
				var list = SceneKit.Get<object>(menu, "coordinate_buy_list_obj_");
				var none = SceneKit.Get<UILabel>(list, "non_item_label_").gameObject;
				Assert.True(SceneKit.Tap(() => SceneKit.Get<List<Academy.UI.ButtonTemplate>>(list, "select_type_button_list_")[1],
					() => SceneKit.Get<List<UISprite>>(list, "select_type_object_list_")[1].spriteName == "shop_tag_s_01" && none.activeSelf));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(SceneKit.Get<object>(list, "page_num_list_"), "right_arrow_button_"),
					() => SceneKit.Get<List<Academy.UI.ButtonTemplate>>(menu, "item_button_list_").Count == 1 && !none.activeSelf));
				Assert.True(SceneKit.Get<GameObject>(SceneKit.Get<object>(SceneKit.Get<List<Academy.Shop.ShopCoordinateList>>(menu, "coordinate_buy_list_").Single(), "param_obj_"), "new_icon_object_").activeSelf);
				// The card → its avatar zoomed and closed → buy for gold → yes → wear it now → OK.
				Card(menu);
				var zoom = SceneKit.Get<GameObject>(SceneKit.Get<object>(menu, "zoom_avater_"), "zoom_avater_obj_");
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(menu, "avater_zoom_button_"), () => zoom.activeSelf));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(SceneKit.Get<object>(menu, "zoom_avater_"), "avater_button_"), () => !zoom.activeSelf));
				Buy(menu, "product_gold_button_");
				Assert.True(Engine.RunUntil(() => AppGameData.temporary.equipment_data_list.Any(e => e.equip_id == 10500200), 300));
				Assert.Contains(10500200, server.AccountOf(GameConfig.SessionID).equip);
				Assert.Equal(10000 - 500, GameSystem.user.item_data.money);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(SceneKit.Get<object>(menu, "equipment_select_obj_"), "now_button_")));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(SceneKit.Get<object>(menu, "equipment_complete_obj_"), "ok_button_")));
				Assert.Contains(10500200, server.AccountOf(GameConfig.SessionID).worn);

				// Back to the menu → item shop → the item's card → buy for gold → yes.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(GameSystem.header, "back_button_"), () => main_buttons[5].flag == 1));
				SceneKit.Click(main_buttons[5]);
				Buy(menu, "item_gold_button_");
				Assert.True(Engine.RunUntil(() => shop.shop_list_api_data.userSkillItem.Any(i => i.itemId == 6), 300));
				Assert.Equal(1, server.ShopUserOf(GameConfig.SessionID).skill_items[6]);
				Assert.Equal(1, shop.shop_list_api_data.userSkillItem.Single(i => i.itemId == 6).quantity);
				Assert.Equal(10000 - 500 - 100, GameSystem.user.item_data.money);

				// The done panel's OK → the list → the amethyst-only item's card → buy one → yes; twice in the visit.
				var complete_ok = SceneKit.Get<Component>(SceneKit.Get<object>(menu, "equipment_complete_obj_"), "ok_button_");
				for (int held = 1; held <= 2; held++) {
					Assert.True(SceneKit.Tap(() => complete_ok));
					Buy(menu, "item_amethyst_button_", "Buy 1 for 15 amethyst?", 1);
					Assert.True(Engine.RunUntil(() => server.ShopUserOf(GameConfig.SessionID).skill_items.GetValueOrDefault(7) == held, 300));
				}
				Assert.Equal(35 - 2 * 15, server.AccountOf(GameConfig.SessionID).free_amethyst);
				// A third, with 5 amethyst left: the card shows the 2 held, its drum stops at 0 and its button sends nothing;
				// the card's cancel goes back to the list.
				Assert.True(SceneKit.Tap(() => complete_ok));
				var data = SceneKit.Get<object>(menu, "select_product_data_obj_");
				var cancel = SceneKit.Get<Component>(data, "item_cancel_button_");
				int sent = server.requests.Count;
				Card(menu, 1);
				Assert.True(Engine.RunUntil(() => SceneKit.Ready(cancel), 300));
				Assert.Equal("2こ", SceneKit.Get<UILabel>(data, "item_possesion_number_").text);
				Assert.Equal(0, SceneKit.Get<Academy.Shop.ShopDrumRoll>(data, "item_drum_roll_").GetDrumNum());
				var amethyst = SceneKit.Get<Academy.UI.ButtonTemplate>(data, "item_amethyst_button_");
				Assert.Equal(0, amethyst.flag);
				SceneKit.Click(amethyst);
				Assert.True(SceneKit.Tap(() => cancel, () => SceneKit.Get<GameObject>(SceneKit.Get<object>(menu, "item_buy_list_obj_"), "base_object_").activeInHierarchy
					&& !SceneKit.Get<GameObject>(data, "base_object_").activeSelf));
				Assert.Equal(sent, server.requests.Count);
				Assert.Equal(2, server.ShopUserOf(GameConfig.SessionID).skill_items[7]);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void ShopSellsAHairFromItsHairListAndTheAvatarWearsIt() {
			using (GameServer.Server server = ShopScene.Boot(folder_.path, (_, player) => player.gold = 10000)) {
				var shop = OpenShop();
				// Hair shop → the hair's card → buy for gold → yes.
				SceneKit.Click(SceneKit.Get<List<Academy.UI.ButtonTemplate>>(shop.shop_manager.shop_main_menu, "main_button_list_")[2]);
				Buy(shop.shop_manager.coordinate_buy_menu, "hair_gold_button_");
				Assert.True(Engine.RunUntil(() => server.ShopUserOf(GameConfig.SessionID).hair.Count == 1, 300));

				int hair = server.ShopUserOf(GameConfig.SessionID).hair.Single();
				Assert.Equal(hair, server.AccountOf(GameConfig.SessionID).hair_id);
				Assert.Equal(hair, GameSystem.user.parameter.hair_id);
				Assert.Equal(10000 - 300, server.AccountOf(GameConfig.SessionID).gold);
				Assert.Equal(10000 - 300, GameSystem.user.item_data.money);
				Assert.Equal("There, it suits you!", SceneKit.Get<UILabel>(shop.shop_manager.shop_teacher.speech_balloon, "message_label_").text);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Gold short of the hair's price: its gold button is out of reach, and its amethyst button buys it.</summary>
		[Fact]
		public void AHairIsBoughtForAmethystWhenTheGoldFallsShort() {
			using (GameServer.Server server = ShopScene.Boot(folder_.path, (_, player) => (player.gold, player.free_amethyst) = (100, 50))) {
				var shop = OpenShop();
				SceneKit.Click(SceneKit.Get<List<Academy.UI.ButtonTemplate>>(shop.shop_manager.shop_main_menu, "main_button_list_")[2]);
				Buy(shop.shop_manager.coordinate_buy_menu, "hair_amethyst_button_", "Buy it for 20 amethyst?");
				Assert.Equal(0, SceneKit.Get<Academy.UI.ButtonTemplate>(SceneKit.Get<object>(shop.shop_manager.coordinate_buy_menu, "select_product_data_obj_"), "hair_gold_button_").flag);
				Assert.True(Engine.RunUntil(() => server.ShopUserOf(GameConfig.SessionID).hair.Count == 1, 300));

				Assert.Equal(50 - 20, server.AccountOf(GameConfig.SessionID).free_amethyst);
				Assert.Equal(50 - 20, GameSystem.user.item_data.amethyst);
				Assert.Equal(100, server.AccountOf(GameConfig.SessionID).gold);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void ReprintIsTakenFromItsMenuForAmethystAndTheNewSheetOpens() {
			using (GameServer.Server server = ShopScene.Boot(folder_.path, (_, player) => { player.free_amethyst = 300; Array.Fill(player.print, 1); })) {
				var shop = OpenShop();
				// Every theme stamped: the shop shows the print first; closed, re-print → yes, for 250 amethyst.
				Academy.DailyPrint.DailyPrintObject sheet = null;
				Assert.True(Engine.RunUntil(() => (sheet = UnityEngine.Object.FindObjectOfType<Academy.DailyPrint.DailyPrintObject>()) != null && !sheet.is_animation, 600));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(sheet, "back_button_"), () => sheet == null));
				var balloon = SceneKit.Get<UILabel>(shop.shop_manager.shop_teacher.speech_balloon, "message_label_");
				Assert.True(SceneKit.Tap(() => SceneKit.Get<List<Academy.UI.ButtonTemplate>>(shop.shop_manager.shop_main_menu, "main_button_list_")[3],
					() => balloon.text == "Every stamp is done! A new print for 250 amethyst?"), balloon.text);
				object view = SceneKit.Get<object>(shop.shop_manager.print_again_menu, "print_again_obj_");
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(view, "yes_button_")));
				Assert.True(Engine.RunUntil(() => (sheet = UnityEngine.Object.FindObjectOfType<Academy.DailyPrint.DailyPrintObject>()) != null && !sheet.is_animation, 600));

				Assert.Contains("common/printRecovery", server.requests);
				Assert.Equal(300 - 250, server.AccountOf(GameConfig.SessionID).free_amethyst);
				Assert.Equal(300 - 250, GameSystem.user.item_data.amethyst);

				// The sheet closed, a second re-print (yes: not every theme is stamped now, yes) is short of amethyst: its
				// popup's no leads back to the re-print popup.
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(sheet, "back_button_"), () => sheet == null));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<List<Academy.UI.ButtonTemplate>>(shop.shop_manager.shop_main_menu, "main_button_list_")[3]));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(view, "yes_button_")));
				Assert.Equal("A new print for 250 amethyst?", balloon.text);
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(view, "yes_button_")));
				object shortage = SceneKit.Get<object>(shop.shop_manager.non_amethyst_pop, "param_obj_");
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(shortage, "no_button_"), () => !SceneKit.Get<GameObject>(shortage, "base_object_").activeSelf));
				Assert.True(SceneKit.Get<GameObject>(view, "base_object_").activeInHierarchy);
				Assert.Single(server.requests, "common/printRecovery");
				Assert.Equal(300 - 250, server.AccountOf(GameConfig.SessionID).free_amethyst);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>Logs in with the account's PP at 10 of 30 and the free amethyst given (login brings them, the PP's
		/// recovery time and the recovery's price), opens the shop, then taps the header's PP button and the recovery
		/// popup's OK.</summary>
		GameServer.Server RecoverPp(int amethyst) {
			GameServer.Server server = ShopScene.Boot(folder_.path, (_, player) => (player.pp, player.free_amethyst) = (10, amethyst));
			OpenShop();
			Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(GameSystem.header, "pp_recovery_button_")));
			Assert.True(SceneKit.Tap(() => GameSystem.popup_manager.GetComponentsInChildren<Academy.Popup.PpPopup>().Select(p => SceneKit.Get<Component>(p, "ok_button_")).FirstOrDefault()));
			return server;
		}

		[Fact]
		public void PpIsRecoveredFromTheHeaderForAmethyst() {
			using (GameServer.Server server = RecoverPp(150)) {
				Assert.True(Engine.RunUntil(() => GameSystem.user.parameter.pp != 10, 300));

				var account = server.AccountOf(GameConfig.SessionID);
				Assert.Equal(10 + (int)Math.Ceiling((account.max_pp - 10) * 1.05), account.pp);
				Assert.Equal(account.pp, GameSystem.user.parameter.pp);
				Assert.Equal(150 - GameServer.Server.PpRecoveryCost, account.free_amethyst);
				Assert.Equal(account.free_amethyst, GameSystem.user.header_data.user_item_.amethyst);
				Assert.Empty(GameSystem.popup_manager.GetComponentsInChildren<Academy.Popup.PpPopup>());
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void PpRecoveryWithTooLittleAmethystIsRefusedWithTheShortageCode() {
			using (GameServer.Server server = RecoverPp(GameServer.Server.PpRecoveryCost - 1)) {
				Academy.Popup.Popup popup = null;
				Assert.True(Engine.RunUntil(() => (popup = GameSystem.popup_manager.GetComponentsInChildren<Academy.Popup.Popup>().FirstOrDefault()) != null, 300));

				Assert.Contains(API.ErrorCodeList.ErrorCodeType.ShortageAmethyst.ToString("D"), SceneKit.Get<UILabel>(popup, "text_").text);
				Assert.Equal(10, server.AccountOf(GameConfig.SessionID).pp);
				Assert.Equal(10, GameSystem.user.parameter.pp);
				Assert.Equal(GameServer.Server.PpRecoveryCost - 1, server.AccountOf(GameConfig.SessionID).free_amethyst);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		[Fact]
		public void StoreOpeningEndsAPurchaseLeftPendingAndDropsOneTheServerNoLongerKnows() {
			using (GameServer.Server server = ShopScene.Boot(folder_.path)) {
				var user = server.ShopUserOf(GameConfig.SessionID);
				user.birth_year_month = "1990-04";
				user.open_purchases[1000] = "amethyst_500";
				// Paid and consumed, but the app stopped before buy/amethystAndroidEnd: both stay in the game data.
				foreach (uint trans in new uint[] { 1000, 999 })
					GameConfig.game_config_data.purchase_trans_list.Add(new GameConfigData.PurchaseParameter {
						product_id = "amethyst_500", bridge_trans_id = trans.ToString(),
						purchase = new GooglePurchase { productId = "amethyst_500", signature = "", originalJson = "{\"productId\":\"amethyst_500\"}" },
					});
				GoogleIAB.CompleteNextPurchaseForTest(new GoogleSkuInfo { productId = "amethyst_500", title = "500 Amethyst (Academy)", price = "¥980", priceCurrencyCode = "JPY" });
				ItemStoreManager store = Store();
				Assert.True(Engine.RunUntil(() => Items(store).Count == 1, 600));

				Assert.Empty(GameConfig.game_config_data.purchase_trans_list);
				Assert.Equal(500, server.AccountOf(GameConfig.SessionID).amethyst);
				Assert.Empty(user.open_purchases);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
		[Fact]
		public void StoreAsksTheBirthMonthFirstAndSendsItBeforeOpening() {
			using (GameServer.Server server = ShopScene.Boot(folder_.path)) {
				GoogleIAB.CompleteNextPurchaseForTest(new GoogleSkuInfo { productId = "amethyst_500", title = "500 Amethyst (Academy)", price = "¥980", priceCurrencyCode = "JPY" });
				ItemStoreManager store = Store();
				var age = SceneKit.Get<AccountingAgePopup>(GameSystem.scene_controller.GetComponent<Academy.Shop.ShopController>().shop_manager.amethyst_menu, "accounting_age_");
				var buttons = new[] { "registration_", "confirmation_" }.Select(view => SceneKit.Get<Component>(SceneKit.Get<object>(age, view), "select_button_")).ToList();
				Assert.True(SceneKit.Tap(() => buttons[0]));
				Assert.Empty(Items(store));
				Assert.True(SceneKit.Tap(() => buttons[1]));
				Assert.True(Engine.RunUntil(() => Items(store).Count == 1, 300));
				// The pull-downs start on April 1985.
				Assert.Equal("1985-04", server.ShopUserOf(GameConfig.SessionID).birth_year_month);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}

		/// <summary>The age limit: the store's information tells a 17-year-old the limit for 16 to 19 and this month's
		/// charge; a pack that would take the month past that limit is refused with the limit's message, and nothing is
		/// charged.</summary>
		[Fact]
		public void ASeventeenYearOldIsToldTheLimitAndHeldToIt() {
			using (GameServer.Server server = ShopScene.Boot(folder_.path)) {
				var user = server.ShopUserOf(GameConfig.SessionID);
				user.birth_year_month = DateTime.Now.AddYears(-17).ToString("yyyy-MM");
				user.charge_this_month = 9100;
				GoogleIAB.CompleteNextPurchaseForTest(new GoogleSkuInfo { productId = "amethyst_500", title = "500 Amethyst (Academy)", price = "¥980", priceCurrencyCode = "JPY" });
				ItemStoreManager store = Store();
				Assert.True(Engine.RunUntil(() => Items(store).Count == 1, 300));
				var age = SceneKit.Get<AccountingAgePopup>(store, "age_popup_");
				object info = SceneKit.Get<object>(age, "infomation_");
				Assert.True(SceneKit.Tap(() => SceneKit.Get<List<Academy.UI.DecisionButton>>(store, "button")[2], () => SceneKit.Get<GameObject>(info, "base_obj_").activeInHierarchy));
				Assert.Equal(("16 to 19: 10,000 yen a month", "9,100 円"), (SceneKit.Get<UILabel>(age, "limit_money_text2_").text, SceneKit.Get<UILabel>(info, "money_text_").text));
				Assert.True(SceneKit.Tap(() => SceneKit.Get<Component>(info, "select_button_"), () => !SceneKit.Get<GameObject>(info, "base_obj_").activeInHierarchy));

				SceneKit.Click(SceneKit.Get<Component>(SceneKit.Get<object>(Items(store)[0], "param_obj_"), "buy_button_"));
				SceneKit.Click(SceneKit.Get<Academy.UI.DecisionButton>(SceneKit.Get<BuyPopObject>(store, "popup"), "buy_ok_button"));
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Academy.Popup.Popup>() != null, 300));
				Assert.Equal("今月の課金額が\n年齢制限の上限に達しました。", SceneKit.PopupText());
				Assert.Equal((9100, 0), (user.charge_this_month, server.AccountOf(GameConfig.SessionID).amethyst));
				Assert.Empty(GameConfig.game_config_data.purchase_trans_list);
				Assert.Equal(0, Engine.ExceptionCount);
			}
		}
	}
}
