// The unit list and its new flags, the unit upgrade (coins fed as soul stones, level up
// with blue gems), evolution, and extracting the extra coins, from the lobby's unit tab.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test launches its own GameHarness in a using block and opens the lobby through LobbyLayout,
/// then checks each result twice: once in the in-memory objects (DataManager, User, the views) and
/// once in the stored rows read back through GameHarness.Stored or StoredCount.
/// </summary>
public class UnitTests {
	/// <summary>
	/// List.Find gives null when no grid item has this unitNo, so the unit tab must be shown first
	/// (ShowUnitListView) for its items to exist.
	/// </summary>
	static UIUnitGridItem ListItem(MainUIManager ui, string unitNo) {
		return ui.unitList.gridItems.Find(i => i.unitNo == unitNo);
	}

	/// <summary>
	/// Grid items with no coin are skipped before the coin numbers are compared; null comes back if
	/// none match.
	/// </summary>
	static UICoinGridItem CoinItem(MainUIManager ui, string coinNo) {
		return ui.unitList.coinView.gridItems.Find(i => i.coin != null && i.coin.coinInfo.coinNo == coinNo);
	}

	/// <summary>
	/// A column (Level, Experience, EvolutionLevel) of the unit's stored row.
	/// </summary>
	static long Stored(string column, string unitNo) {
		// The column name is joined into the query text rather than passed as a parameter, so
		// callers pass only the fixed column names; the unit number goes through @0.
		return long.Parse(GameHarness.Stored("select " + column + " from TB_Local_UnitList where UnitNo = @0;", unitNo));
	}

	/// <summary>
	/// The unit tab opened and the unit's entry touched.
	/// </summary>
	static Unit Select(MainUIManager ui, string unitNo) {
		// Showing the tab builds the grid that ListItem searches; the unit returned is the one the
		// unit view was given by the touch.
		ui.ShowUnitListView();
		ListItem(ui, unitNo).SelectUnit();
		return ui.unitView.unit;
	}

	[Fact]
	public void ANewCoinsUnitsAreListedAsNewUntilSelected() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			int score = User.instance.userScore;
			DataManager.instance.GetCoin("Coin0011").Add(1);
			// A stored level of 1 shows that adding the coin created its unit's row.
			Assert.Equal(1, Stored("Level", "Unit011"));
			// The coin's two new units are counted once, in the score and in the total the profile shows.
			Assert.Equal(score + DataManager.instance.GetUnit("Unit011").GetBattleScore(1) + DataManager.instance.GetUnit("Unit012").GetBattleScore(1),
				User.instance.userScore);
			Assert.Equal(User.instance.userScore, User.instance.userTotalScore);
			Assert.True(DataManager.instance.IsNew("Unit011"));

			ui.ShowUnitListView();
			List<string> listed = ui.unitList.gridItems.ConvertAll(i => i.unitNo);
			// Sorting ordinally makes the check independent of display order, and the list must
			// equal these ten exactly, so a missing or extra unit fails.
			listed.Sort(StringComparer.Ordinal);
			Assert.Equal(new[] { "Unit001", "Unit002", "Unit003", "Unit004", "Unit011", "Unit012", "Unit021", "Unit022", "Unit031", "Unit032" }, listed);
			UIUnitGridItem item = ListItem(ui, "Unit011");
			Assert.True(item.newIcon.activeSelf);
			Assert.False(item.disableLayer.activeSelf);
			// Unit021 is listed but covered by its disable layer, while the new Unit011 is not.
			Assert.True(ListItem(ui, "Unit021").disableLayer.activeSelf);

			// Selecting clears the new flag of the chosen unit only; Unit012, from the same coin,
			// stays new.
			item.SelectUnit();
			Assert.True(ui.unitView.isOpened);
			Assert.Equal("Unit011", ui.unitView.unit.no);
			Assert.False(DataManager.instance.IsNew("Unit011"));
			Assert.False(item.newIcon.activeSelf);
			Assert.True(DataManager.instance.IsNew("Unit012"));
		}
	}

	[Fact]
	public void FedCoinsTurnIntoExperienceAndTheUnitLevelsUpForBlueGems() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			DataManager.instance.GetCoin("Coin0001").Add(3);
			// The part count is taken before the upgrade so that the gain can be checked
			// afterwards as a range of 3 to 6.
			int parts = GameHarness.StoredCount("Item0101");
			Unit unit = Select(ui, "Unit001");
			ui.unitView.SetUpgradeMode();
			UICoinGridItem pick = CoinItem(ui, "Coin0001");
			// The coin is held four times, and one copy is kept, so the fourth touch leaves the
			// count at 3: four held, three fed, one left.
			for (int i = 0; i < 4; i++)
				pick.SelectCoin();
			Assert.Equal(3, pick.selectedCount);

			ui.unitView.upgradeView.Upgrade();
			Assert.Equal(1, DataManager.instance.GetCoin("Coin0001").haveCount);
			Assert.Equal(3, Stored("Experience", "Unit001"));
			// Feeding three copies gives both of the coin's units 3 experience.
			Assert.Equal(3, Stored("Experience", "Unit002"));
			Assert.InRange(GameHarness.StoredCount("Item0101"), parts + 3, parts + 6);
			// The extract panel is open only after the engine has run, not at once.
			EngineHost.Run(5f);
			Assert.True(ui.extractPanel.isOpened);

			long blue = User.instance.blueGem.value;
			Assert.True(unit.isUpgradable);
			// Going from level 1 to 2 costs 10 blue gems and leaves 1 experience, both in memory
			// and in the stored row.
			ui.unitView.LevelUpUnit();
			Assert.Equal(2, Stored("Level", "Unit001"));
			Assert.Equal(2, unit.level);
			Assert.Equal(unit.experience, Stored("Experience", "Unit001"));
			Assert.Equal(1, unit.experience);
			Assert.Equal(blue - 10, User.instance.blueGem.value);
			Assert.True(ui.unitLevelPanel.isOpened);
		}
	}

	[Fact]
	public void NoLevelUpPastTheUserLevelOrWithoutGemsAndNoFeedingOfADecksLastCoin() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			Unit unit = Select(ui, "Unit003");
			ui.unitView.SetUpgradeMode();
			UICoinGridItem pick = CoinItem(ui, "Coin0002");
			pick.SelectCoin();
			// The touch is refused with CoinAlertMessage2 and nothing is selected.
			Assert.Equal(0, pick.selectedCount);
			Assert.Equal(LocalizationManager.instance.GetText("CoinAlertMessage2"), LobbyLayout.LastMessage());

			long blue = User.instance.blueGem.value;
			// At maxUnitRank with ample experience, only the user-level cap can block the level
			// up: the level stays put and no gems are spent.
			unit.level = User.instance.maxUnitRank;
			unit.experience = 100;
			DataManager.instance.UpdateUnitInfo(unit, true);
			ui.unitView.LevelUpUnit();
			Assert.Equal(User.instance.maxUnitRank, unit.level);
			Assert.Equal(blue, User.instance.blueGem.value);
			Assert.Equal(LocalizationManager.instance.GetText("ShortageUserLevel"), LobbyLayout.LastMessage());

			unit.level = 1;
			DataManager.instance.UpdateUnitInfo(unit, true);
			// One gem short of levelUpCost: the level stays 1, the gems are untouched and
			// BlueGemShortage is shown.
			User.instance.blueGem.value = unit.levelUpCost - 1;
			ui.unitView.LevelUpUnit();
			Assert.Equal(1, unit.level);
			Assert.Equal(unit.levelUpCost - 1, User.instance.blueGem.value);
			Assert.Equal(LocalizationManager.instance.GetText("BlueGemShortage"), LobbyLayout.LastMessage());
		}
	}

	/// <summary>
	/// Unit001 raised to the top level of its rank, as level ups would leave it.
	/// </summary>
	static Unit MaxLevel(MainUIManager ui) {
		Unit unit = DataManager.instance.GetUnit("Unit001");
		// The level is saved before the unit is selected, so the unit view opens with the raised
		// level.
		unit.level = 5;
		DataManager.instance.UpdateUnitInfo(unit, true);
		return Select(ui, "Unit001");
	}

	[Fact]
	public void AUnitAtItsTopLevelEvolvesForAStoneElementsAndGems() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			Unit unit = MaxLevel(ui);
			long blue = User.instance.blueGem.value;
			int stones = GameHarness.StoredCount("Item0300"), fire = GameHarness.StoredCount("Item0201");

			// Evolving spends one Item0300, two Item0201 and 100 blue gems, sets evolution level 1
			// and brings the level back to 1.
			ui.unitView.EvolutionUnit();
			Assert.True(ui.evolInfoPanel.isOpened);
			Assert.True(ui.evolInfoPanel.evolBtn.isEnabled);
			ui.evolInfoPanel.Evolve();
			Assert.Equal(stones - 1, GameHarness.StoredCount("Item0300"));
			Assert.Equal(fire - 2, GameHarness.StoredCount("Item0201"));
			Assert.Equal(blue - 100, User.instance.blueGem.value);
			Assert.Equal(1, Stored("EvolutionLevel", "Unit001"));
			Assert.Equal(1, Stored("Level", "Unit001"));
			Assert.Equal(1, unit.evolutionLevel);
			// The unit's max life now matches the unit info for evolution 1, level 1.
			Assert.Equal(DataManager.instance.GetUnitInfo("Unit001", 1, 1).GetMaxLife(1), unit.GetMaxLife(1));
			Assert.False(ui.evolInfoPanel.isOpened);
			// The list item shows the new evolution level without the tab being reopened.
			Assert.Equal(1, ListItem(ui, "Unit001").unit.evolutionLevel);
		}
	}

	[Fact]
	public void EvolutionNeedsTheTopLevelAndEveryRequiredItem() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			Select(ui, "Unit001");
			ui.unitView.EvolutionUnit();
			// Below the top level the panel stays closed and RequiredMaxLevel is shown.
			Assert.False(ui.evolInfoPanel.isOpened);
			Assert.Equal(LocalizationManager.instance.GetText("RequiredMaxLevel"), LobbyLayout.LastMessage());

			// 99 gems is one below the 100 the evolution costs: the panel still opens, but its
			// button is disabled.
			User.instance.blueGem.value = 99;
			MaxLevel(ui);
			ui.unitView.EvolutionUnit();
			Assert.True(ui.evolInfoPanel.isOpened);
			Assert.False(ui.evolInfoPanel.evolBtn.isEnabled);
		}
	}

	[Fact]
	public void ExtractingTheExtraCoinsKeepsOneOfEachAndFeedsTheirUnits() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = LobbyLayout.Open();
			DataManager.instance.GetCoin("Coin0001").Add(2);
			DataManager.instance.GetCoin("Coin0003").Add(2);
			// The main view is refreshed after the coins are added, so the extra-coin icon
			// reflects them.
			ui.InitMainView();
			Assert.True(ui.extraCoinIcon.activeSelf);
			int parts = GameHarness.StoredCount("Item0101");

			ui.ShowUnitListView();
			// After one call Coin0001 and Coin0003 are back to one copy each, Coin0002 is still at
			// one, and Unit001 and Unit003 gain 3 and 1 experience.
			ui.unitList.ExtractExtras();
			Assert.Equal(1, DataManager.instance.GetCoin("Coin0001").haveCount);
			Assert.Equal(1, DataManager.instance.GetCoin("Coin0003").haveCount);
			Assert.Equal(1, DataManager.instance.GetCoin("Coin0002").haveCount);
			Assert.Equal(3, Stored("Experience", "Unit001"));
			Assert.Equal(1, Stored("Experience", "Unit003"));
			Assert.InRange(GameHarness.StoredCount("Item0101"), parts + 3, parts + 6);
			Assert.False(ui.extraCoinIcon.activeSelf);
			EngineHost.Run(5f);
			Assert.True(ui.extractPanel.isOpened);

			ui.extractPanel.Close();
			// With no extras left, a second call opens no panel and adds no experience.
			ui.unitList.ExtractExtras();
			EngineHost.Run(5f);
			Assert.False(ui.extractPanel.isOpened);
			Assert.Equal(3, Stored("Experience", "Unit001"));
		}
	}
}
