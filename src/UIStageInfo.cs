/*
 * Shows a stage before battle: its name, its monsters and its rewards. Setting stage fills the
 * popup, and closing it deselects the stage in the battle view.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStageInfo : UIPopupWindow{
	public UILabel	stageName;
	public UIMonsterList monsterListView;
	public UIItemView[] rewardViews;
	public UIBattleView battleView;
	public Stage stage{
		set{
			stageName.text = value.stageName;
			InitStage(value);
		}
	}
	public void InitStage(Stage currStage){
		monsterListView.InitMonsters(currStage.existMonsters);
		
		// Every reward view is emptied first. Only the first rewards.Count views then get an item,
		// and any views left over stay empty.
		if(currStage.rewardPack == null){
			for(int i=0;i<rewardViews.Length;i++){
				NGUITools.DestroyChildren(rewardViews[i].transform);
			}
		}
		else{
			List<Item> rewards = currStage.rewardPack.itemList;
			for(int i=0;i<rewardViews.Length;i++){
				NGUITools.DestroyChildren(rewardViews[i].transform);
				if(i < rewards.Count){
					rewardViews[i].item = rewards[i];
				}
			}
		}
		battleView.SelectStage(currStage);
	}

	protected override void OnClose(){
		base.OnClose();
		battleView.DeselectStage();
	}
}
