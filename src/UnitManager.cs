/*
 * Keeps a list of the units spawned on the battle map and answers questions about them by team,
 * row, area and facing. CreateUnit places a unit on its row panel or on the ground panel, sets its
 * draw order and position, and then adds it to that list. Units with parts add each part to the
 * list as well. Every lookup method scans the same list. RemoveUnit and RemoveAllUnit take entries
 * out, and InitUnits clears the list for a new stage. Static helpers map a team to its allied or
 * opposing teams, and the last methods report on owned units.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitManager : MonoBehaviour
{
	/// <summary>
	/// Prefers the StageManager's reference and falls back to FindObjectOfType, which searches the
	/// scene again on every access.
	/// </summary>
	public static UnitManager instance { get {
		if (StageManager.instance != null)
			return StageManager.instance.unitMgr;
		else return GameObject.FindObjectOfType<UnitManager>();	
	}}
	
	public Transform[] unitPanels;
	public Transform groundPanel;
	/// <summary>
	/// This is the list that every lookup reads. Entries can become null, which RemoveAllUnit
	/// handles.
	/// </summary>
	List<UIUnit> unitList = new List<UIUnit>();
	
	public void InitUnits(Stage stage)
	{
		// Resets upgradeCount on both sides of every unit coin in the deck, then empties the unit
		// list.
		List<Unit> deckUnits = GetDeckUnitsAll();
		for(int i=0; i<deckUnits.Count; i++){
			deckUnits[i].upgradeCount = 0;
		}
		
		RemoveAllUnit();
	}
	
	public UIUnit CreateUnit(string unitNo, Location location, Team team, bool createEffect = true
	                         , bool createMotion = true)
	{
		if(string.IsNullOrEmpty(unitNo)){
			return null;
		}
		
		Unit unitInfo = DataManager.instance.GetUnit(unitNo);
		return CreateUnit(unitInfo, location, team, createEffect, createMotion);
	}
	
	public UIUnit CreateUnit(Unit unitInfo, Location location, Team team, bool createEffect = true
	                       , bool createMotion = true)
	{
		// In raid mode, an ally spawn other than "Unit000" is refused while no ally UIBossUnit is
		// in the list.
		if(EnemyController.instance.mode == EnemyMode.Raid && team == Team.Ally && unitInfo.no != "Unit000"){
			UIUnit boss = GetBossUnit(team);
			if(boss == null){
                // 보스가 죽은 상황 아군 스폰 금지 
                return null;
			}
		}
		// location.y is used as an index into unitPanels, so the location is first adjusted by
		// MoveLocationInMap.
		location = UIBattleMap.instance.MoveLocationInMap(location);
		GameObject createdObject = ObjectManager.instance.CreateUnitObject(unitInfo, unitPanels[location.y]);
		if(createdObject == null){
			return null;
		}
		
		UIUnit addUnit = createdObject.GetComponent<UIUnit>();
		// Only the first Renderer found in the children gets the panel's sortingOrder. Ground
		// units are reparented to groundPanel and take its order instead of the row panel's order.
		if(addUnit.isGround){
			addUnit.transform.SetParent(groundPanel, false);
			addUnit.GetComponentInChildren<Renderer>().sortingOrder = groundPanel.GetComponent<UIPanel>().sortingOrder;
		} else {
			addUnit.GetComponentInChildren<Renderer>().sortingOrder = unitPanels[location.y].GetComponent<UIPanel>().sortingOrder;
		}
		
		addUnit.team = team;
		// Bosses and frozen units sit exactly on their cell. All other units get a random position
		// within the location.
		if(addUnit is UIBossUnit || addUnit is UIFrozenUnit){
			addUnit.transform.localPosition = Location.ConvertToPosition(location);
		} else {
			addUnit.transform.localPosition = Location.ConvertToRandomPosition(location);
		}
		if(createEffect && !(addUnit is UIFrozenUnit) && !(addUnit is UIFrozenBossUnit)){
			EffectManager.instance.CreateTargetEffect("TeleportEffect", addUnit, addUnit);
		}
		// activeEnterMotion is only written when it is false; otherwise the prefab's value stays.
		if(!createMotion)
			addUnit.activeEnterMotion = createMotion;
		
		unitList.Add(addUnit);
		// Each part is added to the list after the main unit, so team and area queries can find
		// and hit each part by itself.
		if(addUnit is UIMultiBossUnit){
			UIMultiBossUnit boss = (addUnit as UIMultiBossUnit);
			for(int i=0; i<boss.subUnits.Length; i++){
				unitList.Add(boss.subUnits[i]);
			}
		}
		return addUnit;
	}
	
	/// <summary>
	/// Teams form the outer loop, so the result is grouped in the order of unitTeam, and a team
	/// listed twice yields its units twice. A locY of -1 means any row. For example, with locY=2, a
	/// unit on row 1 is still included if it overlaps the zero-height rect (0,2,60,0).
	/// </summary>
	public List<UIUnit> GetUnitList(Team[] unitTeam, int locY = -1, bool targettable = true)
	{
		List<UIUnit> findUnits = new List<UIUnit>();
		
		for(int i=0; i<unitTeam.Length; i++){
			for(int j=0; j<unitList.Count; j++){
				if(unitTeam[i] == unitList[j].team){
					if(targettable && !unitList[j].isTargettable)
						continue;
					
					if(unitList[j].currLocation.y == locY || locY == -1){
						findUnits.Add(unitList[j]);
					} else {
						Rect checkRect = new Rect(0, locY, 60, 0);
						if(unitList[j].ExistsLocationRect(checkRect)){
							findUnits.Add(unitList[j]);
						} else {
							continue;
						}
					}
				}
			}
		}
        return findUnits;
	}

    public List<UIUnit> GetUnitListByArea(Team[] findTeams, Location targetLoc, AreaType areaType, Vector2 locArea, bool ignoreImmuneUnit = false)
    {
        List<UIUnit> allList;
        List<UIUnit> findUnits = new List<UIUnit>();

        if (areaType == AreaType.None)
            return findUnits;

        Rect areaRect = Location.GetRectByArea(targetLoc, areaType, locArea);
        // Line areas first narrow the candidates to the target row; every kind of area is then
        // filtered by areaRect.
        if (areaType == AreaType.Line)
        {
            allList = GetUnitList(findTeams, targetLoc.y);
        }
        else
        {
            allList = GetUnitList(findTeams);
        }

        for (int i = 0; i < allList.Count; i++)
        {
            if (allList[i].ExistsLocationRect(areaRect))
            {
                if (ignoreImmuneUnit && allList[i].isImmune)  // 면역 상태 영향안받도록 처리.
                    continue;

                findUnits.Add(allList[i]);
            }
        }

        // Random.Range with int bounds excludes the maximum, so with 3 hits the index is 0, 1 or
        // 2, and only that unit is returned.
        if (areaType == AreaType.OneTarget && findUnits.Count > 0)
        {
            UIUnit getUnit = findUnits[Random.Range(0, findUnits.Count)];
            findUnits.Clear();
            findUnits.Add(getUnit);
            return findUnits;
        }

        return findUnits;
    }

	/// <summary>
	/// Takes both sides of each unit coin and skips units already in the list. For example, coins
	/// (x,y) and (y,z) yield [x,y,z].
	/// </summary>
	public List<Unit> GetDeckUnitsAll()
	{
		List<Unit> units = new List<Unit>();
		
		Coin[] deckCoins = CoinManager.instance.GetDeckUnitCoins(null);
		for(int i=0; i<deckCoins.Length; i++){
			if(deckCoins[i].kind != CoinKind.Unit)
				continue;
			
			Unit sideOne = deckCoins[i].sides[0] as Unit;
			Unit sideTwo = deckCoins[i].sides[1] as Unit;
			if(!units.Contains(sideOne))
				units.Add(sideOne);
			if(!units.Contains(sideTwo))
				units.Add(sideTwo);
		}
		return units;
	}
	
	/// <summary>
	/// Returns the first live match in list order. Units in the Dead or Destroy state are skipped.
	/// </summary>
	public UIUnit GetUnit(Team team, string unitNo)
	{
		for(int i=0; i<unitList.Count; i++){
			if(unitList[i].team == team && 
			   unitList[i].unitInfo.no == unitNo && 
			   unitList[i].state != UnitState.Dead && 
			   unitList[i].state != UnitState.Destroy)
			{
				return unitList[i];
			}
		}
		return null;
    }

    /// <summary>
    /// When direction.x is 0 or less, the else branch runs. Each threshold starts one scaleMap
    /// width beyond column 0 or column 60, so any unit inside the map can win. Returns null when
    /// the list is empty.
    /// </summary>
    public UIUnit GetFirstUnit(Team[] teams, Vector2 direction)
    {
        List<UIUnit> units = GetUnitList(teams);
        UIUnit firstUnit = null;
        if (direction.x > 0)
        {
            float px = Location.ConvertToPosition(new Location(0, 0)).x - Location.scaleMap.x;
            for (int i = 0; i < units.Count; i++)
            {
                if (units[i].currPosition.x > px)
                {
                    px = units[i].currPosition.x;
                    firstUnit = units[i];
                }
            }
        }
        else
        {
            float px = Location.ConvertToPosition(new Location(60, 0)).x + Location.scaleMap.x;
            for (int i = 0; i < units.Count; i++)
            {
                if (units[i].currPosition.x < px)
                {
                    px = units[i].currPosition.x;
                    firstUnit = units[i];
                }
            }
        }

        return firstUnit;
    }

	public UIUnit GetLegendUnit(Team team)
	{
		for(int i=0; i<unitList.Count; i++){
			if(unitList[i].team == team && unitList[i] is UILegendUnit){
				return unitList[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Because the check uses is, subclasses of UIBossUnit also match. The first one in list order
	/// is returned.
	/// </summary>
	public UIUnit GetBossUnit(Team team)
	{
		for(int i=0; i<unitList.Count; i++){
			if(unitList[i].team == team && unitList[i] is UIBossUnit){
				return unitList[i];
			}
		}
		return null;
	}

	public void RemoveUnit(UIUnit rmUnit)
	{
		unitList.Remove(rmUnit);
	}
	
	/// <summary>
	/// The loop ends only if RemoveObject takes the entry out of unitList, for instance through
	/// RemoveUnit. Null entries are removed directly.
	/// </summary>
	public void RemoveAllUnit()
	{
		while(unitList.Count > 0){
			if(unitList[0] != null)
				unitList[0].RemoveObject();
			else
				unitList.RemoveAt(0);
		}
	}

	/// <summary>
	/// Ally and Enemy each count Neutral as a friend, Hostile stands alone, and Neutral sides with
	/// Ally and Enemy. An unknown team gets an empty array.
	/// </summary>
	public static Team[] GetAllyTeams(Team team)
	{
		Team[] results = null;
		
		switch(team)
		{
		case Team.Ally:
			results = new Team[2];
			results[0] = Team.Ally;
			results[1] = Team.Neutral;
			break;
		case Team.Enemy:
			results = new Team[2];
			results[0] = Team.Enemy;
			results[1] = Team.Neutral;				
			break;
		case Team.Hostile:
			results = new Team[1];
			results[0] = Team.Hostile;
			break;
		case Team.Neutral:
			results = new Team[3];
			results[0] = Team.Neutral;
			results[1] = Team.Ally;
			results[2] = Team.Enemy;				
			break;
		default:
			results = new Team[0];
			break;
		}
		return results;
	}
	
	/// <summary>
	/// The enemy sets mirror the ally sets: Hostile opposes Neutral, Ally and Enemy, while Neutral
	/// opposes only Hostile.
	/// </summary>
	public static Team[] GetEnemyTeams(Team team)
	{
		Team[] results = null;
		
		switch(team)
		{
		case Team.Ally:
			results = new Team[2];
			results[0] = Team.Enemy;
			results[1] = Team.Hostile;
			break;
		case Team.Enemy:
			results = new Team[2];
			results[0] = Team.Ally;
			results[1] = Team.Hostile;
			break;
		case Team.Hostile:
			results = new Team[3];
			results[0] = Team.Neutral;
			results[1] = Team.Ally;
			results[2] = Team.Enemy;
			break;
		case Team.Neutral:
			results = new Team[1];
			results[0] = Team.Hostile;				
			break;
		default:
			results = new Team[0];
			break;
		}

		return results;
	}
	
	/// <summary>
	/// Returns a single counterpart team, pairing Ally with Enemy and Hostile with Neutral.
	/// </summary>
	public static Team GetOpponentTeam(Team team)
	{
		switch(team)
		{
		case Team.Ally: return Team.Enemy;
		case Team.Enemy: return Team.Ally;
		case Team.Hostile: return Team.Neutral;
		case Team.Neutral: return Team.Hostile;
		default: return Team.Undefined;
		}
	}
	
	#region -- Condition-------------------------------------------------------
	/// <summary>
	/// Returns null when ObjectManager creates nothing for this id. The condition object is created
	/// under the target's thisTransform.
	/// </summary>
	public UICondition CreateCondition(string condObjId, UIUnit target)
	{
		GameObject condObj = null;
		condObj = ObjectManager.instance.CreateCondition(condObjId, target.thisTransform);
		if(condObj != null) {
			return condObj.GetComponent<UICondition>();
		} else {
			return null;
		}
	}
	
	public UICondition CreateCondition(UnitCondition condType, UIUnit target)
	{
		GameObject condObj = null;
		// This overload uses the enum member's name as the object id.
		condObj = ObjectManager.instance.CreateCondition(condType.ToString(), target.thisTransform);
		if(condObj != null) {
			return condObj.GetComponent<UICondition>();
		} else {
			return null;
		}
	}
	#endregion
	
	#region - UINewUnitWindow -
	public void SetNewUnit(Unit newUnit)
	{
		// The popup opens only when a main UI exists. The new flag and the quest progress are
		// recorded either way.
		if(MainUIManager.realInstance != null){
			MainUIManager.realInstance.OpenNewUnitPopup(newUnit);
		}
		DataManager.instance.SetNew(newUnit.no, true);
		QuestManager.instance.AchieveQuest(QuestType.GetNewUnit, newUnit, 1, true);
	}
	
	/// <summary>
	/// Counts the units from GetUnitAll(false) that DataManager still marks as new.
	/// </summary>
	public int GetNewUnitCount()
	{
		List<Unit> havingUnits = DataManager.instance.GetUnitAll(false);
		int count = 0;
		for(int i=0; i<havingUnits.Count; i++){
			if(DataManager.instance.IsNew(havingUnits[i].no))
				count++;
		}
		return count;
	}
	
	public bool HasUpgradableUnit()
	{
		List<Unit> havingUnits = DataManager.instance.GetUnitAll(false);
		for(int i=0; i<havingUnits.Count; i++){
			if(havingUnits[i].isUpgradable)
				return true;
		}
		return false;
	}
	
	public bool HasEnableEvolutionUnit()
	{
		List<Unit> havingUnits = DataManager.instance.GetUnitAll(false);
		for(int i=0; i<havingUnits.Count; i++){
			// A unit counts as evolvable once its level reaches evolEnableLevel while its
			// evolutionLevel is still 0.
			if(havingUnits[i].level >= havingUnits[i].evolEnableLevel && havingUnits[i].evolutionLevel == 0)
				return true;
		}
		return false;
	}
	#endregion
	
}
