/*
 * Sends the game's requests to an HTTP game server. Each public method starts a coroutine on this
 * component, and the caller learns the outcome only through the success and failure callbacks.
 * Each coroutine builds a parameter dictionary, clears the shared receiveData and waits on HttpGET
 * or HttpPOST. It then reads receiveData to pick a callback, setting errorMessage on failure. The
 * HTTP helpers check reachability and wait up to seven seconds through Timeout. They leave an
 * "error" entry, the parsed JSON fields or the raw body under "text" in receiveData. Many
 * coroutines first register and load User.instance, and the PvP and raid starts store a key that
 * the matching finish call sends back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Results come back through instance fields rather than return values, so a callback reads
/// receiveData and errorMessage at the moment it is invoked. There is only one receiveData and one
/// isTimeout for every request, so two requests running at the same time would write into the same
/// dictionary and flag.
/// </summary>
public class NetworkManager : MonoBehaviour
{
    /// <summary>
    /// Each service name is appended to serverAddr to form a request URL. Several differ from their
    /// field names, for example checkNickNameService requests getCheckDuplication and
    /// finishBackupService requests setRestoreUserInfo.
    /// </summary>
    public const string setNickNameService = "setNickName";
    public const string checkNickNameService = "getCheckDuplication";
    public const string getGameInfoService = "getGameInfo";
    public const string getUserInfoService = "getUserInfo";
    public const string addUserService = "addUser";
    public const string getUserMailboxService = "getUserMailbox";
    public const string useRewardItemService = "setUseRewardItem";
    public const string addPaymentService = "addPayment";
    public const string addBackupService = "setBackupUserInfo";
    public const string getBackupService = "getBackupUserInfo";
    public const string finishBackupService = "setRestoreUserInfo";
    public const string setPvpDeckService = "setPvpDeck";
    public const string getPvpUserInfoService = "getUserPvpInfo";
    public const string getMatchedUserService = "getPvpOpponent";
    public const string startPvPService = "setPvpStart";
    public const string endPvPService = "setPvpEnd";
    public const string getPvPRankingService = "getWeekPvpRanking";
    public const string getPvPTotalRankingService = "getTotalPvPRanking";
    public const string getUserRankingService = "getUserRanking";
    public const string setFlipperInfoService = "setFlipperInfo";
    public const string getRaidInfoService = "getUserRaidInfo";
    public const string raidStartService = "setRaidStart";
    public const string raidFinishService = "setRaidEnd";
    public const string getTotalRaidRankingService = "getTotalRaidRanking";
    public const string getWeekRaidRankingService = "getWeekRaidRanking";
    public const string getRaidDeckService = "getRaidDeck";

    /// <summary>
    /// Resolves through GAMEManager.instance.netMgr on each access, so this class keeps no
    /// singleton field of its own and the GAMEManager must already exist.
    /// </summary>
    public static NetworkManager instance { get { return GAMEManager.instance.netMgr; } }

    // value
    public static string serverAddr = "http://api.game.example:7777/";
    /// <summary>
    /// Written by Timeout just before it returns and read by the HTTP helper right after the yield
    /// that waited on it.
    /// </summary>
    public bool isTimeout;
    /// <summary>
    /// Holds the outcome of the most recent request: the "error" key, the parsed JSON fields, or
    /// "text" for a raw body. Callbacks read their data from here. A JSON response replaces the
    /// whole dictionary object.
    /// </summary>
    public Dictionary<string, string> receiveData = new Dictionary<string, string>();
    /// <summary>
    /// Set on each failure path from the server's "error" value, a fixed string or a localized
    /// text, before failCallback runs. It is not cleared on success.
    /// </summary>
    public string errorMessage = string.Empty;
    /// <summary>
    /// Set by PaymentAdder once the payment request returns, whatever the outcome, so either
    /// callback can see which history was just sent.
    /// </summary>
    public MoneyHistory currHistory;

    private void Awake()
    {
    }

    // service
    public void CheckNickName(string nickName, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        // Runs the check as a coroutine and returns at once. The caller learns whether the name is
        // free only through the callbacks.
        StartCoroutine(CheckingName(nickName, sucCallback, failCallback));
    }

    /// <summary>
    /// A response with no "error" key and no "nickname" key means the name is free. A returned
    /// nickname means the name is taken and sets errorMessage to "DuplicateName". A server error
    /// copies the "error" text.
    /// </summary>
    IEnumerator CheckingName(string nickName, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        // Clearing first is required. The helpers call Add for "error" or "text", and Add throws
        // if a key is left over from an earlier request. Stale keys would also be read as part of
        // this response.
        receiveData.Clear();

        // The helper's IEnumerator is yielded directly, which Unity runs as a nested coroutine, so
        // receiveData is filled before the next line. The nickname travels in the URL path after
        // escaping.
        yield return HttpGET(serverAddr + checkNickNameService, nickName);
        if (receiveData.ContainsKey("error") == false)
        {
            // 닉네임 중복
            if (!receiveData.ContainsKey("nickname"))
            {
                if (sucCallback != null) sucCallback();
                yield break;
            }
            else errorMessage = "DuplicateName";
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void SetNickName(string nickName, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(Renaming(nickName, sucCallback, failCallback));
    }

    IEnumerator Renaming(string nickName, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        receiveData.Clear();

        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("internaluserid", User.instance.userId);
        postBody.Add("nickname", nickName);
        // lastdate and lasttime use device local time. A clock reading of 14:05:09 gives lasttime
        // "140509", because HH is the 24-hour form.
        postBody.Add("lastdate", DateTime.Now.ToString("yyyyMMdd"));
        postBody.Add("lasttime", DateTime.Now.ToString("HHmmss"));

        yield return HttpPOST(serverAddr + setNickNameService, postBody);
        if (receiveData.ContainsKey("error") == false)
        {
            if (receiveData.ContainsKey("@result") && receiveData["@result"] == "1")
            {
                if (sucCallback != null)
                    sucCallback();
                yield break;
            }
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void AddNewUser(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(AddingNewUser(user, sucCallback, failCallback));
    }

    IEnumerator AddingNewUser(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        // user info
        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("userid", string.Empty);
        postBody.Add("email", string.Empty);
        // The OS type is fixed to "A" here, while GetGameInfo takes the OS type from its caller.
        postBody.Add("ostype", "A");
        postBody.Add("nickname", string.Empty);
        postBody.Add("serviceterms", "N");
        postBody.Add("personalinfo", "N");

        receiveData.Clear();

        // StartCoroutine followed by yield waits for the POST to finish, so receiveData is
        // complete before it is inspected.
        yield return StartCoroutine(HttpPOST(serverAddr + addUserService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            if (receiveData.ContainsKey("@userid"))
            {
                User.instance.userId = receiveData["@userid"];

                if (sucCallback != null) sucCallback();
                yield break;
            }
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void GetGameInfo(string osType, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(GettingGameInfo(osType, sucCallback, failCallback));
    }

    /// <summary>
    /// Stores the server's version on GAMEManager. It succeeds only when
    /// CompareVersion(serverVersion, Application.version) returns zero or less. A positive result,
    /// a missing "version" key or a server error all reach failCallback.
    /// </summary>
    IEnumerator GettingGameInfo(string osType, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        receiveData.Clear();

        Dictionary<string, string> param = new Dictionary<string, string>();
        // Sent as a query string through the dictionary overload of HttpGET, giving
        // ?gamebundleid=<app identifier>&ostype=<osType>.
        param.Add("gamebundleid", Application.identifier);
        param.Add("ostype", osType);
        yield return StartCoroutine(HttpGET(serverAddr + getGameInfoService, param));
        if (receiveData.ContainsKey("error") == false)
        {
            if (receiveData.ContainsKey("version"))
            {
                GAMEManager.instance.serverVersion = receiveData["version"];
                if (GAMEManager.CompareVersion(GAMEManager.instance.serverVersion, Application.version) <= 0)
                {
                    if (sucCallback != null) sucCallback();
                    yield break;
                }
            }
        }
        else errorMessage = receiveData["error"].ToString();

        if (failCallback != null)
            failCallback();
    }

    public void GetUserInfo(string userId, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(GettingUserInfo(userId, sucCallback, failCallback));
    }

    /// <summary>
    /// Decides whether the local user may use the server. It rejects a device clock more than one
    /// day away from the server's time, marks the user as loaded, and accepts only an "enable"
    /// value of "Y".
    /// </summary>
    IEnumerator GettingUserInfo(string userId, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        receiveData.Clear();

        yield return StartCoroutine(HttpGET(serverAddr + getUserInfoService, userId));
        if (receiveData.ContainsKey("error") == false)
        {
            if (receiveData.ContainsKey("enable"))
            {
                if (receiveData.ContainsKey("currentdatetime"))
                {
                    // The server's currentdatetime is compared with DateTime.UtcNow. For example,
                    // a server value two days after the device's UTC time gives a gap of about 2,
                    // which is outside -1..1, so serverEnabled is cleared and ServerTimeError is
                    // reported.
                    DateTime currDate = DateTime.Parse(receiveData["currentdatetime"]);
                    double gap = (currDate - DateTime.UtcNow).TotalDays;
                    if (gap < -1 || gap > 1)
                    {
                        User.instance.serverEnabled = false;
						errorMessage = LocalizationManager.instance.GetText("ServerTimeError");
                        if (failCallback != null) failCallback();
                        yield break;
                    }
                }

                // isLoaded is set before the enable check, so a user whose enable is not "Y" still
                // counts as loaded. The serverEnabled = false below is what RefreshMails checks to
                // block that user.
                User.instance.isLoaded = true;
                if (receiveData["enable"] == "Y")
                {
                    if (sucCallback != null) sucCallback();
                    yield break;
                }
                else
                {
                    User.instance.serverEnabled = false;
                    errorMessage = LocalizationManager.instance.GetText("BannedUser");
                }
            }
            else
            {
                // A reply with no "enable" key is reported as UnregisteredUser and also clears
                // serverEnabled.
                User.instance.serverEnabled = false;
                errorMessage = LocalizationManager.instance.GetText("UnregisteredUser");
            }
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void ReceiveMails(EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(RefreshMails(sucCallback, failCallback));
    }

    /// <summary>
    /// Public and returning IEnumerator, so callers can yield on it as well as start it through
    /// ReceiveMails. It fetches the mailbox as raw text and applies it through ItemManager.
    /// </summary>
    public IEnumerator RefreshMails(EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        // Makes sure the user is registered and loaded before the real request. AddingNewUser and
        // GettingUserInfo run here without callbacks, so only the check below notices if they
        // failed.
        if (User.instance.isRegistered == false)
            yield return StartCoroutine(AddingNewUser(User.instance));

        if (User.instance.isLoaded == false)
            yield return StartCoroutine(GettingUserInfo(User.instance.userId));

        // Checked again because the steps above may not have set both flags. Stopping here keeps
        // the request from going out for a user the server has not accepted or loaded.
        if (User.instance.isRegistered == false || User.instance.isLoaded == false)
        {
            if (failCallback != null) failCallback();
            yield break;
        }

        receiveData.Clear();

        // isJson is false, so the helper stores the body under "text" instead of parsing it. The
        // string overload places the user id in the URL path.
        yield return StartCoroutine(HttpGET(serverAddr + getUserMailboxService, User.instance.userId, null, false));

        // No "error" check is made here. A failed request has an "error" key but no "text" key, so
        // it lands on the failure path.
        if (receiveData.ContainsKey("text"))
        {
            List<Mail> mailList = JsonTransfer.ParseMailJson(receiveData["text"]);
            // Mails are parsed first but handed to ItemManager only while serverEnabled holds.
            // GettingUserInfo clears that flag for banned, unregistered or clock-skewed users.
            if (User.instance.serverEnabled)
            {
                ItemManager.instance.SetMailList(mailList, false);
                if (sucCallback != null)
                    sucCallback();
                yield break;
            }
        }

        // Without a failCallback the user still gets a localized ServerFailure alert. No other
        // coroutine here has this fallback.
        if (failCallback != null)
            failCallback();
        else FailureNetwork();
    }

    public void RemoveMail(Mail mail, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(MailRemover(mail, sucCallback, failCallback));
    }

    /// <summary>
    /// Claims a mailbox reward by posting the mail's number as keyid to the reward-use service. Any
    /// response without "error" counts as success.
    /// </summary>
    IEnumerator MailRemover(Mail mail, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        if (User.instance.isRegistered == false)
            yield return StartCoroutine(AddingNewUser(User.instance));

        if (User.instance.isLoaded == false)
            yield return StartCoroutine(GettingUserInfo(User.instance.userId));

        if (User.instance.isRegistered == false || User.instance.isLoaded == false)
        {
            if (failCallback != null) failCallback();
            yield break;
        }

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("keyid", mail.mailNo.ToString());
        param.Add("lastdate", DateTime.Now.ToString("yyyyMMdd"));
        param.Add("lasttime", DateTime.Now.ToString("HHmmss"));

        receiveData.Clear();
        yield return StartCoroutine(HttpPOST(serverAddr + useRewardItemService, param));
        if (receiveData.ContainsKey("error") == false)
        {
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void AddPayment(MoneyHistory gemHistory, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(PaymentAdder(gemHistory, sucCallback, failCallback));
    }

    /// <summary>
    /// Reports a gem purchase using the amount, currency code, invoice (taken from context) and gem
    /// counts in gemHistory. The date and time come from the history's writtenDate, not the current
    /// clock.
    /// </summary>
    IEnumerator PaymentAdder(MoneyHistory gemHistory, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        if (User.instance.isRegistered == false)
            yield return StartCoroutine(AddingNewUser(User.instance));

        if (User.instance.isLoaded == false)
            yield return StartCoroutine(GettingUserInfo(User.instance.userId));

        if (User.instance.isRegistered == false || User.instance.isLoaded == false)
        {
            if (failCallback != null) failCallback();
            yield break;
        }

        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("internaluserid", User.instance.userId);
        postBody.Add("paymentamount", gemHistory.payment.ToString());
        postBody.Add("currencycode", gemHistory.currencyCode);
        postBody.Add("invoiceno", gemHistory.context);
        postBody.Add("gemamount", gemHistory.count.ToString());
        postBody.Add("totalgemamount", gemHistory.ownedCount.ToString());
        // Formats writtenDate the same way as the other calls do: date as yyyyMMdd, time as
        // 24-hour HHmmss.
        postBody.Add("lastdate", gemHistory.writtenDate.ToString("yyyyMMdd"));
        postBody.Add("lasttime", gemHistory.writtenDate.ToString("HHmmss"));

        receiveData.Clear();

        yield return StartCoroutine(HttpPOST(serverAddr + addPaymentService, postBody));

        // Assigned after the POST returns and before the result is checked, so currHistory is set
        // on both the success and the failure path.
        currHistory = gemHistory;

        if (receiveData.ContainsKey("error") == false)
        {
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void SaveBackup(string backupStr, string type, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(BackupStorage(backupStr, type, sucCallback, failCallback));
    }

    /// <summary>
    /// Unlike most calls, this one does not try to register or load the user. It fails at once
    /// unless both flags are already set.
    /// </summary>
    IEnumerator BackupStorage(string backupStr, string type, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        if (User.instance.isRegistered == false || User.instance.isLoaded == false)
        {
            if (failCallback != null) failCallback();
            yield break;
        }

        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("internaluserid", User.instance.userId);
        postBody.Add("backupdata", backupStr);
        postBody.Add("backuptype", type);

        receiveData.Clear();

        yield return StartCoroutine(HttpPOST(serverAddr + addBackupService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void LoadBackup(string backupCode, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(LoadingBackup(backupCode, sucCallback, failCallback));
    }

    /// <summary>
    /// Puts backupCode in the URL path and leaves the parsed reply in receiveData. This method
    /// reads none of its fields, so the backup data is reached only through receiveData after
    /// success.
    /// </summary>
    IEnumerator LoadingBackup(string backupCode, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        receiveData.Clear();

        yield return StartCoroutine(HttpGET(serverAddr + getBackupService, backupCode));
        if (receiveData.ContainsKey("error") == false)
        {
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void FinishRestore(string restoreCode, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(RestorationFinish(restoreCode, sucCallback, failCallback));
    }

    /// <summary>
    /// Reports the restore code with the current local date and time. No user check runs first, so
    /// it does not depend on registration or load state.
    /// </summary>
    IEnumerator RestorationFinish(string restoreCode, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("restorenumber", restoreCode);
        postBody.Add("restoredate", DateTime.Now.ToString("yyyyMMdd"));
        postBody.Add("restoretime", DateTime.Now.ToString("HHmmss"));

        receiveData.Clear();

        yield return StartCoroutine(HttpPOST(serverAddr + finishBackupService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }
    
    public void UpdateMyDeck(EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(SetPvPDeck(sucCallback, failCallback));
    }

    /// <summary>
    /// Uploads the current board as the user's PvP deck. The board's battle score goes as
    /// boardpower and its JSON form comes from JsonTransfer.GetJsonDeckData.
    /// </summary>
    IEnumerator SetPvPDeck(EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        if (User.instance.isRegistered == false)
            yield return StartCoroutine(AddingNewUser(User.instance));

        if (User.instance.isLoaded == false)
            yield return StartCoroutine(GettingUserInfo(User.instance.userId));

        if (User.instance.isRegistered == false || User.instance.isLoaded == false)
        {
            if (failCallback != null) failCallback();
            yield break;
        }
        
        Dictionary<string, string> postBody = new Dictionary<string, string>();
        int btScore = Board.currBoard.GetBattleScore();
        postBody.Add("internaluserid", User.instance.userId);
        postBody.Add("boardpower", btScore.ToString());
        postBody.Add("deckinfo", JsonTransfer.GetJsonDeckData(Board.currBoard));

        receiveData.Clear();

        yield return StartCoroutine(HttpPOST(serverAddr + setPvpDeckService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void MatchDeck(PvPInfo pvpInfo, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(MatchingOthers(pvpInfo, sucCallback, failCallback));
    }

    /// <summary>
    /// Asks the server for an opponent using the win streak, board power and weekly score. It then
    /// fills a User from the flat response fields and attaches that user to pvpInfo.
    /// </summary>
    IEnumerator MatchingOthers(PvPInfo pvpInfo, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        if (User.instance.isRegistered == false)
            yield return StartCoroutine(AddingNewUser(User.instance));

        if (User.instance.isLoaded == false)
            yield return StartCoroutine(GettingUserInfo(User.instance.userId));

        if (User.instance.isRegistered == false || User.instance.isLoaded == false)
        {
            if (failCallback != null) failCallback();
            yield break;
        }

        Dictionary<string, string> postBody = new Dictionary<string, string>();
        // The registration check above looks at User.instance, while the match request sends
        // pvpInfo.user's id and data.
        postBody.Add("internaluserid", pvpInfo.user.userId);
        postBody.Add("winningstreak", pvpInfo.currWinCount.ToString());
        postBody.Add("boardpower", pvpInfo.user.currBoard.GetBattleScore().ToString());
        postBody.Add("myweekscore", pvpInfo.user.pvpWeekScore.ToString());

        receiveData.Clear();

        yield return StartCoroutine(HttpPOST(serverAddr + getMatchedUserService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            // An opponentUser already on pvpInfo is reused and overwritten in place. A new User is
            // created only when none is set.
            User opponent = pvpInfo.opponentUser;
            if (opponent == null)
                opponent = new User();

            // A missing key throws KeyNotFoundException and an unparseable number or date throws
            // FormatException. Both land in the catch, which fails with a fixed English message.
            try
            {
                opponent.userId = receiveData["internaluserid"];

                // user info
                opponent.nickName = receiveData["nickname"];
                opponent.iconObjectId = receiveData["icon"];
                opponent.level = int.Parse(receiveData["userlevel"]);
                opponent.userTotalScore = int.Parse(receiveData["usertotalscore"]);

                opponent.pvpTotalWin = int.Parse(receiveData["totalwin"]);
                opponent.pvpTotalDraw = int.Parse(receiveData["totaldraw"]);
                opponent.pvpTotalLose = int.Parse(receiveData["totallose"]);
                opponent.pvpTotalScore = int.Parse(receiveData["totalscore"]);
                // Ranking fields are set to 0 rather than read from the response.
                opponent.pvpTotalRanking = 0;

                opponent.pvpWeekWin = int.Parse(receiveData["weekwin"]);
                opponent.pvpWeekDraw = int.Parse(receiveData["weekdraw"]);
                opponent.pvpWeekLose = int.Parse(receiveData["weeklose"]);
                opponent.pvpWeekScore = int.Parse(receiveData["weekscore"]);
                opponent.pvpWeekClass = int.Parse(receiveData["pvpclassid"]);
                opponent.pvpWeekRanking = 0;
                opponent.pvpBoard = JsonTransfer.GetBoardByJson(receiveData["deckinfo"]);
                opponent.pvpSeasonEndTime = DateTime.Parse(receiveData["enddatetime"]);
            }
            catch
            {
                errorMessage = "Server data is empty or error.";
                if (failCallback != null)
                    failCallback();
                yield break;
            }

            // Assigned only after every field parsed, so a newly created opponent never reaches
            // pvpInfo half filled.
            pvpInfo.opponentUser = opponent;

            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void GetPvPUserInfo(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(GettingPvPInfo(user, sucCallback, failCallback));
    }

    /// <summary>
    /// Loads PvP statistics for any user by id into that same User object. The search works on
    /// User.instance's registration state, and any missing or malformed field fails the whole call.
    /// </summary>
    IEnumerator GettingPvPInfo(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        if (User.instance.isRegistered == false)
            yield return StartCoroutine(AddingNewUser(User.instance));

        if (User.instance.isLoaded == false)
            yield return StartCoroutine(GettingUserInfo(User.instance.userId));

        if (User.instance.isRegistered == false || User.instance.isLoaded == false)
        {
            if (failCallback != null) failCallback();
            yield break;
        }

        receiveData.Clear();

        yield return StartCoroutine(HttpGET(serverAddr + getPvpUserInfoService, user.userId));
        if (receiveData.ContainsKey("error") == false)
        {
            try
            {
                // Identity fields (id, nickname, icon, level, total score) are overwritten only
                // for users other than User.instance, so the local player's own profile values
                // stay as they are.
                if (User.instance != user)
                {
                    user.userId = receiveData["internaluserid"];

                    // user info
                    user.nickName = receiveData["nickname"];
                    user.iconObjectId = receiveData["icon"];
                    user.level = int.Parse(receiveData["userlevel"]);
                    user.userTotalScore = int.Parse(receiveData["usertotalscore"]);
                }

                user.pvpTotalWin = int.Parse(receiveData["totalwin"]);
                user.pvpTotalDraw = int.Parse(receiveData["totaldraw"]);
                user.pvpTotalLose = int.Parse(receiveData["totallose"]);
                user.pvpTotalScore = int.Parse(receiveData["totalscore"]);

                user.pvpWeekWin = int.Parse(receiveData["weekwin"]);
                user.pvpWeekDraw = int.Parse(receiveData["weekdraw"]);
                user.pvpWeekLose = int.Parse(receiveData["weeklose"]);
                user.pvpWeekScore = int.Parse(receiveData["weekscore"]);
                user.pvpWeekClass = int.Parse(receiveData["pvpclassid"]);
                user.pvpBoard = JsonTransfer.GetBoardByJson(receiveData["deckinfo"]);
                user.pvpSeasonEndTime = DateTime.Parse(receiveData["enddatetime"]);
            }
            catch
            {
                errorMessage = "Server data is empty or error.";
                if (failCallback != null)
                    failCallback();
                yield break;
            }

            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void StartPvP(PvPInfo pvp, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(SettingStartPvP(pvp, sucCallback, failCallback));
    }

    /// <summary>
    /// Sends both decks as JSON and stores the returned keyid on pvp. FinishPvP sends that key
    /// back, so StartPvP has to succeed before FinishPvP is called.
    /// </summary>
    IEnumerator SettingStartPvP(PvPInfo pvp, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("internaluserid", pvp.userId);
        postBody.Add("mydeckinfo", JsonTransfer.GetJsonDeckData(pvp.user.currBoard));
        postBody.Add("opponentuserid", pvp.opponentUser.userId);
        postBody.Add("opponentdeckinfo", JsonTransfer.GetJsonDeckData(pvp.opponentUser.pvpBoard));

        receiveData.Clear();

        yield return StartCoroutine(HttpPOST(serverAddr + startPvPService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            pvp.keyId = receiveData["keyid"];

            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void FinishPvP(PvPInfo pvp, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(SettingPvPResult(pvp, sucCallback, failCallback));
    }

    /// <summary>
    /// Reports the result code and both weekly scores for the match identified by pvp.keyId, which
    /// SettingStartPvP set.
    /// </summary>
    IEnumerator SettingPvPResult(PvPInfo pvp, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("keyid", pvp.keyId);
        postBody.Add("matchresults", pvp.resultCode);
        postBody.Add("myweekscore", pvp.user.pvpWeekScore.ToString());
        postBody.Add("opponentscore", pvp.opponentUser.pvpWeekScore.ToString());
        postBody.Add("internaluserid", pvp.userId);

        receiveData.Clear();

        yield return StartCoroutine(HttpPOST(serverAddr + endPvPService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            int newScore = 0;
            // weekscore is optional. If it is absent or not an integer, the score is left alone
            // and the call still succeeds. A value of "1250" passes 1250 to SetUserScore.
            if (receiveData.ContainsKey("weekscore") && int.TryParse(receiveData["weekscore"], out newScore))
            {
                pvp.SetUserScore(newScore);
            }
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];
        
        if (failCallback != null)
            failCallback();
    }

    public void GetUserRanking(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        // Every public ranking method here asks for the first 50 entries, with startnumber 0 and
        // rankingcount 50. The coroutines accept other windows, but only these fixed values are
        // passed.
        StartCoroutine(GettingUserRanking(user, 0, 50, sucCallback, failCallback));
    }

    /// <summary>
    /// Reads none of the ranking data itself. The reply stays in receiveData, where the success
    /// callback can read it until the next request clears it.
    /// </summary>
    IEnumerator GettingUserRanking(User user, int startIdx = 0, int rankCount = 50,
        EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("internaluserid", user.userId);
        postBody.Add("startnumber", startIdx.ToString());
        postBody.Add("rankingcount", rankCount.ToString());

        receiveData.Clear();

        yield return StartCoroutine(HttpPOST(serverAddr + getUserRankingService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void GetTotalPvPRanking(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(GettingTotalPvPRanking(user, 0, 50, sucCallback, failCallback));
    }

    /// <summary>
    /// Same request shape as GettingUserRanking, sent to the total PvP ranking service.
    /// </summary>
    IEnumerator GettingTotalPvPRanking(User user, int startIdx = 0, int rankCount = 50,
        EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("internaluserid", user.userId);
        postBody.Add("startnumber", startIdx.ToString());
        postBody.Add("rankingcount", rankCount.ToString());

        receiveData.Clear();

        yield return StartCoroutine(HttpPOST(serverAddr + getPvPTotalRankingService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void GetWeeklyPvPRanking(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(GetPvPRanking(user, 0, 50, sucCallback, failCallback));
    }

    /// <summary>
    /// Same request shape again, sent to the weekly PvP ranking service.
    /// </summary>
    IEnumerator GetPvPRanking(User user, int startIdx = 0, int rankCount = 50,
        EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("internaluserid", user.userId);
        postBody.Add("startnumber", startIdx.ToString());
        postBody.Add("rankingcount", rankCount.ToString());

        receiveData.Clear();

        yield return StartCoroutine(HttpPOST(serverAddr + getPvPRankingService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void SetFlipperInfo(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(SettingFlipper(user, sucCallback, failCallback));
    }

    /// <summary>
    /// Posts the user's icon, score and level, then replaces userTotalScore with the server's
    /// flipperscore.
    /// </summary>
    IEnumerator SettingFlipper(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        if (user.isRegistered == false)
            yield return StartCoroutine(AddingNewUser(user));

        if (user.isLoaded == false)
            yield return StartCoroutine(GettingUserInfo(user.userId));

        if (user.isRegistered == false || user.isLoaded == false)
        {
            if (failCallback != null) failCallback();
            yield break;
        }

        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("internaluserid", user.userId);
        postBody.Add("icon", user.iconObjectId);
        postBody.Add("score", user.userScore.ToString());
        postBody.Add("userlevel", user.level.ToString());

        receiveData.Clear();

        yield return StartCoroutine(HttpPOST(serverAddr + setFlipperInfoService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            int userScore = 0;
            // TryParse leaves 0 when the text is not an integer, so a non-numeric flipperscore
            // sets userTotalScore to 0, while "3400" sets it to 3400.
            int.TryParse(receiveData["flipperscore"], out userScore);
            user.userTotalScore = userScore;

            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void GetRaidInfo(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(GettingRaidInfo(user, sucCallback, failCallback));
    }

    /// <summary>
    /// Reads the current raid's element, season end, the week's scores, best ranking and class into
    /// the user and PvPManager. The success callback runs inside the try, so any parse failure
    /// skips it.
    /// </summary>
    IEnumerator GettingRaidInfo(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        if (user.isRegistered == false)
            yield return StartCoroutine(AddingNewUser(user));

        if (user.isLoaded == false)
            yield return StartCoroutine(GettingUserInfo(user.userId));

        if (user.isRegistered == false || user.isLoaded == false)
        {
            if (failCallback != null) failCallback();
            yield break;
        }

        receiveData.Clear();

        yield return StartCoroutine(HttpGET(serverAddr + getRaidInfoService, user.userId));
        if (receiveData.ContainsKey("error") == false)
        {
            try
            {
                string element = receiveData["element"];
                // Only these four lowercase names are mapped. Any other value leaves currRaidType
                // at whatever it held before.
                switch (element) // wind, earth, ice, fire
                {
                    case "wind":
                        PvPManager.instance.currRaidType = ElementType.Wind;
                        break;
                    case "earth":
                        PvPManager.instance.currRaidType = ElementType.Earth;
                        break;
                    case "ice":
                        PvPManager.instance.currRaidType = ElementType.Ice;
                        break;
                    case "fire":
                        PvPManager.instance.currRaidType = ElementType.Fire;
                        break;
                }
                user.raidSeasonEndTime = DateTime.Parse(receiveData["enddatetime"]);

                // Both scores only move upward. With a local raidWeekScore of 500 and a server
                // weekscore of 300, 500 is kept. A server value of 800 replaces it.
                long raidScore = long.Parse(receiveData["weekscore"]);
                if (user.raidWeekScore < raidScore)
                    user.raidWeekScore = raidScore;

                long bestScore = long.Parse(receiveData["weekrecordscore"]);
                if (user.raidBestScore < bestScore)
                    user.raidBestScore = bestScore;
                // Best ranking, unlike the scores, is taken from the server as is.
                user.raidBestRanking = int.Parse(receiveData["weekrecordranking"]);

                string weekClass = receiveData["weekrankclassid"];
                // An empty or null weekrankclassid leaves raidWeekClass unchanged instead of
                // reaching int.Parse.
                if (!string.IsNullOrEmpty(weekClass))
                {
                    user.raidWeekClass = int.Parse(weekClass);
                }

                // C# allows yield break inside a try that has a catch, but not yield return. That
                // is why the callback and yield break can sit inside the try here.
                if (sucCallback != null) sucCallback();
                yield break;
            }
            catch
            {
                // Parse or missing-key failures report the localized ServerFailure text rather
                // than a server message.
                errorMessage = LocalizationManager.instance.GetText("ServerFailure");
            }
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void StartRaid(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(StartingRaid(user, sucCallback, failCallback));
    }

    /// <summary>
    /// Posts the current deck as JSON and keeps the returned keyid in PvPManager.currRaidKeyID for
    /// FinishingRaid. A reply without keyid fails with the KeyIdError text.
    /// </summary>
    IEnumerator StartingRaid(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        receiveData.Clear();
        string jsonDeckInfo = JsonTransfer.GetJsonDeckData(user.currBoard);

        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("internaluserid", user.userId);
        postBody.Add("mydeckinfo", jsonDeckInfo);

        yield return StartCoroutine(HttpPOST(serverAddr + raidStartService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            if (receiveData.ContainsKey("keyid"))
            {
                PvPManager.instance.currRaidKeyID = receiveData["keyid"];

                if (sucCallback != null) sucCallback();
                yield break;
            }
            errorMessage = LocalizationManager.instance.GetText("KeyIdError");
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }
    
    public void FinishRaid(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(FinishingRaid(user, sucCallback, failCallback));
    }

    /// <summary>
    /// Sends raidLastScore for the raid identified by currRaidKeyID, so StartRaid must have
    /// succeeded earlier. The stored key is not cleared here.
    /// </summary>
    IEnumerator FinishingRaid(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        receiveData.Clear();
        
        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("keyid", PvPManager.instance.currRaidKeyID);
        postBody.Add("internaluserid", user.userId);
        postBody.Add("score", user.raidLastScore.ToString());

        yield return StartCoroutine(HttpPOST(serverAddr + raidFinishService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void GetWeekRaidRanking(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(GettingWeekRaidRanking(user, 0, 50, sucCallback, failCallback));
    }

    /// <summary>
    /// Same ranking request as the PvP ones, against the weekly raid ranking service, with the
    /// result left in receiveData.
    /// </summary>
    IEnumerator GettingWeekRaidRanking(User user, int startIdx = 0, int rankCount = 50,
		EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        receiveData.Clear();

        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("internaluserid", user.userId);
        postBody.Add("startnumber", startIdx.ToString());
        postBody.Add("rankingcount", rankCount.ToString());

        yield return StartCoroutine(HttpPOST(serverAddr + getWeekRaidRankingService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }

    public void GetTotalRaidRanking(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(GettingTotalRaidRanking(user, 0, 50, sucCallback, failCallback));
    }

    /// <summary>
    /// Same request shape, sent to the total raid ranking service.
    /// </summary>
    IEnumerator GettingTotalRaidRanking(User user, int startIdx = 0, int rankCount = 50,
		EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        receiveData.Clear();

        Dictionary<string, string> postBody = new Dictionary<string, string>();
        postBody.Add("internaluserid", user.userId);
        postBody.Add("startnumber", startIdx.ToString());
        postBody.Add("rankingcount", rankCount.ToString());

        yield return StartCoroutine(HttpPOST(serverAddr + getTotalRaidRankingService, postBody));
        if (receiveData.ContainsKey("error") == false)
        {
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }
    
    public void GetRaidDeckInfo(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        StartCoroutine(GettingRaidDeck(user, sucCallback, failCallback));
    }

    /// <summary>
    /// Loads the user's stored raid deck from "mydeckinfo". A missing key or a board that
    /// JsonTransfer cannot build reaches the catch and fails with ServerFailure.
    /// </summary>
    IEnumerator GettingRaidDeck(User user, EventDelegate.Callback sucCallback = null, EventDelegate.Callback failCallback = null)
    {
        receiveData.Clear();
        yield return StartCoroutine(HttpGET(serverAddr + getRaidDeckService, user.userId));
        if (receiveData.ContainsKey("error") == false)
        {
            try
            {
                user.raidBoard = JsonTransfer.GetBoardByJson(receiveData["mydeckinfo"]);
            }
            catch
            {
                errorMessage = LocalizationManager.instance.GetText("ServerFailure");
                if (failCallback != null)
                    failCallback();
                yield break;
            }
            if (sucCallback != null) sucCallback();
            yield break;
        }
        else errorMessage = receiveData["error"];

        if (failCallback != null)
            failCallback();
    }



    /// <summary>
    /// Fetches url with the same guest check, reachability check and seven-second timeout as
    /// HttpGET, leaving the outcome in receiveData. Its error texts are English sentences rather
    /// than the short keys the other helpers use.
    /// </summary>
    IEnumerator HttpPUT(string url, Dictionary<string, string> put, EventDelegate.Callback callback = null, bool isJson = true, bool guestUsing = false)
    {
        if (guestUsing == true)
        {
            receiveData.Add("error", "You're Guest.");
            yield break;
        }

        if (CheckNetwork() == false)
        {
            receiveData.Add("error", "Network error.");
            yield break;
        }

        // parameter
        string Parameters = string.Empty;

        // ready www
        var www = new WWW(url);

        // wait until timeout or www download is done
        yield return StartCoroutine(Timeout(www, 7f));

        // www timeout or error
        if (isTimeout == true)
        {
            receiveData.Add("error", "Timeout.");
            www.Dispose();
            yield break;
        }
        else if (www.error != null)
        {
            receiveData.Add("error", www.error);
        }
        else
        {
            if (isJson == true)
                receiveData = JsonTransfer.ParseJson(www.text);
            else
                receiveData.Add("text", www.text);
        }

        // stop downloading www
        www.Dispose();

        if (callback != null) callback();
    }

    /// <summary>
    /// Places one value in the URL path as url + "/" + the escaped value. For example, user id abc
    /// is requested as getUserInfo/abc.
    /// </summary>
    IEnumerator HttpGET(string url, string get, EventDelegate.Callback callback = null, bool isJson = true, bool guestUsing = false)
    {
        // guestUsing stops the request before any network work and records an "error" entry. Every
        // exit of this helper invokes callback, so a caller waiting on it is always notified.
        if (guestUsing == true)
        {
            receiveData.Add("error", "NetworkGuest");
            if (callback != null) callback();
            yield break;
        }

        // CheckNetwork looks only at the device's connection type, so a reachable network with a
        // silent server still proceeds to the request and its timeout.
        if (CheckNetwork() == false)
        {
            receiveData.Add("error", "NetworkError");
            if (callback != null) callback();
            yield break;
        }

        // parameter
        string Parameter = "/" + WWW.EscapeURL(get);

        // ready www
        WWW www = new WWW(url + Parameter);

        // wait until timeout or www download is done
        yield return StartCoroutine(Timeout(www, 7f));

        // www timeout or error
        if (isTimeout == true)
        {
            // On timeout the request is disposed and "NetworkTimeout" is recorded. The response is
            // never read.
            receiveData.Add("error", "NetworkTimeout");
            www.Dispose();
            if (callback != null) callback();
            yield break;
        }
        else if (www.error != null)
        {
            receiveData.Add("error", www.error);
        }
        else
        {
            // For JSON the whole dictionary is replaced by the parse result. For raw text the body
            // is added under "text", which is how RefreshMails receives the mailbox.
            if (isJson == true)
                receiveData = JsonTransfer.ParseJson(www.text);
            else
                receiveData.Add("text", www.text);
        }

        // stop downloading www
        www.Dispose();

        if (callback != null) callback();
    }

    /// <summary>
    /// Same flow as the string overload, but sends the dictionary as a query string instead of a
    /// path segment.
    /// </summary>
    IEnumerator HttpGET(string url, Dictionary<string, string> param, EventDelegate.Callback callback = null, bool isJson = true, bool guestUsing = false)
    {
        if (guestUsing == true)
        {
            receiveData.Add("error", "NetworkGuest");
            if (callback != null) callback();
            yield break;
        }

        if (CheckNetwork() == false)
        {
            receiveData.Add("error", "NetworkError");
            if (callback != null) callback();
            yield break;
        }

        // parameter
        string Parameter = "?";
        // Builds "?" followed by escaped key=value pairs, adding "&" before every pair except the
        // first. Two entries give "?gamebundleid=x&ostype=y". An empty dictionary leaves a bare
        // "?".
        foreach (var item in param)
        {
            if (Parameter != "?")
                Parameter += "&";
            Parameter += WWW.EscapeURL(item.Key) + "=" + WWW.EscapeURL(item.Value);
        }

        // ready www
        WWW www = new WWW(url + Parameter);

        // wait until timeout or www download is done
        yield return StartCoroutine(Timeout(www, 7f));

        // www timeout or error
        if (isTimeout == true)
        {
            receiveData.Add("error", "NetworkTimeout");
            www.Dispose();
            if (callback != null) callback();
            yield break;
        }
        else if (www.error != null)
        {
            receiveData.Add("error", www.error);
        }
        else
        {
            if (isJson == true)
                receiveData = JsonTransfer.ParseJson(www.text);
            else
                receiveData.Add("text", www.text);
        }

        // stop downloading www
        www.Dispose();

        if (callback != null) callback();
    }

    /// <summary>
    /// Sends the dictionary as form fields and records the reply in receiveData the same way the
    /// GET helpers do. The block braces only scope the www variable.
    /// </summary>
    IEnumerator HttpPOST(string url, Dictionary<string, string> post, EventDelegate.Callback callback = null, bool isJson = true, bool guestUsing = false)
    {
        if (guestUsing == true)
        {
            receiveData.Add("error", "NetworkGuest");
            if (callback != null) callback();
            yield break;
        }

        if (CheckNetwork() == false)
        {
            receiveData.Add("error", "NetworkError");
            if (callback != null) callback();
            yield break;
        }

        {
            // ready www
            WWW www;
            // An empty dictionary gives a WWW with no form, which Unity sends as a GET. Otherwise
            // every entry becomes a WWWForm field and the request is a POST.
            if (post.Count == 0)
            {
                www = new WWW(url);
            }
            else
            {
                WWWForm wwwform = new WWWForm();
                foreach (var item in post)
                {
                    wwwform.AddField(item.Key, item.Value);
                }
                www = new WWW(url, wwwform);
            }

            // wait until timeout or www download is done
            yield return StartCoroutine(Timeout(www, 7f));

            // www timeout or error
            if (isTimeout == true)
            {
                receiveData.Add("error", "NetworkTimeout");
                www.Dispose();
                if (callback != null) callback();
                yield break;
            }
            else if (www.error != null)
            {
                receiveData.Add("error", www.error);
            }
            else
            {
                if (isJson == true)
                    receiveData = JsonTransfer.ParseJson(www.text);
                else
                    receiveData.Add("text", www.text);
            }

            // stop downloading www
            www.Dispose();
        }

        if (callback != null) callback();
    }

    /// <summary>
    /// Returns true only for carrier-data or local-area reachability. NotReachable and any other
    /// enum value return false.
    /// </summary>
    static bool CheckNetwork()
    {
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                return false;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Waits frame by frame until the download finishes or sec seconds pass, reporting the outcome
    /// through isTimeout. The do-while yields at least one frame before checking isDone.
    /// </summary>
    IEnumerator Timeout(WWW web, float sec)
    {
        float start = Time.time;
        // Reset at the start of each wait so the flag reflects only the current request.
        isTimeout = false;

        do
        {
            yield return null;
            // Time.time is scaled game time. Starting at 10.0 with sec 7, the first frame after
            // 17.0 with the download unfinished sets isTimeout and stops waiting.
            if (Time.time > start + sec) { isTimeout = true; yield break; }
        } while (web.isDone == false);
    }

    /// <summary>
    /// Shows a localized ServerFailure alert through UIManager. It is used when RefreshMails fails
    /// and has no failCallback.
    /// </summary>
    void FailureNetwork()
    {
        UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("ServerFailure"));
    }
}
