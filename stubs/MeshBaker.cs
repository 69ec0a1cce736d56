// Stand-in for the Mesh Baker package from the Asset Store: it keeps the list of the objects in the
// combined mesh and builds no mesh.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MB3_TextureBaker : MonoBehaviour
{
	public List<GameObject> objsToMesh;
}

public class MB3_MultiMeshBaker : MonoBehaviour
{
	public List<GameObject> objsInCombinedMesh = new List<GameObject>();

	public void AddDeleteGameObjects(GameObject[] add, GameObject[] delete, bool disableRendererInSource)
	{
		if (delete != null) objsInCombinedMesh.RemoveAll(delete.Contains);
		if (add != null) objsInCombinedMesh.AddRange(add);
	}

	public void Apply() { }
}
