using UnityEngine;

/// <summary>
/// Keeps the player's money in PlayerPrefs under "money"; reached through Instance.
/// </summary>
public class ShopManager : MonoBehaviour {

	private static ShopManager _instance;

	public static ShopManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<ShopManager> ();
			}
			return _instance;
		}
	}

	public int money;

	void Awake ()
	{
		money = PlayerPrefs.GetInt ("money");
	}

	public void SavePlayerPrefs ()
	{
		PlayerPrefs.SetInt ("money", money);
	}
}
