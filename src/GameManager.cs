/*
 * Runs the free-roam driving scene: it activates the saved car, places it at the saved or start
 * position, aims the camera at it, and switches between free driving and chase missions.
 * MissionTrigger sets numMission and shows the apply button. ApplyMission then enables that
 * mission's track, waypoints and a random criminal bot, and EndRace undoes this and drops the car
 * back at the trigger. Time.timeScale is shared state: loading, pause, death, win and lose set it
 * to 0, and Update counts unscaled time so the loading window can still close and set it back to
 * 1. The car's position is stored in PlayerPrefs only outside races.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class GameManager : MonoBehaviour {

	/// <summary>
	/// Cached on first access through FindObjectOfType and stays null if the scene has no
	/// GameManager.
	/// </summary>
	private static GameManager _instance;

	public static GameManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<GameManager> ();
			}
			return _instance;	
		}
	}

	/// <summary>
	/// One entry per selectable car, indexed by idCar; every method assumes car[idCar] exists.
	/// </summary>
	public GameObject[] car;
	public int idCar;

	/// <summary>
	/// Toggle states for Low and Diff; each call flips its flag and adds or removes the matching
	/// bonus.
	/// </summary>
	bool OnLow;
	bool OnDiff;
	float speedUnLow;

	public Transform looker;
	public int numMission;
	public GameObject btnApplyMission;
	public GameObject MissText;
	public string[] missionInfo;
	private ShopManager shm;
	public Transform startPos;
	public GameObject loc;
	public GameObject loseWind;
	public GameObject sirena;
	bool deth;
	int idCam;
	public GameObject LoadingScreen;
	public GameObject[] criminalBots;
	public GameObject[] tracks;
	public GameObject[] wayPoints;
	public Transform[] policeStartPosition;
	public Transform[] criminalStartPosition;
	public GameObject[] missionTriggers;
	public GameObject loadingWindow;
	public bool isLoading;
	public GameObject winWindow;
	public GameObject loseWindow;
	float timerLoad;
	/// <summary>
	/// Index of the criminal bot picked in ApplyMission; EndRace reuses it to disable that same
	/// bot.
	/// </summary>
	public int r;
	public GameObject btnRescue;
	public GameObject btnRescueForRace;
	public GameObject[] arrow;
	public GameObject shop;
	public int completeMisssions;
	public bool isRace;
	public float x;
	public float y;
	public float z;
	public bool isStart;
	/// <summary>
	/// Unscaled seconds since the scene started, used to hide LoadingScreen after 7 seconds.
	/// </summary>
	public float time;



	void Awake()
	{
		Debug.Log ("idCAR  "+ idCar);
	}
	// Use this for initialization
	void Start () {
		isStart = true;
		// Defaults to car 0 when nothing is saved; the stored value must be within the car array.
		idCar = PlayerPrefs.GetInt ("idCar", 0);
		Time.timeScale = 1f;
		completeMisssions = PlayerPrefs.GetInt ("completeMission");
		Instantiate (loc);
		shm = GetComponent<ShopManager> ();

		car [idCar].SetActive (true);

		// Falls back to startPos when no position is stored, as on a first run or after Replay's
		// DeleteAll.
		x = PlayerPrefs.GetFloat ("x", startPos.position.x);
		y = PlayerPrefs.GetFloat ("y", startPos.position.y);
		z= PlayerPrefs.GetFloat ("z", startPos.position.z);

		car [idCar].transform.position = new Vector3 (x, y, z);


		Camera.main.GetComponent<RCCCarCamera> ().playerCar = car [idCar].transform;
		// Turns the camera's yaw to the car's yaw plus 135 degrees while keeping its pitch and
		// roll.
		Camera.main.transform.eulerAngles = new Vector3 (Camera.main.transform.eulerAngles.x, Camera.main.GetComponent<RCCCarCamera> ().playerCar.eulerAngles.y + 135f, Camera.main.transform.eulerAngles.z);
		shop.SetActive (true);


	}
	
	// Update is called once per frame
	void Update () {

		if (isStart) {
			
			// Unscaled time keeps counting while timeScale is 0.
			time += Time.unscaledDeltaTime;

			if (time >= 7) {
				time = 0;
				LoadingScreen.SetActive (false);
				isStart = false;
			}
		}

		if (isLoading) {
			timerLoad += Time.unscaledDeltaTime;
			if (timerLoad >= 2) {

				// Undoes the pause set by ApplyMission. After EndRace, which does not pause, this
				// step only hides the window.
				Time.timeScale = 1;
				isLoading = false;
				timerLoad = 0;
				loadingWindow.SetActive (false);
			}
		}
			// The looker transform follows the active car every frame.
			looker.position = car[idCar].transform.position;

		if (Input.GetKeyDown (KeyCode.Z)) {
			Reset ();
		}
	}

	public void Pause(int scale)
	{
		// Scale 0 pauses and 1 resumes; every call also stores the car position through Save.
		Time.timeScale = scale;
		Save ();
	}

	public void Replay()
	{
		Pause (1);
		// Removes every key, so the next Start uses startPos, car 0 and zero completed missions,
		// including the position Pause(1) just saved.
		PlayerPrefs.DeleteAll ();
		Application.LoadLevel (1);
	}



	public void Save()
	{
		// During a race the car sits at a mission start point, so its position is not stored.
		if (!isRace) {
			PlayerPrefs.SetFloat ("x", car[idCar].transform.position.x);
			PlayerPrefs.SetFloat ("y", car[idCar].transform.position.y);
			PlayerPrefs.SetFloat ("z", car[idCar].transform.position.z);
		}

	}

	public void Menu()
	{
		
		Save ();


		// Writes the stored values to disk before the menu scene (build index 0) loads.
		PlayerPrefs.Save ();


		Application.LoadLevel (0);

	}

	public void ApplyMission()
	{
		
		// Depends on numMission from MissionTrigger. tracks, wayPoints, policeStartPosition,
		// criminalStartPosition and missionTriggers must all be ordered by that same mission
		// number.
		arrow [idCar].SetActive (true);

		btnRescue.SetActive (false);
		btnRescueForRace.SetActive (true);

		isLoading = true;
		Time.timeScale = 0;
		isRace = true;
		// The integer Random.Range excludes its upper bound, so r is always a valid bot index.
		r = UnityEngine.Random.Range (0, criminalBots.Length);
		loadingWindow.SetActive (true);
		tracks [numMission].SetActive (true);
		wayPoints [numMission].SetActive (true);

		car [idCar].transform.position = policeStartPosition [numMission].position;
		car [idCar].transform.rotation = policeStartPosition [numMission].rotation;
		criminalBots [r].SetActive (true);
		criminalBots [r].transform.position = criminalStartPosition [numMission].position;
		criminalBots [r].transform.rotation = criminalStartPosition [numMission].rotation;

		// Hides every trigger so another mission cannot start during the race.
		foreach (GameObject go in missionTriggers) {
			go.SetActive (false);
		}

		sirena.SetActive (true);
	}

	public void EndRace()
	{
		arrow [idCar].SetActive (false);
		tracks [numMission].SetActive (false);
		wayPoints [numMission].SetActive (false);

		btnRescue.SetActive (true);
		btnRescueForRace.SetActive (false);
		loadingWindow.SetActive (true);
		isRace = false;
		foreach (GameObject go in missionTriggers) {
			go.SetActive (true);
		}
		// Puts the car at the finished mission's trigger; that trigger is then hidden again while
		// the others stay active.
		car [idCar].transform.position = missionTriggers [numMission].transform.position;
		criminalBots [r].SetActive (false);
		missionTriggers [numMission].SetActive (false);

		sirena.SetActive (false);

		// Does not touch timeScale; Update closes the loading window after 2 unscaled seconds.
		isLoading = true;

	}

	public void Win()
	{
		GBNHZshow.Instance.Show ("levelup");

		// The completed count and the reward are saved at once; a win pays 300 and Lose pays 100.
		completeMisssions++;
		PlayerPrefs.SetInt ("completeMission", completeMisssions);
		ShopManager.Instance.money += 300;
		ShopManager.Instance.SavePlayerPrefs ();
		PlayerPrefs.Save ();

		Time.timeScale = 0;
		winWindow.SetActive (true);
	}

	public void Lose()
	{
		GBNHZshow.Instance.Show ("levelup");
		ShopManager.Instance.money += 100;
		ShopManager.Instance.SavePlayerPrefs ();
		PlayerPrefs.Save ();
		Time.timeScale = 0;
		loseWindow.SetActive (true);
	}

	public void BackCar()
	{
		car [idCar].transform.position = startPos.position;
		car [idCar].transform.rotation = startPos.rotation;
	}

	public void AnitiBrake()
	{
		// Zero brake torque on both rear wheel colliders releases them.
		car[idCar].GetComponent<RCCCarControllerV2>().ApplyBrakeTorque(car[idCar].GetComponent<RCCCarControllerV2>().RearLeftWheelCollider, 0f);
		car[idCar].GetComponent<RCCCarControllerV2>().ApplyBrakeTorque(car[idCar].GetComponent<RCCCarControllerV2>().RearRightWheelCollider, 0f);
	}

	public void Brake()
	{
		car[idCar].GetComponent<RCCCarControllerV2>().brake = 4000;
	}
	public void Reset()
	{

		car[idCar].GetComponent<RCCCarControllerV2>().ResetCar();

	}

	public void resetHP()
	{

	}

	public void Low()
	{
		OnLow = !OnLow;
		if (OnLow) {
			// On: +3000 torque, top speed capped at 10 and mass halved; the off branch reverses
			// each of these.
			car[idCar].GetComponent<RCCCarControllerV2>().engineTorque += 3000;
			car[idCar].GetComponent<RCCCarControllerV2>().maxspeed = 10;
			car[idCar].GetComponent<carStatsBox>().maxSpeed = 10;
			car[idCar].GetComponent<Rigidbody> ().mass /= 2;
		} else {
			speedUnLow = car [idCar].GetComponent<carStatsBox>().MaxSpeedCar;

			car[idCar].GetComponent<RCCCarControllerV2>().engineTorque -= 3000;
			// Cuts a quarter for each wheel in mud, e.g. MaxSpeedCar 100 with 2 wheels gives 100,
			// then 75, then 56.25.
			for(int wheel = 0; wheel < car [idCar].GetComponent<carStatsBox>().whiilInMud; wheel++)
			{
				speedUnLow -= speedUnLow / 4;
			}
			car[idCar].GetComponent<RCCCarControllerV2>().maxspeed = speedUnLow;
			car[idCar].GetComponent<carStatsBox>().maxSpeed = car [idCar].GetComponent<carStatsBox>().MaxSpeedCar;
			car[idCar].GetComponent<Rigidbody> ().mass *= 2;
		}
	}
	public void Diff()
	{
		OnDiff = !OnDiff;
		if (OnDiff) {
			car[idCar].GetComponent<RCCCarControllerV2>().engineTorque += 500;
		} else {
			car[idCar].GetComponent<RCCCarControllerV2>().engineTorque -= 500;
		}
	}

	public void Death()
	{
		// The flag makes the lose window and pause happen only once per scene load.
		if (!deth) {
			loseWind.SetActive (true);
			Pause (0);
			deth = true;
		}

	}

	public void CamReset()
	{
		// Also re-enables the car controller and returns the camera to follow mode.
		idCam = 0;
		Camera.main.transform.parent = null;
		Camera.main.GetComponent<RCCCarCamera> ().enabled = true;
		Camera.main.GetComponent<RCCCarCamera> ().playerCar = car [idCar].transform;
		car [idCar].GetComponent<RCCCarControllerV2> ().enabled = true;
	}

	public void CamChanger()
	{
		
		// idCam cycles 0, 1, 2, 3, 0. Mode 0 is the follow camera; modes 1 to 3 parent the camera
		// to CamPos[idCam-1], so CamPos needs at least three entries.
		idCam++;
		if (idCam > 3) {
			idCam = 0;
		}

		if (idCam == 0) {
			Camera.main.transform.parent = null;
			Camera.main.GetComponent<RCCCarCamera> ().enabled = true;
			Camera.main.GetComponent<RCCCarCamera> ().playerCar = car [idCar].transform;
		} else {
			Camera.main.GetComponent<RCCCarCamera> ().enabled = false;
			Camera.main.transform.parent = car [idCar].GetComponent<carStatsBox> ().CamPos [idCam-1];
			Camera.main.transform.position = car [idCar].GetComponent<carStatsBox> ().CamPos [idCam-1].position;
			Camera.main.transform.rotation = car [idCar].GetComponent<carStatsBox> ().CamPos [idCam-1].rotation;
		}
	}

}

/// <summary>
/// The deadline is in real time, so a coroutine waiting on it still finishes while timeScale is 0.
/// </summary>
public sealed class WaitForRealSeconds : CustomYieldInstruction
{
	private readonly float _endTime;

	public WaitForRealSeconds(float seconds)
	{
		_endTime = Time.realtimeSinceStartup + seconds;
	}

	public override bool keepWaiting
	{
		get
		{
			return _endTime > Time.realtimeSinceStartup;
		}
	}
}
