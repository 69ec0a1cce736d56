// Stand-in for the GBNHZ ad service: it shows no ad and logs the placement.
using UnityEngine;

public class GBNHZshow
{
	public static readonly GBNHZshow Instance = new GBNHZshow();

	public void Show(string placement)
	{
		Debug.Log("Ad " + placement);
	}
}
