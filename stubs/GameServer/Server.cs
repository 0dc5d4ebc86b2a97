// Stand-in of the game's HTTP server (not the real one): the 26 services that NetworkManager calls,
// answered on 127.0.0.1 from what was sent and stored; the state is kept in <data>/state.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	/// <summary>Everything the server stores. Plain fields, so tests can read it and put mails or bans in.</summary>
	public class ServerState
	{
		public class User
		{
			public string userid, created, ostype, email, serviceterms, personalinfo;
			public string enable = "Y";             // anything but "Y" is a banned user
			public string nickname = "", nickLastDate, nickLastTime;
			public string icon = "user_profile";
			public int level = 1;
			public int score;                       // user total ("flipper") score from setFlipperInfo
			public bool flipperSent;
			public bool ghost;                      // an opponent built from a player's own deck, never ranked
			public string pvpDeck = "", deckUpdated;
			public int boardPower;
			public int totalWin, totalDraw, totalLose, totalScore = 1000;
			public int weekWin, weekDraw, weekLose, weekScore = 1000;
			public int bestWeekScore, bestWeekRank, pvpClass = 9;
			public string raidDeck = "";
			public long raidWeekScore, raidTotalScore, raidBestWeekScore;
			public int raidBestWeekRank, raidClass = 9;
		}
		public class Mail
		{
			public long keyid;
			public string userid, title, rewarditem, expiredate;   // expiredate yyyyMMdd
			public int rewarditemcnt;
			public string usedAt;                                  // null while unread
		}
		public class Payment
		{
			public string userid, paymentamount, currencycode, invoiceno, gemamount, totalgemamount, lastdate, lasttime;
		}
		public class Backup
		{
			public string restorenumber, userid, backupdata, backuptype, created, restoredAt;
		}
		public class PvpMatch
		{
			public long keyid;
			public string userid, opponentid, mydeck, oppdeck, started, result, ended;
			public int scoreBefore, scoreAfter;
		}
		public class RaidRun
		{
			public long keyid, season, score;
			public string userid, deck, started, ended;
		}

		public long lastId = 100000;
		public long season;                         // week number of the current PvP and raid season
		public Dictionary<string, User> users = new Dictionary<string, User>();
		public List<Mail> mails = new List<Mail>();
		public List<Payment> payments = new List<Payment>();
		public List<Backup> backups = new List<Backup>();
		public List<PvpMatch> pvpMatches = new List<PvpMatch>();
		public List<RaidRun> raidRuns = new List<RaidRun>();

		public long NextId() { return ++lastId; }
	}

	public class Server
	{
		static readonly JsonSerializerOptions fileOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
		static readonly DateTime firstMonday = new DateTime(1970, 1, 5, 0, 0, 0, DateTimeKind.Utc);
		static readonly string[] raidElements = { "wind", "earth", "ice", "fire" };

		readonly string stateFile;
		readonly string version;
		readonly Random random = new Random();
		HttpListener listener;

		public string url { get; private set; }
		public ServerState state { get; private set; }
		/// <summary>How far the server's clock is from the machine's (a server whose time is off the device's).</summary>
		public TimeSpan clockOffset { get; set; }

		public Server(string dataDir, string version = "1.50")
		{
			Directory.CreateDirectory(dataDir);
			stateFile = Path.Combine(dataDir, "state.json");
			this.version = version;
			state = File.Exists(stateFile)
				? JsonSerializer.Deserialize<ServerState>(File.ReadAllText(stateFile), fileOptions)
				: new ServerState();
		}

		public int Start(int port = 0)
		{
			if (port == 0) {
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			url = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			var loop = new Thread(() => {
				while (true) {
					HttpListenerContext ctx;
					try { ctx = listener.GetContext(); } catch { return; }
					try { Serve(ctx); } catch (ObjectDisposedException) { return; }   // stopped while answering
				}
			});
			loop.IsBackground = true;
			loop.Start();
			return port;
		}

		public void Stop()
		{
			if (listener != null) listener.Close();
			listener = null;
		}

		void Serve(HttpListenerContext ctx)
		{
			int status = 200;
			string body;
			try {
				string raw = ctx.Request.RawUrl, query = "";
				int q = raw.IndexOf('?');
				if (q >= 0) { query = raw.Substring(q + 1); raw = raw.Substring(0, q); }
				raw = raw.Substring(1);
				int slash = raw.IndexOf('/');
				string service = slash < 0 ? raw : raw.Substring(0, slash);
				string arg = slash < 0 ? "" : WebUtility.UrlDecode(raw.Substring(slash + 1));
				var f = ParseForm(query);
				if (ctx.Request.HttpMethod == "POST") {
					using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
						foreach (var kv in ParseForm(reader.ReadToEnd())) f[kv.Key] = kv.Value;
				}
				lock (state) {
					body = Handle(service, arg, f);
					File.WriteAllText(stateFile, JsonSerializer.Serialize(state, fileOptions));
				}
				if (body == null) { status = 404; body = "Not Found"; }
			} catch (Exception e) {
				status = 500;
				body = e.Message;
			}
			byte[] bytes = new UTF8Encoding(false).GetBytes(body);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "application/json; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}

		static Dictionary<string, string> ParseForm(string text)
		{
			var form = new Dictionary<string, string>();
			foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = pair.IndexOf('=');
				if (eq < 0) form[WebUtility.UrlDecode(pair)] = "";
				else form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			return form;
		}

		// The envelope that JsonTransfer.ParseJson reads: error is the string "true"/"false", and exactly 3 keys.
		static string Ok(JsonNode data) { return "{\"error\":\"false\",\"message\":\"\",\"data\":" + (data == null ? "null" : data.ToJsonString()) + "}"; }
		static string Err(string message) { return "{\"error\":\"true\",\"message\":" + JsonValue.Create(message).ToJsonString() + ",\"data\":null}"; }

		static string Time(DateTime utc) { return utc.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }
		static long Week(DateTime utc) { return (long)Math.Floor((utc - firstMonday).TotalDays / 7); }
		string SeasonEnd() { return Time(firstMonday.AddDays(7 * (state.season + 1))); }
		static string Get(Dictionary<string, string> f, string key) { string v; return f.TryGetValue(key, out v) ? v : ""; }
		static long Num(Dictionary<string, string> f, string key) { long v; long.TryParse(Get(f, key), out v); return v; }

		ServerState.User Find(string id)
		{
			ServerState.User u;
			return id != null && state.users.TryGetValue(id, out u) ? u : null;
		}

		// A new week ends the season: the week's ranks go into the best ranks, and the week scores start again.
		void Roll()
		{
			long week = Week(DateTime.UtcNow);
			if (state.season == week) return;
			if (state.season != 0) {
				var pvp = Ranked(u => u.weekWin + u.weekDraw + u.weekLose > 0, u => u.weekScore);
				for (int i = 0; i < pvp.Count; i++)
					if (pvp[i].bestWeekRank == 0 || i + 1 < pvp[i].bestWeekRank) pvp[i].bestWeekRank = i + 1;
				var raid = Ranked(u => u.raidWeekScore > 0, u => u.raidWeekScore);
				for (int i = 0; i < raid.Count; i++)
					if (raid[i].raidBestWeekRank == 0 || i + 1 < raid[i].raidBestWeekRank) raid[i].raidBestWeekRank = i + 1;
				foreach (var u in state.users.Values) {
					u.weekWin = u.weekDraw = u.weekLose = 0;
					u.weekScore = 1000;
					u.raidWeekScore = 0;
				}
			}
			state.season = week;
		}

		List<ServerState.User> Ranked(Func<ServerState.User, bool> member, Func<ServerState.User, long> score)
		{
			return state.users.Values.Where(u => !u.ghost && member(u))
				.OrderByDescending(score).ThenBy(u => u.userid, StringComparer.Ordinal).ToList();
		}

		// Rows [startnumber, startnumber + rankingcount) and the requester's own row, wrapped as {"data":[...]}
		// so that ParseJson hands the whole list on as text for any number of rows.
		string Ranking(Dictionary<string, string> f, Func<ServerState.User, bool> member, Func<ServerState.User, long> score,
			string classKey, Func<ServerState.User, int> classOf)
		{
			var list = Ranked(member, score);
			long start = Num(f, "startnumber"), count = Num(f, "rankingcount");
			string me = Get(f, "internaluserid"), now = Time(DateTime.UtcNow);
			var rows = new JsonArray();
			for (int i = 0; i < list.Count; i++) {
				var u = list[i];
				if ((i < start || i >= start + count) && u.userid != me) continue;
				var row = new JsonObject { ["internaluserid"] = u.userid, ["ranking"] = i + 1, ["score"] = score(u) };
				if (classKey != null) row[classKey] = classOf(u);
				row["updatedatetime"] = now;
				row["nickname"] = u.nickname;
				row["userscore"] = u.score;
				row["userlevel"] = u.level;
				rows.Add(row);
			}
			return Ok(new JsonObject { ["data"] = rows.Count > 0 ? rows : null });
		}

		JsonObject PvpInfo(ServerState.User u)
		{
			return new JsonObject {
				["internaluserid"] = u.userid, ["nickname"] = u.nickname, ["icon"] = u.icon,
				["userlevel"] = u.level, ["usertotalscore"] = u.score,
				["totalwin"] = u.totalWin, ["totaldraw"] = u.totalDraw, ["totallose"] = u.totalLose, ["totalscore"] = u.totalScore,
				["weekwin"] = u.weekWin, ["weekdraw"] = u.weekDraw, ["weeklose"] = u.weekLose, ["weekscore"] = u.weekScore,
				["pvpclassid"] = u.pvpClass, ["deckinfo"] = u.pvpDeck, ["enddatetime"] = SeasonEnd()
			};
		}

		/// <summary>One request: the reply text, or null for an unknown service.</summary>
		string Handle(string service, string arg, Dictionary<string, string> f)
		{
			Roll();
			string now = Time(DateTime.UtcNow + clockOffset);
			var user = Find(arg != "" ? arg : Get(f, "internaluserid"));
			switch (service) {
			case "addUser": {
				var u = new ServerState.User {
					userid = state.NextId().ToString(), created = now, ostype = Get(f, "ostype"), email = Get(f, "email"),
					serviceterms = Get(f, "serviceterms"), personalinfo = Get(f, "personalinfo"), nickname = Get(f, "nickname")
				};
				state.users[u.userid] = u;
				return Ok(new JsonObject { ["@userid"] = u.userid });
			}
			case "getUserInfo":
				if (user == null) return Ok(new JsonObject());
				return Ok(new JsonObject { ["enable"] = user.enable, ["currentdatetime"] = now });
			case "getGameInfo":
				return Ok(new JsonObject { ["version"] = version, ["currentdatetime"] = now });
			case "getCheckDuplication":
				if (arg == "" || !state.users.Values.Any(u => u.nickname == arg)) return Ok(new JsonObject());
				return Ok(new JsonObject { ["nickname"] = arg });
			case "setNickName": {
				if (user == null) return Err("UnregisteredUser");
				string nick = Get(f, "nickname");
				if (nick != "" && state.users.Values.Any(u => u != user && u.nickname == nick))
					return Ok(new JsonObject { ["@result"] = 0 });
				user.nickname = nick;
				user.nickLastDate = Get(f, "lastdate");
				user.nickLastTime = Get(f, "lasttime");
				return Ok(new JsonObject { ["@result"] = 1 });
			}
			case "setFlipperInfo":
				if (user == null) return Err("UnregisteredUser");
				user.icon = Get(f, "icon");
				user.level = (int)Num(f, "userlevel");
				user.score = (int)Num(f, "score");
				user.flipperSent = true;
				return Ok(new JsonObject {
					["flipperscore"] = user.score, ["weekscore"] = user.weekScore,
					["weekrecordranking"] = user.bestWeekRank > 0 ? user.bestWeekRank.ToString() : "",
					["weekrecordscore"] = user.bestWeekScore > 0 ? user.bestWeekScore.ToString() : "",
					["raidweekscore"] = user.raidWeekScore,
					["raidweekrecordranking"] = user.raidBestWeekRank > 0 ? user.raidBestWeekRank.ToString() : "",
					["raidweekrecordscore"] = user.raidBestWeekScore > 0 ? user.raidBestWeekScore.ToString() : ""
				});
			case "getUserMailbox": {
				// JsonTransfer.ParseMailJson reads the rows of a bare "data" array.
				var rows = new JsonArray();
				string today = DateTime.Now.ToString("yyyyMMdd");
				if (user != null)
					foreach (var m in state.mails.Where(m => m.userid == user.userid && m.usedAt == null
							&& string.CompareOrdinal(m.expiredate, today) > 0).OrderBy(m => m.keyid))
						rows.Add(new JsonObject {
							["keyid"] = m.keyid, ["title"] = m.title, ["rewarditem"] = m.rewarditem,
							["rewarditemcnt"] = m.rewarditemcnt, ["expiredate"] = m.expiredate, ["enable"] = user.enable
						});
				return Ok(rows);
			}
			case "setUseRewardItem": {
				long keyid = Num(f, "keyid");
				var mail = state.mails.FirstOrDefault(m => m.keyid == keyid);
				if (mail == null || mail.usedAt != null || string.CompareOrdinal(mail.expiredate, DateTime.Now.ToString("yyyyMMdd")) <= 0)
					return Err("InvalidMail");
				mail.usedAt = Get(f, "lastdate") + Get(f, "lasttime");
				return Ok(new JsonObject());
			}
			case "addPayment": {
				if (user == null) return Err("UnregisteredUser");
				var p = new ServerState.Payment {
					userid = user.userid, paymentamount = Get(f, "paymentamount"), currencycode = Get(f, "currencycode"),
					invoiceno = Get(f, "invoiceno"), gemamount = Get(f, "gemamount"), totalgemamount = Get(f, "totalgemamount"),
					lastdate = Get(f, "lastdate"), lasttime = Get(f, "lasttime")
				};
				// The client resends a history row until it is acknowledged: keep each one once.
				if (!state.payments.Any(o => o.userid == p.userid && o.invoiceno == p.invoiceno && o.gemamount == p.gemamount
						&& o.totalgemamount == p.totalgemamount && o.lastdate == p.lastdate && o.lasttime == p.lasttime))
					state.payments.Add(p);
				return Ok(new JsonObject { ["@result"] = 1 });
			}
			case "setBackupUserInfo": {
				if (user == null) return Err("UnregisteredUser");
				string data = Get(f, "backupdata");
				JsonNode parsed;
				try { parsed = JsonNode.Parse(data); } catch (JsonException) { parsed = null; }
				if (!(parsed is JsonObject) || !(parsed["backupdata"] is JsonObject)) return Err("InvalidBackupData");
				var b = state.backups.FirstOrDefault(o => o.userid == user.userid && o.restoredAt == null);
				if (b == null) {
					string code;
					do {
						code = new string(Enumerable.Range(0, 8).Select(i => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[random.Next(32)]).ToArray());
					} while (state.backups.Any(o => o.restorenumber == code));
					b = new ServerState.Backup { restorenumber = code, userid = user.userid };
					state.backups.Add(b);
				}
				b.backupdata = data;
				b.backuptype = Get(f, "backuptype");
				b.created = now;
				return Ok(new JsonObject { ["restorenumber"] = b.restorenumber });
			}
			case "getBackupUserInfo": {
				var b = state.backups.FirstOrDefault(o => o.restorenumber == arg && o.restoredAt == null);
				if (b == null) return Err("InvalidRestoreNumber");
				// The stored text goes in as it was sent, so receiveData["backupdata"] is the save's JSON.
				return "{\"error\":\"false\",\"message\":\"\",\"data\":" + b.backupdata + "}";
			}
			case "setRestoreUserInfo": {
				string code = Get(f, "restorenumber");
				var b = state.backups.FirstOrDefault(o => o.restorenumber == code && o.restoredAt == null);
				if (b == null) return Err("InvalidRestoreNumber");
				b.restoredAt = Get(f, "restoredate") + Get(f, "restoretime");
				return Ok(new JsonObject());
			}
			case "setPvpDeck":
				if (user == null) return Err("UnregisteredUser");
				user.pvpDeck = Get(f, "deckinfo");
				user.boardPower = (int)Num(f, "boardpower");
				user.deckUpdated = now;
				return Ok(new JsonObject());
			case "getUserPvpInfo":
				if (user == null) return Err("UnregisteredUser");
				return Ok(PvpInfo(user));
			case "getPvpOpponent": {
				if (user == null) return Err("UnregisteredUser");
				long power = Num(f, "boardpower");
				var near = state.users.Values.Where(u => u != user && !u.ghost && u.pvpDeck != "")
					.OrderBy(u => Math.Abs(u.weekScore - user.weekScore)).ThenBy(u => Math.Abs(u.boardPower - power)).Take(3).ToList();
				if (near.Count > 0) return Ok(PvpInfo(near[random.Next(near.Count)]));
				if (user.pvpDeck == "") return Err("NoOpponent");
				// No one else has uploaded a deck: the player meets a copy of its own.
				var ghost = Find("G" + user.userid);
				if (ghost == null) {
					ghost = new ServerState.User { userid = "G" + user.userid, created = now, ghost = true };
					state.users[ghost.userid] = ghost;
				}
				ghost.nickname = user.nickname + "*";
				ghost.icon = user.icon;
				ghost.level = user.level;
				ghost.score = user.score;
				ghost.pvpDeck = user.pvpDeck;
				ghost.boardPower = user.boardPower;
				ghost.weekScore = user.weekScore;
				ghost.totalScore = user.totalScore;
				return Ok(PvpInfo(ghost));
			}
			case "setPvpStart": {
				if (user == null) return Err("UnregisteredUser");
				var match = new ServerState.PvpMatch {
					keyid = state.NextId(), userid = user.userid, opponentid = Get(f, "opponentuserid"),
					mydeck = Get(f, "mydeckinfo"), oppdeck = Get(f, "opponentdeckinfo"), started = now
				};
				state.pvpMatches.Add(match);
				return Ok(new JsonObject { ["keyid"] = match.keyid.ToString() });
			}
			case "setPvpEnd": {
				long keyid = Num(f, "keyid");
				var match = state.pvpMatches.FirstOrDefault(m => m.keyid == keyid);
				if (user == null || match == null || match.userid != user.userid || match.ended != null) return Err("InvalidMatch");
				string result = Get(f, "matchresults");
				double s = result == "W" ? 1 : result == "D" ? 0.5 : 0;
				var opponent = Find(match.opponentid);
				long opponentScore = opponent != null ? opponent.weekScore : Num(f, "opponentscore");
				// Elo, K = 32, from the stored week scores.
				int delta = (int)Math.Round(32 * (s - 1 / (1 + Math.Pow(10, (opponentScore - user.weekScore) / 400.0))));
				match.scoreBefore = user.weekScore;
				user.weekScore = Math.Max(0, user.weekScore + delta);
				user.totalScore = Math.Max(0, user.totalScore + delta);
				if (s == 1) { user.totalWin++; user.weekWin++; }
				else if (s == 0.5) { user.totalDraw++; user.weekDraw++; }
				else { user.totalLose++; user.weekLose++; }
				user.bestWeekScore = Math.Max(user.bestWeekScore, user.weekScore);
				match.scoreAfter = user.weekScore;
				match.result = result;
				match.ended = now;
				return Ok(new JsonObject { ["weekscore"] = user.weekScore, ["totalscore"] = user.totalScore });
			}
			case "getWeekPvpRanking":
				return Ranking(f, u => u.weekWin + u.weekDraw + u.weekLose > 0, u => u.weekScore, "pvpclassid", u => u.pvpClass);
			case "getTotalPvPRanking":
				return Ranking(f, u => u.totalWin + u.totalDraw + u.totalLose > 0, u => u.totalScore, null, null);
			case "getUserRanking":
				return Ranking(f, u => u.flipperSent, u => u.score, null, null);
			case "getWeekRaidRanking":
				return Ranking(f, u => u.raidWeekScore > 0, u => u.raidWeekScore, "raidclassid", u => u.raidClass);
			case "getTotalRaidRanking":
				return Ranking(f, u => u.raidTotalScore > 0, u => u.raidTotalScore, null, null);
			case "getUserRaidInfo":
				if (user == null) return Err("UnregisteredUser");
				return Ok(new JsonObject {
					["element"] = raidElements[state.season % 4], ["enddatetime"] = SeasonEnd(),
					["weekscore"] = user.raidWeekScore, ["weekrecordscore"] = user.raidBestWeekScore,
					["weekrecordranking"] = user.raidBestWeekRank, ["weekrankclassid"] = user.raidClass.ToString()
				});
			case "setRaidStart": {
				if (user == null) return Err("UnregisteredUser");
				var run = new ServerState.RaidRun {
					keyid = state.NextId(), season = state.season, userid = user.userid, deck = Get(f, "mydeckinfo"), started = now
				};
				state.raidRuns.Add(run);
				user.raidDeck = run.deck;
				return Ok(new JsonObject { ["keyid"] = run.keyid.ToString() });
			}
			case "setRaidEnd": {
				long keyid = Num(f, "keyid");
				var run = state.raidRuns.FirstOrDefault(r => r.keyid == keyid);
				if (user == null || run == null || run.userid != user.userid || run.season != state.season || run.ended != null)
					return Err("InvalidRaid");
				run.score = Num(f, "score");
				run.ended = now;
				user.raidWeekScore += run.score;
				user.raidTotalScore += run.score;
				user.raidBestWeekScore = Math.Max(user.raidBestWeekScore, user.raidWeekScore);
				return Ok(new JsonObject { ["weekscore"] = user.raidWeekScore });
			}
			case "getRaidDeck":
				if (user == null) return Err("UnregisteredUser");
				return Ok(new JsonObject { ["mydeckinfo"] = user.raidDeck });
			}
			return null;
		}
	}
}
