using LitJson;
using UnityEngine;

/// <summary>
/// 적 유닛 클래스
/// CoinSide 클래스를 상속받음
/// </summary>

public class Unit : CoinSide
{
    #region variables (초기화가 필요한 변수들)

    public string no { get; set; }                                          // 유닛 고유키
    public int level { get; set; }                                          // 유닛 레벨
    public long experience { get; set; }                                    // 유닛 경험치

    public string name { get; set; }                                        // 유닛 이름
    public string description { get; set; }                                 // 유닛 설명

    public CoinKind kind { get; set; }                                      // 코인 종류
    public CoinRank rank { get; set; }                                      // 코인 등급
    public ElementType type { get; set; }                                   // 속성 타입
    public string objectId { get; set; }                                    // 유닛 오브젝트 ID

    public long health { private get; set; }                                // 기본 체력
    public long healthIncreaseValue;                                       // 체력 증가값
    public long attackDamage { private get; set; }                          // 기본 공격력
    public long damageIncreaseValue;                                       // 공격력 증가값
    public float attackSpeed;                                              // 공격속도
    public float attackRange;                                              // 공격범위
    public string attackObjectId;                                          // 공격 오브젝트

    public float moveSpeed;                                                // 이동속도
    public string faceObjectId;                                            // 표정 오브젝트

    public long maxExp;                                                    // 레벨업에 필요한 경험치(경험치 슬라이드의 최대치)
    public long levelUpCost;                                               // 유닛 레벨업에 필요한 코인
    public int levelUpExp;                                                 // 유닛 레벨업시 획득한 경험치
    public int upgradeCount;                                               // 업그레이드 가능횟수 
    public int evolutionLevel;                                             // 에블레이션 횟수
    public bool evolutionIsEnable;                                         // 에블레이션의 가능의 여부
    public float unitScale = 1.0f;                                            // 유닛 스케일

    public string buffNo = string.Empty;                                   // 전장 제공 버프
    public string evolutionDesc = string.Empty;                            // 진화에 대한 설명
    public int evolEnableLevel = 10;                                       // 진화 가능 레벨
    public int evolStoneCount;                                            // 진화를 위한 이전유닛 수
    public int evolElementCount;                                          // 진화를 위한 청보석 수
    public int evolBlueGemCount;                                          // 진화를 위한 보석 수

    #endregion

    /// <summary>
    /// constructor
    /// 유닛의 고유키 초기화
    /// </summary>
    public Unit()
    {
        no = string.Empty;
    }

    /// <summary>
    /// 만렙체크
    /// 경험치 슬라이드의 최대치: 0
    /// </summary>
    public bool isMaxLevel
    {
        get
        {
            // A maxExp of 0 marks the top level; isUpgradable and LevelUp both stop there.
            if (maxExp == 0)
                return true;
            return false;
        }
    }

    /// <summary>
    /// 유닛의 레벨업 가능 여부
    /// 경험치 슬라이드의 최대치 > 0 && 경험치 >= 경험치 슬라이드의 최대치
    /// </summary>
    public bool isUpgradable
    {
        get
        {
            if (maxExp > 0 && experience >= maxExp)
                return true;
            return false;
        }
    }

    /// <summary>
    /// 유닛의 시퀀스키가 0 ~ 200이면 영웅으로 취급
    /// </summary>
    public bool isHeroUnit
    {
        get
        {
            // no must be "Unit" followed by digits only, or int.Parse throws.
            int seqNumber = int.Parse(no.Replace("Unit", string.Empty));
            // Both bounds are exclusive, so only 1 to 199 count as hero units.
            if (seqNumber > 0 && seqNumber < 200)
                return true;
            return false;
        }
    }

    /// <summary>
    /// 레벨에 따른 유닛체력 계산
    /// </summary>
    public long GetMaxLife(int level)
    {
        // Health grows linearly from level 1; with health 100 and increase 20, level 5 gives 100 +
        // 20 * 4 = 180. CeilToInt returns an int, so totals beyond int range do not fit.
        return Mathf.CeilToInt(health + healthIncreaseValue * (level - 1));
    }

    /// <summary>
    /// 레벨에 따른 유닛공격력 계산
    /// </summary>
    public long GetDamage(int level)
    {
        // Damage follows the same linear rule as health, starting at level 1.
        return Mathf.CeilToInt(attackDamage + damageIncreaseValue * (level - 1));
    }

    /// <summary>
    /// 유닛의 등급에 따른 유닛 가치 구별
    /// </summary>
    private int GetRankValue()
    {
        switch (rank)
        {
            case CoinRank.Bronze:
                return 0;
            case CoinRank.Silver:
                return 2;
            case CoinRank.Gold:
                return 5;
            case CoinRank.Legend:
                return 10;
            default:
                return 0;
        }
    }

    /// <summary>
    /// 유닛의 경험치 획득에 따른 유닛정보 갱신
    /// 유닛의 레벨업 가능여부와 튜토리얼 판단
    /// </summary>
    public void AddExp(int addExp)
    {
        experience += addExp;
        // Experience is saved right away, before the tutorial check.
        DataManager.instance.UpdateUnitInfo(this, false);

        // The upgrade tutorial starts only when the main UI exists and it has not been shown
        // before.
        if (isUpgradable == true &&
            MainUIManager.realInstance != null &&
            TutorialManager.instance.CheckTutorialShown(Tutorial.UnitUpgrade) == false)
        {
            TutorialManager.instance.InitTutorial(Tutorial.UnitUpgrade);
            TutorialManager.instance.StartTutorial();
        }
    }

    /// <summary>
    /// 유닛 레벨업
    /// 유저의 유닛의 최대 레벨보다 작거나
    /// 최대 레벨이 아니면서, 경험치 슬라이드의 최대치가 경험치보다 작으면
    /// 경험치를 최대치만큼 감소 시킨 후 유닛정보 갱신
    /// </summary>
    public void LevelUp()
    {
        // Leveling stops once level reaches the user's maxUnitRank, even when experience would
        // allow more.
        if (level >= User.instance.maxUnitRank)
            return;

        if (isMaxLevel)
            return;

        if (maxExp > experience)
            return;

        // Only maxExp is removed, so surplus experience carries into the next level; with maxExp
        // 100 and experience 130, the unit keeps 30.
        experience -= maxExp;
        level++;
        // The change is saved before the quest and score updates, which read the new level.
        DataManager.instance.UpdateUnitInfo(this, true);

        QuestManager.instance.AchieveQuest(QuestType.UpgradeUnit, rank.ToString(), 1, true);
        // The user score rises by the battle-score gain of this level alone; going from level 3 to
        // 4 adds GetBattleScore(4) minus GetBattleScore(3).
        User.instance.AddUserScore((GetBattleScore(level) - GetBattleScore(level - 1)));
    }

    /// <summary>
    /// 유닛 진화
    /// </summary>
    public void SetEvolution()
    {
        DataManager.instance.EvolveUnit(this, true);
    }


    /// <summary>
    /// 유닛 전투력 계산
    /// </summary>
    public int GetBattleScore(int level)
    {
        // Level 0 scores 0, so the difference in LevelUp stays defined when level - 1 is 0.
        if (level == 0)
            return 0;

        // The range bonus is attackRange times 80/3, so a range of 3 adds 80; health and damage
        // scaled by attackSpeed are rounded separately from it.
        return (Mathf.RoundToInt(GetMaxLife(level) + GetDamage(level) * attackSpeed) +
            Mathf.RoundToInt(attackRange * 80 / 3));
    }

}
