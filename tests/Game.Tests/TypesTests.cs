// The rules of the game's own types that the battle map, the database reads and the daily resets
// rest on: Location's cells and areas, Commons' parsers and element rules, Alarm's boundaries.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TypesTests {
	static Location L(int x, int y) {
		return new Location(x, y);
	}

	[Fact]
	public void APositionConvertsToItsCellAndBack() {
		foreach (Location loc in new[] { L(0, 0), L(30, 3), L(59, 2) }) {
			Vector3 centre = Location.ConvertToPosition(loc);
			Assert.Equal(loc, Location.ConvertToLocation(centre, true));
			Assert.Equal(loc, Location.ConvertToLocation(centre, false));
			// Anywhere in the cell rounds to it.
			Vector3 offCentre = centre + new Vector3(Location.scaleMap.x * 0.4f, -Location.scaleMap.y * 0.4f, 0f);
			Assert.Equal(loc, Location.ConvertToLocation(offCentre, true));
		}
		// A step in cells is the same step on the map, as a moving unit computes it.
		Assert.Equal(Location.ConvertToPosition(L(12, 2)) - Location.ConvertToPosition(L(10, 1)),
			Location.ConvertToPositionScale(L(2, 1)));
	}

	[Fact]
	public void AreasCoverTheirCellsAndNoMore() {
		Location c = L(10, 1);

		Assert.Equal(new[] { c }, Location.GetLocationsByArea(c, AreaType.One, new Vector2(3f, 3f)));
		Rect one = Location.GetRectByArea(c, AreaType.One, new Vector2(3f, 3f));
		Assert.True(one.Contains(c));
		Assert.False(one.Contains(L(11, 1)));

		// A line keeps to its lane whatever its height.
		Location[] line = Location.GetLocationsByArea(c, AreaType.Line, new Vector2(2f, 5f));
		Assert.Equal(Enumerable.Range(8, 5).Select(x => L(x, 1)), line);
		Rect lineRect = Location.GetRectByArea(c, AreaType.Line, new Vector2(2f, 5f));
		Assert.True(lineRect.Contains(L(8, 1)) && lineRect.Contains(L(12, 1)));
		Assert.False(lineRect.Contains(L(7, 1)) || lineRect.Contains(L(13, 1)) || lineRect.Contains(L(10, 0)));

		Location[] square = Location.GetLocationsByArea(c, AreaType.Square, new Vector2(1f, 1f));
		Assert.Equal(9, square.Length);
		Assert.Contains(L(9, 0), square);
		Assert.Contains(L(11, 2), square);
		Rect squareRect = Location.GetRectByArea(c, AreaType.Square, new Vector2(1f, 1f));
		Assert.True(squareRect.Contains(L(9, 0)) && squareRect.Contains(L(11, 2)));
		Assert.False(squareRect.Contains(L(12, 1)) || squareRect.Contains(L(10, 3)));

		Assert.Empty(Location.GetLocationsByArea(c, AreaType.None, new Vector2(3f, 3f)));
		Assert.False(Location.GetRectByArea(c, AreaType.None, new Vector2(3f, 3f)).Contains(c));
	}

	[Fact]
	public void OffsetsMirrorWhenFacingLeft() {
		Assert.Equal(L(2, 1), Location.ApplyDirection(L(2, 1), Vector2.right));
		Assert.Equal(L(-2, 1), Location.ApplyDirection(L(2, 1), Vector2.left));
		Assert.Equal(L(-2, 1), Location.ApplyDirection(new Vector2(2f, 1f), Vector2.left));
	}

	[Fact]
	public void ParsersTakeTheDatabaseStringsAndNothingElse() {
		Assert.Equal(CoinKind.Unit, Commons.GetCoinKind("Unit"));
		Assert.Equal(CoinRank.Legend, Commons.GetCoinRank("Legend"));
		Assert.Equal(ElementType.Ice, Commons.GetElementType("Ice"));
		Assert.Equal(ElementType.None, Commons.GetElementType("None"));
		Assert.Equal(EnemyMode.VirtualBoard, Commons.GetEnemyMode("VirtualBoard"));
		Assert.Equal(TimeInterval.Week, Commons.GetTimeInterval("Week"));
		Assert.Equal(UnitCondition.DamageUp, Commons.GetConditionType("DamageUp"));

		// Unknown, wrongly cased or empty strings give each parser's "none" value.
		Assert.Equal(ElementType.Undefined, Commons.GetElementType("fire"));
		Assert.Equal(CoinRank.Undefined, Commons.GetCoinRank("2"));
		Assert.Equal(CoinKind.None, Commons.GetCoinKind("Chest"));
		Assert.Equal(EnemyMode.Normal, Commons.GetEnemyMode(""));
		Assert.Equal(TimeInterval.Unlimited, Commons.GetTimeInterval("Year"));
		Assert.Equal(UnitCondition.None, Commons.GetConditionType("damageup"));

		// Separated lists: quest keys, next achievements, talk regions.
		Assert.Empty(Commons.ParseAll("", ','));
		Assert.Equal(new[] { "Achv0002", "Achv0003" }, Commons.ParseAll("Achv0002,Achv0003", ','));
		Assert.True(Commons.ParseContains("Region0101, Region0102", "Region0102", true, ','));
		Assert.False(Commons.ParseContains("Region0101, Region0102", "Region0102", false, ','));
		Assert.Equal("Unit001", Commons.Parse("Unit001,3", 0, ','));
	}

	[Fact]
	public void TheAdvantageElementDealsMoreDamageAndTakesLess() {
		foreach (ElementType target in new[] { ElementType.Fire, ElementType.Ice, ElementType.Earth, ElementType.Wind }) {
			// The element the raid screen shows against a boss is the one that hits it harder.
			ElementType strong = Commons.GetAdvantageElementType(target);
			Assert.NotEqual(ElementType.None, strong);
			Assert.NotEqual(target, strong);
			Assert.Equal(150, Commons.ComputeTypeDamage(100, strong, target, 1f));
			Assert.Equal(125, Commons.ComputeTypeDamage(100, strong, target, 0.5f));
			Assert.Equal(50, Commons.ComputeTypeDamage(100, target, strong, 1f));
		}
		Assert.Equal(ElementType.Fire, Commons.GetAdvantageElementType(ElementType.Ice));
		Assert.Equal(100, Commons.ComputeTypeDamage(100, ElementType.Fire, ElementType.Earth, 1f));
		Assert.Equal(100, Commons.ComputeTypeDamage(100, ElementType.Fire, ElementType.Fire, 1f));
		Assert.Equal(100, Commons.ComputeTypeDamage(100, ElementType.None, ElementType.Ice, 1f));
		Assert.Equal(100, Commons.ComputeTypeDamage(100, ElementType.Ice, ElementType.None, 1f));
		Assert.Equal(ElementType.None, Commons.GetAdvantageElementType(ElementType.Light));
	}

	[Fact]
	public void AnAlarmRingsAtItsBoundaryAndMovesOnToTheNext() {
		using (GameHarness game = GameHarness.Launch(false)) {
			Alarm alarm = new Alarm();
			alarm.Init(TimeInterval.TwoHour, true);
			Assert.Equal(TimeManager.GetNextTime(TimeManager.GetLastTime(TimeInterval.TwoHour), TimeInterval.TwoHour), alarm.nextTime);
			int rung = 0;
			alarm.AddOnAlarm(new EventDelegate(() => rung++));

			// Before its boundary it keeps still; once the boundary is past (brought to just now), it
			// rings at its next check.
			EngineHost.Run(1.2f);
			Assert.Equal(0, rung);
			typeof(Alarm).GetProperty("nextTime").SetValue(alarm, DateTime.Now.AddSeconds(-1));
			EngineHost.Run(1.2f);
			Assert.Equal(1, rung);
			Assert.True(alarm.nextTime > DateTime.Now);
			Assert.Equal(TimeManager.GetNextTime(TimeManager.GetLastTime(TimeInterval.TwoHour), TimeInterval.TwoHour), alarm.nextTime);
			EngineHost.Run(3f);
			Assert.Equal(1, rung);
		}
	}
}
