/*
 * Loads the next scene in build order and wraps to the first after the last; curScene is read once
 * in Awake.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class SceneSwaper : MonoBehaviour
{

    private int curScene;

    void Awake()
    {
        curScene = SceneManager.GetActiveScene().buildIndex;
    }

    public void NextScene()
    {
        
        // With 3 scenes in the build, index 2 gives 3 > 2, so scene 0 loads.
        if (curScene + 1 <= SceneManager.sceneCountInBuildSettings - 1)
        {
            SceneManager.LoadScene(curScene + 1);
        }
        else
        {
            SceneManager.LoadScene(0);
        }
    }
}
