/*
 * Shows the details for one unit: its case and element sprites, name, animated model, level and
 * exp bar, stats, description, and magic items. Assigning unit opens or closes the popup, replaces
 * the model and calls RefreshLevel. RefreshLevel sets the exp bar, the cost, and the level-up and
 * evolution buttons, then calls FormUnitDescription for the text and magic slots. LevelUpUnit
 * spends blue gems, levels the unit and refreshes the matching grid item. EvolutionUnit only lets
 * a unit at max level through to the evolution popup. The unit and unitObject are shared state:
 * the Legend branch of FormUnitDescription uses unitObject, so the model is built before
 * RefreshLevel runs.
 */
using UnityEngine;


public class UIUnitView : UIPopupWindow {
    static UIUnitView _instance = null;
    /// <summary>
    /// The view is taken from MainUIManager on first access and cached from then on.
    /// </summary>
    static public UIUnitView instance {
        get {
            if(_instance==null) {
                _instance = MainUIManager.realInstance.unitView;
            }
            return _instance;
        }
    }

    /*
	 * @brief 뷰에 표시할 유닛
	 * @details 이 유닛 객체에 대한 설정에 따라, UI와 유닛 객체이 갱신된다.
	 */
    private Unit _unit;
    public Unit unit {
        set {
            // Every assignment closes the upgrade popup, including a reassignment of the same
            // unit.
            UnsetUpgradeMode();
            _unit = value;
            if (_unit == null) {
                if (unitObject != null) {
                    Destroy(unitObject.gameObject);
                    unitObject = null;
                }
                typeCase.spriteName = "common_Empty_Image";
                unitType.spriteName = "common_Empty_Image";
                unitName.text = string.Empty;             
                // With no unit, RefreshLevel hides the exp bar and disables the level-up button.
                RefreshLevel();

                if(isOpened) {
                    Close();
                }
            }
            else {
                if(!isOpened) {
                    Open();
                }

                // NOTE : 유닛 진화 적용으로 일반 유닛 레벨표시는 숨겨줌
                if(_unit.evolutionLevel==0) {
                    typeCase.spriteName = Commons.GetTypeCaseSpriteName(_unit.rank, _unit.evolutionLevel);
                    if(evolutionTypeCase!=null) {
                        evolutionTypeCase.spriteName = "common_Empty_Image";
                    }
                }
                else {
                    typeCase.spriteName = "common_Empty_Image";
                    if(evolutionTypeCase!=null) {
                        evolutionTypeCase.spriteName = Commons.GetTypeCaseSpriteName(_unit.rank, _unit.evolutionLevel);
                    }
                }                
                unitType.spriteName = Commons.GetElementTypeSpriteName(_unit.type);
                unitName.text = _unit.name;
                

                GameObject prefab = ObjectManager.instance.CreateUnitObject(_unit, this.transform);
                if (prefab != null) {
                    if (unitObject != null) {
                        Destroy(unitObject.gameObject);
                    }
                    unitObject = prefab.GetComponent<UIUnit>();
                    unitObject.direction = Vector2.left;
                    unitObject.thisTransform.localPosition += unitOffset;
                    unitObject.inUI = true;
                    unitObject.ChangeState(UnitState.Attack);
                    // A unit at level 0 gets a black color effect on its model.
                    if (_unit.level == 0) {
                        unitObject.SetColorEffect(Color.black, -1);
                    }

                    if (unitPanel != null) {
                        unitObject.GetComponentInChildren<MeshRenderer>().sortingLayerName = unitPanel.sortingLayerName;
                        unitObject.GetComponentInChildren<MeshRenderer>().sortingOrder = unitPanel.sortingOrder + 1;
                    }
                    unitObject.transform.localScale *= unitObject.unitScale * unitScale;
                }

                // This runs after the model exists because FormUnitDescription stores magic skills
                // on unitObject.
                RefreshLevel();
            }
        }
        get { return _unit; }
    }

    public UIPanel unitPanel;

    [SerializeField]
    private UISprite typeCase;          // 유닛 타입 케이스
    [SerializeField]
    private UISprite evolutionTypeCase;          // 유닛 진화 케이스
    [SerializeField]
    private UISprite unitType;          // 원소 타입
    [SerializeField]
    private UILabel unitName;           // 유닛 이름
    [SerializeField]
    private UISprite unitLevel;         // 유닛 레벨
    public UIExpBar unitExp;

    [SerializeField]
    private UILabel status;             // 유닛의 능력 정보
    [SerializeField]
    private UILabel description;        // 유닛의 특징

    [SerializeField]
    private UIMagicItem[] magicGridItems;

    public UILabel upgradeCost;

    public UIUnitUpgradeView upgradeView;

    public UIButton levelUpBtn;
    public GameObject evolutionBtn;
    public GameObject evDisableLayer;

    /*
	 * @brief 유닛 객체의 오프셋 값
	 */
    public Vector3 unitOffset = Vector3.zero;
    /*
	 * @brief 유닛 객체의 크기 조절 값
	 */
    public float unitScale = 2;
    /*
	 * @brief 유닛 객체
	 * @details 유닛 도감에 표시될 유닛 객체
	 */
    [HideInInspector]
    public UIUnit unitObject;

    /// <summary>
    /// A null unit clears the text and every magic slot. A unit at level 0 has its status and
    /// description blanked, but it still goes through the rank branch below.
    /// </summary>
    void FormUnitDescription(Unit u) {
        if (u == null) {
            status.text = string.Empty;
            if (description != null) {
                description.text = string.Empty;
            }

            for(int i=0;i<magicGridItems.Length;i++) {
                magicGridItems[i].magic = null;
            }
        }
        else {
            if (u.level == 0) {
                status.text = string.Empty;
                if (description != null) {
                    description.text = string.Empty;
                }
            }
            else {
                status.text = string.Empty;
                // The lines are built one at a time; "F0" prints damage and health without
                // decimals.
                status.text += LocalizationManager.instance.GetText("AttackDamage") + ": " + u.GetDamage(u.level).ToString("F0") + "   ";
                status.text += LocalizationManager.instance.GetText("HealthPoint") + ": " + u.GetMaxLife(u.level).ToString("F0") + "\n";
                status.text += LocalizationManager.instance.GetText("AttackSpeed") + ": " + Commons.GetAttackSpeedText(u.attackSpeed) + "\n";
                status.text += LocalizationManager.instance.GetText("MoveSpeed") + ": " + Commons.GetMoveSpeedText(u.moveSpeed) + "\n";
                status.text += LocalizationManager.instance.GetText("AttackRange") + ": " + Commons.GetAttackRangeText(u.attackRange) + "\n";
                status.text += LocalizationManager.instance.GetText("BattleScore") + ": " + u.GetBattleScore(u.level);

                if (description != null) {
                    if (u.evolutionLevel > 0) {
                        description.text = u.evolutionDesc;
                    }
                    else {
                        description.text = u.description;
                    }
                }
            }

            // none magic
            if (u.rank != CoinRank.Legend) {
                if (u.level > 0) {
                    // The combination bonus line is added only for owned levels above 0.
                    status.text += "\n" + LocalizationManager.instance.GetText("CombinationBonus") + ": " + DataManager.instance.GetCondition(u.buffNo).name;
                }

                for(int i=0;i<magicGridItems.Length;i++) {
                    magicGridItems[i].magic = null;
                }
            }
            // magic
            else {
                // Magic skills start at index 1 and fill slot i - 1, e.g. three skills fill slots
                // 0 and 1 with skills 1 and 2.
                unitObject.magicSkills = DataManager.instance.GetMagics(unit.no);
                for (int i = 1; i < unitObject.magicSkills.Count; ++i) {
                    magicGridItems[i - 1].magic = unitObject.magicSkills[i];
                    magicGridItems[i - 1].magicObject.ownerUnit = unitObject;
                }
            }
        }
    }

    /// <summary>
    /// The level-up button is disabled when maxExp is 0 or below, which also zeroes the cost. It is
    /// disabled when experience is below maxExp, e.g. 80 of 100, and enabled at 100 of 100. Replace
    /// mode then overrides all of these to disabled. With listUpdate, the matching grid item is
    /// refreshed as well.
    /// </summary>
    public void RefreshLevel(bool listUpdate = false) {
        if (unit != null) {
            // 유닛 레벨 표시
            unitExp.gameObject.SetActive(true);
            if (unit.level > 0) {
                unitLevel.spriteName = unit.level.ToString();
                unitExp.maxValue = unit.maxExp;
                unitExp.currValue = unit.experience;
            }
            else {
                // A level-0 unit shows level 1 with the bar's maximum set to -1.
                unitLevel.spriteName = "1";
                unitExp.maxValue = -1;
                unitExp.currValue = unit.experience;
            }


            // 레벨업 비용 표시- 레벨업 단계가 유저 레벨에 근거하므로, 항상 비용이 발생하는 상황은 아니다.
            if (upgradeCost != null) {
                upgradeCost.text = unit.levelUpCost.ToString();
            }

            // 레벨업 제한 사항 적용
            if (unit.maxExp <= 0) {
                // 최고급 유닛의 유닛은 레벨업 없음
                if (levelUpBtn != null) {
                    levelUpBtn.isEnabled = false;
                }

                if (upgradeCost != null) {
                    upgradeCost.text = "0";
                }
            }
            // 유저 레벨업이 필요함 - 레벨업 비용 지불 불가능한 상황은 없다.
            else if (unit.maxExp > unit.experience) {
                if (levelUpBtn != null) {
                    levelUpBtn.isEnabled = false;
                }
            }
            // 레벨업 가능함 - 유저 레벨이 충분한 경우
            else {
                if (levelUpBtn != null) {
                    levelUpBtn.isEnabled = true;
                }
            }

            // 유닛 교체모드에서 레벨업 금지
            if(MainUIManager.realInstance.uiMode == MainUIMode.Replace && levelUpBtn!=null) {
                levelUpBtn.isEnabled = false;
            }

            // 유닛 진화 표시
            if (evolutionBtn != null) {
                // The evolution button appears only for units that can evolve, are above level 0
                // and are not yet evolved; its disable layer is hidden only at max level.
                if(unit.evolutionIsEnable && unit.level > 0 && unit.evolutionLevel==0) {
                    evolutionBtn.SetActive(true);
                    if(unit.isMaxLevel) {
                        evDisableLayer.SetActive(false);
                    }
                    else {
                        evDisableLayer.SetActive(true);
                    }
                }
                else {
                    evolutionBtn.SetActive(false);
                }
            }

            // Grid 의 유닛 갱신 
            if(listUpdate) {
                UIUnitGridView.instance.RefreshUnit(unit);
            }
        }
        else {
            unitLevel.spriteName = "common_Empty_Image";
            // The bar is hidden here and shown again when a unit is set.
            unitExp.gameObject.SetActive(false);
            if (levelUpBtn != null) {
                levelUpBtn.isEnabled = false;
            }
            if (upgradeCost != null) {
                upgradeCost.text = "0";
            }
        }

        // The description is refreshed in every case, including when the unit is null.
        FormUnitDescription(unit);
    }

    public void SetUpgradeMode() {
        if (upgradeView != null) {
            upgradeView.Open();
        }
    }

    public void UnsetUpgradeMode() {
        if(upgradeView != null) {
            upgradeView.Close();
        }
    }

    /// <summary>
    /// This requires a unit to be set.
    /// </summary>
    public void AddUnitExp(int exp) {
        unit.AddExp(exp);
        RefreshLevel();
    }

    public void LevelUpUnit() {
        // The unit's level is capped by the user's maxUnitRank; at the cap only an alert is shown.
        if (unit.level >= User.instance.maxUnitRank)
        {
            UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("ShortageUserLevel"));   
        }
        else if (Money.blueGem.Use(unit.name + "_levelUp", unit.levelUpCost, true) >= 0) {
            unit.LevelUp();
            MainUIManager.realInstance.InitMainView();          
            RefreshLevel(true);

            // NOTE : 유닛 레벨업 팝업
            MainUIManager.realInstance.OpenUnitLevelUpPopup(unit);
        }
        else {
            UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("BlueGemShortage"));
        }
    }

    /*
	 * @brief 유닛 진화 처리
	 */
    public void EvolutionUnit()
    {
        // Only a unit that has not evolved is handled; one below max level gets the
        // RequiredMaxLevel alert instead.
        if(unit!=null && unit.evolutionLevel==0) {
            if(unit.isMaxLevel) {
                MainUIManager.realInstance.OpenEvolutionInfoPopup(unit);
            }
            else {
                UIManager.instance.OpenAlertMessage(LocalizationManager.instance.GetText("RequiredMaxLevel"));
            }
        }
    }
}
