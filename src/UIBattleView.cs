/*
 * Battle screen panel that keeps the selected stage and shows the start button with a "STAGE name"
 * label only when that stage has a name. Opening it hides tabView, selects GAMEManager's current
 * stage and lays out UIMainMap; closing it shows tabView again.
 */
using UnityEngine;

public class UIBattleView : UIBase {
	public GameObject tabView;
	public GameObject startBtn;
	public UILabel selectStageLabel;
	private Stage _selectedStage;
	[HideInInspector]
	public string selectedStageNo = string.Empty;
	private string selectedStageName = string.Empty;

	public static UIBattleView instance {
		get { return MainUIManager.realInstance.battleView; }
	}
	public Stage selectedStage {
		get { return _selectedStage; }
		set {
			_selectedStage = value;
			// A blank stageNo, as from the new Stage that DeselectStage passes in, clears both
			// cached strings, so InitStageLabel hides startBtn and leaves the label text as it
			// was.
			if(string.IsNullOrEmpty(_selectedStage.stageNo)){
				selectedStageNo = string.Empty;
				selectedStageName = string.Empty;
			}else{
				selectedStageNo = _selectedStage.stageNo;
				selectedStageName = _selectedStage.stageName;
			}
			InitStageLabel();
		}
	}

	protected override void OnOpen () {
		base.OnOpen();
		InitBattle();
		tabView.SetActive(false);
	}
	protected override void OnClose () {
		base.OnClose();
		tabView.SetActive(true);
	}
	
	void InitBattle () {
		Region targetRegion = GAMEManager.instance.GetRegion();
		// For this one region, a current stage whose order differs from the region's
		// startStageOrder is replaced by the region's first stage.
		if(targetRegion.regionNo == "Region0105"){
			if(targetRegion.startStageOrder != GAMEManager.instance.currStage.stageOrder){
				GAMEManager.instance.currStage = DataManager.instance.GetStage(targetRegion.stages[0]);
			}
		}
		selectedStage = GAMEManager.instance.currStage;
		UIMainMap.instance.InitMapPage();
	}
	
	public void SelectStage (Stage stage) {
		selectedStage = stage;
	}
	
	public void DeselectStage () {
		selectedStage = new Stage();
	}
	
	void InitStageLabel () {
		if(string.IsNullOrEmpty(selectedStageName)){
			startBtn.SetActive(false);
		}else{
			startBtn.SetActive(true);
			selectStageLabel.text = "STAGE "+selectedStageName;
		}
	}
}
