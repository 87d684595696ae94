using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Runs a race: spawns a kart on each start point, counts down, times the player's kart and keeps
/// every kart's place, and ends the race when the player finishes.
/// </summary>
public class GlobalControl : MonoBehaviour {

	public GameObject kartPrefab;
	//the player's kart goes on the first start point, the computer karts on the rest
	public Transform[] startPoints;
	public TrackPath track;
	public CameraControl camControl;

	//these live on the kept objects, so they are found rather than assigned
	Hud hud;
	RaceResults results;

	public static Kart playerKart;
	public static Kart[] allKarts;
	public static Kart[] sortedKarts;
	static List<Kart> finishedKarts;

	public static int trackPointCountStatic;
	public static int maxLapsStatic;
	public static float raceTime;
	public static float[] lapTimes;
	public static bool gotItem;

	void Awake() {
		hud = FindObjectOfType<Hud>();
		results = FindObjectOfType<RaceResults>();

		trackPointCountStatic = track.points.Length;
		maxLapsStatic = PersistentManager.maxLaps;
		lapTimes = new float[maxLapsStatic];
		raceTime = 0;
		gotItem = false;
		finishedKarts = new List<Kart>();

		allKarts = new Kart[startPoints.Length];
		int presetIndex = 0;
		for (int i = 0; i < startPoints.Length; i ++) {
			Kart kart = Instantiate(kartPrefab, startPoints[i].position, startPoints[i].rotation).GetComponent<Kart>();
			bool isPlayer = i == 0;

			//computer karts take the other presets in order, skipping the player's
			if (presetIndex == PersistentManager.playerCharIndex) presetIndex ++;
			kart.preset = PersistentManager.kartPresetsStatic[isPlayer ? PersistentManager.playerCharIndex : presetIndex ++];

			kart.waitingToStart = true;
			kart.GetComponent<WaypointChecker>().targetTrackPoint = track.points[0];
			kart.GetComponent<KartInputPlayer>().enabled = isPlayer;
			kart.GetComponent<KartInputAI>().enabled = !isPlayer;
			kart.GetComponent<KartInputAI>().difficulty = PersistentManager.aiDifficulty;
			allKarts[i] = kart;
		}

		playerKart = allKarts[0];
		hud.targetKart = playerKart;
		playerKart.finalLapEvent.AddListener(() => hud.StartCoroutine(hud.ShowFinalLap()));
	}

	void Start() {
		StartCoroutine(Countdown());
	}

	IEnumerator Countdown() {
		//wait for the loading screen to fade away
		while (Loader.loading) yield return null;

		PersistentManager.raceCount = true;
		camControl.readyToStart = true;

		//"3", "2", "1" and "GO!" a second apart, and the karts go on "GO!"
		hud.Countdown(0);
		for (int i = 1; i < 4; i ++) {
			yield return new WaitForSeconds(1);
			hud.Countdown(i);
		}

		foreach (Kart kart in allKarts) kart.StartRace();
		PersistentManager.raceStarted = true;
	}

	void Update() {
		//the clocks stop when the player finishes, so lap never runs past the last lap time
		if (PersistentManager.raceStarted && !playerKart.finishedRace) {
			raceTime += Time.deltaTime;
			lapTimes[playerKart.lap] += Time.deltaTime;
		}

		//finished karts keep their finishing order, the rest follow by how far along they are
		sortedKarts = finishedKarts.Concat(allKarts.Where(k => !k.finishedRace).OrderByDescending(k => k.racePositionValue)).ToArray();
		for (int i = 0; i < sortedKarts.Length; i ++) sortedKarts[i].racePosition = i;

		if (playerKart.finishedRace && !camControl.raceOver) {
			PersistentManager.raceOver = true;
			camControl.raceOver = true;
			results.ShowResults();
			if (playerKart.racePosition == 0) camControl.PlayConfetti();
		}
	}

	/// <summary>
	/// Returns the kart's finishing place, 0 for the winner.
	/// </summary>
	public static int FinishKart(Kart kart) {
		finishedKarts.Add(kart);
		return finishedKarts.Count - 1;
	}
}
