/*
 * Controls the stage map: a normal page and a hard page laid side by side, scrolled by moving this
 * transform, plus a zoomed focus on one map item through mapCamera. InitMapPage jumps to the page
 * for the current stage's difficulty, initializes every UIMapItem, focuses the current focusable
 * item and picks a cloud sprite by how many items are visible. Page changes animate through
 * PagingMap, and the arrow buttons are refreshed whenever the page or the focus changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMainMap : MonoBehaviour {
	public bool isHard = false;
	public UILabel mapTitle;
	public GameObject leftArrowBtn;
	public GameObject rightArrowBtn;
	private Transform _thisTransfrom;
	public UISprite cloudView;
	public Camera mapCamera;
	public GameObject focusOutBtn;
	UIMapItem focusedItem = null;
	public GameObject normalMap;
	public GameObject hardMap;
	public UIMapItem[] mapItems;
	public Rect mapPos;
	public static UIMainMap instance {
		get { return MainUIManager.realInstance.mapCtrl; }
	}
	Transform thisTransform {
		get {
			if(_thisTransfrom == null){
				_thisTransfrom = transform;
			}
			return _thisTransfrom;
		}
	}
	/// <summary>
	/// isHard alone backs the page number. The setter also retitles the map and refreshes the
	/// arrows, and it ignores any value other than 0 or 1.
	/// </summary>
	public int currentPage {
		get {
			if(isHard){
				return 1;
			}
			return 0;
		}
		set {
			if(value == 0){
				mapTitle.text = LocalizationManager.instance.GetText("NormalFullStageName");
				SetArrowBtn(value);
				isHard = false;
			}else if(value == 1){
				mapTitle.text = LocalizationManager.instance.GetText("HardFullStageName");
				SetArrowBtn(value);
				isHard = true;
			}
		}
	}
	public float currentXPos {
		get {
			return thisTransform.position.x;
		}
	}


	
	public void ChangeNormalMap () {
		StartCoroutine(PagingMap(0));
	}
	
	public void ChangeHardMap () {
		StartCoroutine(PagingMap(1));
	}

	/// <summary>
	/// Clamps x between 0 (normal page) and minus one screen width in world units (hard page).
	/// </summary>
	public void MoveMap (float pos) {
		if(pos > 0){
			pos = 0;
		}else if(pos < -thisTransform.TransformVector(UIManager.instance.screenSize).x){
			pos = -thisTransform.TransformVector(UIManager.instance.screenSize).x;
		}
		thisTransform.position = new Vector3(pos, thisTransform.position.y, thisTransform.position.z);
	}
	
	public void InitMapPage () {
		// Difficulty 1 maps to page 0 and anything higher to page 1. A difficulty below 1 gives a
		// negative value, which moves nothing and leaves currentPage unchanged.
		int stageDiff = GAMEManager.instance.currStage.difficulty-1;
		if(stageDiff > 1){
			stageDiff = 1;
		}
		if(stageDiff == 0){
			MoveMap(0f);
		}else if(stageDiff == 1){
			MoveMap(thisTransform.TransformVector(Vector3.left*UIManager.instance.screenSize.x).x);
		}
		currentPage = stageDiff;
		int visibleMap = 0;
		focusedItem = null;
		for(int i = 0; i < mapItems.Length; i++){
			if(mapItems[i].InitMap()){
				if(mapItems[i].isCurrentMap && mapItems[i].isFocusable){
					focusedItem = mapItems[i];
				}
				visibleMap++;
			}
		}
		if(focusedItem != null){
			FocusMap(focusedItem);
		}
		// Fewer than four visible items show cloud sprite 1, 2 or 3; zero items, or four and more,
		// hide the clouds.
		if(visibleMap < 4){
			cloudView.enabled = true;
			switch(visibleMap){
			case 1:
				cloudView.spriteName = "map_cloud_1";
				break;
			case 2:
				cloudView.spriteName = "map_cloud_2";
				break;
			case 3:
				cloudView.spriteName = "map_cloud_3";
				break;
			default:
				cloudView.enabled = false;
				break;
			}
		}else{
			cloudView.enabled = false;
		}
	}
	public void SetMapPage (int page = -1) {
		if(page < 0){
			// With no page given, the map snaps by drag distance: dragging more than 20% of a
			// screen width away from either resting page flips to the other page.
			if(thisTransform.localPosition.x < -UIManager.instance.screenSize.x*0.2f && currentPage == 0){
				page = 1;
			}else if(thisTransform.localPosition.x > -UIManager.instance.screenSize.x*0.8f && currentPage == 1){
				page = 0;
			}else{
				page = currentPage;
			}
		}
		StartCoroutine(PagingMap(page));
	}
	
	IEnumerator PagingMap (int page) {
		float xPos = 0;
		if(page == 0){
			xPos = 0;
		}else if(page == 1){
			xPos = thisTransform.TransformVector(Vector3.left*UIManager.instance.screenSize.x).x;
		}
		float speed = 3f;
		// Moves at 3 world units per second toward xPos, then MoveMap snaps exactly onto it, since
		// the last step can overshoot.
		if(xPos < thisTransform.position.x){
			while(xPos < thisTransform.position.x){
				thisTransform.position += Vector3.left*speed*Time.deltaTime;
				yield return null;
			}
			MoveMap(xPos);
		}else if(xPos > thisTransform.position.x){
			while(xPos > thisTransform.position.x){
				thisTransform.position += Vector3.right*speed*Time.deltaTime;
				yield return null;
			}
			MoveMap(xPos);
		}

		currentPage = page;
	}
	
	void SetArrowBtn (int page) {
		if(focusedItem != null){
			leftArrowBtn.SetActive(false);
			rightArrowBtn.SetActive(false);
		}else{
			if(page == 0){
				leftArrowBtn.SetActive(false);
				// On the normal page the right arrow appears only when maxClearStageOrder is at
				// least 20; both arrows stay hidden while an item is focused.
				if(User.instance.maxClearStageOrder >= 20){
					rightArrowBtn.SetActive(true);
				}else{
					rightArrowBtn.SetActive(false);
				}
			}else{
				leftArrowBtn.SetActive(true);
				rightArrowBtn.SetActive(false);
			}
		}
	}
	
	public void FocusMap (UIMapItem focus) {
		mapCamera.transform.position = new Vector3(focus.focusObject.position.x, focus.focusObject.position.y, 0f);
		// Halving orthographicSize from the 1 that FocusOut restores zooms the camera in twofold
		// on the focus object.
		mapCamera.orthographicSize = 0.5f;
		focusOutBtn.SetActive(true);
		for(int i = 0; i < mapItems.Length; i++){
			if(mapItems[i] == focus){
				mapItems[i].Focus(true);
			}else{
				mapItems[i].Zoom(true);
			}
		}
		focusedItem = focus;
		SetArrowBtn(currentPage);
	}
	
	public void FocusOut () {
		MainUIManager.realInstance.CloseStageInfoPopup();
		mapCamera.transform.position = Vector3.zero;
		mapCamera.orthographicSize = 1f;
		focusOutBtn.SetActive(false);
		for(int i = 0; i < mapItems.Length; i++){
			if(mapItems[i] == focusedItem){
				mapItems[i].Focus(false);
			}else{
				mapItems[i].Zoom(false);
			}
		}
		focusedItem = null;
		SetArrowBtn(currentPage);
	}
}
