/*
 * Runs a two-level map, where each region opens out into markers for its stages. UIMapItem holds
 * the shared focus, zoom and current-map rules, and Focus passes through to the subclass OnFocus
 * only while isFocusable is true. When a UIMapRegion is focused, it builds one stage marker from a
 * prefab for each of its stages and initializes each marker; unfocusing destroys those markers. A
 * UIMapStage shows a current, clear or locked sprite, and while current it polls
 * GAMEManager.currStage until another stage is chosen. InitMap must run first, because Focus,
 * Select and OnPlay read the region or stage it loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class UIMapItem : MonoBehaviour{
	public GameObject picker;
	public Transform focusObject;
	/// <summary>
	/// Subclasses can override isFocusable and ignore this flag, as UIMapStage does by always
	/// returning false.
	/// </summary>
	[SerializeField]private bool _isFocusable = true;
	public virtual bool isFocusable{
		get{return _isFocusable;}
	}
	
	[HideInInspector]
	public bool isFocused;
	protected bool _isCurrentMap;
	public virtual bool isCurrentMap{
		get{return _isCurrentMap;}
		// The base setter only turns the picker on or off to match; the subclasses replace or
		// extend this behaviour.
		protected set{
			_isCurrentMap = value;
			if(picker != null)
				picker.SetActive(_isCurrentMap);
		}
	}
	
	public abstract bool InitMap(string no = "");
	public abstract void Select();
	public abstract void OnPlay();

	public void Zoom(bool zoom){OnZoom(zoom);}
	/// <summary>
	/// When the item is not focusable, neither isFocused nor OnFocus changes.
	/// </summary>
	public void Focus(bool focus){
		if(isFocusable){
			isFocused = focus;
			OnFocus(focus);
		}
	}

	protected abstract void OnZoom(bool zoom);
	protected abstract void OnFocus(bool focus);
}

public class UIMapRegion : UIMapItem{
	public string regionNo;
	public UILabel regionName;
	Region region;
	public GameObject regionView;
	public UIButton regionBtn;
	public GameObject stageView;
	public GameObject prefStageMarker;
	public Vector3[] markersPos;
	bool isPlayable;
	public override bool isCurrentMap{
		get{return base.isCurrentMap;}
		// This override does not call the base setter, so the picker is never deactivated here;
		// only its sprite and position tween change.
		protected set{
			_isCurrentMap = value;
			if(picker != null){
				UISprite pickerSprite = picker.GetComponent<UISprite>();
				TweenPosition tPos = picker.GetComponent<TweenPosition>();
				if(pickerSprite != null && tPos != null){
					if(isCurrentMap){
						pickerSprite.spriteName = "battle_start";
						tPos.enabled = true;
						tPos.PlayForward();
						tPos.ResetToBeginning();		
					}
					else{			
						if(isPlayable){
							pickerSprite.spriteName = "battle_start_u";
							tPos.ResetToBeginning();
							tPos.enabled = false;
						}
						else{
							pickerSprite.spriteName = "battle_start_n";
							tPos.ResetToBeginning();
							tPos.enabled = false;
						}
					}
				}
			}
		}
	}
	public override bool InitMap(string no = ""){
		if(!string.IsNullOrEmpty(no)) regionNo = no;

		region = GAMEManager.instance.GetRegion(regionNo);
		regionName.text = region.name;
		// Example: with maxClearStageOrder 4, a region starting at order 5 is playable, but one
		// starting at order 6 is not. The early return skips Focus(false), so an unplayable region
		// never runs OnZoom from here.
		if(region.startStageOrder > User.instance.maxClearStageOrder + 1){
			isPlayable = false;
			return false;
		}
		else{
			isPlayable = true;
		}
		
		// Through OnFocus, this reaches OnZoom(false), which shows the region view and sets
		// current-map state, and it also destroys any stage markers.
		Focus(false);

		return true;
	}
	override public void Select(){
		if(isPlayable)
			UIMainMap.instance.FocusMap(this);
	}

	protected override void OnFocus(bool focus){
		OnZoom(focus);

		if(focus){
			if(stageView != null){
				stageView.SetActive(true);
				// markersPos is indexed by the stage index, so it needs at least as many entries
				// as region.stages.
				for(var i=0;i<region.stages.Count;i++){
					GameObject go = (GameObject)Instantiate(
						prefStageMarker,
						stageView.transform
					);
					if(go != null){
						UIMapItem mapItem = go.GetComponent<UIMapItem>();
						if(mapItem != null){
							mapItem.InitMap(region.stages[i]);
							// Selecting the matching marker makes it GAMEManager's current stage
							// and opens its info popup.
							if(region.stages[i] == UIBattleView.instance.selectedStage.stageNo){
								mapItem.Select();
							}
						}
						go.transform.localPosition = markersPos[i];
					}
				}
			}
		}
		else{
			if(stageView != null){
				NGUITools.DestroyChildren(stageView.transform);
			}
		}
	}
	protected override void OnZoom(bool zoom){
		if(zoom){
			if(stageView != null){
				stageView.SetActive(false);
			}

			regionView.SetActive(false);
			regionBtn.isEnabled = false;
		}
		else{
			if(stageView != null){
				stageView.SetActive(false);
			}

			regionView.SetActive(true);
			if(isPlayable){
				regionBtn.isEnabled = true;
			}
			else{
				regionBtn.isEnabled = false;
				// A region that is unplayable and not focusable is hidden completely, not just
				// disabled.
				if(!isFocusable){
					regionView.SetActive(false);
				}
			}
		
			Stage currStage = GAMEManager.instance.currStage;
			// The region counts as current when GAMEManager.currStage belongs to it.
			if(currStage.region.regionNo == regionNo){
				isCurrentMap = true;
			}
			else{
				isCurrentMap = false;
			}
		}
	}
	public override void OnPlay(){
		if(isPlayable && region.stages.Count > 0){
			// new battle on region
			MainUIManager.realInstance.OpenStageSelectPopup(region);
		}
	}
}
public class UIMapStage : UIMapItem{
	public string stageNo;
	public UILabel	stageName;
	public UISprite markerView;
	public GameObject nameBG;
	Stage stage;
	System.Collections.IEnumerator currentChecker;

	public override bool isFocusable{
		get{return false;}
	}
	public override bool isCurrentMap{
		get{return base.isCurrentMap;}
		protected set{
			// Calling the base setter also toggles the picker. Becoming current starts a single
			// CurrentChecker, guarded by the null check, and losing current stops it and clears
			// the reference.
			base.isCurrentMap = value;
			if(value){
				markerView.spriteName = "battle_cur";
				markerView.GetComponent<UIButton>().normalSprite = "battle_cur";
				if(currentChecker == null){
					currentChecker = CurrentChecker();
					StartCoroutine(currentChecker);
				}
			}
			else{
				markerView.spriteName = "battle_clear";
				markerView.GetComponent<UIButton>().normalSprite = "battle_clear";
				if(currentChecker != null){
					StopCoroutine(currentChecker);
					currentChecker = null;
				}
			}
		}
	}
	
	public override bool InitMap(string no = ""){
		if(!string.IsNullOrEmpty(no)) stageNo = no;
		
		stage = DataManager.instance.GetStage(stageNo);
		stageName.text = stage.stageName;

		if(GAMEManager.instance.currStage.stageNo == stageNo){
			isCurrentMap = true;
		}
		else{
			isCurrentMap = false;
			int clearStageOrder = User.instance.regionClearStageOrder[stage.region.regionNo];
			// Example: with clearStageOrder 3, stages up to order 4 show as clear, while order 5
			// is locked unless it is the region's start stage. A locked stage also has its button
			// disabled.
			if(stage.stageOrder <= clearStageOrder+1 || stage.stageOrder == stage.region.startStageOrder){
				markerView.spriteName = "battle_clear";
			}
			else{
				markerView.spriteName = "battle_lock";
				GetComponent<UIButton>().isEnabled = false;
			}
		}

		// Picks out the region's last stage. For example, start 10 with count 5 gives order 14,
		// which gets the full-size name background and a red name.
		if(stage.stageOrder == stage.region.startStageOrder + stage.region.stageCount-1){
			nameBG.transform.localScale = Vector3.one;
			stageName.color = Color.red;
		}
		else{
			nameBG.transform.localScale = Vector3.one*0.7f;
			stageName.color = Color.white;
		}

		return true;
	}

	/// <summary>
	/// Setting isCurrentMap here starts the checker, which later clears the marker once currStage
	/// moves to another stage.
	/// </summary>
	override public void Select(){
		GAMEManager.instance.currStage = stage;
		isCurrentMap = true;

		markerView.spriteName = "battle_cur";

		MainUIManager.realInstance.OpenStageInfoPopup(stage);
	}
	protected override void OnZoom(bool zoom){}
	protected override void OnFocus(bool focus){}
	public override void OnPlay(){}

	IEnumerator CurrentChecker(){
		// Polls every half second while this stage stays current. Afterward, clearing isCurrentMap
		// restores the clear sprite and releases the checker reference.
		while(stage.stageNo == GAMEManager.instance.currStage.stageNo){
			yield return new WaitForSeconds(0.5f);
		}

		if(isCurrentMap){
			isCurrentMap = false;
		}
	}
}
