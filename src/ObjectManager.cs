/*
 * Instantiates game prefabs from inspector-assigned arrays, one array per category. Most factories
 * search their array in order for the first prefab whose name equals the requested id, instantiate
 * it (under a parent if one is given) and return null when nothing matches. Most of them rename
 * the clone to the id, so later name checks see the id instead of Unity's "(Clone)" suffix. The
 * coin factories also fill the coin's UI components from the coin data, and the magic coin is
 * built through CreateMagicObject.
 */
using UnityEngine;

public class ObjectManager : MonoBehaviour {
    /// <summary>
    /// Indexed by coin rank minus one, so rank 1 uses element 0. The array order must follow the
    /// CoinRank values.
    /// </summary>
    public GameObject[] prefUnitCoins;
    public GameObject prefMagicCoin;
    public GameObject[] prefUnits;
    public GameObject[] prefMagics;
    public GameObject[] prefEffects;
    public GameObject[] prefProjectiles;
    public GameObject[] prefConditions;
    public GameObject[] prefBackgrounds;
    public GameObject[] prefMissions;
    public GameObject[] prefItems;
    public GameObject[] prefBoards;
    public GameObject[] prefOthers;

    /// <summary>
    /// Returns null before GAMEManager exists, so callers that run during startup must check for
    /// null.
    /// </summary>
    public static ObjectManager instance {
        get { 
            if(GAMEManager.instance != null) {
                return GAMEManager.instance.objMgr;
            } else {
                return null;
            }
        }
    }

    /// <summary>
    /// A unit coin holds two Unit sides: index 0 is the head and index 1 is the tail. Undefined
    /// ranks and coins that are not unit coins return null without instantiating anything.
    /// </summary>
    public GameObject CreateUnitCoinObject(Coin coinInfo, Transform parent = null) {
        if (coinInfo.rank == CoinRank.Undefined || coinInfo.kind != CoinKind.Unit) return null;

        GameObject _obj = null;
        if (parent != null) _obj = Instantiate(prefUnitCoins[(int)(coinInfo.rank)-1], parent);
        else _obj = Instantiate(prefUnitCoins[(int)(coinInfo.rank)-1]);
        UIUnitCoin _uiCoin = _obj.GetComponent<UIUnitCoin>();
        if (_uiCoin != null) {
            _uiCoin.coinInfo = coinInfo;
            // Each face shows its own unit's face, level, type and evolution. The buff icon comes
            // from the opposite side: the head shows the tail's buff and the tail shows the
            // head's.
            Unit _head = coinInfo.sides[0] as Unit;
            Unit _tail = coinInfo.sides[1] as Unit;
            _uiCoin.headSide.unitFace = _head.faceObjectId;
            // A level of 0 hides the unit on that face and leaves its level field unset.
            if (_head.level == 0) _uiCoin.headSide.unitEnable = false;
            else _uiCoin.headSide.level = _head.level;
            _uiCoin.headSide.type = _head.type;
            _uiCoin.headSide.evolutionLevel = _head.evolutionLevel;
            _uiCoin.headSide.buff = DataManager.instance.GetCondition(_tail.buffNo).objectId;
            _uiCoin.tailSide.unitFace = _tail.faceObjectId;
            if (_tail.level == 0) _uiCoin.tailSide.unitEnable = false;
            else _uiCoin.tailSide.level = _tail.level;
            _uiCoin.tailSide.type = _tail.type;
            _uiCoin.tailSide.evolutionLevel = _tail.evolutionLevel;
            _uiCoin.tailSide.buff = DataManager.instance.GetCondition(_head.buffNo).objectId;
        }
        return _obj;
    }

    public GameObject CreateMagicCoinObject(Coin coinInfo, Transform parent = null) {
        if (coinInfo.kind != CoinKind.Magic) return null;

        GameObject _obj = null;
        if (parent != null) _obj = Instantiate(prefMagicCoin, parent);
        else _obj = Instantiate(prefMagicCoin);
        UIMagicCoin _coin = _obj.GetComponent<UIMagicCoin>();
        if (_coin != null) {
            // The magic prefab for the coin's first side is nested under the head side's
            // transform, and its UIMagic component is handed to the coin UI.
            GameObject _magic = CreateMagicObject(coinInfo.sides[0] as Magic, _coin.headSide.transform);
            _coin.magic = _magic.GetComponent<UIMagic>();
        }
        return _obj;
    }

    /// <summary>
    /// Matches on the Unit's objectId and attaches the data to the new UIUnit component. Unlike
    /// most factories here, the clone keeps Unity's default name.
    /// </summary>
    public GameObject CreateUnitObject(Unit unitInfo, Transform parent = null) {
        for (int i = 0; i < prefUnits.Length; i++) {
            if (prefUnits[i].name == unitInfo.objectId) {
                GameObject _obj;
                if (parent != null) _obj = Instantiate(prefUnits[i], parent);
                else _obj = Instantiate(prefUnits[i]);
                _obj.GetComponent<UIUnit>().unitInfo = unitInfo;
                return _obj;
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the same lookup by id but returns the bare instance, with no UIUnit data and no
    /// renaming.
    /// </summary>
    public GameObject CreateUnitObject(string unitObjectId, Transform parent = null) {
        for (int i = 0; i < prefUnits.Length; i++) {
            if (prefUnits[i].name == unitObjectId) {
                GameObject _obj;
                if (parent != null) _obj = Instantiate(prefUnits[i], parent);
                else _obj = Instantiate(prefUnits[i]);

                return _obj;
            }
        }
        return null;
    }

    /// <summary>
    /// Looks up by magicObjectId, which also becomes the clone's name.
    /// </summary>
    public GameObject CreateMagicObject(Magic magicInfo, Transform parent = null) {
        for (int i = 0; i < prefMagics.Length; i++) {
            if (prefMagics[i].name == magicInfo.magicObjectId) {
                GameObject _obj = null;

                if (parent != null) _obj = Instantiate(prefMagics[i], parent);
                else _obj = Instantiate(prefMagics[i]);
                _obj.name = magicInfo.magicObjectId;
                return _obj;
            }
        }
        return null;
    }

    public GameObject CreateProjectileObject(string objectId, Transform parent = null) {
        for (int i = 0; i < prefProjectiles.Length; i++) {
            if (prefProjectiles[i].name == objectId) {
                GameObject _obj = null;

                if (parent != null) _obj = Instantiate(prefProjectiles[i], parent);
                else _obj = Instantiate(prefProjectiles[i]);
                _obj.name = objectId;
                return _obj;
            }
        }
        return null;
    }

    /// <summary>
    /// Like the other name-based factories, this returns the first match, so a later prefab with a
    /// duplicate name is never used.
    /// </summary>
    public GameObject CreateEffect(string objectId, Transform parent = null) {
        for (int i = 0; i < prefEffects.Length; i++) {
            if (prefEffects[i].name == objectId) {
                GameObject _obj = null;

                if (parent != null) _obj = Instantiate(prefEffects[i], parent);
                else _obj = Instantiate(prefEffects[i]);
                _obj.name = objectId;
                return _obj;
            }
        }
        return null;
    }

    public GameObject CreateCondition(string objectId, Transform parent = null) {
        for (int i = 0; i < prefConditions.Length; i++) {
            if (prefConditions[i].name == objectId) {
                GameObject _obj = null;

                if (parent != null) _obj = Instantiate(prefConditions[i], parent);
                else _obj = Instantiate(prefConditions[i]);
                _obj.name = objectId;
                return _obj;
            }
        }
        return null;
    }

    public GameObject CreateBackground(string objectId, Transform parent = null) {
        for (int i = 0; i < prefBackgrounds.Length; i++) {
            if (prefBackgrounds[i].name == objectId) {
                GameObject _obj;
                if (parent != null) _obj = Instantiate(prefBackgrounds[i], parent);
                else _obj = Instantiate(prefBackgrounds[i]);
                _obj.name = objectId;
                return _obj;
            }
        }
        return null;
    }

    public GameObject CreateMission(string objectId, Transform parent = null) {
        for (int i = 0; i < prefMissions.Length; i++) {
            if (prefMissions[i].name == objectId) {
                GameObject _obj;
                if (parent != null) _obj = Instantiate(prefMissions[i], parent);
                else _obj = Instantiate(prefMissions[i]);
                _obj.name = objectId;
                return _obj;
            }
        }
        return null;
    }

    public GameObject CreateItemObject(string objectId, Transform parent = null) {
        for (int i = 0; i < prefItems.Length; i++) {
            if (prefItems[i].name == objectId) {
                GameObject _obj = null;

                if (parent != null) _obj = Instantiate(prefItems[i], parent);
                else _obj = Instantiate(prefItems[i]);
                _obj.name = objectId;
                return _obj;
            }
        }
        return null;
    }

    /// <summary>
    /// Boards are matched by the Board's objectId. Nothing else from the Board is applied to the
    /// instance.
    /// </summary>
    public GameObject CreateBoardObject(Board board, Transform parent = null) {
        for (int i = 0; i < prefBoards.Length; i++) {
            if (prefBoards[i].name == board.objectId) {
                GameObject _obj = null;

                if (parent != null) _obj = Instantiate(prefBoards[i], parent);
                else _obj = Instantiate(prefBoards[i]);
                _obj.name = board.objectId;
                return _obj;
            }
        }
        return null;
    }

    /// <summary>
    /// Searches only prefOthers, so an id that exists only in another category's array is not found
    /// here.
    /// </summary>
    public GameObject CreateObject(string objectId, Transform parent = null) {
        for (int i = 0; i < prefOthers.Length; i++) {
            if (prefOthers[i].name == objectId) {
                GameObject _obj = null;

                if (parent != null) _obj = Instantiate(prefOthers[i], parent);
                else _obj = Instantiate(prefOthers[i]);
                _obj.name = objectId;
                return _obj;
            }
        }
        return null;
    }

}
