/*
 * Tracks a user's daily PvP coin allowance and the one-hour session each coin buys, saving every
 * change through DataManager.UpdatePvPInfo. UpdatePvPCoin refills coins and opponent changes on a
 * new day, and UsePvPCoin opens a session. SetResult ends the session on a loss or draw, while
 * wins accumulate until five. FinishPvPCoin sets startTime to MinValue, which makes isUsing false.
 */
using UnityEngine;

public class PvPInfo {
	
	public const int maxWinCount = 5;

    public int currPvPCoinCount;
    public int maxPvPCoinCount;
    public System.DateTime initDate;
    public int currChangeCount;
    public int maxChangeCount;
    public int currWinCount;
    public System.DateTime startTime;

    public User user;
    public string opponentUserId = string.Empty;
    public User opponentUser;
    public string keyId;
	public StageState result;
	public int lastDiffScore;

	public PvPInfo() {
	}

	public string userId {
		get {
			return user.userId;
		}
	}
	public string resultCode {
		get {
			switch (result) {
			case StageState.Success:
				return "W";
			case StageState.Draw:
				return "D";
			default:
				return "L";
			}
		}
	}
    /// <summary>
    /// True only while less than an hour has passed since startTime. A MinValue start makes the
    /// remainder negative.
    /// </summary>
    public bool isUsing {
        get {
            if (remainTime.TotalSeconds <= 0) {
                return false;
            } else {
                return true;
            }
        }
    }
    
    public System.TimeSpan remainTime {
        get {
            System.DateTime targetTime = this.startTime + new System.TimeSpan(1,0,0);
            System.TimeSpan temp = targetTime - System.DateTime.Now;
            return temp;
        }
        
    }

    public void UpdatePvPCoin() {
        // The reset runs at most once per calendar day, because initDate is then set to now.
        if (initDate < System.DateTime.Today) {
            currPvPCoinCount = maxPvPCoinCount;
            currChangeCount = maxChangeCount;
            currWinCount = 0;
            opponentUserId = string.Empty;
            initDate = System.DateTime.Now;
            DataManager.instance.UpdatePvPInfo(this);
        }
        return;
    }

    public void AddPvPCoin(int count) {
        currPvPCoinCount += count;

        DataManager.instance.UpdatePvPInfo(this);
    }

    /// <summary>
    /// Returns the coins left after opening a session. When count exceeds the balance it returns -1
    /// and changes nothing.
    /// </summary>
    public int UsePvPCoin(int count) {
        if (currPvPCoinCount < count) {
            return -1;
        }

        currPvPCoinCount -= count;
        currChangeCount = maxChangeCount;
        currWinCount = 0;
        opponentUserId = string.Empty;
        startTime = System.DateTime.Now;

        DataManager.instance.UpdatePvPInfo(this);

        return currPvPCoinCount;
    }

    /// <summary>
    /// Returns the opponent changes left, or -1 once they are used up.
    /// </summary>
    public int SetChangeOpponent() {
        if (currChangeCount <= 0) {
            return -1;
        }

        currChangeCount--;
        
        DataManager.instance.UpdatePvPInfo(this);
        return currChangeCount;
    }

    public void WinPvP() {
        currWinCount++;
        opponentUserId = string.Empty;
        // The fifth win in a session ends it just as a loss does; the literal 5 matches
        // maxWinCount.
        if (currWinCount == 5) {
            FinishPvPCoin();
        } else {
            DataManager.instance.UpdatePvPInfo(this);
        }
    }

    public void FinishPvPCoin() {
        currChangeCount = maxChangeCount;
        currWinCount = 0;
        opponentUserId = string.Empty;
        startTime = System.DateTime.MinValue;

        DataManager.instance.UpdatePvPInfo(this);
    }


    /// <summary>
    /// The saved record gets MinValue as startTime, while this object keeps its original start.
    /// </summary>
    public void SetStart() {
        System.DateTime targetTime = startTime;
        startTime = System.DateTime.MinValue;
        DataManager.instance.UpdatePvPInfo(this);
        startTime = targetTime;
    }

    /// <summary>
    /// Any other state is only stored in result, without touching counters or the session.
    /// </summary>
    public void SetResult(StageState res) {
        result = res;
		if (result == StageState.Success) {
            user.pvpTotalWin++;
            user.pvpWeekWin++;
			WinPvP();
		}
		else if (result == StageState.Failure) {
            user.pvpTotalLose++;
            user.pvpWeekLose++;
			FinishPvPCoin();
		} else if (result == StageState.Draw) {
            user.pvpTotalDraw++;
            user.pvpWeekDraw++;
            FinishPvPCoin();
        }
    }

	public void SetUserScore(int score) {
		// Example: a week score of 1000 replaced by 1030 leaves lastDiffScore at 30.
		lastDiffScore = score - user.pvpWeekScore;
		user.pvpWeekScore = score;
	}

    public void SetOpponentUser() {
        opponentUserId = opponentUser.userId;
        DataManager.instance.UpdatePvPInfo(this);
    }

}
