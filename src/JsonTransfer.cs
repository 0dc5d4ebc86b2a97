/*
 * Converts between server or storage JSON and the game's runtime objects, using LitJson. Server
 * responses are read either into a flat string map, with FlatValue turning each value into a
 * string, or into a list of Mail objects. Local game state, gathered from the manager singletons,
 * is written out table by table as a backup. RestoreFromJson walks such a set of tables and
 * replays it into the local database as SQL statements, one row per frame. A board and its deck
 * are written to JSON by GetJsonDeckData and rebuilt by GetBoardByJson, which reads the same keys
 * back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class JsonTransfer : MonoBehaviour {
	//응답 처리---------------------------------------------------------------------

	public static Dictionary<string, string> ParseJson( string contents) {

		// Result shapes: an error response gives one "error" entry; three top-level members with
		// an object in "data" give one entry per data field; an array in "data" is unwrapped or
		// kept whole as described below. Any other response returns an empty map.
		Dictionary<string, string> dic = new Dictionary<string, string>();

		// ToObject throws on text that is not valid JSON, and the exception reaches the caller.
		JsonData jd = JsonMapper.ToObject ( contents);

		//에러 발생시
		if( jd["error"].ToString() == "true")
		{	
			// Only the message is kept, so callers test for the "error" key to tell a failure from
			// a success.
			dic.Add ("error", jd["message"].ToString());
			
			return dic;
		}

		//데이터(단일)가 있을 때
		else if( jd.Count == 3 && jd["data"].IsObject)
		{
			// This branch needs exactly three top-level members, so a response with any other
			// count falls past every branch.
			JsonData jdd = jd["data"];
			// Keys are copied into a list so they can be indexed. For example
			// {"gold":5,"items":[1,2]} gives gold→"5" and items→"[1,2]".
			List<string> listKey = new List<string>( jdd.Keys);
			for( int i=0 ; i<listKey.Count ; i++) {
				dic.Add( listKey[i], FlatValue( jdd[listKey[i]]));
			}
		}

		//데이터(리스트)가 있을 때
		else if( jd.Count == 3 && jd["data"].IsArray)
		{
			JsonData jdd = jd["data"];
			// A one-element array is unwrapped and flattened like an object. A longer array is
			// kept whole as JSON text under "data" for the caller to parse, and an empty one maps
			// "data" to an empty string.
			if( jdd.Count == 1) {
				JsonData jddd = jdd[0];
				List<string> listKey = new List<string>( jddd.Keys);
				for( int i=0 ; i<listKey.Count ; i++) {
					// As in the object branch, nested values go through ToJson and a JSON null
					// becomes an empty string.
					dic.Add( listKey[i], FlatValue( jddd[listKey[i]]));
				}
			}
			else if( jdd.Count > 0)
				dic.Add ("data", jdd.ToJson());
			else
				dic.Add ("data", string.Empty);
		}

		return dic;
	} //func end

	// A value of the flat map: empty for a JSON null, the JSON text of an object or array.
	static string FlatValue( JsonData elm) {
		// The null test comes first because a JSON null member is held as a null reference, and
		// reading IsObject on it would throw.
		if( elm == null)
			return string.Empty;
		if( elm.IsObject || elm.IsArray)
			return elm.ToJson();
		return elm.ToString();
	}

	/// <summary>
	/// Mails come from the "data" array. An error response or any other shape yields an empty list,
	/// never null.
	/// </summary>
	public static List<Mail> ParseMailJson( string contents) {
		
		List<Mail> mailList = new List<Mail>();
		
		JsonData jd = JsonMapper.ToObject ( contents);

		//에러 발생시
		if( jd["error"].ToString() == "true") {
			return mailList;
		}

		//데이터가 있을 때
		else if( jd.Count == 3 && jd["data"].IsArray) {

			for( int i=0 ; i<jd["data"].Count ; i++) {
				JsonData jdd = jd["data"][i];

				//서버 일시 정지
				if( jdd.Keys.Contains("enable") && jdd["enable"].ToString() != "Y") {
					// A row whose "enable" is present and not "Y" marks the server disabled and
					// ends the loop. Rows after it are dropped, while mails already added are
					// still returned.
					User.instance.serverEnabled = false;
					break;
				}

				Mail mailInfo = new Mail();
				// A non-numeric keyid or rewarditemcnt makes Parse throw, which aborts the whole
				// parse.
				mailInfo.mailNo      = ulong.Parse( jdd["keyid"].ToString());
				mailInfo.title       = jdd["title"].ToString();
				mailInfo.rewardNo    = jdd["rewarditem"].ToString();
				mailInfo.rewardCount = int.Parse( jdd["rewarditemcnt"].ToString());
				// expiredate is an eight-digit year-month-day string, parsed with the current
				// culture. The result is midnight at the start of that day.
				mailInfo.dueDate     = DateTime.ParseExact( jdd["expiredate"].ToString(), "yyyyMMdd", null);
				mailInfo.isLocal     = false;

				// Because dueDate is midnight, a mail whose expiry day is today is already
				// dropped. Only mails with a later day are kept.
				if( mailInfo.dueDate < DateTime.Now) {
					mailInfo = null;
				}
				else {
					mailList.Add ( mailInfo);
				}
			}
		}

		return mailList;
	} //func end


	//백업 --------------------------------------------------------------------

	public static string GetJsonBackup( string buildVersion, string dbVersion) {
		// Builds {"backupdata":{"BuildVersion","DBVersion","Tables":{...}}}. Each table name maps
		// to rows keyed by database column names, and a leading '@' marks a key column that
		// RestoreFromJson turns into a where clause.
		JsonData jd = new JsonData();
		jd["backupdata"] = new JsonData();
		JsonData jdBaseInfo = jd["backupdata"];
		jdBaseInfo["BuildVersion"] = buildVersion;
		jdBaseInfo["DBVersion"] = dbVersion;

		jdBaseInfo["Tables"] = new JsonData();
		JsonData jdTables = jdBaseInfo["Tables"];

		//v.1.4 추가 항목들--------------------------

		if( GAMEManager.CompareVersion( dbVersion, "1.4") >= 0) 
		{
			// Tables are filled only when dbVersion is 1.4 or later. For an older version the
			// backup carries the two version strings and no table rows.
			jdTables["TB_Local_BoardList"] = new JsonData();
			JsonData jdBoard = jdTables["TB_Local_BoardList"];
			jdTables["TB_Local_DeckInfo"] = new JsonData();
			JsonData jdBoardDeck = jdTables["TB_Local_DeckInfo"];
			// Each board yields one BoardList row and one DeckInfo row, both keyed by the board
			// number.
			List<Board> boards = CoinManager.instance.GetBoardsAll();
			for( int i=0 ; i<boards.Count ; i++) {
				JsonData jdBoardRow = new JsonData();
				jdBoardRow["@BoardNo"] = boards[i].boardNo;
				jdBoardRow["BoardLevel"] = boards[i].level;
				jdBoardRow["Experience"] = boards[i].currExp;
				jdBoardRow["Usable"] = ( boards[i].isUsable ? "Y" : "N");
				jdBoard.Add( jdBoardRow);

				// The deck array must hold at least five coins: slots 0 to 3 go to UnitCoin1-4 and
				// slot 4 goes to LegendCoin.
				Coin[] deck = CoinManager.instance.GetDeckUnitCoins( boards[i]);
				JsonData jdBoardDeckRow = new JsonData();
				jdBoardDeckRow["@DeckNo"] = boards[i].boardNo;
				jdBoardDeckRow["UnitCoin1"] = deck[0].coinNo;
				jdBoardDeckRow["UnitCoin2"] = deck[1].coinNo;
				jdBoardDeckRow["UnitCoin3"] = deck[2].coinNo;
				jdBoardDeckRow["UnitCoin4"] = deck[3].coinNo;
				jdBoardDeckRow["LegendCoin"] = deck[4].coinNo;
				jdBoardDeck.Add( jdBoardDeckRow);
			}
			jdTables["TB_Local_QuestList"] = new JsonData();
			JsonData jdQuest = jdTables["TB_Local_QuestList"];
			List<Quest> quests = QuestManager.instance.GetQuestList(false);
			for( int i=0 ; i<quests.Count ; i++) {
				JsonData jdQuestRow = new JsonData();
				jdQuestRow["@QuestNo"] = quests[i].questNo;
				// All times in the backup use the "yyyy/MM/dd HH:mm:ss" pattern.
				jdQuestRow["CreateTime"] = quests[i].createTime.ToString( "yyyy/MM/dd HH:mm:ss");
				jdQuestRow["CurrCount"] = quests[i].currClearedCount;
				jdQuestRow["CurrState"] = quests[i].currState.ToString();
				jdQuest.Add( jdQuestRow);
			}
			jdTables["TB_Local_RegionList"] = new JsonData();
			JsonData jdRegion = jdTables["TB_Local_RegionList"];
			List<Region> regions = GAMEManager.instance.regions;
			for( int i=0 ; i<regions.Count ; i++) {
				JsonData jdRegionRow = new JsonData();
				jdRegionRow["@RegionNo"] = regions[i].regionNo;
				// Clear time and stage order are looked up by region number, so every listed
				// region needs an entry in both User collections.
				jdRegionRow["LastClearTime"] = User.instance.regionClearTime[regions[i].regionNo].ToString( "yyyy/MM/dd HH:mm:ss");
				jdRegionRow["ClearStageOrder"] = User.instance.regionClearStageOrder[regions[i].regionNo];
				jdRegion.Add( jdRegionRow);
			}
			jdTables["TB_Local_CoinList"] = new JsonData();
			JsonData jdCoin = jdTables["TB_Local_CoinList"];
			List<Coin> coins = DataManager.instance.GetCoinAll();
			for( int i=0 ; i<coins.Count ; i++) {
				JsonData jdCoinRow = new JsonData();
				jdCoinRow["@CoinNo"] = coins[i].coinNo;
				jdCoinRow["Count"] = coins[i].haveCount;
				jdCoinRow["TotalCount"] = coins[i].totalCount;
				jdCoin.Add( jdCoinRow);
			}
			jdTables["TB_Local_UnitList"] = new JsonData();
			JsonData jdUnit = jdTables["TB_Local_UnitList"];
			List<Unit> units = DataManager.instance.GetUnitAll(false);
			for( int i=0 ; i<units.Count ; i++) {
				JsonData jdUnitRow = new JsonData();
				jdUnitRow["@UnitNo"] = units[i].no;
				if( units[i].isHeroUnit) {
					jdUnitRow["Level"] = units[i].level;
					jdUnitRow["Experience"] = units[i].experience;
					jdUnitRow["EvolutionLevel"] = units[i].evolutionLevel;
				}
				else {
					// Non-hero units store Level 0. Experience and evolution level are written the
					// same way for both kinds.
					jdUnitRow["Level"] = 0;
					jdUnitRow["Experience"] = units[i].experience;
					jdUnitRow["EvolutionLevel"] = units[i].evolutionLevel;
				}
				jdUnit.Add( jdUnitRow);
			}
			jdTables["TB_Local_ChestSlotList"] = new JsonData();
			JsonData jdChest = jdTables["TB_Local_ChestSlotList"];
			List<ChestSlot> chestInv = DataManager.instance.GetChestInventoryAll();
			for( int i=0 ; i<chestInv.Count ; i++) {
				JsonData jdChestRow = new JsonData();
				jdChestRow["@SlotNo"] = chestInv[i].slotNo;
				jdChestRow["Usable"] = ( chestInv[i].isUsable ? "Y" : "N");
				if( chestInv[i].isEmpty) {
					// An empty slot writes empty strings, so its row still has every column.
					jdChestRow["ChestNo"] = string.Empty;
					jdChestRow["ChestType"] = string.Empty;
					jdChestRow["GetTime"] = string.Empty;
				}
				else {
					jdChestRow["ChestNo"] = chestInv[i].chest.itemNo;
					jdChestRow["ChestType"] = chestInv[i].chest.type.ToString();
					jdChestRow["GetTime"] = chestInv[i].chest.getTime.ToString( "yyyy/MM/dd HH:mm:ss");
				}
				jdChest.Add( jdChestRow);
			}
			// The mailbox table is written only when mails exist. With none, the backup has no
			// such table, and a restore leaves the stored mailbox rows untouched.
			List<Mail> mails = DataManager.instance.GetMailListAll();
			if( mails.Count > 0) {
				jdTables["TB_Local_MailBoxList"] = new JsonData();
				JsonData jdMail = jdTables["TB_Local_MailBoxList"];
				for( int i=0 ; i<mails.Count ; i++) {
					JsonData jdMailRow = new JsonData();
					// Mail rows have no '@' column, so a restore clears the table and inserts
					// these rows rather than updating existing ones.
					jdMailRow["Title"] = mails[i].title;
					jdMailRow["RewardNo"] = mails[i].rewardNo;
					jdMailRow["RewardCount"] = mails[i].rewardCount;
					jdMailRow["GetDate"] = mails[i].getDate.ToString( "yyyy/MM/dd HH:mm:ss");
					jdMailRow["DueDate"] = mails[i].dueDate.ToString( "yyyy/MM/dd HH:mm:ss");
					jdMail.Add( jdMailRow);
				}
			}
			jdTables["TB_Local_ItemList"] = new JsonData();
			JsonData jdItem = jdTables["TB_Local_ItemList"];
			List<Item> items = DataManager.instance.GetStoredItemsAll();
			for( int i=0 ; i<items.Count ; i++) {
				JsonData jdItemRow = new JsonData();
				jdItemRow["@ItemNo"] = items[i].itemNo;
				jdItemRow["CurrCount"] = items[i].currCount;
				jdItemRow["TotalCount"] = items[i].totalCount;
				jdItem.Add( jdItemRow);
			}
			jdTables["TB_Local_ShopList"] = new JsonData();
			JsonData jdShop = jdTables["TB_Local_ShopList"];
			List<ShopItem> shopItems = DataManager.instance.GetShopItems();
			for( int i=0 ; i<shopItems.Count ; i++) {
				JsonData jdShopRow = new JsonData();
				jdShopRow["@ShopNo"] = shopItems[i].itemNo;
				if( shopItems[i].shopItem != null) {
					// ItemNo is left out when the shop entry has no item, so such rows lack that
					// column.
					jdShopRow["ItemNo"] = shopItems[i].shopItem.itemNo;
				}
				jdShopRow["DefaultCount"] = shopItems[i].maxCount;
				jdShopRow["CostValue"] = shopItems[i].cost;
				jdShopRow["Usable"] = ( shopItems[i].isUsable ? "Y" : "N");
				jdShopRow["PurchaseCount"] = shopItems[i].currCount;
				jdShopRow["LastTime"] = shopItems[i].lastInitTime.ToString( "yyyy/MM/dd HH:mm:ss");
				jdShop.Add( jdShopRow);
			}
			jdTables["TB_Local_ScenarioInfo"] = new JsonData();
			JsonData jdScenario = jdTables["TB_Local_ScenarioInfo"];
			List<Scenario> scenarios = DataManager.instance.GetScenariosAll();
			for( int i=0 ; i<scenarios.Count ; i++) {
				JsonData jdScenarioRow = new JsonData();
				jdScenarioRow["@ScenarioId"] = scenarios[i].id;
				jdScenarioRow["CurrProcess"] = scenarios[i].currProcess;
				jdScenario.Add( jdScenarioRow);
			}
			jdTables["TB_Local_DailyEventItemList"] = new JsonData();
			JsonData jdEventItem = jdTables["TB_Local_DailyEventItemList"];
			List<EventItem> eventItems = ItemManager.instance.GetDailyEventItems();
			for( int i=0 ; i<eventItems.Count ; i++) {
				JsonData jdEventItemRow = new JsonData();
				jdEventItemRow["@EventCount"] = eventItems[i].eventCount;
				jdEventItemRow["CompleteDate"] = eventItems[i].clearDate.ToString( "yyyy/MM/dd HH:mm:ss");
				jdEventItem.Add( jdEventItemRow);
			}
			jdTables["TB_Local_PvPZoneInfo"] = new JsonData();
			JsonData jdPvPZone = jdTables["TB_Local_PvPZoneInfo"];
			// PvP zone and user info are single objects rather than arrays, and RestoreFromJson
			// treats each one as a single row.
			PvPInfo pvpInfo = PvPManager.instance.GetPvPInfo();
			jdPvPZone["UserId"] = pvpInfo.userId;
			jdPvPZone["CurrCount"] = pvpInfo.currPvPCoinCount;
			jdPvPZone["DailyMaxCount"] = pvpInfo.maxPvPCoinCount;
			jdPvPZone["InitDate"] = pvpInfo.initDate.ToString( "yyyy/MM/dd HH:mm:ss");
			jdPvPZone["CurrChangeCount"] = pvpInfo.currChangeCount;
			jdPvPZone["MaxChangeCount"] = pvpInfo.maxChangeCount;
			jdPvPZone["CurrWinCount"] = pvpInfo.currWinCount;
			jdPvPZone["StartTime"] = pvpInfo.startTime.ToString( "yyyy/MM/dd HH:mm:ss");
			jdPvPZone["OpponentId"] = pvpInfo.opponentUserId;
			jdTables["TB_Local_UserInfo"] = new JsonData();
			JsonData jdUser = jdTables["TB_Local_UserInfo"];
			jdUser["UserId"] = User.instance.userId;
			jdUser["NickName"] = User.instance.nickName;
			jdUser["UserLevel"] = User.instance.level;
			jdUser["UserExp"] = User.instance.experience;
			jdUser["BoardNo"] = User.instance.currBoardNo;
			jdUser["DBVersion"] = User.instance.version;
			jdUser["BlueGem"] = Money.blueGem.value;
			jdUser["PinkGem"] = Money.pinkGem.value;
			jdUser["RenameCount"] = User.instance.renameCount;
		}

		// The whole nested JsonData tree is serialized in one call.
		return jd.ToJson();
	} //func end

	/// <summary>
	/// Wraps a value as an SQL string literal and doubles each single quote, so it's becomes
	/// 'it''s'. Every value, numbers included, is written as text.
	/// </summary>
	private static string SqlValue( string value) {
		return "'" + value.Replace( "'", "''") + "'";
	}

	/// <summary>
	/// Wraps an identifier in double quotes and doubles any double quote inside it, so
	/// TB_Local_ShopList becomes "TB_Local_ShopList".
	/// </summary>
	private static string SqlName( string name) {
		return "\"" + name.Replace( "\"", "\"\"") + "\"";
	}

	/// <summary>
	/// Runs as a coroutine and reads top-level "DBVersion" and "Tables" members. It restores only
	/// when the running dbVersion is at least the backup's, and it reports through at most one of
	/// the two callbacks.
	/// </summary>
	public static IEnumerator RestoreFromJson( string jsonData, string buildVersion, string dbVersion
			, EventDelegate.Callback sucCallback=null, EventDelegate.Callback failCallback=null) {
		
		JsonData restoreData = JsonMapper.ToObject( jsonData);
		string restoreDBVersion = restoreData["DBVersion"].ToString();

		//DB 버전이 같거나 큰 경우에만 실행
		if( GAMEManager.CompareVersion ( dbVersion, restoreDBVersion) >= 0) {

			// tables is the same object as restoreData["Tables"], so the shop list replaced below
			// is the one the table loop reads later.
			JsonData tables = restoreData["Tables"];
			
			//DB 버전이 1.3일 때
			if( GAMEManager.CompareVersion ( restoreDBVersion, "1.3") == 0) {
				try {
					// Backups from 1.3 have their shop rows renumbered. Shop0018, 0021, 0023 and
					// 0025 are dropped, and for example Shop0022 becomes Shop0021, so renamed rows
					// never collide with the dropped numbers.
					JsonData shopItems = restoreData["Tables"]["TB_Local_ShopList"];
					JsonData shopNew = new JsonData();
					for( int i=0 ; i<shopItems.Count ; i++) {
						JsonData item = shopItems[i];
						string shopNo = item["@ShopNo"].ToString();
						if( shopNo == "Shop0018" || shopNo == "Shop0021" || shopNo == "Shop0023" || shopNo == "Shop0025") continue;
						if( shopNo == "Shop0019") item["@ShopNo"] = "Shop0034";
						else if( shopNo == "Shop0022") item["@ShopNo"] = "Shop0021";
						else if( shopNo == "Shop0024") item["@ShopNo"] = "Shop0022";
						else if( shopNo == "Shop0026") item["@ShopNo"] = "Shop0023";
						shopNew.Add( item);
					}
					restoreData["Tables"]["TB_Local_ShopList"] = shopNew;
				}
				catch {
					// A failure while rewriting the shop list, such as a missing table, ends the
					// restore before any SQL runs.
					if( failCallback != null) failCallback();
					yield break;
				}
			}

			DbAccess dbAccess = DbAccess.instance;
			List<string> tableNames = new List<string>( tables.Keys);
			
			//테이블 별 실행
			for( int i=0 ; i<tableNames.Count ; i++) {
				
				JsonData table = tables[ tableNames[i]];
				// An object table counts as a single row, and an array gives one row per element.
				int count = 1;
				if( table.IsArray)
					count = table.Count;

				//Row 별 실행
				for( int j=0 ; j<count ; j++) {
					// A row with any '@' column becomes an update of its other columns; otherwise
					// it becomes an insert of all columns. For example
					// {"@BoardNo":"B1","BoardLevel":2} gives update "TB_Local_BoardList" set
					// "BoardLevel"='2' where "BoardNo"='B1';
					string sql = "update " + SqlName( tableNames[i]) + " set";
					string whereClause = string.Empty;

					JsonData row = null;
					if( table.IsArray)
						row = table[j];
					else
						row = table;

					List<string> columnNames = new List<string>( row.Keys);

					//Column 별 실행
					for( int k=0 ; k<columnNames.Count ; k++) {
						string columnName = columnNames[k];
						if( columnName.Length > 0 && columnName[0] == '@') {
							if (whereClause == string.Empty)
								whereClause += " where";
							// The '@' is stripped from the name used in the where clause. The
							// length check keeps an empty column name from throwing on
							// columnName[0].
							whereClause += " " + SqlName( columnName.Substring(1)) + "=" + SqlValue( row[columnName].ToString());
						}
					}

					//Update 구문
					if( whereClause != string.Empty) {
						string setClause = string.Empty;
						for( int k=0 ; k<columnNames.Count ; k++) {
							string columnName = columnNames[k];
							if( columnName.Length > 0 && columnName[0] == '@') 
								continue;
							if( setClause != string.Empty)
								setClause += ",";
							setClause += " " + SqlName( columnName) + "=" + SqlValue( row[columnName].ToString());
						}
						sql = sql + setClause + whereClause + ";";
					}
					//Insert 구문
					else {
						sql = "insert into " + SqlName( tableNames[i]) + " (";
						string columnClause = string.Empty;
						string valueClause = string.Empty;
						for( int k=0 ; k<columnNames.Count ; k++) {
							string columnName = columnNames[k];
							if( columnClause != string.Empty)
								columnClause += ",";
							columnClause += SqlName( columnName);
							if( valueClause != string.Empty)
								valueClause += ",";
							valueClause += SqlValue( row[columnName].ToString());
						}
						sql = sql + columnClause + ") values (" + valueClause + ");";
					}
					
					// The table is cleared only before its first row, and only when that row is an
					// insert, so an insert-style table ends up holding just the backup rows.
					try {
						//Insert 구문일 때 기존 데이터 초기화
						if( j == 0 && sql.Substring(0, 6) == "insert") {
							dbAccess.ExecuteQuery( "delete from " + SqlName( tableNames[ i]) + ";");
						}
						dbAccess.ExecuteQuery( sql);
					}
					catch {
						if( failCallback != null)
							failCallback();
						// On failure the connection is closed with CloseSqlConnection(false) and
						// the coroutine stops. Statements already run are not undone by this code.
						dbAccess.CloseSqlConnection(false);
						yield break;
					}

					// Yields one frame per row, so restoring N rows takes at least N frames.
					yield return null;
				}
			}

			//DB 업그레이드에 대한 마지막 과정
			string versionSql = "update TB_Local_UserInfo set DBVersion=" + SqlValue( dbVersion) + ";";
			try {
				// After every table is processed, TB_Local_UserInfo's DBVersion is set to the
				// running version, so the restored data is recorded as current.
				dbAccess.ExecuteQuery( versionSql);
			}
			catch {
				if( failCallback != null)
					failCallback();
				dbAccess.CloseSqlConnection(false);
				yield break;
			}

			if( sucCallback != null)
				sucCallback();
			yield break;
		}
		else if( failCallback != null)
			failCallback();
	} //func end


	//게임 덱 정보
	public static string GetJsonDeckData( Board board) {
		// Writes {"BuildVersion","Board":{"BoardNo","BoardLevel","Deck":[slots]}}. GetBoardByJson
		// reads the same keys back.
		JsonData jd = new JsonData();

		jd["BuildVersion"] = Application.version;

		jd["Board"] = new JsonData();
		JsonData jdBoard = jd["Board"];
		jdBoard["BoardNo"] = board.boardNo;
		jdBoard["BoardLevel"] = board.level;

		jdBoard["Deck"] = new JsonData();
		JsonData jdDeck = jdBoard["Deck"];
		// Each slot records its index, so the reader places coins by SlotIdx rather than by array
		// order.
		for( int i=0;i<board.unitDeck.Length;i++) {
			JsonData jdSlot = new JsonData();
			jdSlot["SlotIdx"] = i;
			jdSlot["CoinNo"] = board.unitDeck[i].coinNo;

			// Empty slots, whose coinNo is null or empty, get only SlotIdx and CoinNo. Filled
			// slots also get the head (sides[0]) and tail (sides[1]) unit number, level and
			// evolution, the last read through a cast to Unit.
			if( !string.IsNullOrEmpty( board.unitDeck[i].coinNo)) {
				jdSlot["HeadUnitNo"] = board.unitDeck[i].sides[0].no;
				jdSlot["HeadUnitLevel"] = board.unitDeck[i].sides[0].level;
				jdSlot["HeadUnitEvolution"] = (board.unitDeck[i].sides[0] as Unit).evolutionLevel;
				jdSlot["TailUnitNo"] = board.unitDeck[i].sides[1].no;
				jdSlot["TailUnitLevel"] = board.unitDeck[i].sides[1].level;
				jdSlot["TailUnitEvolution"] = (board.unitDeck[i].sides[1] as Unit).evolutionLevel;
			}

			jdDeck.Add( jdSlot);
		}

		return jd.ToJson();
	} //func end

	/// <summary>
	/// Returns null for a null or empty string or for an empty JSON object. Otherwise every filled
	/// slot needs all six unit fields, and each number must parse or int.Parse throws.
	/// </summary>
	public static Board GetBoardByJson( string jsonData) {
		if( string.IsNullOrEmpty( jsonData))
			return null;
		JsonData jd = JsonMapper.ToObject( jsonData);
		if( jd.Count == 0)
			return null;

		string buildVersion = jd["BuildVersion"].ToString();

		JsonData jdBoard = jd["Board"];
		Board newBoard = DataManager.instance.CreateBoard( jdBoard["BoardNo"].ToString(), int.Parse( jdBoard["BoardLevel"].ToString()));
		Coin[] deck = newBoard.unitDeck;
		JsonData jdDeck = jdBoard["Deck"];
		// Slots not listed in the array keep whatever CreateBoard put in unitDeck, while listed
		// empty slots get a new Coin.
		for( int i=0;i<jdDeck.Count;i++) {
			JsonData jdSlot = jdDeck[i];
			if( !string.IsNullOrEmpty( jdSlot["CoinNo"].ToString())) {
				Unit headUnit = DataManager.instance.GetUnitInfo( jdSlot["HeadUnitNo"].ToString(), int.Parse( jdSlot["HeadUnitLevel"].ToString()), int.Parse( jdSlot["HeadUnitEvolution"].ToString()));
				Unit tailUnit = DataManager.instance.GetUnitInfo( jdSlot["TailUnitNo"].ToString(), int.Parse( jdSlot["TailUnitLevel"].ToString()), int.Parse( jdSlot["TailUnitEvolution"].ToString()));
				Coin newCoin = DataManager.instance.CreateUnitCoin( jdSlot["CoinNo"].ToString(), new Unit[2] {headUnit, tailUnit});
				// SlotIdx must fall within the length of the deck array that CreateBoard produced.
				deck[ int.Parse( jdSlot["SlotIdx"].ToString())] = newCoin;
			}
			else {
				deck[ int.Parse( jdSlot["SlotIdx"].ToString())] = new Coin();
			}
		}
		// The array is passed to InitDeck only after every listed slot has been set.
		newBoard.InitDeck( deck);

		return newBoard;
	} //func end
}
