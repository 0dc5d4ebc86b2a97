/*
 * Serves the game's DataManager calls from a local SQLite database. Each query method builds an
 * SQL string, runs it through the shared DbAccess.instance, maps result columns by position into
 * game objects, and calls CloseSqlConnection(false) in both its normal path and its catch block.
 * The catch blocks swallow exceptions, so callers get a default, empty or partly filled result
 * instead of an error. Getters hand out cached instances, so Update methods patch those shared
 * objects before writing. Upgrades come from XML scripts that a coroutine applies in one
 * transaction, one statement per frame, while PlayerPrefs keeps the current stage, New_ markers
 * and chest timer strings.
 */
using UnityEngine;

using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using Mono.Data.Sqlite;

/// <summary>
/// The caches below belong to this instance and are filled on first use; only the loaders that
/// clear a cache before reloading it ever empty one.
/// </summary>
public class SqliteDataManager : DataManager {

	/// <summary>
	/// Load flags for the deck, chest, item, item pack and method caches. Each is set only after
	/// its loader finished without an exception, so a failed load is tried again on the next call.
	/// </summary>
	public bool						deckIsLoaded = false;
	public bool						chestIsLoaded = false;
	public bool						itemIsLoaded = false;
	public bool						itemPackIsLoaded = false;
	public bool						methodIsLoaded = false;
	/// <summary>
	/// Maps a deck number to its coin numbers, one entry per slot up to
	/// Board.maxTotalUnitCoinCount; an empty string marks an empty slot. SetDeckCoins replaces
	/// entries here before it writes the row.
	/// </summary>
	public Dictionary<string, string[]>	cachedDeckList = new Dictionary<string, string[]>();
	/// <summary>
	/// Coins by CoinNo. GetCoin, GetCoinByMagic, GetCoinsByUnit and GetRandomCoins return the
	/// instance stored here when there is one, and UpdateCoinInfo copies counts into it, so every
	/// holder of a cached coin sees count changes.
	/// </summary>
	public Dictionary<string, Coin>		cachedCoinList = new Dictionary<string, Coin>();
	/// <summary>
	/// Units by UnitNo, filled only by GetUnitAll; GetUnit reads from it and UpdateUnitInfo patches
	/// level and experience in place.
	/// </summary>
	public Dictionary<string, Unit>	cachedUnitList = new Dictionary<string, Unit>();
	public Dictionary<string, Magic>	cachedMagicList = new Dictionary<string, Magic>();
	public Dictionary<string, Condition>	cachedCondList = new Dictionary<string, Condition>();
	public Dictionary<string, Mission>	cachedMissionList = new Dictionary<string, Mission>();
	/// <summary>
	/// Chest templates by ChestNo; GetChest hands out the result of CreateNewChest on these rather
	/// than the stored objects.
	/// </summary>
	public Dictionary<string, Chest>	cachedChestList = new Dictionary<string, Chest>();
	/// <summary>
	/// Items in ItemNo order, searched linearly by GetItem; packs are kept apart in
	/// cachedItemPackList.
	/// </summary>
	public List<Item>					cachedItemList = new List<Item>();
	public List<Item>					cachedItemPackList = new List<Item>();
	public Dictionary<string, Method>	cachedMethodList = new Dictionary<string, Method>();
	/// <summary>
	/// Talk lines loaded by LoadBugTalksAll and filtered per call by state and region.
	/// </summary>
	public List<TalkMessage>				cachedTalkList = new List<TalkMessage>();
	/// <summary>
	/// Localized tip texts, collected once by GetRandomTipMessage.
	/// </summary>
	public List<string>					cachedTipList = new List<string>();

	/// <summary>
	/// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g. it's
	/// becomes it''s. A null stays null, and string concatenation then writes nothing between the
	/// quotes.
	/// </summary>
	private static string EscapeSql( string value ) {
		return value == null ? null : value.Replace( "'", "''" );
	}

	#region EtcInitialize Functions
	/// <summary>
	/// Clears every PlayerPrefs key, which drops the current stage, the New_ markers and the chest
	/// timers, then starts the UpdateSql_Init script through UpdateDataAll. The method returns
	/// before the coroutine ends; the callback, or FinishUpdate when there is none, marks
	/// completion.
	/// </summary>
	public override void InitDataAll( EventDelegate.Callback callback = null ) {
		PlayerPrefs.DeleteAll();
		StartCoroutine(  UpdateDataAll( "UpdateSql_Init", "1.50", callback ) );

		return;
	}

	public override void UpdateVersion( string preVersion, string nextVersion, EventDelegate.Callback callback = null ) {
		// Closes the connection with the true flag before the upgrade coroutine starts running its
		// own statements.
		DbAccess.instance.CloseSqlConnection( true );

		// Any 0.x version and exactly 1.0 share the UpdateSql_1.0 script.
		if( preVersion.StartsWith( "0." ) || preVersion == "1.0" )
			StartCoroutine( UpdateDataAll( "UpdateSql_1.0", nextVersion, callback ) );
		else {
			// Keeps everything up to one character past the first dot: 1.23 gives UpdateSql_1.2
			// and 2.5.1 gives UpdateSql_2.5, so all patch versions of one minor version share a
			// script.
			string fileName = "UpdateSql_" + preVersion.Substring( 0, preVersion.IndexOf( '.' ) + 2 );
			StartCoroutine( UpdateDataAll( fileName, nextVersion, callback ) );
		}
		return;
	}

	/// <summary>
	/// Applies one upgrade script. The resource at updates/&lt;fileName&gt; holds Upgrade/sqldata
	/// nodes, each with an sql child whose text runs, in document order, inside the UPDATER
	/// transaction. After the commit, DBVersion is read back into User.instance.version. When the
	/// resource is missing, nothing runs and the version becomes an empty string.
	/// </summary>
	IEnumerator UpdateDataAll( string fileName, string version, EventDelegate.Callback callback = null ) {
		string sql = string.Empty;
		string currVersion = string.Empty;
		DbAccess dbAccess = DbAccess.instance;

		TextAsset txAsset = (TextAsset)Resources.Load( "updates/" + fileName );
		if( txAsset != null ) {
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml( txAsset.text );

			XmlNodeList nodes = xmlDoc.SelectNodes( "Upgrade/sqldata" );
			dbAccess.ExecuteQuery( "BEGIN TRANSACTION UPDATER;" );

			// Progress starts at zero of nodes.Count. It moves to currCount only after a statement
			// succeeds, so a failed statement leaves the previous value showing until the next
			// success.
			GAMEManager.instance.SetUpdateState( 0, nodes.Count );
			int currCount = 1;
			foreach( XmlNode node in nodes ) {
				// A statement that throws, or a node without an sql child, is skipped silently;
				// the remaining statements still run and are committed.
				try {
					sql = node.SelectSingleNode( "sql" ).InnerText;
					dbAccess.ExecuteQuery( sql );
					GAMEManager.instance.SetUpdateState( currCount, nodes.Count );
				}
				catch {
				}
				// C# forbids yield return inside a try block that has a catch clause, so the
				// one-frame pause sits after it. One statement runs per frame.
				yield return null;
				++currCount;
			}

			// Commits every statement that succeeded; the failed ones simply leave no trace.
			dbAccess.ExecuteQuery( "COMMIT TRANSACTION UPDATER;" );

			sql = "select DBVersion from TB_Local_UserInfo;";
			SqliteDataReader reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				currVersion = reader.GetValue( 0 ).ToString();
			}
			// The connection is closed here only inside this branch, after the version has been
			// read.
			dbAccess.CloseSqlConnection( false );
		}

		// Stays empty when the resource is missing or TB_Local_UserInfo has no row.
		User.instance.version = currVersion;
		if( callback != null )	callback();
		else					GAMEManager.instance.FinishUpdate();
	}
	#endregion

	#region GetData Functions
	/// <summary>
	/// Reads only the identity columns, into a new User rather than User.instance. hasInitialData
	/// is set only when a row exists, so an empty table makes later calls query again. The caller
	/// decides where the result goes; GetUserInfo assigns it to GAMEManager.instance.user.
	/// </summary>
	public override User GetInitialData() {
		if( User.hasInitialData )		return User.instance;

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql = "select t1.UserId, t1.DeviceId, t1.DBVersion " +
			"from TB_Local_UserInfo t1 " +
			"left outer join TB_Local_UserLevelInfo t2 on t1.UserLevel = t2.UserLevel;";

		User tmpUser = new User();
		try {
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				tmpUser.userId = reader.GetValue( 0 ).ToString();
				tmpUser.deviceId = reader.GetValue( 1 ).ToString();
				tmpUser.version = reader.GetValue( 2 ).ToString();
				User.hasInitialData = true;
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
		}

		return tmpUser;
	}

	/// <summary>
	/// Loads the full profile into User.instance. If the row read was not usable, it writes the
	/// current in-memory profile back and calls itself again; with no row it returns the profile.
	/// </summary>
	public override User GetUserInfo() {
		// Identity is loaded first when it has not been. Once isInit is set, later calls return
		// User.instance without a query.
		if( !User.hasInitialData ) GAMEManager.instance.user = GetInitialData();
		if( User.isInit )							return User.instance;

		// Boards are initialised through CoinManager before the profile row is read.
		CoinManager.instance.InitBoards();

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.UserId, t1.DeviceId, t1.NickName, t1.UserLevel, t1.UserExp, t1.BoardNo, t2.MaxExp, " +
			"t1.BlueGem, t1.PinkGem, t1.DBVersion, t2.MaxUnitRank, t1.RenameCount " +
			"from TB_Local_UserInfo t1 " +
			"left outer join TB_Local_UserLevelInfo t2 on t1.UserLevel = t2.UserLevel;";

		// Fills User.instance itself, so every holder of that instance sees the loaded values.
		User tmpUser = User.instance;
		bool hasRow = false;
		try {
			reader = dbAccess.ExecuteQuery( sql );
			hasRow = reader.Read();
			if( hasRow ) {
				tmpUser.userId = reader.GetValue( 0 ).ToString();
				tmpUser.deviceId = reader.GetValue( 1 ).ToString();
				tmpUser.nickName = reader.GetValue( 2 ).ToString();
				tmpUser.level = reader.GetInt32( 3 );
				tmpUser.experience = reader.GetInt32( 4 );
				tmpUser.currBoardNo = reader.GetValue( 5 ).ToString();
				tmpUser.renameCount = reader.GetInt32( 11 );
				// A stored level above 20 is cut to 20, the rest of the row is skipped, and isInit
				// stays false; the block at the end then writes level 20 back and reads again.
				// Example: a row at level 25 is rewritten as level 20, and the second pass fills
				// maxExp, gems and maxUnitRank from the level 20 row.
				if( tmpUser.level > 20 ) {
					tmpUser.level = 20;
				} else {
					tmpUser.maxExp = reader.GetInt32( 6 );
					// Existing Money objects are updated in place rather than replaced, so
					// references to User.instance.blueGem and pinkGem held elsewhere stay current.
					// Their names, BlueGem and PinkGem, match the columns that UpdateMoney writes.
					if( tmpUser.blueGem == null )	tmpUser.blueGem = new Money( "BlueGem", reader.GetInt64( 7 ) );
					else							tmpUser.blueGem.value = reader.GetInt64( 7 );
					if( tmpUser.pinkGem == null )	tmpUser.pinkGem = new Money( "PinkGem", reader.GetInt64( 8 ) );
					else							tmpUser.pinkGem.value = reader.GetInt64( 8 );
					tmpUser.version = reader.GetValue( 9 ).ToString();
					tmpUser.maxUnitRank = reader.GetInt32( 10 );
					User.isInit = true;
				}
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return tmpUser;
		}

		// hasRow stops an empty table from recursing; with no row, the uninitialised instance is
		// returned.
		if( !User.isInit && hasRow ) {
			UpdateUserInfo( tmpUser );
			tmpUser = GetUserInfo();
		}

		return tmpUser;
	}

	/// <summary>
	/// The update has no where clause, so it sets these identity columns on every row of
	/// TB_Local_UserInfo. Text values pass through EscapeSql, and renameCount is written inside
	/// quotes.
	/// </summary>
	public override void SetUserInfo( User initialData ) {
		DbAccess dbAccess = DbAccess.instance;

		string sql =
			"update TB_Local_UserInfo set " +
			"UserId = '" + EscapeSql( initialData.userId ) + "', " +
			"DeviceId = '" + EscapeSql( initialData.deviceId ) + "', " +
			"NickName = '" + EscapeSql( initialData.nickName ) + "', " +
			"RenameCount = '" + initialData.renameCount + "';";

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
		}
	}

	/// <summary>
	/// Removes every row. After this, GetInitialData and GetUserInfo find no row and return an
	/// uninitialised user.
	/// </summary>
	public override void DeleteUserInfo() {
		DbAccess dbAccess = DbAccess.instance;

		string sql =
			"delete from TB_Local_UserInfo;";

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
		}
	}

	/// <summary>
	/// Writes level, experience and board number for the row matching user.userId. With levelUp, it
	/// also reloads MaxExp and MaxUnitRank for the new level into the same User, which is returned
	/// whether or not the statements succeed.
	/// </summary>
	public override User UpdateUserInfo( User user, bool levelUp = false ) {
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"update TB_Local_UserInfo set " +
			"UserLevel = " + user.level + ", " +
			"UserExp = " + user.experience + ", " +
			"BoardNo = '" + EscapeSql( user.currBoardNo ) + "' " +
			"where UserId = '" + EscapeSql( user.userId ) + "';";

		try {
			dbAccess.ExecuteQuery( sql );

			// Without levelUp, maxExp and maxUnitRank keep their old values even if the level
			// changed.
			if( levelUp ) {
				sql = "select MaxExp, MaxUnitRank from TB_Local_UserLevelInfo where UserLevel = " + user.level + ";";

				reader = dbAccess.ExecuteQuery( sql );
				if( reader.Read() ) {
					user.maxExp = reader.GetInt32( 0 );
					user.maxUnitRank = reader.GetInt32( 1 );
				}
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return user;
		}

		return user;
	}

	/// <summary>
	/// Returns the MaxUnitRank for one level, or 0 when that level has no row or the query fails.
	/// </summary>
	public override int GetUserEnableRank( int userLevel ) {
		int maxRank = 0;
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql = "select MaxUnitRank from TB_Local_UserLevelInfo where UserLevel = " + userLevel + ";";
			
		try {
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				maxRank = reader.GetInt32( 0 );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return 0;
		}

		return maxRank;
	}

	/// <summary>
	/// Sums MaxExp over all levels below userLevel, giving the total experience needed to reach it.
	/// Example: with MaxExp 100, 200 and 300 for levels 1 to 3, level 4 needs 600 and level 1 needs
	/// 0. A failure returns 0 rather than a partial sum.
	/// </summary>
	public override int GetUserRequiredExp( int userLevel ) {
		int reqExp = 0;
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql = "select MaxExp from TB_Local_UserLevelInfo where UserLevel < " + userLevel + ";";
			
		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() )	reqExp += reader.GetInt32( 0 );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return 0;
		}

		return reqExp;
	}

	/// <summary>
	/// Writes level, experience and the Y/N usable flag for the board. With updateObject, it
	/// reloads MaxExp, the mana values and AvailableCoin for the board's level into the same
	/// object; when no level row matches, those fields keep their old values.
	/// </summary>
	public override Board UpdateBoard( Board board, bool updateObject = true ) {
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"update TB_Local_BoardList set BoardLevel = " + board.level + ", Experience = " + board.currExp + ", " +
			"Usable = '" + (board.isUsable ? "Y" : "N") + "' where BoardNo = '" + board.boardNo + "';";

		try {
			dbAccess.ExecuteQuery( sql );

			if( updateObject ) {
				sql =
					"select t1.MaxExp, t1.MaxMana, t1.StartMana, t1.ManaRecovery, t1.AvailableCoin " +
					"from TB_Local_BoardLevelInfo t1 where t1.BoardNo = '" + board.boardNo + "' and t1.BoardLevel = " + board.level + ";";

				reader = dbAccess.ExecuteQuery( sql );
				if( reader.Read() ) {
					board.maxExp = reader.GetInt32( 0 );
					board.maxMana = reader.GetInt32( 1 );
					board.startMana = reader.GetInt32( 2 );
					board.manaRecovery = reader.GetFloat( 3 );
					board.availableCoin = reader.GetInt32( 4 );
				}
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return board;
		}

		return board;
	}

	/// <summary>
	/// Builds one Board per TB_Local_BoardList row, joined with the stats of its current level and
	/// with its deck row, which is matched by DeckNo equal to BoardNo.
	/// </summary>
	public override List<Board> GetBoardsAll() {
		List<Board> boardList = new List<Board>();
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t2.BoardNo, t3.BoardLevel, t2.Experience, t2.Name, t2.Description, t2.Usable, t3.MaxExp, " +
			"t3.MaxMana, t3.StartMana, t3.ManaRecovery, t3.AvailableCoin, t2.ObjectId, t1.UnitCoin1, t1.UnitCoin2, " +
			"t1.UnitCoin3, t1.UnitCoin4, t1.LegendCoin " +
			"from TB_Local_BoardList t2 " +
			"left outer join TB_Local_BoardLevelInfo t3 on t2.BoardNo = t3.BoardNo and t2.BoardLevel = t3.BoardLevel " +
			"left outer join TB_Local_DeckInfo t1 on t1.DeckNo = t2.BoardNo;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				Board board = new Board();
				board.boardNo = reader.GetValue( 0 ).ToString();
				board.level = reader.GetInt32( 1 );
				board.currExp = reader.GetInt32( 2 );
				board.boardName = LocalizationManager.instance.GetText( reader.GetValue( 3 ).ToString() );
				board.description = LocalizationManager.instance.GetText( reader.GetValue( 4 ).ToString() );
				board.isUsable = (reader.GetValue( 5 ).ToString() == "Y" ? true : false);
				board.maxExp = reader.GetInt32( 6 );
				board.maxMana = reader.GetInt32( 7 );
				board.startMana = reader.GetInt32( 8 );
				board.manaRecovery = reader.GetFloat( 9 );
				board.availableCoin = reader.GetInt32( 10 );
				board.objectId = reader.GetValue( 11 ).ToString();
				// Five deck slots: UnitCoin1 to UnitCoin4, then LegendCoin. A board without a deck
				// row reads NULL columns, which come back as DBNull and print as empty strings
				// here.
				board.unitDeckNos = new string[5];
				board.unitDeckNos[0] = reader.GetValue( 12 ).ToString();
				board.unitDeckNos[1] = reader.GetValue( 13 ).ToString();
				board.unitDeckNos[2] = reader.GetValue( 14 ).ToString();
				board.unitDeckNos[3] = reader.GetValue( 15 ).ToString();
				board.unitDeckNos[4] = reader.GetValue( 16 ).ToString();
				boardList.Add( board );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			// A failure in the middle of the read returns the boards built so far.
			return boardList;
		}

		return boardList;
	}

	/// <summary>
	/// Loads one board's stats without its deck. A negative level uses the board's stored level
	/// row; otherwise the given level's row is used, e.g. CreateBoard("Board00", 3) returns level 3
	/// stats while currExp still comes from the board list. The five deck slots start empty, and
	/// InitDeck runs on the result.
	/// </summary>
	public override Board CreateBoard( string boardNo = "Board00", int level = -1) {
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		Board newBoard = new Board();

		string sql =
			"select t2.BoardNo, t3.BoardLevel, t2.Experience, t2.Name, t2.Description, t2.Usable, t3.MaxExp, " +
			"t3.MaxMana, t3.StartMana, t3.ManaRecovery, t3.AvailableCoin, t2.ObjectId ";
		// With an explicit level, the condition on t3.BoardLevel sits in the where clause. A level
		// with no row therefore returns no row at all, and the board keeps its default fields.
		if( level < 0 )
			sql += "from TB_Local_BoardList t2 " +
				"left outer join TB_Local_BoardLevelInfo t3 on t2.BoardNo = t3.BoardNo and t2.BoardLevel = t3.BoardLevel " +
				"where t2.BoardNo = '" + boardNo + "';";
		else
			sql += "from TB_Local_BoardList t2 " +
				"left outer join TB_Local_BoardLevelInfo t3 on t2.BoardNo = t3.BoardNo " +
				"where t2.BoardNo = '" + boardNo + "' and t3.BoardLevel = " + level + ";";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				// boardNo is set only when a row was found.
				newBoard.boardNo = boardNo;
				newBoard.level = reader.GetInt32( 1 );
				newBoard.currExp = reader.GetInt32( 2 );
				newBoard.boardName = LocalizationManager.instance.GetText( reader.GetValue( 3 ).ToString() );
				newBoard.description = LocalizationManager.instance.GetText( reader.GetValue( 4 ).ToString() );
				newBoard.isUsable = (reader.GetValue( 5 ).ToString() == "Y" ? true : false);
				newBoard.maxExp = reader.GetInt32( 6 );
				newBoard.maxMana = reader.GetInt32( 7 );
				newBoard.startMana = reader.GetInt32( 8 );
				newBoard.manaRecovery = reader.GetFloat( 9 );
				newBoard.availableCoin = reader.GetInt32( 10 );
				newBoard.objectId = reader.GetValue( 11 ).ToString();
				newBoard.unitDeckNos = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			// On failure, a new Board is returned without InitDeck.
			return new Board();
		}
		newBoard.InitDeck();

		return newBoard;
	}

	/// <summary>
	/// Returns a scene's lines in SpeakOrder. Names and content go through localization; character
	/// type and object id come from the character list and print as empty for a speaker missing
	/// there.
	/// </summary>
	public override List<Speech> GetSceneTalk( string sceneNo ) {
		List<Speech> sceneTalk = new List<Speech>();
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.SpeakOrder, t1.CharacterName, t1.Content, t2.Type, t2.ObjectId " +
			"from TB_Local_ScenarioList t1 " +
			"left outer join TB_Local_CharacterList t2 on t1.CharacterName = t2.CharacterName " +
			"where t1.SceneNo = '" +  sceneNo + "' order by t1.SpeakOrder asc;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				Speech speech = new Speech();
				speech.sceneNo = sceneNo;
				speech.sceneOrder = reader.GetInt32( 0 );
				speech.characterName = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
				speech.content = LocalizationManager.instance.GetText( reader.GetValue( 2 ).ToString() );
				speech.characterType = reader.GetValue( 3 ).ToString();
				speech.characterObjectId = reader.GetValue( 4 ).ToString();
				sceneTalk.Add( speech );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new List<Speech>();
		}

		return sceneTalk;
	}

	/// <summary>
	/// Builds regions from rows sorted by StartStageOrder, RegionNo and StageOrder. All rows of a
	/// region share its StartStageOrder, so they arrive together and one pass can group them. A
	/// region's stages are the StageNos whose StageOrder is at least StartStageOrder, in stage
	/// order. Reading a region also pushes its clear order and last clear time into User.instance
	/// through SetClearStage.
	/// </summary>
	public override List<Region> GetRegionsAll() {
		List<Region> regionList = new List<Region>();
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.RegionNo, t1.Difficulty, t1.RegionName, t1.ElementType, t1.StageCount, t1.StartStageOrder, " +
			"t2.StageNo, t1.ClearStageOrder, t1.LastClearTime, t1.Description " +
			"from TB_Local_RegionList t1 " +
			"left outer join TB_Local_StageList t2 on t1.RegionNo = t2.RegionNo and t1.StartStageOrder <= t2.StageOrder " +
			"order by t1.StartStageOrder, t1.RegionNo, t2.StageOrder;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			string regionNo = string.Empty;
			// A placeholder that is added only after a real region header has replaced it.
			Region region = new Region( string.Empty );
			while( reader.Read() ) {
				string currNo = reader.GetValue( 0 ).ToString();
				// A change of RegionNo closes the previous region and starts a new one from this
				// row's header columns. Example: rows R1/S1, R1/S2 and R2/S5 give R1 with [S1, S2]
				// and R2 with [S5].
				if( regionNo != currNo ) {
					if( regionNo != string.Empty )	regionList.Add( region );

					region = new Region( string.Empty );
					region.regionNo = currNo;
					region.difficulty = reader.GetInt32( 1 );
					region.name = LocalizationManager.instance.GetText( reader.GetValue( 2 ).ToString() );
					region.type = Commons.GetElementType( reader.GetValue( 3 ).ToString() );
					region.stageCount = reader.GetInt32( 4 );
					region.startStageOrder = reader.GetInt32( 5 );
					User.instance.SetClearStage( region.regionNo, reader.GetInt32( 7 ), reader.GetValue( 8 ).ToString(), false );
					region.desc = LocalizationManager.instance.GetText( reader.GetValue( 9 ).ToString() );
					region.stages = new List<string>();
					regionNo = currNo;
				}
				// A region with no matching stage still has one joined row, so its list holds a
				// single empty string.
				region.stages.Add( reader.GetValue( 6 ).ToString() );
			}
			// Adds the last region, which no later change of header would flush.
			if( regionNo != string.Empty ) regionList.Add( region );

			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			// A failure discards every region read so far.
			return new List<Region>();
		}

		return regionList;
	}

	/// <summary>
	/// Replaces a stage's frame rows: all rows for the stage are deleted, then each StageFrame is
	/// written column by column. Column j becomes one row with FrameId j, holding the j-th id of
	/// each of the three lines. A frame ends at the first column where no line has a non-empty id.
	/// Example: lines [A, B], [C] and [] give rows (0, A, C, '') and (1, B, '', '').
	/// </summary>
	public override void UpdateStage( Stage stage ) {
		DbAccess dbAccess = DbAccess.instance;

		string sql =
			"delete from TB_Local_StageFrame where StageNo = '" + stage.stageNo + "';";
		string insertQry =
			"insert into TB_Local_StageFrame (FrameId, StageNo, TimeFrame, FirstLineUnit, SecondLineUnit, ThirdLineUnit) ";

		try {
			dbAccess.ExecuteQuery( sql );

			string frameTime = string.Empty;
			string firstLineUnit = string.Empty;
			string secondLineUnit = string.Empty;
			string thirdLineUnit = string.Empty;
			for( int i = 0; i < stage.unitFrameList.Count; ++i ) {
				StageFrame stageFrame = stage.unitFrameList[i];
				frameTime = stageFrame.frameTime.ToString();
				int existFramesInColumn = 1;
				int j = 0;
				// Starting at 1 forces the first column to be examined; the loop then continues
				// only while the previous column wrote something.
				while( existFramesInColumn > 0 ) {
					existFramesInColumn = 0;
					// A line shorter than j writes no unit in this column.
					firstLineUnit = secondLineUnit = thirdLineUnit = string.Empty;
					if( stage.unitFrameList[i].firstLineUnitIds.Count > j ) {
						firstLineUnit = stage.unitFrameList[i].firstLineUnitIds[j];
						if( !string.IsNullOrEmpty( firstLineUnit ) )	++existFramesInColumn;
					}
					if( stage.unitFrameList[i].secondLineUnitIds.Count > j ) {
						secondLineUnit = stage.unitFrameList[i].secondLineUnitIds[j];
						if( !string.IsNullOrEmpty( secondLineUnit ) )	++existFramesInColumn;
					}
					if( stage.unitFrameList[i].thirdLineUnitIds.Count > j ) {
						thirdLineUnit = stage.unitFrameList[i].thirdLineUnitIds[j];
						if( !string.IsNullOrEmpty( thirdLineUnit ) )	++existFramesInColumn;
					}
					// A column whose three ids are all empty writes nothing and ends this frame,
					// so ids after a fully empty column are not stored.
					if( existFramesInColumn > 0 ) {
						sql = insertQry +
							"values (" + j + ",'" + stage.stageNo + "', " + frameTime + ", '" + firstLineUnit + "', " +
							"'" + secondLineUnit + "', '" + thirdLineUnit + "');";
						dbAccess.ExecuteQuery( sql );
					}
					++j;
				}
			}

			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		return;
	}

	/// <summary>
	/// Stores a region's clear order and last clear time, the values that GetRegionsAll and the
	/// stage loaders pass to User.SetClearStage.
	/// </summary>
	public override void UpdateClearStage( string regionNo, int clearOrder, string clearTimeStr ) {
		DbAccess dbAccess = DbAccess.instance;

		string sql =
			"update TB_Local_RegionList set " +
			"ClearStageOrder = " + clearOrder + ", " +
			"LastClearTime = '" + clearTimeStr + "' " +
			"where RegionNo = '" + regionNo + "';";

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		return;
	}

	/// <summary>
	/// Loads through LoadStageData, so an unknown stage number yields the default stage instead.
	/// </summary>
	public override Stage GetStage( string stageNo ) {
		Stage stage = LoadStageData( stageNo );
		return stage;
	}

	public override void SetCurrentStage( Stage stage ) {
		// Only the stage number is remembered, in PlayerPrefs under CurrentStageNo.
		PlayerPrefs.SetString( "CurrentStageNo", stage.stageNo );
		return;
	}

	/// <summary>
	/// Reads the remembered stage number. When the key is missing or empty, it falls back to
	/// GAMEManager.defaultStageNo and writes that default back.
	/// </summary>
	public override Stage GetCurrentStage() {
		string currStageNo = PlayerPrefs.GetString( "CurrentStageNo", GAMEManager.instance.defaultStageNo );
		if( string.IsNullOrEmpty( currStageNo ) ) {
			currStageNo = GAMEManager.instance.defaultStageNo;
			PlayerPrefs.SetString( "CurrentStageNo", currStageNo );
		}

		Stage currStage = LoadStageData( currStageNo );
		// SetCurrentStage stores currStage.stageNo, which is the default number unless
		// LoadStageData had to fall back.
		if( currStageNo == GAMEManager.instance.defaultStageNo )	SetCurrentStage( currStage );

		return currStage;
	}

	public override Stage GetNextStage( Stage currStage ) {
		// An empty or unknown nextStageNo ends in LoadStageData's fallback to the default stage.
		return LoadStageData( currStage.nextStageNo );
	}

	/// <summary>
	/// Finds the stage whose NextStageNo is the given stage's number and loads it with its frames,
	/// but without StartBossTime or mission ids. With no such stage, the default stage is returned;
	/// a failure returns an empty Stage.
	/// </summary>
	public override Stage GetPrevStage( Stage currStage ) {
		// Fills the pack cache first. Once that load has succeeded, the GetItemPack call inside
		// the row read finds the cache loaded and runs no query of its own.
		LoadItemPacksAll();
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		Stage prevStage = new Stage();
		// The link back to the starting stage is known before the query, so it is set directly.
		prevStage.nextStageNo = currStage.stageNo;

		// The column order differs from LoadStageData: StageNo takes index 2 and StartBossTime is
		// absent, so indexes from 13 on are one lower than there.
		string sql =
			"select t1.StageName, t1.StageLevel, t1.StageNo, t2.ElementType, t1.BossNo, t1.MaxFrameTime, " +
			"t1.BGObjectId, t1.BGOffset, t2.RegionNo, t2.RegionName, t2.StageCount, t1.StageOrder, t1.MaxPlayTime, " +
			"t2.Difficulty, t1.OldChestRate, t1.SolidChestRate, t1.ShowyChestRate, t1.ShineChestRate, t1.ClearExp, " +
			"t2.StartStageOrder, t2.ClearStageOrder, t2.LastClearTime, t2.Description, t1.EnableLevel, t1.InitCost, " +
			"t1.RewardPack, t1.ClearDescription, t1.EnemyMode " +
			"from TB_Local_StageList t1 left outer join TB_Local_RegionList t2 on t1.RegionNo = t2.RegionNo " +
			"where NextStageNo = '" + currStage.stageNo + "';";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				prevStage.region = new Region( string.Empty );
				prevStage.stageName = LocalizationManager.instance.GetText( reader.GetValue( 0 ).ToString() );
				prevStage.stageLevel = reader.GetInt32( 1 );
				prevStage.stageNo = reader.GetValue( 2 ).ToString();
				prevStage.region.type = Commons.GetElementType( reader.GetValue( 3 ).ToString() );
				prevStage.bossNo = reader.GetValue( 4 ).ToString();
				prevStage.maxStageFrame = reader.GetFloat( 5 );
				prevStage.bgObjectName = reader.GetValue( 6 ).ToString();
				prevStage.bgOffset = reader.GetFloat( 7 );
				prevStage.region.regionNo = reader.GetValue( 8 ).ToString();
				prevStage.region.name = LocalizationManager.instance.GetText( reader.GetValue( 9 ).ToString() );
				prevStage.region.stageCount = reader.GetInt32( 10 );
				prevStage.stageOrder = reader.GetInt32( 11 );
				prevStage.maxPlayTime = reader.GetFloat( 12 );
				prevStage.region.difficulty = reader.GetInt32( 13 );
				// Slot 0 of chestRates is fixed at 0; slots 1 to 4 take the Old, Solid, Showy and
				// Shine rates.
				prevStage.chestRates = new float[5];
				prevStage.chestRates[ 0 ] = 0.0f;
				prevStage.chestRates[ 1 ] = reader.GetFloat( 14 );
				prevStage.chestRates[ 2 ] = reader.GetFloat( 15 );
				prevStage.chestRates[ 3 ] = reader.GetFloat( 16 );
				prevStage.chestRates[ 4 ] = reader.GetFloat( 17 );
				prevStage.clearExp = reader.GetInt32( 18 );
				prevStage.region.startStageOrder = reader.GetInt32( 19 );
				User.instance.SetClearStage( prevStage.region.regionNo, reader.GetInt32( 20 ), reader.GetValue( 21 ).ToString(), false );
				prevStage.region.desc = LocalizationManager.instance.GetText( reader.GetValue( 22 ).ToString() );
				prevStage.enableMinLevel = reader.GetInt32( 23 );
				prevStage.initCost = reader.GetInt32( 24 );
				prevStage.rewardPack = GetItemPack( reader.GetValue( 25 ).ToString() );
				prevStage.clearDescription = LocalizationManager.instance.GetText( reader.GetValue( 26 ).ToString() );
				prevStage.enemyMode = Commons.GetEnemyMode( reader.GetValue( 27 ).ToString() );
			}
			else {
				dbAccess.CloseSqlConnection( false );
				// The connection is closed before GetStage runs its own queries.
				return GetStage( GAMEManager.instance.defaultStageNo );
			}

			sql =
				"select TimeFrame, FirstLineUnit, secondLineUnit, ThirdLineUnit from TB_Local_StageFrame " +
				"where StageNo = '" + prevStage.stageNo + "' order by TimeFrame;";

			reader = dbAccess.ExecuteQuery( sql );
			prevStage.unitFrameList = new List<StageFrame>();
			prevStage.existMonsters = new List<string>();
			while( reader.Read() ) {
				float currTime = reader.GetFloat( 0 );

				// Rows sharing a TimeFrame merge into one StageFrame: once a frame exists, a row
				// whose time equals the last frame's time is added to that frame instead of
				// starting a new one.
				int i = prevStage.unitFrameList.Count;
				StageFrame stageFrame;
				if( i > 0 ) {
					if( prevStage.unitFrameList[i-1].frameTime == currTime ) {
						--i;
						stageFrame = prevStage.unitFrameList[i];
					} else {
						prevStage.unitFrameList.Add( new StageFrame() );
						stageFrame = prevStage.unitFrameList[i];
						stageFrame.firstLineUnitIds = new List<string>();
						stageFrame.secondLineUnitIds = new List<string>();
						stageFrame.thirdLineUnitIds = new List<string>();
						stageFrame.frameTime = currTime;
					}
				} else {
					prevStage.unitFrameList.Add( new StageFrame() );
					stageFrame = prevStage.unitFrameList[i];
					stageFrame.firstLineUnitIds = new List<string>();
					stageFrame.secondLineUnitIds = new List<string>();
					stageFrame.thirdLineUnitIds = new List<string>();
					stageFrame.frameTime = currTime;
				}
				// Collects the distinct non-empty unit ids of all three lines across the whole
				// stage, in the order they are first seen.
				for( int j = 1; j < 4; ++ j ) {
					string unitNo = reader.GetValue( j ).ToString();
					if(
						!string.IsNullOrEmpty( unitNo ) &&
						!prevStage.existMonsters.Contains( unitNo )
					) {
						prevStage.existMonsters.Add( unitNo );
					}
				}
				// Every row adds one entry to each line, empty ids included, so the three lists of
				// a frame stay the same length.
				stageFrame.firstLineUnitIds.Add( reader.GetValue( 1 ).ToString() );
				stageFrame.secondLineUnitIds.Add( reader.GetValue( 2 ).ToString() );
				stageFrame.thirdLineUnitIds.Add( reader.GetValue( 3 ).ToString() );
				prevStage.unitFrameList[i] = stageFrame;
			}

			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new Stage();
		}

		return prevStage;
	}

	/// <summary>
	/// Runs three queries for one stage: the stage row joined with its region, the frame rows
	/// ordered by TimeFrame, and the mission object ids. A missing stage row makes it return
	/// GetStage of the default stage; a failure returns an empty Stage.
	/// </summary>
	private Stage LoadStageData( string stageNo ) {
		LoadItemPacksAll();
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		bool stageIsExist = false;
		Stage stage = new Stage();
		stage.stageNo = stageNo;
		string regionSql =
			"select t1.StageName, t1.StageLevel, t1.NextStageNo, t2.ElementType, t1.BossNo, t1.MaxFrameTime, " +
			"t1.BGObjectId, t1.BGOffset, t2.RegionNo, t2.RegionName, t2.StageCount, t1.StageOrder, t1.MaxPlayTime, " +
			"t1.StartBossTime, t2.Difficulty, t1.OldChestRate, t1.SolidChestRate, t1.ShowyChestRate, t1.ShineChestRate, " +
			"t1.ClearExp, t2.StartStageOrder, t2.ClearStageOrder, t2.LastClearTime, t2.Description, t1.EnableLevel, " +
			"t1.InitCost, t1.RewardPack, t1.ClearDescription, t1.EnemyMode " +
			"from TB_Local_StageList t1 left outer join TB_Local_RegionList t2 on t1.RegionNo = t2.RegionNo " +
			"where StageNo = '" + stageNo + "';";
		string frameSql =
			"select TimeFrame, FirstLineUnit, secondLineUnit, ThirdLineUnit from TB_Local_StageFrame " +
			"where StageNo = '" + stageNo + "' order by TimeFrame;";
		string missionSql =
			"select MissionObjectId from TB_Local_MissionInfo " +
			"where StageNo = '" + stageNo + "';";

		try {
			reader = dbAccess.ExecuteQuery( regionSql );
			if( reader.Read() ) {
				stage.stageName = LocalizationManager.instance.GetText( reader.GetValue( 0 ).ToString() );
				stage.stageLevel = reader.GetInt32( 1 );
				stage.nextStageNo = reader.GetValue( 2 ).ToString();
				// The region is filled in place on stage.region rather than created here.
				stage.region.type = Commons.GetElementType( reader.GetValue( 3 ).ToString() );
				stage.bossNo = reader.GetValue( 4 ).ToString();
				stage.maxStageFrame = reader.GetFloat( 5 );
				stage.bgObjectName = reader.GetValue( 6 ).ToString();
				stage.bgOffset = reader.GetFloat( 7 );
				stage.region.regionNo = reader.GetValue( 8 ).ToString();
				stage.region.name = LocalizationManager.instance.GetText( reader.GetValue( 9 ).ToString() );
				stage.region.stageCount = reader.GetInt32( 10 );
				stage.stageOrder = reader.GetInt32( 11 );
				stage.maxPlayTime = reader.GetFloat( 12 );
				stage.startBossTime = reader.GetFloat( 13 );
				stage.region.difficulty = reader.GetInt32( 14 );
				stage.chestRates = new float[5];
				stage.chestRates[ 0 ] = 0.0f;
				stage.chestRates[ 1 ] = reader.GetFloat( 15 );
				stage.chestRates[ 2 ] = reader.GetFloat( 16 );
				stage.chestRates[ 3 ] = reader.GetFloat( 17 );
				stage.chestRates[ 4 ] = reader.GetFloat( 18 );
				stage.clearExp = reader.GetInt32( 19 );
				stage.region.startStageOrder = reader.GetInt32( 20 );
				User.instance.SetClearStage( stage.region.regionNo, reader.GetInt32( 21 ), reader.GetValue( 22 ).ToString(), false );
				stage.region.desc = LocalizationManager.instance.GetText( reader.GetValue( 23 ).ToString() );
				stage.enableMinLevel = reader.GetInt32( 24 );
				stage.initCost = reader.GetInt32( 25 );
				stage.rewardPack = GetItemPack( reader.GetValue( 26 ).ToString() );
				stage.clearDescription = LocalizationManager.instance.GetText( reader.GetValue( 27 ).ToString() );
				stage.enemyMode = Commons.GetEnemyMode( reader.GetValue( 28 ).ToString() );
				stageIsExist = true;
			}

			// Rows are sorted by TimeFrame only. Frames with the same time are therefore adjacent,
			// which the merge below needs, but rows within one time are not sorted by FrameId.
			// Example: rows (0, A, B, C), (0, D, '', '') and (2.5, E, '', '') give two frames, the
			// first with lines [A, D], [B, ''] and [C, ''].
			reader = dbAccess.ExecuteQuery( frameSql );
			stage.unitFrameList = new List<StageFrame>();
			stage.existMonsters = new List<string>();
			while( reader.Read() ) {
				float currTime = reader.GetFloat( 0 );

				int i = stage.unitFrameList.Count;
				StageFrame stageFrame;
				// The same merge rule as in GetPrevStage: a row with the last frame's time joins
				// that frame.
				if( i > 0 ) {
					if( stage.unitFrameList[i-1].frameTime == currTime ) {
						--i;
						stageFrame = stage.unitFrameList[i];
					} else {
						stage.unitFrameList.Add( new StageFrame() );
						stageFrame = stage.unitFrameList[i];
						stageFrame.firstLineUnitIds = new List<string>();
						stageFrame.secondLineUnitIds = new List<string>();
						stageFrame.thirdLineUnitIds = new List<string>();
						stageFrame.frameTime = currTime;
					}
				} else {
					stage.unitFrameList.Add( new StageFrame() );
					stageFrame = stage.unitFrameList[i];
					stageFrame.firstLineUnitIds = new List<string>();
					stageFrame.secondLineUnitIds = new List<string>();
					stageFrame.thirdLineUnitIds = new List<string>();
					stageFrame.frameTime = currTime;
				}
				for( int j = 1; j < 4; ++j ) {
					string unitNo = reader.GetValue( j ).ToString();
					if(
						!string.IsNullOrEmpty( unitNo ) &&
						!stage.existMonsters.Contains( unitNo )
					) {
						stage.existMonsters.Add( unitNo );
					}
				}
				stageFrame.firstLineUnitIds.Add( reader.GetValue( 1 ).ToString() );
				stageFrame.secondLineUnitIds.Add( reader.GetValue( 2 ).ToString() );
				stageFrame.thirdLineUnitIds.Add( reader.GetValue( 3 ).ToString() );
				stage.unitFrameList[i] = stageFrame;
			}

			// Mission ids are kept as strings; GetMissionByStage turns them into Mission objects.
			reader = dbAccess.ExecuteQuery( missionSql );
			stage.missionIdList = new List<string>();
			while( reader.Read() ) {
				stage.missionIdList.Add( reader.GetValue( 0 ).ToString() );
			}

			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new Stage();
		}

		// The frame and mission reads above still run for a missing stage, and their results are
		// discarded with it.
		if( stageIsExist )	return stage;
		else				return GetStage( GAMEManager.instance.defaultStageNo );
	}

	/// <summary>
	/// Turns the board's cached deck numbers into coins, one per slot. Filled slots go through
	/// GetCoin and so share the cached coin objects; empty slots get a new blank Coin. The board's
	/// number must be a key of cachedDeckList, because the dictionary indexer throws for a missing
	/// key and this code runs outside any try.
	/// </summary>
	public override Coin[] GetDeckUnitCoins( Board board = null ) {
		LoadDeckInfo();
		if( board == null ) board = Board.currBoard;

		Coin[] coins = new Coin[Board.maxTotalUnitCoinCount];
		string[] deckNos = cachedDeckList[ board.boardNo ];
		for( int i = 0; i < Board.maxTotalUnitCoinCount; ++i ) {
			if( !string.IsNullOrEmpty( deckNos[i] ) )	coins[i] = GetCoin( deckNos[i] );
			else										coins[i] = new Coin();
		}

		return coins;
	}

	/// <summary>
	/// Pads the deck to Board.maxTotalUnitCoinCount with empty strings and drops coins beyond it,
	/// e.g. three coins with five slots give [c0, c1, c2, '', '']. The cache is replaced before the
	/// write, so it holds the new deck even if the update fails.
	/// </summary>
	public override void SetDeckCoins( Coin[] coins, Board board ) {
		LoadDeckInfo();

		if( board == null ) board = Board.currBoard;
		string[] coinNos = new string[Board.maxTotalUnitCoinCount];

		for( int i = 0;  i < Board.maxTotalUnitCoinCount; ++i ) {
			if( i < coins.Length )		coinNos[i] = coins[i].coinNo;
			else						coinNos[i] = string.Empty;
		}

		cachedDeckList[ board.boardNo ] = coinNos;

		DbAccess dbAccess = DbAccess.instance;

		// The statement reads slots 0 to 4, matching the four unit columns plus LegendCoin.
		string sql =
			"update TB_Local_DeckInfo set " +
			"UnitCoin1 = '" + coinNos[0] + "', UnitCoin2 = '" + coinNos[1] + "', UnitCoin3 = '" + coinNos[2] + "', " +
			"UnitCoin4 = '" + coinNos[3] + "', " +
			"LegendCoin = '" + coinNos[4] + "' where DeckNo = '" + board.boardNo + "';";

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		return;
	}

	/// <summary>
	/// Reads every deck row into cachedDeckList once. The select returns five coin columns after
	/// DeckNo, and column i+1 fills slot i.
	/// </summary>
	private void LoadDeckInfo() {
		if( deckIsLoaded )	return;

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.DeckNo, t1.UnitCoin1, t1.UnitCoin2, t1.UnitCoin3, t1.UnitCoin4, t1.LegendCoin " +
			"from TB_Local_DeckInfo t1;";

		cachedDeckList.Clear();
		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				string deckNo = reader.GetValue( 0 ).ToString();
				string[] coinNos = new string[Board.maxTotalUnitCoinCount];
				for( int i = 0; i < Board.maxTotalUnitCoinCount; ++i )	coinNos[i] = reader.GetValue( i+1 ).ToString();

				// A repeated DeckNo keeps the later row.
				if( !cachedDeckList.ContainsKey( deckNo ) ) cachedDeckList.Add( deckNo, coinNos );
				else										cachedDeckList[deckNo] = coinNos;
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}
		deckIsLoaded = true;
	}

	/// <summary>
	/// Copies the counts into the cached coin first, so objects handed out by the coin getters
	/// change even when the database write fails.
	/// </summary>
	public override void UpdateCoinInfo( Coin coin ) {
		if( cachedCoinList.ContainsKey( coin.coinNo ) ) {
			Coin cachedCoin = cachedCoinList[coin.coinNo];
			cachedCoin.haveCount = coin.haveCount;
			cachedCoin.totalCount = coin.totalCount;
		}

		DbAccess dbAccess = DbAccess.instance;
		string sql = 
			"update TB_Local_CoinList set " +
			"Count = " + coin.haveCount + ", " +
			"TotalCount = " + coin.totalCount + " " +
			"where CoinNo = '" + coin.coinNo + "';";

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		return;
	}

	/// <summary>
	/// Loads units and magic first, so the GetUnit and GetMagic calls for each row are answered
	/// from their caches. Coins are read in CoinNo order, each with its rank's extraction info. A
	/// coin already cached is not replaced, and the returned list then holds a fresh object for it,
	/// so changes to list entries do not reach cachedCoinList.
	/// </summary>
	public override List<Coin> GetCoinAll() {
		GetUnitAll();
		GetMagicAll();

		List<Coin> coinList = new List<Coin>();
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.CoinNo, t1.Name, t1.Count, t1.Kind, t1.HeadSideNo, t1.TailSideNo, t1.Rank, t1.ManaCost, t1.TotalCount, " +
			"t2.ExtractItem, t2.ExtractMinCount, t2.ExtractMaxCount, t2.ElementRate, t2.LightElementRate " +
			"from TB_Local_CoinList t1 left outer join TB_Local_CoinInfo t2 on t1.Rank = t2.CoinRank order by t1.CoinNo;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				Coin coin = new Coin();
				coin.coinNo = reader.GetValue( 0 ).ToString();
				coin.coinName = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
				coin.haveCount = reader.GetInt32( 2 );
				coin.kind = Commons.GetCoinKind( reader.GetValue( 3 ).ToString() );
				// Unit coins get a head and a tail unit side; magic coins get one side from
				// HeadSideNo. Any other kind leaves sides null.
				if( coin.kind == CoinKind.Unit ) {
					coin.sides = new CoinSide[2];
					coin.sides[0] = GetUnit( reader.GetValue( 4 ).ToString() );
					coin.sides[1] = GetUnit( reader.GetValue( 5 ).ToString() );
				} else if( coin.kind == CoinKind.Magic ) {
					coin.sides = new CoinSide[1];
					coin.sides[0] = GetMagic( reader.GetValue( 4 ).ToString() );
				}
				coin.rank = Commons.GetCoinRank( reader.GetValue( 6 ).ToString() );
				coin.manaCost = reader.GetInt32( 7 );
				coin.totalCount = reader.GetInt64( 8 );
				coin.extItemNo = reader.GetValue( 9 ).ToString();
				coin.extMinCount = reader.GetInt32( 10 );
				coin.extMaxCount = reader.GetInt32( 11 );
				coin.extElemRate = reader.GetFloat( 12 );
				coin.extLightRate = reader.GetFloat( 13 );

				if( !cachedCoinList.ContainsKey( coin.coinNo ) )	cachedCoinList.Add( coin.coinNo, coin );

				coinList.Add( coin );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return coinList;
		}

		return coinList;
	}

	/// <summary>
	/// Works like GetCoin, but the two unit sides come from the units argument, which needs at
	/// least two entries for a unit coin. The result is not cached, and a magic coin built here has
	/// null sides.
	/// </summary>
	public override Coin CreateUnitCoin( string coinNo, Unit[] units ) {
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		Coin newCoin = new Coin();
		newCoin.coinNo = coinNo;

		string sql =
			"select t1.Name, t1.Count, t1.Kind, t1.HeadSideNo, t1.TailSideNo, t1.Rank, t1.ManaCost, t1.TotalCount, " +
			"t2.ExtractItem, t2.ExtractMinCount, t2.ExtractMaxCount, t2.ElementRate, t2.LightElementRate " +
			"from TB_Local_CoinList t1 left outer join TB_Local_CoinInfo t2 on t1.Rank = t2.CoinRank where t1.CoinNo = '" + coinNo + "';";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				newCoin.coinName = LocalizationManager.instance.GetText( reader.GetValue( 0 ).ToString() );
				newCoin.haveCount = reader.GetInt32( 1 );
				newCoin.kind = Commons.GetCoinKind( reader.GetValue( 2 ).ToString() );
				if( newCoin.kind == CoinKind.Unit ) {
					newCoin.sides = new CoinSide[2];
					newCoin.sides[0] = units[0];
					newCoin.sides[1] = units[1];
				}
				newCoin.rank = Commons.GetCoinRank( reader.GetValue( 5 ).ToString() );
				newCoin.manaCost = reader.GetInt32( 6 );
				newCoin.totalCount = reader.GetInt64( 7 );
				newCoin.extItemNo = reader.GetValue( 8 ).ToString();
				newCoin.extMinCount = reader.GetInt32( 9 );
				newCoin.extMaxCount = reader.GetInt32( 10 );
				newCoin.extElemRate = reader.GetFloat( 11 );
				newCoin.extLightRate = reader.GetFloat( 12 );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new Coin();
		}

		return newCoin;
	}

	/// <summary>
	/// Returns the cached coin when there is one; otherwise reads the row and caches the result
	/// even when no row exists, so an unknown number later returns the same bare Coin without a
	/// query.
	/// </summary>
	public override Coin GetCoin( string coinNo ) {
		if( cachedCoinList.ContainsKey( coinNo ) )	return cachedCoinList[ coinNo ];

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		Coin coin = new Coin();
		coin.coinNo = coinNo;

		string sql =
			"select t1.Name, t1.Count, t1.Kind, t1.HeadSideNo, t1.TailSideNo, t1.Rank, t1.ManaCost, t1.TotalCount, " +
			"t2.ExtractItem, t2.ExtractMinCount, t2.ExtractMaxCount, t2.ElementRate, t2.LightElementRate " +
			"from TB_Local_CoinList t1 left outer join TB_Local_CoinInfo t2 on t1.Rank = t2.CoinRank where t1.CoinNo = '" + coinNo + "';";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				coin.coinName = LocalizationManager.instance.GetText( reader.GetValue( 0 ).ToString() );
				coin.haveCount = reader.GetInt32( 1 );
				coin.kind = Commons.GetCoinKind( reader.GetValue( 2 ).ToString() );
				if( coin.kind == CoinKind.Unit ) {
					coin.sides = new CoinSide[2];
					coin.sides[0] = GetUnit( reader.GetValue( 3 ).ToString() );
					coin.sides[1] = GetUnit( reader.GetValue( 4 ).ToString() );
				} else if( coin.kind == CoinKind.Magic ) {
					coin.sides = new CoinSide[1];
					coin.sides[0] = GetMagic( reader.GetValue( 3 ).ToString() );
				}
				coin.rank = Commons.GetCoinRank( reader.GetValue( 5 ).ToString() );
				coin.manaCost = reader.GetInt32( 6 );
				coin.totalCount = reader.GetInt64( 7 );
				coin.extItemNo = reader.GetValue( 8 ).ToString();
				coin.extMinCount = reader.GetInt32( 9 );
				coin.extMaxCount = reader.GetInt32( 10 );
				coin.extElemRate = reader.GetFloat( 11 );
				coin.extLightRate = reader.GetFloat( 12 );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new Coin();
		}
		cachedCoinList.Add( coin.coinNo, coin );

		return coin;
	}

	/// <summary>
	/// Searches the cache for a magic coin whose first side has this magic's number before querying
	/// by HeadSideNo. A coin found by the query gets the passed magic object as its side.
	/// </summary>
	public override Coin GetCoinByMagic( Magic magic ) {
		foreach( KeyValuePair<string, Coin> pair in cachedCoinList ) {
			if( pair.Value.kind == CoinKind.Magic && pair.Value.sides[0].no == magic.no )	return pair.Value;
		}

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		Coin coin = new Coin();
		coin.kind = CoinKind.Magic;

		string sql =
			"select t1.CoinNo, t1.Name, t1.Count, t1.Rank, t1.ManaCost, t1.TotalCount " +
			"from TB_Local_CoinList t1 where t1.Kind = 'Magic' and t1.HeadSideNo = '" + magic.no + "';";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				coin.coinNo = reader.GetValue( 0 ).ToString();
				coin.coinName = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
				coin.haveCount = reader.GetInt32( 2 );
				coin.sides = new CoinSide[1];
				coin.sides[0] = magic;
				coin.rank = Commons.GetCoinRank( reader.GetValue( 3 ).ToString() );
				coin.manaCost = reader.GetInt32( 4 );
				coin.totalCount = reader.GetInt64( 5 );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new Coin();
		}
		// A missing row leaves sides null and is not cached.
		if( coin.sides != null )	cachedCoinList.Add( coin.coinNo, coin );

		return coin;
	}

	/// <summary>
	/// Lists coins that use the unit on either face, most owned first. Cached coins are reused and
	/// new ones are cached; extraction info comes from the coin rank table, as in GetCoin.
	/// </summary>
	public override List<Coin> GetCoinsByUnit( Unit unit ) {
		List<Coin> coins = new List<Coin>();

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.CoinNo, t1.Name, t1.Count, t1.Rank, t1.ManaCost, t1.HeadSideNo, t1.TailSideNo, t1.TotalCount, " +
			"t2.ExtractItem, t2.ExtractMinCount, t2.ExtractMaxCount, t2.ElementRate, t2.LightElementRate " +
			"from TB_Local_CoinList t1 left outer join TB_Local_CoinInfo t2 on t1.Rank = t2.CoinRank " +
			"where t1.HeadSideNo = '" + unit.no + "' or t1.TailSideNo = '" + unit.no + "' order by t1.Count desc;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				string coinNo = reader.GetValue( 0 ).ToString();
				if( cachedCoinList.ContainsKey( coinNo ) ) {
					coins.Add( cachedCoinList[coinNo] );
					continue;
				}

				Coin coin = new Coin();
				coin.kind = CoinKind.Unit;
				coin.coinNo = coinNo;
				coin.coinName = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
				coin.haveCount = reader.GetInt32( 2 );
				coin.sides = new CoinSide[2];
				coin.sides[0] = GetUnit( reader.GetValue( 5 ).ToString() );
				coin.sides[1] = GetUnit( reader.GetValue( 6 ).ToString() );
				coin.rank = Commons.GetCoinRank( reader.GetValue( 3 ).ToString() );
				coin.manaCost = reader.GetInt32( 4 );
				coin.totalCount = reader.GetInt64( 7 );
				coin.extItemNo = reader.GetValue( 8 ).ToString();
				coin.extMinCount = reader.GetInt32( 9 );
				coin.extMaxCount = reader.GetInt32( 10 );
				coin.extElemRate = reader.GetFloat( 11 );
				coin.extLightRate = reader.GetFloat( 12 );

				coins.Add( coin );
				cachedCoinList.Add( coin.coinNo, coin );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new List<Coin>();
		}

		return coins;
	}

	/// <summary>
	/// Draws up to count random unit coins of one rank. Undefined or None skips the element filter;
	/// any other type keeps coins with a unit of that type on either face. The join can match one
	/// coin twice when both faces qualify, and distinct collapses those rows. Fewer than count
	/// coins come back when fewer match.
	/// </summary>
	public override List<Coin> GetRandomCoins( CoinRank rank, ElementType type, int count = 1 ) {
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select distinct t1.CoinNo, t1.Name, t1.Count, t1.Rank, t1.ManaCost, t1.HeadSideNo, t1.TailSideNo, t1.TotalCount, " +
			"t3.ExtractItem, t3.ExtractMinCount, t3.ExtractMaxCount, t3.ElementRate, t3.LightElementRate " +
			"from TB_Local_CoinList t1 " +
			"left outer join TB_Local_UnitList t2 on t1.HeadSideNo = t2.UnitNo or t1.TailSideNo = t2.UnitNo " +
			"left outer join TB_Local_CoinInfo t3 on t1.Rank = t3.CoinRank " +
			"where t1.Rank = '" + rank.ToString() + "' and t1.Kind = 'Unit' ";
		if( type == ElementType.Undefined || type == ElementType.None )	sql +=	"order by random() limit " + count + ";";
		else															sql +=	"and t2.Type = '" + type.ToString() + "' order by random() limit " + count + ";";

		List<Coin> coinList = new List<Coin>();
		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				Coin coin = null;
				string coinNo = reader.GetValue( 0 ).ToString();
				if( cachedCoinList.ContainsKey( coinNo ) ) {
					coin = cachedCoinList[ coinNo ];
				} else {
					coin = new Coin();
					coin.kind = CoinKind.Unit;
					coin.coinNo = coinNo;
					coin.coinName = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
					coin.haveCount = reader.GetInt32( 2 );
					coin.sides = new CoinSide[2];
					coin.sides[0] = GetUnit( reader.GetValue( 5 ).ToString() );
					coin.sides[1] = GetUnit( reader.GetValue( 6 ).ToString() );
					coin.rank = Commons.GetCoinRank( reader.GetValue( 3 ).ToString() );
					coin.manaCost = reader.GetInt32( 4 );
					coin.totalCount = reader.GetInt64( 7 );
					coin.extItemNo = reader.GetValue( 8 ).ToString();
					coin.extMinCount = reader.GetInt32( 9 );
					coin.extMaxCount = reader.GetInt32( 10 );
					coin.extElemRate = reader.GetFloat( 11 );
					coin.extLightRate = reader.GetFloat( 12 );
					cachedCoinList.Add( coin.coinNo, coin );
				}
				coinList.Add( coin );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new List<Coin>();
		}

		return coinList;
	}

	/// <summary>
	/// The shop number names a column of TB_Local_SoulStoneWeek. The row for today's weekday, keyed
	/// by DayOfWeek names such as Monday, holds the rank sold there, and that rank's count and cost
	/// come from TB_Local_SoulStoneInfo. The stone itself is drawn by GetRandomSoul for that rank.
	/// </summary>
	public override ShopItem GetShopSoulStone( string shopNo ) {
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql = 
			"select t1." + shopNo + ", t2.DefaultCount, t2.CostType, t2.CostValue " +
			"from TB_Local_SoulStoneWeek t1 left outer join TB_Local_SoulStoneInfo t2 on t1." + shopNo +
			" = t2.Rank where t1.Weekday = '" + DateTime.Now.DayOfWeek.ToString() + "';";
		ShopItem shopItem = null;
		CoinRank shopItemRank = CoinRank.Undefined;
		try {
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				shopItemRank = Commons.GetCoinRank( reader.GetValue( 0 ).ToString() );
				shopItem = new ShopItem( shopNo, null );
				shopItem.maxCount = reader.GetInt32( 1 );
				shopItem.costType = reader.GetValue( 2 ).ToString();
				shopItem.cost = reader.GetInt32( 3 );
			}

			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return null;
		}

		shopItem.shopItem = GetRandomSoul( shopItemRank );

		return shopItem;
	}

	/// <summary>
	/// Bronze stones are served from ItemManager's queue. A non-empty queue gives its next stone
	/// regardless of type and existUnit; an empty one is refilled with up to soulQueueMaxCount
	/// random Bronze units before one is taken. Other ranks take the first random unit. Example: if
	/// soulQueueMaxCount were 10 and ten units matched, ten stones would be queued, one returned
	/// and nine left for the next calls.
	/// </summary>
	public override SoulStone GetRandomSoul( CoinRank rank, ElementType type = ElementType.Undefined, bool existUnit = false ) {
		if( rank == CoinRank.Bronze && ItemManager.instance.soulStoneQueue.Count > 0 ) {
			return ItemManager.instance.soulStoneQueue.Dequeue();
		}

		GetUnitAll();
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select distinct t1.UnitNo from TB_Local_CoinList t2 left outer join TB_Local_UnitList t1 " +
			"on t1.UnitNo = t2.HeadSideNo or t1.UnitNo = t2.TailSideNo where ";
		// Each filter ends in "and" and comes before the rank condition, so the where clause stays
		// valid with none, one or both filters.
		if( type != ElementType.Undefined )		sql += "t1.Type = '" + type.ToString() + "' and ";
		// existUnit limits the draw to units above level 0.
		if( existUnit )							sql += "t1.Level > 0 and ";
		sql +=
			"t1.Rank = '" + rank.ToString() + "' " +
			"order by random() limit " + ItemManager.soulQueueMaxCount + ";";

		SoulStone soulStone = null;
		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				SoulStone obtainStone = new SoulStone( reader.GetValue( 0 ).ToString() );
				if( rank == CoinRank.Bronze )	ItemManager.instance.soulStoneQueue.Enqueue( obtainStone );
				else {
					soulStone = obtainStone;
					break;
				}
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			// Returns null when the query fails; stones queued before the failure stay in the
			// queue.
			return null;
		}

		// The queue stays empty when the refill query found no Bronze units, so null is returned.
		if( rank == CoinRank.Bronze && ItemManager.instance.soulStoneQueue.Count > 0 )		soulStone = ItemManager.instance.soulStoneQueue.Dequeue();

		return soulStone;
	}

	/// <summary>
	/// Updates the cached unit's level and experience and writes both. With updateObject, it
	/// reloads max experience, level-up cost and level-up experience for the new level, rank and
	/// evolution level into the passed unit.
	/// </summary>
	public override Unit UpdateUnitInfo( Unit unit, bool updateObject = true ) {
		if( cachedUnitList.ContainsKey( unit.no ) ) {
			Unit cachedUnit = cachedUnitList[unit.no];
			cachedUnit.level = unit.level;
			cachedUnit.experience = unit.experience;
		}

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"update TB_Local_UnitList set Level = " + unit.level + ", Experience = " + unit.experience + " " +
			"where UnitNo = '" + unit.no + "';";

		try {
			dbAccess.ExecuteQuery( sql );

			if( updateObject ) {
				sql =
					"select CostCount, CostGold, LevelUpExp from TB_Local_CoinLevelInfo where CoinLevel = " +
					unit.level + " and CoinRank = '" + unit.rank.ToString() + "' and EvolutionLevel = '" + unit.evolutionLevel + "';";

				reader = dbAccess.ExecuteQuery( sql );
				if( reader.Read() ) {
					unit.maxExp = reader.GetInt64( 0 );
					unit.levelUpCost = reader.GetInt64( 1 );
					unit.levelUpExp = reader.GetInt32( 2 );
				}
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return unit;
		}

		return unit;
	}

	/// <summary>
	/// Only a unit at max level with evolution available is changed. It is reset to level 1 at
	/// evolution level 1, in the database and in the object; with updateObject, its stats, models
	/// and level-1 costs are reloaded from the evolution table and the level table.
	/// </summary>
	public override Unit EvolveUnit( Unit unit, bool updateObject = true ) {
		if( !unit.isMaxLevel || !unit.evolutionIsEnable ) {
			return unit;
		}

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		// Level and EvolutionLevel are both set to 1, whatever their previous values.
		string sql = "update TB_Local_UnitList set Level='1', EvolutionLevel='1' where UnitNo = '" + unit.no + "';";

		try {
			dbAccess.ExecuteQuery( sql );
			// The object changes right after the write, even when updateObject is false.
			unit.level = 1;
			unit.evolutionLevel = 1;
			if( updateObject ) {
				sql =
					"select t1.Health, t1.AttackDamage, t1.AttackSpeed, t1.AttackRange, t1.AttackObjectId, t1.MoveSpeed, " +
					"t1.HealthInc, t1.DamageInc, t2.CostCount, t2.CostGold, t2.LevelUpExp, t1.ObjectId, t1.FaceObjectId " +
					"from TB_Local_UnitEvolutionInfo t1, TB_Local_CoinLevelInfo t2 where t1.UnitNo = '" + unit.no +
					"' and t2.CoinLevel = '1' and t2.CoinRank = '" + unit.rank + "' and t2.EvolutionLevel = '1';";

				reader = dbAccess.ExecuteQuery( sql );
				if( reader.Read() ) {
					unit.health = reader.GetInt64( 0 );
					unit.attackDamage = reader.GetInt64( 1 );
					unit.attackSpeed = reader.GetFloat( 2 );
					unit.attackRange = reader.GetFloat( 3 );
					unit.attackObjectId = reader.GetValue( 4 ).ToString();
					unit.moveSpeed = reader.GetFloat( 5 );
					unit.healthIncreaseValue = reader.GetInt64( 6 );
					unit.damageIncreaseValue = reader.GetInt64( 7 );
					unit.maxExp = reader.GetInt64( 8 );
					unit.levelUpCost = reader.GetInt64( 9 );
					unit.levelUpExp = reader.GetInt32( 10 );
					unit.objectId = reader.GetValue( 11 ).ToString();
					unit.faceObjectId = reader.GetValue( 12 ).ToString();
				}
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return unit;
		}

		return unit;
	}

	/// <summary>
	/// Returns the cache, in dictionary enumeration order, when it has entries and isResort is
	/// false. Otherwise it runs the sorted query: owned units (level not 0) first, then Legend,
	/// Gold, Silver and other ranks, then higher evolution level, higher level and UnitNo. Units
	/// already cached are reused as they are, so a resort reorders the list without refreshing
	/// their fields.
	/// </summary>
	public override List<Unit> GetUnitAll( bool isResort = false ) {
		List<Unit> unitList = new List<Unit>();
		if( cachedUnitList.Count > 0 && !isResort ) {
			foreach( KeyValuePair<string, Unit> pair in cachedUnitList )	unitList.Add( pair.Value );
			return unitList;
		}

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;

		string sql =
			"select t1.Level, t1.Experience, t1.Name, t1.Description, t1.Rank, t1.Type, t1.ObjectId, t1.Health, " +
			"t1.AttackDamage, t1.AttackSpeed, t1.AttackRange, t1.AttackObjectId, t1.MoveSpeed, t1.UnitScale, " +
			"t1.BackBuffNo, t1.UnitNo, t1.FaceObjectId, t2.CostCount, t2.CostGold, t2.LevelUpExp, " +
			"t1.HealthInc, t1.DamageInc, t1.EvolutionLevel, t3.ObjectId, t3.Health, t3.AttackDamage, " +
			"t3.AttackSpeed, t3.AttackRange, t3.AttackObjectId, t3.MoveSpeed, t3.HealthInc, t3.DamageInc, " +
			"t3.FaceObjectId, t3.Description, t4.EnableLevel, t4.EvolStoneCount, t4.ElementCount, t4.BlueGemCount " +
			"from TB_Local_UnitList t1 left outer join TB_Local_UnitEvolutionInfo t3 on t1.UnitNo = t3.UnitNo " +
			"left outer join TB_Local_CoinLevelInfo t2 on t1.Level = t2.CoinLevel and t1.Rank = t2.CoinRank " +
			"and t1.EvolutionLevel = t2.EvolutionLevel " +
			"left outer join TB_Local_RankEvolutionInfo t4 on t1.Rank = t4.UnitRank " +
			"order by (case when t1.Level = 0 then 1 else 2 end) desc, " +
			"(CASE WHEN Rank = 'Legend' THEN 1 WHEN Rank = 'Gold' THEN 2 WHEN Rank = 'Silver' THEN 3 ELSE 4 END) asc, " +
			"t1.EvolutionLevel desc, t1.Level desc, t1.UnitNo asc;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				string unitNo = reader.GetValue( 15 ).ToString();
				if( cachedUnitList.ContainsKey( unitNo ) ) {
					unitList.Add( cachedUnitList[unitNo] );
					continue;
				}

				Unit unit = new Unit();
				unit.no = unitNo;
				unit.kind = CoinKind.Unit;
				unit.level = reader.GetInt32( 0 );
				unit.experience = reader.GetInt64( 1 );
				unit.name = LocalizationManager.instance.GetText( reader.GetValue( 2 ).ToString() );
				unit.description = LocalizationManager.instance.GetText( reader.GetValue( 3 ).ToString() );
				unit.rank = Commons.GetCoinRank( reader.GetValue( 4 ).ToString() );
				unit.type = Commons.GetElementType( reader.GetValue( 5 ).ToString() );
				unit.evolutionLevel = reader.GetInt32( 22 );
				string data = string.Empty;
				// A non-empty evolution ObjectId marks the unit as able to evolve. A NULL comes
				// back as DBNull, which is not null but prints as empty.
				if( reader.GetValue( 23 ) != null )	data = reader.GetValue( 23 ).ToString();
				if( string.IsNullOrEmpty( data ) )	unit.evolutionIsEnable = false;
				else								unit.evolutionIsEnable = true;
				// Evolution level 0 takes its base stats from TB_Local_UnitList; any other level
				// takes them from TB_Local_UnitEvolutionInfo, together with the evolution
				// description.
				if( unit.evolutionLevel == 0 ) {
					unit.objectId = reader.GetValue( 6 ).ToString();
					unit.health = reader.GetInt64( 7 );
					unit.attackDamage = reader.GetInt64( 8 );
					unit.attackSpeed = reader.GetFloat( 9 );
					unit.attackRange = reader.GetFloat( 10 );
					unit.attackObjectId = reader.GetValue( 11 ).ToString();
					unit.moveSpeed = reader.GetFloat( 12 );
					unit.healthIncreaseValue = reader.GetInt64( 20 );
					unit.damageIncreaseValue = reader.GetInt64( 21 );
					unit.faceObjectId = reader.GetValue( 16 ).ToString();
				} else {
					unit.objectId = reader.GetValue( 23 ).ToString();
					unit.health = reader.GetInt64( 24 );
					unit.attackDamage = reader.GetInt64( 25 );
					unit.attackSpeed = reader.GetFloat( 26 );
					unit.attackRange = reader.GetFloat( 27 );
					unit.attackObjectId = reader.GetValue( 28 ).ToString();
					unit.moveSpeed = reader.GetFloat( 29 );
					unit.healthIncreaseValue = reader.GetInt64( 30 );
					unit.damageIncreaseValue = reader.GetInt64( 31 );
					unit.faceObjectId = reader.GetValue( 32 ).ToString();
					unit.evolutionDesc = LocalizationManager.instance.GetText( reader.GetValue( 33 ).ToString() );
				}
				unit.unitScale = reader.GetFloat( 13 );
				unit.buffNo = reader.GetValue( 14 ).ToString();
				// Costs are read only for owned hero units. When no TB_Local_CoinLevelInfo row
				// matches, column 17 prints as empty, TryParse fails and both costs become 0. In
				// the zero cases, levelUpExp is not set.
				if( unit.level > 0 && unit.isHeroUnit ) {
					int test = 0;
					if( reader.GetValue( 17 ) == null ) {
						unit.maxExp = 0;
						unit.levelUpCost = 0;
					} else if( !int.TryParse( reader.GetValue( 17 ).ToString(), out test ) ) {
						unit.maxExp = 0;
						unit.levelUpCost = 0;
					} else {
						unit.maxExp = reader.GetInt64( 17 );
						unit.levelUpCost = reader.GetInt64( 18 );
						unit.levelUpExp = reader.GetInt32( 19 );
					}
				} else {
					unit.maxExp = 0;
					unit.levelUpCost = 0;
				}
				// Evolution requirements come from the row for the unit's rank.
				unit.evolEnableLevel = reader.GetInt32( 34 );
				unit.evolStoneCount = reader.GetInt32( 35 );
				unit.evolElementCount = reader.GetInt32( 36 );
				unit.evolBlueGemCount = reader.GetInt32( 37 );

				cachedUnitList.Add( unit.no, unit );
				unitList.Add( unit );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return unitList;
		}

		return unitList;
	}

	/// <summary>
	/// Fills the cache on first use. An unknown number returns a new blank Unit, which is not
	/// cached.
	/// </summary>
	public override Unit GetUnit( string unitNo ) {
		if( cachedUnitList.Count == 0 )	GetUnitAll();
		if( cachedUnitList.ContainsKey( unitNo ) )	return cachedUnitList[ unitNo ];
		return new Unit();
	}

	/// <summary>
	/// Builds an uncached Unit for any level and evolution level. The conditions on t2 in the where
	/// clause drop rows without a matching level row, so an unknown combination returns a blank
	/// Unit. Unlike GetUnitAll, costs are read for any level above 0.
	/// </summary>
	public override Unit GetUnitInfo( string unitNo, int level, int evolLevel ) {
		Unit unit = new Unit();
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.Name, t1.Description, t1.Rank, t1.Type, t1.ObjectId, t1.Health, " +
			"t1.AttackDamage, t1.AttackSpeed, t1.AttackRange, t1.AttackObjectId, t1.MoveSpeed, t1.UnitScale, " +
			"t1.BackBuffNo, t1.FaceObjectId, t2.CostCount, t2.CostGold, t2.LevelUpExp, t1.HealthInc, t1.DamageInc, t1.EvolutionLevel, " +
			"t3.ObjectId, t3.Health, t3.AttackDamage, t3.AttackSpeed, t3.AttackRange, t3.AttackObjectId, t3.MoveSpeed, t3.HealthInc, t3.DamageInc, " +
			"t3.FaceObjectId, t3.Description, t4.EnableLevel, t4.EvolStoneCount, t4.ElementCount, t4.BlueGemCount " +
			"from TB_Local_UnitList t1 left outer join TB_Local_UnitEvolutionInfo t3 on t1.UnitNo = t3.UnitNo " +
			"left outer join TB_Local_CoinLevelInfo t2 on t1.Rank = t2.CoinRank " +
			"left outer join TB_Local_RankEvolutionInfo t4 on t1.Rank = t4.UnitRank " +
			"where t1.UnitNo = '" + unitNo + "' and t2.CoinLevel = '" + level + "' and t2.EvolutionLevel = '" + evolLevel + "';";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				unit.no = unitNo;
				unit.level = level;
				unit.evolutionLevel = evolLevel;
				unit.name = LocalizationManager.instance.GetText( reader.GetValue( 0 ).ToString() );
				unit.description = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
				unit.rank = Commons.GetCoinRank( reader.GetValue( 2 ).ToString() );
				unit.type = Commons.GetElementType( reader.GetValue( 3 ).ToString() );
				string data = string.Empty;
				if( reader.GetValue( 20 ) != null )	data = reader.GetValue( 20 ).ToString();
				if( string.IsNullOrEmpty( data ) )	unit.evolutionIsEnable = false;
				else								unit.evolutionIsEnable = true;

				if( unit.evolutionLevel == 0 ) {
					unit.objectId = reader.GetValue( 4 ).ToString();
					unit.health = reader.GetInt64( 5 );
					unit.attackDamage = reader.GetInt64( 6 );
					unit.attackSpeed = reader.GetFloat( 7 );
					unit.attackRange = reader.GetFloat( 8 );
					unit.attackObjectId = reader.GetValue( 9 ).ToString();
					unit.moveSpeed = reader.GetFloat( 10 );
					unit.healthIncreaseValue = reader.GetInt64( 17 );
					unit.damageIncreaseValue = reader.GetInt64( 18 );
					unit.faceObjectId = reader.GetValue( 13 ).ToString();
				} else {
					unit.objectId = reader.GetValue( 20 ).ToString();
					unit.health = reader.GetInt64( 21 );
					unit.attackDamage = reader.GetInt64( 22 );
					unit.attackSpeed = reader.GetFloat( 23 );
					unit.attackRange = reader.GetFloat( 24 );
					unit.attackObjectId = reader.GetValue( 25 ).ToString();
					unit.moveSpeed = reader.GetFloat( 26 );
					unit.healthIncreaseValue = reader.GetInt64( 27 );
					unit.damageIncreaseValue = reader.GetInt64( 28 );
					unit.faceObjectId = reader.GetValue( 29 ).ToString();
					unit.evolutionDesc = LocalizationManager.instance.GetText( reader.GetValue( 30 ).ToString() );
				}
				unit.unitScale = reader.GetFloat( 11 );
				unit.buffNo = reader.GetValue( 12 ).ToString();
				if( unit.level > 0 ) {
					unit.maxExp = reader.GetInt64( 14 );
					unit.levelUpCost = reader.GetInt64( 15 );
					unit.levelUpExp = reader.GetInt32( 16 );
				} else {
					unit.maxExp = 0;
					unit.levelUpCost = 0;
				}
				unit.evolEnableLevel = reader.GetInt32( 31 );
				unit.evolStoneCount = reader.GetInt32( 32 );
				unit.evolElementCount = reader.GetInt32( 33 );
				unit.evolBlueGemCount = reader.GetInt32( 34 );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return unit;
		}

		return unit;
	}

	/// <summary>
	/// Reads every magic row and caches those not cached yet. Every magic gets kind CoinKind.Unit
	/// and rank Gold here, as in GetMagic and GetMagics.
	/// </summary>
	public override List<Magic> GetMagicAll() {
		List<Magic> magicList = new List<Magic>();
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.UnitNo, t1.Name, t1.Description, t1.Type, t1.Value, t1.CoolTime, t1.StartCoolTime, t1.CastTime, t1.ObjectId, t1.MagicObjectId, t1.MagicNo " +
			"from TB_Local_MagicList t1;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				Magic magic = new Magic();
				magic.no = reader.GetValue( 10 ).ToString();
				magic.kind = CoinKind.Unit;
				magic.unitNo = reader.GetValue( 0 ).ToString();
				magic.name = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
				magic.description = LocalizationManager.instance.GetText( reader.GetValue( 2 ).ToString() );
				magic.rank = CoinRank.Gold;
				magic.type = Commons.GetElementType( reader.GetValue( 3 ).ToString() );
				magic.magicValue = reader.GetFloat( 4 );
				magic.coolTime = reader.GetFloat( 5 );
				magic.startCoolTime = reader.GetFloat( 6 );
				magic.castTime = reader.GetFloat( 7 );
				magic.objectId = reader.GetValue( 8 ).ToString();
				magic.magicObjectId = reader.GetValue( 9 ).ToString();
				if( !cachedMagicList.ContainsKey( magic.no ) )	cachedMagicList.Add( magic.no, magic );

				magicList.Add( magic );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return magicList;
		}

		return magicList;
	}

	/// <summary>
	/// Returns the cached magic or reads it; the result is cached even when no row exists.
	/// </summary>
	public override Magic GetMagic( string magicNo ) {
		if( cachedMagicList.ContainsKey( magicNo ) ) return cachedMagicList[ magicNo ];

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		Magic magic = new Magic();
		magic.no = magicNo;

		string sql =
			"select t1.UnitNo, t1.Name, t1.Description, t1.Type, t1.Value, t1.CoolTime, t1.StartCoolTime, t1.CastTime, t1.ObjectId, t1.MagicObjectId " +
			"from TB_Local_MagicList t1 where t1.MagicNo = '" + magicNo + "';";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				magic.kind = CoinKind.Unit;
				magic.unitNo = reader.GetValue( 0 ).ToString();
				magic.name = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
				magic.description = LocalizationManager.instance.GetText( reader.GetValue( 2 ).ToString() );
				magic.rank = CoinRank.Gold;
				magic.type = Commons.GetElementType( reader.GetValue( 3 ).ToString() );
				magic.magicValue = reader.GetFloat( 4 );
				magic.coolTime = reader.GetFloat( 5 );
				magic.startCoolTime = reader.GetFloat( 6 );
				magic.castTime = reader.GetFloat( 7 );
				magic.objectId = reader.GetValue( 8 ).ToString();
				magic.magicObjectId = reader.GetValue( 9 ).ToString();
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new Magic();
		}
		cachedMagicList.Add( magic.no, magic );

		return magic;
	}

	/// <summary>
	/// Returns the magic of one unit in MagicNo order. New entries join the cache, but the list
	/// holds the freshly read objects.
	/// </summary>
	public override List<Magic> GetMagics( string unitNo ) {
		List<Magic> magicList = new List<Magic>();
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.MagicNo, t1.Name, t1.Description, t1.Type, t1.Value, t1.CoolTime, t1.StartCoolTime, t1.CastTime, t1.ObjectId, t1.MagicObjectId " +
			"from TB_Local_MagicList t1 where t1.UnitNo = '" + unitNo + "' order by t1.MagicNo;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				Magic magic = new Magic();
				magic.unitNo = unitNo;
				magic.kind = CoinKind.Unit;
				magic.no = reader.GetValue( 0 ).ToString();
				magic.name = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
				magic.description = LocalizationManager.instance.GetText( reader.GetValue( 2 ).ToString() );
				magic.rank = CoinRank.Gold;
				magic.type = Commons.GetElementType( reader.GetValue( 3 ).ToString() );
				magic.magicValue = reader.GetFloat( 4 );
				magic.coolTime = reader.GetFloat( 5 );
				magic.startCoolTime = reader.GetFloat( 6 );
				magic.castTime = reader.GetFloat( 7 );
				magic.objectId = reader.GetValue( 8 ).ToString();
				magic.magicObjectId = reader.GetValue( 9 ).ToString();
				if( !cachedMagicList.ContainsKey( magic.no ) ) cachedMagicList.Add( magic.no, magic );

				magicList.Add( magic );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new List<Magic>();
		}

		return magicList;
	}

	/// <summary>
	/// Reads every condition. Conditions already cached stay as they are, while the list holds the
	/// fresh objects.
	/// </summary>
	public override List<Condition> GetConditionAll() {
		List<Condition> condList = new List<Condition>();
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.CondNo, t1.CondType, t1.Name, t1.Description, t1.MinLevel, t1.Value, t1.Duration, t1.ObjectId " +
			"from TB_Local_ConditionList t1;";
		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				Condition cond = new Condition();
				cond.condNo = reader.GetValue( 0 ).ToString();
				cond.condType = Commons.GetConditionType( reader.GetValue( 1 ).ToString() );
				cond.name = LocalizationManager.instance.GetText( reader.GetValue( 2 ).ToString() );
				cond.description = LocalizationManager.instance.GetText( reader.GetValue( 3 ).ToString() );
				cond.minLevel = reader.GetInt32( 4 );
				cond.value = reader.GetFloat( 5 );
				cond.duration = reader.GetFloat( 6 );
				cond.objectId = reader.GetValue( 7 ).ToString();
				if( !cachedCondList.ContainsKey( cond.condNo ) )	cachedCondList.Add( cond.condNo, cond );

				condList.Add ( cond );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return condList;
		}

		return condList;
	}

	/// <summary>
	/// Checks the cache first, then reads the row; a missing row still caches a bare Condition with
	/// only condNo set.
	/// </summary>
	public override Condition GetCondition( string condNo ) {
		if( cachedCondList.ContainsKey( condNo ) ) return cachedCondList[ condNo ];

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		Condition cond = new Condition();
		cond.condNo = condNo;

		string sql =
			"select t1.CondType, t1.Name, t1.Description, t1.MinLevel, t1.Value, t1.Duration, t1.ObjectId " +
			"from TB_Local_ConditionList t1 where t1.CondNo = '" + condNo + "';";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				cond.condType = Commons.GetConditionType( reader.GetValue( 0 ).ToString() );
				cond.name = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
				cond.description = LocalizationManager.instance.GetText( reader.GetValue( 2 ).ToString() );
				cond.minLevel = reader.GetInt32( 3 );
				cond.value = reader.GetFloat( 4 );
				cond.duration = reader.GetFloat( 5 );
				cond.objectId = reader.GetValue( 6 ).ToString();
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new Condition();
		}
		cachedCondList.Add( cond.condNo, cond );

		return cond;
	}

	/// <summary>
	/// Loads the whole stage, frames included, only to read its mission ids. An unknown stage
	/// number falls back to the default stage and so returns that stage's missions.
	/// </summary>
	public override List<Mission> GetMissionByStage( string stageNo ) {
		List<Mission> missions = new List<Mission>();
		Stage stage = GetStage( stageNo );

		for( int i = 0; i < stage.missionIdList.Count; ++i ) {
			missions.Add( GetMission( stage.missionIdList[i] ) );
		}

		return missions;
	}

	/// <summary>
	/// Reads the mission row, then its reward condition through GetCondition after this connection
	/// is closed. The mission is cached even when its row is missing.
	/// </summary>
	public override Mission GetMission( string missionNo ) {
		if( cachedMissionList.ContainsKey( missionNo ) ) return cachedMissionList[ missionNo ];

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		Mission mission = new Mission();
		mission.missionNo = missionNo;
		string sql =
			"select ObjectId, BronzeCount, SilverCount, GoldCount, RewardNo " +
			"from TB_Local_MissionList where MissionNo = '" + missionNo + "';";

		try {
			reader = dbAccess.ExecuteQuery( sql );

			string rewardNo = string.Empty;
			if( reader.Read() ) {
				mission.objectId = reader.GetValue( 0 ).ToString();
				mission.bronzeCount = reader.GetInt32( 1 );
				mission.silverCount = reader.GetInt32( 2 );
				mission.goldCount = reader.GetInt32( 3 );
				rewardNo = reader.GetValue( 4 ).ToString();
			}
			dbAccess.CloseSqlConnection( false );

			mission.reward = GetCondition( rewardNo );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new Mission();
		}
		cachedMissionList.Add( mission.missionNo, mission );

		return mission;
	}

	/// <summary>
	/// A marker exists when PlayerPrefs holds a non-zero int under New_ plus the number.
	/// </summary>
	public override bool IsNew( string no ) {
		if( PlayerPrefs.GetInt( "New_" + no, 0 ) == 0 )		return false;
		else												return true;
	}

	public override void SetNew( string no, bool isNew = true ) {
		// Clearing deletes the key rather than storing 0; both read as not new.
		if( isNew )		PlayerPrefs.SetInt( "New_" + no, 1 );
		else			PlayerPrefs.DeleteKey( "New_" + no );
		return;
	}

	/// <summary>
	/// Writes money.value + value into the column named by money.moneyName, on the current user's
	/// row. money.value itself is not changed, so the caller updates it. Example: value 100 and a
	/// change of -30 store 70.
	/// </summary>
	public override void UpdateMoney( Money money, string context, long value ) {
		DbAccess dbAccess = DbAccess.instance;

		long upValue = money.value + value;
		string sql =
			"update TB_Local_UserInfo set " +
			money.moneyName + " = " + upValue +
			" where UserId = '" + EscapeSql( GAMEManager.instance.user.userId ) + "';";

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		return;
	}

	/// <summary>
	/// An empty slot updates only its Usable flag; clearing the chest columns is RemoveChest's job.
	/// A filled slot also stores chest number, type and get time, and copies the time string into
	/// PlayerPrefs under the slot's timer id.
	/// </summary>
	public override void UpdateChestSlot( ChestSlot slot ) {
		DbAccess dbAccess = DbAccess.instance;

		string getTimeStr = string.Empty;
		string sql = "update TB_Local_ChestSlotList set Usable = '" + (slot.isUsable ? "Y" : "N") + "'";
		if( slot.isEmpty )
			sql += "where SlotNo = '" + slot.slotNo + "';";
		else {
			// This is the format GetChestInventoryAll expects when it parses the time back.
			getTimeStr = slot.chest.getTime.ToString( "yyyy/MM/dd HH:mm:ss" );
			sql +=
				", ChestNo = '" + slot.chest.itemNo + "', ChestType = '" + slot.chest.type + "', GetTime = '" + getTimeStr + "' " +
				"where SlotNo = '" + slot.slotNo + "';";
			PlayerPrefs.SetString( ChestSlot.GetChestTimerId( slot.slotNo ), getTimeStr );
		}

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		return;
	}

	/// <summary>
	/// Reads a chest's header from the first joined row and one CoinRate from each row, caches the
	/// result as a template, and returns CreateNewChest on it.
	/// </summary>
	public override Chest GetChest( string chestNo ) {
		if( cachedChestList.ContainsKey( chestNo ) ) return cachedChestList[ chestNo ].CreateNewChest();

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		Chest chest = null;

		string sql =
			"select t1.Name, t1.Description, t1.OpenTime, t1.UserExp, t1.MinGemCount, t1.MaxGemCount, " +
			"t1.TotalCoin, t1.CoinVariety, t1.ObjectId, t2.CoinRank, t2.MaxVariety, t2.ExistRate, t2.MinCount, t2.MaxCount, t1.Type " +
			"from TB_Local_ChestInfo t1 left outer join TB_Local_ChestRateList t2 on t1.ChestNo = t2.ChestNo " +
			"where t1.ChestNo = '" + chestNo + "';";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				if( chest == null ) {
					chest = new Chest();

					chest.itemNo = chestNo;
					chest.type = Commons.GetElementType( reader.GetValue( 14 ).ToString() );
					chest.name = LocalizationManager.instance.GetText( reader.GetValue( 0 ).ToString() );
					chest.description = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
					chest.openTime = reader.GetFloat( 2 );
					chest.userExp = reader.GetInt32( 3 );
					chest.gemCountRange[0] = reader.GetInt32( 4 );
					chest.gemCountRange[1] = reader.GetInt32( 5 );
					chest.coinCount = reader.GetInt32( 6 );
					chest.coinVariety = reader.GetInt32( 7 );
					chest.objectId = reader.GetValue( 8 ).ToString();
				}

				CoinRate coinRate = new CoinRate();

				coinRate.rank = Commons.GetCoinRank( reader.GetValue( 9 ).ToString() );
				coinRate.maxVariety = reader.GetInt32( 10 );
				coinRate.existRate = reader.GetFloat( 11 );
				coinRate.minCount = reader.GetInt32( 12 );
				coinRate.maxCount = reader.GetInt32( 13 );
				chest.coinRates.Add( coinRate );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return null;
		}

		cachedChestList.Add( chestNo, chest );

		return chest.CreateNewChest();
	}

	/// <summary>
	/// Loads chest templates first, so GetChest in the loop is answered from the cache. Slots come
	/// in SlotNo order; a slot with a chest number gets a chest whose get time is parsed from the
	/// row and copied into PlayerPrefs under the slot's timer id.
	/// </summary>
	public override List<ChestSlot> GetChestInventoryAll() {
		LoadChestAll();

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		List<ChestSlot>  chestPageList = new List<ChestSlot>();

		string sql =
			"select SlotNo, Usable, OpenBlueGemCost, OpenPinkGemCost, ChestNo, ChestType, GetTime " +
			"from TB_Local_ChestSlotList order by SlotNo;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				ChestSlot newSlot = new ChestSlot();
				newSlot.slotNo = reader.GetValue( 0 ).ToString();
				newSlot.isUsable = (reader.GetValue( 1 ).ToString() == "Y" ? true : false);
				newSlot.blueGemCost = reader.GetInt32( 2 );
				newSlot.pinkGemCost = reader.GetInt32( 3 );

				string chestNo = reader.GetValue( 4 ).ToString();
				if( !string.IsNullOrEmpty( chestNo ) ) {
					ElementType type = Commons.GetElementType( reader.GetValue( 5 ).ToString() );
					newSlot.chest = GetChest( chestNo );
					string getTimeStr = reader.GetValue( 6 ).ToString();
					DateTime getTime;
					// A blank or malformed time leaves getTime at DateTime.MinValue, which is then
					// what PlayerPrefs stores.
					DateTime.TryParseExact( getTimeStr, "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out getTime );
					newSlot.chest.getTime = getTime;
					PlayerPrefs.SetString( newSlot.GetChestTimerId(), newSlot.chest.getTime.ToString( "yyyy/MM/dd HH:mm:ss" ) );
				}

				chestPageList.Add( newSlot );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new List<ChestSlot>();
		}

		return chestPageList;
	}

	/// <summary>
	/// Loads all chest templates once, grouping consecutive rows by ChestNo and Type in the query's
	/// sort order; each row adds a CoinRate to its group's chest. Returns the cache size, or 0 on
	/// failure.
	/// </summary>
	private int LoadChestAll() {
		if( chestIsLoaded )		return cachedChestList.Count;

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		Chest chest = null;

		string sql =
			"select t1.ChestNo, t1.Type, t1.Name, t1.Description, t1.OpenTime, t1.UserExp, t1.MinGemCount, " +
			"t1.MaxGemCount, t1.TotalCoin, t1.CoinVariety, t1.ObjectId, t2.CoinRank, t2.MaxVariety, t2.ExistRate, " +
			"t2.MinCount, t2.MaxCount from TB_Local_ChestInfo t1 " +
			"left outer join TB_Local_ChestRateList t2 on t1.ChestNo = t2.ChestNo " +
			"order by t1.ChestNo, t1.Type;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				string chestNo = reader.GetValue( 0 ).ToString();
				ElementType elemType = Commons.GetElementType( reader.GetValue( 1 ).ToString() );
				if( chest != null ) {
					// A group is added under its ChestNo only when that key is not in the cache
					// yet.
					if( chestNo != chest.itemNo || elemType != chest.type ) {
						if( !cachedChestList.ContainsKey( chest.itemNo ) ) {
							cachedChestList.Add( chest.itemNo, chest );
							chest = null;
						}
					}
				}

				if( chest == null ) {
					chest = new Chest();
					chest.itemNo = chestNo;
					chest.type = elemType;
					chest.name = LocalizationManager.instance.GetText( reader.GetValue( 2 ).ToString() );
					chest.description = LocalizationManager.instance.GetText( reader.GetValue( 3 ).ToString() );
					chest.openTime = reader.GetFloat( 4 );
					chest.userExp = reader.GetInt32( 5 );
					chest.gemCountRange[0] = reader.GetInt32( 6 );
					chest.gemCountRange[1] = reader.GetInt32( 7 );
					chest.coinCount = reader.GetInt32( 8 );
					chest.coinVariety = reader.GetInt32( 9 );
					chest.objectId = reader.GetValue( 10 ).ToString();
				}

				CoinRate coinRate = new CoinRate();

				coinRate.rank = Commons.GetCoinRank( reader.GetValue( 11 ).ToString() );
				coinRate.maxVariety = reader.GetInt32( 12 );
				coinRate.existRate = reader.GetFloat( 13 );
				coinRate.minCount = reader.GetInt32( 14 );
				coinRate.maxCount = reader.GetInt32( 15 );
				chest.coinRates.Add( coinRate );
			}
			// Adds the final group, which no later change of key would flush.
			if( chest != null ) {
				if( !cachedChestList.ContainsKey( chest.itemNo ) ) {
					cachedChestList.Add( chest.itemNo, chest );
					chest = null;
				}
			}

			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return 0;
		}
		chestIsLoaded = true;
		return cachedChestList.Count;
	}

	/// <summary>
	/// Empties the chest columns, which GetChestInventoryAll then reads as an empty slot.
	/// </summary>
	public override void RemoveChest( ChestSlot slot ) {
		DbAccess dbAccess = DbAccess.instance;

		string sql = "update TB_Local_ChestSlotList set ChestNo = '', ChestType = '', GetTime = '' where SlotNo = '" + slot.slotNo + "';";

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		return;
	}

	/// <summary>
	/// Reads every quest joined with its achievement row. A row with an achievement number becomes
	/// an Achievement, used as the Quest, and exceptAchv skips such rows. Reward slot 0 holds
	/// UserExp when RewardExp is above 0; slots 1 and 2 hold the item rewards that have a number.
	/// </summary>
	public override List<Quest> GetQuestsAll( bool exceptAchv = false ) {
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		List<Quest> allQuests = new List<Quest>();
		string sql =
			"select t1.QuestNo, t1.Type, t1.Name, t1.Description, t1.Interval, t1.QuestLevel, t1.CreateTime, " +
			"t1.CurrCount, t1.MaxCount, t1.RewardExp, t1.RewardItemNo1, t1.RewardCount1, t1.RewardItemNo2, t1.RewardCount2, t1.CurrState, " +
			"t2.AchievementNo, t2.AchievementID, t2.NextAchievement, t1.TypeKey " +
			"from TB_Local_QuestList t1 left outer join TB_Local_AchievementList t2 " +
			"on t1.QuestNo = t2.QuestNo;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				string questNo = reader.GetValue( 0 ).ToString();
				string achvNo = reader.GetValue( 15 ).ToString();
				Quest quest = null;
				if( !string.IsNullOrEmpty( achvNo )) {
					if( exceptAchv ) continue;
					Achievement achv = new Achievement();
					achv.achieveNo = achvNo;
					achv.achieveID = reader.GetValue( 16 ).ToString();
					achv.SetNextAchievements( reader.GetValue( 17 ).ToString() );
					quest = achv as Quest;
				} else {
					quest = new Quest();
				}
				quest.questNo = questNo;
				quest.type = QuestManager.GetQuestType( reader.GetValue( 1 ).ToString() );
				quest.SetKeyValue( reader.GetValue( 18 ).ToString() );
				quest.name = LocalizationManager.instance.GetText( reader.GetValue( 2 ).ToString() );
				quest.description = LocalizationManager.instance.GetText( reader.GetValue( 3 ).ToString() );
				quest.interval = Commons.GetTimeInterval( reader.GetValue( 4 ).ToString() );
				quest.level = reader.GetInt32( 5 );
				string createTimeStr = reader.GetValue( 6 ).ToString();
				DateTime createTime;
				// A blank or unparsable CreateTime gives DateTime.MinValue.
				DateTime.TryParseExact( createTimeStr, "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out createTime );
				quest.createTime = createTime;
				quest.currClearedCount = reader.GetInt32( 7 );
				quest.clearCount = reader.GetInt32( 8 );
				int rewardExp = reader.GetInt32( 9 );
				if( rewardExp > 0 ) quest.rewards[ 0 ] = Item.Create( "UserExp", rewardExp );
				string rewardItemNo = reader.GetValue( 10 ).ToString();
				if( !string.IsNullOrEmpty( rewardItemNo ) ) quest.rewards[ 1 ] = Item.Create( rewardItemNo, reader.GetInt32( 11 ) );
				string rewardItemNo2 = reader.GetValue( 12 ).ToString();
				if( !string.IsNullOrEmpty( rewardItemNo2 ) ) quest.rewards[ 2 ] = Item.Create( rewardItemNo2, reader.GetInt32( 13 ) );
				quest.currState = QuestManager.GetQuestState( reader.GetValue( 14 ).ToString() );

				allQuests.Add( quest );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return new List<Quest>();
		}

		return allQuests;
	}

	/// <summary>
	/// Stores the create time in the same yyyy/MM/dd HH:mm:ss form that GetQuestsAll parses, plus
	/// the cleared count and the state name.
	/// </summary>
	public override void UpdateQuest( Quest quest ) {
		DbAccess dbAccess = DbAccess.instance;

		string sql =
			"update TB_Local_QuestList set CreateTime = '" + quest.createTime.ToString( "yyyy/MM/dd HH:mm:ss" ) + "', " +
			"CurrCount = '" + quest.currClearedCount + "', CurrState = '" + quest.currState.ToString() + "' " +
			"where QuestNo = '" + quest.questNo + "';";

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		return;
	}

	/// <summary>
	/// Runs one update per quest on one connection. An exception stops at that quest, and the
	/// earlier updates stay written.
	/// </summary>
	public override void UpdateQuests( List<Quest> questList ) {
		DbAccess dbAccess = DbAccess.instance;

		string sql = string.Empty;
		try {
			for( int i = 0; i < questList.Count; ++i ) {
				sql =
					"update TB_Local_QuestList set CreateTime = '" + questList[i].createTime.ToString( "yyyy/MM/dd HH:mm:ss" ) + "', " +
					"CurrCount = '" + questList[i].currClearedCount + "', CurrState = '" + questList[i].currState.ToString() + "' " +
					"where QuestNo = '" + questList[i].questNo + "';";
				dbAccess.ExecuteQuery( sql );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		return;
	}

	/// <summary>
	/// Builds each item through Item.Create from its type and TypeKey, then sets the remaining
	/// fields. A failure leaves the rows read so far in the cache with the flag unset, and the next
	/// call clears and reloads.
	/// </summary>
	private void LoadItemsAll() {
		if( itemIsLoaded ) return;

		DbAccess dbAccess = DbAccess.instance;
		cachedItemList.Clear();

		SqliteDataReader reader;
		string sql =
			"select ItemNo, Name, Description, Type, TypeKey, BlueGemCost, MaxCount, CurrCount, TotalCount, ObjectId " +
			"from TB_Local_ItemList order by ItemNo;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				Item item = Item.Create(
					Item.GetItemType( reader.GetValue( 3 ).ToString() ),
					reader.GetValue( 4 ).ToString(),
					true
				);
				item.itemNo = reader.GetValue( 0 ).ToString();
				item.name = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
				item.description = LocalizationManager.instance.GetText( reader.GetValue( 2 ).ToString() );
				item.cost = reader.GetInt32( 5 );
				item.maxCount = reader.GetInt32( 6 );
				item.currCount = reader.GetInt32( 7 );
				item.totalCount = reader.GetInt32( 8 );
				item.objectId = reader.GetValue( 9 ).ToString();

				cachedItemList.Add( item );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		itemIsLoaded = true;
	}

	public override List<Item> GetItemsByType( ItemType type ) {
		// Other types are filtered from the item cache into a new list. For Package, the pack
		// cache list itself is returned, so changes to it change the cache.
		if( type != ItemType.Package ) {
			LoadItemsAll();

			List<Item> items = new List<Item>();
			for( int i = 0; i < cachedItemList.Count; ++i ) {
				if( cachedItemList[i].itemType == type )		items.Add( cachedItemList[i] );
			}

			return items;
		}

		LoadItemPacksAll();
		return cachedItemPackList;
	}

	/// <summary>
	/// Returns a new list holding the same cached item objects.
	/// </summary>
	public override List<Item> GetStoredItemsAll() {
		LoadItemsAll();
		List<Item> items = new List<Item>();
		for( int i = 0; i < cachedItemList.Count; ++i ) {
			items.Add( cachedItemList[i] );
		}

		return items;
	}

	/// <summary>
	/// Looks in items first, then packs; a number found in neither gives null.
	/// </summary>
	public override Item GetItem( string itemNo ) {
		LoadItemsAll();
		for( int i = 0; i < cachedItemList.Count; ++i ) {
			if( cachedItemList[i].itemNo == itemNo )		return cachedItemList[i];
		}

		return GetItemPack( itemNo );
	}

	public override ItemPack GetItemPack( string packNo ) {
		LoadItemPacksAll();
		for( int i = 0; i < cachedItemPackList.Count; ++i ) {
			if( cachedItemPackList[i].itemNo == packNo )	return (cachedItemPackList[i] as ItemPack);
		}

		return null;
	}

	/// <summary>
	/// Loads items before packs. Rows are sorted by PackNo and ItemOrder, so a new PackNo starts a
	/// new pack and the following rows add its contents in order. Example: rows P1/I1, P1/I2 and
	/// P2/NULL give P1 with two entries and P2 with none, because a pack without info rows yields
	/// one row with an empty ItemNo.
	/// </summary>
	private void LoadItemPacksAll() {
		if( itemPackIsLoaded ) return;

		LoadItemsAll();

		DbAccess dbAccess = DbAccess.instance;
		cachedItemPackList.Clear();

		SqliteDataReader reader;
		string sql =
			"select t1.PackNo, t1.Name, t1.Description, t1.Comment, t1.Cost, t1.ObjectId, t2.ItemNo, t2.MinItemCount, t2.MaxItemCount, t2.ExistRate " +
			"from TB_Local_ItemPackList t1 left outer join TB_Local_ItemPackInfo t2 on t1.PackNo = t2.PackNo order by t1.PackNo, t2.ItemOrder;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			string currNo = string.Empty;
			string itemNo = string.Empty;
			ItemPack itemPack = null;
			while( reader.Read() ) {
				itemNo = reader.GetValue( 0 ).ToString();
				if( itemNo != currNo ) {
					itemPack = null;
					itemPack = Item.Create(
						ItemType.Package,
						itemNo,
						true
					) as ItemPack;
					itemPack.name = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
					itemPack.description = LocalizationManager.instance.GetText( reader.GetValue( 2 ).ToString() );
					itemPack.comment = LocalizationManager.instance.GetText( reader.GetValue( 3 ).ToString() );
					itemPack.cost = reader.GetInt32( 4 );
					itemPack.objectId = reader.GetValue( 5 ).ToString();
					if( !cachedItemPackList.Contains( itemPack ) ) cachedItemPackList.Add( itemPack );
					currNo = itemNo;
				}
				if( !string.IsNullOrEmpty( reader.GetValue( 6 ).ToString() ) ) {
					itemPack.AddItem(
						reader.GetValue( 6 ).ToString(),
						reader.GetInt32( 7 ),
						reader.GetInt32( 8 ),
						reader.GetFloat( 9 )
					);
				}
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		itemPackIsLoaded = true;
	}

	/// <summary>
	/// Updates the cached item's counts through GetItem, then writes them.
	/// </summary>
	public override void UpdateItem( Item item ) {
		Item cashedItem = GetItem( item.itemNo );
		cashedItem.currCount = item.currCount;
		cashedItem.totalCount = item.totalCount;
		DbAccess dbAccess = DbAccess.instance;
		string sql =
			"update TB_Local_ItemList set CurrCount = " + item.currCount + ", TotalCount = " + item.totalCount + " " +
			"where ItemNo = '" + item.itemNo + "';";

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}
	}

	/// <summary>
	/// Skips rows marked ANDROID unless running on Android, and rows marked IOS unless running on
	/// the iPhone player; other or empty values show everywhere. Cash items take their store price
	/// from IAPManager when it is initialised.
	/// </summary>
	public override List<ShopItem> GetShopItems() {
		LoadItemPacksAll();
		List<ShopItem> shopItems = new List<ShopItem>();

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.ShopNo, t1.ItemType, t1.ItemNo, t1.DefaultCount, t1.CostType, t1.CostValue, t1.Usable, " +
			"t1.PurchaseCount, t1.Interval, t1.LastTime, t1.DiscountRate, t1.PlatformType " +
			"from TB_Local_ShopList t1 order by t1.ShopNo;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				string platformType = reader.GetValue( 11 ).ToString();
				if( platformType != null && platformType.Length > 0 ) {
					if( platformType == "ANDROID" && Application.platform != RuntimePlatform.Android ) continue;
					else if( platformType == "IOS" && Application.platform != RuntimePlatform.IPhonePlayer ) continue;
				}

				// The shop number becomes the ShopItem's own number, and the listed item is
				// created with count 1.
				ShopItem shopItem = new ShopItem( reader.GetValue( 0 ).ToString(), Item.Create( reader.GetValue( 2 ).ToString(), 1 ) );
				shopItem.itemType = Item.GetItemType( reader.GetValue( 1 ).ToString() );
				shopItem.maxCount = reader.GetInt32( 3 );
				shopItem.costType = reader.GetValue( 4 ).ToString();
				shopItem.cost = reader.GetInt32( 5 );
				shopItem.isUsable = (reader.GetValue( 6 ).ToString() == "Y" ? true : false);
				shopItem.currCount = reader.GetInt32( 7 );
				shopItem.intervalTime = Commons.GetTimeInterval( reader.GetValue( 8 ).ToString() );
				string timeStr = reader.GetValue( 9 ).ToString();
				DateTime timeValue;
				DateTime.TryParseExact( timeStr, "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out timeValue );
				shopItem.lastInitTime = timeValue;
				if( shopItem.costType == "Cash" && IAPManager.instance.IsInitialized() ) {
					shopItem.saleCost = IAPManager.instance.GetProductCostValue( shopItem.itemNo );
					shopItem.saleCostStr = IAPManager.instance.GetProductCostString( shopItem.itemNo );
				}
				shopItem.discount = reader.GetFloat( 10 );

				shopItems.Add( shopItem );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return shopItems;
		}

		return shopItems;
	}

	/// <summary>
	/// ShopNo is matched against item.itemNo, while the ItemNo column gets the inner item's number.
	/// includeCost also writes the count, cost type and cost value.
	/// </summary>
	public override void UpdateShopItem( ShopItem item, bool includeCost = false ) {
		DbAccess dbAccess = DbAccess.instance;

		string sql =
			"update TB_Local_ShopList set " +
			"ItemNo = '" + EscapeSql( item.shopItem.itemNo ) + "', " +
			"Usable = '" + (item.isUsable ? "Y" : "N") + "', PurchaseCount = " + item.currCount + ", ";

		if( includeCost ) {
			sql += "DefaultCount = " + item.maxCount + ", CostType = '" + EscapeSql( item.costType ) + "', " +
				"CostValue = " + item.cost + ", ";
		}

		sql +=
			"LastTime = '" + item.lastInitTime.ToString( "yyyy/MM/dd HH:mm:ss" ) + "' " +
			"where ShopNo = '" + EscapeSql( item.itemNo ) + "';";

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		return;
	}

	/// <summary>
	/// Reads the user's roulette row joined with the item rows of its current RulletNo, in
	/// ItemOrder; the first row sets the header and every row adds an item. With no rows, a fresh
	/// info row with empty dates and zero counters is inserted and mirrored in memory. Init(true)
	/// runs only when no exception occurred.
	/// </summary>
	public override Rullet GetRullet( string userId ) {
		LoadItemsAll();

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.UserId, t1.InitDate, t1.UsableDate, t1.RulletNo, t1.UseCount, t1.InitCount, t2.ItemNo, t2.ItemCount " +
			"from TB_Local_RulletItemList t2 " +
			"left outer join TB_Local_RulletInfo t1 on t1.RulletNo = t2.RulletNo " +
			"where t1.UserId = '" + EscapeSql( userId ) + "' " +
			"order by t2.ItemOrder;";

		Rullet rullet = new Rullet();
		try {
			reader = dbAccess.ExecuteQuery( sql );

			while( reader.Read() ) {
				if( !rullet.isInit ) {
					rullet.userId = reader.GetValue( 0 ).ToString();
					string initStr = reader.GetValue( 1 ).ToString();
					DateTime initValue;
					DateTime.TryParseExact( initStr, "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out initValue );
					rullet.initDate = initValue;
					string usableStr = reader.GetValue( 2 ).ToString();
					DateTime usableValue;
					DateTime.TryParseExact( usableStr, "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out usableValue );
					rullet.usableDate = usableValue;
					rullet.rulletNo = reader.GetInt32( 3 );
					rullet.useCount = reader.GetInt32( 4 );
					rullet.initCount = reader.GetInt32( 5 );
					rullet.rulletItems.Clear();
					rullet.isInit = true;
				}

				Item item = Item.Create(
					reader.GetValue( 6 ).ToString(),
					reader.GetInt32( 7 )
				);
				rullet.rulletItems.Add( item );
			}

			if( !rullet.isInit ) {
				sql =
					"insert into TB_Local_RulletInfo values" +
					"('" + EscapeSql( userId ) + "', '', '', 0, 0, 0);";
				dbAccess.ExecuteQuery( sql );

				rullet.userId = userId;
				DateTime initValue;
				// Parsing an empty string fails and yields DateTime.MinValue, the in-memory form
				// of the empty dates just inserted.
				DateTime.TryParseExact( String.Empty, "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out initValue );
				rullet.initDate = initValue;
				rullet.usableDate = initValue;
				rullet.rulletNo = 0;
				rullet.useCount = 0;
				rullet.initCount = 0;
				rullet.rulletItems.Clear();
				rullet.isInit = true;
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return rullet;
		}

		rullet.Init( true );

		return rullet;
	}

	/// <summary>
	/// Returns the distinct roulette numbers in ascending order without exceptIdx, e.g. 1, 2 and 3
	/// with exceptIdx 2 give [1, 3].
	/// </summary>
	public override List<int> GetRulletIndexes( int exceptIdx ) {
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select distinct t1.RulletNo from TB_Local_RulletItemList t1 order by t1.RulletNo;";

		List<int> idxList = new List<int>();
		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				int idx = reader.GetInt32( 0 );
				if( idx !=  exceptIdx )		idxList.Add( idx );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return idxList;
		}

		return idxList;
	}

	/// <summary>
	/// Writes the dates, roulette number and counters. With setRulletItems, the item list is
	/// replaced by the rows of the stored roulette number.
	/// </summary>
	public override void UpdateRullet( Rullet rullet, bool setRulletItems = false ) {
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"update TB_Local_RulletInfo set " +
			"InitDate = '" + rullet.initDate.ToString( "yyyy/MM/dd HH:mm:ss" ) + "', " +
			"UsableDate = '" + rullet.usableDate.ToString( "yyyy/MM/dd HH:mm:ss" ) + "', " +
			"RulletNo = " + rullet.rulletNo + ", " +
			"UseCount = " + rullet.useCount + ", " +
			"InitCount = " + rullet.initCount + " " +
			"where UserId = '" + EscapeSql( rullet.userId ) + "';";

		try {
			dbAccess.ExecuteQuery( sql );

			if( setRulletItems ) {
				rullet.rulletItems.Clear();
				sql =
					"select t1.ItemNo, t1.ItemCount from TB_Local_RulletItemList t1 " +
					"where t1.RulletNo = " + rullet.rulletNo + " order by t1.ItemOrder;";
				reader = dbAccess.ExecuteQuery( sql );
				while( reader.Read() ) {
					Item item = Item.Create(
						reader.GetValue( 0 ).ToString(),
						reader.GetInt32( 1 )
					);
					rullet.rulletItems.Add( item );
				}
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		return;
	}

	/// <summary>
	/// Returns a new list of the cached methods, in dictionary enumeration order.
	/// </summary>
	public override List<Method> GetMethodsAll() {
		LoadMethodsAll();

		List<Method> methods = new List<Method>();
		foreach( KeyValuePair<string, Method> pair in cachedMethodList ) {
			methods.Add( pair.Value );
		}

		return methods;
	}

	/// <summary>
	/// An unknown number gives a new blank Method, which is not cached.
	/// </summary>
	public override Method GetMethod( string methNo ) {
		LoadMethodsAll();

		if( cachedMethodList.ContainsKey( methNo ) )	return cachedMethodList[ methNo ];
		return new Method();
	}

	/// <summary>
	/// Loads methods once, filling the item and pack caches before the rows are read. Each method's
	/// input, added material and output are created with count 1.
	/// </summary>
	private void LoadMethodsAll() {
		if( methodIsLoaded ) return;
		cachedMethodList.Clear();

		LoadItemsAll();
		LoadItemPacksAll();

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.MethodNo, t1.Name, t1.Description, t1.InputPackNo, t1.AddPackNo, t1.OutputPackNo, t1.Percentage " +
			"from TB_Local_MethodList t1 order by t1.MethodNo;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				Method newMethod = new Method();
				newMethod.methodNo = reader.GetValue( 0 ).ToString();
				newMethod.name = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
				newMethod.description = LocalizationManager.instance.GetText( reader.GetValue( 2 ).ToString() );
				newMethod.input = Item.Create( reader.GetValue( 3 ).ToString(), 1 );
				newMethod.addMaterial = Item.Create( reader.GetValue( 4 ).ToString(), 1 );
				newMethod.output = Item.Create( reader.GetValue( 5 ).ToString(), 1 );
				newMethod.percent = reader.GetFloat( 6 );

				if( !cachedMethodList.ContainsKey( newMethod.methodNo ) )	cachedMethodList.Add( newMethod.methodNo, newMethod );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		methodIsLoaded = true;
	}

	/// <summary>
	/// Collects localized TipMessage1, TipMessage2 and so on until the first empty text, then
	/// returns a random one. Example: texts for 1 to 3 and none for 4 give three tips, even if 5
	/// exists. Random.Range with int arguments excludes the upper bound, so every index is valid.
	/// </summary>
	public override string GetRandomTipMessage() {
		if( cachedTipList.Count == 0 ) {
			int i = 1;
			while( true ) {
				string tipMessage = LocalizationManager.instance.GetText( "TipMessage" + i );
				if( string.IsNullOrEmpty( tipMessage ) )		break;
				cachedTipList.Add( tipMessage );
				++i;
			}
		}

		// With no tips, an empty string is returned, and the next call searches again.
		if( cachedTipList.Count == 0 )		return string.Empty;

		int r = UnityEngine.Random.Range( 0, cachedTipList.Count );
		return cachedTipList[ r ];
	}

	/// <summary>
	/// Picks a random talk with the given state whose comma-separated region key contains regionNo,
	/// or returns an empty string. The talk table is reloaded whenever the cache is empty,
	/// including after a load that found nothing.
	/// </summary>
	public override string GetRandomBugTalk( string regionNo, int state ) {
		if( cachedTalkList.Count == 0 )	LoadBugTalksAll();
		List<TalkMessage> talkList = new List<TalkMessage>();
		for( int i = 0; i < cachedTalkList.Count; ++i ) {
			if( cachedTalkList[i].state == state ) {
				if( Commons.ParseContains( cachedTalkList[i].regionKey, regionNo, true, ',' ) )	talkList.Add( cachedTalkList[i] );
			}
		}

		if( talkList.Count == 0 )		return string.Empty;

		int r = UnityEngine.Random.Range( 0, talkList.Count );
		return talkList[ r ].contents;
	}

	private void LoadBugTalksAll() {
		cachedTalkList.Clear();

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select t1.TalkNo, t1.RegionKey, t1.State " +
			"from TB_Local_BugTalkList t1;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				TalkMessage talkMsg = new TalkMessage();
				// TalkNo is a localization key, and its text becomes the contents.
				talkMsg.contents = LocalizationManager.instance.GetText( reader.GetValue( 0 ).ToString() );
				talkMsg.regionKey = reader.GetValue( 1 ).ToString();
				talkMsg.state = reader.GetInt32( 2 );
				cachedTalkList.Add( talkMsg );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
		}
	}

	/// <summary>
	/// Reads every scenario's id, start state and current process.
	/// </summary>
	public override List<Scenario> GetScenariosAll() {
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		List<Scenario> scenarioList = new List<Scenario>();
		string sql =
			"select t1.ScenarioId, t1.StartState, t1.CurrProcess from TB_Local_ScenarioInfo t1;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				Scenario scenario = new Scenario();
				scenario.id = reader.GetValue( 0 ).ToString();
				scenario.startState = reader.GetValue( 1 ).ToString();
				scenario.currProcess = reader.GetInt32( 2 );

				scenarioList.Add( scenario );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return scenarioList;
		}

		return scenarioList;
	}

	/// <summary>
	/// Only the current process is written back.
	/// </summary>
	public override void UpdateScenario( Scenario scene ) {
		DbAccess dbAccess = DbAccess.instance;

		string sql =
			"update TB_Local_ScenarioInfo set CurrProcess = " + scene.currProcess.ToString() + " where ScenarioId = '" + scene.id + "';";

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}
	}

	/// <summary>
	/// Reads mail from the local box. MailNo is read as an int and widened to ulong, and blank
	/// dates give DateTime.MinValue.
	/// </summary>
	public override List<Mail> GetMailListAll() {
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		List<Mail> mailList = new List<Mail>();
		string sql =
			"select t1.MailNo, t1.Title, t1.RewardNo, t1.RewardCount, t1.GetDate, t1.DueDate " +
			"from TB_Local_MailBoxList t1;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				Mail mail = new Mail();
				mail.mailNo = (ulong) reader.GetInt32( 0 );
				mail.title = reader.GetValue( 1 ).ToString();
				mail.rewardNo = reader.GetValue( 2 ).ToString();
				mail.rewardCount = reader.GetInt32( 3 );
				DateTime timeVal;
				DateTime.TryParseExact( reader.GetValue( 4 ).ToString(), "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out timeVal );
				mail.getDate = timeVal;
				DateTime.TryParseExact( reader.GetValue( 5 ).ToString(), "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out timeVal );
				mail.dueDate = timeVal;
				mail.isLocal = true;
				mailList.Add( mail );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return mailList;
		}

		return mailList;
	}

	/// <summary>
	/// Only local mail is stored. After the insert, the new MailNo is found by title, reward and
	/// get time, taking the first matching row when several share them.
	/// </summary>
	public override void AddMail( Mail newMail ) {
		if( !newMail.isLocal ) return;
		
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"insert into TB_Local_MailBoxList (Title, RewardNo, RewardCount, GetDate, DueDate) " +
			"values('" + EscapeSql( newMail.title ) + "', '" + EscapeSql( newMail.rewardNo ) + "', '" + newMail.rewardCount + "', '" +
			newMail.getDate.ToString( "yyyy/MM/dd HH:mm:ss" ) + "', '" + newMail.dueDate.ToString( "yyyy/MM/dd HH:mm:ss" ) + "');";

		try {
			dbAccess.ExecuteQuery( sql );
			sql =
				"select MailNo from TB_Local_MailBoxList where Title = '" + EscapeSql( newMail.title ) + "' and RewardNo = '" + EscapeSql( newMail.rewardNo ) +
				"' and GetDate = '" + newMail.getDate.ToString( "yyyy/MM/dd HH:mm:ss" ) + "';";
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				newMail.mailNo = (ulong)reader.GetInt32( 0 );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}
	}

	/// <summary>
	/// Only local mail is deleted, by MailNo.
	/// </summary>
	public override void RemoveMail( Mail rmMail ) {
		if( !rmMail.isLocal ) return;

		DbAccess dbAccess = DbAccess.instance;
		string sql = "delete from TB_Local_MailBoxList where MailNo = " + rmMail.mailNo + ";";

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}
	}

	/// <summary>
	/// Returns history entries in HistoryNo order; blank dates give DateTime.MinValue.
	/// </summary>
	public override List<MoneyHistory> GetGemHistories() {
		List<MoneyHistory> histories = new List<MoneyHistory>();
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select HistoryNo, Context, Payment, CurrencyCode, GemCount, OwnedCount, WrittenDate from TB_Local_GemHistory order by HistoryNo;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				MoneyHistory his = new MoneyHistory();
				his.historyNo = reader.GetInt32( 0 );
				his.context = reader.GetValue( 1 ).ToString();
				his.payment = reader.GetFloat( 2 );
				his.currencyCode = reader.GetValue( 3 ).ToString();
				his.count = reader.GetInt32( 4 );
				his.ownedCount = reader.GetInt32( 5 );
				DateTime timeValue;
				DateTime.TryParseExact( reader.GetValue( 6 ).ToString(), "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out timeValue );
				his.writtenDate = timeValue;

				histories.Add( his );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return histories;
		}

		return histories;
	}

	/// <summary>
	/// Inserts one entry and reads its number with SQLite's last_insert_rowid(), the rowid of the
	/// latest insert on the connection. The number is stored on history and returned; on failure,
	/// the previous historyNo is returned.
	/// </summary>
	public override int AddGemHistory( MoneyHistory history ) {
		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string timeStr = history.writtenDate.ToString( "yyyy/MM/dd HH:mm:ss" );
		string sql =
			"insert into TB_Local_GemHistory (Context, Payment, CurrencyCode, GemCount, OwnedCount, WrittenDate) " +
			"values ('" + EscapeSql( history.context ) + "', " + history.payment + ", '" + EscapeSql( history.currencyCode ) + "', " + history.count + ", " + history.ownedCount +
			", '" + timeStr + "');";

		try {
			dbAccess.ExecuteQuery( sql );

			sql = "select last_insert_rowid();";
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				history.historyNo = reader.GetInt32( 0 );
			}

			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return history.historyNo;
		}
		
		return history.historyNo;
	}

	public override void RemoveGemHistory( int historyNo ) {
		DbAccess dbAccess = DbAccess.instance;
		string sql = "delete from TB_Local_GemHistory where HistoryNo = '" + historyNo + "';";

		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}
	}

	/// <summary>
	/// Returns daily reward entries in EventCount order. An entry with a blank CompleteDate is
	/// available (currCount 1); a dated one is claimed (currCount 0). The whole cycle is reset when
	/// its run of claims was broken or finished before today.
	/// </summary>
	public override List<EventItem> GetDailyEventItems() {
		LoadItemPacksAll();

		List<EventItem> items = new List<EventItem>();

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		bool checkDaily = false;
		EventItem prevItem = null;
		bool isFirstItem = true;
		string sql =
			"select EventCount, ItemNo, ItemCount, CompleteDate from TB_Local_DailyEventItemList order by EventCount;";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			while( reader.Read() ) {
				Item item = Item.Create(
					reader.GetValue( 1 ).ToString(), reader.GetInt32( 2 )
				);
				EventItem evtItem = new EventItem(
					"DailyEvent", item, reader.GetInt32( 0 )
				);
				string timeStr = reader.GetValue( 3 ).ToString();
				DateTime timeValue;
				DateTime.TryParseExact( timeStr, "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out timeValue );
				evtItem.clearDate = timeValue;
				evtItem.maxCount = 1;
				// DateTime.MinValue is what TryParseExact leaves for a blank CompleteDate.
				if( evtItem.clearDate == DateTime.MinValue ) {
					evtItem.currCount = 1;
					// Only the first available entry checks its predecessor. When that claim is
					// not dated exactly at midnight today or midnight yesterday, as whole DateTime
					// values, checkDaily resets the cycle. Example: entries 1 to 3 claimed, with
					// entry 3 dated three days back, make entry 4 trigger a reset.
					if( isFirstItem ) {
						if( prevItem != null ) {
							if( prevItem.clearDate != DateTime.Today && prevItem.clearDate != DateTime.Today - (new TimeSpan( 1, 0, 0, 0 )) ) {
								checkDaily = true;
							}
						}
						isFirstItem = false;
					}
				} else {
					evtItem.currCount = 0;
				}
				prevItem = evtItem;

				items.Add( evtItem );
			}
			if( prevItem != null ) {
				// The final entry cleared before today means the cycle finished, so a new one starts.
				if( prevItem.clearDate != DateTime.MinValue && prevItem.clearDate < DateTime.Today ) {
					checkDaily = true;
				}
			}
			// A reset clears every CompleteDate in the table and marks all entries available in
			// memory.
			if( checkDaily ) {
				sql = "update TB_Local_DailyEventItemList set CompleteDate = '';";
				dbAccess.ExecuteQuery( sql );
				for( int i = 0; i < items.Count; ++i ) {
					items[i].currCount = 1;
					items[i].clearDate = DateTime.MinValue;
				}
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return items;
		}

		return items;
	}

	/// <summary>
	/// Only DailyEvent entries that were just claimed (currCount 0) are written, with clearDate as
	/// their CompleteDate. Other cases run no statement and leave the connection untouched.
	/// </summary>
	public override void UpdateEventItem( EventItem evtItem ) {
		DbAccess dbAccess = DbAccess.instance;

		string sql = String.Empty;
		switch( evtItem.itemNo ) {
		case "DailyEvent" :
			if( evtItem.currCount == 0 )
				sql =
					"update TB_Local_DailyEventItemList set CompleteDate = '" + evtItem.clearDate.ToString( "yyyy/MM/dd HH:mm:ss" ) +
					"' where EventCount = '" + evtItem.eventCount + "';";
			break;
		default :
			break;
		}

		try {
			if( sql != String.Empty ) {
				dbAccess.ExecuteQuery( sql );
				dbAccess.CloseSqlConnection( false );
			}
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		return;
	}


	/// <summary>
	/// Returns the current user's PvP row, creating it first when it is absent. Returns null when
	/// no row can be read or the query fails before one is read.
	/// </summary>
	public override PvPInfo GetPvPInfo() {
		PvPInfo pvpInfo = null;

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select UserId, CurrCount, DailyMaxCount, InitDate, CurrChangeCount, maxChangeCount, CurrWinCount, StartTime, OpponentId " +
			"from TB_Local_PvPZoneInfo where UserId = '" + EscapeSql( User.instance.userId ) + "';";

		try {
			reader = dbAccess.ExecuteQuery( sql );
			if( reader.Read() ) {
				// Local DB에 유저 정보가 있으면 해당내용을 리턴 하는 부분
				pvpInfo = new PvPInfo();
				pvpInfo.user = User.instance;

				pvpInfo.currPvPCoinCount = reader.GetInt32( 1 );
				pvpInfo.maxPvPCoinCount = reader.GetInt32( 2 );
				
				// initDate and startTime are passed as out arguments, so they must stay fields
				// rather than properties. A blank or malformed time leaves DateTime.MinValue.
				DateTime.TryParseExact( reader.GetValue(3).ToString(), "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out pvpInfo.initDate );
				
				pvpInfo.currChangeCount = reader.GetInt32( 4 );
				pvpInfo.maxChangeCount = reader.GetInt32( 5 );			
				pvpInfo.currWinCount = reader.GetInt32( 6 );
				
				DateTime.TryParseExact( reader.GetValue(7).ToString(), "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out pvpInfo.startTime );
				
				pvpInfo.opponentUserId = reader.GetValue(8).ToString();

			} else { //Local DB에 유저 정보가 없으면 새로 INSERT 하는 부분
				// Only UserId is given, so every other column takes whatever the table defines for
				// it, and the repeated select then reads those values.
				string insertSql = "insert into TB_Local_PvPZoneInfo (UserId) values ('" + EscapeSql( User.instance.userId ) + "');";
				dbAccess.ExecuteQuery( insertSql );

				reader = dbAccess.ExecuteQuery( sql );

				if( reader.Read() ) {
					pvpInfo = new PvPInfo();
					pvpInfo.user = User.instance;

					pvpInfo.currPvPCoinCount = reader.GetInt32( 1 );
					pvpInfo.maxPvPCoinCount = reader.GetInt32( 2 );
					DateTime.TryParseExact( reader.GetValue(3).ToString(), "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out pvpInfo.initDate );
					pvpInfo.currChangeCount = reader.GetInt32( 4 );
					pvpInfo.maxChangeCount = reader.GetInt32( 5 );			
					pvpInfo.currWinCount = reader.GetInt32( 6 );
					DateTime.TryParseExact( reader.GetValue(7).ToString(), "yyyy/MM/dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out pvpInfo.startTime );
					pvpInfo.opponentUserId = reader.GetValue(8).ToString();
				}
			}

			dbAccess.CloseSqlConnection( false );
		}

		catch {
			dbAccess.CloseSqlConnection( false );
			return pvpInfo;
		}

		return pvpInfo;
	}

	/// <summary>
	/// Writes the counters, the init and start times and the opponent; DailyMaxCount and
	/// maxChangeCount are not written. The row is chosen by pvpInfo.userId.
	/// </summary>
	public override void UpdatePvPInfo( PvPInfo pvpInfo ) {
		DbAccess dbAccess = DbAccess.instance;

		string sql =
			"update TB_Local_PvPZoneInfo set CurrCount = '" + pvpInfo.currPvPCoinCount + "', InitDate = '" +  
			pvpInfo.initDate.ToString("yyyy/MM/dd HH:mm:ss") + "', CurrChangeCount = '" + pvpInfo.currChangeCount + "'" +
            ", CurrWinCount = '" + pvpInfo.currWinCount + "', StartTime = '" + pvpInfo.startTime.ToString("yyyy/MM/dd HH:mm:ss")  +
            "', OpponentId = '" + EscapeSql( pvpInfo.opponentUserId ) + "'" + " where UserId = '" + EscapeSql( pvpInfo.userId ) + "';";
		
		try {
			dbAccess.ExecuteQuery( sql );
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return;
		}

		return;
	}

	/// <summary>
	/// Reads every reward rank row in table order; rank names go through localization.
	/// </summary>
	public override List<PvPClass> GetPvPClassesAll() {
		List<PvPClass> classList = new List<PvPClass>();

		DbAccess dbAccess = DbAccess.instance;

		SqliteDataReader reader;
		string sql =
			"select RankType, RankName, ObjectId, RewardIdx, RewardRanking, RewardRate, RewardItemNo, RewardItemCount from TB_Local_PvPRewardRankList;";
		
		try {

			reader = dbAccess.ExecuteQuery( sql );

			while( reader.Read() ) {
				PvPClass newClass = new PvPClass();
				newClass.pvpRankType = reader.GetValue( 0 ).ToString();
				newClass.pvpRankName = LocalizationManager.instance.GetText( reader.GetValue( 1 ).ToString() );
				newClass.objectId = reader.GetValue( 2 ).ToString();
				newClass.pvpRankId = reader.GetInt32( 3 );
				newClass.rankCondition = reader.GetInt32( 4 );
				newClass.rateCondition = reader.GetFloat( 5 );
				newClass.rewardNo = reader.GetValue( 6 ).ToString();
				newClass.rewardCount = reader.GetInt32( 7 );

				classList.Add( newClass );
			}
			dbAccess.CloseSqlConnection( false );
		}
		catch {
			dbAccess.CloseSqlConnection( false );
			return classList;
		}

		return classList;
	}

	#endregion

}
