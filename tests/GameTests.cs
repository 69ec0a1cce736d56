/*
 * Drives the example's scene 1 with the same typed lines the host reads, and checks the game
 * scripts through object state, Time, PlayerPrefs and the active scene. The constructor clears
 * only the in-memory prefs, so Time.timeScale, the clocks and AudioListener.volume carry over
 * between tests. Start reloads scene 1 and runs three frames, so Awake and Start have run before
 * the test's own lines. Program.Find reaches hidden objects too, which the checks on hidden
 * objects need. Prefs survive any reload within a test, which is how a later Start sees what Win
 * saved.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the example's scene 1 and drives it with the example's typed lines.
public class GameTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts with no keys; the prefs file
	/// is left as it is.
	/// </summary>
	public GameTests() => PlayerPrefs.DeleteAll();

	static GameManager Start(params string[] lines)
	{
		Program.Start();
		// 0.1 s is 3 frames of 1/32 s.
		Run("wait 0.1");
		Run(lines);
		return GameManager.Instance;
	}

	static void Run(params string[] lines)
	{
		foreach (var line in lines) Program.Run(line);
	}

	static GameObject Find(string name) => Program.Find(name);
	static bool Shown(string name) => Find(name).activeSelf;
	static Transform Car => Find("Car0").transform;
	static RCCCarControllerV2 Controller => Find("Car0").GetComponent<RCCCarControllerV2>();
	static carStatsBox Stats => Find("Car0").GetComponent<carStatsBox>();

	/// <summary>
	/// Within three decimal places: tilt x and z of 0 and the given heading y, read from the car's
	/// world rotation in the range 0 to 360 degrees.
	/// </summary>
	static void AssertLevel(float heading)
	{
		Assert.Equal(0, Car.eulerAngles.x, 3);
		Assert.Equal(heading, Car.eulerAngles.y, 3);
		Assert.Equal(0, Car.eulerAngles.z, 3);
	}

	[Fact]
	public void StartShowsTheSavedCarWhereItWasSavedAndHidesTheLoadingScreenAfterSevenSeconds()
	{
		// Set before Start, so the reloaded scene reads them as it wakes.
		PlayerPrefs.SetInt("idCar", 1);
		PlayerPrefs.SetInt("completeMission", 2);
		PlayerPrefs.SetFloat("x", 1);
		PlayerPrefs.SetFloat("y", 3);
		PlayerPrefs.SetFloat("z", 4);
		// 3 + 208 frames bring 6.59 s after the load with the screen still up; 16 more (0.5 s)
		// bring 7.09 s, when it is gone.
		var gm = Start("wait 6.5");
		var car = Find("Car1").transform;
		Assert.Equal(new Vector3(1, 3, 4), car.position);
		Assert.False(Shown("Car0"));
		Assert.Equal(2, gm.completeMisssions);
		Assert.True(Shown("Location(Clone)"));
		Assert.Equal(car, Find("MainCamera").GetComponent<RCCCarCamera>().playerCar);
		Assert.Equal(135, Find("MainCamera").transform.eulerAngles.y, 3);
		Assert.True(Shown("Shop"));
		Assert.True(Shown("LoadingScreen"));
		Run("wait 0.5");
		Assert.False(Shown("LoadingScreen"));
	}

	[Fact]
	public void WithNoSavedPositionTheCarStartsAtStartPos()
	{
		Start();
		Assert.Equal(Find("StartPos").transform.position, Car.position);
	}

	[Fact]
	public void EachFrameTheLookerFollowsTheCarAndKeyZResetsIt()
	{
		Start();
		Car.position = new Vector3(7, 1, 9);
		Car.rotation = Quaternion.Euler(30, 50, 10);
		// wait 0.03 rounds to one frame, the only frame in which Z is down.
		Run("key Z", "wait 0.03");
		Assert.Equal(Car.position, Find("Looker").transform.position);
		AssertLevel(50);
	}

	[Fact]
	public void PauseSetsTheTimeScaleAndSavesThePosition()
	{
		Start("GameManager Pause 0");
		Assert.Equal(0, Time.timeScale);
		// 5 is StartPos's x, where a car with no saved position starts.
		Assert.Equal(5, PlayerPrefs.GetFloat("x", 0));
	}

	[Fact]
	public void SaveWritesThePositionExceptDuringARace()
	{
		Start();
		Car.position = new Vector3(7, 1, 9);
		Run("GameManager Save");
		Assert.Equal(new[] { 7f, 1, 9 }, new[] { "x", "y", "z" }.Select(key => PlayerPrefs.GetFloat(key, 0)));
		// ApplyMission moves the car to PoliceStart1, so a save during the race would have given x
		// 100; the 7 kept shows that none happened.
		Run("Mission1 OnTriggerEnter Car0", "GameManager ApplyMission", "GameManager Save");
		Assert.Equal(7, PlayerPrefs.GetFloat("x", 0));
	}

	[Fact]
	public void MenuSavesWritesThePrefsAndLoadsSceneZero()
	{
		var file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		// With the file deleted first, the content checked below can only come from the save that
		// Menu makes; tests never reach Main's final save.
		File.Delete(file);
		Start("GameManager Menu");
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
		Assert.Null(Find("GameManager"));
		// Each saved line holds key, type and value separated by tabs.
		Assert.Contains("x\tfloat\t5", File.ReadAllText(file));
	}

	[Fact]
	public void ReplayWipesTheSavedKeysAndLoadsTheGameAfresh()
	{
		// The last wait lets the reloaded scene run Awake and Start before the checks.
		Start("GameManager Win", "GameManager Replay", "wait 0.1");
		Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
		// A default of -1 coming back shows that the key x is absent.
		Assert.Equal(-1, PlayerPrefs.GetFloat("x", -1));
		Assert.Equal(0, ShopManager.Instance.money);
		Assert.Equal(0, GameManager.Instance.completeMisssions);
	}

	[Fact]
	public void ACarInAMissionTriggerPicksTheMissionAndOtherTagsChangeNothing()
	{
		// Mud's collider has the Untagged tag, so this line must leave the mission at 0 and the
		// button hidden.
		var gm = Start("Mission1 OnTriggerEnter Mud");
		Assert.Equal(0, gm.numMission);
		Assert.False(Shown("BtnApplyMission"));
		Run("Mission1 OnTriggerEnter Car0");
		Assert.Equal(1, gm.numMission);
		Assert.True(Shown("BtnApplyMission"));
		Run("Mission1 OnTriggerExit Mud");
		Assert.True(Shown("BtnApplyMission"));
		Run("Mission1 OnTriggerExit Car0");
		Assert.False(Shown("BtnApplyMission"));
	}

	[Fact]
	public void ApplyMissionStartsTheChaseBehindATwoSecondLoadingWindow()
	{
		var gm = Start("Mission1 OnTriggerEnter Car0", "GameManager ApplyMission");
		Assert.All(new[] { "Arrow0", "BtnRescueForRace", "Track1", "WayPoints1", "Sirena", "LoadingWindow" }, name => Assert.True(Shown(name)));
		Assert.DoesNotContain(new[] { "BtnRescue", "Track0", "Mission0", "Mission1" }, Shown);
		Assert.Equal(Find("PoliceStart1").transform.position, Car.position);
		Assert.Equal(Find("PoliceStart1").transform.rotation, Car.rotation);
		var bot = gm.criminalBots[gm.r];
		Assert.True(bot.activeSelf);
		Assert.Equal(Find("CriminalStart1").transform.position, bot.transform.position);
		// Time.time stands still while timeScale is 0; counted in real time, 1.9 s rounds to 61
		// frames (1.906 s) and the window stays, and 6 more frames (2.094 s) close it.
		Assert.Equal(0, Time.timeScale);
		Run("wait 1.9");
		Assert.True(Shown("LoadingWindow"));
		Run("wait 0.2");
		Assert.False(Shown("LoadingWindow"));
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void EndRaceUndoesTheChaseAndHidesOnlyTheFinishedTrigger()
	{
		// wait 2.1 rounds to 67 frames (2.094 s), past the first loading window.
		var gm = Start("Mission1 OnTriggerEnter Car0", "GameManager ApplyMission", "wait 2.1", "GameManager EndRace");
		Assert.All(new[] { "BtnRescue", "Mission0", "LoadingWindow" }, name => Assert.True(Shown(name)));
		Assert.DoesNotContain(new[] { "Arrow0", "BtnRescueForRace", "Track1", "WayPoints1", "Sirena", "Mission1", "Bot0", "Bot1" }, Shown);
		Assert.Equal(Find("Mission1").transform.position, Car.position);
		Assert.False(gm.isRace);
		Run("wait 2.1");
		Assert.False(Shown("LoadingWindow"));
	}

	[Fact]
	public void WinPaysThreeHundredAndCountsTheMissionForTheNextStart()
	{
		Start("GameManager Win");
		Assert.Equal(0, Time.timeScale);
		Assert.True(Shown("WinWindow"));
		// The second Start reloads the scene within the same test, so the prefs saved by Win are
		// read back.
		var gm = Start();
		Assert.Equal(300, ShopManager.Instance.money);
		Assert.Equal(1, gm.completeMisssions);
	}

	[Fact]
	public void LosePaysOneHundredAndCountsNoMission()
	{
		Start("GameManager Lose");
		Assert.Equal(100, PlayerPrefs.GetInt("money"));
		Assert.Equal(0, PlayerPrefs.GetInt("completeMission"));
		Assert.Equal(0, Time.timeScale);
		Assert.True(Shown("LoseWindow"));
	}

	[Fact]
	public void BackCarPutsTheCarAtStartPos()
	{
		Start("Mission1 OnTriggerEnter Car0", "GameManager ApplyMission", "GameManager BackCar");
		Assert.Equal(Find("StartPos").transform.position, Car.position);
		Assert.Equal(Find("StartPos").transform.rotation, Car.rotation);
	}

	[Fact]
	public void BrakeBrakesAndAntiBrakeFreesTheRearWheels()
	{
		Start("GameManager Brake");
		Assert.Equal(4000, Controller.brake);
		// Torque is set by hand so that AnitiBrake, as the game names it, has something to clear.
		Controller.RearLeftWheelCollider.brakeTorque = Controller.RearRightWheelCollider.brakeTorque = 500;
		Run("GameManager AnitiBrake");
		Assert.Equal(0, Controller.RearLeftWheelCollider.brakeTorque);
		Assert.Equal(0, Controller.RearRightWheelCollider.brakeTorque);
	}

	[Fact]
	public void ResetSetsTheCarLevelKeepingItsHeading()
	{
		Start("Mission1 OnTriggerEnter Car0", "GameManager ApplyMission", "GameManager Reset");
		// PoliceStart1 is turned (20, 135, 0), so Reset must remove the 20 degree tilt and keep
		// heading 135.
		AssertLevel(135);
	}

	[Fact]
	public void LowGearTogglesAndCutsTheTopSpeedAQuarterForEachWheelInMud()
	{
		Start("GameManager Low");
		// Low turns 1000 torque, 100 top speed and 1000 mass into 4000, 10 and 500.
		Assert.Equal(4000, Controller.engineTorque);
		Assert.Equal(10, Controller.maxspeed);
		Assert.Equal(10, Stats.maxSpeed);
		Assert.Equal(500, Find("Car0").GetComponent<Rigidbody>().mass);
		// Both wheels report mud, and the 3 frames let carStatsBox count 2; the second Low
		// restores the car with a top speed of 100 × 0.75 × 0.75 = 56.25, one quarter cut per
		// wheel.
		Run("Car0WheelL OnTriggerStay Mud", "Car0WheelR OnTriggerStay Mud", "wait 0.1", "GameManager Low");
		Assert.Equal(1000, Controller.engineTorque);
		Assert.Equal(56.25f, Controller.maxspeed);
		Assert.Equal(100, Stats.maxSpeed);
		Assert.Equal(1000, Find("Car0").GetComponent<Rigidbody>().mass);
	}

	[Fact]
	public void DiffTogglesFiveHundredTorque()
	{
		Start("GameManager Diff");
		Assert.Equal(1500, Controller.engineTorque);
		Run("GameManager Diff");
		Assert.Equal(1000, Controller.engineTorque);
	}

	[Fact]
	public void DeathOpensTheLoseWindowOncePerScene()
	{
		Start("GameManager Death");
		Assert.True(Shown("LoseWind"));
		Assert.Equal(0, Time.timeScale);
		Find("LoseWind").SetActive(false);
		Run("GameManager Death");
		Assert.False(Shown("LoseWind"));
	}

	[Fact]
	public void CamChangerCyclesTheMountsAndTheFollowCamera()
	{
		Start();
		var camera = Find("MainCamera").transform;
		var follow = camera.GetComponent<RCCCarCamera>();
		for (int k = 0; k < 3; k++)
		{
			Run("GameManager CamChanger");
			Assert.Equal(Find("Car0Cam" + k).transform, camera.parent);
			Assert.Equal(Find("Car0Cam" + k).transform.position, camera.position);
			Assert.False(follow.enabled);
		}
		Run("GameManager CamChanger");
		Assert.Null(camera.parent);
		Assert.True(follow.enabled);
		Run("GameManager CamChanger", "GameManager CamReset");
		Assert.Null(camera.parent);
		Assert.True(follow.enabled);
		Run("GameManager CamChanger");
		Assert.Equal(Find("Car0Cam0").transform, camera.parent);
	}

	[Fact]
	public void MudShrinksTheWheelAndSlowsTheCarUntilItLeaves()
	{
		Start();
		var wheel = Find("Car0WheelL").GetComponent<WheelCollider>();
		var dirt = Find("Car0WheelLDirt1").GetComponent<ParticleSystem>();
		Find("Car0").GetComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
		Run("Car0WheelL OnTriggerEnter Mud", "Car0WheelL OnTriggerStay Mud");
		// One wheel in mud: radius 0.15 smaller, torque 1000 to 950, top speed 100 to 75 and x
		// velocity 10 to 8.5.
		Assert.Equal(0.4154788f, wheel.radius);
		Assert.Equal(950, Controller.engineTorque);
		Assert.Equal(75, Controller.maxspeed);
		Assert.Equal(8.5, Find("Car0").GetComponent<Rigidbody>().velocity.x, 3);
		Assert.True(dirt.enableEmission);
		Assert.Equal(30, dirt.startSpeed);
		Assert.Equal(2, dirt.startSize);
		Run("Car0WheelL OnTriggerExit Mud");
		Assert.Equal(0.5654788f, wheel.radius);
		Assert.False(dirt.enableEmission);
		Assert.Equal(1000, Controller.engineTorque);
		Assert.Equal(100, Controller.maxspeed);
	}

	[Fact]
	public void MudNeverCutsTheTopSpeedBelowTenAndLeavingRestoresNoMoreThanMaxSpeed()
	{
		Start();
		Controller.maxspeed = Stats.maxSpeed = 12;
		Run("Car0WheelL OnTriggerEnter Mud");
		// A cut from 12 would fall below 10, so it stops at 10; leaving restores 12, which is
		// Stats.maxSpeed.
		Assert.Equal(10, Controller.maxspeed);
		Run("Car0WheelL OnTriggerExit Mud");
		Assert.Equal(12, Controller.maxspeed);
	}

	[Fact]
	public void DontNeedSlowKeepsTheSpeedInMud()
	{
		Start();
		Find("Car0WheelL").GetComponent<MudChecker>().dontNeedSlow = true;
		Run("Car0WheelL OnTriggerEnter Mud", "Car0WheelL OnTriggerStay Mud", "wait 0.1");
		Assert.Equal(1000, Controller.engineTorque);
		Assert.Equal(100, Controller.maxspeed);
		// A whiilInMud of 0 shows that this checker is not counted as in mud.
		Assert.Equal(0, Stats.whiilInMud);
	}

	[Fact]
	public void InitCopiesThePrefabsDirectChildrenBehindTheLoadingScreen()
	{
		Start();
		var init = Find("Loader").GetComponent<Init>();
		init.finished = false;
		// The frames that Start ran have already muted the sound and shown 0 of the 2 prefabs.
		Assert.Equal(0, AudioListener.volume);
		Assert.Equal("(0 / 2)", Find("Counter").GetComponent<Text>().text);
		Run("wait 2");
		Assert.Equal("(1 / 2)", Find("Counter").GetComponent<Text>().text);
		Assert.True(Shown("LoaderScreen(Clone)"));
		// Find sees only scene objects, so these are copies in the scene rather than the prefabs;
		// only direct children get (Clone), and the Door inside House0(Clone) keeps its name.
		Assert.Equal(new[] { "House0(Clone)", "House1(Clone)" }, Find("Houses").transform.Cast<Transform>().Select(t => t.name));
		Assert.Equal(3, Find("Trees").transform.Cast<Transform>().Count());
		Assert.Equal("Door", Find("House0(Clone)").transform.Cast<Transform>().Single().name);
		Assert.Null(Find("Door(Clone)"));
		Run("Loader EnableMeshCollider 0");
		Assert.True(Find("House1(Clone)").GetComponent<MeshCollider>().enabled);
		init.finished = true;
		Run("wait 0.1");
		Assert.Null(Find("Loader"));
		Assert.False(Shown("LoaderScreen(Clone)"));
		Assert.Equal(1, Find("Fill").GetComponent<Image>().fillAmount);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(1, AudioListener.volume);
	}

	[Fact]
	public void RestoreMeshBakerAddsBatchesBakerAfterBakerWithAShorterLastBatch()
	{
		Start();
		var first = Find("MultiMeshBaker0").GetComponent<MB3_MultiMeshBaker>().objsInCombinedMesh;
		var second = Find("MultiMeshBaker1").GetComponent<MB3_MultiMeshBaker>().objsInCombinedMesh;
		foreach (var count in new[] { 2, 4, 5 })
		{
			// Each wait of 0.125 s is exactly 4 frames; with separator 2 the first baker grows by
			// two, two and then one.
			Run("wait 0.125");
			Assert.Equal(count, first.Count);
		}
		Assert.Empty(second);
		// The second baker starts only after the first holds all five, and 32 more frames finish
		// it.
		Run("wait 1");
		Assert.Equal(Find("TextureBaker1").GetComponent<MB3_TextureBaker>().objsToMesh, second);

		// 11 objects with separator 4 end on a batch of 1; 3 objects are fewer than separator.
		Program.Start();
		Find("Baker").GetComponent<RestoreMeshBaker>().separator = 4;
		var eleven = Find("TextureBaker0").GetComponent<MB3_TextureBaker>().objsToMesh;
		// new GameObject puts each added object at the scene root; the list then holds 11.
		eleven.AddRange(Enumerable.Range(5, 6).Select(k => new GameObject("Mesh0" + k)));
		var three = Find("TextureBaker1").GetComponent<MB3_TextureBaker>().objsToMesh;
		// Leaves the first three, Mesh10 to Mesh12.
		three.RemoveRange(3, 2);
		Run("wait 2");
		Assert.Equal(eleven, Find("MultiMeshBaker0").GetComponent<MB3_MultiMeshBaker>().objsInCombinedMesh);
		Assert.Equal(three, Find("MultiMeshBaker1").GetComponent<MB3_MultiMeshBaker>().objsInCombinedMesh);
	}

	[Fact]
	public void NextSceneLoadsTheNextSceneAndWrapsToZeroAfterTheLast()
	{
		Start();
		// Set after Start, which resets the count to 2: from scene 1 the next is 2 of 3, while
		// after the next Start the count is 2 again and scene 1's next wraps to 0.
		SceneManager.sceneCountInBuildSettings = 3;
		Run("SceneSwaper NextScene");
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		Start("SceneSwaper NextScene");
		Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
	}

	[Fact]
	public void ShopItemsAreFoundByNameAndTheFirstOfANameWins()
	{
		var first = new ShopItemBalance { name = "wheels", price = 10 };
		// Plain objects, built without a scene.
		var shop = new ShopBalance(new[] { first, new ShopItemBalance { name = "wheels", price = 20 } });
		Assert.Same(first, shop.GetItem("wheels"));
		Assert.Null(shop.GetItem("engine"));
	}

	[Fact]
	public void BalancesShowTheirConsoleText()
	{
		// Labels and values are wrapped in rich-text color tags, and 1.5 prints without trailing
		// zeros.
		Assert.Equal("<color=green>Level</color> index:<color=yellow>2</color> speed:<color=yellow>1.5</color> time:<color=yellow>60</color> score:<color=yellow>300</color>",
			new LevelBalance { index = 2, speed = 1.5f, time = 60, score = 300 }.ToString());
		Assert.Equal("<color=green>ShopItem</color> Name:<color=yellow>wheels</color> Price:<color=yellow>10</color> Value:<color=yellow>0.5</color>",
			new ShopItemBalance { name = "wheels", price = 10, value = 0.5f }.ToString());
	}
}
