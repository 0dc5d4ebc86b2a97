/*
 * Serves the quest and achievement list, which is loaded from DataManager on first use and cached,
 * and applies progress and periodic renewal to it. InitQuests refreshes once and registers
 * RefreshQuest as a daily alarm on TimeManager. Game events call AchieveQuest with a quest type
 * and a key, and quests whose type key matches, or that have no type key, get progress.
 * Achievements sit in the same list as quests, so the unfiltered lookups and counts include them.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestManager : MonoBehaviour {
    private List<Quest> _questList;
    /// <summary>
    /// Loaded once. Every query here filters this same list instance, so Renewal and SetAchieve
    /// changes are seen by all of them.
    /// </summary>
    private List<Quest> questList {
        get {
            if (_questList == null) {
                _questList = DataManager.instance.GetQuestsAll();
            }
            return _questList;
        }
    }
    /// <summary>
    /// The most pooled daily quests that RefreshQuest activates in one refresh.
    /// </summary>
    public static int dailyMaxActiveCount = 3;

    public static QuestManager instance {
        get {
            if (GAMEManager.instance != null) {
                return GAMEManager.instance.questMgr;
            }
            return null;
        }
    }

    /// <summary>
    /// Unrecognised strings map to QuestType.Others instead of failing.
    /// </summary>
    public static QuestType GetQuestType(string questTypeStr) {
        switch (questTypeStr) {
            case "ClearStage": return QuestType.ClearStage;
            case "ClearRegion": return QuestType.ClearRegion;
            case "GetCoin": return QuestType.GetCoin;
            case "GetNewCoin": return QuestType.GetNewCoin;
            case "ExtractCoin": return QuestType.ExtractCoin;
            case "GetNewUnit": return QuestType.GetNewUnit;
            case "UpgradeUnit": return QuestType.UpgradeUnit;
            case "Assemble": return QuestType.Assemble;
            case "GetChest": return QuestType.GetChest;
            case "OpenChest": return QuestType.OpenChest;
            case "KillMonster": return QuestType.KillMonster;
            default: return QuestType.Others;
        }
    }

    /// <summary>
    /// Any unknown string, null included, is treated as Deactive.
    /// </summary>
    public static QuestState GetQuestState(string questStateStr) {
        switch (questStateStr) {
            case "Active": return QuestState.Active;
            case "Deactive": return QuestState.Deactive;
            case "Completable": return QuestState.Completable;
            case "Complete": return QuestState.Complete;
            default:
                return QuestState.Deactive;
        }
    }

    public List<Quest> GetQuestList(bool exceptAchievements = false) {
        // Without filtering, the cached list itself is returned rather than a copy, so callers
        // must not modify it.
        if (!exceptAchievements) return questList;

        List<Quest> _list = new List<Quest>();
        for (int i = 0; i < questList.Count; i++) {
            if (questList[i] is Achievement == false) {
                _list.Add(questList[i]);
            }
        }
        return _list;
    }

    public List<Quest> GetQuestList(QuestType type) {
        List<Quest> _list = new List<Quest>();
        for (int i = 0; i < questList.Count; i++) {
            if (questList[i].type == type) {
                _list.Add(questList[i]);
            }
        }
        return _list;
    }

    public List<Quest> GetQuestList(TimeInterval interval) {
        List<Quest> _list = new List<Quest>();
        for (int i = 0; i < questList.Count; i++) {
            if (questList[i].interval == interval) {
                _list.Add(questList[i]);
            }
        }
        return _list;
    }

    public List<Achievement> GetAchievementList() {
        List<Achievement> _list = new List<Achievement>();
        for (int i = 0; i < questList.Count; i++) {
            if (questList[i] is Achievement) {
                _list.Add(questList[i] as Achievement);
            }
        }
        return _list;
    }

    public Quest GetQuest(string questNo) {
        for(int i = 0; i < questList.Count; i++) {
            if(questList[i].questNo == questNo) {
                return questList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Matches on achieveNo, not questNo.
    /// </summary>
    public Achievement GetAchievement(string achvNo) {
        List<Achievement> _list = GetAchievementList();
        for (int i = 0; i < _list.Count; i++) {
            if (_list[i].achieveNo == achvNo) return _list[i];
        }
        return null;
    }

    public void InitQuests() {
        RefreshQuest();
        TimeManager.instance.SetAlarm(TimeInterval.Day, RefreshQuest);
    }

    /// Decativate 'Complete' daily quests
    /// Activate deactivated daily quests
    public void RefreshQuest() {
        System.DateTime _today = System.DateTime.Today;
        List<Quest> _deactiveQList = new List<Quest>();
        for (int i = 0; i < questList.Count; i++) {
            switch (questList[i].interval) {
                case TimeInterval.Day: {
                    // Only daily quests created before today are handled. A level-4 quest is
                    // deactivated once the user is above level 4, a level-5 quest is deactivated
                    // while the user is below level 5, and every other such quest goes into a
                    // pool.
                    if (questList[i].createTime < _today) {
                        if (questList[i].level == 4 && User.instance.level > 4) questList[i].Renewal(QuestState.Deactive);
                        else if (questList[i].level == 5 && User.instance.level < 5) questList[i].Renewal(QuestState.Deactive);
                        else {
                            _deactiveQList.Add(questList[i]);
                        }
                    } break;
                }
                case TimeInterval.Week: {
                    // Monday counts as day 1 and Sunday as 7, so a weekly quest renews if it was
                    // created before this week's Monday. For example, on Wednesday (3) a quest
                    // from last Sunday is 3 days old and renews, while one from Monday is 2 days
                    // old and does not.
                    int _dayIndex = (int)_today.DayOfWeek;
                    if (_dayIndex == 0) _dayIndex = 7;
                    if ((_today - questList[i].createTime).Days >= _dayIndex) {
                        questList[i].Renewal(QuestState.Active);
                    } break;
                }
                case TimeInterval.Month: {
                    // Renews when the quest was created in an earlier calendar month. The year is
                    // compared first, so December to January also counts.
                    if (questList[i].createTime.Year < _today.Year) {
                        questList[i].Renewal(QuestState.Active);
                    } else if (questList[i].createTime.Year == _today.Year) {
                        if (questList[i].createTime.Month < _today.Month) {
                            questList[i].Renewal(QuestState.Active);
                        }
                    } break;
                }
            }
        }
        if (_deactiveQList.Count > 0) {
            // Up to dailyMaxActiveCount pooled quests are activated at random. Each one is removed
            // from the pool so none is picked twice, and every quest left over is deactivated.
            // With 5 pooled quests, 3 become active and 2 inactive.
            for (int i = 0; i < dailyMaxActiveCount && _deactiveQList.Count > 0; i++) {
                int _rand = Random.Range(0, _deactiveQList.Count);
                _deactiveQList[_rand].Renewal(QuestState.Active);
                _deactiveQList.RemoveAt(_rand);
            }
            for (int i = 0; i < _deactiveQList.Count; i++) {
                _deactiveQList[i].Renewal(QuestState.Deactive);
            }
        }
    }

    /// <summary>
    /// Returns the quests that got progress. The update flag is passed straight to SetAchieve;
    /// AchieveStageQuest passes false and then saves everything it collected with one UpdateQuests
    /// call.
    /// </summary>
    public List<Quest> AchieveQuest(QuestType qType, object key, int count = 1, bool update = true) {
        List<Quest> _list = GetQuestList(qType);

        switch (qType) {
            case QuestType.GetNewUnit: {
                // For new units the key must be a Unit. A quest qualifies if its type key names
                // the unit's rank or its type.
                Unit _unit = key as Unit;
                string _rankStr = _unit.rank.ToString();
                string _typeStr = _unit.type.ToString();
                for (int i = 0; i < _list.Count; i++) {
                    if (!_list[i].HasTypeKey(_rankStr) && !_list[i].HasTypeKey(_typeStr) && !string.IsNullOrEmpty(_list[i].typeKey)) {
                        // Decrementing i after RemoveAt revisits the index that the next element
                        // has shifted into.
                        _list.RemoveAt(i);
                        --i;
                    }
                } break;
            }
            default: {
                for (int i = 0; i < _list.Count; i++) {
                    // Other types compare the key as a string, and an empty type key matches any
                    // key.
                    if (!_list[i].HasTypeKey(key as string) && !string.IsNullOrEmpty(_list[i].typeKey)) {
                        _list.RemoveAt(i);
                        --i;
                    }
                } break;
            }
        }
        for (int i = 0; i < _list.Count; i++) {
            _list[i].SetAchieve(count, update);
        }
        // The main view is rebuilt only when some quest got progress and the main UI exists.
        if (_list.Count > 0 && MainUIManager.realInstance != null) {
            MainUIManager.realInstance.InitMainView();
        }
        return _list;
    }

    public void AchieveStageQuest(Stage stage, StageState state, Dictionary<string, int> monsterList) {
        List<Quest> _list = new List<Quest>();
        // Region and stage clears count only on success. Killed monsters count whatever the
        // outcome, each key advancing by its kill count.
        if (state == StageState.Success) {
            _list.AddRange(AchieveQuest(QuestType.ClearRegion, stage.region.regionNo, 1, false));
            _list.AddRange(AchieveQuest(QuestType.ClearStage, stage.stageNo, 1, false));
        }
        foreach (KeyValuePair<string, int> pair in monsterList) {
            _list.AddRange(AchieveQuest(QuestType.KillMonster, pair.Key, pair.Value, false));
        }
        if (_list.Count > 0) {
            DataManager.instance.UpdateQuests(_list);
        }
    }

    /// <summary>
    /// This count includes achievements, because they are part of questList.
    /// </summary>
    public int GetCompletableQuestCount() {
        int _cnt = 0;
        for (int i = 0; i < questList.Count; i++) {
            if (questList[i].currState == QuestState.Completable) _cnt++;
        }
        return _cnt;
    }

    public int GetCompletableQuestCount(TimeInterval interval) {
        List<Quest> _list = GetQuestList(interval);
        int _cnt = 0;
        for (int i = 0; i < _list.Count; i++) {
            if (_list[i].currState == QuestState.Completable) _cnt++;
        }
        return _cnt;
    }

    public int GetCompletableAchievementCount() {
        List<Achievement> _list = GetAchievementList();
        int _cnt = 0;
        for (int i = 0; i < _list.Count; i++) {
            if (_list[i].currState == QuestState.Completable) _cnt++;
        }
        return _cnt;
    }

}
