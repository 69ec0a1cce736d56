// The start. In Unity the engine is the host; this does the host's part and no more: it builds the
// game scene from the game's classes, runs the frame loop and turns typed lines into clicks, keys
// and triggers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
	/// <summary>
	/// Length of one frame in seconds, 0.03125; a wait of S seconds runs S / FrameLength frames
	/// rounded to the nearest whole, so wait 0.1 runs 3 frames (3.2 rounded) and wait 0.03 runs 1
	/// (0.96 rounded).
	/// </summary>
	public const float FrameLength = 1f / 32;

	/// <summary>
	/// Loads the game once, then runs each typed line until input ends; an exception from a line,
	/// such as a bad number or an unknown key, is printed as its type name and message, and the
	/// loop goes on with the next line.
	/// </summary>
	public static void Main()
	{
		Start();
		for (string line; (line = Console.ReadLine()) != null;)
		{
			try { Run(line); }
			catch (Exception e) { Console.WriteLine(e.GetType().Name + ": " + e.Message); }
		}
		// Prefs changed during the run are written to the file once input ends.
		PlayerPrefs.Save();
	}

	// The build lists scene 0, the menu (empty here), and scene 1, the game; Start loads the game.
	public static void Start()
	{
		// BuildScene is called from inside LoadScene, so it must be set before the load; any index
		// but 1, the menu's 0 among them, builds nothing and leaves an empty scene.
		SceneManager.sceneCountInBuildSettings = 2;
		Host.BuildScene = index => { if (index == 1) BuildGame(); };
		SceneManager.LoadScene(1);
	}

	/// <summary>
	/// Searches the scene's objects, inactive ones included (unlike GameObject.Find), and returns
	/// the first match, each root before its children, or null; objects outside the scene, such as
	/// prefabs, are never found.
	/// </summary>
	public static GameObject Find(string name) => Object.FindObjectsOfType<GameObject>(true).FirstOrDefault(g => g.name == name);

	/// <summary>
	/// Reports a missing name on the console and returns null, so Run sends nothing for it.
	/// </summary>
	static GameObject Named(string name)
	{
		var g = Find(name);
		if (g == null) Console.WriteLine("No object " + name);
		return g;
	}

	// wait S | key K | OBJECT MESSAGE [ARG] | OBJECT
	public static void Run(string line)
	{
		// Splitting drops repeated spaces, so a blank line does nothing; a command missing its
		// argument word throws, and Main reports it.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return;
		// A wait under half a frame runs no frame; a pressed key is seen by GetKeyDown only during
		// the next frame, so a key line needs a wait after it.
		if (words[0] == "wait")
			for (var n = Math.Round(float.Parse(words[1]) / FrameLength); n > 0; n--) Host.Frame(FrameLength);
		else if (words[0] == "key")
			Host.Press(Enum.Parse<KeyCode>(words[1]));
		else if (Named(words[0]) is GameObject g)
		{
			// A third word sends either an integer or the Collider of the object it names (null if
			// that object has none), as trigger messages expect; a third word that is neither
			// prints No object and sends nothing.
			if (words.Length == 1) Print(g);
			else if (words.Length == 2) g.SendMessage(words[1], null);
			else if (int.TryParse(words[2], out var number)) g.SendMessage(words[1], number);
			else if (Named(words[2]) is GameObject other) g.SendMessage(words[1], other.GetComponent<Collider>());
		}
	}

	/// <summary>
	/// DeclaredOnly leaves out inherited fields such as Behaviour.enabled, and properties are not
	/// shown.
	/// </summary>
	static void Print(GameObject g)
	{
		var t = g.transform;
		Console.WriteLine($"{g.name}: {(g.activeSelf ? "shown" : "hidden")} at {t.position} rotated {t.eulerAngles} in {Show(t.parent)}");
		foreach (var c in g.GetComponents<Component>())
			foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				Console.WriteLine($"  {c.GetType().Name}.{f.Name} = {Show(f.GetValue(c))}");
	}

	/// <summary>
	/// The string case must come before IEnumerable, or a string would print as a list of its
	/// characters; destroyed engine objects compare equal to null and print as none.
	/// </summary>
	static string Show(object value) => value switch
	{
		null => "none",
		Object o => o == null ? "none" : o.name,
		string s => s,
		IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]",
		_ => value.ToString()
	};

	/// <summary>
	/// The parent is set before the local position, so x, y and z are relative to the parent; while
	/// the scene is building, neither SetActive nor a later AddComponent calls Awake, and the load
	/// wakes every root afterwards.
	/// </summary>
	static GameObject Add(string name, Transform parent = null, bool shown = true, float x = 0, float y = 0, float z = 0)
	{
		var g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, z);
		g.SetActive(shown);
		return g;
	}

	// Scene 1, with the values and links that the editor would set.
	static void BuildGame()
	{
		var gm = Add("GameManager").AddComponent<GameManager>();
		gm.gameObject.AddComponent<ShopManager>();
		gm.gameObject.AddComponent<MissionManager>();
		gm.car = new GameObject[2];
		gm.arrow = new GameObject[2];
		for (int c = 0; c < 2; c++)
		{
			var car = gm.car[c] = Add("Car" + c, shown: false);
			car.tag = "car";
			car.AddComponent<Collider>();
			// Low and the mud tests expect these values changed and then restored: mass 1000,
			// torque 1000 and top speed 100.
			car.AddComponent<Rigidbody>().mass = 1000;
			var controller = car.AddComponent<RCCCarControllerV2>();
			controller.engineTorque = 1000;
			controller.maxspeed = 100;
			controller.speed = 60;
			var stats = car.AddComponent<carStatsBox>();
			stats.MaxSpeedCar = stats.maxSpeed = 100;
			// Three camera mounts above the car at local z of -6, -3 and 0 (k * 3 - 6); ToArray
			// runs the lambda at once, while c still holds this car's index.
			stats.CamPos = Enumerable.Range(0, 3).Select(k => Add($"Car{c}Cam{k}", car.transform, y: 2, z: k * 3 - 6).transform).ToArray();
			controller.RearLeftWheelCollider = Wheel($"Car{c}WheelL", controller);
			controller.RearRightWheelCollider = Wheel($"Car{c}WheelR", controller);
			gm.arrow[c] = Add("Arrow" + c, shown: false);
		}

		// The MainCamera tag is what Camera.main looks for.
		var camera = Add("MainCamera", y: 10);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<RCCCarCamera>();
		gm.looker = Add("Looker").transform;
		gm.startPos = Add("StartPos", x: 5, y: 2, z: 5).transform;
		// Location stays outside the scene as a prefab; only a copy made by Instantiate, named
		// Location(Clone), can be found.
		gm.loc = Host.Prefab("Location");
		gm.btnApplyMission = Add("BtnApplyMission", shown: false);
		gm.MissText = Add("MissText", shown: false);
		gm.loseWind = Add("LoseWind", shown: false);
		gm.LoadingScreen = Add("LoadingScreen");
		gm.loadingWindow = Add("LoadingWindow", shown: false);
		gm.winWindow = Add("WinWindow", shown: false);
		gm.loseWindow = Add("LoseWindow", shown: false);
		gm.btnRescue = Add("BtnRescue");
		gm.btnRescueForRace = Add("BtnRescueForRace", shown: false);
		gm.shop = Add("Shop", shown: false);
		gm.sirena = Add("Sirena", shown: false);

		gm.missionTriggers = new GameObject[2];
		gm.tracks = new GameObject[2];
		gm.wayPoints = new GameObject[2];
		gm.policeStartPosition = new Transform[2];
		gm.criminalStartPosition = new Transform[2];
		gm.criminalBots = new GameObject[2];
		// Mission 0 and 1: triggers at x -20 and 20, police starts at x 0 and 100 turned (0, 45,
		// 0) and (20, 135, 0), criminal starts 10 further in x and 30 further in z with headings
		// 30 and 120.
		for (int m = 0; m < 2; m++)
		{
			gm.missionTriggers[m] = Add("Mission" + m, x: 40 * m - 20, z: 30);
			gm.missionTriggers[m].AddComponent<MissionTrigger>().numMis = m;
			gm.tracks[m] = Add("Track" + m, shown: false);
			gm.wayPoints[m] = Add("WayPoints" + m, shown: false);
			gm.wayPoints[m].AddComponent<MissionWayPoint>().gm = gm;
			gm.wayPoints[m].AddComponent<PointCollider>();
			gm.policeStartPosition[m] = Add("PoliceStart" + m, x: 100 * m, y: 1, z: 200).transform;
			gm.policeStartPosition[m].rotation = Quaternion.Euler(20 * m, 90 * m + 45, 0);
			gm.criminalStartPosition[m] = Add("CriminalStart" + m, x: 100 * m + 10, y: 1, z: 230).transform;
			gm.criminalStartPosition[m].rotation = Quaternion.Euler(0, 90 * m + 30, 0);
			gm.criminalBots[m] = Add("Bot" + m, shown: false);
		}

		// Mud keeps the default Untagged tag; the tests pass its collider to wheel and mission
		// triggers.
		var mud = Add("Mud", x: 5, z: 20);
		mud.AddComponent<Collider>();
		mud.AddComponent<MudScript>();

		// The Loader's prefabs stay outside the scene: Houses holds House0 (with a Door) and
		// House1 (whose MeshCollider starts disabled); Trees holds three children at z 0, 10 and
		// 20.
		var init = Add("Loader").AddComponent<Init>();
		var houses = Host.Prefab("Houses");
		Add("Door", Add("House0", houses.transform, x: 10).transform);
		Add("House1", houses.transform, x: 20).AddComponent<MeshCollider>().enabled = false;
		var trees = Host.Prefab("Trees");
		for (int k = 0; k < 3; k++) Add("Tree" + k, trees.transform, z: 10 * k);
		init.prefabs = new List<GameObject> { houses, trees };
		init.currentList = new List<Transform>();
		init.canvas = Add("LoaderCanvas").AddComponent<Canvas>();
		init.loadingScreen = Host.Prefab("LoaderScreen");
		Add("Fill", init.loadingScreen.transform).AddComponent<Image>().type = Image.Type.Filled;
		Add("Title", init.loadingScreen.transform).AddComponent<Text>();
		Add("Counter", init.loadingScreen.transform).AddComponent<Text>();
		init.timeDelay = 0.1f;
		init.finished = true;

		// Two texture bakers, each listing five new root objects and holding a MultiMeshBaker
		// child; ToList runs each lambda at once, while b is current.
		var bakers = Add("Bakers");
		for (int b = 0; b < 2; b++)
		{
			var textureBaker = Add("TextureBaker" + b, bakers.transform);
			textureBaker.AddComponent<MB3_TextureBaker>().objsToMesh = Enumerable.Range(0, 5).Select(k => Add($"Mesh{b}{k}")).ToList();
			Add("MultiMeshBaker" + b, textureBaker.transform).AddComponent<MB3_MultiMeshBaker>();
		}
		var restore = Add("Baker").AddComponent<RestoreMeshBaker>();
		restore.go = bakers;
		restore.separator = 2;

		Add("SceneSwaper").AddComponent<SceneSwaper>();
	}

	static WheelCollider Wheel(string name, RCCCarControllerV2 controller)
	{
		// The wheel sits 1.5 behind the car's centre, at x -1 for a name ending in L and 1
		// otherwise; the mud test expects this radius while out of mud and 0.15 less while in it.
		var wheel = Add(name, controller.transform, x: name.EndsWith("L") ? -1 : 1, z: -1.5f);
		wheel.AddComponent<WheelCollider>().radius = 0.5654788f;
		var checker = wheel.AddComponent<MudChecker>();
		checker.car = controller;
		checker.p1 = Add(name + "Dirt1", wheel.transform).AddComponent<ParticleSystem>();
		checker.p2 = Add(name + "Dirt2", wheel.transform).AddComponent<ParticleSystem>();
		return wheel.GetComponent<WheelCollider>();
	}
}
