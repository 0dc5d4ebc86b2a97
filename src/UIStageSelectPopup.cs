/*
 * Popup for picking a difficulty for a region. region.stages is laid out in blocks of stageCount
 * stages, one block per difficulty, so difficulty d starts at index d*stageCount. The chosen
 * difficulty is stored in PlayerPrefs, and setting it rebuilds the monster list and reward views
 * from that block. The region must be set before the difficulty, because the derived properties
 * read it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStageSelectPopup : UIPopupWindow{
	public Region region{
		get{return _region;}
		set{
			_region = value;
			regionName.text = _region.name;
			// The difficulty getter loads the stored value on first use, so the saved choice gets
			// checked.
			difficultyToggles[difficulty].Set(true, false);
		}
	}
	Region _region;
	Stage currStartStage{
		get{return DataManager.instance.GetStage(currStartStageNo);}
	}
	public string currStartStageNo{
		// Example: with stageCount 5 and difficulty 2, the start stage is region.stages[10].
		get{return region.stages[difficulty*region.stageCount];}
	}

	public UILabel regionName;
	public UIToggle[] difficultyToggles;
	public Color[] difficultyColors;
	public UISprite difficultyLayer;
	public UILabel regionStageLabel;
	public UIMonsterList monsterListView;
	public GameObject[] rewardViews;

	/// <summary>
	/// A value of -1 means not yet loaded from PlayerPrefs.
	/// </summary>
	int _difficulty = -1;
	public int difficulty{
		get{
			if(_difficulty < 0){
				_difficulty = PlayerPrefs.GetInt("HellDifficulty", 0);
			}
			return _difficulty;
		}
		set{
			_difficulty = value;
			PlayerPrefs.SetInt("HellDifficulty", _difficulty);
			if(_difficulty >= 0){
				ShowDifficultyInfo();
			}
		}
	}

	public int maxEnableDifficulty{
		get{
			if(!string.IsNullOrEmpty(region.regionNo)){
				// Example: with startStageOrder 11, stageCount 5 and maxClearStageOrder 20,
				// orderDif is 10, and integer division gives 2. If nothing in the region is
				// cleared, the result is 0.
				int orderDif = User.instance.maxClearStageOrder - (region.startStageOrder - 1);
				if(orderDif > 0){
					orderDif /= region.stageCount;
					return orderDif;      
				}
			}
			
			return 0;
		}
	}

	public void SetDIfficulty(UIToggle difToggle){
		if(difToggle.value){
			for(int i=0;i<difficultyToggles.Length;i++){
				if(difToggle == difficultyToggles[i]){
					// Choosing a locked difficulty shows an alert and checks the highest unlocked
					// toggle instead of changing the difficulty.
					if(maxEnableDifficulty < i){
						UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("NotOpenedDifficulty"));
						difficultyToggles[maxEnableDifficulty].Set(true, true);
					}
					else
						difficulty = i;
					break;
				}
			}
		}
	}

	void ShowDifficultyInfo(){
			difficultyLayer.color = difficultyColors[difficulty];
			regionStageLabel.text = region.name + " - " + currStartStage.clearDescription;
		
			List<string> monsters = new List<string>();
			List<Item> rewards = new List<Item>();
			for(int i=0;i<region.stageCount;i++){
				Stage stage = DataManager.instance.GetStage(region.stages[difficulty*region.stageCount+i]);
				// Stages with an empty stageNo add no monsters or rewards.
				if(!string.IsNullOrEmpty(stage.stageNo)){
					for(int j=0;j<stage.existMonsters.Count;j++){
						if(!monsters.Contains(stage.existMonsters[j])){
							monsters.Add(stage.existMonsters[j]);
						}
					}
					if(stage.rewardPack != null){
						for(int j=0;j<stage.rewardPack.itemList.Count;j++){
							bool findReward = false;
							// A reward whose itemNo matches an earlier entry is dropped. One that
							// matches only that entry's itemType replaces it, so each type keeps
							// the latest stage's item.
							for(int k=0;k<rewards.Count;k++){
								if(rewards[k].itemNo == stage.rewardPack.itemList[j].itemNo){
									findReward = true;
									break;
								}
								if(rewards[k].itemType == stage.rewardPack.itemList[j].itemType){
									rewards[k] = stage.rewardPack.itemList[j];
									findReward = true;
									break;
								}
							}
							if(!findReward){
								rewards.Add(stage.rewardPack.itemList[j]);
							}
						}
					}
				}
			}
			monsterListView.InitMonsters(monsters);
			for(int i=0;i<rewardViews.Length;i++){
				NGUITools.DestroyChildren(rewardViews[i].transform);
				// Views past the number of rewards are only cleared and get no item.
				if(i < rewards.Count){
					rewardViews[i].GetComponent<UIItemView>().item = rewards[i];
				}
			}
	}
}
