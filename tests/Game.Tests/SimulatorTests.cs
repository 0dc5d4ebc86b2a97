// The development simulator scene (no player path loads it): the idle stage with the
// SimulatorManager, the stage editor, and the simulator's coin and unit lists.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SimulatorTests {
	/// <summary>
	/// A list of the scene: its view on a grid in a scrolled panel, filled when it is enabled.
	/// </summary>
	static T List<T>(GameObject prefItem) where T : MonoBehaviour {
		GameObject grid = LobbyLayout.Grid(StageUIManager.realInstance.transform).gameObject;
		grid.SetActive(false);
		T view = grid.AddComponent<T>();
		typeof(T).GetField(typeof(T) == typeof(UISimulatorCoinGridView) ? "prefCoinItem" : "prefItem").SetValue(view, prefItem);
		grid.SetActive(true);
		return view;
	}

	[Fact]
	public void TheSimulatorPutsAnyCoinOnTheBoardAndItsWinIsStoredWithoutRewards() {
		using (GameHarness game = GameHarness.Launch()) {
			// The developer opens the scene in the editor.
			SceneManager.LoadScene("Simulator");
			SimulatorManager simulator = null;
			StageIdleManager stage = StageScene.Open<StageIdleManager>(s => {
				simulator = s.gameObject.AddComponent<SimulatorManager>();
				simulator.slotIndex = 2;
				s.gameObject.AddComponent<UIStageEditor>();
			});
			Assert.True(EngineHost.RunUntil(() => stage.currState == StageState.Play, 10f));
			Assert.Equal(GAMEManager.instance.currStage.stageNo, stage.currStage.stageNo);

			// Every unit coin is offered, owned or not, after an empty one that clears the slot.
			UISimulatorCoinGridView coins = List<UISimulatorCoinGridView>(StageScene.Prefab<UISimulatorCoinGridItem>("CoinItem").gameObject);
			UISimulatorCoinGridItem[] items = coins.GetComponentsInChildren<UISimulatorCoinGridItem>();
			Assert.Equal(8, items.Length);
			Assert.Null(items[0].coin);
			UIUnitCoinSlot slot = UIBoard.instance.unitSlots[2] as UIUnitCoinSlot;
			items.Single(i => i.coin != null && i.coin.coinInfo.coinNo == "Coin0021").OnSelectItem();
			Assert.Equal("Coin0021", slot.unitCoin.coinInfo.coinNo);
			items[0].OnSelectItem();
			Assert.True(slot.isEmpty);

			// The enemy list holds the monsters and bosses; a second pick drops a unit again.
			UISimulatorUnitGridView units = List<UISimulatorUnitGridView>(StageScene.Prefab<UISimulatorUnitGridItem>("UnitItem", i => {
				i.gameObject.AddComponent<UISprite>();
				i.gameObject.AddComponent<UIButton>();
				LobbyLayout.Child<UILabel>(i.transform);
			}).gameObject);
			UISimulatorUnitGridItem[] enemies = units.GetComponentsInChildren<UISimulatorUnitGridItem>();
			Assert.Equal(new[] { "Unit201", "Unit202", "Unit203", "Unit204", "Unit301", "Unit302", "Unit303", "Unit304",
				"Unit311", "Unit312", "Unit313", "Unit314", "Unit319", "Unit900" },
				enemies.Select(i => i.unitNo).OrderBy(n => n));
			enemies[1].SelectUnit();
			Assert.Same(enemies[1], units.selectedItem);
			enemies[1].SelectUnit();
			Assert.Null(units.selectedItem);

			// The stage boss falls: the clear is stored, the rewards are listed but not granted.
			long gems = User.instance.blueGem.value;
			StageScene.Kill(StageScene.Boss(Team.Enemy));
			Assert.True(EngineHost.RunUntil(() => stage.currState == StageState.Success, 5f));
			Assert.Equal(1, StageScene.ClearOrder("Region0101"));
			Assert.NotEmpty(stage.rewardList);
			Assert.All(stage.rewardList, item => Assert.False(item.isApplied));
			Assert.Equal(gems, User.instance.blueGem.value);
			Assert.True(StageUIManager.realInstance.finishPanel.isOpened);
		}
	}

	[Fact]
	public void TheSimulatorPlaysTheDungeonWhenAskedAndLosesItAtTimeOut() {
		using (GameHarness game = GameHarness.Launch()) {
			GAMEManager.instance.currDungeon = DataManager.instance.GetStage("Stage1101");
			SceneManager.LoadScene("Simulator");
			StageIdleManager stage = StageScene.Open<StageIdleManager>(s => s.gameObject.AddComponent<SimulatorManager>().isDungeon = true);
			Assert.Equal("Stage1101", stage.currStage.stageNo);
			Assert.True(EngineHost.RunUntil(() => stage.currState == StageState.Failure, 200f, 0.1f));
			Assert.Equal(0, StageScene.ClearOrder("Region1101"));
		}
	}
}
