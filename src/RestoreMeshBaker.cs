using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Adds each baker's objects to its combined mesh in batches across real-time delays.
/// </summary>
public class RestoreMeshBaker : MonoBehaviour {

 
    public GameObject go;
    MB3_MultiMeshBaker[] mbd;
    public int separator;
    public GameObject outres;
    List<GameObject> Nextpart = new List<GameObject>();
    int с;
    // Use this for initialization
    void Awake () {
        mbd = go.GetComponentsInChildren<MB3_MultiMeshBaker>();
         
        StartCoroutine(startdir(mbd, 0,0));
         
    }
     
    /// <summary>
    /// Each pass adds col = count / separator objects, e.g. 10 objects with separator 3 give
    /// batches of 3.
    /// </summary>
    IEnumerator startdir(MB3_MultiMeshBaker[] mbd, int numparent, int part)
    {
        yield return new WaitForRealSeconds( 0.1f);
         
        // separator must be nonzero; above the object count the batches hold one object each.
        int col = System.Math.Max(1, (mbd[numparent].GetComponentInParent<MB3_TextureBaker>().objsToMesh.Count) / separator);
        int razn = (mbd[numparent].GetComponentInParent<MB3_TextureBaker>().objsToMesh.Count) - (col * separator);


        int lastcount = col + part;
       

        // The last batch takes what is left.
        if (lastcount > mbd[numparent].GetComponentInParent<MB3_TextureBaker>().objsToMesh.Count)
        {
            lastcount = mbd[numparent].GetComponentInParent<MB3_TextureBaker>().objsToMesh.Count;
        }

        for (int i = part; i < lastcount; i++)
        {
            Nextpart.Add(mbd[numparent].GetComponentInParent<MB3_TextureBaker>().objsToMesh[i]);
        }
        mbd[numparent].AddDeleteGameObjects(Nextpart.ToArray(), null, true);
        mbd[numparent].Apply();
        
        part = col + part;
        Nextpart.Clear();
        if (part < mbd[numparent].GetComponentInParent<MB3_TextureBaker>().objsToMesh.Count)
        {
            // Each batch starts a new coroutine for the next, then moves to the next baker once
            // all objects are added.
            StartCoroutine(startdir(mbd, numparent, part));
        }
        else
        {
            numparent++;
            part = 0;
            if (numparent < mbd.Length)
            {
                StartCoroutine(startdir(mbd, numparent, part));
            }
            else
            {
                StopAllCoroutines();
            }
        }
    }




    IEnumerator start(MB3_MultiMeshBaker[] vars, int i)
    {
        yield return new WaitForSeconds(2);
        mbd[i].AddDeleteGameObjects(mbd[i].GetComponentInParent<MB3_TextureBaker>().objsToMesh.ToArray(), null, true);
        mbd[i].Apply();
        if (i + 1 < mbd.Length)
        {
            i++;
            StartCoroutine(start(vars,i));
        }
        else
        {
            StopAllCoroutines();
        }
    }
	// Update is called once per frame
	void Update () {
		
	}
}
