// Stand-in for the Realistic Car Controller package from the Asset Store: it holds the values that
// the game changes and does no driving physics.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
	public float engineTorque, maxspeed, brake, speed;
	public WheelCollider RearLeftWheelCollider, RearRightWheelCollider;

	public void ApplyBrakeTorque(WheelCollider wheel, float torque)
	{
		wheel.brakeTorque = torque;
	}

	// Puts a tilted or overturned car back level on its wheels, keeping its heading.
	public void ResetCar()
	{
		transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
	}
}

public class RCCCarCamera : MonoBehaviour
{
	public Transform playerCar;
}
