/*
 * Checks the track geometry rules on points, paths and respawn boxes that are built in code. Point
 * makes a TrackPoint 8 wide, with margin 1 and 40 long, at a given spot and heading. The tests
 * then probe its box, the choice of next point, the turn angle a path works out, how the pit and
 * level boxes score respawn, and the lap progress a WaypointChecker reads while a kart is moved
 * around a square.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TrackRulesTests : Rules
{
	static TrackPoint Point(float x, float z, Vector3 facing, int index = -1)
	{
		// An empty alternatePoints leaves nextPoint as the only choice, as the first loop below
		// expects.
		TrackPoint point = Awoken<TrackPoint>(p => { p.width = 8; p.widthMargin = 1; p.length = 40; p.index = index; p.alternatePoints = new TrackPoint[0]; });
		point.transform.position = new Vector3(x, 0, z);
		point.transform.rotation = Quaternion.LookRotation(facing);
		return point;
	}

	// A point at (10, 0, 0) facing +x: its box runs x 10 to 50, z -5 to 5, y from -1 up.
	[Theory]
	[InlineData(20, 0, -4.5f, 0, true)]
	[InlineData(20, 0, -5.5f, 0, false)]
	[InlineData(9, 0, 0, 0, false)]
	[InlineData(51, 0, 0, 0, false)]
	[InlineData(20, -2, 0, 0, false)]
	[InlineData(20, 100, 0, 0, true)]
	[InlineData(20, 6, 0, 5, false)]
	public void TrackBoxStartsAtThePointAndRunsAheadWithItsMargin(float x, float y, float z, float top, bool contains)
	{
		TrackPoint point = Point(10, 0, Vector3.right);
		point.bottom = -1;
		// Top is set only when positive, so y 100 is inside with no top and y 6 is outside with
		// top 5.
		if (top > 0) point.top = top;
		Assert.Equal(contains, point.ContainsPoint(new Vector3(x, y, z)));
	}

	[Fact]
	public void NextPointTakesTheFirstAllowedAlternateAboutHalfTheTime()
	{
		TrackPoint point = Point(0, 0, Vector3.forward), next = Point(0, 40, Vector3.forward);
		TrackPoint boostOnly = Point(-10, 40, Vector3.forward), side = Point(10, 40, Vector3.forward);
		point.nextPoint = next;
		Assert.All(Enumerable.Range(0, 50), i => Assert.Same(next, point.GetNextPoint(true)));
		boostOnly.requiresBoost = true;
		point.alternatePoints = new[] { boostOnly, side };
		var walking = Enumerable.Range(0, 200).Select(i => point.GetNextPoint(false)).ToList();
		var boosting = Enumerable.Range(0, 200).Select(i => point.GetNextPoint(true)).ToList();
		// Without boost, boostOnly is never chosen.
		Assert.Equal(200, walking.Count(p => p == next || p == side));
		// A range of 60 to 140 out of 200 tolerates chance while still requiring roughly half.
		Assert.InRange(walking.Count(p => p == side), 60, 140);
		Assert.Equal(200, boosting.Count(p => p == next || p == boostOnly));
		Assert.InRange(boosting.Count(p => p == boostOnly), 60, 140);
	}

	[Fact]
	public void TurnToANextPointBehindSaturatesToItsSide()
	{
		TrackPath path = new GameObject("Path").AddComponent<TrackPath>();
		Point(0, 0, Vector3.forward).transform.SetParent(path.transform);
		Point(-10, -10, Vector3.forward).transform.SetParent(path.transform);
		Point(-20, 10, Vector3.forward).transform.SetParent(path.transform);
		path.RebuildPoints();
		// The next point, at (-10, -10), lies behind and to the left of a point facing +z, so the
		// angle saturates at -1.
		Assert.Equal(-1, path.points[0].angle);
		// From (-10, -10) to (-20, 10) the offset is (-10, 20), and sin(atan2(10, 20)) is about
		// 0.447, negative for the turn to the left.
		Assert.Equal(-Mathf.Sin(Mathf.Atan2(10, 20)), path.points[1].angle, 4);
	}

	[Fact]
	public void PitBoxScoresTwoInsideAndOneInItsGrownWarningBox()
	{
		// The warning box is smaller than the pit, so it grows to the pit's size: x 1 to 5.
		Awoken<RespawnBounds>(b => { b.mainBounds = new Bounds(Vector3.zero, Vector3.one * 4); b.warningBounds = new Bounds(new Vector3(3, 0, 0), Vector3.one * 2); });
		Awoken<RespawnBoundsManager>();
		// 1.5 is inside the pit, which spans x -2 to 2, and scores 2. 4.5 is only in the grown
		// warning box and scores 1. 6 is outside both and scores 0.
		Assert.Equal(2, RespawnBoundsManager.BoundsContainsPoint(new Vector3(1.5f, 0, 0)));
		Assert.Equal(1, RespawnBoundsManager.BoundsContainsPoint(new Vector3(4.5f, 0, 0)));
		Assert.Equal(0, RespawnBoundsManager.BoundsContainsPoint(new Vector3(6, 0, 0)));
	}

	[Fact]
	public void LevelBoxScoresZeroInsideItsWarningBoxAndTwoOutside()
	{
		Awoken<RespawnBoundsManager>(m => { m.levelBounds = new Bounds(Vector3.zero, Vector3.one * 100); m.levelBoundsWarning = new Bounds(Vector3.zero, Vector3.one * 80); });
		// The level box reaches 50 from the centre and its warning box 40, so 45 falls between
		// them and scores 1, and 55 falls outside and scores 2.
		Assert.Equal(0, RespawnBoundsManager.PointIsInLevelBounds(Vector3.zero));
		Assert.Equal(1, RespawnBoundsManager.PointIsInLevelBounds(new Vector3(45, 0, 0)));
		Assert.Equal(2, RespawnBoundsManager.PointIsInLevelBounds(new Vector3(55, 0, 0)));
	}

	[Fact]
	public void LapProgressRunsAlongALegHoldsAtTheWrapAndFollowsASkippedSection()
	{
		// A square of four 40-unit legs, from the origin to +z first.
		GlobalControl.trackPointCountStatic = 4;
		TrackPoint[] points = { Point(0, 0, Vector3.forward, 0), Point(0, 40, Vector3.right, 1), Point(40, 40, Vector3.back, 2), Point(40, 0, Vector3.left, 3) };
		for (int i = 0; i < 4; i++)
		{
			points[i].nextPoint = points[(i + 1) % 4];
			// Each point accepts the point after next as well, so one section may be skipped.
			points[i].validPoints = new[] { points[i].nextPoint, points[(i + 2) % 4] };
			points[i].SnapToGround();
		}
		Kart kart = BareKart();
		kart.rotator = kart.transform;
		kart.rb = kart.gameObject.AddComponent<Rigidbody>();
		// A kinematic body stays where the test places it.
		kart.rb.isKinematic = true;
		WaypointChecker checker = kart.gameObject.AddComponent<WaypointChecker>();
		checker.initialSideBias = 0;
		checker.targetTrackPoint = points[3];
		kart.transform.position = new Vector3(20, 0, 0);
		Host.Step();
		// On the last leg, halfway back to the origin, progress holds at 0.75, the start of
		// section 3, instead of reading 0.875.
		Assert.Equal(0.75f, checker.lapProgress);
		kart.transform.position = new Vector3(0, 0, 20);
		Host.Step();
		// Halfway up the first leg gives (0 + 20/40) / 4 = 0.125.
		Assert.Equal(0.125f, checker.lapProgress, 3);
		// Section 1 skipped: halfway down the third leg, 4 units off its line.
		kart.transform.position = new Vector3(36, 0, 20);
		Host.Step();
		// The third leg begins at section 2, so (2 + 0.5) / 4 = 0.625.
		Assert.Equal(0.625f, checker.lapProgress, 3);
	}
}
