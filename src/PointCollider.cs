using UnityEngine;

/// <summary>
/// idPoint is not read in this class; the car trigger branch is empty.
/// </summary>
public class PointCollider : MonoBehaviour {
	public int idPoint;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnTriggerEnter(Collider coll)
	{
		if (coll.CompareTag ("car"))
		{
			
		}
	}
}
