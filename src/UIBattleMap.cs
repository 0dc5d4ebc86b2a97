/*
 * Runs the battle map: camera zoom and horizontal scrolling, camera follow of a focus unit, short
 * alert and shake effects, touch selection of a grid location, and movement limits for units on a
 * locWidth by locHeight grid. Every camera move ends in FitCameraPosition, which clamps x to a
 * range around zero that depends on the current zoom and forces y. Setting focusUnit while
 * autoView is on starts a coroutine that slides the camera toward that unit each frame. Turning
 * autoView off drops the focus and starts a timer that turns it back on after autoViewDelay.
 * Blocking objects and the sink hole object decide which cells a unit may enter, and
 * GetRoamingDirection builds on that check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Manage map, camera position, floating unit.
/// </summary>
public class UIBattleMap : MonoBehaviour
{
    /// <summary>
    /// Grid size in cells; x is checked against 0 to locWidth - 1, and y is clamped to 0 to
    /// locHeight - 1 by MoveLocationInMap.
    /// </summary>
    public const int locWidth = 60;
    public const int locHeight = 3;

    ///////////////////////////////////////////////////////////////////////////
    // Public Variables
    ///////////////////////////////////////////////////////////////////////////
    public Camera mapCamera;
    /// <summary>
    /// Filled on first use by mapCamTransform.
    /// </summary>
    private Transform _mapCamTransform;
    /// <summary>
    /// The max values apply at zoom 1 and the min values at zoom 2, by the linear formulas in
    /// currZoom and FitCameraPosition.
    /// </summary>
    public Vector2 minCameraPosition;
    public float minFieldOfView;
    public Vector2 maxCameraPosition;
    public float maxFieldOfView;
    /// <summary>
    /// Drag input moves the camera only once currZoom has reached maxZoom, and CameraEffect shakes
    /// by zoom only when currZoom equals minZoom.
    /// </summary>
    public float minZoom = 1.0f;
    public float maxZoom = 2.0f;
    private float _currZoom = 1.0f;
    public GameObject mapEnableImg;
    public GameObject mapActiveImg;
    /// <summary>
    /// When set, sinking units may only stay inside this object's area; InitMap clears it.
    /// </summary>
    [HideInInspector]
    public UILocationEffect sinkHallObject;

    ///////////////////////////////////////////////////////////////////////////
    // Private Variables
    ///////////////////////////////////////////////////////////////////////////
    [SerializeField] private float cameraVelocity = 300.0f;
    [SerializeField] private float autoViewDelay = 2.0f;
    public float roamingSize = 42.0f;
    private bool _autoView = true;
    private UIUnit _focusUnit;
    /// <summary>
    /// Holds either the follow coroutine or the delay coroutine, never both, so one StopCoroutine
    /// call ends whichever is running.
    /// </summary>
    private IEnumerator autoViewMotion;
    /// <summary>
    /// Non-null while an effect is running; the Play methods use these fields to refuse a second
    /// start.
    /// </summary>
    private IEnumerator cameraEffect;
    private IEnumerator alertEffect;

    ///////////////////////////////////////////////////////////////////////////
    // Battle Map Blocking Variables
    ///////////////////////////////////////////////////////////////////////////
    public List<UIBlockingObject> blockingObjectList = new List<UIBlockingObject>();
    [HideInInspector]
    public bool enableSelection = false;
    /// <summary>
    /// Its first parameter is overwritten with the chosen Location before it runs, so it needs at
    /// least one parameter.
    /// </summary>
    public EventDelegate onSelectLocation;

    /// <summary>
    /// Returns null when no StageUIManager exists.
    /// </summary>
    public static UIBattleMap instance
    {
        get
        {
            if (StageUIManager.realInstance != null)
            {
                return StageUIManager.realInstance.battleMap;
            }

            return null;
        }
    }

    public Transform mapCamTransform
    {
        get
        {
            if (_mapCamTransform == null)
            {
                _mapCamTransform = mapCamera.transform;
            }
            return _mapCamTransform;
        }
    }

    /// <summary>
    /// Setting the zoom does not move the camera; SetCameraZoom also refits the position.
    /// Orthographic size is 3 - value (zoom 1 gives 2, zoom 2 gives 1); a perspective camera
    /// interpolates, e.g. max 60, min 40 and zoom 1.5 give 60 - 20 * 0.5 = 50.
    /// </summary>
    public float currZoom
    {
        get
        {
            return _currZoom;
        }
        set
        {
            _currZoom = value;
            if (mapCamera.orthographic)
            {
                mapCamera.orthographicSize = 3.0f - value;
            }
            else
            {
                mapCamera.fieldOfView = maxFieldOfView - (maxFieldOfView - minFieldOfView) * (value - 1.0f);
            }
        }
    }

    /// <summary>
    /// Only read here; nothing in this class applies it.
    /// </summary>
    public float presetZoom
    {
        get
        {
            return GAMEManager.instance.screenZoom;
        }
    }

    public bool autoView
    {
        get
        {
            return _autoView;
        }
        // Setting true only sets the flag and does not resume following; following starts again
        // the next time focusUnit changes to a unit. Setting false again restarts the full delay.
        set
        {
            _autoView = value;
            if (!_autoView)
            {
                // _autoView is already false here, so the focusUnit setter only clears the field;
                // the running coroutine is stopped just below.
                focusUnit = null;

                if (autoViewMotion != null)
                {
                    StopCoroutine(autoViewMotion);
                }

                autoViewMotion = WaitAutoViewDelay();
                StartCoroutine(autoViewMotion);
            }
        }
    }

    public UIUnit focusUnit
    {
        get
        {
            return _focusUnit;
        }
        // Setting the same unit again does nothing, so following is not restarted. While autoView
        // is off the unit is only stored, and a null unit stops the follow without starting a new
        // one.
        set
        {
            if (_focusUnit == value)
            {
                return;
            }

            _focusUnit = value;

            if (autoView)
            {
                if (autoViewMotion != null)
                {
                    StopCoroutine(autoViewMotion);
                }

                if (_focusUnit != null)
                {
                    autoViewMotion = AutoViewMovement();
                    StartCoroutine(autoViewMotion);
                }
            }
        }
    }

    /// <summary>
    /// Puts the camera and map at fixed depths and clears the blocking list, the sink hole and the
    /// selection overlay.
    /// </summary>
    public void InitMap()
    {
        Vector3 cameraPos = mapCamTransform.position;
        Vector3 mapPos = transform.position;

        cameraPos.z = -1.7f;
        mapPos.z = -0.2f;
        mapCamTransform.position = cameraPos;
        transform.position = mapPos;

        blockingObjectList.Clear();
        sinkHallObject = null;
        EnableSelection(false);
    }

    public void SetCameraZoom(float zoom)
    {
        // The zoom is set first because the clamp range in FitCameraPosition depends on currZoom.
        currZoom = zoom;
        FitCameraPosition(mapCamTransform.localPosition);
    }

    public void MoveCameraPosition(Vector3 deltaPos, bool dragInput = true)
    {
        // Calls that keep dragInput true, including the follow coroutine and MoveCameraToUnit,
        // move the camera only when currZoom is at or above maxZoom.
        if (currZoom < maxZoom && dragInput)
        {
            return;
        }

        FitCameraPosition(mapCamTransform.localPosition + deltaPos);
    }

    public void SetCameraPosition(Vector3 pos)
    {
        // Scales the target by zoom, e.g. x = 100 at zoom 1 with maxZoom 2 becomes 50 before
        // clamping; y is replaced by the clamp anyway.
        float adjust = currZoom / maxZoom;
        FitCameraPosition(new Vector3(pos.x * adjust, pos.y * adjust, mapCamTransform.localPosition.z));
    }

    public Vector3 GetCameraPosition()
    {
        return mapCamTransform.localPosition;
    }

    private IEnumerator WaitAutoViewDelay()
    {
        yield return new WaitForSeconds(autoViewDelay);

        // The focus stays null after the delay, so the camera stays put until a new focusUnit is
        // set.
        autoViewMotion = null;
        autoView = true;
    }

    /// <summary>
    /// Runs until stopped, moving one step per frame toward the focus unit's x. It is only started
    /// with a non-null focus and is stopped whenever the focus changes.
    /// </summary>
    private IEnumerator AutoViewMovement()
    {
        while (true)
        {
            float diff = GetCameraPosition().x - focusUnit.currPosition.x;
            float deltaPos = cameraVelocity * Time.deltaTime;

            // Caps the step at the remaining distance so the camera does not overshoot, e.g. 300 *
            // 0.016 = 4.8 but a gap of 3 gives a step of 3.
            if (Mathf.Abs(diff) < deltaPos)
            {
                deltaPos = Mathf.Abs(diff);
            }
            if (diff < 0.0f)
            {
                MoveCameraPosition(Vector3.right * deltaPos);
            }
            else if (diff > 0.0f)
            {
                MoveCameraPosition(Vector3.left * deltaPos);
            }

            yield return null;
        }
    }

    public void MoveCameraToUnit(UIUnit unit)
    {
        // Moves by the whole gap in one call, subject to the zoom gate and the clamp.
        float diff = GetCameraPosition().x - unit.currPosition.x;
        MoveCameraPosition(Vector3.left * diff);
    }

    /// <summary>
    /// Returns false and does nothing while an alert is running. The default color is all zeros.
    /// </summary>
    public bool PlayAlertEffect(string alertType, float duration, Color alertColor = default(Color))
    {
        if (alertEffect != null)
        {
            return false;
        }

        alertEffect = AlertEffect(alertType, duration, alertColor);
        StartCoroutine(alertEffect);

        return true;
    }

    private IEnumerator AlertEffect(string alertType, float duration, Color alertColor)
    {
        switch (alertType)
        {
        case "Boss":
            StageUIManager.realInstance.StartBossAlert();
            break;
        case "TimeLimit":
            StageUIManager.realInstance.StartTimeAlert();
            break;
        case "Magic":
            StageUIManager.realInstance.StartMagicAlert(alertColor);
            break;
        // Any other type name is passed on to StartAlert together with the color.
        default:
            StageUIManager.realInstance.StartAlert(alertType, alertColor);
            break;
        }

        yield return new WaitForSeconds(duration);

        StageUIManager.realInstance.FinishAlert();
        alertEffect = null;
    }

    /// <summary>
    /// Ends the alert on screen before stopping the coroutine that would otherwise end it after its
    /// duration.
    /// </summary>
    public void RemoveAlertEffect()
    {
        if (alertEffect != null)
        {
            StageUIManager.realInstance.FinishAlert();
            StopCoroutine(alertEffect);
            alertEffect = null;
        }
    }

    public bool PlayCameraEffect(float duration, float moveDelta = 30.0f)
    {
        if (cameraEffect != null)
        {
            return false;
        }

        cameraEffect = CameraEffect(duration, moveDelta);
        StartCoroutine(cameraEffect);

        return true;
    }

    /// <summary>
    /// Stopping early does not restore the zoom or position, so the camera can be left at the
    /// offset zoom or the shifted x.
    /// </summary>
    public void StopCameraEffect()
    {
        if (cameraEffect != null)
        {
            StopCoroutine(cameraEffect);
            cameraEffect = null;
        }
    }

    /// <summary>
    /// Each step waits moveDelta / 1000 real seconds, so timeScale has no effect; the default 30
    /// gives 0.03 s, and a duration of 0.3 gives 10 steps. At minZoom it alternates the zoom
    /// between minZoom + moveDelta / 500 (1.06 by default) and minZoom, then restores minZoom.
    /// Otherwise it shifts x right and left by moveDelta, passing dragInput false so the shift
    /// works at any zoom.
    /// </summary>
    private IEnumerator CameraEffect(float duration, float moveDelta)
    {
        if (currZoom == minZoom)
        {
            bool odd = true;
            float dt = moveDelta / 1000;
            
            for (float t = 0.0f; t < duration; t += dt)
            {
                if (odd)
                {
                    odd = false;
                    SetCameraZoom(minZoom + moveDelta / 500);
                }
                else
                {
                    odd = true;
                    SetCameraZoom(minZoom);
                }

                yield return new WaitForSecondsRealtime(dt);
            }

            SetCameraZoom(minZoom);
        }
        else
        {
            bool odd = true;
            float dt = moveDelta / 1000;
            
            for (float t = 0.0f; t < duration; t += dt)
            {
                if (odd)
                {
                    odd = false;
                    MoveCameraPosition(Vector3.right * moveDelta, false);
                }
                else
                {
                    odd = true;
                    MoveCameraPosition(Vector3.left * moveDelta, false);
                }

                yield return new WaitForSecondsRealtime(dt);
            }
        }

        cameraEffect = null;
    }

    public void FitCameraPosition(Vector3 camPos)
    {
        // The half-width of the allowed x range is interpolated by zoom, e.g. max x 0, min x 200
        // and zoom 1.5 give 100, so x is kept within -100 to 100. y is always set to the
        // interpolated value and z is kept.
        float minX = maxCameraPosition.x + ((currZoom - 1.0f) * (minCameraPosition.x - maxCameraPosition.x));
        float minY = maxCameraPosition.y + ((currZoom - 1.0f) * (minCameraPosition.y - maxCameraPosition.y));

        if (camPos.x < -minX)
        {
            camPos.x = -minX;
        }
        if (camPos.x > minX)
        {
            camPos.x = minX;
        }
        camPos.y = minY;

        mapCamTransform.localPosition = camPos;
    }

    public bool CheckLocationIsInMap(Location loc, bool inScreen = false)
    {
        if (loc.x < 0 || loc.x >= locWidth)
        {
            return false;
        }

        // With inScreen, y may range from -5 to 13 instead of 0 to locHeight.
        if (inScreen)
        {
            if (loc.y < -5 || loc.y > 13)
            {
                return false;
            }
        }
        else
        {
            if (loc.y < 0 || loc.y > locHeight)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Signed column offset from the team's boss; it is 0 when there is no boss and also when the
    /// unit is in the boss's column.
    /// </summary>
    public int GetBossSidePosition(Team team, Location loc)
    {
        UIUnit boss = UnitManager.instance.GetBossUnit(team);
        if (boss != null)
        {
            return (loc.x - boss.currLocation.x);
        }
        return 0;
    }

    public Location ConvertScreenToLocation(Vector3 screenPos)
    {
        Location resultLoc;
        Vector3 realPixelPos;

        // The camera's local offset is added before conversion, so the result follows the scrolled
        // view.
        screenPos += mapCamera.transform.localPosition;

        realPixelPos = Camera.main.ScreenToWorldPoint(screenPos);
        // Scales x by (1800 - 300 / zoom) / zoom, e.g. 1500 at zoom 1 and 825 at zoom 2.
        realPixelPos.x *= (1800.0f - 300.0f / currZoom) / currZoom;

        resultLoc = Location.ConvertToLocation(realPixelPos, true);

        return resultLoc;
    }

    public Location GetLocationByCoinLocation(Location coinLoc, Team team)
    {
        Location resultLoc;
        
        resultLoc = new Location();
        // Flips the row, so coin row 0 becomes row 2 and row 2 becomes row 0.
        resultLoc.y = (locHeight - 1) - coinLoc.y;

        if (team == Team.Ally)
        {
            // Ally columns are spaced three apart from the boss, e.g. coin x 4 with the boss at 10
            // gives 4 * 3 - 6 + 10 = 16, which is then clamped into the map.
            resultLoc.x = coinLoc.x * 3 - 6;
            UIUnit Boss = UnitManager.instance.GetBossUnit(team);
            if (Boss != null)
            {
                resultLoc.x += Boss.currLocation.x;
            }
            resultLoc = MoveLocationInMap(resultLoc);
        }
        else
        {
            // Every non-ally coin maps to the last column, and its row is not clamped.
            resultLoc.x = 59;
        }

        return resultLoc;
    }

    public void EnableSelection(bool enable)
    {
        if (enable)
        {
            // Sizes the overlay from the scaled size of 60 by 9 cells, widened by 1.2 and 1.5, and
            // centers it on cell (30, 3).
            int width = 9;
            Location minLoc = new Location(locWidth, width);
            Vector3 zeroPos = Location.ConvertToPosition(new Location(30, 3));
            Vector3 minVector = Location.ConvertToPositionScale(minLoc);

            mapEnableImg.GetComponent<UISprite>().width = (int)(minVector.x * 1.2f);
            mapEnableImg.GetComponent<UISprite>().height = (int)(minVector.y * 1.5f);
            mapEnableImg.transform.localPosition = zeroPos;
            mapEnableImg.SetActive(true);
        }
        else
        {
            mapEnableImg.SetActive(false);
        }

        enableSelection = enable;
    }

    public void SetOnSelection(EventDelegate callback)
    {
        onSelectLocation = callback;
    }

    public void SelectLocation()
    {
        // Reads the first touch, so at least one touch must be active.
        Location selLoc = ConvertScreenToLocation(Input.GetTouch(0).position);

        OnSelection(selLoc);
    }

    public void OnSelection(Location selLoc)
    {
        // Selection is turned off before the callback runs, so the callback may turn it on again.
        EnableSelection(false);

        onSelectLocation.parameters[0] = new EventDelegate.Parameter(selLoc);
        onSelectLocation.Execute();
    }

    /// <summary>
    /// Duplicates are not checked; Remove takes out only the first match.
    /// </summary>
    public void AddBlockingObject(UIBlockingObject blockObj)
    {
        blockingObjectList.Add(blockObj);
    }

    public void RemoveBlockingObject(UIBlockingObject blockObj)
    {
        blockingObjectList.Remove(blockObj);
    }

    /// <summary>
    /// An object is skipped when it lists this unit's number in ignoreUnits, or when the unit is
    /// floating and the object ignores floating units. Any other object that lists checkLoc blocks
    /// it. A sinking unit is then blocked from every cell outside the sink hole's area rectangle.
    /// </summary>
    public bool IsBlockingLocation(UIUnit unit, Location checkLoc)
    {
        for (int i = 0; i < blockingObjectList.Count; ++ i)
        {
            if (blockingObjectList[i].ignoreUnits.Contains(unit.unitInfo.no))
            {
                continue;
            }

            if (unit.isFloating && blockingObjectList[i].ignoreFloatingUnit)
            {
                continue;
            }

            for (int j = 0; j < blockingObjectList[i].blockedLocations.Length; ++ j)
            {
                if (blockingObjectList[i].blockedLocations[j] == checkLoc)
                {
                    return true;
                }
            }
        }

        if (unit.isSinking && sinkHallObject != null)
        {
            if (!Location.GetRectByArea(sinkHallObject.targetLocation, sinkHallObject.attackAreaType, sinkHallObject.attackAreaSize).Contains(checkLoc))
            {
                return true;
            }
        }

        return false;
    }

    public Vector3 GetRoamingDirection(UIUnit unit)
    {
        // Front is one cell to the left and back is one cell to the right.
        bool isBlockingFront = IsBlockingLocation(unit, Location.ConvertToLocation(unit.currPosition + (Vector3.left * Location.scaleMap.x), true));
        bool isBlockingBack = IsBlockingLocation(unit, Location.ConvertToLocation(unit.currPosition + (Vector3.right * Location.scaleMap.x), true));

        // On edge of map.
        if (unit.currLocation.x <= StageUIManager.realInstance.roamingOffset)
        {
            if (isBlockingBack)
            {
                return Vector3.zero;
            }
            return Vector3.right;
        }
        else if (unit.currLocation.x > (locWidth - StageUIManager.realInstance.roamingOffset))
        {
            if (isBlockingFront)
            {
                return Vector3.zero;
            }
            return Vector3.left;
        }

        if (unit.team == Team.Ally)
        {
            // In roaming range for ally (out of start ~ end line).
            float startX = Location.ConvertToPositionScaleX(locWidth / 2 - unit.unitInfo.attackRange);
            if (startX < 0.0f)
            {
                startX = 0.0f;
            }
            float endX = Location.ConvertToPositionScaleX(locWidth - unit.unitInfo.attackRange);
            if (endX < 0.0f)
            {
                endX = 0.0f;
            }
            float currX = Location.ConvertToPositionScaleX(unit.currLocation.x);

            if (currX < startX)
            {
                if (isBlockingBack)
                {
                    return Vector3.zero;
                }
                return Vector3.right;
            }
            else if (currX > endX)
            {
                if (isBlockingFront)
                {
                    return Vector3.zero;
                }
                return Vector3.left;
            }
        }
        else
        {
            // In roaming range for enemy (out of start ~ end line).
            float startX = Location.ConvertToPositionScaleX(locWidth / 2 + unit.unitInfo.attackRange - 1);
            if (startX >= locWidth)
            {
                startX = locWidth - 1;
            }
            float endX = Location.ConvertToPositionScaleX(unit.unitInfo.attackRange - 1);
            if (endX >= locWidth)
            {
                endX = locWidth - 1;
            }
            float currX = Location.ConvertToPositionScaleX(unit.currLocation.x);

            if (currX < endX)
            {
                if (isBlockingBack)
                {
                    return Vector3.zero;
                }
                return Vector3.right;
            }
            else if (currX > startX)
            {
                if (isBlockingFront)
                {
                    return Vector3.zero;
                }
                return Vector3.left;
            }
        }

        // Behavior of blocking.
        if (unit.direction == Vector2.zero)
        {
            if (unit.team != Team.Ally)
            {
                if (isBlockingFront)
                {
                    if (isBlockingBack)
                    {
                        return Vector3.zero;
                    }
                    return Vector3.right;
                }
                return Vector3.left;
            }
            else
            {
                if (isBlockingBack)
                {
                    if (isBlockingFront)
                    {
                        return Vector3.zero;
                    }
                    return Vector3.left;
                }
                return Vector3.right;
            }
        }
        else
        {
            // A zero x with a non-zero y counts as moving right here.
            if (unit.direction.x < 0.0f)
            {
                if (isBlockingFront)
                {
                    if (isBlockingBack)
                    {
                        return Vector3.zero;
                    }
                    return Vector3.right;
                }
            }
            else
            {
                if (isBlockingBack)
                {
                    if (isBlockingFront)
                    {
                        return Vector3.zero;
                    }
                    return Vector3.left;
                }
            }
        }

        return unit.direction;
    }

    /// <summary>
    /// Clamps into the grid, e.g. (-4, 5) becomes (0, 2).
    /// </summary>
    public Location MoveLocationInMap(Location loc)
    {
        if (loc.x < 0)
        {
            loc.x = 0;
        }
        else if (loc.x >= locWidth)
        {
            loc.x = locWidth - 1;
        }

        if (loc.y < 0)
        {
            loc.y = 0;
        }
        else if (loc.y >= locHeight)
        {
            loc.y = locHeight - 1;
        }

        return loc;
    }
}
