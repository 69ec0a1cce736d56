/*
 * Adds mud effects for one wheel. Entering any trigger shrinks the wheel radius and, unless
 * dontNeedSlow is set, cuts torque, top speed and velocity; staying drives two dirt particle
 * systems; leaving reverses the changes. The top speed restored on exit is capped by
 * carStatsBox.maxSpeed, which GameManager.Low also rewrites.
 */
using UnityEngine;

public class MudChecker : MonoBehaviour {



	public ParticleSystem p1;
	public ParticleSystem p2;
	public RCCCarControllerV2 car;

	public bool InMud;
	public bool dontNeedSlow;
	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
			
		}


	void OnTriggerStay(Collider coll)
	{
		if (!dontNeedSlow) {
			InMud = true;
		}
		p1.enableEmission = true;
		p2.enableEmission = true;
		// Particles scale with car speed, e.g. speed 60 gives startSpeed 30 and startSize 2.
		p1.startSpeed = car.speed / 2;
		p2.startSpeed = car.speed / 2;
		p1.startSize = car.speed / 30;
		p2.startSize = car.speed / 30;

	}

	void OnTriggerEnter(Collider coll)
	{
		
		p1.transform.parent.GetComponent<WheelCollider>().radius= 0.4154788f;
		if (!dontNeedSlow) {
			
			car.engineTorque -= 50;

			if (car.maxspeed > 10) {
				// Drops a quarter but never below 10: 100 becomes 75, 12 becomes 9 and is raised
				// to 10, and 10 or less stays unchanged.
				car.maxspeed -= car.maxspeed / 4;
				if (car.maxspeed < 10) {
					car.maxspeed = 10;
				}
			}
			 
			// The car loses 15% of its velocity on entering.
			car.GetComponent<Rigidbody> ().velocity *= 0.85f;
		}
	}

	void OnTriggerExit(Collider coll)
	{
		p1.enableEmission = false;
		p2.enableEmission = false;
		p1.transform.parent.GetComponent<WheelCollider>().radius= 0.5654788f;
		if (!dontNeedSlow) {
		InMud = false;
			car.engineTorque += 50;
			if (car.maxspeed < car.GetComponent<carStatsBox> ().maxSpeed) {
				// Regains a quarter of the stats top speed, capped there, e.g. stats 100 and
				// current 75 gives 100.
				car.maxspeed += car.GetComponent <carStatsBox> ().maxSpeed / 4;
				if (car.maxspeed > car.GetComponent <carStatsBox> ().maxSpeed) {
					car.maxspeed = car.GetComponent <carStatsBox> ().maxSpeed;
				}
			} else {
				car.maxspeed = car.GetComponent <carStatsBox> ().maxSpeed;
			}
		}

	}

}
