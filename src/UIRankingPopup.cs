/*
 * Ranking popup with three tabs: overall user ranking, PvP total and raid total. Selecting a tab
 * sends a NetworkManager request whose success callback reads receiveData["data"] as a JSON array
 * of rows. The current user's first matching row fills a pinned item at the top, and every other
 * row becomes a new item in the scroll grid. The update time shown comes from the first row
 * parsed. Any exception while reading the response, and any network failure, goes to FailNetwork,
 * which ends the loading indicator and shows a server failure message whose OK button closes the
 * popup.
 */
using UnityEngine;
using System;
using LitJson;

public class UIRankingPopup : UIPopupWindow
{
    public UIToggle[] tabBtns;

    /// <summary>
    /// Index of the tab shown on open. It is rewritten by ShowRankingTab on every tab change, so a
    /// reopened popup shows the last tab used.
    /// </summary>
    public int tabIdx = 0;

    public UIPvPRankingItem myUserRanking;
    public UIPvPRankingItem myPvPTotalRanking;
    public UIRaidRankingItem myRaidTotalRanking;

    public UIScrollView rankScrollView;
    public UIGrid rankGrid;

    public GameObject prefUserRankingItem;
    public GameObject prefPvPRankingItem;
    public GameObject prefRaidRankingItem;
    
    public UILabel rankingUpdateDesc;

    protected override void OnOpen()
    {
        base.OnOpen();
        UIManager.instance.StartLoading();
        // Only negative values are clamped here. A value past the end of tabBtns would fail in the
        // array lookup below.
        if (tabIdx < 0)
            tabIdx = 0;

        SelectTab(tabBtns[tabIdx]);
    }

    /// <summary>
    /// Matches the toggle by reference. A toggle not in tabBtns does nothing and sends no request.
    /// </summary>
    public void SelectTab(UIToggle tab)
    {
        for (int i = 0; i < tabBtns.Length; i++)
        {
            if (tab == tabBtns[i])
            {
                // Checks the toggle so the tab bar state follows the tab that was chosen in code.
                tabBtns[i].Set(true, true);
                ShowRankingTab(i);
                break;
            }
        }
    }

    /// <summary>
    /// Any index other than 1 or 2 falls back to the total ranking and resets tabIdx to 0.
    /// </summary>
    void ShowRankingTab(int idx)
    {
        switch(idx)
        {
        case 0:
        default:
            tabIdx = 0;
            ShowTotalRanking();
            break;
        case 1:
            tabIdx = 1;
            ShowBattleRanking();
            break;
        case 2:
            tabIdx = 2;
            ShowRaidRanking();
            break;
        }
    }

    public void ShowTotalRanking()
    {
        // The three Show methods differ only in the request; each result handler rebuilds the grid
        // on its own.
        NetworkManager.instance.GetUserRanking(User.instance, new EventDelegate.Callback(ShowTotalRankingResult), new EventDelegate.Callback(FailNetwork));
    }

    public void ShowBattleRanking()
    {
        NetworkManager.instance.GetTotalPvPRanking(User.instance, new EventDelegate.Callback(ShowPvPRankingResult), new EventDelegate.Callback(FailNetwork));
    }

    public void ShowRaidRanking()
    {
        NetworkManager.instance.GetTotalRaidRanking(User.instance, new EventDelegate.Callback(ShowRaidRankingResult), new EventDelegate.Callback(FailNetwork));
    }

    /// <summary>
    /// Hides the other tabs' pinned items before showing this tab's.
    /// </summary>
    public void ShowTotalRankingResult()
    {
        myPvPTotalRanking.gameObject.SetActive(false);
        myRaidTotalRanking.gameObject.SetActive(false);

        // Unity destroys objects at the end of the frame, so the children are also detached.
        // Without that, Reposition would still lay out the rows that are about to be destroyed.
        NGUITools.DestroyChildren(rankGrid.transform);
        rankGrid.transform.DetachChildren();

        try
        {
            string dataString = NetworkManager.instance.receiveData["data"];
            bool isUserFound = false;
            DateTime updateTime = DateTime.MinValue;

            if (!string.IsNullOrEmpty(dataString))
            {
                JsonData parsedData = JsonMapper.ToObject(dataString);

                // Marks the panel's widgets as dynamic while rows are added so the new items are
                // laid out. The original setting is put back after repositioning.
                bool isStatic = rankScrollView.panel.widgetsAreStatic;
                rankScrollView.panel.widgetsAreStatic = false;

                for (int i = 0; i < parsedData.Count; i++)
                {
                    // Only the first row with the current user's id is pinned. A later duplicate
                    // falls through and is listed in the grid like any other row.
                    if (parsedData[i]["internaluserid"].ToString() == User.instance.userId && isUserFound == false)
                    {
                        // The overall ranking and the score come from this row. The score goes
                        // onto the pinned item rather than onto the user.
                        User.instance.userRanking = int.Parse(parsedData[i]["ranking"].ToString());

                        int score = int.Parse(parsedData[i]["score"].ToString());
                        
                        // The time is taken from whichever row is parsed first, the user's row or
                        // another; later rows do not change it.
                        if (updateTime == DateTime.MinValue)
                        {
                            updateTime = DateTime.Parse(parsedData[i]["updatedatetime"].ToString());
                        }

                        myUserRanking.gameObject.SetActive(true);
                        myUserRanking.isNotUpdated = false;
                        myUserRanking.user = User.instance;
                        myUserRanking.userRankingScore = score;
                        isUserFound = true;
                    }
                    else
                    {
                        // Each other row becomes a new User filled only with the fields the list
                        // item needs: id, rank, score, nickname and level.
                        UIPvPRankingItem item = NGUITools.AddChild(rankGrid.gameObject, prefUserRankingItem).GetComponent<UIPvPRankingItem>();

                        User user = new User();
                        user.userId = parsedData[i]["internaluserid"].ToString();
                        user.userRanking = int.Parse(parsedData[i]["ranking"].ToString());
                        user.userTotalScore = int.Parse(parsedData[i]["score"].ToString());

                        if (updateTime == DateTime.MinValue)
                        {
                            updateTime = DateTime.Parse(parsedData[i]["updatedatetime"].ToString());
                        }
                        
                        user.nickName = parsedData[i]["nickname"].ToString();
                        user.level = int.Parse(parsedData[i]["userlevel"].ToString());

                        item.user = user;
                    }
                }

                // The scroll is reset and the grid laid out only after all rows are added, then
                // the panel's static flag is restored.
                rankScrollView.ResetPosition();
                rankGrid.Reposition();
                rankScrollView.panel.widgetsAreStatic = isStatic;
                
                // For example, a row time of 14:05 on March 2 of a given year shows as that year
                // followed by "/03/02 14:05".
                rankingUpdateDesc.text = LocalizationManager.instance.GetText("RankingUpdateTime") + ": " + updateTime.ToString("yyyy/MM/dd HH:mm");
            }
            else
            {
                // An empty data string shows "-" as the update time and adds no rows.
                rankingUpdateDesc.text = LocalizationManager.instance.GetText("RankingUpdateTime") + ": -";
            }

            // When the user is not among the rows, the pinned item still shows the local user,
            // marked as not updated.
            if (!isUserFound)
            {
                myUserRanking.gameObject.SetActive(true);

                myUserRanking.isNotUpdated = true;
                myUserRanking.user = User.instance;
            }

            UIManager.instance.FinishLoading();
        }
        catch
        {
            // Any missing key or failed parse lands here, possibly after some rows were already
            // added to the grid.
            FailNetwork();
        }
    }

    /// <summary>
    /// Same flow as the total ranking, but the pinned user's PvP rank and score are written onto
    /// User.instance.
    /// </summary>
    public void ShowPvPRankingResult()
    {
        myUserRanking.gameObject.SetActive(false);
        myRaidTotalRanking.gameObject.SetActive(false);

        NGUITools.DestroyChildren(rankGrid.transform);
        rankGrid.transform.DetachChildren();

        try
        {
            string dataString = NetworkManager.instance.receiveData["data"];
            bool isUserFound = false;
            DateTime updateTime = DateTime.MinValue;

            if (!string.IsNullOrEmpty(dataString))
            {
                JsonData parsedData = JsonMapper.ToObject(dataString);

                bool isStatic = rankScrollView.panel.widgetsAreStatic;
                rankScrollView.panel.widgetsAreStatic = false;

                for (int i = 0; i < parsedData.Count; i++)
                {
                    if (parsedData[i]["internaluserid"].ToString() == User.instance.userId && isUserFound == false)
                    {
                        User.instance.pvpTotalRanking = int.Parse(parsedData[i]["ranking"].ToString());
                        User.instance.pvpTotalScore = int.Parse(parsedData[i]["score"].ToString());
                        
                        if (updateTime == DateTime.MinValue)
                        {
                            updateTime = DateTime.Parse(parsedData[i]["updatedatetime"].ToString());
                        }

                        myPvPTotalRanking.gameObject.SetActive(true);
                        myPvPTotalRanking.isNotUpdated = false;
                        myPvPTotalRanking.user = User.instance;
                        isUserFound = true;
                    }
                    else
                    {
                        UIPvPRankingItem item = NGUITools.AddChild(rankGrid.gameObject, prefPvPRankingItem).GetComponent<UIPvPRankingItem>();

                        User user = new User();
                        user.userId = parsedData[i]["internaluserid"].ToString();
                        user.pvpTotalRanking = int.Parse(parsedData[i]["ranking"].ToString());
                        user.pvpTotalScore = int.Parse(parsedData[i]["score"].ToString());

                        if (updateTime == DateTime.MinValue)
                        {
                            updateTime = DateTime.Parse(parsedData[i]["updatedatetime"].ToString());
                        }

                        user.nickName = parsedData[i]["nickname"].ToString();
                        // PvP rows also carry "userscore", the overall score, which the total
                        // ranking rows are not read for.
                        user.userTotalScore = int.Parse(parsedData[i]["userscore"].ToString());
                        user.level = int.Parse(parsedData[i]["userlevel"].ToString());

                        item.user = user;
                    }
                }

                rankScrollView.ResetPosition();
                rankGrid.Reposition();
                rankScrollView.panel.widgetsAreStatic = isStatic;

                rankingUpdateDesc.text = LocalizationManager.instance.GetText("RankingUpdateTime") + ": " + updateTime.ToString("yyyy/MM/dd HH:mm");
            }
            else
            {
                rankingUpdateDesc.text = LocalizationManager.instance.GetText("RankingUpdateTime") + ": -";
            }

            if (!isUserFound)
            {
                myPvPTotalRanking.gameObject.SetActive(true);

                myPvPTotalRanking.isNotUpdated = true;
                myPvPTotalRanking.user = User.instance;
            }

            UIManager.instance.FinishLoading();
        }
        catch
        {
            FailNetwork();
        }
    }

    /// <summary>
    /// Same flow again for raid, plus a second response shape with no "data" array.
    /// </summary>
    public void ShowRaidRankingResult()
    {
        myUserRanking.gameObject.SetActive(false);
        myPvPTotalRanking.gameObject.SetActive(false);

        NGUITools.DestroyChildren(rankGrid.transform);
        rankGrid.transform.DetachChildren();

        try
        {
            string dataString = string.Empty;
            bool isUserFound = false;
            DateTime updateTime = DateTime.MinValue;

            // With "data", rows are read as in the other tabs, and an empty string leaves the grid
            // empty with "-" as the time.
            if (NetworkManager.instance.receiveData.ContainsKey("data"))
            {
                dataString = NetworkManager.instance.receiveData["data"];

                if (!string.IsNullOrEmpty(dataString))
                {
                    JsonData parsedData = JsonMapper.ToObject(dataString);

                    bool isStatic = rankScrollView.panel.widgetsAreStatic;
                    rankScrollView.panel.widgetsAreStatic = false;

                    for (int i = 0; i < parsedData.Count; i++)
                    {
                        if (parsedData[i]["internaluserid"].ToString() == User.instance.userId && isUserFound == false)
                        {
                            User.instance.raidTotalRanking = int.Parse(parsedData[i]["ranking"].ToString());
                            User.instance.raidTotalScore = int.Parse(parsedData[i]["score"].ToString());

                            if (updateTime == DateTime.MinValue)
                            {
                                updateTime = DateTime.Parse(parsedData[i]["updatedatetime"].ToString());
                            }

                            myRaidTotalRanking.gameObject.SetActive(true);
                            myRaidTotalRanking.isNotUpdated = false;
                            myRaidTotalRanking.user = User.instance;
                            isUserFound = true;
                        }
                        else
                        {
                            UIRaidRankingItem item = NGUITools.AddChild(rankGrid.gameObject, prefRaidRankingItem).GetComponent<UIRaidRankingItem>();

                            User user = new User();
                            user.userId = parsedData[i]["internaluserid"].ToString();
                            user.raidTotalRanking = int.Parse(parsedData[i]["ranking"].ToString());
                            // Raid scores are parsed as long, while the rank and user score stay
                            // int.
                            user.raidTotalScore = long.Parse(parsedData[i]["score"].ToString());

                            if (updateTime == DateTime.MinValue)
                            {
                                updateTime = DateTime.Parse(parsedData[i]["updatedatetime"].ToString());
                            }

                            user.nickName = parsedData[i]["nickname"].ToString();
                            user.userTotalScore = int.Parse(parsedData[i]["userscore"].ToString());
                            user.level = int.Parse(parsedData[i]["userlevel"].ToString());

                            item.user = user;
                        }
                    }

                    rankScrollView.ResetPosition();
                    rankGrid.Reposition();
                    rankScrollView.panel.widgetsAreStatic = isStatic;

                    rankingUpdateDesc.text = LocalizationManager.instance.GetText("RankingUpdateTime") + ": " + updateTime.ToString("yyyy/MM/dd HH:mm");
                }
                else
                {
                    rankingUpdateDesc.text = LocalizationManager.instance.GetText("RankingUpdateTime") + ": -";
                }

                if (!isUserFound)
                {
                    myRaidTotalRanking.gameObject.SetActive(true);

					myRaidTotalRanking.isNotUpdated = true;
                    myRaidTotalRanking.user = User.instance;
                }
            }
            else
            {
                // Without "data", the user's own ranking, score and update time are read from the
                // top level of the response. The grid stays empty and the update label keeps its
                // previous text.
                User.instance.raidTotalRanking = int.Parse(NetworkManager.instance.receiveData["ranking"].ToString());
                User.instance.raidTotalScore = long.Parse(NetworkManager.instance.receiveData["score"].ToString());
                
                if (updateTime == DateTime.MinValue)
                {
                    updateTime = DateTime.Parse(NetworkManager.instance.receiveData["updatedatetime"].ToString());
                }
                
                myRaidTotalRanking.gameObject.SetActive(true);
                myRaidTotalRanking.isNotUpdated = false;
                myRaidTotalRanking.user = User.instance;
            }

            UIManager.instance.FinishLoading();
        }
        catch
        {
            FailNetwork();
        }
    }

    /// <summary>
    /// Also called directly from the result handlers' catch blocks, so it ends loading on both
    /// paths.
    /// </summary>
    public void FailNetwork()
    {
        UIManager.instance.FinishLoading();

        var popup = UIManager.instance.OpenMessagePopup(LocalizationManager.instance.GetText("ServerFailure"));
        // Closing on OK means a failed tab load dismisses the whole popup.
        popup.SetOnOK(Close);
    }
}
