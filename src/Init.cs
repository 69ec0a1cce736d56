/*
 * Spawns the children of each prefab in prefabs, one at a time, while time is frozen and audio
 * muted. A loading overlay shows a fill bar and an "(i / count)" counter. Start builds the overlay
 * and queues the first prefab's children. Update copies one child under a same-named parent each
 * time its countdown runs out, then moves on to the next prefab. Once all prefabs are done and
 * finished is set, the component and its GameObject are destroyed, and OnDestroy restores time and
 * volume.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class Init : MonoBehaviour
{
	public List<GameObject> prefabs;
    /// <summary>
    /// currentList grows as each prefab's children are appended; currentPrefab is its array
    /// snapshot, which Update walks with j.
    /// </summary>
    public Transform[] currentPrefab;
    public List<Transform> currentList;
    public bool isNeedToDestroyCanvas;
    public bool isNeedToRestoreLight;
    public bool finished;

    /// <summary>
    /// i selects the prefab and j the entry of currentPrefab being handled.
    /// </summary>
    int i=0;
    int j = 0;

    public float timeDelay = 1f;
    float timer;

    Text txt;
    public Text txt2;
    Image fill;


    public GameObject loadingScreen;
    GameObject parent;
    /// <summary>
    /// Filled in spawn order; EnableMeshCollider indexes into this order.
    /// </summary>
    List<MeshCollider> meshColliders;

    public Canvas canvas;
  
	private GameObject instLoading;

	private static Init _instance;

	public static Init Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<Init> ();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake()
	{
        // Freezes the simulation until OnDestroy sets timeScale back to 1.
        Time.timeScale = 0;
	}

	// Use this for initialization
	public void Start ()
	{
        AudioListener.volume = 0f;


        instLoading = Instantiate (loadingScreen, canvas.transform.position, canvas.transform.rotation);
        instLoading.transform.parent = canvas.transform;

        instLoading.transform.localPosition = Vector3.zero;
        foreach (Image image in instLoading.GetComponentsInChildren<Image>())
        {
            if (image.type==Image.Type.Filled)
            {
                fill = image;
                break;
            }
        }

        // The overlay needs at least two Text children: the first becomes txt and the second the
        // counter.
        txt = instLoading.GetComponentsInChildren<Text>()[0];
        txt2 = instLoading.GetComponentsInChildren<Text>()[1];
        txt2.text = "(0 / " + prefabs.Count + ")";

        meshColliders = new List<MeshCollider>();

        // The first spawn waits three delays; later ones wait one.
        timer = timeDelay*3;
        // Reuses an existing scene object with the prefab's name, or creates one; prefabs must not
        // be empty.
        parent = GameObject.Find(prefabs[i].name);
        if (parent == null)
            parent = new GameObject(prefabs[i].name);
        foreach (Transform child in prefabs[i].transform)
        {
            currentList.Add(child);
             
        }
        parent.transform.position = prefabs[i].transform.position;
        parent.transform.rotation = prefabs[i].transform.rotation;
        parent.transform.localScale = prefabs[i].transform.localScale;
        currentPrefab=currentList.ToArray();
	}
    public void EnableMeshCollider(int i)
    {
        meshColliders[i].enabled = true;
    }

	// Update is called once per frame
	void Update ()
	{

        // Unscaled because timeScale stays 0 during loading.
        timer-=Time.unscaledDeltaTime;
        if(timer<0)
        {
            if (i < prefabs.Count)
            {
                txt2.text ="("+ i +" / "+ prefabs.Count+")";

                if (j < currentPrefab.Length)
                {
                    // currentList still holds children of earlier prefabs, so only direct children
                    // of the current prefab are copied. Skipped entries leave the timer negative,
                    // so the next one is handled on the next frame.
                    if (currentPrefab[j].transform.parent == prefabs[i].transform)
                    {
                        var copy = Instantiate(currentPrefab[j].gameObject);
                        copy.transform.parent = parent.transform;
                        copy.transform.localPosition = currentPrefab[j].transform.localPosition;
                        copy.transform.localRotation = currentPrefab[j].transform.localRotation;
                        copy.transform.localScale = currentPrefab[j].transform.localScale;
                        meshColliders.AddRange(copy.GetComponentsInChildren<MeshCollider>());
                        

                        // The delay restarts only after a real copy.
                        timer = timeDelay;
                    }
                    j++;
                    // Progress is j over all queued entries, e.g. 3 of 12 gives 0.25.
                    fill.fillAmount = (float)j / currentList.Count;

                }
                else
                {
                    j = 0;
                    i++;
                    if (i >= prefabs.Count)
                    {
                        // With finished false the loader stays alive, and the outer else branch
                        // checks the flag again every frame.
                        if (finished)
                        {
                            instLoading.SetActive(false);
                            Destroy(this);
                            Destroy(gameObject);
                        }
                    }
                    else
                    {
                        parent = GameObject.Find(prefabs[i].name);
                        
                        foreach (Transform child in prefabs[i].transform)
                        {
                            currentList.Add(child);
                        }
                        if (parent == null)
                            parent = new GameObject(prefabs[i].name);
                        parent.transform.position = prefabs[i].transform.position;
                        parent.transform.rotation = prefabs[i].transform.rotation;
                        parent.transform.localScale = prefabs[i].transform.localScale;
                        currentPrefab = currentList.ToArray();
                    }
                }
            }
            else
            {
                if (finished)
                {
                    instLoading.SetActive(false);
                    Destroy(this);
                    Destroy(gameObject);
                }
                // Shows the bar as full.
                fill.fillAmount = (float)currentList.Count / currentList.Count;
            }
           

           
			

		}
	}

	void OnDestroy()
	{
        // Destroys the canvas only when asked, then unfreezes time and restores volume.
        if (isNeedToDestroyCanvas)
            Destroy(canvas.gameObject);
        Time.timeScale = 1;
        AudioListener.volume = 1f;
	}
}
