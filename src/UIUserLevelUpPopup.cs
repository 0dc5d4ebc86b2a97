/*
 * Shows a user level-up from prevLevel to currLevel, both of which must be set before opening.
 * OnOpen tweens the portal life between Unit000's max life at the two levels and shows the new
 * unit rank only if it changed. It starts on the previous level, which UpdateUserLevel later swaps
 * for the current one. OnClose clears MainUIManager's reference and may start tutorials.
 */
using UnityEngine;


public class UIUserLevelUpPopup : UIPopupWindow {

    public int prevLevel = 1;
    public int currLevel = 1;

    public UITweenNumber portalLife;
    public UITweenNumber portalAddLife;

    public GameObject unitEnableRankView;       // 유닛 rank 레벨 view    
    public UISprite unitEnableRank;             // 유닛 rank 레벨 image sprite
    public UILabel userLevel;
    public UIButton closeBtn;


    protected override void OnOpen() {
        base.OnOpen();

        // 포탈 HP
        Unit tempUnit = DataManager.instance.GetUnit("Unit000"); ;
        // For example, a max life of 100 at prevLevel and 130 at currLevel tweens from 100 to 130,
        // while the added-life tween runs from 0 to 30.
        portalLife.from = (int)tempUnit.GetMaxLife(prevLevel);
        portalLife.to = (int)tempUnit.GetMaxLife(currLevel);
        portalAddLife.from = 0;
        portalAddLife.to = portalLife.to - portalLife.from;

        // 유닛 enable rank 레벨
        int prev = DataManager.instance.GetUserEnableRank(prevLevel);
        int curr = DataManager.instance.GetUserEnableRank(currLevel);
        // The rank view is hidden when both levels allow the same rank.
        if(prev!=curr) {
            unitEnableRank.spriteName = curr.ToString();
        }
        else {
            unitEnableRankView.SetActive(false);
        }        

        userLevel.text = prevLevel.ToString();

        SoundManager.instance.Play("UserLvSound");
    }

    public void UpdateUserLevel() {
        userLevel.text = currLevel.ToString();

        userLevel.GetComponent<TweenScale>().PlayForward();
    }

    public void SetClosable() {
        closeBtn.isEnabled = true;
        closeBtn.defaultColor = Color.white;
    }

    /*
	 * @brief 창이 닫힌 직후 호출된다.
	 * @see OnOpen 창이 열린 직후
	 * @see OnDestroy 창이 파괴된 직후
     */
    protected override void OnClose() {
        base.OnClose();
        MainUIManager.realInstance.userLevelPanel = null;

        // The two checks are independent: reaching level 4 with neither tutorial shown starts
        // WeeklyDungeon, then PiggyDungeon.
        if(currLevel>=4 && !TutorialManager.instance.CheckTutorialShown(Tutorial.WeeklyDungeon)) {
            TutorialManager.instance.InitTutorial(Tutorial.WeeklyDungeon);
            TutorialManager.instance.StartTutorial();
        }
        if(currLevel>=3 && !TutorialManager.instance.CheckTutorialShown(Tutorial.PiggyDungeon)) {
            TutorialManager.instance.InitTutorial(Tutorial.PiggyDungeon);
            TutorialManager.instance.StartTutorial();
        }
    }
}
