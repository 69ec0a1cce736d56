/*
 * Mission start zone: when an object tagged "car" enters, its numMis becomes GameManager's
 * numMission and the apply-mission button appears; when the car leaves, the button is hidden.
 */
using UnityEngine;

public class MissionTrigger : MonoBehaviour {
	public int numMis;
	void OnTriggerEnter(Collider col)
	{
		if (col.CompareTag ("car")) {
			GameManager.Instance.numMission = numMis;
			GameManager.Instance.btnApplyMission.SetActive (true);
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (col.CompareTag ("car")) {
			GameManager.Instance.btnApplyMission.SetActive (false);
		}
	}
}
