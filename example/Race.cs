// Scene 2, the race: a closed circuit of boxes, its track points, pickups, bounds and managers, the race
// control and the camera rig. The lane is 12 m wide round a centre line of 60 x 40 m: two 20 m straights
// and two bends of radius 20 (a kart turns no tighter than about 20 m without drifting), driven
// anticlockwise from the finish line on the south straight.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static class Race
{
	const int IgnoreRaycast = 2;

	public static void Build()
	{
		// Ground, top at y = 0, with the mud patch cut out of the west bend; past the gap in the north
		// wall the ground ends above the pit. The infield's ends step round the bends' inner edge.
		Transform track = Parts.Make("Track").transform;
		Parts.Box("Ground", track, new Vector3(6.5f, -0.5f, 0), new Vector3(61, 1, 54));
		Parts.Box("Ground West South", track, new Vector3(-30.5f, -0.5f, -15.5f), new Vector3(13, 1, 23));
		Parts.Box("Ground West North", track, new Vector3(-30.5f, -0.5f, 15.5f), new Vector3(13, 1, 23));
		Parts.Box("Mud", track, new Vector3(-30.5f, -0.5f, 0), new Vector3(13, 1, 8)).gameObject.AddComponent<GroundSurfaceInstance>().surfaceType = 1;
		Parts.Box("Infield", track, new Vector3(0, 1, 0), new Vector3(20, 2, 28), Game.Walls);
		Parts.Box("Infield Ends", track, new Vector3(0, 1, 0), new Vector3(36, 2, 22), Game.Walls);
		Parts.Box("Infield Tips", track, new Vector3(0, 1, 0), new Vector3(45, 2, 10), Game.Walls);
		Parts.Box("Wall South", track, new Vector3(0, 1, -26.5f), new Vector3(74, 2, 1), Game.Walls);
		Parts.Box("Wall North West", track, new Vector3(-20.5f, 1, 26.5f), new Vector3(33, 2, 1), Game.Walls);
		Parts.Box("Wall North East", track, new Vector3(20.5f, 1, 26.5f), new Vector3(33, 2, 1), Game.Walls);
		Parts.Box("Wall West", track, new Vector3(-36.5f, 1, 0), new Vector3(1, 2, 54), Game.Walls);
		Parts.Box("Wall East", track, new Vector3(36.5f, 1, 0), new Vector3(1, 2, 54), Game.Walls);
		Parts.Box("Boost Pad", track, new Vector3(7, 0.5f, -20), new Vector3(4, 1, 8), IgnoreRaycast, true).tag = "Boost Pad";
		Parts.Box("Finish Line", track, new Vector3(0, 1, -20), new Vector3(1, 2, 12), IgnoreRaycast, true).tag = "Finish Line";

		// The centre line: each straight's two points 10 m apart, then four round the bend 45° apart (the
		// computer driver looks a second ahead and drifts only where the line turns by more than 0.2 a
		// point); point 0 sits on the finish line.
		var spots = new List<(Vector3 pos, Vector3 dir)>();
		for (float side = 1; side >= -1; side -= 2)
		{
			for (int i = 0; i < 2; i++) spots.Add((new Vector3(side * (10 * i - 10), 0, -20 * side), Vector3.right * side));
			for (int i = 0; i < 4; i++)
			{
				float a = Mathf.PI * i / 4;
				spots.Add((new Vector3(side * (10 + 20 * Mathf.Sin(a)), 0, -side * 20 * Mathf.Cos(a)), new Vector3(side * Mathf.Cos(a), 0, side * Mathf.Sin(a))));
			}
		}
		spots = spots.Skip(1).Concat(spots.Take(1)).ToList();

		var path = Parts.Add<TrackPath>("Track Path");
		var points = new TrackPoint[spots.Count];
		for (int i = 0; i < spots.Count; i++)
		{
			points[i] = Parts.Make("Point", path.transform, spots[i].pos.x, spots[i].pos.y, spots[i].pos.z).AddComponent<TrackPoint>();
			points[i].transform.rotation = Quaternion.LookRotation(spots[i].dir);
		}
		// As the editor saves them: index from sibling order, the next two sections as valid, no alternates.
		for (int i = 0; i < points.Length; i++)
		{
			TrackPoint next = points[(i + 1) % points.Length];
			points[i].index = i;
			points[i].width = 12;
			points[i].widthMargin = 1;
			points[i].length = Vector3.Distance(points[i].transform.position, next.transform.position);
			points[i].bottom = -1;
			points[i].validPoints = new[] { next, points[(i + 2) % points.Length] };
			points[i].alternatePoints = new TrackPoint[0];
		}
		path.RebuildPoints();

		// The grid behind the finish line, staggered; the player's spot, the first, is at the back.
		Transform grid = Parts.Make("Start Points").transform;
		var startPoints = new Transform[8];
		for (int i = 0; i < 8; i++)
		{
			startPoints[i] = Parts.Make("Start " + (i + 1), grid, -20.5f + 2.5f * i, 0.5f, i % 2 == 0 ? -22.5f : -17.5f).transform;
			startPoints[i].rotation = Quaternion.LookRotation(Vector3.right);
		}

		// A row of fortune cookies across each bend's apex, dough along the north straight.
		Transform cookies = Parts.Make("Fortune Cookies").transform;
		foreach (float x in new[] { 25.5f, 28.5f, 31.5f, 34.5f, -25.5f, -28.5f, -31.5f, -34.5f })
		{
			BoxCollider box = Parts.Box("Fortune Cookie", cookies, new Vector3(x, 0.9f, 0), new Vector3(1.5f, 1.5f, 1.5f), Game.Items, true);
			box.tag = "Fortune Cookie";
			Parts.Add<MeshRenderer>("Cookie", box.transform).sharedMaterial = Parts.Material("Fortune Cookie");
			box.gameObject.AddComponent<ParticleSystem>();
			box.gameObject.AddComponent<FortuneCookie>().spawnTime = 3;
		}
		Transform dough = Parts.Make("Dough").transform;
		for (int i = 0; i < 10; i++)
		{
			BoxCollider box = Parts.Box("Dough", dough, new Vector3(8 - 4 * (i / 2), 0.5f, i % 2 == 0 ? 17.5f : 22.5f), new Vector3(0.6f, 0.6f, 0.6f), Game.Items, true);
			box.tag = "Dough";
			box.gameObject.AddComponent<MeshRenderer>().sharedMaterial = Parts.Material("Dough");
			box.gameObject.AddComponent<Dough>().spawnTime = 5;
		}

		Transform managers = Parts.Make("Managers").transform;
		var surfaces = Parts.Add<GroundSurfaceMaster>("Ground Surfaces", managers);
		surfaces.surfaceTypes = new[]
		{
			new GroundSurface { friction = 1, speed = 1, tireSnd = Parts.Clip("Tire Screech") },
			new GroundSurface { friction = 0.5f, speed = 0.6f, tireSnd = Parts.Clip("Mud Slide") },
		};

		// Level bounds: inside the warning box all is well, between it and the level box a warning, outside both a respawn.
		var respawnBounds = Parts.Add<RespawnBoundsManager>("Respawn Bounds", managers);
		respawnBounds.levelBounds = new Bounds(new Vector3(0, 5, 0), new Vector3(100, 40, 80));
		respawnBounds.levelBoundsWarning = new Bounds(new Vector3(0, 5, 0), new Vector3(80, 20, 60));
		// The pit past the gap in the north wall, long enough to catch a kart driving off at speed; its
		// warning box reaches up onto the lane's edge.
		var pit = Parts.Make("Pit", respawnBounds.transform, 0, -5, 35).AddComponent<RespawnBounds>();
		pit.mainBounds = new Bounds(pit.transform.position, new Vector3(8, 9, 16));
		pit.warningBounds = new Bounds(pit.transform.position, new Vector3(10, 12, 20));

		// The dark stretch: the west bend.
		var headlightBounds = Parts.Add<HeadlightBoundsManager>("Headlight Bounds", managers);
		var dark = Parts.Make("Dark Stretch", headlightBounds.transform, -23.5f, 2, 0).AddComponent<HeadlightBounds>();
		dark.mainBounds = new Bounds(dark.transform.position, new Vector3(27, 8, 54));

		// Respawn waypoints 1 m above every other track point, each linked to the next and the previous.
		var waypointManager = Parts.Add<RespawnWaypointManager>("Respawn Waypoints", managers);
		var waypoints = points.Where((p, i) => i % 2 == 0).Select((p, i) => Parts.Make("Waypoint " + (i + 1), waypointManager.transform,
			p.transform.position.x, 1, p.transform.position.z).AddComponent<RespawnWaypoint>()).ToArray();
		for (int i = 0; i < waypoints.Length; i++)
			waypoints[i].connectedPoints = new[] { waypoints[(i + 1) % waypoints.Length].transform, waypoints[(i + waypoints.Length - 1) % waypoints.Length].transform };

		KartParts.Items(managers);

		// The camera rig: the race view, the start look at the player's kart, and the post-race cameras.
		var camControl = Parts.Add<CameraControl>("Camera Control");
		camControl.cam = Parts.Make("Main Camera", camControl.transform, -10, 3, -20).transform;
		camControl.cam.gameObject.AddComponent<Camera>();
		var raceView = Parts.Add<KartCamera>("Race View", camControl.transform);
		var startLook = Parts.Add<StartLookCamera>("Start Look", camControl.transform);
		startLook.dist = 5;
		startLook.height = 1.5f;
		startLook.angle = 30;
		var postRace = Parts.Add<PostRaceCam>("Post Race", camControl.transform);
		postRace.enabled = false;
		postRace.confetti = Parts.Add<ParticleSystem>("Confetti", postRace.transform);
		var looker = Parts.Add<KartLooker>("Kart Looker", postRace.transform);
		looker.targetFov = 60;
		looker.dist = 5;
		looker.height = 2;
		looker.castMask = 1 << 0 | 1 << Game.Walls;
		var zoom = Parts.Add<ZoomCam>("Zoom Cam", postRace.transform);
		Transform lookPoints = Parts.Make("Zoom Points", postRace.transform).transform;
		zoom.lookPoints = new[] { new Vector3(40, 8, -30), new Vector3(40, 8, 30), new Vector3(-40, 8, 30), new Vector3(-40, 8, -30) }
			.Select((p, i) => Parts.Make("Zoom Point " + (i + 1), lookPoints, p.x, p.y, p.z).transform).ToArray();
		postRace.cams = new PostRaceCamSetup[] { looker, zoom };
		camControl.movers = new CameraMover[] { raceView, startLook, postRace };
		camControl.endCam = postRace;

		var control = Parts.Add<GlobalControl>("Global Control", managers);
		control.kartPrefab = KartParts.KartPrefab();
		control.startPoints = startPoints;
		control.track = path;
		control.camControl = camControl;
	}
}
