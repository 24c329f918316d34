/*
 * Reloads the active scene by its build index when R is released, or once the player object linked
 * at start has been destroyed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;




public class GameController : MonoBehaviour
{
    public GameObject player = null;
    protected bool isPlayerSetup;


    protected void Start()
    {
        isPlayerSetup = player != null;
        if (! isPlayerSetup) {
            Debug.LogError("GameController requires linked player object.");
        }
    }


    protected void Update()
    {
        // Clearing the flag afterwards makes a destroyed player cause only one reload.
        if (isPlayerSetup && ! player) {
            RestartLevel();
            isPlayerSetup = false;
        }

        if (Input.GetKeyUp(KeyCode.R))
        {
            RestartLevel();
        }
    }


    public void RestartLevel()
    {
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
    }
}
