/*
 * Routes touch and back-key input for the battle map, speech skipping and UI popups. Callers start
 * and stop listener coroutines, and each reference is kept in a field so the coroutine can be
 * stopped later. Restarting the map, tab or motion listener stops the running copy first, but the
 * skip listener starts only when none is running. The motion listener turns a short touch on a
 * UIBattleMap into a selection and a drag into camera movement. The skip listener asks
 * SpeechManager to skip whenever the first touch ends. Update sends the Escape key to the settings
 * popup during play, or else to the top UI, which may open the quit popup.
 */
using UnityEngine;
using System.Collections;

public class InputEventHandler : MonoBehaviour
{
	#region Field

	private IEnumerator mapListener = null;
	private IEnumerator tabListener = null;
	private IEnumerator motionListener = null;
	private IEnumerator skipListener = null;

	/// <summary>
	/// The location is stored when a touch begins on a selectable cell, and is the one selected on
	/// release, not the release point.
	/// </summary>
	private bool isSelected = false;
	private Location selectedLoc;

	/// <summary>
	/// Sums the absolute horizontal touch deltas since the touch began; deltas of 4 and 7 give 11,
	/// which is not below minMovedCam, so that release does not select.
	/// </summary>
	private float movedCamPosX = 0;
	private const float minMovedCam = 10f;

	#endregion Field

	#region Property

	/// <summary>
	/// Resolves the handler from MainUIManager first, then from StageManager, and returns null when
	/// neither exists.
	/// </summary>
	public static InputEventHandler instance
	{
		get
		{
			if (MainUIManager.realInstance != null)
				return MainUIManager.realInstance.inputHandler;
			else if (StageManager.instance != null)
				return StageManager.instance.inputHandler;
			return null;
		}
	}

	#endregion Property

	#region Method

	public void StartMapListener()
	{
		if (mapListener != null)
			StopCoroutine(mapListener);
		
		mapListener = CheckMapMovement();
		StartCoroutine(mapListener);
	}

	public void StartTabListener()
	{
		if (tabListener != null)
			StopCoroutine(tabListener);
		
		tabListener = CheckTabMovement();
		StartCoroutine(tabListener);
	}

	public void StopMapListener()
	{
		if (mapListener != null)
		{
			StopCoroutine(mapListener);
			mapListener = null;
		}
	}

	public void StopTabListener()
	{
		if (tabListener != null)
		{
			StopCoroutine(tabListener);
			tabListener = null;
		}
	}

	private IEnumerator CheckMapMovement()
	{
		while (true)
		{
			yield return null;
		}
	}

	private IEnumerator CheckTabMovement()
	{
		while (true)
		{
			yield return null;
		}
	}

	public void StartMotionListener()
	{
		if (motionListener != null)
			StopCoroutine(motionListener);

		motionListener = CheckMotion();
		StartCoroutine(motionListener);
	}
	
	public void StopMotionListener()
	{
		if (motionListener != null)
		{
			StopCoroutine(motionListener);
			motionListener = null;
		}
	}

	public void StartSkipListener()
	{
		// The skip listener is not restarted while running, so repeated calls keep one coroutine.
		if (skipListener == null)
		{
			skipListener = CheckTouch();
			StartCoroutine(skipListener);
		}
	}

	public void StopSkipListener()
	{
		if (skipListener != null)
		{
			StopCoroutine(skipListener);
			skipListener = null;
		}
	}

	private IEnumerator CheckMotion()
	{
		while (true)
		{
			if (Input.touchCount > 0)
			{
				var touch = Input.GetTouch(0);
				// Only touches whose selected UI object sits under a UIBattleMap are handled;
				// other touches are ignored.
				if (UICamera.selectedObject != null)
				{
					UIBattleMap map = UICamera.selectedObject.GetComponentInParent<UIBattleMap>();
					if (map != null)
					{
						// Converted every frame, but only written to the field on
						// TouchPhase.Began.
						Location selectedLoc = map.ConvertScreenToLocation(touch.position);
						if (touch.phase == TouchPhase.Began)
						{
							if (map.CheckLocationIsInMap(selectedLoc, true) && map.enableSelection)
							{
								this.isSelected = true;
								this.selectedLoc = selectedLoc;
								movedCamPosX = 0;
							}
						}
						else if (touch.phase == TouchPhase.Ended && isSelected && map.enableSelection && movedCamPosX < minMovedCam)
						{
							// Selection needs a touch that began on a selectable in-map cell and
							// moved less than minMovedCam horizontally in total.
							UIBattleMap.instance.OnSelection(this.selectedLoc);
							this.isSelected = false;
						}
						else if (touch.phase != TouchPhase.Stationary)
						{
							// Reached by Moved and Canceled touches, and by Ended touches that
							// fail the selection test. The camera moves opposite to the finger,
							// only the x delta counts toward the drag total, and auto view is
							// switched off.
							UIBattleMap.instance.MoveCameraPosition(-touch.deltaPosition, true);
							movedCamPosX += Mathf.Abs(touch.deltaPosition.x);
							UIBattleMap.instance.autoView = false;
						}
					}
				}
			}
			yield return null;
		}
	}

	private IEnumerator CheckTouch()
	{
		while (true)
		{
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					// Fires once for each frame in which the first touch reports Ended.
					SpeechManager.instance.Skip();
				}
			}

			yield return null;
		}
	}

	#region Unity Methods

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// During play, Escape opens the settings popup and goes no further; while a tutorial
			// is active outside play, Escape is ignored.
			if (StageManager.instance != null && StageManager.instance.currState == StageState.Play)
			{
				StageUIManager.realInstance.OpenSettingPopup();
				return;
			}
			else if (UITutorial.instance != null && UITutorial.instance.gameObject.activeSelf == true)
				return;

			UIBase topUIPopup = UIManager.instance.GetTopUI();

			if (topUIPopup != null)
			{
				// DoBack returning true means the popup used the back press. Otherwise a popup
				// flagged doQuit opens the quit popup, and with no top UI nothing happens.
				if (topUIPopup.DoBack())
				{
					return;
				}
				else if (topUIPopup.doQuit)
					OpenQuitGamePopup();
			}
		}
	}

	public void OpenQuitGamePopup()
	{
		// Shows a localized OK popup whose confirm callback is GAMEManager.ExitGame.
		UIManager.instance.OpenOKPopup(LocalizationManager.instance.GetText("ExitGame"), GAMEManager.instance.ExitGame);
	}

	#endregion Unity Methods

	#endregion Method
}
