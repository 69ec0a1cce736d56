/*
 * Passes each MB3_MultiMeshBaker under go the objsToMesh list of its parent texture baker in
 * slices, applying after each one so the work is spread over many steps. AddBatch restarts itself
 * for the next slice of the same baker, or the first slice of the next baker, waiting 0.1 real
 * seconds each time. AddAll instead adds a whole list per baker at two-second scaled intervals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RestoreMeshBaker : MonoBehaviour {

 
    public GameObject go;
    MB3_MultiMeshBaker[] mbd;
    public int separator;
    public GameObject outres;
    List<GameObject> Nextpart = new List<GameObject>();
    // Use this for initialization
    void Awake () {
        mbd = go.GetComponentsInChildren<MB3_MultiMeshBaker>();
         
        StartCoroutine(AddBatch(mbd, 0,0));
         
    }
     
    /// <summary>
    /// Each pass adds batchSize = count / separator objects, e.g. 10 objects with separator 3
    /// give batches of 3.
    /// </summary>
    IEnumerator AddBatch(MB3_MultiMeshBaker[] mbd, int bakerIndex, int part)
    {
        // Real seconds keep batching going even while timeScale is 0.
        yield return new WaitForRealSeconds( 0.1f);
         
        // separator must be nonzero; above the object count the batches hold one object each.
        int batchSize = System.Math.Max(1, mbd[bakerIndex].GetComponentInParent<MB3_TextureBaker>().objsToMesh.Count / separator);


        int batchEnd = batchSize + part;
       

        // The last batch takes what is left.
        if (batchEnd > mbd[bakerIndex].GetComponentInParent<MB3_TextureBaker>().objsToMesh.Count)
        {
            batchEnd = mbd[bakerIndex].GetComponentInParent<MB3_TextureBaker>().objsToMesh.Count;
        }

        // With 10 objects and batches of 3, the passes cover indices 0-2, 3-5, 6-8 and then 9
        // alone.
        for (int i = part; i < batchEnd; i++)
        {
            Nextpart.Add(mbd[bakerIndex].GetComponentInParent<MB3_TextureBaker>().objsToMesh[i]);
        }
        mbd[bakerIndex].AddDeleteGameObjects(Nextpart.ToArray(), null, true);
        mbd[bakerIndex].Apply();
        
        part = batchSize + part;
        // Nextpart is shared between passes, so it is emptied before the next slice.
        Nextpart.Clear();
        if (part < mbd[bakerIndex].GetComponentInParent<MB3_TextureBaker>().objsToMesh.Count)
        {
            StartCoroutine(AddBatch(mbd, bakerIndex, part));
        }
        else
        {
            bakerIndex++;
            part = 0;
            if (bakerIndex < mbd.Length)
            {
                StartCoroutine(AddBatch(mbd, bakerIndex, part));
            }
            else
            {
                // Reached after the last slice of the last baker.
                StopAllCoroutines();
            }
        }
    }




    IEnumerator AddAll(MB3_MultiMeshBaker[] bakers, int i)
    {
        yield return new WaitForSeconds(2);
        mbd[i].AddDeleteGameObjects(mbd[i].GetComponentInParent<MB3_TextureBaker>().objsToMesh.ToArray(), null, true);
        mbd[i].Apply();
        if (i + 1 < mbd.Length)
        {
            i++;
            StartCoroutine(AddAll(bakers,i));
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
