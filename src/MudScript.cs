using UnityEngine;

/// <summary>
/// Reacts only to "car" tags and does nothing with them.
/// </summary>
public class MudScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnTriggerEnter(Collider coll)
	{
		if (coll.CompareTag ("car")) {

		}
	}
}
