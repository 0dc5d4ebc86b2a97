/*
 * Holds the player's profile, currencies, PvP and raid standings, and stage progress.
 * SetClearStage records the highest cleared stage per region along with its time.
 * UpdateMaxClearStage folds those records into maxClearStageOrder, which is also computed lazily
 * on first read. Most changes are saved through DataManager, and User.instance is the current
 * GAMEManager's user.
 */
using UnityEngine;
using System.Collections.Generic;

public class User {

    public static bool hasInitialData = false;
    public const int maxLevel = 20;
    public static bool isInit = false;
	public string userId;
	public string deviceId;
	public string nickName;
	public int renameCount;
	public int level;
	public int experience;
	public int maxExp;
	public int maxUnitRank;
	public int userScore;
	public bool isLoaded;
    public string version;
    public const string portalUnitNo = "Unit000";
    public const string enemyPortalUnitNo = "Unit900";
    
	public Money blueGem;
	public Money pinkGem;

    public string iconObjectId = "user_profile";

	public System.DateTime pvpSeasonEndTime;

	public User() {
	}

	/// <summary>
	/// Null when no GAMEManager exists.
	/// </summary>
	public static User instance {
		get {
			if (GAMEManager.instance != null) {
				return GAMEManager.instance.user;
			}
			return null;
		}
	}

	private int _userTotalScore;
	public int userTotalScore {
		get {
			// A zero total counts as unset and falls back to userScore.
			if (_userTotalScore == 0) {
				_userTotalScore = userScore;
			}
			return _userTotalScore;
		}
		// Every assignment, including the one in AddUserScore, refreshes the user UI.
		set {
			_userTotalScore = value;

			UIManager.instance.UpdateUser();
		}
	}

    public int userClass {
        get {
            // Example: a total of 12000 is at least 10000 and below 20000, which gives class 3. A
            // total of 100000 or more gives 6.
            if (userTotalScore < 5000)
                return 1;
            else if (userTotalScore < 10000)
                return 2;
            else if (userTotalScore < 20000)
                return 3;
            else if (userTotalScore < 50000)
                return 4;
            else if (userTotalScore < 100000)
                return 5;
            return 6;
        }
    }

	public int userRanking;

	public int pvpTotalScore = 1000;
	public int pvpTotalRanking;
	public int pvpTotalWin;
	public int pvpTotalDraw;
	public int pvpTotalLose;

	public int pvpWeekRanking;
	public int pvpWeekWin;
	public int pvpWeekDraw;
	public int pvpWeekLose;
	public int pvpWeekClass = 9;
	public int pvpWeekScore = 1000;

	public int pvpBestWeekScore = 1000;
	public int pvpBestWeekRanking = 1000;

	public int pvpWeekGameCount {
		get {
			return pvpWeekWin+pvpWeekDraw+pvpWeekLose;
		}
	}

    public Board currBoard {
        get {
            return CoinManager.instance.GetBoard(currBoardNo);
        }
    }

	public Board pvpBoard;

	private Board _raidBoard;
	/// <summary>
	/// Falls back to the current board until a raid board is assigned.
	/// </summary>
	public Board raidBoard {
		get {
			if (this._raidBoard != null) {
				return this._raidBoard;
			}
			return currBoard;
		}
		set {
			_raidBoard = value;
		}
	}

	public System.DateTime raidSeasonEndTime;
	public long raidLastScore;
	public int raidWeekRanking;
	public long raidWeekScore;
	public int raidTotalRanking;
	public long raidTotalScore;
	public int raidBestRanking;
	public long raidBestScore;
	public int raidWeekClass = 9;

	public int renameCost {
		get {
			// The cost rises with each rename, and after three renames the value is -1.
			switch (this.renameCount) {
            case 0:
                return 0;
			case 1:
				return 200;
			case 2:
				return 1000;
			case 3:
				return 5000;
			default:
				return -1;
			}
		}
	}

	public bool serverEnabled = true;
	public bool isRegistered {
		get {
			if (string.IsNullOrEmpty(userId)) {
				return false;
			}
			// An id made only of whitespace, or the literal Empty, also counts as unregistered.
			if (userId.Trim().Length == 0 || userId == "Empty") {
				return false;
			}
			return true;
		}
	}
    
    public int _maxClearStageOrder = -1;
    public int maxClearStageOrder {
        get {
            // The initial -1, or any negative cache, triggers the computation on read.
            if (_maxClearStageOrder < 0)
                UpdateMaxClearStage();
            return _maxClearStageOrder;
        }
        private set {
            _maxClearStageOrder = value;
        }
    }
    
	public Dictionary<string, int> regionClearStageOrder = new Dictionary<string, int>();
	public Dictionary<string, System.DateTime> regionClearTime = new Dictionary<string, System.DateTime>();
    /// <summary>
    /// Each region with non-zero difficulty needs an entry in regionClearStageOrder, or the lookup
    /// throws. Difficulty 1 regions raise the maximum. Difficulty 2 regions also track the lowest
    /// progress among them, and one still at 0 whose start has been reached pins that minimum to
    /// startStageOrder - 1. The result is cut to that minimum when it is positive and lower.
    /// Example: a difficulty 1 region at 10, then a difficulty 2 region at 0 with startStageOrder
    /// 6, gives 5.
    /// </summary>
    public int UpdateMaxClearStage() {
        List<Region> regionList = GAMEManager.instance.regions;
        int maxStageOrder = 0;
        int minDungeonStageOrder = -1;
        for (int i = 0; i < regionList.Count; i++) {
            if (regionList[i].difficulty == 0)
                continue;
            int stageOrder = this.regionClearStageOrder[regionList[i].regionNo];
            if (regionList[i].difficulty == 1) {
                if (maxStageOrder < stageOrder) {
                    maxStageOrder = stageOrder;
                }
            } else if (regionList[i].difficulty == 2) {
                if (maxStageOrder >= regionList[i].startStageOrder-1 && stageOrder == 0) {
                    minDungeonStageOrder = regionList[i].startStageOrder-1;
                }
                if (minDungeonStageOrder == -1) {
                    minDungeonStageOrder = stageOrder;
                }
                if (maxStageOrder < stageOrder) {
                    maxStageOrder = stageOrder;
                }
                if (minDungeonStageOrder > stageOrder && stageOrder > 0) {
                    minDungeonStageOrder = stageOrder;
                }
            } else {
                if (maxStageOrder < stageOrder) {
                    minDungeonStageOrder = stageOrder;
                    maxStageOrder = stageOrder;
                }
            }
        }
        if (minDungeonStageOrder > 0 && minDungeonStageOrder < maxStageOrder) {
            maxStageOrder = minDungeonStageOrder;
        }

        this.maxClearStageOrder = maxStageOrder;
        return maxStageOrder;
    }

    public void SetClearStage(string regionNo, int stageOrder, string timeStr = "", bool update = true)
    {
        // An order no higher than the stored one returns at once, leaving the clear time and saved
        // data untouched.
        if (this.regionClearStageOrder.ContainsKey(regionNo)) {
            if (this.regionClearStageOrder[regionNo] < stageOrder) {
                this.regionClearStageOrder[regionNo] = stageOrder;
            }
            else {
                return;
            }
        }
        else {
            this.regionClearStageOrder.Add(regionNo, stageOrder);
        }

        System.DateTime writtenTime = System.DateTime.Now;
        if (!string.IsNullOrEmpty(timeStr)) {
            // timeStr must match this exact format, or ParseExact throws.
            writtenTime = System.DateTime.ParseExact(timeStr, "yyyy/MM/dd HH:mm:ss", null);
        }

        if (this.regionClearTime.ContainsKey(regionNo)) {
            this.regionClearTime [regionNo] = writtenTime;
        } else {
            this.regionClearTime.Add(regionNo, writtenTime);
        }
        // With update false, the cached maxClearStageOrder is not recomputed.
        if (update) {
			DataManager.instance.UpdateClearStage (regionNo, stageOrder, writtenTime.ToString("yyyy/MM/dd HH:mm:ss"));
            UpdateMaxClearStage();
		}
    }

    public void AddExperience(int exp, bool update = true) {
		// At maxLevel, added experience is ignored.
		if (level >= maxLevel) {
			level = maxLevel;
			return;
		}
		if (exp == 0) {
			return;
		}
        experience += exp;

        if (experience >= maxExp) {
            // Each level-up subtracts maxExp and is saved even when update is false. If maxExp
            // stays 100, 80 plus 50 gives one level with 30 left over. Reaching maxLevel stops the
            // loop, and the leftover experience is kept.
            while (experience >= maxExp) {
				if (this.level >= maxLevel) {
					this.level = maxLevel;
					break;
				}
                this.level++;
                experience -= maxExp;
                DataManager.instance.UpdateUserInfo(this, true);
            }
        } else {
            if (update) {
                DataManager.instance.UpdateUserInfo(this, false);
            }
        }

        if (changeCallback != null) {
            changeCallback.Execute();
        }
    }

    public EventDelegate changeCallback = new EventDelegate();
    public string currBoardNo = string.Empty;

	public bool InitDungeonCount(string dungeonNo) {
		// A dungeon last cleared before today is reset to order 0 with a new time, saved, and
		// reported with true. A dungeon with no time entry is registered at order 0 through
		// SetClearStage, which stops early if an order of 0 or more is already stored. Every other
		// case returns false.
		if (regionClearTime.ContainsKey(dungeonNo)) {
			if (regionClearTime[dungeonNo] < System.DateTime.Today) {
				if (this.regionClearStageOrder.ContainsKey(dungeonNo)) {
					this.regionClearTime[dungeonNo] = System.DateTime.Now;
					this.regionClearStageOrder[dungeonNo] = 0;
					
					DataManager.instance.UpdateClearStage(dungeonNo, regionClearStageOrder[dungeonNo], regionClearTime[dungeonNo].ToString("yyyy/MM/dd HH:mm:ss"));
					
					return true;
				}
			}
		} else {
			SetClearStage(dungeonNo, 0, System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
		}
		
		return false;
	}

	public void SetBoard(Board board) {
		this.currBoardNo = board.boardNo;
		DataManager.instance.UpdateUserInfo(this, false);
	}

	/// <summary>
	/// The score is the battle score of each hero unit above level 0, plus the experience required
	/// for the current level.
	/// </summary>
	public void CalculateScore() {
		List<Unit> list = DataManager.instance.GetUnitAll(false);
		userScore = 0;
		for (int i = 0; i < list.Count; i++) {
			if (list[i].level > 0 && list[i].isHeroUnit) {
				userScore += list[i].GetBattleScore(list[i].level);
			}
		}
        userScore += DataManager.instance.GetUserRequiredExp(this.level);
	}

    public void AddUserScore(int addScore) {
        // If the total is unset, it starts from the current userScore before the addition.
        userTotalScore += addScore;
		userScore += addScore;
    }
}
