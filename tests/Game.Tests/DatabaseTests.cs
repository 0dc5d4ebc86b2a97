// The game database: the init script run by InitDataAll at launch, read back through the game's
// own DataManager calls, and the update path when no script exists for a version.
using System.Collections.Generic;
using System.Linq;
using Mono.Data.Sqlite;
using Xunit;

public class DatabaseTests {
	[Fact]
	public void TheInitScriptGivesTheSeedTheGameReadsBack() {
		using (GameHarness game = GameHarness.Launch(false)) {
			DataManager data = DataManager.instance;

			User.isInit = false;
			User user = data.GetUserInfo();
			Assert.Equal("1.50", user.version);
			Assert.Equal(1, user.level);
			Assert.Equal("Board00", user.currBoardNo);

			List<Region> regions = data.GetRegionsAll();
			Assert.Equal(new[] { "Stage0001", "Stage0002", "Stage0003", "Stage0004", "Stage0005" },
				regions.Single(r => r.regionNo == "Region0101").stages);
			Assert.Equal(new[] { "Stage1001", "Stage1002" }, data.GetStagesByRegion("Region1001"));
			Assert.Empty(data.GetStagesByRegion("Region9999"));

			// Stage0001's two spawn rows at 2 s make one frame, its 10 s row another.
			Stage stage = data.GetStage("Stage0001");
			Assert.Equal("Region0101", stage.region.regionNo);
			Assert.Equal("Stage0002", stage.nextStageNo);
			Assert.Contains("Mission001", stage.missionIdList);
			Assert.Equal(new[] { 2f, 10f }, stage.unitFrameList.Select(f => f.frameTime));
			Assert.Equal(new[] { "Unit201", "" }, stage.unitFrameList[0].firstLineUnitIds);
			Assert.Equal(new[] { "", "Unit203" }, stage.unitFrameList[0].secondLineUnitIds);
			Assert.Equal(new[] { "Unit201", "Unit203" }, stage.existMonsters);
			// The previous stage is read with the same merge; an unknown or first stage gives the default one.
			Stage prev = data.GetPrevStage(data.GetStage("Stage0002"));
			Assert.Equal("Stage0001", prev.stageNo);
			Assert.Equal(2, prev.unitFrameList.Count);
			Assert.Equal(GAMEManager.instance.defaultStageNo, data.GetStage("Stage9999").stageNo);
			Assert.Equal(GAMEManager.instance.defaultStageNo, data.GetPrevStage(data.GetStage("Stage0000")).stageNo);

			Coin coin = data.GetCoinAll().Single(c => c.coinNo == "Coin0001");
			Assert.Equal(CoinKind.Unit, coin.kind);
			Assert.Equal(CoinRank.Bronze, coin.rank);
			Assert.All(coin.sides, s => Assert.NotNull(s));
			Assert.Equal(new[] { "Coin0001", "Coin0002" }, data.GetDeckUnitCoins().Take(2).Select(c => c.coinNo));
			// Monsters' magics have no coin.
			Assert.Equal(string.Empty, data.GetCoinByMagic(data.GetMagic("Magic3011")).coinNo);
			Assert.Equal(string.Empty, data.GetCoinByMagic(data.GetMagic("Magic3112")).coinNo);
			// No bronze unit of that element: no soul stone.
			Assert.Null(data.GetRandomSoul(CoinRank.Bronze, ElementType.Light));

			// The chest numbers a stage's rewards and the free chest are built from are all seeded.
			for (int i = 1; i <= 4; i++)
				Assert.Equal(ElementType.Ice, data.GetChest(Commons.GetChestNoByIndex(i, ElementType.Ice)).type);
			Assert.NotNull(data.GetChest(Commons.GetChestNoByIndex(0)));
			List<ChestSlot> slots = data.GetChestInventoryAll();
			Assert.Equal("ChestNone0", slots.Single(s => s.slotNo == "Slot000").chest.itemNo);
			Assert.False(slots.Single(s => s.slotNo == "Slot004").isUsable);

			ShopItem shop = data.GetShopItems().Single(s => s.itemNo == "Shop0002");
			Assert.Equal("BlueGem", shop.costType);
			Assert.Equal(TimeInterval.Day, shop.intervalTime);

			List<Quest> quests = data.GetQuestsAll();
			Quest quest = quests.Single(q => q.questNo == "Quest0001");
			Assert.Equal(QuestType.ClearStage, quest.type);
			Assert.Equal(TimeInterval.Day, quest.interval);
			Assert.Contains(quests, q => q is Achievement);
			Assert.DoesNotContain(data.GetQuestsAll(true), q => q is Achievement);

			// A reader stays readable while a query nested in its loop runs and closes.
			SqliteDataReader reader = DbAccess.instance.ExecuteQuery("select RegionNo from TB_Local_RegionList order by RegionNo;");
			int read = 0;
			while (reader.Read()) {
				data.GetStagesByRegion(reader.GetValue(0).ToString());
				read++;
			}
			DbAccess.instance.CloseSqlConnection(false);
			Assert.Equal(regions.Count, read);

			// With the user's row gone the profile is read as it is.
			data.DeleteUserInfo();
			User.isInit = false;
			data.GetUserInfo();
			Assert.False(User.isInit);
		}
	}

	[Fact]
	public void SavedStageFramesHoldOnlyWhatEachLaneHolds() {
		using (GameHarness game = GameHarness.Launch(false)) {
			Stage stage = DataManager.instance.GetStage("Stage0002");
			stage.unitFrameList = new List<StageFrame> {
				new StageFrame { frameTime = 3f, firstLineUnitIds = new List<string> { "Unit202", "Unit201" },
					secondLineUnitIds = new List<string> { "Unit204" }, thirdLineUnitIds = new List<string>() },
				new StageFrame { frameTime = 8f, firstLineUnitIds = new List<string>(),
					secondLineUnitIds = new List<string>(), thirdLineUnitIds = new List<string> { "Unit203" } }
			};
			DataManager.instance.UpdateStage(stage);
			Stage saved = DataManager.instance.GetStage("Stage0002");
			Assert.Equal(new[] { "Unit202", "Unit201" }, saved.unitFrameList[0].firstLineUnitIds);
			Assert.Equal(new[] { "Unit204", "" }, saved.unitFrameList[0].secondLineUnitIds);
			Assert.Equal(new[] { "" }, saved.unitFrameList[1].firstLineUnitIds);
			Assert.Equal(new[] { "Unit203" }, saved.unitFrameList[1].thirdLineUnitIds);
		}
	}

	[Fact]
	public void AnUpdateWithNoScriptLeavesTheVersionEmpty() {
		using (GameHarness game = GameHarness.Launch(false)) {
			bool done = false;
			DataManager.instance.UpdateVersion("1.50", "1.60", () => done = true);
			UnityEngine.EngineHost.RunUntil(() => done, 5f);
			Assert.True(done);
			Assert.Equal(string.Empty, User.instance.version);
		}
	}
}
