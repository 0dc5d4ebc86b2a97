using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// UI 활성화 관리 매니져 클래스
/// </summary>
public class UIManager : MonoBehaviour {
    #region Public Properties
    #region Singleton Property
    public static UIManager instance
    {
        // Has no null check, unlike TimeManager.instance, so it throws if GAMEManager is gone.
        get { return GAMEManager.instance.uiMgr; }
    }
    #endregion

    public static UIHoverObject hoverObject;

    /// <summary>
    /// 현재 Popup UI 스택에서의 최상단 UI
    /// </summary>
    public UIBase activeUI { get; private set; }

    /// <summary>
    /// UI 스택 정리 진행 중 여부
    /// </summary>
    private bool uiIsPopping = false;

    protected UISprite guideObject;
    /// <summary>
    /// 화면사이즈
    /// </summary>
    public Vector2 screenSize 
    {
        get 
        {
            if (guideObject == null)
                guideObject = FindObjectOfType<UIRoot>().transform.Find("ScreenBackground").GetComponent<UISprite>();
            return guideObject.localSize; 
        }
    }

    public UIRoot uiRoot;
    /// <summary>
    /// 팝업이 생성되는 트랜스폼
    /// </summary>
    public Transform popupPanel;
    /// <summary>
    /// 팝업 메시지 프리팹
    /// </summary>
    public GameObject prefMsgPopup;
    /// <summary>
    /// OK 팝업 메시지 프리팹
    /// </summary>
    public GameObject prefOKPopup;
    /// <summary>
    /// 알림용 메시지 프리팹
    /// </summary>
    public GameObject prefAlert;
    public UIBoard boardPanel;
    public UILoading loadingPanel;


    public void CreateBoard(Board currBoard, Transform parent)
    {
        if (boardPanel != null)
            Destroy(boardPanel.gameObject);
        GameObject board = ObjectManager.instance.CreateBoardObject(currBoard, parent);
        boardPanel = board.GetComponent<UIBoard>();
    }

    public void FitSize(MonoBehaviour fitObject)
    {
        UIWidget widget = fitObject.GetComponentInChildren<UIWidget>();
        if (widget != null)
        {
            // Sizes the first child widget to the screen; with no widget, the object is scaled to
            // screen size instead.
            widget.width = (int)screenSize.x;
            widget.height = (int)screenSize.y;
        }
        else
            fitObject.transform.localScale = new Vector3(screenSize.x, screenSize.y, 1);
    }

    private void OnDestroy()
    {
        // Clears the reference so other code does not reach a destroyed manager through the
        // singleton.
        if (GAMEManager.instance != null)
            GAMEManager.instance.uiMgr = null;
    }

    /// <summary>
    /// Popup UI 스택
    /// </summary>
    private Stack<UIBase> uiStack = new Stack<UIBase>();

    /// <summary>
    /// 아이템 설명창 프리팹
    /// </summary>
    public GameObject prefItemDesc;
    /// <summary>
    /// 로딩씬 UI 프리팹
    /// </summary>
    public GameObject prefLoading;
    /// <summary>
    /// 로딩 UI
    /// </summary>
    private GameObject loadingObject;
    /// <summary>
    /// 로딩 중 여부
    /// </summary>
    public bool isLoading;
    /// <summary>
    /// 지연 후 열릴 UI
    /// </summary>
    private UIBase delayUI;
    /// <summary>
    /// 지연 열기 코루틴
    /// </summary>
    private IEnumerator openDelay;

    public void OpenItemDescription(Item item, Vector3 worldPos)
    {
        var descItem = (Instantiate(prefItemDesc, popupPanel)).GetComponent<UIItemDescription>();
        descItem.bgSprite.transform.position = worldPos;
        // The world position is set first and then depth is flattened in local space, so the panel
        // keeps its x and y but sits at z 0.
        var descPosition = descItem.bgSprite.transform.localPosition;
        descPosition.z = 0;
        descItem.bgSprite.transform.localPosition = descPosition;
        descItem.item = item;
    }

    #endregion

    #region Public Method
    /// <summary>
    /// Delay만큼 후 UI를 Open
    /// </summary>
    /// <param name="ui">열고자 하는 UI 객체 (.Open을 호출해주는 형태)</param>
    /// <param name="delay">Delay 값</param>
    protected void OpenUI(UIBase ui, float delay)
    {
        if (ui != null)
        {
            // A pending open is completed at once before it is replaced, so only one delayed UI is
            // ever pending and none is skipped.
            if (openDelay != null)
            {
                delayUI.Open();
                StopCoroutine(openDelay);
            }
            delayUI = ui;
            openDelay = OpenDelay(delay);
            StartCoroutine(openDelay);
        }
    }

    private System.Collections.IEnumerator OpenDelay(float delay)
    {
        //UI가 열리기 전 한 프레임 이상을 보장하여 Awake 후 Start 가 호출될 수 있는 시간을 제공.(Tween시간 참조값 초기화 위해)
        if (delay == 0)
            yield return null;
        else
            yield return new WaitForSeconds(delay);
        // A zero delay still waits one frame, so Start runs before Open.
        delayUI.Open();
        delayUI = null;
        openDelay = null;
    }

    /// <summary>
    /// UI 스택의 가장 상단 UI를 반환하는 메소드
    /// </summary>
    /// <returns>최상단 UI</returns>
    public UIBase GetTopUI() { return uiStack.Count > 0 ? uiStack.Peek() : null; }

    /// <summary>
    /// UI 스택에 Open한 UI를 쌓는 메소드
    /// </summary>
    /// <param name="ui">열어둔 UI</param>
    public void PushUIStack(UIBase ui)
    {
        //팝업이 올라오려 하는 깊이레벨보다 높은 팝업은 전부 닫는다.
        while(uiStack.Count > 0 && uiStack.Peek().uiLevel >= ui.uiLevel && uiStack.Peek().isOpened)
        {
            PopUIStack();
        }
        uiStack.Push(ui);
        activeUI = ui;
    }

    /// <summary>
    /// UI 스택에서 가장 상단의 UI를 닫는 메소드
    /// </summary>
    public void PopUIStack(UIBase ui = null)
    {
        // Guards against re-entry from Close handlers that call PopUIStack again while the stack
        // is changing.
        if (!uiIsPopping)
        {
            if (ui != null)
            {
                // An unknown UI leaves the stack untouched, not even the top is popped.
                if (!uiStack.Contains(ui))
                    return;
            }
            uiIsPopping = true;
            if (ui != null)
            {
                // Everything above the given UI is removed, and then the UI itself is popped
                // below.
                while (uiStack.Count > 0 && uiStack.Peek() != ui)
                {
                    //닫혀있는 Base창이 Stack에 남아있는일 방지. 
                    if (uiStack.Peek().isOpened)
                    {
                        uiStack.Peek().Close();
                    }
                    uiStack.Pop();
                }
            }
            // Pops one entry even when no UI was given, so an empty call closes the current top.
            if (uiStack.Count > 0)
            {
                //닫혀있는 Base창이 Stack에 남아있는일 방지. 
                if (uiStack.Peek().isOpened)
                {
                    uiStack.Peek().Close();
                }
                uiStack.Pop();
            }

            if (uiStack.Count > 0)
            {
                activeUI = uiStack.Peek();
            }
            else
            {
                activeUI = null;
            }

            uiIsPopping = false;
        }
    }

    public void ShowLoading()
    {
        if (loadingPanel != null)
            loadingPanel.Open();
    }

    /// <summary>
    /// 팝업 메시지 생성
    /// </summary>
    /// <param name="msg">메시지</param>
    /// <returns></returns>
    public UIMessagePopup OpenMessagePopup(string msg)
    {
        UIMessagePopup uiPopup = UIMessagePopup.Create(UIPopupType.Message);

        uiPopup.Open();
        uiPopup.message = msg;

        return uiPopup;
    }

    /// <summary>
    /// OK 팝업 생성
    /// </summary>
    /// <param name="msg">메시지</param>
    /// <returns></returns>
    public UIMessagePopup OpenOKPopup(string msg, EventDelegate.Callback callback)
    {
        UIMessagePopup uiPopup = UIMessagePopup.Create(UIPopupType.OKCancel);

        uiPopup.Open();
        uiPopup.message = msg;
        uiPopup.SetOnOK(callback);

        return uiPopup;
    }

    /// <summary>
    /// Alert 메시지 생성
    /// </summary>
    /// <param name="msg">메시지</param>
    /// <returns></returns>
    public UIMessagePopup OpenAlertMessage(string msg)
    {
        UIMessagePopup uiPopup = UIMessagePopup.Create(UIPopupType.Alert);
        uiPopup.Open();
        uiPopup.message = msg;

        return uiPopup;
    }

    /// <summary>
    /// UI 스택의 내용물을 모두 닫는 메소드
    /// </summary>
    public void CloseUIAll()
    {
        // Each pass pops one entry; a pop skipped by the re-entry guard would repeat this loop
        // forever.
        while (uiStack.Count > 0)
        {
            PopUIStack();
        }
    }

    public void CloseByLevel(int level)
    {
        // Stops at the first UI below the level, so lower entries deeper in the stack stay open.
        while (uiStack.Count > 0 && uiStack.Peek().uiLevel >= level)
        {
            PopUIStack();
        }
    }

    /// <summary>
    /// 로딩 시작
    /// </summary>
    public void StartLoading()
    {
        if (!isLoading)
        {
            // The isLoading flag lets only one loading object exist at a time.
            loadingObject = (GameObject)Instantiate(prefLoading, popupPanel);
            isLoading = true;
        }
    }

    /// <summary>
    /// 로딩 완료
    /// </summary>
    public void FinishLoading()
    {
        // Clears the flag even if no loading object exists, so the next StartLoading always
        // creates one.
        isLoading = false;
        if (loadingObject != null)
        {
            Destroy(loadingObject);
            loadingObject = null;
        }
    }


    public GameObject[] prefSpeechBoxes;
    public UISpeechBox GetSpeechBox(UISpeechController ctrl, bool isLeft)
    {
        GameObject box = null;
        if (isLeft)
        {
            // Index 0 is the left box prefab and index 1 the right, so the array needs at least
            // two entries.
            box = (GameObject)Instantiate(prefSpeechBoxes[0], ctrl.transform);
        }
        else
        {
            box = (GameObject)Instantiate(prefSpeechBoxes[1], ctrl.transform);
        }
        UISprite comp = box.GetComponent<UISprite>();
        // Anchors the box to the controller's anchor with zero offsets on every side.
        comp.SetAnchor(ctrl.boxAnchor, 0, 0, 0, 0);
        return box.GetComponent<UISpeechBox>();
    }

    public UISprite userBorder;
    public UISprite userIcon;
    public UILabel userName;
    public UILabel userLevel;

    public void UpdateUser()
    {
        // Each field is optional; only the assigned UI parts are updated.
        if (userBorder != null)
        {
            userBorder.spriteName = Commons.GetUserBorderName(User.instance.userClass);
        }
        if (userIcon != null)
        {
            userIcon.spriteName = User.instance.iconObjectId;
        }
        if (userName != null)
        {
            userName.text = User.instance.nickName;
        }
        if (userLevel != null)
        {
            userLevel.text = User.instance.level.ToString();
        }
    }
    #endregion
}
