/*
 * Holds PvP and raid session state: the PvP info and class table loaded from DataManager, the raid
 * counters, and the stage chosen for the next match. InitPvPInfo must run before any member that
 * reads userPvPInfo or pvpClassList, because both stay null until then. Starting and finishing a
 * match go through NetworkManager. InitStage picks a stage from the PvP region based on the win
 * count.
 */
using UnityEngine;
using System.Collections.Generic;

public class PvPManager : MonoBehaviour {
    public Stage currStage;
    public const string pvpRegion = "Region2000";
    public const string raidRegion = "Region2100";

    public ElementType currRaidType = ElementType.Undefined;
    public string currRaidKeyID = string.Empty;
    /// <summary>
    /// -1 means the count has not been read yet, and the getter then loads the raid region's
    /// cleared stage order from User. Setting a negative value makes the next read reload it.
    /// </summary>
    private int _currRaidCount = -1;
    public int currRaidCount {
        get { 
            if(_currRaidCount < 0) {
                _currRaidCount = User.instance.regionClearStageOrder[raidRegion];
            }
            return _currRaidCount; 
        }
        set {
            _currRaidCount = value;
        }
    }

    private int _maxRaidCount = -1;
    /// <summary>
    /// Cached from the raid region's start stage order on the first read. There is no setter.
    /// </summary>
    public int maxRaidCount {
        get {
            if(_maxRaidCount < 0) {
                _maxRaidCount = GAMEManager.instance.GetRegion(raidRegion).startStageOrder;
            }
            return _maxRaidCount;
        }
    }
    public bool isInit = false;
    private PvPInfo userPvPInfo;
    private List<PvPClass> pvpClassList;

    public User opponentUser {
        get { return userPvPInfo.opponentUser; }
        set { userPvPInfo.opponentUser = value; }
    }

    public static PvPManager instance {
        get {
            if (GAMEManager.instance != null) {
                return GAMEManager.instance.pvpMgr;
            }
            return null;
        }
    }

    public void InitPvPInfo() {
        // Loads only once. Later calls keep the cached info.
        if(!isInit) {
            userPvPInfo = DataManager.instance.GetPvPInfo();
            pvpClassList = DataManager.instance.GetPvPClassesAll();
            isInit = true;
        }
    }

    public PvPInfo GetPvPInfo() { return userPvPInfo; }

    public void StartCurrentPvP() {
        NetworkManager.instance.StartPvP(userPvPInfo, MainUIManager.realInstance.OnStartPvP, null);
    }

    public void FinishCurrentPvP(StageState res, EventDelegate.Callback finishCallback = null) {
        // The result is stored on the info before it is sent, so the server call includes it.
        userPvPInfo.SetResult(res);
        NetworkManager.instance.FinishPvP(userPvPInfo, finishCallback, null);
    }

    public System.DateTime GetPvPTime() {
        return System.DateTime.UtcNow;
    }

    public System.DateTime GetRaidTime() {
        return System.DateTime.UtcNow;
    }

    public string GetPvPClassIcon(int rank) {
        for(int i = 0; i < pvpClassList.Count; i++) {
            if(pvpClassList[i].pvpRankType == "Weekly" && pvpClassList[i].pvpRankId == rank) {
                return pvpClassList[i].objectId;
            }
        }
        // When no weekly class has that rank, this returns a single space rather than an empty
        // string.
        return " ";
    }

    public int GetRewardCount(int rank) {
        for(int i = 0; i < pvpClassList.Count; i++) {
            if(pvpClassList[i].pvpRankType == "Weekly" && pvpClassList[i].pvpRankId == rank) {
                return pvpClassList[i].rewardCount;
            }
        }
        return 0;
    }

    public List<PvPClass> GetWeeklyRewardList() {
        List<PvPClass> _rList = new List<PvPClass>();
        for (int i = 0; i < pvpClassList.Count; i++) {
            if (pvpClassList[i].pvpRankType == "Weekly")
                _rList.Add(pvpClassList[i]);
        }
        return _rList;
    }

    public List<PvPClass> GetDailyRewardList() {
        List<PvPClass> _rList = new List<PvPClass>();
        for (int i = 0; i < pvpClassList.Count; i++) {
            if (pvpClassList[i].pvpRankType == "Daily")
                _rList.Add(pvpClassList[i]);
        }
        return _rList;
    }

    /// <summary>
    /// The stage order equals the current win count. For example, 2 wins considers only stages with
    /// stageOrder 2, while more than 4 wins makes every stage in the PvP region a candidate. One
    /// candidate is picked at random; if there are none, currStage keeps its previous value.
    /// Without PvP info the order is 0.
    /// </summary>
    public void InitStage() {
        int _stageOrder = 0;
        if(userPvPInfo != null) {
            userPvPInfo.SetStart();
            _stageOrder = userPvPInfo.currWinCount;
        }

        Region _region = GAMEManager.instance.GetRegion(pvpRegion);
        List<Stage> _sList = new List<Stage>();
        for (int i = 0; i < _region.stages.Count; i++) {
            Stage _stage = DataManager.instance.GetStage(_region.stages[i]);
            if(_stage.stageOrder == _stageOrder || _stageOrder > 4) _sList.Add(_stage);
        }
        if(_sList.Count > 0) {
            int _rand = Random.Range(0, _sList.Count);
            currStage = _sList[_rand];
        }
    }
}
