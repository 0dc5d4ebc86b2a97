/*
 * Drives the stage screen's UI: labels, background, board, battle-map camera zoom, alerts and
 * popups. InitStageUI fills the labels and creates the background and board only when they are
 * missing. Ready is the start sequence: it pauses timers, shows the boss appearance and the start
 * banner, then resumes time, calls StageManager.StartStage and starts the board. The zoom
 * coroutines share the mapZoom field so at most one is tracked at a time, and every alert shares
 * alertObject, so a new alert removes the one before it. ChangeMap swaps the background with a
 * crossfade or a slide, then initializes the stage again with false.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;

public class StageUIManager : UIManager {

    /// <summary>
    /// Gives null when the current UIManager is a different kind of UI manager, so callers must
    /// check before using it on other screens.
    /// </summary>
    public static StageUIManager realInstance { get { return (UIManager.instance != null && UIManager.instance is StageUIManager)? UIManager.instance as StageUIManager : null; } }

    private UIBattleMap _battleMap;
    /// <summary>
    /// Searches the scene on first use and caches the result; if no UIBattleMap is found, the
    /// search repeats on every access.
    /// </summary>
    public UIBattleMap battleMap { get { if( _battleMap == null ) _battleMap = FindObjectOfType<UIBattleMap>(); return _battleMap; } }

    public UIHealthBar leftHealthBar;
    public UIHealthBar rightHealthBar;
    public UILabel regionLabel;
    public UILabel stageLabel;
    public UILabel startLabel;
    public UILabel startRegionLabel;

    public UILabel playTimeLabel;
    public UIRegionProgress regionProgress;
    public UITimeProgress timeProgress;

    public Transform playUIPanel;

    public Transform bgPanel;
    public UIFinishStage finishPanel;
    public UISetting settingPanel;
    public UIBasicSprite currBackground;
    /// <summary>
    /// Offset of the background now shown; ChangeMap shifts a same-named background by the
    /// difference to the next offset.
    /// </summary>
    public float currBGOffset = 0f;
    public UITutorial tutorialPanel;

    public GameObject endingPrefab;

    public GameObject prefFinalEnding;

    public UISpeechController speechCtrl;

    public GameObject prefUnitLevelList;
    public UIUnitLevelView unitLevelList;
    
    public UISkillCut skillCut;
    public UICountDown countDown;

    public GameObject prefBossAlert;
    public GameObject prefTimeAlert;
    public GameObject prefMagicAlert;
    public GameObject prefMessageAlert;


    /// <summary>
    /// The single alert on screen; each Start*Alert method destroys it before making a new one.
    /// </summary>
    private GameObject alertObject;

    /// <summary>
    /// Holds the running zoom coroutine so StopZoomMap can cancel it; it is null when no zoom is
    /// running.
    /// </summary>
    private IEnumerator mapZoom = null;
    public bool isZooming { get { return mapZoom != null; } }

    /// <summary>
    /// Ally portal position, used unchanged; bossLocation is mirrored by GetBossLocation.
    /// </summary>
    public Vector2 portalLocation = new Vector2( 6f, 1f );
    public Vector2 bossLocation = new Vector2( 6f, 0f );

    public int roamingOffset = 5;
    
    public float xRate;
    public float yRate;
    
    /// <summary>
    /// For example, a screen width of 1920 and a map scale x of 60 give an xRate of 32; yRate is a
    /// fifth of the map scale y.
    /// </summary>
    void Awake() {
        xRate = screenSize.x / Location.scaleMap.x;
        yRate = Location.scaleMap.y * 0.2f;
    }
    
	/// <summary>
	/// coinReset is passed through to the board's Init.
	/// </summary>
	public void InitStageUI( bool coinReset = true ) {
        TweenColor tween = playTimeLabel.GetComponent<TweenColor>();
        // Resets and stops the time-label color tween that AlertTimeOver plays, so a color left
        // from a previous run is cleared.
        if( tween != null ) {
            tween.ResetToBeginning();
            tween.enabled = false;
        }

        SpeechManager.instance.speechCtrl = speechCtrl;

        // The background is created only once; later changes go through ChangeMap. If creation
        // fails, currBackground stays null but the offset is still stored.
        if( currBackground == null ) {
            GameObject bgObj = ObjectManager.instance.CreateBackground(StageManager.instance.currStage.bgObjectName, bgPanel);
            if( bgObj != null ) {
                currBackground = bgObj.GetComponent<UIBasicSprite>();
            }
            currBGOffset = StageManager.instance.currStage.bgOffset;
        }

        regionLabel.text = StageManager.instance.currStage.region.name;
        stageLabel.text = StageManager.instance.currStageName;

        startRegionLabel.text = StageManager.instance.startRegionName;
        startLabel.text = StageManager.instance.startName;


        UpdateUser();

        if( regionProgress != null ) {
            regionProgress.InitProgress();
        }
        if( timeProgress != null ) {
            timeProgress.SetTimer( TimeManager.instance.GetTimer("StagePlayTime") );
        }
        // The board is created once under uiRoot and initialized again on every call.
        if( boardPanel == null ) {
    		CreateBoard( Board.currBoard, uiRoot.transform );
        }
        boardPanel.Init( Board.currBoard, coinReset );

        battleMap.InitMap();
    }


    public IEnumerator Ready() {
        TimeManager.instance.PauseAll( false );

        EnemyController.instance.CreateMapEffect();

        // Boss appearance and start banner run one after the other while timers are paused; the
        // stage and board start only after both finish.
        yield return StartCoroutine( AppearBossUnits() );
        yield return StartCoroutine( ShowStageStart() );

        TimeManager.instance.ResumeAll();
        StageManager.instance.StartStage();      
        boardPanel.StartBoard();
        
    }

    private IEnumerator AppearBossUnits() {
        // Starts fully zoomed out so the zoom-in below can move toward presetZoom.
        battleMap.SetCameraZoom( UIBattleMap.instance.minZoom );
        // portal & boss
        UIUnit portal = UnitManager.instance.CreateUnit( "Unit000", GetBossLocation(Team.Ally), Team.Ally, false, true );
        portal.level = User.instance.level;
        // When startBossTime is above 0 the boss is not turned on here and the wait is 1 s;
        // otherwise the boss is turned on at once with a 2.5 s wait.
        if( StageManager.instance.currStage.startBossTime > 0 ) {
            yield return new WaitForSeconds( 1f );
        }
        else {
            EnemyController.instance.SetBossActivate( true );
            yield return new WaitForSeconds( 2.5f );
        }
        // ZoomIn is run directly rather than through ZoomInMap, so mapZoom does not track it; the
        // next two lines put the camera exactly on target even if ZoomIn returned at once.
        yield return StartCoroutine( ZoomIn( 0.5f, UIBattleMap.instance.presetZoom, Vector3.left * battleMap.minCameraPosition.x ) );
        battleMap.SetCameraZoom( UIBattleMap.instance.presetZoom );
        battleMap.SetCameraPosition( Vector3.left * battleMap.minCameraPosition.x );
    }

    /// <summary>
    /// Cancels any running zoom first, then stores the new coroutine in mapZoom.
    /// </summary>
    public void ZoomOutMap( float duration, float zoom ) {
        StopZoomMap();
        mapZoom = ZoomOut( duration, zoom );
        StartCoroutine( mapZoom );
    }
    private IEnumerator ZoomOut( float duration, float zoom ) {
        // Zooming out to a level at or above the current one does nothing and clears mapZoom.
        if( zoom >= battleMap.currZoom ) {
            mapZoom = null;
            yield break;
        }

        battleMap.StopCameraEffect();

        // The zoom step is the zoom range spread over duration using this frame's unscaled delta;
        // for example, from 2 to 1 over 0.5 s with a 0.02 s delta gives a step of 0.04, about 25
        // steps.
        float dt = (battleMap.currZoom - zoom) / duration * Time.unscaledDeltaTime;
        // The loop tests battleMap.currZoom rather than z, so it ends once the camera reports a
        // zoom below the target; the line after the loop snaps to the exact target.
        for( float z = battleMap.currZoom; battleMap.currZoom >= zoom; z -= dt ) {
            battleMap.SetCameraZoom( z );
            // Realtime waits keep the zoom running at normal speed when the time scale is lowered,
            // as in FinishPhase.
            yield return new WaitForSecondsRealtime( Time.unscaledDeltaTime );
        }

        battleMap.SetCameraZoom( zoom );

        mapZoom = null;
    }

    public void ZoomInMap( float duration, float zoom, Vector3 position) {
        StopZoomMap();
        mapZoom = ZoomIn( duration, zoom, position );
        StartCoroutine(mapZoom);
    }
    private IEnumerator ZoomIn(float duration, float zoom, Vector3 position) {
        // Mirror of ZoomOut; a target at or below the current zoom ends at once and clears
        // mapZoom.
        if( zoom <= battleMap.currZoom ) {
            mapZoom = null;
            yield break;
        }

        battleMap.StopCameraEffect();

        float dt = (zoom - battleMap.currZoom) / duration * Time.unscaledDeltaTime;
        for( float z = battleMap.currZoom; battleMap.currZoom <= zoom; z += dt ) {
            battleMap.SetCameraZoom( z );
            // The position is set again on every step and once more at the end.
            battleMap.SetCameraPosition( position );
            yield return new WaitForSecondsRealtime( Time.unscaledDeltaTime );
        }

        battleMap.SetCameraZoom( zoom );
        battleMap.SetCameraPosition( position );
        mapZoom = null;
    }

    /// <summary>
    /// mapZoom is cleared here once the running zoom is stopped.
    /// </summary>
    public void StopZoomMap() {
        if( mapZoom != null ) {
            StopCoroutine( mapZoom );
            mapZoom = null;
        }
    }

    private IEnumerator ShowStageStart() {
        startLabel.gameObject.SetActive(true);
        startRegionLabel.gameObject.SetActive(true);
        // Needs at least two TweenPosition components under the start label's parent; the first
        // two drive the two labels.
        TweenPosition[] tweenPos = startLabel.transform.parent.GetComponentsInChildren<TweenPosition>();

        // Only the y of each tween's from value is kept, with x and z set to zero.
        Vector3 orgPos1 = new Vector3(0,tweenPos[0].from.y,0);
        Vector3 orgPos2 = new Vector3(0,tweenPos[1].from.y,0);
        // The labels come in from opposite sides, two screen widths away, stay for 1.5 s, then
        // leave toward the other side while fading, over 1 s.
        tweenPos[0].from = orgPos1 + Vector3.right * screenSize.x * 2f;
        tweenPos[0].to = orgPos1;
        tweenPos[0].ResetToBeginning();
        tweenPos[0].PlayForward();
        tweenPos[1].from = orgPos2 + Vector3.left * screenSize.x * 2f;
        tweenPos[1].to = orgPos2;
        tweenPos[1].ResetToBeginning();
        tweenPos[1].PlayForward();
        startLabel.GetComponent<TweenAlpha>().PlayForward();
        startRegionLabel.GetComponent<TweenAlpha>().PlayForward();
        yield return new WaitForSeconds(1.5f);
        
        tweenPos[0].from = orgPos1;
        tweenPos[0].to = orgPos1 + Vector3.left * screenSize.x * 2f;
        tweenPos[0].ResetToBeginning();
        tweenPos[0].PlayForward();
        tweenPos[1].from = orgPos2;
        tweenPos[1].to = orgPos2 + Vector3.right * screenSize.x * 2f;;
        tweenPos[1].ResetToBeginning();
        tweenPos[1].PlayForward();
        startLabel.GetComponent<TweenAlpha>().PlayReverse();
        startRegionLabel.GetComponent<TweenAlpha>().PlayReverse();
        yield return new WaitForSeconds(1f);

        startLabel.gameObject.SetActive(false);
        startRegionLabel.gameObject.SetActive(false);
    }

    public IEnumerator ChangeMap( string nextBGName, float nextBGOffset ) {
        // When no background object is created, nothing changes and the stage is not initialized
        // again.
        GameObject nextBGObj = ObjectManager.instance.CreateBackground(nextBGName, bgPanel);
        if( nextBGObj != null ) {
            StopZoomMap();
            UIBattleMap.instance.SetCameraZoom( UIBattleMap.instance.minZoom );
            UIBasicSprite nextBackground = nextBGObj.GetComponent<UIBasicSprite>();
            // A differently named background crossfades in; a copy with the same name is moved
            // right by the change in offset and the map slides to it, for example offset 0 to 30
            // places it 30 units right.
            if( currBackground.name != nextBGName ) {
                // fader_mode
                yield return FadeChange( currBackground, nextBackground );
            }
            else {
                // move horizontal
                nextBackground.transform.localPosition += Vector3.right * (nextBGOffset - currBGOffset);
                yield return MoveObjects(currBackground, nextBackground);
            }

            // The old background is destroyed only after the transition, then the stage is
            // initialized again with false.
            Destroy( currBackground.gameObject );

            currBackground = nextBackground;
            currBGOffset = nextBGOffset;
            StageManager.instance.InitStage( false );
        }
	}

    
    /// <summary>
    /// Both sprites need a TweenAlpha; the wait uses the longer of the two durations in real time.
    /// </summary>
    public IEnumerator FadeChange( UIBasicSprite currImg, UIBasicSprite nextImg ) {
        TweenAlpha currAlpha = currImg.GetComponent<TweenAlpha>();
        TweenAlpha nextAlpha = nextImg.GetComponent<TweenAlpha>();
        currAlpha.from = 1f;
        currAlpha.to = 0f;
        currAlpha.PlayForward();
        nextAlpha.from = 0f;
        nextAlpha.to = 1f;
        nextAlpha.PlayForward();

        if( currAlpha.duration > nextAlpha.duration ) {
            yield return new WaitForSecondsRealtime( currAlpha.duration );
        }
        else {
            yield return new WaitForSecondsRealtime( nextAlpha.duration );
        }
    }

    public IEnumerator MoveObjects( UIBasicSprite orgImg, UIBasicSprite newImg ) {
        // With the old image at x 0 and the new one at x 30, the map tweens by -30, so the new
        // image slides into view.
        Vector3 movePos = orgImg.transform.localPosition - newImg.transform.localPosition;

        TweenPosition mapPos = UIBattleMap.instance.GetComponent<TweenPosition>();
        mapPos.from = mapPos.transform.localPosition;
        mapPos.to = mapPos.from + movePos;
        mapPos.ResetToBeginning();
        mapPos.PlayForward();

        yield return new WaitForSecondsRealtime( mapPos.duration );
        // After the tween, the new image is moved to the old position and the map back to its
        // start, so the view looks the same while the layout is restored; the old image is then
        // hidden.
        newImg.transform.localPosition = orgImg.transform.localPosition;
        mapPos.transform.localPosition = mapPos.from;


        orgImg.enabled = false;
    }
        
    public void AlertTimeOver() {
        TweenColor tween = playTimeLabel.GetComponent<TweenColor>();
        if( tween != null ) {
            tween.ResetToBeginning();
            tween.PlayForward();
        }
        // Passes the remaining play time to the map's TimeLimit alert effect.
        UIBattleMap.instance.PlayAlertEffect( "TimeLimit", TimeManager.instance.GetRemainTime("StagePlayTime"), default(Color) );
    }

    /// <summary>
    /// Returns null when the mission object could not be created.
    /// </summary>
    public UIMission CreateMission( Mission misn ) {
        GameObject go = ObjectManager.instance.CreateMission(misn.objectId, playUIPanel);
        if ( go != null ) {
            return go.GetComponent<UIMission>();
        }

        return null;
    }

    public void OpenSettingPopup() {
        // Settings open only when no finish panel is assigned or it is closed.
        if( finishPanel == null || finishPanel.isOpened == false ){
            settingPanel.Open();
        }
    }
    public void CloseSettingPopup() {
        if( settingPanel.isOpened ) {
            settingPanel.Close();
        }
    }

    public void OpenFinishPanel() {
        finishPanel.Open();
    }
    public void CloseFinishPanel() { 
        finishPanel.Close();
    }
    
    public Location GetBossLocation( Team bossTeam ) {
        if( bossTeam == Team.Ally ) {
            return new Location( portalLocation );
        }
        // The enemy boss is mirrored across the map as 60 minus x; the default (6,0) gives (54,0).
        return new Location( 60 - (int)bossLocation.x, (int)bossLocation.y );
    }

    
    /// <summary>
    /// The level list is instantiated once and initialized again on each call.
    /// </summary>
    public void ShowUnitLevelList() {
        if( unitLevelList == null ) {
            unitLevelList = Instantiate( prefUnitLevelList, playUIPanel ).GetComponent<UIUnitLevelView>();
        }
        unitLevelList.InitUnitLevels();
    }

    /// <summary>
    /// unitLevelList must already exist, which ShowUnitLevelList makes sure of.
    /// </summary>
    public void ChangeUnitState( Unit unit, int level, bool isAlive = true ) {
        unitLevelList.SetUnitLevel( unit, level, isAlive );
    }

	/// <summary>
	/// A new ending object is instantiated on each call.
	/// </summary>
	public void ShowEnding() {
        UIEnding ending = Instantiate(endingPrefab, uiRoot.transform).GetComponent<UIEnding>();
        if(ending != null){
            ending.Open();
        }
    }
    public void ShowFinalEnding() {
        UIFinalEnding ending = Instantiate(prefFinalEnding, uiRoot.transform).GetComponent<UIFinalEnding>();
        if(ending != null){
            ending.Open();
        }
    }
    
    public void ShowSkillCut( UIUnit unit ) {
        skillCut.StartCut(unit);
    }
    
    public void StartBossAlert() {
        if( prefBossAlert == null ) return;

        if( alertObject != null ) {
            Destroy( alertObject );
        }

        alertObject = Instantiate( prefBossAlert, popupPanel );
        UISprite sprite = alertObject.GetComponent<UISprite>();
        // Anchors the alert to guideObject with the same fixed offsets the other alerts use; the
        // alarm sound is played on the alert object.
        sprite.SetAnchor( guideObject.gameObject, 0, 810, 0, 0 );
        SoundManager.instance.Play( alertObject, "BossAlarmSound", true );
    }
    
    public void StartTimeAlert() {
        if( prefTimeAlert == null ) return;

        if( alertObject != null ) {
            Destroy( alertObject );
        }

        alertObject = Instantiate( prefTimeAlert, popupPanel );
        UISprite sprite = alertObject.GetComponent<UISprite>();
        sprite.SetAnchor( guideObject.gameObject, 0, 810, 0, 0 );
        SoundManager.instance.Play( alertObject, "TimeLimitSound", true );
    }

    public void StartMagicAlert( Color alertColor ) {
        if( prefMagicAlert == null ) return;

        if( alertObject != null ) {
            Destroy( alertObject );
        }

        alertObject = Instantiate( prefMagicAlert, popupPanel );
        UISprite sprite = alertObject.GetComponent<UISprite>();
        sprite.SetAnchor( guideObject.gameObject, 0, 810, 0, 0 );
        sprite.color = alertColor;
    }

    /// <summary>
    /// The message prefab needs a UILabel among its children; the text and the sprite share
    /// alertColor.
    /// </summary>
    public void StartAlert(string msg, Color alertColor) {
        if( prefMessageAlert == null ) return;

        if( alertObject != null ) {
            Destroy( alertObject );
        }

        alertObject = Instantiate( prefMessageAlert, popupPanel );
        UISprite sprite = alertObject.GetComponent<UISprite>();
        sprite.SetAnchor( guideObject.gameObject, 0, 810, 0, 0 );
        sprite.color = alertColor;
        UILabel label = alertObject.GetComponentInChildren<UILabel>();
        label.text = msg;
        label.color = alertColor;
    }

    /// <summary>
    /// Unlike the Start methods, sets alertObject to null, since no new alert takes its place.
    /// </summary>
    public void FinishAlert() {
        if( alertObject != null ) {
            Destroy( alertObject );
            alertObject = null;
        }
    }

    public void StartCountDown( int time, EventDelegate.Callback callback ) {
        // The countdown object is activated before the countdown starts.
        countDown.gameObject.SetActive( true );
        countDown.StartCountDown( time, callback );
    }
}
