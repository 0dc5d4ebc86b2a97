/*
 * Level-up popup for a board. Assigning board fills in its name, level and mana stats, and
 * assigning addSlot shows how many coin slots were gained. SetClosable enables the close button
 * and, when slots were gained, first offers a trip to the board menu and starts the NewCoinSlot
 * tutorial if it has not been shown.
 */
using UnityEngine;

public class UIBoardLevelPopup : UIPopupWindow {
	private int _addSlot;

	[SerializeField] private UILabel boardName;
	[SerializeField] private UILabel boardLevel;
	[SerializeField] private UILabel[] boardAttrs;

	public UIButton closeBtn;

	public Board board {
		set {
			boardName.text = value.boardName;
			boardLevel.text = "Lv." + value.level;
			boardAttrs[0].text = LocalizationManager.instance.GetText("MaxMana") + " " + value.maxMana.ToString("F0");
			boardAttrs[1].text = LocalizationManager.instance.GetText("StartMana") + " " + value.startMana.ToString("F0");
			boardAttrs[2].text = LocalizationManager.instance.GetText("ManaRegeneration") + " " + value.manaRecovery.ToString("F1");
		}
	}
	/// <summary>
	/// 0 clears the fourth label; 1 shows the AddSlot text followed by " +1".
	/// </summary>
	public int addSlot {
		private get { return _addSlot; }
		set {
			_addSlot = value;
			if(_addSlot == 0) boardAttrs[3].text = string.Empty;
			else boardAttrs[3].text = LocalizationManager.instance.GetText("AddSlot") + " +" + _addSlot.ToString("F0");
		}
	}

	protected override void OnOpen() {
		base.OnOpen();
		SoundManager.instance.Play("BoardLvSound");
	}

	/// <summary>
	/// Both paths enable the close button; the tutorial path returns early after starting the
	/// tutorial.
	/// </summary>
	public void SetClosable () {
		if(addSlot > 0) {
			UIMessagePopup mp = UIManager.instance.OpenOKPopup(LocalizationManager.instance.GetText("BoardMessage1"), GoToBoard);
			mp.transform.SetParent(transform, false);
			mp.buttonLabels[0].text = LocalizationManager.instance.GetText("BoardInfo");
			mp.buttonLabels[1].text = LocalizationManager.instance.GetText("Close");

			if(!TutorialManager.instance.CheckTutorialShown(Tutorial.NewCoinSlot)) {
				closeBtn.isEnabled = true;
				closeBtn.defaultColor = Color.white;
				TutorialManager.instance.InitTutorial(Tutorial.NewCoinSlot);
				TutorialManager.instance.StartTutorial();
				return;
			}
		}
		closeBtn.isEnabled = true;
		closeBtn.defaultColor = Color.white;
	}
	/// <summary>
	/// Sets the main menu's start tab to Board before leaving, so the menu opens there.
	/// </summary>
	public void GoToBoard() {
		GAMEManager.instance.startTab = MainMenu.Board;
		StageManager.instance.ExitStage();
	}
}
