using System.Linq;
using UnityEngine;

/// <summary>
/// The car's top speeds, camera mounts and how many of its wheels are in mud.
/// </summary>
public class carStatsBox : MonoBehaviour {
	public float maxSpeed;
	public float MaxSpeedCar;
	public int whiilInMud;
	public Transform[] CamPos;

	// Counts the car's MudCheckers that are in mud, for GameManager.Low.
	void Update ()
	{
		whiilInMud = GetComponentsInChildren<MudChecker> ().Count (m => m.InMud);
	}
}
