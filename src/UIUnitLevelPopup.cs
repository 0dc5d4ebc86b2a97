/*
 * Shows a unit's level-up, comparing damage and health between the previous level and the current
 * one, beside an animated model of the unit. Assigning unit fills every sprite and label and
 * replaces the model. OnOpen plays the level-up sound, and SetClosable enables the close button.
 * OnClose reads the stored unit to spawn the user exp effect at the unit view, then drops
 * MainUIManager's reference to this popup, so unit must be set before the popup closes.
 */
using UnityEngine;

public class UIUnitLevelPopup : UIPopupWindow {
    public UISprite typeCase;           // 유닛 타입 케이스
    public UISprite evolutionTypeCase;          // 유닛 진화 타입 케이스
    public UISprite unitType;           // 원소 타입
    public UILabel unitName;            // 유닛 이름
    public UISprite unitLevel;          // 유닛 레벨

    public UILabel[] unitAttrNames;     // 유닛 속성명
    public UILabel[] unitAttrValues;    // 유닛 속성값

    public Transform unitView;
    public UIPanel unitPanel;

    /*
	 * @brief 유닛 객체의 오프셋 값
	 */
    public Vector3 unitOffset = Vector3.down * 190;
    /*
	 * @brief 유닛 객체의 크기 조절 값
	 */
    public float unitScale = 2;

    public UIButton closeBtn;

    UIUnit unitObject;

    Unit _unit;
    public Unit unit {
        set {
            _unit = value;
            // A null unit leaves every widget and the model unchanged.
            if (_unit != null) {
                // NOTE : 진화로 표시되는 것도 레벨상승으로 UI 안보이도록
                if(_unit.evolutionLevel==0) {
                    // Only one of the two case sprites is shown; the other is set to the empty
                    // image.
                    typeCase.spriteName = Commons.GetTypeCaseSpriteName(_unit.rank, _unit.evolutionLevel);
                    evolutionTypeCase.spriteName = "common_Empty_Image";
                }
                else {
                    typeCase.spriteName = "common_Empty_Image";
                    evolutionTypeCase.spriteName = Commons.GetTypeCaseSpriteName(_unit.rank, _unit.evolutionLevel);
                }
                unitType.spriteName = Commons.GetElementTypeSpriteName(_unit.type);
                unitName.text = _unit.name;
                unitLevel.spriteName = _unit.level.ToString();
                unitAttrNames[0].text = LocalizationManager.instance.GetText("AttackDamage");
                unitAttrNames[1].text = LocalizationManager.instance.GetText("HealthPoint");
                // The values read from the previous level to the current one, with the new value
                // in green NGUI markup. For example, at level 5 the text is GetDamage(4) ->
                // GetDamage(5).
                unitAttrValues[0].text = _unit.GetDamage(_unit.level - 1).ToString() + " -> [00FF00]" + _unit.GetDamage(_unit.level) + "[-]";
                unitAttrValues[1].text = _unit.GetMaxLife(_unit.level - 1).ToString() + " -> [00FF00]" + _unit.GetMaxLife(_unit.level) + "[-]";

                // The new model is created under unitView first; the old one is destroyed only
                // when creation succeeded.
                GameObject prefab = ObjectManager.instance.CreateUnitObject(_unit, unitView);
                if (prefab != null) {
                    if (unitObject != null) {
                        Destroy(unitObject.gameObject);
                    }
                    unitObject = prefab.GetComponent<UIUnit>();
                    unitObject.direction = Vector2.left;
                    unitObject.thisTransform.localPosition += unitOffset;
                    unitObject.inUI = true;
                    unitObject.ChangeState(UnitState.Attack);

                    if (unitPanel != null) {
                        // The model mesh takes the panel's sorting layer and one higher order, so
                        // it draws above the panel's widgets.
                        unitObject.GetComponentInChildren<MeshRenderer>().sortingLayerName = unitPanel.sortingLayerName;
                        unitObject.GetComponentInChildren<MeshRenderer>().sortingOrder = unitPanel.sortingOrder + 1;
                    }
                    // The scale is multiplied by the model's own unitScale times this popup's,
                    // e.g. 0.5 × 2 leaves the size unchanged.
                    unitObject.transform.localScale *= unitObject.unitScale * unitScale;
                }
            }
        }
        get {
            return _unit;
        }
    }

    protected override void OnOpen() {
        base.OnOpen();
        SoundManager.instance.Play("UnitUpSound");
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

        MainUIManager.realInstance.CreateUserExpEffect(MainUIManager.realInstance.unitView.transform.position, _unit.levelUpExp);
        // The manager's reference is cleared once the popup has closed.
        MainUIManager.realInstance.unitLevelPanel = null;
    }
}
