/*
 * Declares the game's data API as an abstract component whose members a subclass fills in;
 * GAMEManager adds SqliteDataManager when its object has no DataManager. Callers reach it only
 * through instance, which finds the component on first use and keeps it. GetStagesByRegion is the
 * one concrete query, run straight through DbAccess.
 */
using UnityEngine;

using System.Collections.Generic;

using Mono.Data.Sqlite;

/// <summary>
/// The game data API. SqliteDataManager implements every abstract member on the local SQLite
/// database; the one DataManager component is found once and kept in instance.
/// </summary>
public abstract class DataManager : MonoBehaviour {
	/// <summary>
	/// Cache for instance; it stays null until a DataManager exists in the scene.
	/// </summary>
	static DataManager	_instance;

	public static DataManager instance {
		get {
			// Unity's == also counts a destroyed component as null, so a cached manager that was
			// destroyed is looked up again rather than returned.
			if( _instance == null )
				_instance = FindObjectOfType<DataManager>();
			return _instance;
		}
	}

	public abstract void InitDataAll( EventDelegate.Callback callback = null );
	/// <summary>
	/// GAMEManager passes the stored version and dbVersion; its FinishUpdate stops the launch if
	/// user.version is then empty or unchanged.
	/// </summary>
	public abstract void UpdateVersion( string preVersion, string nextVersion, EventDelegate.Callback callback = null );
	/// <summary>
	/// GAMEManager reads version from this user at Awake; an empty version means no database yet
	/// and leads to InitDataAll, an older one to UpdateVersion.
	/// </summary>
	public abstract User GetInitialData();
	public abstract User GetUserInfo();
	public abstract void SetUserInfo( User initialData );
	public abstract void DeleteUserInfo();
	public abstract User UpdateUserInfo( User user, bool levelUp = false );
	public abstract int GetUserEnableRank( int userLevel );
	public abstract int GetUserRequiredExp( int userLevel );
	public abstract Board UpdateBoard( Board board, bool updateObject = true );
	public abstract List<Board> GetBoardsAll();
	/// <summary>
	/// The default level of -1 is passed on as is; its meaning lies in the subclass.
	/// </summary>
	public abstract Board CreateBoard( string boardNo = "Board00", int level = -1);
	public abstract List<Speech> GetSceneTalk( string sceneNo );
	public abstract List<Region> GetRegionsAll();
	public abstract void UpdateStage( Stage stage );
	public abstract void UpdateClearStage( string regionNo, int clearOrder, string clearTimeStr );
	public abstract Stage GetStage( string stageNo );
	/// <summary>
	/// GAMEManager's currStage setter calls this on every assignment, while its login reads
	/// GetCurrentStage straight into the field, so loading writes nothing back.
	/// </summary>
	public abstract void SetCurrentStage( Stage stage );
	public abstract Stage GetCurrentStage();
	public abstract Stage GetNextStage( Stage currStage );
	public abstract Stage GetPrevStage( Stage currStage );
	/// <summary>
	/// A null board means the current board. CoinManager expects Board.maxTotalUnitCoinCount coins,
	/// blank coins in empty slots and the legend coin at index Board.maxUnitCoinCount. It edits the
	/// returned array in place before passing it to Board.SetDeck.
	/// </summary>
	public abstract Coin[] GetDeckUnitCoins( Board board = null );
	public abstract void SetDeckCoins( Coin[] coins, Board board );
	public abstract void UpdateCoinInfo( Coin coin );
	/// <summary>
	/// CoinManager counts a unit coin's copies beyond the first, from haveCount, as extras it can
	/// extract.
	/// </summary>
	public abstract List<Coin> GetCoinAll();
	public abstract Coin CreateUnitCoin( string coinNo, Unit[] units );
	public abstract Coin GetCoin( string coinNo );
	public abstract Coin GetCoinByMagic( Magic magic );
	public abstract List<Coin> GetCoinsByUnit( Unit unit );
	public abstract List<Coin> GetRandomCoins( CoinRank rank, ElementType type, int count = 1 );
	public abstract ShopItem GetShopSoulStone( string shopNo );
	public abstract SoulStone GetRandomSoul( CoinRank rank, ElementType type = ElementType.Undefined, bool existUnit = false );
	public abstract Unit UpdateUnitInfo( Unit unit, bool updateObject = true );
	public abstract Unit EvolveUnit( Unit unit, bool updateObject = true );
	public abstract List<Unit> GetUnitAll( bool isResort = false );
	public abstract Unit GetUnit( string unitNo );
	public abstract Unit GetUnitInfo( string unitNo, int level, int evolLevel );
	public abstract List<Magic> GetMagicAll();
	public abstract Magic GetMagic( string magicNo );
	public abstract List<Magic> GetMagics( string unitNo );
	public abstract List<Condition> GetConditionAll();
	public abstract Condition GetCondition( string condNo );
	public abstract List<Mission> GetMissionByStage( string stageNo );
	public abstract Mission GetMission( string missionNo );
	public abstract bool IsNew( string no );
	public abstract void SetNew( string no, bool isNew = true );
	public abstract void UpdateMoney( Money money, string context, long value );
	public abstract void UpdateChestSlot( ChestSlot slot );
	public abstract Chest GetChest( string chestNo );
	public abstract List<ChestSlot> GetChestInventoryAll();
	public abstract void RemoveChest( ChestSlot slot );
	public abstract List<Quest> GetQuestsAll( bool exceptAchv = false );
	public abstract void UpdateQuest( Quest quest );
	public abstract void UpdateQuests( List<Quest> questList );
	public abstract List<Item> GetItemsByType( ItemType type );
	public abstract List<Item> GetStoredItemsAll();
	public abstract Item GetItem( string itemNo );
	public abstract ItemPack GetItemPack( string packNo );
	public abstract void UpdateItem( Item item );
	public abstract List<ShopItem> GetShopItems();
	public abstract void UpdateShopItem( ShopItem item, bool includeCost = false );
	public abstract Rullet GetRullet( string userId );
	public abstract List<int> GetRulletIndexes( int exceptIdx );
	public abstract void UpdateRullet( Rullet rullet, bool setRulletItems = false );
	public abstract List<Method> GetMethodsAll();
	public abstract Method GetMethod( string methNo );
	public abstract string GetRandomTipMessage();
	public abstract string GetRandomBugTalk( string regionNo, int state );
	public abstract List<Scenario> GetScenariosAll();
	public abstract void UpdateScenario( Scenario scene );
	public abstract List<Mail> GetMailListAll();
	public abstract void AddMail( Mail newMail );
	public abstract void RemoveMail( Mail rmMail );
	public abstract List<MoneyHistory> GetGemHistories();
	public abstract int AddGemHistory( MoneyHistory history );
	public abstract void RemoveGemHistory( int historyNo );
	public abstract List<EventItem> GetDailyEventItems();
	public abstract void UpdateEventItem( EventItem evtItem );
	public abstract PvPInfo GetPvPInfo();
	public abstract void UpdatePvPInfo( PvPInfo pvpInfo );
	public abstract List<PvPClass> GetPvPClassesAll();

	/// <summary>
	/// The stage numbers of a region in stage order, all of them: a dungeon's StartStageOrder is its
	/// daily entry count, so Region.stages can't be used.
	/// </summary>
	public List<string> GetStagesByRegion( string regionNo ) {
		List<string> stageNos = new List<string>();
		DbAccess dbAccess = DbAccess.instance;
		try {
			// regionNo is bound to @0 rather than joined into the text; ordering by StageOrder
			// gives the stages in play order.
			SqliteDataReader reader = dbAccess.ExecuteQuery( "select StageNo from TB_Local_StageList where RegionNo = @0 order by StageOrder;", regionNo );
			while( reader.Read() )
				stageNos.Add( reader.GetValue( 0 ).ToString() );
			// false leaves the connection open for the next query; only true closes it and drops
			// the DbAccess instance.
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			// ExecuteQuery throws on an SQL error; the error is swallowed here, so callers get the
			// stage numbers read before the failure, or an empty list.
			dbAccess.CloseSqlConnection( false );
		}
		return stageNos;
	}
}
