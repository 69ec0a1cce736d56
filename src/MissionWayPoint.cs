using UnityEngine;

/// <summary>
/// Holds a GameManager reference; every method is empty.
/// </summary>
public class MissionWayPoint : MonoBehaviour {
	public GameManager gm;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void PointDiactivate()
	{
		
	}

	public void PointActivate()
	{
		
	}
}
