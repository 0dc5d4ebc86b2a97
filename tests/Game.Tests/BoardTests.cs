// Boards in the lobby's board tab: parts combined into a board, a board equipped, boards
// levelled up by the experience a stage gives.
using UnityEngine;
using Xunit;

public class BoardTests {
	/// <summary>
	/// The lobby with its main menu on screen and the board tab: one board view per board, four
	/// unit slots and the legend slot each, the board the lobby's start shows as the board panel.
	/// </summary>
	internal static MainUIManager Lobby() {
		MainUIManager ui = ChestTests.Lobby();
		ui.PushUIStack(ui.mainUI);
		for (int i = 0; i < 5; i++)
			ui.tabViews[i] = LobbyLayout.Screen<UIBase>(ui.transform);
		UIBoardInfoView view = LobbyLayout.Child<UIBoardInfoView>(ui.transform);
		view.boardExp = LobbyLayout.Child<UIExpBar>(view.transform);
		view.boards = new UIMainBoard[3];
		GameObject coinButtons = LobbyLayout.Prefab<UICoinButtons>().gameObject;
		for (int i = 0; i < 3; i++) {
			UIMainBoard board = LobbyLayout.Child<UIMainBoard>(view.transform);
			board.boardNo = "Board0" + i;
			board.manaBar = LobbyLayout.Child<UIGaugeBar>(board.transform);
			board.magicSlots = new UICoinSlot[0];
			board.unitSlots = new UICoinSlot[Board.maxUnitCoinCount];
			for (int s = 0; s <= board.unitSlots.Length; s++) {
				UIMainCoinSlot slot = LobbyLayout.Child<UIMainCoinSlot>(board.transform);
				slot.prefDesc = coinButtons;
				if (s < board.unitSlots.Length)
					board.unitSlots[s] = slot;
				else
					board.legendSlot = slot;
			}
			board.boardPartView = LobbyLayout.Child<UIBoardPartView>(board.transform);
			view.boards[i] = board;
		}
		ui.boardView = view;
		ui.boardPanel = view.GetBoard(Board.currBoard);
		ui.ShowMainMenu(MainMenu.Board);
		return ui;
	}

	static void GetParts(params string[] itemNos) {
		foreach (string itemNo in itemNos)
			Assert.True(Item.Create(itemNo, 1).ApplyItem());
	}

	[Fact]
	public void PartsFromRewardsCombineIntoTheCrystalBoardWhichIsThenEquipped() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = Lobby();
			UIBoardInfoView view = ui.boardView;
			Assert.Equal(LocalizationManager.instance.GetText("Equipped"), view.useLabel.text);

			GetParts("Item0501", "Item0502", "Item0503");
			Assert.True(ItemManager.instance.IsNew("Board01"));
			view.SetCrystalBoard();
			UIMainBoard crystal = view.boards[1];
			Assert.False(ItemManager.instance.IsNew("Board01"));
			Assert.False(view.useBtnObject.activeSelf);
			Assert.True(crystal.boardPartView.combineBtn.activeSelf);

			crystal.boardPartView.CombineBoard();
			Assert.Equal("Y", GameHarness.Stored("select Usable from TB_Local_BoardList where BoardNo = @0;", "Board01"));
			view.RefreshBoardInfo(crystal.currBoard);
			Assert.Equal(LocalizationManager.instance.GetText("Equip"), view.useLabel.text);

			view.EquipBoard();
			Assert.Equal("Board01", Board.currBoard.boardNo);
			Assert.Equal("Board01", GameHarness.Stored("select BoardNo from TB_Local_UserInfo where UserId = @0;", User.instance.userId));
			Assert.Equal(LocalizationManager.instance.GetText("Equipped"), view.useLabel.text);
			Assert.Same(crystal, UIBoard.instance);
		}
	}

	[Fact]
	public void AMissingPartBlocksTheCombineAndExperienceLevelsABoardUpToItsCap() {
		using (GameHarness game = GameHarness.Launch()) {
			MainUIManager ui = Lobby();
			UIBoardInfoView view = ui.boardView;
			GetParts("Item0504", "Item0506");
			view.SetAncientBoard();
			UIBoardPartView parts = view.boards[2].boardPartView;
			Assert.False(parts.combineBtn.activeSelf);
			parts.CombineBoard();
			Assert.False(view.boards[2].currBoard.isUsable);
			Assert.Equal("N", GameHarness.Stored("select Usable from TB_Local_BoardList where BoardNo = @0;", "Board02"));

			// The experience of a stage's end: one level at a time, the rest kept, the new level's
			// stats loaded; the last level takes no more.
			Board board = Board.currBoard;
			Assert.Equal(2, board.AddExp(130));
			Assert.Equal(30, board.currExp);
			Assert.Equal(6, board.availableCoin);
			Assert.Equal("2", GameHarness.Stored("select BoardLevel from TB_Local_BoardList where BoardNo = @0;", "Board00"));
			Assert.Equal(3, board.AddExp(400));
			Assert.Equal(3, board.AddExp(1000));
			Assert.Equal(230, board.currExp);
			Assert.Equal("230", GameHarness.Stored("select Experience from TB_Local_BoardList where BoardNo = @0;", "Board00"));
			view.SetStoneBoard();
			Assert.Equal("Lv.3", view.boardLevel.text);
		}
	}
}
